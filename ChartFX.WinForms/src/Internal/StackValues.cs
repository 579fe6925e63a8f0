namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// The running stack of one point while stacked series are painted: the top of the positive
	/// (a) and negative (b) stacks so far, and the point's positive (c) and negative (d) totals
	/// used by 100% stacking.
	/// </summary>
	internal struct StackValues
	{
		internal double a;
		internal double b;
		internal double c;
		internal double d;
	}

	/// <summary>
	/// The next free slots of a pane while its series are laid out: side by side (a) and in
	/// depth (b).
	/// </summary>
	internal struct SlotOffsets
	{
		internal int a;
		internal int b;
	}
}
