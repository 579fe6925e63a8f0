/*
 * A three-button strip that edits the bold, italic and underline bits of a FontStyle. SetFontStyle
 * pushes a value into the check boxes under the m_updating guard. User clicks rebuild m_fontStyle
 * from the boxes and notify handlers added through AddStyleChanged. Each box is drawn by Paint
 * from one icon of a resource strip, plus a hover or checked highlight, or else a background
 * brush.
 */
namespace ChartFX.WinForms.Internal.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

	using ChartFX.WinForms;
	using ChartFX.WinForms.Internal.UI;
	using SysaVo.WinForms.Internal.UI;

	
	internal sealed class BiuSelector: UserControl
	{
		ImageList m_iconsImageList;

		FontStyle m_fontStyle;
		CheckBox m_checkBold;
		CheckBox m_checkItalic;
		CheckBox m_checkUnderline;
		/// <summary>
		/// True only while SetFontStyle writes the boxes, so OnCheckedChanged ignores those
		/// programmatic changes.
		/// </summary>
		bool m_updating;
		bool m_showFocusCues;
		bool m_initialized;
		EventHandler m_fontStyleChanged;
		IContainer components;

		public void SetDrawBackground(bool value)
		{
			// This flag is also passed to CreateBackgroundBrush in Paint and decides whether Paint
			// disposes the brush it gets back.
			m_initialized = value;
		}

		public bool GetDrawBackground()
		{
			return m_initialized;
		}
        
		public BiuSelector()
		{
			InitializeComponent();
			m_iconsImageList = new ImageList();
			m_iconsImageList.ColorDepth = ColorDepth.Depth8Bit;
			m_iconsImageList.ImageSize = new Size(15,15);
			m_iconsImageList.TransparentColor = Color.Magenta;
			
			Bitmap icons = Properties.ImageResources.FontStyleBitmap;
			// AddStrip cuts the bitmap into 15x15 images; Paint uses index 0 for bold, 1 for
			// italic and 2 for underline.
			m_iconsImageList.Images.AddStrip(icons);
		}

		public FontStyle GetFontStyle()
		{
			return m_fontStyle;
		}

		public void SetFontStyle(FontStyle value)
		{
			// Each Checked assignment can fire OnCheckedChanged, so the guard keeps these writes
			// from raising StyleChanged.
			m_updating = true;
			m_fontStyle = value;
			m_checkBold.Checked = ((m_fontStyle & FontStyle.Bold) != 0);
			m_checkItalic.Checked = ((m_fontStyle & FontStyle.Italic) != 0);
			m_checkUnderline.Checked = ((m_fontStyle & FontStyle.Underline) != 0);
			m_updating = false;
		}

		public void AddStyleChanged(EventHandler value)
		{
			lock(this)
			{
				m_fontStyleChanged += value;
			}
		}
			
		public void RemoveStyleChanged(EventHandler value)
		{
			lock(this)
			{
				m_fontStyleChanged -= value;
			}
		}

		internal void RaiseStyleChanged(EventArgs e)
		{
			if (m_fontStyleChanged != null)
			{
				m_fontStyleChanged(this, e);
			}
		}
		
		void OnCheckedChanged(object sender, EventArgs e)
		{
			if (m_updating)
			{
				return;
			}
			// The style is rebuilt from only the three boxes, so a bit like Strikeout passed to
			// SetFontStyle is dropped on the next click.
			m_fontStyle = FontStyle.Regular;
			if (m_checkBold.Checked)
			{
				m_fontStyle |= FontStyle.Bold;
			}
			if (m_checkItalic.Checked)
			{
				m_fontStyle |= FontStyle.Italic;
			}
			if (m_checkUnderline.Checked)
			{
				m_fontStyle |= FontStyle.Underline;
			}
			RaiseStyleChanged(e);
		}

		/// <summary>
		/// Paint picks its highlight from the current mouse position, so hovering has to force a
		/// redraw.
		/// </summary>
		void OnMouseEnterLeave(object sender, EventArgs e)
		{
			((Control)sender).Refresh();
		}

		void OnBoldPaint(object sender, PaintEventArgs e)
		{
			Paint(sender, e, 0);
		}

		void OnItalicPaint(object sender, PaintEventArgs e)
		{
			Paint(sender, e, 1);
		}

		void OnUnderlinePaint(object sender, PaintEventArgs e)
		{
			Paint(sender, e, 2);
		}

		void Paint(object sender, PaintEventArgs e, int imageIndex)
		{
			CheckBox checkBox = (CheckBox)sender;
			Rectangle rect = checkBox.ClientRectangle;
			bool isMouseOver = rect.Contains(checkBox.PointToClient(Control.MousePosition));
			bool enabled = checkBox.Enabled;
			Color hiliteColor = enabled ? ControlStyleUtils.HighlightColor : SystemColors.ControlDark;
			if (checkBox.Checked || isMouseOver)
			{
				// The highlight alpha is the colour's own alpha scaled by 64/255 on hover or
				// 32/255 when only checked, rounded. For an opaque colour on hover: 255*64/255 +
				// 0.5 = 64.5, truncated to 64.
				int alpha = isMouseOver ? 64 : 32;
				using (Brush hiliteBrush = new SolidBrush(Color.FromArgb(((int)( ((hiliteColor.A)*(float)alpha)/255f + 0.5f))&0xFF, hiliteColor.R, hiliteColor.G, hiliteColor.B)))
				{
					e.Graphics.FillRectangle(hiliteBrush, rect);
				}
				Pen pen;
				// This tests the selector's Enabled, not the box's enabled. The shared system pen
				// is never disposed; only the pen created here is.
				if (!Enabled)
				{
					pen = SystemPens.InactiveBorder;
				}
				else
				{
					pen = new Pen(ControlStyleUtils.BorderHighlightColor, 1);
				}
				e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
				if (Enabled)
				{
					pen.Dispose();
				}
			}
			else
			{
				// The parent's client area is mapped into this box's coordinates so the brush
				// lines up with the parent's background.
				Rectangle maskBounds = checkBox.RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle));
				Brush parentBrush = ControlStyleUtils.CreateBackgroundBrush(maskBounds, GetDrawBackground());
				e.Graphics.FillRectangle(parentBrush, e.ClipRectangle);
				if (GetDrawBackground())
				{
					parentBrush.Dispose();
				}
			}
			if (!enabled)
			{
				ImageAttributes attributes = new ImageAttributes();
				ColorMatrix matrix = new ColorMatrix();
				Color color = SystemColors.GrayText;
				// The fourth matrix row is a translation, so GrayText's channels, scaled to 0–1,
				// are added to each icon pixel's RGB.
				matrix.Matrix40 = color.R/255.0f;
				matrix.Matrix41 = color.G/255.0f;
				matrix.Matrix42 = color.B/255.0f;
				attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				e.Graphics.DrawImage(m_iconsImageList.Images[imageIndex], new Rectangle(1, 1, 15, 15), 0, 0, 15, 15, GraphicsUnit.Pixel, attributes);
				attributes.Dispose();
			}
			else
			{
				e.Graphics.DrawImageUnscaled(m_iconsImageList.Images[imageIndex], 1, 1);
			}
			if (m_showFocusCues && checkBox.Focused)
			{
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}
		}

		///<summary>
		/// Raises the ChangeUICues event.
		///</summary>
		///<param name="e">A UICuesEventArgs that contains the event data.</param>
		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues (e);
			// Paint draws the focus rectangle only when this flag is set.
			m_showFocusCues = e.ShowFocus;
		}


		///<summary>
		/// Releases the unmanaged resources used by the Control and its child
		/// controls and optionally releases the managed resources.
		///</summary>
		///<param name="disposing">true to release both managed and unmanaged
		///resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// The image list isn't held in components, so it has to be released here.
				m_iconsImageList.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			m_checkBold = new CheckBox();
			m_checkItalic = new CheckBox();
			m_checkUnderline = new CheckBox();
			SuspendLayout();
			// 
			// m_checkBold
			// 
			m_checkBold.Appearance = Appearance.Button;
			m_checkBold.FlatStyle = FlatStyle.Flat;
			m_checkBold.Location = new Point(1, 1);
			m_checkBold.Margin = new Padding(3, 3, 1, 3);
			m_checkBold.Name = "m_checkBold";
			m_checkBold.Size = new Size(18, 18);
			m_checkBold.TabIndex = 0;
			m_checkBold.MouseLeave += OnMouseEnterLeave;
			m_checkBold.Paint += OnBoldPaint;
			m_checkBold.MouseEnter += OnMouseEnterLeave;
			m_checkBold.CheckedChanged += OnCheckedChanged;
			// 
			// m_checkItalic
			// 
			m_checkItalic.Appearance = Appearance.Button;
			m_checkItalic.FlatStyle = FlatStyle.Flat;
			m_checkItalic.Location = new Point(21, 1);
			m_checkItalic.Margin = new Padding(1, 3, 3, 3);
			m_checkItalic.Name = "m_checkItalic";
			m_checkItalic.Size = new Size(18, 18);
			m_checkItalic.TabIndex = 1;
			m_checkItalic.MouseLeave += OnMouseEnterLeave;
			m_checkItalic.Paint += OnItalicPaint;
			m_checkItalic.MouseEnter += OnMouseEnterLeave;
			m_checkItalic.CheckedChanged += OnCheckedChanged;
			// 
			// m_checkUnderline
			// 
			m_checkUnderline.Appearance = Appearance.Button;
			m_checkUnderline.FlatStyle = FlatStyle.Flat;
			m_checkUnderline.Location = new Point(40, 1);
			m_checkUnderline.Name = "m_checkUnderline";
			m_checkUnderline.Size = new Size(18, 18);
			m_checkUnderline.TabIndex = 2;
			m_checkUnderline.MouseLeave += OnMouseEnterLeave;
			m_checkUnderline.Paint += OnUnderlinePaint;
			m_checkUnderline.MouseEnter += OnMouseEnterLeave;
			m_checkUnderline.CheckedChanged += OnCheckedChanged;
			// 
			// BIUSelector
			// 
			BackColor = System.Drawing.SystemColors.Control;
			Controls.Add(m_checkUnderline);
			Controls.Add(m_checkItalic);
			Controls.Add(m_checkBold);
			Name = "BIUSelector";
			Size = new Size(60, 20);
			ResumeLayout(false);

		}
		#endregion
	}
}
