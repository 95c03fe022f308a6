/*
 * Tests ConnectionHelper's value parsing, StringFormatter's gross-margin percent output under a
 * fixed culture, and TypeScanner.CachedFind across calls with different file lists.
 */
using System.Globalization;
using MiveNia.Utilities;
using Xunit;

namespace MiveNia.Exporter.Tests.Libraries
{
	public class UtilitiesTests
	{
		[Fact]
		public void ParseConnectionString_KeepsEqualsSignsInTheValue()
		{
			// Only the first '=' of the pair separates key from value. Later '=' characters stay
			// in the value.
			Assert.Equal("ab=c==", ConnectionHelper.ParseConnectionString("Server=sqlhost;Password=ab=c==", "Password"));
		}

		[Fact]
		public void GrossMarginPercent_TakesAPercentOrAFraction()
		{
			var culture = CultureInfo.CurrentCulture;
			// The invariant culture fixes the decimal separator and percent format. The original
			// culture is restored in finally so other tests are unaffected.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				// One method takes 25 as a percent and the other takes 0.25 as a fraction, and
				// both give the same string.
				Assert.Equal("25.00%", StringFormatter.PercentToGrossMarginPercentString(25m));
				Assert.Equal("25.00%", StringFormatter.ToGrossMarginPercentString(0.25m));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		public abstract class ScannedBase
		{
		}

		public class ScannedType : ScannedBase
		{
		}

		[Fact]
		public void CachedFind_SearchesTheFilesOfEachCall()
		{
			// An empty file list finds nothing. The next call, with the test assembly, must still
			// find ScannedType, so an earlier result for the same base type must not be reused.
			Assert.Empty(TypeScanner.CachedFind(typeof(ScannedBase), fileNames: new List<string>()));

			var found = TypeScanner.CachedFind(typeof(ScannedBase), fileNames: new List<string> { typeof(ScannedType).Assembly.Location });

			// Only the concrete subclass is returned, as a type handle. The abstract base itself
			// is not included.
			Assert.Equal(typeof(ScannedType).TypeHandle, Assert.Single(found));
		}
	}
}
