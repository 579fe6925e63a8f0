/*
 * Holds repaint-related Chart logic: the stateFlags bitfield, ApplyUpdateFlags tearing down or
 * rebuilding sub-objects selected by ChartFlags bits, ZoomAxes turning a pixel rectangle into zoom
 * ranges, background and border setters that repaint, and ProcessRepaintFlags widening requested
 * repaint flags. ApplyUpdateFlags reads the Flag14 bit of stateFlags to choose between disposing
 * objects and restoring defaults. ProcessRepaintFlags feeds scaleInfo.m_pendingUpdates, which
 * accumulates work for later passes.
 */
using System;
using System.Collections.ObjectModel;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	public partial class Chart
	{
		internal RenderOptions InternalFlag
		{
			get
			{
				return stateFlags;
			}
			set
			{
				stateFlags = value;
			}
		}

		/// <summary>
		/// Reads and writes only the Flag11 bit of stateFlags; every other bit is left as it was.
		/// </summary>
		internal bool IgnoreBackground
		{
			get
			{
				return ((stateFlags & RenderOptions.Flag11) != 0);
			}
			set
			{
				if (value)
					stateFlags |= RenderOptions.Flag11;
				else
					stateFlags &= ~RenderOptions.Flag11;
			}
		}

		#region Internal Charting Methods

		private void ApplyUpdateFlags(ChartFlags flags)
		{
			// Read once up front; later branches use it to choose between disposing objects
			// outright and resetting them to defaults.
			bool disposing = ((stateFlags & RenderOptions.Flag14) != 0);

			// Raised here and lowered at the end of the method, so the frame's layout is held off
			// while the pieces below are torn down.
			if (frame != null)
				frame.IgnoreLayout++;

			// Both fields receive the same new DataValues instance.
			if ((flags & ChartFlags.Flag1) != 0)
				dataValues = chartData = new DataValues(this);

			if ((flags & ChartFlags.Flag7) != 0)
			{
				if ((object)SeriesAttributes != null)
				{
					((IDisposable)SeriesAttributes).Dispose();
					((Collection<SeriesAttributes>)SeriesAttributes).Clear();
					SeriesAttributes = null;
				}
				// Dropping series attributes also sets Flag15, so the point-attribute branch below
				// runs too. MultiMask goes back to 0.
				flags |= ChartFlags.Flag15;
				if (globalAttributes != null)
					globalAttributes.MultiMask = 0;
			}

			if ((flags & ChartFlags.Flag15) != 0 && PointAttributes != null)
			{
				((IDisposable)PointAttributes).Dispose();
				PointAttributes.Clear();
				PointAttributes = null;
			}

			if ((flags & ChartFlags.Flag4) != 0 && (object)ConditionalAttributesCollection != null)
			{
				((IDisposable)ConditionalAttributesCollection).Dispose();
				((Collection<ConditionalAttributes>)ConditionalAttributesCollection).Clear();
				ConditionalAttributesCollection = null;
			}

			if ((flags & ChartFlags.Flag5) != 0)
			{
				((IDisposable)PaneCollection).Dispose();
				((IDisposable)AxisXCollection).Dispose();
				((Collection<Pane>)PaneCollection).Clear();
				((Collection<AxisX>)AxisXCollection).Clear();
			}

			// One pass over the axes serves both flags. An axis with only Flag2 set loses its
			// sections but keeps its hit helper.
			if ((flags & (ChartFlags.Flag2 | ChartFlags.Flag3)) != 0)
			{
				Axis[] axes = GetAllAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					Axis axis = axes[i];
					if ((flags & ChartFlags.Flag2) != 0)
						axis.DisposeSections();
					if ((flags & ChartFlags.Flag3) != 0)
						axis.DisposeHitHelper();
				}
			}

			if ((flags & ChartFlags.Flag9) != 0 && (object)TitleCollection != null)
			{
				((IDisposable)TitleCollection).Dispose();
				((Collection<TitleDockable>)TitleCollection).Clear();
				TitleCollection = null;
			}

			if ((flags & ChartFlags.Flag8) != 0)
			{
				if ((object)SeriesAttributes != null)
					SeriesAttributes.ResetLabels();

				Axis[] axes = GetAllAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					Axis axis = axes[i];
					axis.InvalidateLabels();
				}
			}

			// These references are only dropped. Of them, only personalizeAttributes is disposed,
			// and only while disposing.
			if ((flags & ChartFlags.Flag11) != 0)
			{
				toolBar = null;
				bottomToolBar = null;
				dataGrid = null;
				legendBox = null;
				if (personalizeAttributes != null && disposing)
					personalizeAttributes.Dispose();
				interactionHandler = null;
				RemoveAllBars(disposing);
			}

			if ((flags & ChartFlags.Flag16) != 0)
			{
				if (disposing)
				{
					BorderColors.DisposeObject(Background);
					Background = null;
					BorderColors.DisposeObject(Border);
					Border = null;
					BorderColors.DisposeObject(adornment);
					adornment = null;
				}
				else
				{
					ResetBorder();
					ResetBackground();
				}
			}

			if (extensions != null && (flags & ChartFlags.Flag12) != 0)
			{
				if (disposing)
				{
					// The extensions are copied into an array before SetActive(false), so the
					// dispose loop walks a snapshot rather than the live collection. The field is
					// nulled on both paths.
					IExtension[] items = new IExtension[extensions.Count];
					extensions.CopyTo(items, 0);
					extensions.SetActive(false);
					foreach (object item in items)
					{
						IDisposable disposable = item as IDisposable;
						if (disposable != null)
							disposable.Dispose();
					}
				}
				else
				{
					extensions.SetActive(true);
				}
				extensions = null;
			}

			if ((flags & ChartFlags.Flag13) != 0)
			{
				if ((object)commands != null)
				{
					commands.Dispose();
					commands = null;
				}

				// Outside disposal the commands are rebuilt, then handed to each toolbar and
				// action bar that exists. Without this, those bars would keep the disposed
				// collection.
				if (!disposing)
				{
					InitializeCommands(false, false, false);

					if (toolBar != null)
						toolBar.InnerToolBar.Commands = (SysaVo.WinForms.Internal.ICommandCollection)commands;

					if (bottomToolBar != null)
						bottomToolBar.InnerToolBar.Commands = (SysaVo.WinForms.Internal.ICommandCollection)commands;

					if ((object)actionBar != null)
						actionBar.GetToolBar().Commands = (SysaVo.WinForms.Internal.ICommandCollection)commands;
				}
			}

			if ((flags & ChartFlags.Flag17) != 0)
			{
				foreach (AxisX axis in (Collection<AxisX>)AxisXCollection)
					axis.Bindings.Clear();

				BorderColors.DisposeObject(dataSourceSettings);
				dataSourceSettings = null;
			}

			if (frame != null)
				frame.IgnoreLayout--;
		}

		internal void ZoomAxes(int x1, int y1, int x2, int y2)
		{
			// Listeners see the raw coordinates first and can stop the zoom by setting Handled.
			UserZoomingEventArgs e = new UserZoomingEventArgs(x1, y1, x2, y2);
			OnUserZooming(e);
			if (e.Handled)
				return;

			BorderColors.Normalize(ref x1, ref x2);
			BorderColors.Normalize(ref y1, ref y2);
			// In a horizontal chart the roles of x and y are swapped.
			if (scaleInfo.m_horizontalChart)
			{
				// Swapping x1 with y1 and x2 with y2 sends the horizontal pixel span to the Y axes
				// and the vertical span to the X axes.
				BorderColors.Swap(ref x1, ref y1);
				BorderColors.Swap(ref x2, ref y2);
			}

			// BeginUpdate and EndUpdate bracket all axis zooms so they are applied as one batch.
			// OnUserZoom fires only after that.
			BeginUpdate();

			foreach (Pane pane in (Collection<Pane>)PaneCollection)
			{
				foreach (AxisY axis in pane.Axes)
				{
					// Y axes take y2 as the first bound and y1 as the second, the reverse of the
					// order used for the X axes below.
					double n1 = axis.PixelToValue2(scaleInfo, y2);
					double n2 = axis.PixelToValue2(scaleInfo, y1);
					axis.Zoom((DataUnit)n1, (DataUnit)n2);
				}
			}

			foreach (AxisX a in (Collection<AxisX>)AxisXCollection)
			{
				double n1 = a.PixelToValue2(scaleInfo, x1);
				double n2 = a.PixelToValue2(scaleInfo, x2);
				a.Zoom((DataUnit)n1, (DataUnit)n2);
			}

			EndUpdate(RepaintFlags.None);
			OnUserZoom(EventArgs.Empty);
		}

		internal void SetBackground(ChartFX.WinForms.Adornments.Internal.IAdornment background)
		{
			frame.Background = background;
			Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame | RepaintFlags.ApplyToAll);
		}

		internal void SetBorder(ChartFX.WinForms.Adornments.Internal.IAdornment border)
		{
			frame.Border = border;
			// Border metrics are recomputed, and each bar is marked with ViewFlags.Third before
			// the repaint.
			UpdateBorderMetrics();
			foreach (IDockableBar bar in frame.Bars)
				((DockableBar)bar).State |= ViewFlags.Third;
			Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame | RepaintFlags.ApplyToAll);
		}

		private ChartFX.WinForms.Adornments.Internal.IAdornment CreateDefaultBackground()
		{
			return new ChartFX.WinForms.Adornments.GradientBackground((ChartFX.WinForms.Adornments.GradientType)1);
		}

		private ChartFX.WinForms.Adornments.Internal.IAdornment CreateDefaultBorder()
		{
			return new ChartFX.WinForms.Adornments.VectorBorder((ChartFX.WinForms.Adornments.VectorBorderType)1);
		}

		#endregion

		private void ProcessRepaintFlags(ref RepaintFlags flags)
		{
			if ((flags & RepaintFlags.AttributesChanged) != 0)
			{
				OnAttributesChanged(EventArgs.Empty);
			}

			// The checks run in sequence, so each sees bits added by the one before. Example:
			// RecalcScale alone gains RecalcLayout, then the four margins and Invalidate, then
			// SizeChanged.
			if ((flags & (RepaintFlags.DataBind | RepaintFlags.RecalcScale)) != 0)
				flags = flags | RepaintFlags.RecalcLayout;

			if ((flags & RepaintFlags.RecalcLayout) != 0)
				flags = flags | (RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Invalidate);

			if ((flags & (RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Update3D | RepaintFlags.ReorderSeries | RepaintFlags.CommandsOther | RepaintFlags.CommandsGallery | RepaintFlags.Commands3D | RepaintFlags.CommandsAxis)) != 0)
			{
				flags = flags | RepaintFlags.SizeChanged;
			}

			// OR-ing only adds bits to the pending set and never clears them. Because flags is
			// passed by ref, the caller also sees the widened set.
			scaleInfo.m_pendingUpdates |= flags;
		}
	}
}
