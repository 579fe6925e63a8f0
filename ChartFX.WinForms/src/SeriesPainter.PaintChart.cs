/*
 * Builds the series painter and runs the top-level chart paint pass. The chart-based constructor
 * takes a snapshot of the scale info, a 3D engine and highlight flags, plus a clone of the global
 * attributes adjusted to the current scale. In hit-testing mode it turns highlighting off and
 * forces monochrome styling. PaintChart first checks whether the chart can be drawn, then raises
 * the pre-paint event. It paints the chart and plot layers, or centered error text instead.
 * Finally it releases resources, raises the post-paint event, and draws the bottom notice and,
 * when restricted, a watermark.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using ChartFX.WinForms.Internal.Highlight;


namespace ChartFX.WinForms
{
	partial class SeriesPainter
	{

		/// <summary>
		/// Sets only the graphics target and defaults; chartModel, m_scaleInfo and the attribute
		/// fields are left unassigned by this constructor.
		/// </summary>
		public SeriesPainter(SysaVo.WinForms.Internal.IGraphicsEx graphicsEx)
		{
			m_gx = graphicsEx;
			m_highlightState = HighlightState.Normal;
			m_paintBarFlags = (PaintBar)1;
		}

		/// <summary>
		/// Chains to the non-hit-testing constructor, then replaces the graphics target and bar
		/// flags.
		/// </summary>
		public SeriesPainter(Chart thisdoc, IGraphicsEx graphicsEx, PaintBar paintBarFlags)
			: this(thisdoc, false)
		{
			m_gx = graphicsEx;
			m_paintBarFlags = paintBarFlags;
		}

		public SeriesPainter(Chart thisdoc, bool hitTesting)
		{
			m_paintBarFlags = (PaintBar)1;
			chartModel = thisdoc;
			m_lo = thisdoc;
			m_scaleInfo = m_lo.ScaleInfo;
			// Reuses the scale's 3D engine when it has one; otherwise it builds one from the
			// chart's View3D settings.
			if (m_scaleInfo.m_engine3D == null)
				m_engine3D = new Engine3D(chartModel.View3D);
			else
				m_engine3D = m_scaleInfo.m_engine3D;
			// Hit testing implies measure-only, so the brush and pen getters return placeholders.
			m_measureOnly = m_hitTesting = hitTesting;
			m_highlightManager = thisdoc.Highlight;
			m_highlightState = HighlightState.Normal;
			if (hitTesting)
				m_modeHighlight = HighlightModes.None;
			else
			{
				m_modeHighlight = m_highlightManager.Mode;
				// Highlighting is active only when the mode has the On bit set.
				if ((m_modeHighlight & HighlightModes.On) == 0)
					m_modeHighlight = HighlightModes.None;
				else
				{
					IHighlightResolver resolver = m_highlightManager.Resolver;
					// All three queries share one SeriesPointInfo, and only the series query reads
					// its Series back.
					SeriesPointInfo info = new SeriesPointInfo();
					if (resolver.CanHighlight(HighlightType.Series, info) != Highlightable.No)
					{
						m_flags |= PaintMarkFlags.HighlightSeries;
						m_highlightedSeries = info.Series;
					}
					if (resolver.CanHighlight(HighlightType.Point, info) != Highlightable.No)
						m_flags |= PaintMarkFlags.HighlightPoint;
					if (resolver.CanHighlight(HighlightType.SeriesPoint, info) != Highlightable.No)
						m_flags |= PaintMarkFlags.HighlightMarker;
				}
			}
			// The global mask is captured before cloning and written back onto the clone, so the
			// clone keeps the global value while its flags and stacking come from the scale.
			ChartFX.WinForms.Internal.MultiFlag multiMask = m_lo.GlobalAttributes.multiMask;
			m_attributesGlobal = m_lo.GlobalAttributes.Clone();
			m_attributesGlobal.flags = m_scaleInfo.m_attributesFlags;
			m_attributesGlobal.multiMask = multiMask;
			m_attributesGlobal.stacked = m_scaleInfo.m_stacked;
			// The marker size is converted from logical to physical units for this scale.
			m_attributesGlobal.markerSize = (short)m_scaleInfo.LogicalToPhysical((int)m_attributesGlobal.markerSize);
			m_attributesGlobal.pointLabels.textColor = ResolveElementColor(ElementColor.PointLabels, m_attributesGlobal.pointLabels.textColor);
			m_dwTypeExVal = chartModel.ExtraStyle;
			// In measure-only mode the 3D engine switches to its monochrome form, a mask bit is
			// cleared and the Monochrome extra style is set.
			if (m_measureOnly)
			{
				m_engine3D = m_engine3D.GetMonochrome();
				m_attributesGlobal.multiMask &= unchecked((ChartFX.WinForms.Internal.MultiFlag)~(ulong)0x10);
				m_dwTypeExVal |= ChartStyles.Monochrome;
			}
			m_axesStyle = thisdoc.AxesStyle;
			Dummybrush = Brushes.Black;
			dummyPen = Pens.Black;
		}

		/// <summary>
		/// Returns true when the chart can be painted. The checks run in order (license, data
		/// present and not serializing, gallery consistency, data read errors), and the first one
		/// that fails decides the result. The message is looked up only when getMessage is true.
		/// </summary>
		bool TryGetValidationError(bool getMessage, out string error)
		{
			error = null;
			if (!chartModel.IsValidLicense)
			{
				if (!getMessage)
					return false;
				string stringParameter;
				string errorKey = chartModel.GetRenderingError(out stringParameter);
				error = ((IStringAmbient)m_lo).GetStringFromTable(errorKey);
				if (error != null)
					error = String.Format(((IStringAmbient)m_lo).Culture, error, stringParameter);
				return false;
			}
			if (chartModel.IsSerializing || m_scaleInfo.m_seriesCount == 0 || m_scaleInfo.m_pointCount == 0)
			{
				if (getMessage)
					error = ((IStringAmbient)m_lo).GetStringFromTable("NoData");
				return false;
			}
			if ((m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) != 0)
			{
				if (getMessage)
					error = ((IStringAmbient)m_lo).GetStringFromTable("GalleryInconsistency");
				return false;
			}
			if (chartModel.DataSourceSettings.ReadError)
			{
				if (getMessage)
					error = ((IStringAmbient)m_lo).GetStringFromTable("ReadError");
				return false;
			}
			return true;
		}

		bool HasValidationError()
		{
			string error;
			return TryGetValidationError(false, out error);
		}

		internal void PaintChart()
		{
			string error;
			// Validation runs before the early exits so the error text is ready for the paint
			// pass.
			bool valid = this.TryGetValidationError(true, out error);

			if (IsStyle(ChartStyles.PaintNoChart))
				return;
			// An empty plot area paints nothing and raises no paint events.
			if (m_scaleInfo.m_plotAreaBounds.Width <= 0 || m_scaleInfo.m_plotAreaBounds.Height <= 0)
				return;

			LayoutFlags layout;
			bool bPaintBorder;
			bool is3D;
			bool layersPainted;
			bool rangeSet;

			m_lo.PrepareGraphics(m_gx);
			layout = LayoutFlags.Choice0;
			bPaintBorder = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			is3D = IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D);
			layersPainted = false;
			// The paint range is set up only for a valid chart, and the result decides whether
			// resources are released later.
			rangeSet = valid ? SetupPaintRange(bPaintBorder) : false;

			string message = chartModel.License.GetNotice();
			CustomPaintEventArgs args = new CustomPaintEventArgs(m_gx.Graphics, m_scaleInfo.m_chartAreaBounds.Width, m_scaleInfo.m_chartAreaBounds.Height);
			chartModel.OnPrePaint(args);
			// A pre-paint handler that sets Handled skips both layer painting and error text; plot
			// layers follow only if the chart layers were painted.
			if (!args.Handled)
			{
				if (valid)
				{
					layout = PaintChartLayers(is3D, bPaintBorder);
					layersPainted = true;
					// Charts with axes clear the graphics here; charts without axes paint their
					// labels instead.
					if (bPaintBorder)
						ClearGraphics();
					else
						PaintLabels();
				}
				else if (chartModel.CanDrawGraphics(m_gx) && !chartModel.License.IsErrorHidden())
				{
					DrawCenteredText(chartModel.Font, error);
					// Clearing the message means the bottom notice is not drawn when error text
					// was shown.
					message = null;
				}
			}
			if (layersPainted)
				PaintPlotLayers(is3D, bPaintBorder, layout);
			if (rangeSet)
				ReleasePaintResources();
			chartModel.OnPostPaint(args);

			if (message != null && !chartModel.License.IsNoticeHidden(true))
			{
				Font titleFont = ((IDisplayAmbient)m_lo).AmbientFont;
				Brush brush = new SolidBrush(((IDisplayAmbient)m_lo).GetElementColor(ElementColor.TitlesFore));
				Rectangle rc = m_scaleInfo.m_chartAreaBounds;
				// The notice occupies a strip one font line tall at the bottom of the chart area;
				// for example, a bottom of 300 and a font height of 15 give Y 285 and height 15.
				int rcHeight = titleFont.Height;
				rc.Y = rc.Bottom - rcHeight;
				rc.Height = rcHeight;
				StringFormat strfmt = new StringFormat();

				strfmt.Alignment = StringAlignment.Center;
				// The current object is saved and restored around the notice draw so the painter's
				// object state is unchanged afterwards.
				object tmpObjForPaint = m_gx.CurrentObject;
				m_gx.CurrentObject = null;

				m_gx.DrawString(message, titleFont, brush, rc, strfmt);
				m_gx.CurrentObject = tmpObjForPaint;
				brush.Dispose();
			}
			// The watermark depends only on the restriction flag, so it is drawn whether or not
			// the chart was valid.
			if ((chartModel.License.GetRestrictions() & GraphicsOptions.TwentyFifth) != 0)
				WatermarkRenderer.DrawWatermark(m_gx, chartModel, 0f);
		}
	}
}
