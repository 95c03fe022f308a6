namespace MiveNia.GP.Utilities
{
	/// <summary>
	/// Dynamics GP major versions. Each value is the text of DU000020's versionMajor followed by
	/// versionMinor (for example 18 and 0 give 180), which is also the RangeAttribute number of
	/// the version's releases in <see cref="GPServicePack"/>.
	/// </summary>
	public enum GPVersion
	{
		GP10 = 100,
		GP2010 = 110,
		GP2013 = 120,
		GP2015 = 140,
		GP2016 = 160,
		GP2018 = 180,
		GPOctober2019 = 182,
		GPOctober2020 = 183,
		GPOctober2021 = 184
	}
}
