/*
 * Tests Formatting's phone and short-address output, and checks that
 * LocalizationResourceManagerCache returns one shared manager per type name under concurrent use.
 */
using MiveNia.Localization;
using Xunit;

namespace MiveNia.Exporter.Tests.Libraries
{
	public class LocalizationTests
	{
		[Fact]
		public void FormatPhone_WithExtension_FallsBackToTheBackupRegion()
		{
			// Not a Singapore number, so the backup region formats it.
			Assert.Equal("+1 212-456-7890 ext. 45", Formatting.FormatPhone("212 456 7890 x45", "SG", "US"));
		}

		[Fact]
		public void GetManager_FromManyThreadsAtOnce_GivesOneManagerPerType()
		{
			// Eight parallel workers each request 2000 names, each twice. Assert.Same on every
			// pair requires both calls to return the same manager even while other threads are
			// adding entries.
			Parallel.For(0, 8, _ =>
			{
				for (int i = 0; i < 2000; i++)
					Assert.Same(LocalizationResourceManagerCache.GetManager("MiveNia.Localization", "Race" + i),
						LocalizationResourceManagerCache.GetManager("MiveNia.Localization", "Race" + i));
			});
		}

		[Fact]
		public void AddressShort_WithNoCity_KeepsTheOtherParts()
		{
			// The null city is skipped, and the remaining parts are joined with CRLF.
			Assert.Equal("1 Main St\r\nMA 02101", Formatting.AddressShort(null, "1 Main St", null, null, null, "MA", "02101"));
		}
	}
}
