/*
 * Mouse message kinds that IFrame.DispatchMouseMessage routes to bars.
 */
namespace ChartFX.WinForms.Internal {

	public enum DockableBarMouseMessage {

		MouseHover,
		MouseMove,
		MouseLeave,
		MouseDown,
		MouseUp,
		MouseClick,
		MouseDoubleClick
	}

}
