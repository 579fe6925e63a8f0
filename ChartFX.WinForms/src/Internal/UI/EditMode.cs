/*
 * Internal editing modes none, single and multiple, valued 0 to 2.
 */
using System;

namespace ChartFX.WinForms.Internal.UI {
	internal enum EditMode {
		None = 0,
		Single = 1,
		Multiple = 2
	}
}
