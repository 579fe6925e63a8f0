/*
 * Sets up a chart's shared resources and default state, moves the chart between data-analysis
 * views on drill-down, and decides which field-related commands are shown. The resource set and
 * default palette are built once per process under one lock with double-checked tests, so every
 * resource lookup first calls EnsureResourcesLoaded. PerformDrillDown wraps the clicked data item
 * and raises the drill-down event. Unless that event is handled, it switches the current view to a
 * child view, creating the child from grouping if needed. The command-visibility getters fill
 * DataFields from the schema when the collection is empty, so reading them can change
 * DataSourceSettings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

#region ReSharper
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable ArrangeTypeModifiers
// ReSharper disable EmptyGeneralCatchClause
// ReSharper disable EmptyNamespace
// ReSharper disable FieldHidesParameter
// ReSharper disable RedundantBoolCompare
// ReSharper disable RedundantCheckBeforeAssignment
// ReSharper disable RedundantEmptyFinallyBlock
// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable SuggestBaseTypeForParameter
// ReSharper disable UnusedMember.Global
#endregion

namespace ChartFX.WinForms
{
	public partial class Chart
		: Control
		, IPropertyManagerContainer
		, IFrameClient
		, Adornments.Internal.IAdornmentHost
		, IContainerX
		, IDualData
		, IDataAmbient
		, IPaintDCHost
		, IPersistable
		, IItemSelectionProvider
		, IToolTipSelectionProvider
		, IListSource
		, SysaVo.WinForms.Data.Internal.IDataFieldContainer
		, IReversibleOperationProvider
		, ISerializable
		, ISupportInitialize
		, IHitTestHandler
	{
		#region Construction

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "client")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IFrame CreateFrame(IFrameClient client)
		{
			// Each call returns a new frame bound to the given client; InitializeDefaults passes
			// the chart itself.
			return new ChartFX.WinForms.Internal.DockableFrame(client);
		}
		internal static void EnsureResourcesLoaded()
		{
			// The outer test skips the lock once loading is done; the inner test stops a thread
			// that waited on the lock from building the set a second time.
			if (resourceManager == null)
			{
				lock (resourceLock)
				{
					if (resourceManager == null)
					{
						ResourceManager finder = CreateResourceManager("Res." + typeof(Chart).Namespace, null);
						// The set is read for the invariant culture with both boolean options set
						// to true, and the same set is handed to LicenseHelper and cached for
						// ResolveResource.
						ResourceSet resourceSet = finder.GetResourceSet(CultureInfo.InvariantCulture,
							true, true);
						LicenseHelper.SetResourceSet(resourceSet);
						cachedResources = resourceSet;
						// resourceManager is assigned after cachedResources because it is the
						// field the outer test checks.
						resourceManager = finder;
					}
				}
			}
		}
		/// <remarks>
		/// This method is intended for internal implementation use only and the name
		/// or signature may change.
		/// </remarks>
		internal static object ResolveResource(string key, bool option)
		{
			EnsureResourcesLoaded();
			// option = ignore case; images (the trial logo, watermark, grid-line adjuster icons)
			// are objects in this set, so the lookup is GetObject, not GetString.
			return cachedResources == null ? null : cachedResources.GetObject(key, option);
		}
		/// <summary>
		/// One palette instance is shared by every chart that keeps the default, and it is created
		/// under the same resourceLock as the resources.
		/// </summary>
		static ChartFX.WinForms.Internal.Palette DefaultPalette
		{
			get
			{
				if (defaultPalette == null)
				{
					lock (resourceLock)
					{
						if (defaultPalette == null)
							defaultPalette = new ChartFX.WinForms.Internal.Palette("Default");
					}
				}
				return defaultPalette;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// chartData and dataValues refer to one DataValues object, which is created before
		/// scaleInfo.GetData reads data from it.
		/// </summary>
		private void InitializeDefaults()
		{
			stateFlags = RenderOptions.Flag13;
			chartMargins = new Margins(this);
			frame = CreateFrame(this);
			attributes3D = new Attributes3D(this);
			scaleInfo = new ChartScaleInfo(this);
			InitializeControl();
			contents = FileContents.Default;
			templateContents = FileContents.Template;

			PaneCollection = new PaneCollection(this);
			AxisXCollection = new AxisXCollection(this);
			globalAttributes = new GlobalAttributes(this);
			globalAttributes.ResetGalleryAttribute();
			palette = DefaultPalette;
			allowChanges = AllowChanges.Default;
			// The same style value is stored both in chartStyles and in the scale info's mask.
			scaleInfo.m_chartStyleMask = chartStyles = (ChartStyles)10372098;
			smoothFlags = (SmoothFlags)35;
			chartData = dataValues = new DataValues(this);
			scaleInfo.GetData();
			axesStyle = AxesStyle.XAxisOnly;
			chartFont = null;
			highlightAttributes = new HighlightAttributes(this);
			personalizeAttributes = new PersonalizeAttributes(this);
			selection = new SelectionAttributes(this);
			undoHistory = new UndoRedo(this);
			backColor = Color.Empty;
			elementColor = ElementColor.Background;
			plotAreaColor = Color.Empty;
			foreColor = Color.Empty;
			pageColor = DefaultPageColor;
			InitializeCommands(false, false, false);
			ResetBorder();
			ResetBackground();
			LegendBox.ResetVisible();
			propertyManager.ResetDirty();
			// The bit is cleared only after every default has been applied.
			stateFlags &= ~(RenderOptions)65536;
		}
		public void PerformDrillDown(int series, int point)
		{
			// With DrillDownType None the call does nothing: no event is raised and the undo
			// history is kept.
			if (DrillDownType == DrillDownType.None)
			{
				return;
			}

			object dd = GetDataValueAt(series, point);
			dd = Selection.WrapDataItem(dd, DataSourceSettings.DataProvider, extensions);
			// When the wrapped item is null, drill-down stops before the event is raised.
			if (dd == null)
			{
				return;
			}

			DrillDownEventArgs tag = new DrillDownEventArgs(dd, DrillDownDirection.Down);
			OnDrillDown(tag);
			// A handler that sets Handled replaces the built-in navigation, and the undo history
			// is kept.
			if (tag.Handled == true)
			{
				return;
			}

			// A current view has to exist before DataAnalysisViews.Current is read below.
			EnsureDefaultView(this);

			// Grouping
			if (DataSourceSettings.DataAnalysisTransformer.Grouping.Count > 0 &&
				DataAnalysisViews.Current.DrillDownView == null)
			{
				DataAnalysisView dav = new DataAnalysisView() { FromGroup = true };
				string name = DataAnalysisViews.Current.ID + " > Child";
				dav.Name = name;
				dav.ID = name;
				dav.Transformer.EnableUI = DataAnalysisViews.Current.Transformer.EnableUI;
				DataAnalysisViews.Current.DrillDownView = dav;
			}

			DataAnalysisView drillDownView = DataAnalysisViews.Current.DrillDownView;
			// The items filter is built only for views created from grouping or views without
			// their own data source; a view with its own source gets just the view parameters.
			if (drillDownView != null &&
				(drillDownView.FromGroup == true || !drillDownView.HasOwnDataSource))
			{
				DataAnalysisViews.Current.DrillDownView.CopyPropertyDescriptors(DataSourceSettings.DataFields);
				BuildItemsFilter(DataSourceSettings.DataAnalysisTransformer.ItemsFilter,
					DataAnalysisViews.Current.DrillDownView.Transformer,
					DataSourceSettings.DataAnalysisTransformer.Grouping, dd);
			}

			if (DataAnalysisViews.Current.DrillDownView != null)
			{
				DataAnalysisViews.Current.CopyPropertyDescriptors(DataSourceSettings.DataFields);
				SetViewParameters(DataAnalysisViews.Current.DrillDownView, dd);
				// The drill-down view becomes current, and the DrillUp command is made visible so
				// the user can go back.
				DataAnalysisViews.Current = DataAnalysisViews.Current.DrillDownView;
				Commands[(int)CommandId.DrillUp].Visible = true;
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}

			// This runs on every path that gets past the early returns, including when there is no
			// drill-down view.
			UndoRedo.ClearHistory();
		}
		/// <summary>
		/// Only data-analysis commands need a default view, and only when a data-analysis
		/// transformer exists; every other command id falls through without doing anything.
		/// </summary>
		internal void HandleCommand(ICommand command)
		{
			if (DataSourceSettings.HasDataAnalysisTransformer)
			{
				CommandId id = (CommandId)command.ID;
				switch (id)
				{
					case CommandId.ItemFiltering:
					case CommandId.GroupFiltering:
					case CommandId.AxisX:
					case CommandId.Sorting:
					case CommandId.Axis:
					case CommandId.Pivoting:
					case CommandId.Grouping:
					case CommandId.DataAnalysisViews:
						EnsureDefaultView(this);
						break;

					case CommandId.MoveUpDown:
					case CommandId.DrillDown:
					case CommandId.DrillUp:
					default:
						break;
				}
			}
		}
		/// <summary>
		/// Does nothing when a current view exists; otherwise it adds a view named "Default View"
		/// that shares the data source and fields and gets a cloned transformer.
		/// </summary>
		static void EnsureDefaultView(Chart c)
		{
			if (c.DataAnalysisViews.Current == null)
			{
				DataAnalysisView cav = new DataAnalysisView();
				string name = "Default View";
				cav.Name = name;
				cav.ID = name;
				cav.DataSource = c.DataSourceSettings.DataSource;
				cav.DataFields = c.DataSourceSettings.DataFields;
				cav.Transformer = cav.CloneTransformer(c.DataSourceSettings.DataAnalysisTransformer);
				c.DataAnalysisViews.Add(cav);
			}
		}
		#endregion
		#region CAA/UIA

		/// <summary>
		/// True when at least one visible, groupable field is not already used for pivoting; false
		/// whenever the transformer UI is hidden.
		/// </summary>
		internal bool GroupingCommandVisible
		{
			get
			{
				if (DataSourceSettings.ShowDataAnalysisTransformerUI == false)
				{
					return false;
				}

				if (DataSourceSettings.DataFields.Count == 0)
				{
					DataSourceSettings.FillFromSchema();
				}

				SysaVo.WinForms.Data.DataFieldCollection pivotingFields = DataSourceSettings.DataAnalysisTransformer.Pivoting;

				bool canGroup = false;
				foreach (SysaVo.WinForms.Data.DataField field in DataSourceSettings.DataFields)
				{
					if (!pivotingFields.Contains(field))
					{
						if (field.Visible)
						{
							if (field.CanGroupBy)
							{
								canGroup = true;
							}
						}
					}
				}

				return canGroup;
			}
		}

		/// <summary>
		/// Needs at least one grouping field. Returns true on the first visible, groupable field
		/// that has no resource image under its ID and is not already grouped.
		/// </summary>
		internal bool PivotingCommandVisible
		{
			get
			{
				if (DataSourceSettings.ShowDataAnalysisTransformerUI == false)
				{
					return false;
				}

				if (DataSourceSettings.DataAnalysisTransformer.Grouping.Count <= 0)
				{
					return false;
				}

				SysaVo.WinForms.Data.DataFieldCollection groupFields = DataSourceSettings.DataAnalysisTransformer.Grouping;

				foreach (SysaVo.WinForms.Data.DataField field in DataSourceSettings.DataFields)
				{
					if (field.Visible == true)
					{
						if (field.CanGroupBy == true)
						{
							if (this.FindResourceImage(field.ID) == null)
							{
								if (!groupFields.Contains(field))
								{
									return true;
								}
							}
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// True as soon as any visible field is a measure.
		/// </summary>
		internal bool YAxisFieldsCommandVisible
		{
			get
			{
				if (DataSourceSettings.DataFields.Count == 0)
				{
					DataSourceSettings.FillFromSchema();
				}

				foreach (SysaVo.WinForms.Data.DataField field in DataSourceSettings.DataFields)
				{
					if (field.Visible == true)
					{
						if (field.IsMeasure == true)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// True as soon as any visible field is not an image field.
		/// </summary>
		internal bool XAxisFieldsCommandVisible
		{
			get
			{
				if (DataSourceSettings.DataFields.Count == 0)
				{
					DataSourceSettings.FillFromSchema();
				}

				foreach (SysaVo.WinForms.Data.DataField field in DataSourceSettings.DataFields)
				{
					if (!(field is SysaVo.WinForms.Data.ImageDataField))
					{
						if (field.Visible == true)
						{
							return true;
						}
					}
				}

				return false;
			}
		}
		#endregion
	}
}
