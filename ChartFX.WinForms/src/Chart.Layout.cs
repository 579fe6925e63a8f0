/*
 * Lays out the chart, tests style and change-permission bits, maps series indexes to the groups
 * they belong to, and loads resources. It also starts undoable restore operations, removes
 * attributes, collects axes, reads data fields and builds tooltip text. Layout work is driven by
 * the RecalcLayout and SizeChanged bits in scaleInfo.m_pendingUpdates. Series attributes come from
 * the per-series collection when present and otherwise from globalAttributes. Tooltip text is
 * either a custom format or one chosen by gallery properties, and is then expanded with macros
 * bound to a series and point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;

using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;

using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Represents the Chart control.
	/// </summary>
	public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
	{
		#region Methods

		/// <summary>
		/// Does nothing while frame.IgnoreLayout is positive. Otherwise it runs RecalcLayout if
		/// that bit is pending, then scaleInfo.UpdateLayout if SizeChanged is pending. bounds is
		/// passed by reference so UpdateLayout can change the caller's rectangle.
		/// </summary>
		private void MeasureLayout(IGraphicsEx graphics, bool printing, ref Rectangle bounds)
		{
			bool measure;

			if (frame.IgnoreLayout > 0)
			{
				return;
			}

			measure = false;
			if (graphics == null)
			{
				// A graphics created here belongs to this method and is disposed at the end; a
				// graphics passed in by the caller is never disposed here.
				graphics = GraphicsEx.CreateMeasuringGraphics();
				measure = true;
			}

			if ((scaleInfo.m_pendingUpdates & RepaintFlags.RecalcLayout) != 0)
				RecalcLayout(graphics, false);

			// The SizeChanged bit is read after RecalcLayout has run, so any change it makes to
			// m_pendingUpdates affects this check.
			if ((scaleInfo.m_pendingUpdates & RepaintFlags.SizeChanged) != 0)
			{
				// An empty rectangle asks for the chart's own layout bounds; if those are empty
				// too, UpdateLayout is skipped.
				if (bounds.IsEmpty)
					bounds = GetLayoutBounds();

				// Continue rendering
				if (!bounds.IsEmpty)
					scaleInfo.UpdateLayout(graphics, printing, ref bounds);
			}

			if (measure) 	((IDisposable)graphics).Dispose();
		}

		internal void RefreshLayout()
		{
			// Passing null graphics and an empty rectangle makes MeasureLayout create a measuring
			// graphics and take bounds from GetLayoutBounds, using the current printing state.
			Rectangle rc = Rectangle.Empty;
			MeasureLayout((IGraphicsEx)null, scaleInfo.IsPrinting, ref rc);
		}

		private void ApplyLayout(IGraphicsEx graphics, bool printing)
		{
			Rectangle rc = Rectangle.Empty;
			MeasureLayout(graphics, printing, ref rc);
		}

		private void SetStyles(ChartStyles styles)
		{
			// The value stored by propertyManager is also copied into scaleInfo.m_chartStyleMask,
			// so both hold the same style bits.
			chartStyles = propertyManager.Set<ChartStyles>(styles, 6);
			scaleInfo.m_chartStyleMask = chartStyles;
		}

		private void UpdateStyles(ChartStyles styles, bool set)
		{
			// Example with chartStyles 0110: styles 0011 with set gives 0111, and without set
			// gives 0100 (the given bits cleared).
			if (set)
			{
				styles |= chartStyles;
			}
			else
			{
				styles = chartStyles & ~styles;
			}

			SetStyles(styles);
		}


		internal bool HasStyle(ChartStyles style)
		{
			// True when any bit of style is set, not all of them, so a combined mask passes if one
			// flag is present.
			if ((chartStyles & style)==0)
			{
				return false;
			}

			return true;
		}

		internal bool IsChangeAllowed(AllowChanges change)
		{
			// Same any-bit test as HasStyle, applied to allowChanges.
			if ((allowChanges & change)==0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns attributes corresponding to one serie in serieslist. 
		/// </summary>
		/// <param name="series">Index of the serie, or -1 for the global attributes</param>
		/// <returns>SeriesAttributes object</returns>
		internal SeriesAttributes GetSeries(int series)
		{
			SeriesAttributes sa;

			if (series==-1)
				return globalAttributes;

			// A null entry in the series collection, or no collection at all, falls back to the
			// attributes derived from globalAttributes for that index.
			sa=null;
			if (SeriesAttributes!=null)
				sa=SeriesAttributes.ItemAt(series);

			if (sa==null)
				sa=globalAttributes.GetSeriesAttributes(series);

			return sa;
		}

		internal void MapSeriesIndex(int series, out int firstOfSeries, out int stepSize)
		{
			int i;
			int iStepSize;
			SeriesAttributes sa;

			// In this branch series are grouped by each group's own ResolveSeriesCount. For
			// example, with group sizes 2 and 3, series 3 skips 0..1 (0+2 is not greater than 3)
			// and lands in the group at 2, giving firstOfSeries 2 and stepSize 3. An index past
			// all groups returns firstOfSeries -1 and stepSize 1.
			if (!globalAttributes.HasMultiFlag(MultiFlag.Gallery) && HasGallery())
			{
				// firstOfSeries and stepSize are based on the series attributes
				i=0;
				stepSize=1;
				firstOfSeries=-1;

				while (i<scaleInfo.m_seriesCount)
				{
					sa=Series[i];
					iStepSize=sa.ResolveSeriesCount();

					if (i+iStepSize>series)
					{
						stepSize=iStepSize;
						firstOfSeries=i;
						return;
					}

					i += iStepSize;
				}

				return;
			}

			sa=globalAttributes;				// use attributes from "global" variable
			if (SeriesAttributes!=null)
				sa=SeriesAttributes.ItemAt(series) ?? globalAttributes;

			// Integer division rounds down to the start of the group: stepSize 3 and series 7 give
			// firstOfSeries 6.
			stepSize=sa.ResolveSeriesCount();
			if (stepSize!=1)
				firstOfSeries=(series/stepSize)*stepSize;
			else
				firstOfSeries=series;
		}

		internal static string QualifyResourceName(string name)
		{
			// Names are qualified with the namespace of PaintFlags and looked up in the Chart
			// assembly.
			return typeof(PaintFlags).Namespace+"."+name;
		}

		internal static ResourceManager CreateResourceManager(string name, Type usingResourceSet)
		{
			return new ResourceManager(QualifyResourceName(name), typeof(Chart).Assembly, usingResourceSet);
		}

		internal ResourceSet LoadResourceSet(string name, Type usingResourceSet)
		{
			ResourceManager manager = CreateResourceManager(name, usingResourceSet);
			// GetResourceSet with both flags true loads the set if needed and falls back to parent
			// cultures.
			return manager.GetResourceSet(CultureResource, true, true);
		}

		internal void LoadResources()
		{
			// Each set is loaded only once; later calls reuse the cached field.
			if (stringResources==null)
			{
				// localisable strings
				stringResources=LoadResourceSet("CfxStrings", null);
			}

			if (fallbackResources==null)
			{
				// vector template
				fallbackResources=LoadResourceSet("CfxVectorTemplates", null);
			}
		}

		#endregion
		#region Properties
		internal bool IsValidLicense
		{
			get
			{
				return layoutEngine.IsUnlicensed();
			}
		}
		internal bool IsSerializing
		{
			get {
				return ((stateFlags & RenderOptions.Flag16)!=0);
			}
		}
		#endregion
		#region Methods
		internal bool BeginRestoreOperation()
		{
			// Returns false in the designer without touching personalization or undo state.
			if (DesignMode)	return false;

			// When restore is enabled but nothing is saved yet, the current state becomes the
			// default before the operation starts.
			if (!personalizeAttributes.CanRestore && personalizeAttributes.EnableRestore)
				personalizeAttributes.SetAsDefault();

			// mark the chart as dirty - to be sure that Undo will work and that the chart will be re-serialized even if no Redo occurs
			Dirty = true;
			return undoHistory.BeginOperation();
		}

		internal bool RemoveAttribute(AttributeCode attribute)
		{
			if (SeriesAttributes!=null)			
				SeriesAttributes.RemoveAttributeFromAll(attribute);
			
			if (PointAttributes!=null)			
				PointAttributes.RemoveAttributeFromAll(attribute);

			// Clears the matching multi-flag bit so globalAttributes no longer reports per-item
			// values for this attribute.
			globalAttributes.MultiMask &= ~AttributesBase.AttributeCodeToMultiFlag(attribute);

			// Returns true only when there are no series or point collections and the conditional
			// attributes collection is null or empty.
			if (PointAttributes!=null || SeriesAttributes!=null)
				return false;

			if (ConditionalAttributesCollection==null)
				return true;

			return ConditionalAttributesCollection.Count==0;
		}


		internal Axis[] GetAllAxes(bool includeAxisX)
		{
			List<Axis> axesArray=new List<Axis>();

			// Y axes are added pane by pane; X axes follow only when requested.
			foreach (Pane pane in PaneCollection)
				foreach (AxisY axis in pane.Axes)
					axesArray.Add (axis);

			if (includeAxisX)
			{
				foreach (AxisX axis in AxisXCollection)
					axesArray.Add (axis);
			}

			return axesArray.ToArray ();
		}

		#region Data handling

		private object GetDataValue(int field)
		{
			// A negative field index yields null instead of reaching DataSourceSettings.
			if (field<0)
				return null;

			return DataSourceSettings.GetFieldValue(field);
		}

		private object GetDataValueAt(int point, int field)
		{
			// Either index being negative yields null.
			if (point<0 || field<0)
				return null;

			return DataSourceSettings.GetFieldValue(field, point);
		}

		#endregion
		#region ToolTips

		/// <summary>
		/// Create the tool tip string by replacing all symbols to the actual
		/// values.
		/// </summary>
		/// <param name="format">The format string to use for the current point hit</param>
		/// <param name="hitType">The type of hit</param>
		/// <param name="series">Data serie index</param>
		/// <param name="point">Index of the point</param>
		/// <param name="styles">Expand macro styles</param>
		/// <returns>Expanded tool tip text</returns>
		internal string ExpandTooltip(string format, HitType hitType, int series, int point, ExpandMacroStyles styles)
		{
			// Negative indexes are clamped to 0, so -1 expands macros against the first series or
			// point.
			series = Math.Max(series ,0);
			point = Math.Max(point, 0);
			var ff = new FormatStringExpander(format);
			ff.MacroExpander += CreateMacroExpander(series, point);
			return ff.Expand();
		}

		// expanders
		internal FormatStringExpander.MacroExpanderDelegate CreateMacroExpander(int series, int point)
		{
			// The context captures the chart and indexes; the returned delegate is bound to
			// context.Expand, so every expansion uses these values.
			TooltipMacroContext context = new TooltipMacroContext();
			context.seriesIndex = series;
			context.pointIndex = point;
			context.chart = this;
			return new FormatStringExpander.MacroExpanderDelegate(context.Expand);
		}

		#endregion
		#region Software identification

		internal string GetTooltipText(SeriesAttributes series, HitType hitType)
		{
			// A non-empty toolTipFormat replaces the built-in text for every series and hit type.
			return (!string.IsNullOrEmpty(toolTipFormat))
				? toolTipFormat : BuildTooltipText(series, hitType);
		}

		private string BuildTooltipText(SeriesAttributes series, HitType hitType)
		{
			GalleryAttrFlag identifier;
			string identifier2;

			// Identify what type of data was clicked over...
			IData _data = chartData;
			GalleryProp props = series.TypeProp;

			bool useIni = _data.YFrom.HasData && (props & GalleryProp.UseIniValues) != 0L;
			bool intmode = _data.X.HasData && AxisX.LabelsFormat.IsNumeric;

			if ((props & GalleryProp.InfoString) != 0)
			{
				// The hit type forms the base flag; XData and IniData are added so the gallery
				// type can return a matching format.
				identifier = (GalleryAttrFlag)hitType;
				if (intmode)
					identifier |= GalleryAttrFlag.XData;
				if (useIni)
					identifier |= GalleryAttrFlag.IniData;

				return (string)series.GalleryType.GetAttr((int)series.Gallery, GalleryAttribute.ToolTipFormat, (int)identifier, null);
			}

			// The checks run in priority order: Percentage, Ini, XY, Between, Default. A series
			// using initial values with numeric X labels therefore gets Mask.Ini.
			if ((props & GalleryProp.Percentage) != 0)
				identifier2 = "Mask.Percentage";
			else if (useIni)
				identifier2 = "Mask.Ini";
			else if (intmode)
				identifier2 = "Mask.XY";
			else if (hitType == HitType.Between)
				identifier2 = "Mask.Between";
			else
				identifier2 = "Mask.Default";

			return GetLocalizedString(identifier2);
		}

		private void AdjustSeriesIndex(SeriesAttributes series, ref int index)
		{
			// Single-series groups leave index unchanged.
			int iCount=series.ResolveSeriesCount();
			if (iCount<=1)
				return;

			Gallery gallery=series.Gallery;

			if (globalAttributes.HasMultiFlag(MultiFlag.Gallery))
			{
				// adjust index down to the first serie of the same gallery
				for (; index>0 && GetSeries(index-1).Gallery==gallery; index--) {}
			}
			else
			{
				// adjust index down to the first serie of group
				index=(index/iCount)*iCount;
			}
		}
		#endregion
		#endregion
	}
}
