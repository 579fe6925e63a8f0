namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// The running stack of one point while stacked series are painted: the top of the positive
	/// and negative stacks so far, and the point's positive and negative totals used by 100%
	/// stacking.
	/// </summary>
	internal struct StackValues
	{
		internal double positiveTop;
		internal double negativeTop;
		internal double positiveTotal;
		internal double negativeTotal;
	}

	/// <summary>
	/// The next free slots of a pane while its series are laid out: side by side and in
	/// depth.
	/// </summary>
	internal struct SlotOffsets
	{
		internal int sideBySide;
		internal int depth;
	}
}
