namespace ChartFX.WinForms.Internal {
	// enum used to simplify code in bar events
	public enum BarEvent
	{
		/// <summary>
		/// Ordinals are implicit, so any switch or stored value keyed on them depends on this
		/// order.
		/// </summary>
		Init,
		ChangeDock,
		ChangeClient,
		SizeChanged,
		BestSize,
		SetDoubleBuffer,
		ShowContextMenu,
		ParentVisible,
		PrepareGraphics,
		ChangeColors,
		Repaint,
		VisibleChanged
	}
}
