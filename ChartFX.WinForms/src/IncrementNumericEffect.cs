using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// An effect that adds a fixed amount to a numeric attribute named by its property path
	/// ("MarkerSize", "Border.Width", "Line.Width", "PointLabels.BorderWidth"), for example to
	/// widen a highlighted series.
	/// </summary>
	public sealed class IncrementNumericEffect
	{
		private readonly string property;
		private readonly int increment;

		public IncrementNumericEffect(string property, int increment)
		{
			this.property = property;
			this.increment = increment;
		}

		public string Property
		{
			get { return property; }
		}

		public int Increment
		{
			get { return increment; }
		}

		internal void Apply(AttributesBase attributes)
		{
			AttributeCode code;
			switch (property)
			{
				case "MarkerSize":
					code = AttributeCode.MarkerSize;
					break;
				case "MarkerWidth":
					code = AttributeCode.MarkerWidth;
					break;
				case "Border.Width":
					code = AttributeCode.Border_Width;
					break;
				case "Line.Width":
					code = AttributeCode.Line_Width;
					break;
				case "PointLabels.BorderWidth":
					code = AttributeCode.PointLabels_BorderWidth;
					break;
				default:
					return;
			}
			object value = attributes.GetAttribute(code);
			if (value is short)
				attributes.SetAttribute(code, (short)((short)value + increment));
			else if (value is int)
				attributes.SetAttribute(code, (int)value + increment);
		}
	}
}
