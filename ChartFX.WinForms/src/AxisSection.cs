/*
 * A range of an axis with its own grid, interlaced colour, label style and legend entry, whose two
 * ends are either fixed numbers or statistics of series data. Each public setter passes its value
 * through propertyManager at the index of its name in PropertyNames, so persistence knows what was
 * set, and then asks for a repaint. FromNumeric and ToNumeric turn the ends into numbers through
 * Resolve, which sorts the visible Y values of one series or all of them and takes a quartile or
 * the mean plus or minus a number of standard deviations. Paint serves only hit testing, while
 * PaintBand shades the section in normal painting. Save and Load go through the same property
 * indices.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A range of an axis (From to To) shown with its own grid lines, interlaced colour, label
	/// colour and font style, and listed in the legend by its text. The ends are fixed values or
	/// calculated from the data of a series (quartiles, standard deviations).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class AxisSection : AxisSectionBase, ITextOwner, ILegendItem, IHighlightObject
	{
		/// <summary>
		/// The position of each name is the index the setters, Save and Load pass to
		/// propertyManager: From 0, To 1, Visible 2, FontStyle 3, Text 4, Series 5. Reordering the
		/// array moves saved state onto other properties.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] { "From", "To", "Visible", "FontStyle", "Text", "Series" };

		/// <summary>
		/// Keeps, per index into PropertyNames, what was set or changed; the setters go through
		/// Set, and Save and Load ask ShouldSerialize before each property.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		/// <summary>
		/// Both ends start as the fixed value 0, so a new section spans 0 to 0 until From and To
		/// are set.
		/// </summary>
		private AxisSectionValue from = new AxisSectionValue(0d);
		private AxisSectionValue to = new AxisSectionValue(0d);
		private bool visible = true;
		private FontStyle fontStyle = FontStyle.Regular;
		private string text;
		private bool adjustable;
		private Axis axis;
		private bool detectedInAxis;
		private IIndexedTextSetter labelSetter;
		/// <summary>
		/// Text changes reach labelSetter only while this is 0 or more; -1 means there is no label
		/// slot to update.
		/// </summary>
		private int index = -1;
		private SeriesReference series;
		private readonly AxisSectionHighlightAttributes highlight = new AxisSectionHighlightAttributes();

		public AxisSection()
		{
		}

		public AxisSection(double from, double to, Color interlacedColor)
			: this()
		{
			this.from = new AxisSectionValue(from);
			this.to = new AxisSectionValue(to);
			// Turning Interlaced on here means PaintBand returns at once for sections built with
			// this constructor, so their colour is used for the bands between marks instead.
			Grids.InterlacedColor = interlacedColor;
			Grids.Interlaced = true;
		}

		[NotifyParentProperty(true)]
		public AxisSectionValue From
		{
			get { return from; }
			set
			{
				// The end is only stored; it turns into a number later, when FromNumeric resolves
				// it against the current data.
				from = propertyManager.Set(value, 0);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		[NotifyParentProperty(true)]
		public AxisSectionValue To
		{
			get { return to; }
			set
			{
				to = propertyManager.Set(value, 1);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = propertyManager.Set(value, 2);
				// The legend box is repainted too, because the section is also a legend item.
				Repaint(RepaintFlags.Invalidate | RepaintFlags.LegendBox);
			}
		}

		/// <summary>
		/// The style of the axis labels inside the section.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(FontStyle.Regular)]
		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set
			{
				fontStyle = propertyManager.Set(value, 3);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// The text of the section in the legend.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(null), Localizable(true)]
		public string Text
		{
			get { return text; }
			set
			{
				text = propertyManager.Set(value, 4);
				// Besides the legend text, the axis label slot handed over through ApplyLabel is
				// updated; only the legend box is repainted.
				if (labelSetter != null && index >= 0)
					labelSetter.SetLabel(index, value);
				Repaint(RepaintFlags.LegendBox);
			}
		}

		/// <summary>
		/// The user may drag the ends of the section.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Adjustable
		{
			get { return adjustable; }
			// Adjustable does not pass through propertyManager, so Save never writes it.
			set { adjustable = value; }
		}

		[Browsable(false)]
		public AxisSectionHighlightAttributes Highlight
		{
			get { return highlight; }
		}

		/// <summary>
		/// The series the calculated ends come from (all series by default).
		/// </summary>
		[NotifyParentProperty(true)]
		public SeriesReference Series
		{
			get
			{
				// The reference is made on first read, bound to the section's ambient and passed
				// through Set at index 5. Until then Resolve sees null and takes all series.
				if (series == null)
					series = propertyManager.Set(new SeriesReference(Ambient), 5);
				return series;
			}
		}

		[Browsable(false)]
		public Axis Axis
		{
			get { return axis; }
			internal set { axis = value; }
		}

		internal bool DetectedInAxis
		{
			get { return detectedInAxis; }
			set { detectedInAxis = value; }
		}

		internal double FromNumeric
		{
			// Resolving with lower set to true makes a calculated From the lower statistic (first
			// quartile, or mean minus deviations); ToNumeric takes the upper one.
			get { return Resolve(from, true); }
		}

		internal double ToNumeric
		{
			get { return Resolve(to, false); }
		}

		/// <summary>
		/// Half the width, in values, of the strip around each end the user can grab.
		/// </summary>
		internal double DragMarkerValue
		{
			get
			{
				// Zero when the section cannot be dragged or is not attached, so Paint adds no
				// margin in that case.
				if (!adjustable || axis == null || Ambient == null)
					return 0;
				ScaleInfoBase scaleInfo = Ambient.ScaleInfo;
				// The width is found by converting pixels 3 and 0 to values; Abs keeps it positive
				// on a reversed axis. If 3 pixels cover 0.6 in values, the strip reaches 0.6
				// beyond each end.
				return Math.Abs(axis.PixelToValue2(scaleInfo, 3) - axis.PixelToValue2(scaleInfo, 0));
			}
		}

		/// <summary>
		/// The value of an end: the fixed value, or the statistic of the series data it names.
		/// </summary>
		private double Resolve(AxisSectionValue value, bool lower)
		{
			if (value == null)
				return 0;
			// Without an ambient there is no data to read, so a calculated end falls back to its
			// stored Value.
			if (value.Calculation == AxisSectionCalculation.None || Ambient == null)
				return value.Value;
			IData data = Ambient.ScaleInfo.m_data;
			System.Collections.Generic.List<double> values = new System.Collections.Generic.List<double>();
			// A null reference, or one whose SeriesIndex is negative, gathers points from every
			// series; otherwise only that series is read.
			int seriesIndex = series == null ? -1 : series.SeriesIndex;
			for (int s = 0; s < data.Series; s++)
			{
				if (seriesIndex >= 0 && s != seriesIndex)
					continue;
				for (int p = 0; p < data.Points; p++)
				{
					double v = data.Y[s, p];
					// Hidden values are left out, so they neither count toward the statistics nor
					// widen the range.
					if (!DataUnit.IsValueHidden(v))
						values.Add(v);
				}
			}
			// With no visible values both ends resolve to 0.
			if (values.Count == 0)
				return 0;
			values.Sort();
			// Quartile ends use the 25th percentile for From and the 75th for To; every other
			// calculation falls through to the deviation code.
			if (value.Calculation == AxisSectionCalculation.Quartile)
				return Percentile(values, lower ? 0.25 : 0.75);
			double mean = 0;
			foreach (double v in values)
				mean += v;
			mean /= values.Count;
			double variance = 0;
			foreach (double v in values)
				variance += (v - mean) * (v - mean);
			// Population deviation, dividing by Count. For 2, 4, 4, 4, 5, 5, 7, 9 the mean is 5,
			// the squared deviations add up to 32, and 32 / 8 = 4 gives a deviation of 2, so
			// StandardDeviation1 spans 3 to 7.
			double deviation = Math.Sqrt(variance / values.Count);
			// StandardDeviation1 gives 1, StandardDeviation2 gives 2, and any other calculation
			// gives 3.
			int times = value.Calculation == AxisSectionCalculation.StandardDeviation1 ? 1 : (value.Calculation == AxisSectionCalculation.StandardDeviation2 ? 2 : 3);
			return lower ? mean - times * deviation : mean + times * deviation;
		}

		private static double Percentile(System.Collections.Generic.List<double> sorted, double fraction)
		{
			// Linear interpolation between the two nearest ranks. For 10, 20, 30, 40 and 0.25,
			// position is 0.75, so the result is 10 + 10 × 0.75 = 17.5. With a single value, high
			// is clamped to 0 and that value is returned.
			double position = fraction * (sorted.Count - 1);
			int low = (int)Math.Floor(position);
			int high = Math.Min(sorted.Count - 1, low + 1);
			return sorted[low] + (sorted[high] - sorted[low]) * (position - low);
		}

		/// <summary>
		/// The highlight states of the section's colours and of its label font.
		/// </summary>
		internal void GetHighlightStates(SeriesPainter painter, out HighlightState colorState, out HighlightState fontState)
		{
			colorState = HighlightState.Normal;
			fontState = HighlightState.Normal;
			// Both states stay Normal when there is no highlight manager, highlighting is off, or
			// the section has no axis. Otherwise the font follows the same state as the colours.
			if (painter.m_highlightManager == null || painter.m_modeHighlight == HighlightModes.None || axis == null)
				return;
			colorState = painter.m_highlightManager.GetState(HighlightType.AxisSection, new AxisSectionTest(axis, this));
			fontState = colorState;
		}

		/// <summary>
		/// While hit testing, paints the part of the plot the section covers (wider by the drag
		/// strips) so that a hit on it can be told.
		/// </summary>
		internal void Paint(SeriesPainter painter, bool dragStrips)
		{
			// Outside hit testing this does nothing; hidden or detached sections are never hit.
			if (!painter.m_hitTesting || !visible || axis == null)
				return;
			double margin = dragStrips ? DragMarkerValue : 0;
			// With dragStrips the band is widened by DragMarkerValue on both sides, so a press
			// just outside an end still hits the section.
			painter.DrawAxisBand(painter.Dummybrush, Color.Black, FromNumeric - margin, ToNumeric + margin, axis);
		}

		/// <summary>
		/// Paints the section over the plot area in its interlaced colour when the section is not
		/// interlaced between marks.
		/// </summary>
		internal void PaintBand(SeriesPainter painter, Axis owner, HighlightState state)
		{
			// Only an interlaced colour that was explicitly set is painted; a visible section
			// whose colour was never set gets no band.
			if (!visible || painter.m_hitTesting || !Grids.ShouldSerializeInterlacedColor() || Grids.Interlaced)
				return;
			// The colour is passed through the highlight state first, and the brush lasts only for
			// this one band.
			Color color = painter.ApplyHighlight2(Grids.InterlacedColor, state);
			using (Brush brush = new SolidBrush(color))
				painter.DrawAxisBand(brush, color, FromNumeric, ToNumeric, owner);
		}

		#region ITextOwner

		void ITextOwner.ApplyLabel(IIndexedTextSetter setter)
		{
			// Keeping the setter lets later Text changes update the label, and lets the legend
			// reach the same object as its Collection.
			labelSetter = setter;
		}

		#endregion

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
			get { return null; }
		}

		string ILegendItem.LegendText
		{
			get { return text; }
		}

		int ILegendItem.Index
		{
			// The legend index is the section's position in its axis's Sections, or -1 while
			// detached.
			get { return axis == null || axis.Sections == null ? -1 : axis.Sections.IndexOf(this); }
		}

		ILegendItemCollection ILegendItem.Collection
		{
			get { return labelSetter as ILegendItemCollection; }
		}

		AttributesBase ILegendItem.GetAttributes(PaintMarkBase paint)
		{
			// A clone is changed so the global attributes stay as they were; the legend key is a
			// rectangle in the interlaced colour.
			AttributesBase attributes = paint.m_attributesGlobal.Clone();
			attributes.markerShape = MarkerShape.Rect;
			attributes.color = Grids.InterlacedColor;
			return attributes;
		}

		bool ILegendItem.ShouldDrawLine(AttributesBase attributes)
		{
			return false;
		}

		#endregion

		bool IHighlightObject.IsHighlight(Chart chart, object contextData, HighlightEventArgs args)
		{
			// Any section reports itself as highlightable and leaves the work of matching points
			// to a resolver bound to its axis.
			args.Resolver = new AxisSectionResolver(chart, axis, this);
			return true;
		}

		#region Persistence

		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);
			// The manager's own state is written before the values, and Load reads it back first
			// in the same way, so ShouldSerialize gives the same answers on both sides.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0)) writer.WriteObject("From", from, typeof(AxisSectionValue));
			if (propertyManager.ShouldSerialize(writer, 1)) writer.WriteObject("To", to, typeof(AxisSectionValue));
			if (propertyManager.ShouldSerialize(writer, 2)) writer.Write("Visible", visible);
			if (propertyManager.ShouldSerialize(writer, 3)) writer.WriteEnum("FontStyle", (ulong)fontStyle, typeof(FontStyle));
			if (propertyManager.ShouldSerialize(writer, 4)) writer.Write("Text", text);
			if (propertyManager.ShouldSerialize(writer, 5)) writer.WriteObject("Series", series, typeof(SeriesReference));
		}

		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);
			propertyManager.Load(reader);
			// When bit 1 of the reader style is clear, every property missing from the stream goes
			// back to its default. When it is set, the current value is kept.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 0))
			{
				AxisSectionValue value = (AxisSectionValue)reader.ReadObject("From", from, typeof(AxisSectionValue), out found);
				if (found)
					from = propertyManager.Set(value, 0);
			}
			if (!found && resetMissing)
				from = propertyManager.Reset(0, new AxisSectionValue(0d));
			// found is cleared before each property so that a hit on the previous one cannot stop
			// this one from being reset.
			found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				AxisSectionValue value = (AxisSectionValue)reader.ReadObject("To", to, typeof(AxisSectionValue), out found);
				if (found)
					to = propertyManager.Set(value, 1);
			}
			if (!found && resetMissing)
				to = propertyManager.Reset(1, new AxisSectionValue(0d));
			// Read fills a copy of the current value; if the read fails the field is kept, or
			// reset to true when missing values are reset.
			bool v = visible;
			if (propertyManager.ShouldSerialize(reader, 2) && reader.Read("Visible", ref v))
				visible = propertyManager.Set(v, 2);
			else if (resetMissing)
				visible = propertyManager.Reset(2, true);
			found = false;
			if (propertyManager.ShouldSerialize(reader, 3))
			{
				ulong style = reader.ReadEnum("FontStyle", typeof(FontStyle), out found);
				if (found)
					fontStyle = propertyManager.Set((FontStyle)style, 3);
			}
			if (!found && resetMissing)
				fontStyle = propertyManager.Reset(3, FontStyle.Regular);
			string t = text;
			if (propertyManager.ShouldSerialize(reader, 4) && reader.Read("Text", ref t))
				text = propertyManager.Set(t, 4);
			else if (resetMissing)
				text = propertyManager.Reset<string>(4, null);
			found = false;
			if (propertyManager.ShouldSerialize(reader, 5))
			{
				// An existing reference is read into; otherwise a fresh one bound to the ambient
				// receives the data.
				SeriesReference reference = (SeriesReference)reader.ReadObject("Series", series ?? new SeriesReference(Ambient), typeof(SeriesReference), out found);
				if (found)
					series = propertyManager.Set(reference, 5);
			}
			// Resetting to null lets the Series getter build a new reference on next use.
			if (!found && resetMissing)
				series = propertyManager.Reset<SeriesReference>(5, null);
		}

		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This section's state is saved at the given level and index, and the base's at the
			// next level with index 0. RestorePropertyManagers must walk the same levels in the
			// same order.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			// The flags combine with the base's, so either level having a set or dirty property
			// makes the whole set or dirty.
			isAnyPropertySet |= propertyManager.IsAnySet;
			isAnyPropertyDirty |= propertyManager.IsAnyDirty;
		}

		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			propertyManager.ResetDirty();
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			propertyManager.MakeSetDirty();
		}

		#endregion
	}

	/// <summary>
	/// Which points an axis section highlights: those inside it or those outside.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class AxisSectionHighlightAttributes
	{
		private AxisSectionCondition condition = AxisSectionCondition.Inside;

		[NotifyParentProperty(true), DefaultValue(AxisSectionCondition.Inside)]
		public AxisSectionCondition Condition
		{
			get { return condition; }
			set { condition = value; }
		}
	}
}
