using System.Drawing;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Fades colours of elements that are dimmed while another element is highlighted.
	/// </summary>
	internal static class DimColorEffect
	{
		private const int DimAlpha = 96;

		/// <summary>
		/// The colour faded to the alpha used for dimmed text.
		/// </summary>
		internal static Color DimTextColor(Color color)
		{
			return Color.FromArgb(color.A * DimAlpha / 255, color);
		}

		/// <summary>
		/// Fades the fill and border colours of the attributes to alpha; without transparency the
		/// colours are blended towards white instead.
		/// </summary>
		internal static void DimAttributes(AttributesBase attributes, int alpha, bool useAlpha)
		{
			attributes.color = Fade(attributes.color, alpha, useAlpha);
			attributes.alternateColor = Fade(attributes.alternateColor, alpha, useAlpha);
			attributes.border.color = Fade(attributes.border.color, alpha, useAlpha);
			attributes.line.color = Fade(attributes.line.color, alpha, useAlpha);
		}

		private static Color Fade(Color color, int alpha, bool useAlpha)
		{
			if (color.IsEmpty)
				return color;
			if (useAlpha)
				return Color.FromArgb(color.A * alpha / 255, color);
			int keep = alpha;
			return Color.FromArgb(color.A,
				255 - (255 - color.R) * keep / 255,
				255 - (255 - color.G) * keep / 255,
				255 - (255 - color.B) * keep / 255);
		}
	}
}
