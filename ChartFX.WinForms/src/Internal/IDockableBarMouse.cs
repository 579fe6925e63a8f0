/*
 * Mouse callbacks for a bar. Button and click events carry MouseEventArgs, hover carries a point,
 * and OnCancel ends an interaction; IFrame.GetBarFromPoint returns this type.
 */
using System.Windows.Forms;
using System.Drawing;
namespace ChartFX.WinForms.Internal {

	
	public interface IDockableBarMouse {

		void OnMouseDown(MouseEventArgs e);
		void OnMouseUp(MouseEventArgs e);
		void OnMouseMove(MouseEventArgs e);
		void OnMouseClick(MouseEventArgs e);
		void OnMouseDoubleClick(MouseEventArgs e);
	
		void OnMouseEnter();
		void OnMouseLeave();
		void OnMouseHover(Point point);
	
		void OnCancel();


	}
}
