using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	public sealed partial class PaintXP
	{
		/// <summary>
		/// Takes the highlight, pressed and checked colours from the system theme and makes the
		/// brushes and pen from them. With menu set it also makes the shared menu paint state
		/// (m_cpx) that OnDrawItem paints with.
		/// </summary>
		void SyncSystem(bool menu, CommandStyles style)
		{
			this.DropPaint();

			m_brushBack = new SolidBrush(SystemColors.Control);
			m_brushSel = new SolidBrush(ProfessionalColors.ButtonSelectedHighlight);
			m_brushButton = new SolidBrush(ProfessionalColors.ButtonPressedHighlight);
			m_pen = new Pen(ProfessionalColors.ButtonSelectedBorder);

			m_colorHilite0 = ProfessionalColors.ButtonSelectedGradientBegin;
			m_colorHilite1 = ProfessionalColors.ButtonSelectedGradientMiddle;
			m_colorHilite2 = ProfessionalColors.ButtonSelectedGradientEnd;
			m_colorDown0 = ProfessionalColors.ButtonPressedGradientBegin;
			m_colorDown1 = ProfessionalColors.ButtonPressedGradientMiddle;
			m_colorDown2 = ProfessionalColors.ButtonPressedGradientEnd;
			m_colorMenuBarTitle = ProfessionalColors.ButtonCheckedHighlight;

			if (menu)
			{
				m_cpx.Dispose();
				m_cpx = new CommandPaint();
				m_cpx.brushBack = new SolidBrush(MenuColors.MenuGradientStart);
				m_cpx.brushText = SystemBrushes.MenuText;
				m_cpx.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
				m_cpx.fontText = (m_fontOverride != null) ? m_fontOverride : (commandUi != null ? commandUi.MenuFont : SystemInformation.MenuFont);
				m_cpx.xGapText = this.ListGapText;
				m_cpx.cmdStyle = style;
				m_cpx.imageGap = -1;
			}

			m_bSynced = true;
		}
	}
}
