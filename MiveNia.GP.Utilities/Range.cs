namespace MiveNia.GP.Utilities
{
	/// <summary>
	/// An inclusive range of values with the text that names it, such as the builds of one GP
	/// release (see <see cref="GPServicePack"/>).
	/// </summary>
	public class Range<T>
	{
		/// <summary>
		/// The first value in the range.
		/// </summary>
		public T Minimum { get; set; }

		/// <summary>
		/// The last value in the range.
		/// </summary>
		public T Maximum { get; set; }

		/// <summary>
		/// The name shown for the range, such as "SP1".
		/// </summary>
		public string DisplayText { get; set; }
	}
}
