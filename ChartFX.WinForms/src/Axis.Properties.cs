/*
 * Implements an axis's hit-testing, scrollbar mouse tracking, highlighting and legend roles, and
 * the axis's public settings. The hover state hitValue and hitIsAxis is shared across these roles:
 * hitIsAxis gates MouseTrack and IsHighlight, and EndMouseTrack clears it. Most setters record the
 * change in propertyManager under a numeric id, then call Repaint with flags naming the margins or
 * commands to recompute. Title, Labels, KeyLabels and DataFormat are created on first read.
 * SetAmbient passes the chart ambient down to the child objects.
 */
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace ChartFX.WinForms
{
	#region Axis class

	/// <summary>
	/// Axis object
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
	{
		#region IHotSpot Members

		string IHotSpot.Title
		{
			get
			{
				// The hovered value is rounded to the nearest label slot. Example: minValue 0,
				// LabelValue 1, hitValue 2.6 gives num 2.6, and floor(3.1) is 3, so labels[3] is
				// returned.
				if (!double.IsNaN(hitValue) && HasLabels)
				{
					AxisScale axisScale = FindScaleByValue(hitValue);

					double num = (hitValue - this.minValue) / (double)axisScale.LabelValue;
					int index = (int)GeometryHelper.FloorWithTolerance(num + 0.5);
					return labels[index];
				}

				// Without a usable hit value or labels, the axis title's text is used. With no
				// title either, a localized default is used, chosen by whether this is the main
				// axis.
				if (title != null)
					return title.Text;

				return ((IStringAmbient)Ambient).GetStringFromTable(isMainAxis ? "YAxis" : "XAxis");
			}
		}

		ILink IHotSpot.Link
		{
			get
			{
				// Axes carry no link for their hotspot.
				return null;
			}
		}

		Font IVisualHitTestElement.Font
		{
			get
			{
				return Font;
			}
		}

		Color IVisualHitTestElement.ForeColor
		{
			get
			{
				return TextColor;
			}
		}

		Color IVisualHitTestElement.BackColor
		{
			get
			{
				// Color.Empty reports that the axis has no background colour of its own.
				return Color.Empty;
			}
		}

		#endregion

		#region ITrackableHitTestElement Members

		bool ITrackableHitTestElement.MouseTrack(int x, int y)
		{
			// Tracking starts only when the latest hit test landed on the axis body, where its
			// scrollbar lives.
			return hitIsAxis;
		}

		UITrackDirection ITrackableHitTestElement.BeginMouseTrack(int x, int y)
		{
			// All dragging is delegated to the axis scrollbar, which decides the tracking
			// direction.
			return scrollBar.BeginTrack(x, y);
		}

		void ITrackableHitTestElement.MouseTracking(int x, int y)
		{
			scrollBar.Track(x, y);
		}

		void ITrackableHitTestElement.EndMouseTrack(int x, int y)
		{
			scrollBar.EndTrack();
			// Clearing the flag lets IsHighlight react to this axis again once the drag is over.
			hitIsAxis = false;
		}

		#endregion

		#region IHighlight Members

		bool IHighlightObject.IsHighlight(Chart a_iChart, object a_oTag, HighlightEventArgs a_ev)
		{
			if (hitIsAxis) return false; // when touching the axis with a scrollbar we don't want to highlight

			// A locked highlight targets the whole axis through AxisResolver, and the tag is not
			// read.
			if (a_ev.Locked)
			{
				a_ev.Resolver = new AxisResolver(this);
			}
			else
			{
				if (a_oTag == null) return false;

				// The tag must be a boxed double. Any other type makes this unboxing throw.
				double value = (double)a_oTag;

				bool isXData = ShouldDrawLabels(this.Ambient.ScaleInfo.m_useXData);
				if (isXData)
				{
					IGalleryType gtype = a_iChart.GalleryAttributes as IGalleryType;
					double lower, upper;
					GetRange(out lower, out upper);
					// The upper end of the range, truncated, is taken as the number of points.
					int count = (int)upper;
					// For connected galleries, the value is shifted back half a unit and one slot
					// is dropped. Example: value 2.3 gives ceiling(1.8) - 1 = 1 when connected,
					// but ceiling(2.3) - 1 = 2 otherwise.
					if ((gtype.GetProperties(0) & GalleryProp.Connected) != 0)
					{
						value -= 0.5;
						count -= 1;
					}

					int seriesIndex = (int)GeometryHelper.CeilingWithTolerance(value) - 1;
					// Values that fall before the first point or past the last one produce no
					// highlight.
					if (seriesIndex < 0 || seriesIndex >= count)
					{
						return false;
					}

					a_ev.Resolver = new SeriesPointResolver(a_iChart, -1, seriesIndex, null, true, true);
				}
				else
				{
					// Value axes highlight by value, and they match data values only when the
					// HighlightValues style is on.
					HighlightCondition condition = ((Style & AxisStyles.HighlightValues) != 0) ? HighlightCondition.Values : HighlightCondition.None;
					a_ev.Resolver = new AxisValueResolver(a_iChart, this, value, condition, true);
				}
			}
			// Both locked and unlocked highlights are applied without delay.
			a_ev.Mode |= HighlightModes.Immediate;
			return true;
		}

		#endregion

		#region ILegendItemCollection Members

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				// A custom-legend gallery always hides the axis from the legend, whatever its
				// labels are.
				if ((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.CustomLegend) != 0)
					return false;

				// One-series galleries, or galleries that colour each bar, list the axis in the
				// legend even without key labels.
				if ((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || Ambient.ScaleInfo.IsFlag(AttributesFlags.EachBar))
					return true;

				return HasKeyLabels;
			}
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return HasKeyLabels;
			}
		}

		/// <summary>
		/// Two extents are produced. The out size covers key labels, or else the count text. The
		/// return value covers the main labels, x-data labels, or the formatted "LegMask.Values"
		/// text. a_usespart1 may be set by the key labels first and then overwritten by the later
		/// branches.
		/// </summary>
		Size ILegendItemCollection.GetTextExtent(SysaVo.WinForms.Internal.IGraphicsEx a_paintUIExt, Font a_font, out bool a_usespart1, out Size a_textextent2)
		{
			if (HasKeyLabels)
			{
				a_textextent2 = keyLabels.GetTextExtent(a_paintUIExt, a_font, true, out a_usespart1);
			}
			else if (HasLabels || HasXData(Ambient.ScaleInfo))
			{
				a_textextent2 = Size.Empty;
			}
			else
			{
				// The count text is maxValue truncated to an int and formatted with the ambient
				// culture.
				string countText = ((int)maxValue).ToString(((IStringAmbient)Ambient).Culture);
				a_textextent2 = a_paintUIExt.MeasureString(countText, a_font, 0, false).ToSize();
			}

			// use Labels
			if (HasLabels)
			{
				return labels.GetTextExtent(a_paintUIExt, a_font, true, out a_usespart1);
			}

			if (HasXData(Ambient.ScaleInfo))
			{
				a_usespart1 = false;
				return MeasureLabels(a_paintUIExt, a_font, true);
			}

			a_usespart1 = true;
			IStringAmbient stringAmbient = (IStringAmbient)Ambient;
			// The mask comes from the localized string table and is filled with the truncated
			// maxValue.
			string mask = stringAmbient.GetStringFromTable("LegMask.Values");
			string text = string.Format(stringAmbient.Culture, mask, (int)maxValue);
			return a_paintUIExt.MeasureString(text, a_font, 0, false).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart a_chart, int a_iElemIndex, HighlightEventArgs a_ev)
		{
			// The legend element index selects the point, with -1 as the series argument.
			a_ev.Resolver = new SeriesPointResolver(a_chart, -1, a_iElemIndex);
			a_ev.Mode |= HighlightModes.Immediate;
			return true;
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool a_bReverseOrder, bool a_bShowEmptySeries, bool a_bShowInvisibleSeries)
		{
			// The returned enumerator reads its items from this axis through Owner and is
			// configured from the call's flags.
			LegendItemEnumerator enumerator = new LegendItemEnumerator(-2);
			enumerator.Owner = this;
			enumerator.IsAscending = a_bReverseOrder;
			enumerator.HasScrollBar = a_bShowEmptySeries;
			return enumerator;
		}

		#endregion

		/// <summary>
		/// Function to be overriden in case of custom scale break computations
		/// </summary>
		/// <param name="scaleInfo">ScaleInfoBase object</param>
		/// <param name="scale">AxisScale</param>
		/// <param name="value">value</param>
		/// <param name="absoluteOffset">offset</param>
		/// <returns>True if offset has computed, in this case offset will be ignored, False otherwise</returns>
		protected virtual bool ScaleBreakOffset(ScaleInfoBase scaleInfo, AxisScale scale, double value, ref int absoluteOffset)
		{
			// The default returns false, so the standard scale-break offset computation applies
			// unless a subclass overrides this.
			return false;
		}

		protected override void SetAmbient(IAmbient ambient)
		{
			// The base ambient is set first. Then every child object, including lazily created
			// ones that may still be null, receives the same ambient.
			base.SetAmbient(ambient);
			AmbientUtils.SetAmbient(customGridLines, ambient);
			AmbientUtils.SetAmbient(labels, ambient);
			AmbientUtils.SetAmbient(keyLabels, ambient);
			AmbientUtils.SetAmbient(title, ambient);
			AmbientUtils.SetAmbient(axisLine, ambient);
			AmbientUtils.SetAmbient(valueFormat, ambient);
			AmbientUtils.SetAmbient(dataFormat, ambient);
			AmbientUtils.SetAmbient(sections, ambient);
			AmbientUtils.SetAmbient(scales, ambient);

			// A title assigned through the Title setter gets its owner here, on the next
			// SetAmbient.
			if (title != null)
				title.Owner = this;
		}

		#region Properties

		/// <summary>
		/// Baseline value of the axis.
		/// </summary>
		[XmlDescription("Axis.Baseline")]
		[NotifyParentProperty(true)]
		public double Baseline
		{
			get
			{
				return this.baselineValue;
			}
			set
			{
				// A baseline change can move labels, so the affected margins and the overall size
				// are recomputed.
				this.baselineValue = value;

				Repaint(this.AffectedMargins | RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
			}
		}

		[XmlDescription("Axis.Min"), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(MinMaxConverter))]
		public DataUnit Min
		{
			get
			{
				// Min reads from the first scale and Max from the last, so with scale breaks they
				// bound the whole axis.
				return FirstScale.MinValue;
			}
			set
			{
				// A value that IsValidValue rejects clears the fixed start, so the minimum returns
				// to automatic scaling.
				var hasFrom = IsValidValue((double)value);
				if (hasFrom)
					FirstScale.From = value;
				else
					FirstScale.ResetFrom();

				RefreshDesignData(hasFrom);
			}
		}

		[XmlDescription("Axis.Max"), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(MinMaxConverter))]
		public DataUnit Max
		{
			get
			{
				return LastScale.MaxValue;
			}
			set
			{
				// The same as Min: a value that is not valid resets the last scale's end to
				// automatic.
				var hasTo = IsValidValue((double)value);
				if (hasTo)
					LastScale.To = value;
				else
					LastScale.ResetTo();

				RefreshDesignData(hasTo);
			}
		}

		/////// OBSOLETE /////////

		/// <summary>
		/// Automatic scaling.
		/// </summary>
		[System.Obsolete("Use ResetMin and ResetMax")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool AutoScale
		{
			get
			{
				return HasFixedMin || HasFixedMax;
			}
			set
			{
				FirstScale.ResetFrom();
				LastScale.ResetTo();
			}
		}

		/// <summary>
		/// Angle of labels.
		/// </summary>
		[XmlDescription("Axis.LabelAngle"), NotifyParentProperty(true)]
		public short LabelAngle
		{
			get
			{
				return this.labelAngle;
			}
			set
			{
				// The angle is stored under id 10 and normalized. Show45 is cleared so the
				// explicit angle replaces the 45-degree style.
				this.labelAngle = propertyManager.Set(value, 10);
				GeometryHelper.NormalizeAngleInt16(ref this.labelAngle);
				Style &= ~AxisStyles.Show45;

				Repaint(this.AffectedMargins | RepaintFlags.Invalidate | RepaintFlags.CommandsAxis);
			}
		}

		/// <summary>
		/// Labels stagger.
		/// </summary>
		[XmlDescription("Axis.Staggered"), NotifyParentProperty(true)]
		public bool Staggered
		{
			get
			{
				return HasStyle(AxisStyles.Show2Levels);
			}
			set
			{
				// Staggering is stored as the Show2Levels style flag. It also clears Show45 and
				// resizes the chart, since two label rows need more room.
				SetStyleFlag(AxisStyles.Show2Levels, propertyManager.Set(value, 5));
				Style &= ~AxisStyles.Show45;

				Repaint(this.AffectedMargins | RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.CommandsAxis);
			}
		}

		/// <summary>
		/// Axis Visibility.
		/// </summary>
		[XmlDescription("Axis.Visible")]
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (styles & AxisStyles.Hide) == 0;
			}
			set
			{
				// Visibility is stored inverted, as the Hide style flag.
				SetStyleFlag(AxisStyles.Hide, !propertyManager.Set(value, 3));

				Repaint(repaintFlags | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Default Labels format.
		/// </summary>
		[XmlDescription("Axis.LabelsFormat"), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ValueFormat LabelsFormat
		{
			get
			{
				return valueFormat;
			}
		}

		/// <summary>
		/// Axis Title.
		/// </summary>
		[XmlDescription("Axis.Title"), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public Title Title
		{
			get
			{
				if (title == null)
				{
					// The title is created on first read with a larger font and a separation of
					// 10. It is docked and given an ambient only if the axis is already attached
					// to a chart.
					title = new Title();
					title.AdditionalFontSize = 0.75f;
					title.DefaultSeparation = 10;
					title.ResetSeparation();
					title.Owner = this;

					if (Ambient != null)
					{
						DockTitle(Ambient.ScaleInfo);
						AmbientUtils.SetAmbient(title, Ambient);
						Repaint(RepaintFlags.SizeChanged | repaintFlags);
					}
				}
				return title;
			}
			set
			{
				title = value;

				Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// ForceZero.
		/// </summary>
		[XmlDescription("Axis.ForceZero"), NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool ForceZero
		{
			get
			{
				return HasStyle(AxisStyles.ForceZero);
			}
			set
			{
				// The value is recorded under id 4, then stored as the ForceZero style flag.
				propertyManager.Set(value, 4);
				SetStyleFlag(AxisStyles.ForceZero, value);
			}
		}

		/// <summary>
		/// Axis Position property.
		/// </summary>
		[XmlDescription("Axis.Position"), NotifyParentProperty(true)]
		public AxisPosition Position
		{
			get
			{
				// When no position has been set, propertyManager falls back to GetDefaultPosition.
				return propertyManager.Get(position, 12, GetDefaultPosition);
			}
			set
			{
				position = propertyManager.Set(value, 12);

				// All four margins are invalidated because the axis may move to any side.
				Repaint(RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// For internal use
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ValueFormat DataFormat
		{
			get
			{
				// Created on first read, using the current ambient.
				if (dataFormat == null)
					dataFormat = new ValueFormat(Ambient);

				return dataFormat;
			}
		}

		/// <summary>
		/// Axis font.
		/// </summary>
		[NotifyParentProperty(true)]
		[XmlDescription("Axis.Font")]
		public Font Font
		{
			get
			{
				// Without a custom font, the font is resolved from the ambient under id 19.
				return AmbientUtils.GetFont(propertyManager, Ambient, customFont, 19);
			}
			set
			{
				this.customFont = propertyManager.Set(value, 19);

				Repaint(repaintFlags | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Axis styles.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(AxisStyles.Default)]
		public AxisStyles Style
		{
			get
			{
				return styles;
			}
			set
			{
				// Replacing the style word replaces every flag at once, including those the bool
				// properties above toggle.
				styles = propertyManager.Set(value, 1);

				Repaint(repaintFlags | RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.CommandsAxis);
			}
		}

		/// <summary>
		/// Labels collection, created on first access.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<string> Labels
		{
			get
			{
				// The object cast makes this a reference null check that skips any overloaded ==
				// operator.
				if ((object)labels == null)
					labels = CreateLabelCollection();

				return labels;
			}
		}

		/// <summary>
		/// Key Labels collection, created on first access.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<string> KeyLabels
		{
			get
			{
				if ((object)keyLabels == null)
					keyLabels = CreateLabelCollection();

				return keyLabels;
			}
		}

		/// <summary>
		/// Notification flag.
		/// </summary>
		[XmlDescription("Axis.Notify"), NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Notify
		{
			get
			{
				return HasStyle(AxisStyles.Notify);
			}
			set
			{
				// The value is recorded under id 2, then stored as the Notify style flag.
				propertyManager.Set(value, 2);
				SetStyleFlag(AxisStyles.Notify, value);
			}
		}
		#endregion
	}

	#endregion

}
