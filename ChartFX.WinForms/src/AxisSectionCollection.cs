/*
 * Holds the sections of one axis and, while the axis is drawn, finds the section covering each
 * label or grid position so that section's font, text color, grid pen, tick mark and interlace
 * color replace the axis defaults. Drawing calls ResetState once and then PrepareSectionGrid for
 * positions in ascending order. Between calls the collection keeps a cursor and the current
 * section's bounds, and the walk only moves forward. Pens and fonts made for a section sit in a
 * scratch draw state that is disposed on the next call or by ReleaseHighlight. The sections also
 * serve as legend items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal class AxisSectionCollection : LabelAwareCollection<AxisSection>, IRequiresAmbient, ILegendItemCollection
	{
		public AxisSectionCollection() : this(null, null)
		{ }
		internal AxisSectionCollection(IAmbient ambient, Axis axis) : base(ambient, true, RepaintFlags.Invalidate)
		{
			this.axis = axis;
		}

		#region Enumeration
		/// <summary>
		/// The infinite limits force the next PrepareSectionGrid call into the forward walk, and
		/// resetSection makes it capture the caller's draw state as the base to restore from.
		/// </summary>
		internal void ResetState(bool inverted)
		{
			currentSection = -1;
			limitMax = limitMin = double.NegativeInfinity;
			this.section = null;
			this.inverted = inverted;
			this.resetSection = true;
		}
		internal AxisSection PrepareSectionGrid(SeriesPainter painter, Axis myAxis, bool major, double numericTo,
			ref AxisDrawState info)
		{
			HighlightState overrideColorsState = HighlightState.Normal, overrideFontsState = HighlightState.Normal;

			int count = Count;
			bool insideSection = true;

			if (resetSection) {
				baseInfo = info;
				resetSection = false;
			}

			// Negating the position here and the section bounds below lets the same forward walk
			// serve a reversed axis.
			if (inverted) {
				numericTo = -numericTo;
			}

			// Example with sections [10,20] and [30,40]: at 5 the walk loads section 0, sees 5 <
			// 10, steps back and reports outside. At 15 it enters section 0 with limits 10..20,
			// and at 18 it returns early. At 25 it peeks at section 1 and steps back, leaving
			// limitMin at 30, so 25..29 fall outside. At 35 it enters section 1.
			if (numericTo < limitMin) {
				insideSection = false;
			}
			else if (numericTo <= limitMax) {
				// Still inside the current section, info keeps the overrides set on the earlier
				// call.
				return this.section;
			}
			else {
				while (numericTo > limitMax) {
					if (currentSection >= count - 1) {
						insideSection = false;
						break;
					}
					this.section = this[++currentSection];
					limitMin = inverted ? -this.section.ToNumeric : this.section.FromNumeric;
					double sectionEnd = inverted ? -this.section.FromNumeric : this.section.ToNumeric;
					if (numericTo < limitMin) {
						--currentSection;
						insideSection = false;
						break;
					}
					limitMax = sectionEnd;
				}
			}

			if (tempUnitGridInfo != null) {
				tempUnitGridInfo.Dispose();
			}
			// The old scratch state is disposed because its pen and font went into the previous
			// info, which is replaced by a fresh copy of the base.
			info = baseInfo.Clone();

			// Outside any section, or in a hidden one, the axis's own styling is used.
			if (!insideSection || !this.section.Visible) {
				painter.m_gx.CurrentObject = myAxis;
				return null;
			}

			this.section.GetHighlightStates(painter, out overrideColorsState, out overrideFontsState);
			painter.m_gx.CurrentObject = this.section;
			tempUnitGridInfo = new AxisDrawState();

			// Labels
			if (major) {
				FontStyle fontStyle = this.section.FontStyle;
				// A font is built only when the style differs, keeping the base font's name and
				// size.
				if (fontStyle != info.TextFont.Style) {
					Font font = new Font(info.TextFont.Name, info.TextFont.Size, fontStyle);
					info.TextFont = font;
					tempUnitGridInfo.TextFont = font;
				}

				Color textColor = this.section.TextColor;
				if (textColor.IsEmpty == false) {
					textColor = painter.ApplyHighlight2(textColor, overrideFontsState);
					DrawText textPen = new DrawText(info.Text, textColor);
					info.Text = textPen;
					tempUnitGridInfo.Text = textPen;
				}
			}

			// Grid
			GridLine grid = major ? this.section.Grids.Major : this.section.Grids.Minor;
			info.HasGrid = grid.Visible;
			if (info.HasGrid) {
				Pen gridPen = grid.CreatePen(Color.Empty);
				info.GridLine = gridPen;
				tempUnitGridInfo.GridLine = gridPen;
			}

			TickMark tickMark = major ? this.section.Grids.Major.TickMark : this.section.Grids.Minor.TickMark;
			// TickMark.None keeps the axis tick mark instead of hiding it.
			if (tickMark != TickMark.None) {
				info.TickMark = tickMark;
			}

			// Interlaced
			if (this.section.Grids.ShouldSerializeInterlacedColor()) {
				info.InterlacedColor = painter.ApplyHighlight2(this.section.Grids.InterlacedColor, overrideColorsState);
				info.Interlaced = this.section.Grids.Interlaced;
			}
			return null;
		}

		/// <summary>
		/// Returns the first section edge, From before To, lying strictly between from and to, e.g.
		/// 20 for section [10,20] and range 15..25. NaN means no edge lies inside.
		/// </summary>
		internal double GetSectionBoundary(double from, double to)
		{
			foreach (AxisSection section in this) {
				if (section.FromNumeric > from && section.FromNumeric < to) {
					return section.FromNumeric;
				}
				if (section.ToNumeric > from && section.ToNumeric < to) {
					return section.ToNumeric;
				}
			}
			return double.NaN;
		}

		internal void ReleaseHighlight(AxisDrawState uinfo)
		{
			if (tempUnitGridInfo != null) {
				tempUnitGridInfo.Dispose();
			}
		}
		#endregion

		#region Properties
		internal Axis OwnerAxis
		{
			get
			{
				return axis;
			}
			set
			{
				// Each section holds its own axis reference, so the new axis is pushed to all of
				// them.
				axis = value;
				foreach (AxisSection section in this) {
					section.Axis = value;
				}
			}
		}
		#endregion

		#region ILegendItemCollection Members
		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return Count != 0;
			}
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool hasNewLines, out Size margins)
		{
			margins = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(graphics, font, false, out hasNewLines);
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			AxisSection section = this[index];
			return ((IHighlightObject)section).IsHighlight(chart, null, args);
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool inverted, bool legendButtonStyle, bool reverseLinesOrder)
		{
			return BorderColors.EnumerateItems<ILegendItem, AxisSection>(Items, inverted,
				delegate(AxisSection obj)
				{
					// Button-style legends skip sections without legend text.
					return legendButtonStyle == false || string.IsNullOrEmpty(((ILegendItem)obj).LegendText) == false;
				});
		}
		#endregion

		#region Protected Overrides
		protected override void InsertItem(int index, AxisSection item)
		{
			// Adding the first item turns ShowInLegend on, so the legend box is reloaded.
			if (Ambient != null && Count == 0) {
				Ambient.ReloadLegendBox();
			}
			base.InsertItem(index, item);
		}
		protected override void PrepareItemBeforeAdding(AxisSection item, int index)
		{
			if (item != null) {
				item.Axis = axis;
			}
			base.PrepareItemBeforeAdding(item, index);
		}
		#endregion

		#region Object Methods
		public override string ToString()
		{
			return "Sections";
		}
		#endregion

		Axis axis;
		int currentSection;
		double limitMin, limitMax;
		AxisSection section;
		bool resetSection;
		bool inverted;
		AxisDrawState tempUnitGridInfo;
		AxisDrawState baseInfo;
	}
}
