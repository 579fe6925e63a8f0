using System;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The chart area as the frame's client mouse handler: it hit-tests the chart, tracks the
	/// element under a left-button drag (a draggable point, axis or grid line, otherwise the zoom
	/// rectangle or the crosshair), shows tooltips, feeds the highlight manager, opens the context
	/// menu of what was right-clicked and drills down on a double click. As a hit-test element it
	/// stands for the chart background.
	/// </summary>
	internal sealed partial class ChartOverlayController
	{
		/// <summary>The chart.</summary>
		private readonly Chart chart;

		/// <summary>The chart as its parts see it.</summary>
		private readonly IAmbient ambient;

		/// <summary>The chart's scale state.</summary>
		private readonly ChartScaleInfo scaleInfo;

		private HoverTooltipController tooltips;
		private Control toolTipContentPanel;
		private ITrackableHitTestElement tracker;
		private IOverlayItem trackerOverlay;
		private IHitTestElement lastHit;
		private HitType hitType = HitType.Background;
		private bool mouseInside;
		private bool initialized;

		internal ChartOverlayController(Chart chart)
		{
			this.chart = chart;
			ambient = chart;
			scaleInfo = (ChartScaleInfo)((IAmbient)chart).ScaleInfo;
		}

		#region Tooltips

		private HoverTooltipController Tooltips
		{
			get
			{
				if (tooltips == null)
				{
					tooltips = new HoverTooltipController(chart, this);
					if (toolTipContentPanel != null)
						tooltips.SetOwner(toolTipContentPanel);
				}
				return tooltips;
			}
		}

		/// <summary>Shows text as the tooltip at the mouse.</summary>
		internal void ShowTooltip(string text)
		{
			Tooltips.ShowTooltipText(text);
		}

		/// <summary>Hides the tooltip.</summary>
		internal void HideTooltip()
		{
			if (tooltips != null)
				tooltips.ClearTooltip();
		}

		/// <summary>Hides the tooltip and stops waiting for a hover while an item is tracked.</summary>
		internal void StopTooltipTracking()
		{
			if (tooltips != null)
				tooltips.StopTracking();
		}

		internal Control GetToolTipContentPanel()
		{
			return toolTipContentPanel;
		}

		internal void SetToolTipContentPanel(Control panel)
		{
			toolTipContentPanel = panel;
			if (tooltips != null)
				tooltips.SetOwner(panel);
		}

		#endregion

		#region State

		/// <summary>
		/// Called once the chart is laid out after loading: from here on the mouse is handled.
		/// </summary>
		internal void FinalizeInitialization()
		{
			initialized = true;
		}

		internal void SetHighlightAttributes(HighlightAttributes highlight)
		{
			if (highlight != null && mouseInside)
				((IHighlightManager)highlight).OnMouseEnter(this);
		}

		/// <summary>Drops any tracking and tooltip (zoom switched off, reset).</summary>
		internal void Reset()
		{
			CancelTracking();
			lastHit = null;
		}

		/// <summary>Ends tracking without applying it (Escape, popups, focus loss).</summary>
		internal void CancelTracking()
		{
			if (tracker != null)
			{
				ITrackableHitTestElement t = tracker;
				tracker = null;
				UnregisterOverlay();
				if (t is OverlayItemBase)
					((OverlayItemBase)t).EndTrack(-1, -1);
				chart.Repaint(RepaintFlags.Invalidate);
			}
			HideTooltip();
		}

		/// <summary>Paints the item being tracked (zoom rectangle, crosshair) over the chart.</summary>
		internal void PaintOverlay(IGraphicsEx graphics)
		{
			if (trackerOverlay != null && !((IOverlayItem)trackerOverlay).DrawingAsOverlay)
				trackerOverlay.Paint(graphics);
		}

		private void UnregisterOverlay()
		{
			if (trackerOverlay != null)
			{
				ambient.UnregisterOverlayItem(trackerOverlay);
				trackerOverlay = null;
			}
		}

		public void Dispose()
		{
			CancelTracking();
			if (tooltips != null)
			{
				tooltips.Dispose();
				tooltips = null;
			}
		}

		#endregion

		#region IHitTest

		/// <summary>
		/// The chart element at the location (series point, axis, title, grid line, ...) or, when
		/// nothing is there, the chart area itself with the kind of background hit.
		/// </summary>
		public IHitTestElement HitTest(Point location)
		{
			hitType = HitType.Background;
			IHitTestElement element = null;
			if (scaleInfo.m_chartAreaBounds.Contains(location))
			{
				SeriesPainter painter = new SeriesPainter(chart, true);
				element = painter.HitTest(location.X, location.Y, out hitType);
			}
			lastHit = element ?? this;
			return lastHit;
		}

		HitType IHitTestElement.HitType
		{
			get { return hitType; }
		}

		object IHitTestElement.Context
		{
			get { return null; }
		}

		string IHotSpot.ID
		{
			get { return null; }
		}

		string IHotSpot.Title
		{
			get { return null; }
		}

		ILink IHotSpot.Link
		{
			get { return null; }
		}

		Color IVisualHitTestElement.BackColor
		{
			get { return ((IDisplayAmbient)chart).GetElementColor(ElementColor.Background); }
		}

		Color IVisualHitTestElement.ForeColor
		{
			get { return ((IDisplayAmbient)chart).GetElementColor(ElementColor.AxisLabels); }
		}

		Font IVisualHitTestElement.Font
		{
			get { return ((IDisplayAmbient)chart).AmbientFont; }
		}

		#endregion

		#region IHighlightSource

		bool IHighlightSource.IsHighlight(Chart chart, Point location, HighlightEventArgs args)
		{
			IHitTestElement element = HitTest(location);
			IHighlightObject highlightObject = element as IHighlightObject;
			if (highlightObject == null)
				return false;
			return highlightObject.IsHighlight(chart, element.Context, args);
		}

		#endregion

		#region IMacroExpander

		/// <summary>
		/// The tooltip format of the point at the location, with the expander that fills its
		/// macros; null where there is no point.
		/// </summary>
		string IMacroExpander.ExpandMacro(Point location, out FormatStringExpander.MacroExpanderDelegate expander, out object context)
		{
			expander = null;
			context = null;
			PointHitElement point = HitTest(location) as PointHitElement;
			if (point == null)
				return null;
			int series = point.GetSeriesIndex();
			int index = point.GetPointIndex();
			context = point;
			expander = chart.CreateMacroExpander(Math.Max(series, 0), Math.Max(index, 0));
			SeriesAttributes attributes = chart.GetSeries(Math.Max(series, 0));
			return chart.GetTooltipText(attributes, ((IHitTestElement)point).HitType);
		}

		bool IMacroExpander.IsExpandable
		{
			get { return tracker == null && chart.ToolTips; }
		}

		void IMacroExpander.Reset()
		{
			lastHit = null;
		}

		bool IMacroExpander.Matches(object value)
		{
			return value != null && toolTipContentPanel != null;
		}

		#endregion

		#region IDockableBarMouse

		void IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			StopTooltipTracking();
			if (tracker != null)
				return;
			IHitTestElement element = HitTest(e.Location);
			if (e.Button != MouseButtons.Left)
				return;

			ITrackableHitTestElement trackable = element as ITrackableHitTestElement;
			if (trackable != null && trackable != (object)this && trackable.MouseTrack(e.X, e.Y))
			{
				if (!(trackable is PointHitElement) || chart.AllowDrag)
				{
					StartTracking(trackable, e);
					return;
				}
			}

			if (chart.Zoom && scaleInfo.m_plotAreaBounds.Contains(e.Location))
			{
				ZoomOverlayItem zoom = new ZoomOverlayItem(this);
				trackerOverlay = zoom;
				StartTracking(zoom, e);
				return;
			}

			if (chart.Crosshairs && scaleInfo.m_chartAreaBounds.Contains(e.Location))
			{
				CrosshairOverlayItem crosshair = new CrosshairOverlayItem(this);
				trackerOverlay = crosshair;
				StartTracking(crosshair, e);
				return;
			}

			PointHitElement point = element as PointHitElement;
			HitTestEventArgs args = new HitTestEventArgs(element.HitType,
				point != null ? point.GetSeriesIndex() : -1, point != null ? point.GetPointIndex() : -1,
				element.Context, e.Button);
			if (chart.Selection.HandleMouseHit(args))
				chart.Repaint(RepaintFlags.Invalidate);
		}

		private void StartTracking(ITrackableHitTestElement trackable, MouseEventArgs e)
		{
			tracker = trackable;
			if (trackerOverlay != null)
				ambient.RegisterOverlayItem(trackerOverlay);
			if (!(trackable is OverlayItemBase))
				((IReversibleOperationProvider)chart).BeginOperation();
			trackable.BeginMouseTrack(e.X, e.Y);
			chart.Capture = true;
		}

		void IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			if (tracker != null)
			{
				tracker.MouseTracking(e.X, e.Y);
				chart.Repaint(RepaintFlags.OverlayItems);
				return;
			}
			if (!initialized)
				return;
			IHighlightManager highlight = ambient.HighlightManager;
			if (highlight != null && highlight.Enabled)
				highlight.OnMouseMove(e.Location, this);
			if (chart.ToolTips)
				Tooltips.TrackMouse(e.Location);
		}

		void IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			if (tracker != null)
			{
				ITrackableHitTestElement t = tracker;
				tracker = null;
				t.EndMouseTrack(e.X, e.Y);
				UnregisterOverlay();
				chart.Capture = false;
				if (!(t is OverlayItemBase))
					((IReversibleOperationProvider)chart).EndOperation("Drag");
				chart.Repaint(RepaintFlags.Invalidate);
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				IHitTestElement element = lastHit ?? HitTest(e.Location);
				ICommandContext context = element as ICommandContext;
				((IDisplayAmbient)chart).ShowContextMenu(e.Location, context);
			}
		}

		void IDockableBarMouse.OnMouseClick(MouseEventArgs e)
		{
		}

		void IDockableBarMouse.OnMouseDoubleClick(MouseEventArgs e)
		{
			PointHitElement point = HitTest(e.Location) as PointHitElement;
			if (point != null && chart.DrillDownType != DrillDownType.None)
				chart.PerformDrillDown(point.GetSeriesIndex(), point.GetPointIndex());
		}

		void IDockableBarMouse.OnMouseEnter()
		{
			mouseInside = true;
			IHighlightManager highlight = ambient.HighlightManager;
			if (highlight != null && highlight.Enabled)
				highlight.OnMouseEnter(this);
		}

		void IDockableBarMouse.OnMouseLeave()
		{
			mouseInside = false;
			HideTooltip();
			IHighlightManager highlight = ambient.HighlightManager;
			if (highlight != null && highlight.Enabled)
				highlight.OnMouseLeave(this);
		}

		void IDockableBarMouse.OnMouseHover(Point point)
		{
		}

		void IDockableBarMouse.OnCancel()
		{
			CancelTracking();
		}

		#endregion

		private sealed partial class ZoomOverlayItem
		{
			/// <summary>Zoom spans the anchor on both sides (ChartStyles.CenteredZoom).</summary>
			private bool centered;
			/// <summary>The plot area the rectangle is clipped to.</summary>
			private Rectangle plotArea;
			/// <summary>The rectangle colour.</summary>
			private Color color;
			/// <summary>The chart area.</summary>
			private ChartOverlayController controller;
			/// <summary>The zoom rectangle.</summary>
			private Rectangle zoomRectangle;
		}

		private sealed partial class CrosshairOverlayItem
		{
			/// <summary>The chart area.</summary>
			private ChartOverlayController controller;
			/// <summary>The line colour.</summary>
			private Color color;
			/// <summary>The chart area rectangle the lines span.</summary>
			private Rectangle chartArea;
			/// <summary>Tooltips show the values under the crosshair.</summary>
			private bool showValues;
		}
	}
}
