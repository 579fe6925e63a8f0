using System.Windows.Forms;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	/// <summary>
	/// IDisplayAmbient is an interface that offers chart's lower level objects the ability to interact with all the other
	/// chart objects willing to cooreate.
	/// It's an extended version of IAmbient, adding screen display facilities
	/// </summary>
	public interface IDisplayAmbient : IStringAmbient 
	{

		/// <summary>
		/// Tells Chart to display the contextual menu.
		/// </summary>
		/// <param name="location">Indicates the position at which to display the menu.</param>
		/// <param name="context">Contextual information indicating which menu needs to be displayed.</param>
		void ShowContextMenu(Point location, ICommandContext context);

		/// <summary>
		/// Returns the color associate with a Chart element.
		/// </summary>
		/// <param name="element">Element for which to retrieve the color.</param>
		/// <returns>The requested color or Color.Empty if the element could not be located.</returns>
		Color GetElementColor(ElementColor element);

		/// <summary>
		/// Returns the font associated with Chart's "Ambient" font style.
		/// </summary>
		/// <returns>The font associated with Chart's ambient font style.</returns>
		Font AmbientFont{ get;	}

		/// <summary>
		/// Invalidates the current Chart area.
		/// </summary>
		void Repaint();

		/// <summary>
		/// Invalidates a portion of the Chart's area.
		/// </summary>
		/// <param name="r">Rectangle indicating the area that needs to be invalidated.</param>
		void Repaint(Rectangle r);

		/// <summary>
		/// Converts a logical size to device units for the current display.
		/// </summary>
		int LogicalToPhysical(int n);

		/// <summary>
		/// Performs a complete layout of Chart.
		/// </summary>
		void RecalcLayout();
	}
}
