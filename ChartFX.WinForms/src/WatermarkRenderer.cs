/*
 * Paints a watermark over a chart's area: a faded logo scaled to fit, a line with the runtime and
 * chart assembly versions, and a serial string. DrawWatermark drives the sequence. It loads the
 * logo once into a static cache and hands the chart area to DrawImageLayout, which for the Tile
 * layout calls DrawFadedImage. It reads the version through GetVersion and GetFileVersion. The
 * opacity argument sets the alpha of both the image and the text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal static class WatermarkRenderer
	{
		/// <summary>
		/// Shared by every call and every chart. It stays null while resource lookup returns null,
		/// so the lookup repeats on each call and drawing is skipped.
		/// </summary>
		static private System.Drawing.Image watermarkImage;

		static public void DrawWatermark( IGraphicsEx graphics, Chart chart, float opacity )
		{
			System.Drawing.Image logo = null;

			if ( WatermarkRenderer.watermarkImage == null )
				WatermarkRenderer.watermarkImage = (System.Drawing.Image) Chart.ResolveResource( "Watermark.png", true );

			logo = WatermarkRenderer.watermarkImage;

			if ( logo == null )
				return;

			ChartFX.WinForms.Internal.IAmbient ambient = chart;

			ChartFX.WinForms.Internal.ScaleInfoBase scaleInfo = ambient.ScaleInfo;

			System.Drawing.Rectangle rectangle = scaleInfo.m_chartAreaBounds;

			// Tile is passed, so this reaches DrawFadedImage. The rectangle is passed by ref, but
			// DrawImageLayout does not change it.
			WatermarkRenderer.DrawImageLayout( graphics, ref rectangle, logo, ImageLayout2.Tile, chart.PlotAreaColor, opacity );

			System.Version version = WatermarkRenderer.GetVersion();

            string str = string.Format(ambient.Culture, "Chart FX {0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.Revision);

            version = Environment.Version;

            string str2 = string.Format(ambient.Culture, "Framework {0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.Revision);

			// Alpha is opacity scaled to 0–255; for example 0.5 gives 127, since the int cast
			// truncates 127.5.
			ChartFX.WinForms.Internal.DrawText drawText = new ChartFX.WinForms.Internal.DrawText( System.Drawing.Color.FromArgb( (int) ( opacity * 255 ), 0, 0, 0 ), StringAlignment.Far, StringAlignment.Far );

			drawText.DrawString( graphics, ambient.AmbientFont, str2 + " - " + str, ref rectangle );

			drawText.Dispose();

			// The table entry is used as a format string, with the license serial as its only
			// argument.
			string str3 = ambient.GetStringFromTable( "Serial" );
            object[] objArray1 = new object[] { chart.License.GetSerial() };

            str3 = string.Format(ambient.Culture, str3, objArray1);

			drawText = new ChartFX.WinForms.Internal.DrawText( System.Drawing.Color.FromArgb( (int) ( opacity * 255 ), 0, 0, 0 ), StringAlignment.Far, StringAlignment.Near );

			drawText.DrawString( graphics, ambient.AmbientFont, str3, ref rectangle );

			drawText.Dispose();
		}

		static private void DrawFadedImage( IGraphicsEx graphics, System.Drawing.Image image, System.Drawing.Rectangle bounds, System.Drawing.Color backColor, float opacity )
		{
		    var fill = new ImageAttributes();

		    var drawingMatrix = new ColorMatrix();

		    // Zero opacity selects a default fade. Matrix33 scales alpha, so a light back color
		    // (brightness at least 0.5) keeps 10 percent and a dark one keeps 7.5 percent.
		    if ( opacity == 0F )
		    {
		        if ( backColor.GetBrightness() >= 0.5 )
		            drawingMatrix.Matrix33 = 0.1F;
		        else
		            drawingMatrix.Matrix33 = 0.075F;
		    }
		    else
				drawingMatrix.Matrix33 = opacity;

		    fill.SetColorMatrix( drawingMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

			int imageWidth = image.Width;

			int imageHeight = image.Height;

			int boundsWidth = bounds.Width;

			int boundsHeight = bounds.Height;

			Rectangle rect = new Rectangle( 0, 0, 0, 0 );

			// Compares aspect ratios by cross-multiplying instead of dividing; it is true when the
			// bounds are relatively wider than the image, so height limits the fit with a tenth
			// margin top and bottom. Example: bounds 600x200 and image 100x50 give 30000 > 20000,
			// so Y+20, Height 160, Width 320, X+140.
			if ( boundsWidth * imageHeight > boundsHeight * imageWidth )
			{
				rect.Y = bounds.Y + ( boundsHeight / 10 );

				rect.Height = boundsHeight - ( boundsHeight / 5 );

				rect.Width = rect.Height * imageWidth / imageHeight;

				rect.X = bounds.X + ( ( boundsWidth - rect.Width ) / 2 );
			}
			else
			{
				// Here width limits the fit. Example: bounds 400x200 and image 100x50 give 20000,
				// which is not greater, so X+40, Width 320, Height 160, Y+20.
				rect.X = bounds.X + ( boundsWidth / 10 );

				rect.Width = boundsWidth - ( boundsWidth / 5 );

				rect.Height = rect.Width * imageHeight / imageWidth;

				rect.Y = bounds.Y + ( ( boundsHeight - rect.Height ) / 2 );
			}

			// The source rectangle covers the whole image in pixels, and fill applies the alpha
			// scaling.
			graphics.DrawImage( image, rect, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, fill );

			fill.Dispose();
		}

		static private void DrawImageLayout( IGraphicsEx graphics, ref System.Drawing.Rectangle bounds, System.Drawing.Image image, ImageLayout2 layout, System.Drawing.Color backColor, float opacity )
		{
			int x;

			int y;

			Size size;

			switch ( layout )
			{
				case ImageLayout2.Stretch:
					graphics.DrawImage( image, (RectangleF) bounds );
					break;

				case ImageLayout2.TopLeft:
					graphics.DrawImage( image, bounds.Left, bounds.Top );
					break;

				// This case tiles copies at natural size from the top-left corner, stepping by the
				// image size until each row and column passes the bounds.
				case ImageLayout2.TopRight:
					size = image.Size;
					y = bounds.Top;
					while ( y < bounds.Bottom )
					{
						x = bounds.Left;

						while ( x < bounds.Right )
						{
							graphics.DrawImage( image, x, y );
							x += size.Width;
						}

						y += size.Height;
					}
					break;

				case ImageLayout2.Center:
					size = image.Size;
					graphics.DrawImage( image, ( bounds.Width - size.Width ) / 2, ( bounds.Height - size.Height ) / 2 );
					break;

				case ImageLayout2.Tile:
					WatermarkRenderer.DrawFadedImage( graphics, image, bounds, backColor, opacity );
					break;
			}
		}

	    static private System.Version GetVersion()
		{
			System.Version version = null;

			System.Reflection.Assembly assembly = typeof( Chart ).Assembly;

			if ( version == null )
			{
				try
				{
					// A SecurityException while reading the file version leaves version null, so
					// the assembly name version below is used instead.
					version = WatermarkRenderer.GetFileVersion( assembly );
				}
				catch ( System.Security.SecurityException )
				{
					version = null;
				}
			}

			if ( version == null )
				version = assembly.GetName().Version;

			return version;
		}

	    static private System.Version GetFileVersion( System.Reflection.Assembly assembly )
	    {
	        // Location is empty for assemblies loaded from memory; returning null then makes
	        // GetVersion fall back.
	        if (!string.IsNullOrEmpty(assembly.Location))
	        {
	            var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
	            return new System.Version(versionInfo.FileMajorPart,
	                versionInfo.FileMinorPart,
	                versionInfo.FileBuildPart,
	                versionInfo.FilePrivatePart);
	        }

	        return null;
	    }


	
		/// <summary>
		/// Layout choices for DrawImageLayout; DrawWatermark passes only Tile.
		/// </summary>
		private enum ImageLayout2
		{
			Stretch = 0,
			TopLeft = 1,
			TopRight = 2,
			Center = 3,
			Tile = 4
		}
	}
}
