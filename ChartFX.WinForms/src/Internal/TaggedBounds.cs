/*
 * Pairs any tag object with a rectangle, both held as public fields.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal {
	internal sealed class TaggedBounds {

		public object tag;

		public Rectangle bounds;
	}
}
