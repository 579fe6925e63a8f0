/*
 * Contract for a bar held by an IFrame. The bar receives BarEvent notifications with an object
 * argument, lays itself out from BarLayoutEventArgs and paints for a PaintBar. It exposes dock
 * area, size, border, gap, z-order and visibility, and IHitTest makes it hit-testable.
 */
using System.Windows.Forms;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms.Internal 
{
	public interface IDockableBar : IHitTest 
	{

		int BarEvent(BarEvent eventId, object eventParam);

		void RecalcLayout( BarLayoutEventArgs layoutArgs );
			
		bool PaintTest(PaintBar paintBar);
		bool Paint(PaintBar paintBar, ref PaintInfo paintInfo);
			
		//behaviors
		void AddToFrame(IFrame frame);
			
		//properties
		DockArea Dock
		{ get; set; }
		
		bool Visible
		{ get; set; }
		
		int Width
		{ get; set; }
		
		int Height
		{ get; set; }
		
		DockBorder Border
		{ get; set; }
		
		int ExternalGap
		{ get; }
		
		int ZOrder
		{ get; set; }
		
		IFrame Frame
		{ get; }
		
		Rectangle ClientRectangle
		{ get; }

	}
}
