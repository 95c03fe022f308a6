namespace MiveNia.GP.Utilities
{
	/// <summary>
	/// The item tracking option of an item (IV00101.ITMTRKOP).
	/// </summary>
	public enum ItemTrackingOption
	{
		None = 1,
		SerialNumbers = 2,
		LotNumbers = 3
	}

	/// <summary>
	/// Errors met while loading the GP setup information.
	/// </summary>
	public enum GPSetupErrorCodes
	{
		/// <summary>
		/// No error.
		/// </summary>
		None = 0,
		/// <summary>
		/// The setup query returned no row.
		/// </summary>
		NoRowPositionZero = 1
	}

	/// <summary>
	/// SQL Server database compatibility levels (sys.databases.compatibility_level).
	/// </summary>
	public enum SQLServerCompatibilityLevel
	{
		/// <summary>
		/// The level has not been read.
		/// </summary>
		NotSet = 0,
		SQLServer2000 = 80,
		SQLServer2005 = 90,
		SQLServer2008 = 100,
		SQLServer2012 = 110,
		SQLServer2014 = 120,
		SQLServer2016 = 130,
		SQLServer2017 = 140,
		SQLServer2019 = 150,
		SQLServer2022 = 160,
		SQLServer2025 = 170
	}

	/// <summary>
	/// The default quantity shortage option of Sales Order Processing setup (SOP40100.DFQTYSOP).
	/// </summary>
	public enum SalesSetupQuantityShortageOption
	{
		/// <summary>
		/// No option is set; the setup query yields 0 when SOP40100 has no row.
		/// </summary>
		None = 0
	}
}
