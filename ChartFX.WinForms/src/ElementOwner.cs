using System;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Owns the window a chart tooltip shows in: a FormattedToolTip for formatted text, or a
	/// FloatingHostPanel holding the tooltip content panel (Chart.ToolTipContentPanel) when one is
	/// set as Owner.
	/// </summary>
	internal sealed class ElementOwner : IDisposable
	{
		private FormattedToolTip toolTip;
		private FloatingHostPanel panel;
		private Control owner;
		private Control shownOn;
		private Point location;
		private FrameStyle frame = new FrameStyle();
		private bool visible;

		/// <summary>
		/// The content shown in the floating panel instead of text (null shows text).
		/// </summary>
		public Control Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>Where, on the screen, the floating panel opens.</summary>
		public Point Location
		{
			get { return location; }
		}

		/// <summary>The border of the floating panel.</summary>
		public FrameStyle Frame
		{
			get { return frame; }
		}

		public bool IsVisible
		{
			get { return visible; }
		}

		private FormattedToolTip ToolTip
		{
			get
			{
				if (toolTip == null)
					toolTip = new FormattedToolTip();
				return toolTip;
			}
		}

		/// <summary>Shows plain text at a screen position over a control.</summary>
		public void Show(string text, Control control, Point screenLocation)
		{
			if (control == null || string.IsNullOrEmpty(text))
			{
				Hide();
				return;
			}
			FormatStringExpander formatter = new FormatStringExpander(text);
			formatter.MacroExpander = delegate(FormatStringExpander.ExpandableMacro token) { return new FormatStringExpander.TextItem(token.Value); };
			ShowText(control, formatter, text, screenLocation);
		}

		/// <summary>
		/// Shows a tooltip format whose macros the evaluator expands; with a content panel set (and
		/// the hovered object matching it) the panel shows instead.
		/// </summary>
		public void Show(Control control, string format, FormatStringExpander.MacroExpanderDelegate evaluator, bool matches)
		{
			if (control == null || string.IsNullOrEmpty(format))
			{
				Hide();
				return;
			}
			if (owner != null && matches)
			{
				ShowPanel(control, Control.MousePosition);
				return;
			}
			FormatStringExpander formatter = new FormatStringExpander(format);
			formatter.MacroExpander = evaluator;
			ShowText(control, formatter, formatter.Expand(), Control.MousePosition);
		}

		private void ShowText(Control control, FormatStringExpander formatter, string text, Point screenLocation)
		{
			ToolTip.Formatter = formatter;
			Point p = control.PointToClient(screenLocation);
			p.Offset(Chart.ToolTipOffset.Width / 2, Chart.ToolTipOffset.Height);
			shownOn = control;
			ToolTip.Show(text, control, p);
			visible = true;
		}

		private void ShowPanel(Control control, Point screenLocation)
		{
			if (panel == null)
				panel = new FloatingHostPanel(this);
			location = new Point(screenLocation.X + Chart.ToolTipOffset.Width / 2, screenLocation.Y + Chart.ToolTipOffset.Height);
			panel.Control = owner;
			panel.Show();
			shownOn = control;
			visible = true;
		}

		public void Hide()
		{
			if (toolTip != null && shownOn != null && !shownOn.IsDisposed)
				toolTip.Hide(shownOn);
			if (panel != null && panel.Visible)
				panel.Hide();
			visible = false;
		}

		/// <summary>Drops a tooltip that is waiting to show or showing.</summary>
		public void Cancel()
		{
			Hide();
		}

		public void Dispose()
		{
			Hide();
			if (toolTip != null)
			{
				toolTip.Dispose();
				toolTip = null;
			}
			if (panel != null)
			{
				panel.Dispose();
				panel = null;
			}
		}
	}

	/// <summary>
	/// A borderless top-level window placed by its owner (ComputeBounds) and painted by
	/// PaintContent; the base of the floating tooltip panel.
	/// </summary>
	internal abstract class ElementBase : Form
	{
		private readonly ElementOwner hostContainer;

		protected ElementBase(ElementOwner owner)
		{
			hostContainer = owner;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary>The owner that places this window.</summary>
		protected ElementOwner HostContainer
		{
			get { return hostContainer; }
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>Places the window and returns its screen bounds.</summary>
		protected abstract Rectangle ComputeBounds();

		/// <summary>Paints the window content into bounds.</summary>
		protected virtual void PaintContent(Graphics graphics, Rectangle bounds)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintContent(e.Graphics, ClientRectangle);
			base.OnPaint(e);
		}
	}
}
