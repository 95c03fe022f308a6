/*
 * Holds a fixed table of build-number ranges, each tagged with a GPVersion through RangeAttribute
 * and carrying a display label. Building an instance with a version uses reflection to gather the
 * private ranges tagged with that version into the public ServicePack list. Within each version
 * the ranges are contiguous and the last one ends at int.MaxValue, so any build at or above a
 * version's first Minimum lands in exactly one range. Nothing here maps a build number to a range;
 * callers search ServicePack themselves.
 */
using MiveNia.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace MiveNia.GP.Utilities
{
	public class GPServicePack
	{
		/// <summary>
		/// Consecutive ranges leave no gap. For example, 903 ends RTM and 904 starts SP1. A build
		/// below 774, such as 700, matches no range for this version.
		/// </summary>
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10RTM = new Range<int> { Minimum = 774, Maximum = 903, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10SP1 = new Range<int> { Minimum = 904, Maximum = 1061, DisplayText = "SP1" };
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10SP2 = new Range<int> { Minimum = 1062, Maximum = 1193, DisplayText = "SP2" };
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10SP3 = new Range<int> { Minimum = 1194, Maximum = 1368, DisplayText = "SP3" };
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10SP4 = new Range<int> { Minimum = 1369, Maximum = 1579, DisplayText = "SP4" };
		[RangeAttribute((int)GPVersion.GP10)]
		private readonly Range<int> GP10SP5 = new Range<int> { Minimum = 1580, Maximum = int.MaxValue, DisplayText = "SP5" };

		/// <summary>
		/// These numbers overlap other versions. For example, build 1300 falls in GP10 SP3 and also
		/// in GP2010 RTM, so only the version passed to the constructor tells them apart.
		/// </summary>
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010RTM = new Range<int> { Minimum = 1247, Maximum = 1523, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010SP1 = new Range<int> { Minimum = 1524, Maximum = 1751, DisplayText = "SP1" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010SP2 = new Range<int> { Minimum = 1752, Maximum = 2043, DisplayText = "SP2" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010SP3 = new Range<int> { Minimum = 2044, Maximum = 2247, DisplayText = "SP3" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010SP4 = new Range<int> { Minimum = 2248, Maximum = 2291, DisplayText = "SP4" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010YE2013 = new Range<int> { Minimum = 2292, Maximum = 2350, DisplayText = "YE 2013" };
		[RangeAttribute((int)GPVersion.GP2010)]
		private readonly Range<int> GP2010YE2014 = new Range<int> { Minimum = 2351, Maximum = int.MaxValue, DisplayText = "YE 2014" };

		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013RTM = new Range<int> { Minimum = 1295, Maximum = 1411, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013SP1 = new Range<int> { Minimum = 1412, Maximum = 1481, DisplayText = "SP1" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013SP2 = new Range<int> { Minimum = 1482, Maximum = 1537, DisplayText = "SP2" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013YE2013 = new Range<int> { Minimum = 1538, Maximum = 1744, DisplayText = "YE 2013" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013R2 = new Range<int> { Minimum = 1745, Maximum = 1800, DisplayText = "R2" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013YE2014 = new Range<int> { Minimum = 1801, Maximum = 2037, DisplayText = "YE 2014" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013YE2015 = new Range<int> { Minimum = 2038, Maximum = 2129, DisplayText = "YE 2015" };
		[RangeAttribute((int)GPVersion.GP2013)]
		private readonly Range<int> GP2013YE2016 = new Range<int> { Minimum = 2130, Maximum = int.MaxValue, DisplayText = "YE 2016" };

		/// <summary>
		/// From this version on, the first range starts at 0, so every non-negative build matches
		/// some range.
		/// </summary>
		[RangeAttribute((int)GPVersion.GP2015)]
		private readonly Range<int> GP2015RTM = new Range<int> { Minimum = 0, Maximum = 724, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP2015)]
		private readonly Range<int> GP2015R2 = new Range<int> { Minimum = 725, Maximum = 1009, DisplayText = "R2" };
		[RangeAttribute((int)GPVersion.GP2015)]
		private readonly Range<int> GP2015YE2016 = new Range<int> { Minimum = 1010, Maximum = int.MaxValue, DisplayText = "YE 2016" };

		[RangeAttribute((int)GPVersion.GP2016)]
		private readonly Range<int> GP2016RTM = new Range<int> { Minimum = 0, Maximum = 551, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP2016)]
		private readonly Range<int> GP2016R2 = new Range<int> { Minimum = 552, Maximum = int.MaxValue, DisplayText = "R2" };

		[RangeAttribute((int)GPVersion.GP2018)]
		private readonly Range<int> GP2018RTM = new Range<int> { Minimum = 0, Maximum = 627, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GP2018)]
		private readonly Range<int> GP2018R2 = new Range<int> { Minimum = 628, Maximum = int.MaxValue, DisplayText = "R2" };

		[RangeAttribute((int)GPVersion.GPOctober2019)]
		private readonly Range<int> GPOctober2019RTM = new Range<int> { Minimum = 1013, Maximum = 1035, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GPOctober2019)]
		private readonly Range<int> GPOctober2019YE2019 = new Range<int> { Minimum = 1036, Maximum = int.MaxValue, DisplayText = "YE 2019" };

		[RangeAttribute((int)GPVersion.GPOctober2020)]
		private readonly Range<int> GPOctober2020RTM = new Range<int> { Minimum = 1173, Maximum = 1199, DisplayText = "RTM" };
		[RangeAttribute((int)GPVersion.GPOctober2020)]
		private readonly Range<int> GPOctober2020YE2020 = new Range<int> { Minimum = 1200, Maximum = int.MaxValue, DisplayText = "YE 2020" };

		[RangeAttribute((int)GPVersion.GPOctober2021)]
		private readonly Range<int> GPOctober2021RTM = new Range<int> { Minimum = 1361, Maximum = int.MaxValue, DisplayText = "RTM" };

		/// <summary>
		/// Stays empty after the parameterless constructor. Entries come in whatever order
		/// reflection returns the fields, since nothing sorts them.
		/// </summary>
		public List<Range<int>> ServicePack = new List<Range<int>>();

		public GPServicePack()
		{
		}

		public GPServicePack(GPVersion gpVersion) : this()
		{
			// Scans only non-public instance fields, so the public ServicePack list itself is
			// never picked up. Every such field must carry a RangeAttribute, because First()
			// throws on a field that has none. If no field matches the version, the list stays
			// empty.
			foreach (var field in GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Where(t => (t.GetCustomAttributes(typeof(RangeAttribute), false).First() as RangeAttribute)?.GpVersion == (int)gpVersion))
			{
				// Adds the value that field holds on this instance, which was set by its
				// initializer before the constructor body ran.
				ServicePack.Add((Range<int>)field.GetValue(this));
			}
		}
	}
}
