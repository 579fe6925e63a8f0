using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Internal.Vector;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// How gallery vector templates meet the chart's attributes: the resource keys of a template
	/// that give attribute defaults (a resource "Color" is the default colour, "Border_Width" the
	/// default border width, ...), and the values the template's bindings receive for a point
	/// (Fill, Stroke, Color, ... taken from its attributes).
	/// </summary>
	internal static class ResourceKeys
	{
		/// <summary>
		/// The attribute a template resource key gives the default of, or null for keys that are
		/// not attribute names.
		/// </summary>
		internal static object BindTemplate(string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			string name = key.Replace('.', '_');
			try
			{
				return (AttributeCode)Enum.Parse(typeof(AttributeCode), name, true);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Sets the binding's value for the point: brushes and pens from the painter, colours,
		/// sizes and the point's value from its attributes and logical item.
		/// </summary>
		internal static void BindTemplate(DataTemplate template, Binding binding, PaintMarkBase painter, AttributesBase attributes, LogicalItem item)
		{
			switch (binding.Name)
			{
				case "Fill":
				case "Background":
				case "Brush":
					binding.Value = painter.GetFillBrush(attributes);
					break;
				case "Stroke":
				case "BorderBrush":
					binding.Value = new SolidBrush(attributes.border.color.IsEmpty ? attributes.color : attributes.border.color);
					break;
				case "Color":
					binding.Value = attributes.color;
					break;
				case "AlternateColor":
					binding.Value = attributes.alternateColor;
					break;
				case "BorderColor":
					binding.Value = attributes.border.color.IsEmpty ? attributes.color : attributes.border.color;
					break;
				case "StrokeThickness":
				case "LineWidth":
				case "Line_Width":
					binding.Value = (double)Math.Max((short)1, attributes.line.width);
					break;
				case "BorderWidth":
				case "Border_Width":
					binding.Value = (double)Math.Max((short)1, attributes.border.width);
					break;
				case "Value":
					binding.Value = item.yValue;
					break;
				case "Text":
					binding.Value = attributes.text;
					break;
				case "Width":
					binding.Value = (double)item.slotWidth;
					break;
				case "Depth":
					binding.Value = (double)item.slotDepth;
					break;
				default:
					binding.Value = null;
					break;
			}
		}
	}
}
