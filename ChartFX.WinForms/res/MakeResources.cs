// Writes the chart's binary resources in their plainest working form: every image is a
// blank (transparent) placeholder of the size its users cut it into; no vector art.
//   Res.ChartFX.WinForms.resources  -> ChartFX.WinForms.Res.ChartFX.WinForms.resources
//       (Chart.ResolveResource / LicenseHelper: the trial logo images, the watermark, the custom
//       grid-line adjuster icons, and the licence notice texts RenderingErrorCode.1-3; it holds no
//       licence data, so every licence stays unvalidated)
//   Properties.a.resources          -> ChartFX.WinForms.Properties.a.resources
//       (hidden resource: blank image strips only, no strings)
//   iconstrip.png, galleryicon.png  -> ChartFX.WinForms.Res.iconstrip.png / .Res.galleryicon.png
// Build and run with Mono from this folder:  mcs -r:System.Drawing MakeResources.cs && mono MakeResources.exe
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;

static class MakeResources
{
	static Bitmap Blank(int width, int height)
	{
		Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
		using (Graphics g = Graphics.FromImage(bitmap))
			g.Clear(Color.Transparent);
		return bitmap;
	}

	// A strip of count frames of frameWidth x frameHeight (ImageList.Images.AddStrip cuts it).
	static Bitmap Strip(int frameWidth, int frameHeight, int count)
	{
		return Blank(frameWidth * count, frameHeight);
	}

	static void Main()
	{
		using (ResourceWriter w = new ResourceWriter("Res.ChartFX.WinForms.resources"))
		{
			// LogoHotSpot: "Logo" is 82 high, "LogoSmall" 54; the side images beside them.
			w.AddResource("Logo.png", Blank(160, 82));
			w.AddResource("LogoSmall.png", Blank(160, 54));
			w.AddResource("DevStudio.png", Blank(120, 54));
			w.AddResource("DevStudioSmall.png", Blank(80, 54));
			w.AddResource("Watermark.png", Blank(64, 64));
			w.AddResource("lineAdjusterBottom.png", Blank(9, 6));
			w.AddResource("lineAdjusterLeft.png", Blank(6, 9));
			// SubscriptionLicense.GetStatusCode: 1 the subscription period is over, 2 the key
			// could not be read, 3 no valid licence.
			w.AddResource("RenderingErrorCode.1", "The chart's subscription licence has expired.");
			w.AddResource("RenderingErrorCode.2", "The chart's licence key is not valid.");
			w.AddResource("RenderingErrorCode.3", "This chart is not licensed.");
		}

		using (ResourceWriter w = new ResourceWriter("Properties.a.resources"))
		{
			w.AddResource("AscendingDescending", Strip(16, 16, 4));
			w.AddResource("DataFieldType", Strip(16, 16, 16));
			w.AddResource("fontstyle", Strip(15, 15, 3));
			w.AddResource("GalleryStrip", Strip(48, 48, 64));
			w.AddResource("GridLinesPresets", Strip(16, 16, 8));
			w.AddResource("GridLineStyles", Strip(33, 15, 5));
			w.AddResource("GridLineThickness", Strip(52, 15, 8));
			w.AddResource("ImageListButton", Strip(8, 54, 6));
			w.AddResource("redXButton", Strip(16, 16, 3));
			w.AddResource("RotateControlBackgroundImage", Blank(64, 64));
			w.AddResource("ScrollUpDown", Strip(16, 16, 4));
			w.AddResource("slider_bar", Blank(100, 6));
			w.AddResource("SliderIconStrip", Strip(18, 18, 16));
			w.AddResource("TextOrientation", Strip(16, 16, 5));
			w.AddResource("updownarrows", Strip(16, 16, 4));
		}

		// IconStrip: four 16x16 icons; DockAreaSelector: the gallery picture between the dock buttons.
		Strip(16, 16, 4).Save("iconstrip.png", ImageFormat.Png);
		Blank(64, 48).Save("galleryicon.png", ImageFormat.Png);
	}
}
