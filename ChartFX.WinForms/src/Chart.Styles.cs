/*
 * Supplies the designer-facing ShouldSerialize and Reset pairs for the Chart control's persisted
 * settings, along with internal accessors for its collections and the flags that decide whether
 * data-analysis commands are shown. Each pair asks propertyManager whether a numbered slot is set.
 * On reset, it stores the value that Reset returns for the same slot into the matching backing
 * field or frame member. The WinForms designer and property grid find these methods by name, so
 * renaming one breaks serialization or the Reset menu for that property. The visibility properties
 * read DataSourceSettings and DataAnalysisViews, and two of them may fill the data fields from the
 * schema as a side effect.
 */
namespace ChartFX.WinForms
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Globalization;
	using System.Runtime.Serialization;
	using System.CodeDom;
	using System.Diagnostics;
	using System.Collections.Generic;
	using ChartFX.WinForms.Internal;
	using ChartFX.WinForms.Adornments;
	using ChartFX.WinForms.Adornments.Internal;
	using SysaVo.WinForms.Data;
	using System.Windows.Forms;
	using SysaVo.WinForms.Data.Internal;
	using SysaVo.WinForms.Internal;

	/// <summary>
	/// Represent a Chart.
	/// </summary>
	public partial class Chart : Control, IPaintDCHost, IContainerX, IDataAmbient, IPropertyManagerContainer, IReversibleOperationProvider
		, ISerializable, IDataFieldContainer, IItemSelectionProvider, IToolTipSelectionProvider, IFrameClient, IListSource, IDualData, IPersistable, IAdornmentHost, ISupportInitialize, IHitTestHandler
	{
		/// <summary>
		/// Slot 0 backs Antialiasing. The ShouldSerialize and Reset of one property must use the
		/// same slot number, or the designer will persist one setting and reset another.
		/// </summary>
		private bool ShouldSerializeAntialiasing()
		{
			return propertyManager.IsSet(0);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetAntialiasing()
		{
			// Unlike the other resets, this one assigns through the Antialiasing property rather
			// than a field, so its setter's work runs as well. The default passed is true.
			Antialiasing=propertyManager.Reset(0,true);
		}
		private bool ShouldSerializeAllowChanges()
		{
			return propertyManager.IsSet(5);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetAllowChanges()
		{
			allowChanges=propertyManager.Reset(5,ChartFX.WinForms.AllowChanges.Default);
		}
		private bool ShouldSerializeExtraStyle()
		{
			return propertyManager.IsSet(6);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetExtraStyle()
		{
			// ExtraStyle replaces the whole chartStyles value with ChartStyles.Default, discarding
			// every individual bit that the resets below touch one at a time.
			chartStyles=propertyManager.Reset(6,ChartStyles.Default);
		}
		private bool ShouldSerializeAllowDrag()
		{
			return propertyManager.IsSet(7);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetAllowDrag()
		{
			// AllowDrag shares the allowChanges field with AllowChanges but has its own slot 7.
			// The default is derived from the current flags with only AllowDrag cleared, so
			// AllowDrag combined with X becomes just X and the other permissions survive.
			allowChanges=propertyManager.Reset(7,allowChanges & ~ChartFX.WinForms.AllowChanges.AllowDrag);
		}
		private bool ShouldSerializeContextMenus()
		{
			return propertyManager.IsSet(8);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetContextMenus()
		{
			// The default is the current chartStyles with MenusOnDemand set, keeping the other
			// style bits. Crosshairs, ToolTips and Monochrome below follow the same pattern, each
			// setting or clearing only its own bit.
			chartStyles=propertyManager.Reset(8,chartStyles | ChartFX.WinForms.ChartStyles.MenusOnDemand);
		}
		private bool ShouldSerializeCrosshairs()
		{
			return propertyManager.IsSet(9);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetCrosshairs()
		{
			chartStyles=propertyManager.Reset(9,chartStyles & ~ChartFX.WinForms.ChartStyles.Crosshairs);
		}
		private bool ShouldSerializeToolTips()
		{
			return propertyManager.IsSet(10);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetToolTips()
		{
			chartStyles=propertyManager.Reset(10,chartStyles | ChartFX.WinForms.ChartStyles.ToolTips);
		}
		private bool ShouldSerializeMonochrome()
		{
			return propertyManager.IsSet(11);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetMonochrome()
		{
			chartStyles=propertyManager.Reset(11,chartStyles & ~ChartFX.WinForms.ChartStyles.Monochrome);
		}
		private bool ShouldSerializeToolTipFormat()
		{
			return propertyManager.IsSet(12);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetToolTipFormat()
		{
			// The cast selects the string overload of Reset for a null default.
			toolTipFormat=propertyManager.Reset(12,(string)null);
		}
		private bool ShouldSerializeCulture()
		{
			return propertyManager.IsSet(15);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetCulture()
		{
			// The explicit type argument is needed because a bare null default gives the compiler
			// nothing to infer the type from.
			culture=propertyManager.Reset<CultureInfo>(15,null);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public bool ShouldSerializeBackColor()
		{
			return propertyManager.IsSet(18);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public override void ResetBackColor()
		{
			backColor=propertyManager.Reset(18,Color.Empty);
		}
		private bool ShouldSerializePlotAreaColor()
		{
			return propertyManager.IsSet(19);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetPlotAreaColor()
		{
			plotAreaColor=propertyManager.Reset(19,Color.Empty);
		}
		private bool ShouldSerializeForeColor()
		{
			return propertyManager.IsSet(20);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public override void ResetForeColor()
		{
			foreColor=propertyManager.Reset(20,Color.Empty);
		}
		private bool ShouldSerializePageColor()
		{
			return propertyManager.IsSet(21);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetPageColor()
		{
			pageColor=propertyManager.Reset(21,Color.Empty);
		}
		private bool ShouldSerializeZoom()
		{
			return propertyManager.IsSet(26);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetZoom()
		{
			zoomEnabled=propertyManager.Reset(26,false);
		}
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public bool ShouldSerializePalette()
		{
			return propertyManager.IsSet(35);
		}
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public void ResetPalette()
		{
			// DefaultPalette is read at reset time, so the default is whatever it returns at that
			// moment.
			palette=propertyManager.Reset<ChartFX.WinForms.Internal.Palette>(35,DefaultPalette);
		}
		#region Border
		private bool ShouldSerializeBorder()
		{
			return propertyManager.IsSet(42);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetBorder()
		{
			// CreateDefaultBorder builds a fresh adornment on every reset, and the result goes to
			// frame.Border rather than to a field on the chart. Background below works the same
			// way.
			frame.Border=propertyManager.Reset<ChartFX.WinForms.Adornments.Internal.IAdornment>(42,CreateDefaultBorder());
		}
		#endregion
		#region Background
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public bool ShouldSerializeBackground()
		{
			return propertyManager.IsSet(43);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetBackground()
		{
			frame.Background=propertyManager.Reset<ChartFX.WinForms.Adornments.Internal.IAdornment>(43,CreateDefaultBackground());
		}
		#endregion
		private bool ShouldSerializeTemplateContents()
		{
			return propertyManager.IsSet(1);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetTemplateContents()
		{
			templateContents=propertyManager.Reset(1,ChartFX.WinForms.FileContents.Template);
		}
		private bool ShouldSerializeAxesStyle()
		{
			return propertyManager.IsSet(4);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetAxesStyle()
		{
			axesStyle=propertyManager.Reset(4,ChartFX.WinForms.AxesStyle.XAxisOnly);
		}
		private bool ShouldSerializeDrillDownType()
		{
			return propertyManager.IsSet(45);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetDrillDownType()
		{
			drillDownType=propertyManager.Reset(45,ChartFX.WinForms.DrillDownType.None);
		}
		/// <summary>
		/// With no access modifier this is private, like most ShouldSerialize methods here. The
		/// designer still locates it by reflection.
		/// </summary>
		bool ShouldSerializeExportImageSize()
		{
			return propertyManager.IsSet(47);
		}
		[EditorBrowsable(EditorBrowsableState.Never)][HiddenAPI]
		public void ResetExportImageSize()
		{
			// new Size() is 0 by 0.
			exportImageSize=propertyManager.Reset(47,new Size());
		}
		#region Internals
		/// <summary>
		/// A collection of all the x-axes.
		/// </summary>
		internal AxisXCollection AxisXCollection { [DebuggerStepThrough] get { return axisXCollection; } [DebuggerStepThrough] private set { axisXCollection=value; } }
		/// <summary>
		/// A collection of all the series attributes.
		/// </summary>
		internal SeriesAttributesCollection SeriesAttributes { [DebuggerStepThrough] get { return seriesAttributes; } [DebuggerStepThrough] private set { seriesAttributes=value; } }
		/// <summary>
		/// A collection of all the point attributes.
		/// </summary>
		internal PointAttributesCollection PointAttributes { [DebuggerStepThrough] get { return pointAttributes; } [DebuggerStepThrough] private set { pointAttributes=value; } }
		/// <summary>
		/// A collection of all the titles.
		/// </summary>
		internal TitleCollection TitleCollection { [DebuggerStepThrough] get { return titleCollection; } [DebuggerStepThrough] private set { titleCollection=value; } }
		internal PaneCollection PaneCollection { [DebuggerStepThrough] get { return paneCollection; } [DebuggerStepThrough] private set { paneCollection=value; } }
		/// <summary>
		/// With no access modifier, both accessors are private. This property reads and replaces
		/// the customProperties dictionary itself.
		/// </summary>
		Dictionary<string,string> StringTable { [DebuggerStepThrough] get { return customProperties; } [DebuggerStepThrough] set { customProperties=value; } }
		internal ConditionalAttributesCollection ConditionalAttributesCollection { [DebuggerStepThrough] get { return conditionalAttributes; } [DebuggerStepThrough] private set { conditionalAttributes=value; } }
		#endregion
		#region Private Command Visibility Properties

		/// <summary>
		/// True only when drill-down is InPlace and a data-analysis transformer exists with at
		/// least one grouping. Any other drill-down type or a null transformer gives false.
		/// </summary>
		internal bool DrillDownCommandVisible
		{
			get
			{
				if (DrillDownType == DrillDownType.InPlace)
				{
					if (DataSourceSettings.DataAnalysisTransformer != null && (DataSourceSettings.DataAnalysisTransformer.Grouping.Count > 0))
						return true;
				}
				return false;
			}
		}
		internal bool DrillUpCommandVisible
		{
			get
			{
				// Drill-up needs a current view that has a parent. A root view, or no current
				// view, gives false.
				if (this.DataAnalysisViews.Current != null)
					return this.DataAnalysisViews.Current.Parent != null;

				return false;
			}
		}
		internal bool ItemFilterCommandVisible
		{
			get
			{
				if (this.DataSourceSettings.ShowDataAnalysisTransformerUI)
				{
					// Reading this property can change state. When there are no data fields yet,
					// it fills them from the schema before checking, so the answer reflects the
					// schema rather than an empty list.
					if (this.DataSourceSettings.DataFields.Count == 0)
						this.DataSourceSettings.FillFromSchema();

					// The first visible, filterable field that is not a CountDataField makes the
					// command visible. Count fields never make it visible on their own.
					foreach (DataField f in this.DataSourceSettings.DataFields)
						if (f.CanFilterBy && f.Visible && !(f is CountDataField))
							return true;
				}
				return false;
			}
		}
		internal bool GroupFilterCommandVisible
		{
			get
			{
				// Besides the UI flag, this requires at least one grouping. Unlike the item
				// filter, it does not fill fields from the schema and does not skip
				// CountDataField, so with an empty field list it returns false.
				if ((this.DataSourceSettings.ShowDataAnalysisTransformerUI && this.DataSourceSettings.DataAnalysisTransformer.Grouping.Count>0)) 
				{
					foreach (DataField f in this.DataSourceSettings.DataFields)
						if (f.CanFilterBy && f.Visible)
							return true;
				}
				return false;
			}
		}
		internal bool SortingCommandVisible
		{
			get
			{
				if (this.DataSourceSettings.ShowDataAnalysisTransformerUI)
				{
					// This is the same schema fill as the item filter, so whichever of the two
					// properties is read first populates DataFields for the other.
					if (this.DataSourceSettings.DataFields.Count == 0)
						this.DataSourceSettings.FillFromSchema();


					// Sorting checks CanSortBy rather than CanFilterBy, and like the group filter
					// it accepts count fields.
					foreach (DataField f in this.DataSourceSettings.DataFields)
						if (f.CanSortBy && f.Visible)
							return true;
				}
				return false;
			}
		}

		#endregion
	}
}
