/*
 * Represents one data point (or the gap between points) that the user hit on a chart, and exposes
 * it to highlighting, hot-spot export, context menus and mouse dragging. Attribute reads and
 * writes go through a small ordered stack of attribute layers built in the constructor, with the
 * chart-wide series settings as the last fallback. Dragging needs SetTrackArea before MouseTrack
 * can succeed. After that, BeginMouseTrack, MouseTracking and EndMouseTrack run in that order and
 * share the offsets and the track area. Menu commands read and change the chart's series, data and
 * layout directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;


namespace ChartFX.WinForms
{
	internal sealed class PointHitElement : IHighlightObject, IVisualHitTestElement, ITrackableHitTestElement, ICommandContext
	{
		private Chart chart;

		private IAmbient ambient;

		/// <summary>
		/// Holds up to three layers in lookup order: point attributes for this series, point
		/// attributes shared by all series (series -1), then series attributes. Unused slots stay
		/// null.
		/// </summary>
		private PointAttributes[] attributes;

		private int seriesIndex;

		private int pointIndex;

		private HitType hitType;

		private bool resolverOption;

		private GalleryProp galleryProp;

		private int markerSize;

		private Rectangle trackArea;

		private double yOffset;

		private double xOffset;

		public PointHitElement(Chart owner, int series, int point, bool between, bool option)
		{
			ambient = owner;
			chart = owner;
			SeriesAttributesCollection seriesAttributes = owner.SeriesAttributes;
			PointAttributesCollection pointAttributes = owner.PointAttributes;
			seriesIndex = series;
			pointIndex = point;
			hitType = (between ? HitType.Between : HitType.Point);
			resolverOption = option;
			// When both collections are null, attributes stays null and every read falls through
			// to AllSeries. For example, series -1 and point 4 fill only slot 0 with the shared
			// point layer.
			if (pointAttributes != null || seriesAttributes != null)
			{
				int count = 0;
				attributes = new PointAttributes[3];
				if (pointAttributes != null && point >= 0)
				{
					if (series >= 0)
					{
						attributes[count++] = pointAttributes.GetAttributes(series, point);
					}
					attributes[count++] = pointAttributes.GetAttributes(-1, point);
				}
				if (seriesAttributes != null && series >= 0)
				{
					attributes[count++] = seriesAttributes.ItemAt(series);
				}
			}
		}

		private void Invalidate(RepaintFlags flags)
		{
			if (chart != null)
			{
				chart.Repaint(flags);
			}
		}

		/// <summary>
		/// Returns the first non-null value found in the layer order. Failing that, it asks
		/// AllSeries for the value at this series and point.
		/// </summary>
		public object GetAttribute(AttributeCode code)
		{
			if (attributes != null)
			{
				PointAttributes[] array = attributes;
				int num = 0;
				while (num < array.Length)
				{
					PointAttributes pointAttributes = array[num];
					if (pointAttributes != null)
					{
						object obj = pointAttributes.GetAttribute(code, false);
						if (obj != null)
						{
							return obj;
						}
					}
					num++;
				}
			}
			return chart.AllSeries.GetAttributeAt(code, seriesIndex, pointIndex, this);
		}

		/// <summary>
		/// Overwrites the value in the first layer that already defines this code and repaints
		/// everything. Only when no layer defines it does the change go to the chart objects.
		/// </summary>
		private void SetAttribute(AttributeCode code, object value)
		{
			if (attributes != null)
			{
				PointAttributes[] array = attributes;
				int num = 0;
				while (num < array.Length)
				{
					PointAttributes pointAttributes = array[num];
					if (pointAttributes != null && pointAttributes.GetAttribute(code, false) != null)
					{
						pointAttributes.SetAttribute(code, value);
						Invalidate(RepaintFlags.InvalidateAll);
						return;
					}
					num++;
				}
			}
			// Colors go to the point when the chart uses multiple colors and to the series
			// otherwise. All other codes always go to the series.
			if (code == AttributeCode.Color)
			{
				if (!chart.AllSeries.MultipleColors)
				{
					chart.Series[seriesIndex].Color = (Color)value;
				}
				else
				{
					chart.Points[pointIndex].Color = (Color)value;
				}
			}
			else
			{
				chart.Series[seriesIndex].SetAttribute(code, value);
			}
		}

		HitType IHitTestElement.HitType => hitType;

		/// <summary>
		/// Packs both indices so IsHighlight can read them back from the context.
		/// </summary>
		object IHitTestElement.Context => new SeriesPointIndex(seriesIndex, pointIndex);

		int ICommandContext.GetCommandMenu(out string title)
		{
			// Series attributes are created on demand so the title lookup below has a collection
			// to index.
			if (chart.SeriesAttributes == null)
			{
				chart.InitializeSeries();
			}
			title = (GetSeriesIndex() == -1) ? Chart.GetResourceString("MenuTitleAllSeries") : ((Collection<SeriesAttributes>)chart.SeriesAttributes)[seriesIndex].Text;
			ambient.GetCommand(CommandId.SeriesGallery).Visible = chart.IsChangeAllowed(AllowChanges.SeriesGallery);
			ambient.GetCommand(CommandId.PointLabels).Checked = (bool)GetAttribute(AttributeCode.PointLabels_Visible);
			Chart ambientChart = (Chart)ambient;
			ambient.GetCommand(CommandId.DrillDown).Visible = ambientChart.DrillDownCommandVisible;
			ambient.GetCommand(CommandId.DrillUp).Visible = ambientChart.DrillUpCommandVisible;
			ambient.GetCommand(CommandId.SeriesPane).Visible = ambientChart.Panes.Count > 1 || ambientChart.AxesY.Count > 1;
			ICommand command = ambient.GetCommand(CommandId.AddLinearRegression);
			ICommand command2 = ambient.GetCommand(CommandId.MoveSeriesToNewAxis);
			ICommand command3 = ambient.GetCommand(CommandId.MoveSeriesToNewPane);
			ICommand command4 = ambient.GetCommand(CommandId.StackSeriesToggle);
			ICommand command5 = ambient.GetCommand(CommandId.BringSeriesToFront);
			ICommand command6 = ambient.GetCommand(CommandId.SendSeriesToBack);
			// With no series selected, every series-specific command is hidden.
			if (seriesIndex == -1)
			{
				command.Visible = false;
				command2.Visible = false;
				command3.Visible = false;
				command3.Visible = false;
				command4.Visible = false;
				command5.Visible = false;
				command6.Visible = false;
			}
			else
			{
				SeriesAttributes seriesAttributes = chart.Series[seriesIndex];
				command.Checked = seriesAttributes.HasLinearRegression;
				bool canStack = seriesAttributes.CanStack;
				command4.Visible = canStack;
				if (canStack)
				{
					command4.Checked = seriesAttributes.Stacked;
				}
				command2.Visible = seriesAttributes.CanMoveToNewAxis;
				command3.Visible = seriesAttributes.CanMoveToNewPane;
				command.Visible = seriesAttributes.CanAddLinearRegression;
			}
			return 29586;
		}

		void ICommandContext.OnCommandEvent(object sender, CommandsEventArgs e, ref bool result)
		{
			// Cleared up front so handled commands stop here; the default case sets it back so
			// other handlers can process unknown commands.
			e.bContinue = false;
			CommandId nID = (CommandId)e.nID;
			switch (nID)
			{
			case CommandId.DrillDown:
				chart.PerformDrillDown(GetSeriesIndex(), GetPointIndex());
				chart.RefreshLayout();
				result = false;
				break;
			case CommandId.MoveSeriesToNewAxis:
				chart.Series[seriesIndex].AssignAxisY(null);
				chart.UpdateSizeNow();
				break;
			case CommandId.MoveSeriesToNewPane:
				chart.Series[seriesIndex].AssignPane(null);
				chart.UpdateSizeNow();
				break;
			case CommandId.StackSeriesToggle:
				chart.Series[seriesIndex].Stacked = !chart.Series[seriesIndex].Stacked;
				if (chart.Series[seriesIndex].Stacked && chart.AllSeries.Stacked == Stacked.No)
				{
					chart.AllSeries.Stacked = Stacked.Normal;
				}
				break;
			// Works as a toggle. It removes a regression study that targets this series, or
			// removes this series if it is itself a regression. Otherwise it appends a new series
			// set up as a regression of this one.
			case CommandId.AddLinearRegression:
			{
				result = false;
				SeriesAttributes seriesAttributes = null;
				foreach (SeriesAttributes item in chart.Series)
				{
					if (item.IsCalculated && item.Study.TargetSeries.SeriesIndex == seriesIndex)
					{
						seriesAttributes = item;
						break;
					}
				}
				if (seriesAttributes != null)
				{
					chart.Data.RemoveSeries(seriesAttributes.Series);
				}
				else if (chart.Series[seriesIndex].IsCalculated && chart.Series[seriesIndex].Study.SeriesStudyType == SeriesStudyType.LinearRegression)
				{
					chart.Data.RemoveSeries(seriesIndex);
				}
				else
				{
					// Growing the series count creates the new series as the last index, which is
					// then configured in place.
					chart.Data.Series++;
					SeriesAttributes seriesAttributes3 = chart.Series[chart.Data.Series - 1];
					seriesAttributes3.Study.SeriesStudyType = SeriesStudyType.LinearRegression;
					seriesAttributes3.Study.TargetSeries.SeriesIndex = seriesIndex;
					SeriesAttributes seriesAttributes4 = chart.Series[seriesIndex];
					seriesAttributes3.Pane = seriesAttributes4.Pane;
					// The new series shares the source series' pane, and its text comes from a
					// table format filled with the source's legend text.
					seriesAttributes3.Text = string.Format(((IStringAmbient)ambient).GetStringFromTable("LinearRegressionSeries"), ((ILegendItem)seriesAttributes4).LegendText);
				}
				chart.RefreshLayout();
				break;
			}
			case CommandId.PointLabels:
				SetAttribute(AttributeCode.PointLabels_Visible, !(bool)GetAttribute(AttributeCode.PointLabels_Visible));
				break;
			// Keeps the current alpha and takes only the RGB from the palette. For example, alpha
			// 128 with a pure red palette entry gives (128, 255, 0, 0).
			case CommandId.Color:
			{
				Color paletteColor = ambient.GetPaletteColor(e.nID2);
				Color color = (Color)GetAttribute(AttributeCode.Color);
				SetAttribute(AttributeCode.Color, Color.FromArgb(color.A, paletteColor));
				break;
			}
			case CommandId.TextColor:
			{
				Color paletteColor = ambient.GetPaletteColor(e.nID2);
				Color color = (Color)GetAttribute(AttributeCode.PointLabels_TextColor);
				SetAttribute(AttributeCode.PointLabels_TextColor, Color.FromArgb(color.A, paletteColor));
				break;
			}
			case CommandId.BringSeriesToFront:
				chart.Series[seriesIndex].BringToFront();
				break;
			case CommandId.SendSeriesToBack:
				chart.Series[seriesIndex].SendToBack();
				break;
			default:
				e.bContinue = true;
				break;
			}
		}

		/// <summary>
		/// Produces text such as "P,2,5" for series 2, point 5, using invariant formatting so it
		/// does not vary with culture.
		/// </summary>
		string IHotSpot.ID => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new object[3]
		{
			'P',
			seriesIndex,
			pointIndex
		});

		string IHotSpot.Title
		{
			get
			{
				// There is no tooltip title unless both indices refer to a real series and point.
				if (seriesIndex >= 0 && pointIndex >= 0)
				{
					SeriesAttributes series = chart.GetSeries(seriesIndex);
					return chart.GetTooltipText(series, hitType);
				}
				return null;
			}
		}

		ILink IHotSpot.Link
		{
			get
			{
				Link link = (Link)GetAttribute(AttributeCode.Link);
				// The link is cloned before the placeholder URL is set so the shared attribute
				// object is not changed.
				if (chart.Selection.Enabled && string.IsNullOrEmpty(link.Url))
				{
					link = (Link)((ICloneable)link).Clone();
					link.Url = "javascript:void(0);";
				}
				return link;
			}
		}

		Color IVisualHitTestElement.ForeColor => Color.Empty;

		Color IVisualHitTestElement.BackColor => Color.Empty;

		Font IVisualHitTestElement.Font => (Font)GetAttribute(AttributeCode.PointLabels_Font);

		/// <summary>
		/// Must be called before dragging. MouseTrack accepts a hit only inside this area and only
		/// for galleries with the Axis property.
		/// </summary>
		public void SetTrackArea(Rectangle area, GalleryProp properties, int size)
		{
			trackArea = area;
			galleryProp = properties;
			markerSize = size;
		}

		bool ITrackableHitTestElement.MouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// Dragging is refused whenever the working data is a different object from the raw
			// data.
			if ((object)scaleInfo.m_dataRaw != scaleInfo.m_data)
			{
				return false;
			}
			if (!((Chart)ambient).IsChangeAllowed(AllowChanges.AllowDrag))
			{
				return false;
			}
			if ((galleryProp & GalleryProp.Axis) != 0)
			{
				return trackArea.Contains(x, y);
			}
			return false;
		}

		UITrackDirection ITrackableHitTestElement.BeginMouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// On horizontal charts the pixel coordinates are swapped so X is converted by the X
			// axis and Y by the Y axis.
			if (scaleInfo.m_horizontalChart)
			{
				BorderColors.Swap(ref x, ref y);
			}
			ambient.GetSeriesAxes(seriesIndex, out AxisX axisX, out AxisY axisY);
			double num = axisX.PixelToValue2(scaleInfo, x);
			double num2 = axisY.PixelToValue2(scaleInfo, y);
			// Stores the distance between the pointer and the point's value so the point does not
			// jump to the cursor. For example, grabbing at 52 a point valued 50 gives offset 2, so
			// moving to 60 sets the value to 58.
			yOffset = num2 - scaleInfo.m_data.Y[seriesIndex, pointIndex];
			if (scaleInfo.m_useXData)
			{
				xOffset = num - scaleInfo.m_data.X[seriesIndex, pointIndex];
			}
			// Label layout stays paused for the whole drag and resumes in EndMouseTrack.
			chart.AllSeries.PointLabelOrganizer.Suspend();
			// Dragging is allowed in both directions when X values exist; otherwise only along the
			// value axis, which is horizontal on horizontal charts.
			if (scaleInfo.m_useXData)
			{
				return UITrackDirection.Both;
			}
			if (scaleInfo.m_horizontalChart)
			{
				return UITrackDirection.Horizontal;
			}
			return UITrackDirection.Vertical;
		}

		void ITrackableHitTestElement.MouseTracking(int x, int y)
		{
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			if (scaleInfo.m_horizontalChart)
			{
				BorderColors.Swap(ref x, ref y);
			}
			ambient.GetSeriesAxes(seriesIndex, out AxisX axisX, out AxisY axisY);
			double num = axisX.PixelToValue2(scaleInfo, x) - xOffset;
			double num2 = axisY.PixelToValue2(scaleInfo, y) - yOffset;
			CultureInfo culture = ((IStringAmbient)ambient).Culture;
			// Listeners see the proposed Y value as culture-formatted text. If they mark it
			// handled, the value is not written and the stored value is read back instead.
			PointLabelEventArgs e = new PointLabelEventArgs(num2.ToString(culture), seriesIndex, pointIndex, axisY);
			chart.OnDataChangedByUser(e);
			// Records whether any value was actually written; tooltips and repaints happen only in
			// that case.
			bool flag = false;
			// Both writes are bracketed in one suspended update so they are applied together.
			scaleInfo.m_data.SuspendUpdate();
			if (!e.Handled)
			{
				scaleInfo.m_data.Y[seriesIndex, pointIndex] = num2;
				flag = true;
			}
			else
			{
				num2 = scaleInfo.m_data.Y[seriesIndex, pointIndex];
			}
			if (scaleInfo.m_useXData)
			{
				e = new PointLabelEventArgs(num.ToString(culture), seriesIndex, pointIndex, axisX);
				chart.OnDataChangedByUser(e);
				if (!e.Handled)
				{
					scaleInfo.m_data.X[seriesIndex, pointIndex] = num;
					flag = true;
				}
				else
				{
					num = scaleInfo.m_data.X[seriesIndex, pointIndex];
				}
			}
			scaleInfo.m_data.ResumeUpdate();
			if (flag)
			{
				if (scaleInfo.IsStyle(ChartStyles.ToolTips))
				{
					string text;
					if (scaleInfo.m_useXData)
					{
						text = string.Format(culture, "{0},{1}", axisX.GetEffectiveFormat().FormatNumber(num), axisY.GetEffectiveFormat().FormatNumber(num2 - yOffset));
					}
					else
					{
						text = axisY.GetEffectiveFormat().FormatNumber(num2);
					}
					chart.ChartArea.ShowTooltip(text);
				}
				// With X data the whole chart and data grid are repainted. Otherwise only the
				// dragged point's region is invalidated, passing the marker size only for
				// galleries that draw markers.
				if (scaleInfo.m_useXData)
				{
					Invalidate(RepaintFlags.Invalidate | RepaintFlags.DataGrid);
					return;
				}
				((IDataAmbient)ambient).InvalidatePoint(pointIndex, galleryProp, (galleryProp & GalleryProp.Connected) != 0 && pointIndex != scaleInfo.m_scrollPosition, false, (galleryProp & GalleryProp.Marker) != 0 ? markerSize : 0);
			}
		}

		void ITrackableHitTestElement.EndMouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// Clearing the area makes later MouseTrack calls fail until SetTrackArea runs again.
			trackArea = Rectangle.Empty;
			if (scaleInfo.IsStyle(ChartStyles.ToolTips))
			{
				chart.ChartArea.HideTooltip();
			}
			chart.AllSeries.PointLabelOrganizer.Resume();
		}

		bool IHighlightObject.IsHighlight(Chart owner, object context, HighlightEventArgs args)
		{
			SeriesPointIndex seriesPointIndex = (SeriesPointIndex)context;
			int series = seriesPointIndex.series;
			int point = seriesPointIndex.point;
			// When points are serialized and the highlight settings allow it, highlighting comes
			// from this point's own attributes.
			if (chart.ShouldSerializePoint() && !chart.Highlight.IgnorePointAttributes)
			{
				PointAttributes pointAttributes = chart.Points.GetAttributes(series, point);
				if (pointAttributes != null)
				{
					args.Resolver = new PointAttributesResolver(chart, pointAttributes);
				}
			}
			if (args.Resolver == null)
			{
				Pane pane = null;
				ScaleInfoBase scaleInfo = ambient.ScaleInfo;
				// Chooses what to highlight. One-series galleries, a series count not above the
				// resolved count, or a missing series highlight the point immediately across all
				// series (series -1).
				if ((scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || scaleInfo.m_seriesCount <= chart.AllSeries.ResolveSeriesCount() || series < 0)
				{
					args.Mode = HighlightModes.Immediate;
					series = -1;
				}
				else if (scaleInfo.m_paneInfo == null)
				{
					if (scaleInfo.IsFlag(AttributesFlags.EachBar))
					{
						series = -1;
					}
					else
					{
						point = -1;
					}
				}
				else
				{
					SeriesAttributes seriesAttributes = chart.Series[series];
					pane = seriesAttributes.Pane;
					int num = pane.Index;
					// Series whose gallery has no axis are looked up in pane slot 0 instead of
					// their own pane index.
					if ((seriesAttributes.GalleryType.GetProperties((int)seriesAttributes.Gallery) & GalleryProp.Axis) == 0)
					{
						num = 0;
					}
					if (scaleInfo.m_paneInfo[num].seriesCount == 1)
					{
						series = -1;
					}
					else if (scaleInfo.IsFlag(AttributesFlags.EachBar))
					{
						series = -1;
					}
					else
					{
						point = -1;
					}
				}
				// The original point index is passed separately because the point may have been
				// widened to -1 above.
				args.Resolver = new SeriesPointResolver(chart, series, point, pane, hitType == HitType.Between, resolverOption, seriesPointIndex.point);
			}
			// Always reports a highlight; the choices made above are carried in args.
			return true;
		}

		public int GetSeriesIndex()
		{
			return seriesIndex;
		}

		public int GetPointIndex()
		{
			return pointIndex;
		}

		public override int GetHashCode()
		{
			// For example, series 2 and point 5 give 131075. Equal elements share both indices, so
			// they always give the same hash.
			return seriesIndex * 65535 + pointIndex;
		}

		/// <summary>
		/// Two elements are equal exactly when both their series and point indices match.
		/// </summary>
		public override bool Equals(object obj)
		{
			PointHitElement other = obj as PointHitElement;
			if (other == null)
			{
				return false;
			}
			if (seriesIndex != other.seriesIndex)
			{
				return false;
			}
			return pointIndex == other.pointIndex;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Series = {0}, Point = {1}", new object[2]
			{
				seriesIndex,
				pointIndex
			});
		}
	}

}
