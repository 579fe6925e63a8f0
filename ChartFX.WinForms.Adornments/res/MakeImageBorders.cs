// Writes the placeholder image-border resources ImageBorders.resources and Stock.resources
// (embedded as ChartFX.WinForms.Adornments.Res.ImageBorders / .Res.Stock) in their plainest
// working form: every ImageBorderType has the same layout, cut from blank 24x24 strips of 8x8
// cells (a transparent border image and a white mask, which the painter tints with the border
// colour), with tiled edges; the Rounded* types also take the round stock outline on all four
// sides.
// Build and run with Mono from this folder:  mcs -r:System.Drawing MakeImageBorders.cs && mono MakeImageBorders.exe
using System;
using System.Drawing;
using System.IO;
using System.Resources;

static class MakeImageBorders
{
	static readonly string[] Types = {
		"Embed", "Emboss", "Arch", "ArchThick", "ArchStroke", "ArchStrokeThick", "Solid", "SolidRivet",
		"SolidLines", "SolidLinesRivet", "Open", "OpenRivet", "OpenLines", "OpenLinesRivet", "Colonial",
		"Slide", "Rounded", "RoundedCaption", "RoundedShadow", "RoundedCaptionShadow", "Aqua", "Butterfly",
		"Gel", "Museum", "Pulsar" };

	const int Cell = 8;

	// The cells in slot order: top-left, top, top-right, left, right, bottom-left, bottom, bottom-right.
	static readonly Point[] Cells = {
		new Point(0, 0), new Point(1, 0), new Point(2, 0), new Point(0, 1),
		new Point(2, 1), new Point(0, 2), new Point(1, 2), new Point(2, 2) };

	static void Rect(BinaryWriter w, int x, int y, int width, int height)
	{
		w.Write((short)x); w.Write((short)y); w.Write((short)width); w.Write((short)height);
	}

	// ImageStrip.ReadRegions: count, groups, then per group its slot and rectangle.
	static void Regions(BinaryWriter w, int firstSlot)
	{
		w.Write((short)(firstSlot + Cells.Length));
		w.Write((short)Cells.Length);
		for (int i = 0; i < Cells.Length; i++)
		{
			w.Write((short)(firstSlot + i));
			Rect(w, Cells[i].X * Cell, Cells[i].Y * Cell, Cell, Cell);
		}
	}

	// Adornment.LoadAdornment followed by StockBorderAdornment.ReadExtras.
	static string Layout(string type)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write(type.StartsWith("Rounded") ? "MaskScale, RoundedRectStock, All" : "MaskScale");
		w.Write(type);
		w.Write("Image");
		Rect(w, 0, 0, 0, 0);              // Outline
		Rect(w, 0, 0, 0, 0);              // InnerBounds
		Rect(w, 0, 0, 0, 0);              // Area
		Rect(w, 1, 1, 0, 0);              // Padding: edges (and masks) are tiled, never stretched
		Rect(w, 0, 0, 0, 0);              // Offset
		w.Write((short)0);                // Thickness
		Rect(w, 0, 0, 0, 0);              // Inset
		w.Write((short)0);                // Spacing
		Rect(w, 0, 0, 0, 0);              // Clip
		Rect(w, 0, 0, 0, 0);              // Viewport
		w.Write((short)0);                // no markers
		Rect(w, 0, 0, 0, 0);              // Extent
		w.Write((short)0);                // no title parts
		Regions(w, 1);                    // border strip
		w.Write((short)-1);               // the mask strip shares its regions
		w.Flush();
		return Convert.ToBase64String(stream.ToArray());
	}

	static Bitmap Strip(Color color)
	{
		Bitmap bitmap = new Bitmap(3 * Cell, 3 * Cell);
		using (Graphics g = Graphics.FromImage(bitmap))
			g.Clear(color);
		return bitmap;
	}

	static void Main()
	{
		using (ResourceWriter writer = new ResourceWriter("ImageBorders.resources"))
		{
			foreach (string type in Types)
				writer.AddResource(type + ".txt", Layout(type));
			writer.AddResource("ImgBorder.bmp", Strip(Color.Transparent));
			writer.AddResource("ImgMask.bmp", Strip(Color.White));
		}

		// BorderImageSet reads its two images and then its regions (slots 15-22 once applied).
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		foreach (string set in new string[] { "Round", "Square" })
		{
			w.Write((short)Cells.Length);
			w.Write((short)Cells.Length);
			for (int i = 0; i < Cells.Length; i++)
			{
				w.Write((short)i);
				Rect(w, Cells[i].X * Cell, Cells[i].Y * Cell, Cell, Cell);
			}
		}
		w.Flush();
		using (ResourceWriter writer = new ResourceWriter("Stock.resources"))
		{
			writer.AddResource("Stock.txt", Convert.ToBase64String(stream.ToArray()));
			foreach (string set in new string[] { "Round", "Square" })
			{
				writer.AddResource("ImgBorder" + set + ".bmp", Strip(Color.Transparent));
				writer.AddResource("ImgMask" + set + ".bmp", Strip(Color.White));
			}
		}
	}
}
