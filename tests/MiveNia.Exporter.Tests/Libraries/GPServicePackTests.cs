/*
 * Checks GPServicePack's release table for each GPVersion. A given build must fall inside exactly
 * one release range with the expected display text, and every enum value must have at least one
 * release.
 */
using MiveNia.GP.Utilities;
using Xunit;

namespace MiveNia.Exporter.Tests.Libraries
{
	public class GPServicePackTests
	{
		[Theory]
		[InlineData("100", 1000, "SP1")]
		[InlineData("120", 1500, "SP2")]
		[InlineData("140", 0, "RTM")]
		[InlineData("180", 628, "R2")]
		[InlineData("182", 1040, "YE 2019")]
		[InlineData("184", 1400, "RTM")]
		public void ServicePack_NamesReleaseOfBuild(string versionText, int build, string release)
		{
			// GpSetupInformation parses GreatPlainsVersion from the text of major+minor.
			var version = (GPVersion)Enum.Parse(typeof(GPVersion), versionText);

			var servicePack = new GPServicePack(version).ServicePack;

			// Single also requires that no two release ranges overlap at that build.
			Assert.Equal(release, servicePack.Single(r => r.Minimum <= build && build <= r.Maximum).DisplayText);
		}

		[Fact]
		public void EveryVersion_HasReleases()
		{
			foreach (GPVersion version in Enum.GetValues(typeof(GPVersion)))
				Assert.NotEmpty(new GPServicePack(version).ServicePack);
		}
	}
}
