/*
 * Tests license helpers against an in-memory record collection. CreateFromKeys must throw for keys
 * it cannot validate while leaving a blank record behind. LoadFromEncryptedKey must throw for a
 * stored license it cannot read. An empty or unvalidated collection must never count as licensed
 * for a module.
 */
using System.Collections;
using MiveNia.Licensing.Bus;
using MiveNia.Licensing.Misc;
using Xunit;

namespace MiveNia.Exporter.Tests.Libraries
{
	public class LicensingTests
	{
		private const string SiteId = "SITE-1";

		/// <summary>
		/// Plain property bag for a license record. Delete and Save do nothing, so nothing is
		/// persisted.
		/// </summary>
		private class Record : ILicenseRecord
		{
			public string License { get; set; }
			public int Software_ID { get; set; }
			public int Module_ID { get; set; }
			public int Quantity { get; set; }
			public DateTime Expiration_Date { get; set; }
			public string Version { get; set; }
			public bool Validated { get; set; }
			public string License_Key { get; set; }
			public void Delete() { }
			public void Save() { }
		}

		/// <summary>
		/// Keeps records in a list. Load does nothing, Delete clears every record regardless of
		/// site or ids, and AddNewRecord appends a fresh Record and returns it.
		/// </summary>
		private class Records : ILicenseRecord_Collection
		{
			private readonly List<ILicenseRecord> _items = new List<ILicenseRecord>();
			public void Load(string siteID, int softwareID, int moduleID = -1) { }
			public void Delete(string siteID, int softwareID, int moduleID = -1) => _items.Clear();
			public void Save() { }
			public ILicenseRecord AddNewRecord() { var rec = new Record(); _items.Add(rec); return rec; }
			public IEnumerator<ILicenseRecord> GetEnumerator() => _items.GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		[Theory]
		[InlineData("ABCDEF-GHIJKL-MNOPQR-STUVWX-YZ0123")]
		[InlineData("ABCDEF-GHIJKL-MNOPQR-STUVWX-YZ0123-456789")]
		public void CreateFromKeys_RefusesKeyThatCannotBeValidated(string key)
		{
			var records = new Records();

			// Both key forms are rejected with the same exception message.
			var ex = Assert.Throws<Exception>(() => records.CreateFromKeys(new[] { key }, SiteId));

			Assert.Equal("Unable to Vaildate License", ex.Message);
			// The record added before validation failed stays in the collection, with no License
			// set.
			var rec = Assert.Single(records);
			Assert.Null(rec.License);
			Assert.False(LicenseHelper.RecordsAreValid(records));
			// The module check for software 1, module 0 also fails. Its message is discarded here.
			Assert.False(LicenseHelper.IsLicensedForModule(SiteId, 1, 0, out _, records));
		}

		[Fact]
		public void LoadFromEncryptedKey_RefusesStoredLicense()
		{
			var rec = new Record { License = "ABCDEF-GHIJKL-MNOPQR-STUVWX-YZ0123;True" };

			Assert.Throws<Exception>(() => rec.LoadFromEncryptedKey(SiteId));
			// Software_ID stays at its default because loading failed before setting it.
			Assert.Equal(0, rec.Software_ID);
			Assert.False(LicenseHelper.RecordIsValid(rec));
		}

		[Fact]
		public void NoRecord_IsNotLicensed()
		{
			Assert.False(LicenseHelper.RecordsAreValid(new Records()));
			Assert.False(LicenseHelper.IsLicensedForModule(SiteId, 1, 0, out var message, new Records()));
			// With no records, the check returns this fixed message through its out parameter.
			Assert.Equal("A valid license could not be found.", message);
		}
	}
}
