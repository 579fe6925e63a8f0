namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Points at the legend item a legend item is grouped under: the collection it belongs to and
	/// its index there (negative indexes name group headers).
	/// </summary>
	public sealed class LegendItemReference
	{
		private readonly ILegendBoxItemCollection collection;
		private readonly int index;

		public LegendItemReference(ILegendBoxItemCollection collection, int index)
		{
			this.collection = collection;
			this.index = index;
		}

		public ILegendBoxItemCollection Collection
		{
			get { return collection; }
		}

		public int Index
		{
			get { return index; }
		}
	}
}
