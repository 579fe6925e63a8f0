using System;
using System.Drawing;
using System.IO;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// A named set of colours: one for each element of the chart (ElementColor) and a list the
	/// series take their colours from in turn. Names are "Group" or "Group.Variant"; the variants
	/// of a group are its base series colours turned around the colour wheel.
	/// </summary>
	public sealed class Palette : IPersistable, IPropertyManagerContainer
	{
		private const string DefaultName = "Default";

		private static readonly string[] PropertyNames = new string[] { "Name" };

		/// <summary>
		/// Base series colours of the palettes.
		/// </summary>
		private static readonly int[] BaseSeriesColors = new int[]
		{
			0x4F81BD, 0xC0504D, 0x9BBB59, 0x8064A2, 0x4BACC6, 0xF79646, 0x2C4D75, 0x772C2A,
			0x5F7530, 0x4D3B62, 0x276A7C, 0xB65708, 0x729ACA, 0xCD7371, 0xAFC97A, 0x9983B5
		};

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private string name;
		private Color[] colors;
		private Color[] elementColors;

		public Palette(string name)
		{
			SetName(string.IsNullOrEmpty(name) ? DefaultName : name);
		}

		public Palette(Palette palette)
		{
			SetName(palette == null ? DefaultName : palette.name);
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The series colours, in the order series take them.
		/// </summary>
		public Color[] Colors
		{
			get { return colors; }
		}

		private void SetName(string paletteName)
		{
			name = paletteName;
			int variant = GetVariant(paletteName);
			colors = new Color[BaseSeriesColors.Length];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = Rotate(Color.FromArgb(255, Color.FromArgb(BaseSeriesColors[i])), variant * 33);
			elementColors = new Color[(int)ElementColor.NumElements];
			for (int i = 0; i < elementColors.Length; i++)
				elementColors[i] = GetDefaultElementColor((ElementColor)i);
		}

		/// <summary>
		/// A number for the palette name (0 for the default palette) that picks how far its colours
		/// are turned.
		/// </summary>
		private static int GetVariant(string paletteName)
		{
			if (string.Equals(paletteName, DefaultName, StringComparison.OrdinalIgnoreCase))
				return 0;
			int hash = 0;
			foreach (char c in paletteName.ToUpperInvariant())
				hash = (hash * 31 + c) & 0x7fff;
			return hash % 10 + 1;
		}

		private static Color Rotate(Color color, int degrees)
		{
			if (degrees == 0)
				return color;
			float hue = (color.GetHue() + degrees) % 360f;
			return FromHsb(hue, color.GetSaturation(), color.GetBrightness());
		}

		private static Color FromHsb(float hue, float saturation, float lightness)
		{
			float c = (1 - Math.Abs(2 * lightness - 1)) * saturation;
			float x = c * (1 - Math.Abs(hue / 60f % 2 - 1));
			float m = lightness - c / 2;
			float r, g, b;
			if (hue < 60) { r = c; g = x; b = 0; }
			else if (hue < 120) { r = x; g = c; b = 0; }
			else if (hue < 180) { r = 0; g = c; b = x; }
			else if (hue < 240) { r = 0; g = x; b = c; }
			else if (hue < 300) { r = x; g = 0; b = c; }
			else { r = c; g = 0; b = x; }
			return Color.FromArgb(Clamp((r + m) * 255), Clamp((g + m) * 255), Clamp((b + m) * 255));
		}

		private static int Clamp(float value)
		{
			return Math.Max(0, Math.Min(255, (int)Math.Round(value)));
		}

		private static Color GetDefaultElementColor(ElementColor element)
		{
			switch (element)
			{
				case ElementColor.Background:
				case ElementColor.PlotArea2D:
				case ElementColor.LegendBackground:
				case ElementColor.DataBack:
				case ElementColor.DataBackground:
				case ElementColor.TooltipBackground:
				case ElementColor.TitlesBack:
					return Color.White;
				case ElementColor.AlternateBackground:
				case ElementColor.DataBackAlternate:
				case ElementColor.ToolbarBackground:
					return Color.FromArgb(240, 240, 240);
				case ElementColor.PlotArea3D:
					return Color.FromArgb(248, 248, 248);
				case ElementColor.AxesAlternate:
					return Color.FromArgb(242, 242, 242);
				case ElementColor.AxesAndGridlines:
				case ElementColor.DataGridlines:
					return Color.FromArgb(191, 191, 191);
				case ElementColor.Border:
				case ElementColor.BorderVivid:
					return Color.FromArgb(128, 128, 128);
				case ElementColor.BorderLight:
					return Color.FromArgb(224, 224, 224);
				case ElementColor.CustomGridLines:
					return Color.FromArgb(192, 0, 0);
				case ElementColor.AxisSections:
					return Color.FromArgb(230, 236, 245);
				case ElementColor.DataTitlesBack:
					return Color.FromArgb(220, 220, 220);
				case ElementColor.HighlightBorder:
					return Color.FromArgb(255, 128, 0);
				case ElementColor.HighlightBackText:
					return Color.FromArgb(255, 255, 192);
				case ElementColor.MarkerBorder:
					return Color.FromArgb(64, 64, 64);
				default:
					return Color.Black;
			}
		}

		public Color GetElementColor(ElementColor element)
		{
			int index = (int)element;
			if (index < 0 || index >= elementColors.Length)
				return Color.Empty;
			return elementColors[index];
		}

		/// <summary>
		/// The colour of the series at index (the list starts again after its end).
		/// </summary>
		public Color GetSeriesColor(int index)
		{
			if (index < 0)
				index = 0;
			return colors[index % colors.Length];
		}

		/// <summary>
		/// Puts the names of the palettes of group into names: the n-th palette of the group goes
		/// to names[slots[n]]; slots of -1 are skipped. The first palette of a group is named after
		/// the group, the others "Group.n".
		/// </summary>
		public void GetSubPalettes(string group, string[] names, int[] slots)
		{
			for (int i = 0; i < slots.Length; i++)
			{
				int slot = slots[i];
				if (slot < 0 || slot >= names.Length)
					continue;
				names[slot] = i == 0 ? group : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", group, i);
			}
		}

		/// <summary>
		/// Paints the series colours of the named palette side by side in bounds.
		/// </summary>
		public static void DrawPreview(Graphics graphics, Rectangle bounds, string paletteName)
		{
			Palette palette = new Palette(paletteName);
			const int swatches = 8;
			int width = Math.Max(1, bounds.Width / swatches);
			for (int i = 0; i < swatches; i++)
			{
				using (Brush brush = new SolidBrush(palette.GetSeriesColor(i)))
					graphics.FillRectangle(brush, bounds.X + i * width, bounds.Y + 1, width - 1, bounds.Height - 2);
			}
		}

		public override string ToString()
		{
			return name;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			writer.Write("Name", name);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			string value = name;
			if (reader.Read("Name", ref value))
				SetName(string.IsNullOrEmpty(value) ? DefaultName : value);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}
	}
}
