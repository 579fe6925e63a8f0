using System;
using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// An item of the legend box that stands for nothing in the chart: a marker of the given
	/// shape and colour with a text.
	/// </summary>
	public sealed class CustomLegendItem : PersistableSettings, ILegendItem
	{
		private const int TextIndex = 0;
		private const int ColorIndex = 1;
		private const int MarkerShapeIndex = 2;
		private const int DescriptionIndex = 3;

		private CustomLegendItemCollection collection;
		private int index;

		public CustomLegendItem()
			: base(new string[] { "Text", "Color", "MarkerShape", "Description" },
				new Type[] { typeof(string), typeof(Color), typeof(MarkerShape), typeof(string) },
				new object[] { null, Color.Empty, MarkerShape.Rect, null })
		{
		}

		public CustomLegendItem(string text, Color color)
			: this()
		{
			Text = text;
			Color = color;
		}

		/// <summary>Gets or sets the text of the item.</summary>
		[DefaultValue(null)]
		public string Text
		{
			get { return GetValue<string>(TextIndex); }
			set { SetValue(TextIndex, value, RepaintFlags.LegendBox | RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets the colour of the item's marker.</summary>
		public Color Color
		{
			get { return GetValue<Color>(ColorIndex); }
			set { SetValue(ColorIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets the shape of the item's marker.</summary>
		[DefaultValue(MarkerShape.Rect)]
		public MarkerShape MarkerShape
		{
			get { return GetValue<MarkerShape>(MarkerShapeIndex); }
			set { SetValue(MarkerShapeIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets the text shown as the item's key.</summary>
		[DefaultValue(null)]
		public string Description
		{
			get { return GetValue<string>(DescriptionIndex); }
			set { SetValue(DescriptionIndex, value, RepaintFlags.LegendBox | RepaintFlags.Invalidate); }
		}

		internal void Attach(CustomLegendItemCollection collection, int index)
		{
			this.collection = collection;
			this.index = index;
		}

		public override string ToString()
		{
			return Text ?? base.ToString();
		}

		#region ILegendItem

		LegendItemReference ILegendItem.Parent
		{
			get { return null; }
		}

		bool ILegendItem.ContinousMarker
		{
			get { return false; }
		}

		string ILegendItem.KeyText
		{
			get { return Description; }
		}

		string ILegendItem.LegendText
		{
			get { return Text; }
		}

		int ILegendItem.Index
		{
			get { return index; }
		}

		ILegendItemCollection ILegendItem.Collection
		{
			get { return collection; }
		}

		AttributesBase ILegendItem.GetAttributes(PaintMarkBase pms)
		{
			AttributesBase attributes = pms.GetSeriesAttributes(0).Clone();
			Color color = Color;
			if (!color.IsEmpty)
				attributes.color = color;
			attributes.markerShape = MarkerShape;
			attributes.image = null;
			attributes.pattern = 0;
			return attributes;
		}

		bool ILegendItem.ShouldDrawLine(AttributesBase attributes)
		{
			return false;
		}

		#endregion
	}
}
