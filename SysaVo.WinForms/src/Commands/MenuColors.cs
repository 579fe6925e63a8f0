using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Colours of the drop-down menus and their controls, taken from the professional colour table
	/// so they follow the system theme.
	/// </summary>
	public static class MenuColors
	{
		public static Color MenuBackNotSelected
		{
			get { return ProfessionalColors.ToolStripDropDownBackground; }
		}

		/// <summary>Background of the sub-control panel that the selected item opens.</summary>
		public static Color MenuBackSelected
		{
			get { return SystemColors.Control; }
		}

		public static Color MenuBackHighlighted
		{
			get { return ProfessionalColors.MenuItemSelected; }
		}

		public static Color MenuBorderHighlighted
		{
			get { return ProfessionalColors.MenuItemBorder; }
		}

		public static Color MenuBorderSelected
		{
			get { return ProfessionalColors.MenuBorder; }
		}

		public static Color MenuBorderSeparatorDark
		{
			get { return ProfessionalColors.SeparatorDark; }
		}

		public static Color MenuBorderSeparatorLight
		{
			get { return ProfessionalColors.SeparatorLight; }
		}

		public static Color MenuGradientStart
		{
			get { return ProfessionalColors.ImageMarginGradientBegin; }
		}

		public static Color MenuGradientEnd
		{
			get { return ProfessionalColors.ImageMarginGradientEnd; }
		}
	}
}
