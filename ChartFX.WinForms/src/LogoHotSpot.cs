/*
 * Paints a placeholder panel over a chart: a background fill, a logo with an optional side image
 * sized to the available bounds, a scaled preview of the chart exported to an image, and two
 * centered text lines from the string table. DrawItem picks the images by width, drops pieces that
 * do not fit by height, and loads images under sharedMutex. A mouse press on the chart is hooked
 * in OnAttached and unhooked in OnDetaching. It runs HandleLogoClick, which shows a license
 * dialog, may open an upgrade URL, and then repaints the chart. The exported preview is kept in
 * chartImage until ReleaseResources disposes it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using AdornmentLib = ChartFX.WinForms.Adornments;

namespace ChartFX.WinForms
{
	internal sealed class LogoHotSpot: AdornmentBase, IHotSpot, ICommandContext
	{
		/// <summary>
		/// Preview export of the chart, built on the first paint that has room for a preview and
		/// reused on later paints.
		/// </summary>
		Image chartImage;
		/// <summary>
		/// Created lazily by the IHotSpot.Link getter and then reused.
		/// </summary>
		SysaVo.WinForms.Link	link;

		public LogoHotSpot(Chart a): base(a)
		{
		}

		static void OpenUrl(string a)
		{
			System.Diagnostics.Process.Start(a);
		}

		/// <summary>
		/// Any mouse button triggers the dialog; both event arguments are ignored.
		/// </summary>
		void OnChartMouseDown( object a, MouseEventArgs aC )
		{
			HandleLogoClick(chart);
		}

		/// <summary>
		/// Cancel returns with no state change. Any other result clears the license flags, sets a
		/// pending check and repaints. If launching the upgrade URL throws SecurityException, the
		/// URL is shown in a message formatted from "DevStudioLink" instead.
		/// </summary>
		internal static void HandleLogoClick(Chart chart)
		{
			Internal.UI.LicenseDialog ds = new Internal.UI.LicenseDialog(chart);

			if ( ds.ShowDialog() == DialogResult.Cancel )
				return;

			if ( ds.UpgradeSelected )
			{
				string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "http://{0}", GetUpgradeUrl(chart));

				try
				{
					OpenUrl(url);
				}
				catch ( System.Security.SecurityException )
				{
					string format = ( ( IStringAmbient ) chart ).GetStringFromTable("DevStudioLink");
					string s = String.Format(System.Globalization.CultureInfo.InvariantCulture, format, url);
					chart.ShowMessage(s, null);
				}
			}

			chart.License.ClearFlags();
			SubscriptionLicense.SetPendingCheck(true);
			chart.InitializeBackground();
			chart.Invalidate();
		}

		/// <summary>
		/// The handler is removed in OnDetaching; delegates compare by target and method, so the
		/// new delegate there removes this one.
		/// </summary>
		protected override void OnAttached( DockableFrame dY )
		{
			( ( Control ) chart ).MouseDown += new MouseEventHandler(this.OnChartMouseDown);

			base.OnAttached(dY);
		}

		protected override void OnDetaching()
		{
			( ( Control ) chart ).MouseDown -= new MouseEventHandler(this.OnChartMouseDown);

			base.OnDetaching();
		}

		/// <summary>
		/// A null name means "no image", so callers can pass a cleared logoName or imageName and
		/// get null back.
		/// </summary>
		private static Image LoadImage( string t )
		{
			if ( t == null )
				return null;

			return ( Image ) Chart.ResolveResource(t + ".png", true);
		}

		protected override AdornmentFlags DrawItem( AdornmentItem o, IGraphicsEx j, ref Rectangle A_2, ref AdornmentInfo ao, ref PaintInfo ap )
		{
			Point		offset = new Point(0, 0);

			// first paint the background
			Color		c = ao.clrBack;
			Rectangle	bounds = A_2;
			Rectangle	textBounds = A_2;

			{
				// The fill uses ao.clrBack and the full original rectangle before any paintBar
				// branch changes A_2 or c.
				SolidBrush v = new SolidBrush(c);

				j.CurrentObject = this;
				j.PaintRectangle ( v, null, A_2 ); 
				j.CurrentObject = null;
				v.Dispose();
			}

			// With OnlyUserContent, both the layout and text bounds become the chart area. Without
			// Background, only the color used for text brightness changes. Otherwise offset shifts
			// positions by the chart area origin or by the frame origin relative to A_2. bounds
			// keeps the original rectangle for clipping.
			if ( ( ap.paintBar & PaintBar.OnlyUserContent ) != 0 )
				A_2 = textBounds = ambient.ScaleInfo.m_chartAreaBounds;
			else if ( ( ap.paintBar & PaintBar.Background ) == 0 )
				c = chart.BackColor;
			else if ( ( ap.paintBar & PaintBar.PaintingFrame ) == 0 )
			{
				offset.X = ambient.ScaleInfo.m_chartAreaBounds.Left;
				offset.Y = ambient.ScaleInfo.m_chartAreaBounds.Top;
			}
			else
			{
				offset.X = frame.Origin.X - A_2.Left;
				offset.Y = frame.Origin.Y - A_2.Top;
			}

			Point	imagePos = new Point(0, 0);
			Point	logoPos = new Point(0, 0);
			string	logoName = "LogoSmall";
			string	imageName = null;
			int		msgFontSize = 8;
			int		useFontSize;

			// Text is black on backgrounds brighter than 0.5 and white otherwise; the same color
			// tints the side image.
			Color	a = Color.White;

			if ( c.GetBrightness() > 0.5 )
				a = Color.Black;
		
			string s;
			string s2;

			{
				string format = ( ( IStringAmbient ) ambient).GetStringFromTable("DevStudioMsg");
				s = String.Format(System.Globalization.CultureInfo.InvariantCulture, format, GetCompanyName(chart));
			}

			s2 = ( ( IStringAmbient ) ambient).GetStringFromTable("DevStudioUse");

			// figure out how much height the message needs
			int n = MeasureTextHeight(j, msgFontSize, s, A_2);

			// Width chooses the layout. Under 200, only the tall "Logo" (82 high) appears with
			// 10pt text. Under 600, the 54-high small logo plus "DevStudioSmall" with 12pt text.
			// Otherwise "DevStudio" with 14pt. For example, width 400 gives LogoSmall, h 54 and
			// 12pt.
			logoPos.Y = A_2.Top + 10 + offset.Y;
			int		h = 54;

			if ( A_2.Width < 200 )
			{
				logoName = "Logo";
				h = 82;
				useFontSize = 10;
			}
			else if ( A_2.Width < 600 )
			{
				imageName = "DevStudioSmall";
				useFontSize = 12;
			}
			else
			{
				imageName = "DevStudio";
				useFontSize = 14;
			}

			int useHeight = MeasureTextHeight(j, useFontSize, s2, A_2);
			int useTop = logoPos.Y + h;
			int previewTop = useTop + useHeight;

			// If the use text would end below the height, this first retries with the small logo
			// and no 10-pixel margin, then with no logo at all. The side image is dropped in
			// either case.
			if ( A_2.Height < previewTop )
			{
				logoName = "LogoSmall";
				h = 54;
				logoPos.Y = A_2.Top + offset.Y;
				useTop = logoPos.Y + h;
				previewTop = useTop + useHeight;

				if ( A_2.Height < previewTop )
				{
					logoName = null;
					h = 0;
					useTop = logoPos.Y;
					previewTop = useTop + useHeight;
				}

				imageName = null;
			}

			ImageAttributes	attributes = null;
			Image			logo;
			Image			image;
			int				logoWidth;
			Size			imageSize;

			// The images are loaded and measured under the mutex, which is released during layout
			// and taken again for drawing.
			sharedMutex.WaitOne();
			logo = LoadImage(logoName);
			image = LoadImage(imageName);

			if ( logo != null )
				logoWidth = logo.Width;
			else
				logoWidth = 0;

			if ( image != null )
				imageSize = image.Size;
			else
				imageSize = Size.Empty;

			sharedMutex.ReleaseMutex();

			// With no side image, only the logo is centered. With one, logo and image are centered
			// as a single row, and the image is centered vertically on the logo height h.
			if ( image == null )
				logoPos.X = ( A_2.Left + A_2.Right - logoWidth ) / 2;
			else
			{
				attributes = new ImageAttributes();

				// tint the image with the text color
				if ( a != Color.White )
				{
					// The matrix starts as the identity, so only R, G and B are scaled and alpha
					// is kept. Black zeroes all three, so the image is drawn in black.
					ColorMatrix matrix = new ColorMatrix();

					matrix.Matrix00 = a.R / 255f;
					matrix.Matrix11 = a.G / 255f;
					matrix.Matrix22 = a.B / 255f;
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}

				int totalWidth = logoWidth + imageSize.Width;

				logoPos.X = A_2.Left + ( A_2.Width - totalWidth ) / 2 + offset.X;
				imagePos.X = logoPos.X + logoWidth;
				imagePos.Y = logoPos.Y + ( h - imageSize.Height ) / 2;
			}

			// Drawing is clipped to the original bounds, and the saved background is redrawn
			// first.
			GraphicsRegion region = j.CreateRegion(( RectangleF ) bounds);

			j.Clip = region;
			savedBackground.Draw(j, bounds, Color.Empty);

			// When the bottom message does not fit, its font size is zeroed, so DrawCenteredText
			// skips it.
			if ( A_2.Height < previewTop + n )
			{
				n = 0;
				msgFontSize = 0;
			}

			Size previewSize = Size.Empty;

			// The preview takes the row width at a 5:3 ratio; a 300-wide row gives 300×180. If the
			// space is short but over 80, the preview is rebuilt from space minus 10; a space of
			// 130 gives 120 high and 200 wide. Otherwise there is no preview. Half the leftover
			// space then shifts every item down to center the block.
			if ( image != null && A_2.Width > 200 )
			{
				previewSize.Width = logoWidth + imageSize.Width;
				previewSize.Height = previewSize.Width * 3 / 5;

				int space = A_2.Height - ( previewTop + n );

				if ( space - previewSize.Height < 0 )
				{
					if ( space > 80 )
					{
						previewSize.Height = space - 10;
						previewSize.Width = previewSize.Height * 5 / 3;
					}
					else
						previewSize = Size.Empty;
				}

				// vertically center everything
				if ( ! previewSize.IsEmpty )
				{
					space -= previewSize.Height;
					space /= 2;
					logoPos.Y += space;
					imagePos.Y += space;
					useTop += space;
					previewTop += space;
				}
			}

			sharedMutex.WaitOne();

			if ( logo != null )
				j.DrawImage(logo, logoPos.X, logoPos.Y);

			if ( image != null )
			{
				if ( attributes != null )
				{
					Rectangle r = new Rectangle(imagePos, imageSize);

					j.DrawImage(image, r, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, attributes);
					attributes.Dispose();
				}
				else
					j.DrawImage(image, imagePos.X, imagePos.Y);
			}

			sharedMutex.ReleaseMutex();

			if ( ! previewSize.IsEmpty )
			{
				IAdornment	border = null;
				Color		savedBackColor = Color.Empty;
				bool		restore = false;

				// The preview is exported only once. Frame background, border and license flags
				// are cleared first, and the chart is exported at four times the preview size as a
				// metafile. On SecurityException it falls back to a bitmap at twice the size.
				// Afterwards frame, back color and export size are restored and the layout is
				// recalculated.
				if ( chartImage == null )
				{
					restore = true;
					border = frame.Border;

					if ( chart.ShouldSerializeBackColor() )
						savedBackColor = chart.BackColor;

					frame.Background = null;
					frame.Border = null;
					chart.License.ClearFlags();

					try
					{
						chart.IgnoreBackground = true;
						chart.ExportImageSize = new Size(previewSize.Width * 4, previewSize.Height * 4);
						chartImage = chart.ExportMetafile(null);
					}
					catch ( System.Security.SecurityException )
					{
						chart.ExportImageSize = new Size(previewSize.Width * 2, previewSize.Height * 2);
						chartImage = chart.ExportBitmap(null);
					}

					chart.IgnoreBackground = false;
					chart.License.MarkValidated();
				}

				// The preview is centered under the logo and image row.
				int x = logoPos.X + ( logoWidth + imageSize.Width - previewSize.Width ) / 2;
				Rectangle previewRect = new Rectangle(x, previewTop, previewSize.Width, previewSize.Height);

				j.DrawImage(chartImage, ( RectangleF ) previewRect);

				if ( restore )
				{
					frame.Background = this;
					frame.Border = border;

					if ( ! savedBackColor.IsEmpty )
						chart.BackColor = savedBackColor;

					chart.ExportImageSize = Size.Empty;
					frame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
				}
			}

			// The use text goes at useTop; the message passes -1, so it sits at the bottom of
			// textBounds.
			DrawCenteredText(j, textBounds, useTop, useFontSize, s2, a);
			DrawCenteredText(j, textBounds, -1, msgFontSize, s, a);

			j.Clip = null;
			region.Dispose();

			return AdornmentFlags.Paint;
		}

		/// <summary>
		/// No command menu: an empty string and zero.
		/// </summary>
		int		ICommandContext.GetCommandMenu( out string A_0 )
		{
			A_0 = String.Empty;
			return 0;
		}

		void		ICommandContext.OnCommandEvent( object A_0, CommandsEventArgs A_1, ref bool A_2 )
		{
		}

		string		IHotSpot.ID
		{
			get
			{
				return null;
			}
		}

		string		IHotSpot.Title
		{
			get
			{
				return null;
			}
		}

		ILink		IHotSpot.Link
		{
			get
			{
				if ( link == null )
				{
					link = new SysaVo.WinForms.Link();
					link.Url = "http://" + GetUpgradeUrl(this.chart);
				}

				return link;
			}
		}

		protected override void ReleaseResources()
		{
			if ( chartImage != null )
			{
				chartImage.Dispose();
				chartImage = null;
			}
		}

		/// <summary>
		/// Returns the license extra value for key t, or the default s when the license has none.
		/// </summary>
		static  string GetExtraValue(Chart j, string t, string s )
		{
			string s2 = j.License.GetExtraValue(t);

			if ( s2 == null )
				return s;

			return s2;
		}

		internal static  string GetUpgradeUrl(Chart j )
		{
			return GetExtraValue(j, "DSU", "www.sysavo.com/upgradedevstudio/");
		}

		internal static string GetCompanyName(Chart j)
		{
			return GetExtraValue(j, "DSN", "SysaVo");
		}

		/// <summary>
		/// A size of 0 gives 0. Null text gives one font line height. Otherwise it returns the
		/// height of t wrapped to the rectangle width.
		/// </summary>
		static int MeasureTextHeight( IGraphicsEx v, int s, string t, Rectangle r )
		{
			if ( s == 0 )
				return 0;

			Font		hv = new Font("Verdana", s);
			int			h;

			if ( t == null )
				h = ( int ) v.GetFontHeight(hv);
			else
			{
				SizeF sF = v.MeasureString(t, hv, r.Width, false);

				h = ( int ) sF.Height;
			}

			hv.Dispose();
			return h;
		}

		/// <summary>
		/// If dd is 0 or more, the top is moved to dd and the text is centered, or left-aligned
		/// when its one-line width exceeds r.Width. A negative dd keeps r and aligns the text to
		/// its bottom.
		/// </summary>
		internal static void DrawCenteredText( IGraphicsEx v, Rectangle r, int dd, int s, string t, Color c )
		{
			if ( s == 0 )
				return;

			Font		hv = new Font("Verdana", s);
			Brush		hb = new SolidBrush(c);
			StringFormat sf = new StringFormat();
			Size		z;

			{
				SizeF szf = v.MeasureString(t, hv, 0, false);
				z = szf.ToSize();
			}

			sf.Alignment = StringAlignment.Center;

			if ( dd >= 0 )
			{
				r.Y = dd;

				// left-align if the text doesn't fit on one line.
				if ( z.Width > r.Width )
					sf.Alignment = StringAlignment.Near;
			}
			else
				sf.LineAlignment = StringAlignment.Far;

			v.DrawString(t, hv, hb, ( RectangleF ) r, sf);
			sf.Dispose();
			hb.Dispose();
			hv.Dispose();
		}
	}
}
