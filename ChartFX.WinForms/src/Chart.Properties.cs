/*
 * Chart's public property surface, backing each setting with a field held through propertyManager.
 * Setters hand the value to propertyManager.Set with an integer key and store what it returns,
 * then call Repaint with flags sized to the change. Getters for colors resolve through
 * AmbientUtils.GetColor so an unset value falls back to an element color. Collection and helper
 * objects are created lazily on first read, so reading a property can allocate and register
 * objects. Flag-style booleans are stored as bits in stateFlags, chartStyles or allowChanges
 * rather than in fields of their own.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;

using System.Runtime.Serialization;
using System.Windows.Forms;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;

using SysaVo.WinForms;

namespace ChartFX.WinForms
{
    public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
    {
        [Browsable(false)]
        public override System.Drawing.Color BackColor
        {
            // Resolves through AmbientUtils.GetColor with key 18, the same key the setter writes,
            // falling back to elementColor when no explicit color is held.
            get
			{
				return AmbientUtils.GetColor(propertyManager, this, backColor, 18, elementColor);
			}
            set
			{
				// The base Control is updated first so its own BackColor state matches, then the
				// chart's copy is stored through propertyManager. The wide Repaint flag set
				// reaches the toolbar, menu bar and frame, not just the plot.
				base.BackColor = value;
				backColor = propertyManager.Set<Color>(value, 18);
				Repaint(RepaintFlags.Invalidate | RepaintFlags.ToolBar | RepaintFlags.MenuBar | RepaintFlags.InvalidateFrame | RepaintFlags.ApplyToAll);
            }
        }

        [Category("Appearance"),
         XmlDescription("Chart.ForeColor")]
        public override System.Drawing.Color ForeColor
        {
            get
			{
				// Uses key 20, matching the setter; the fallback is the titles foreground element
				// color.
				return AmbientUtils.GetColor(propertyManager, this, foreColor, 20, ElementColor.TitlesFore);
			}
            set
			{
				base.ForeColor = value;
				foreColor = propertyManager.Set<Color>(value, 20);
				Repaint(RepaintFlags.Invalidate | RepaintFlags.ToolBar | RepaintFlags.MenuBar | RepaintFlags.InvalidateFrame | RepaintFlags.ApplyToAll);
			}
		}

        [Category("Appearance"),
         XmlDescription("Chart.PlotAreaColor")]
        public Color PlotAreaColor
        {
            get
            {
				// The fallback color depends on the Show3D attribute flag, so toggling 3D changes
				// the plot area color unless one was set explicitly.
				return AmbientUtils.GetColor(propertyManager, this, plotAreaColor, 19, !globalAttributes.Attributes.IsFlag(AttributesFlags.Show3D) ? ElementColor.PlotArea2D : ElementColor.PlotArea3D);
			}
            set
            {
				plotAreaColor = propertyManager.Set<Color>(value, 19);
				// Only the chart area is invalidated, unlike BackColor and ForeColor, which also
				// repaint bars and frame.
				Repaint(RepaintFlags.Invalidate);
            }
        }

		[DefaultValue("Default"),
		 Editor("ChartFX.Designer.ExternalEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor)),
		 Category("Appearance"),
		 XmlDescription("Chart.Palette")]
		public string Palette
		{
			get
			{
				// Only the palette's name is exposed; the setter rebuilds the Palette object from
				// that name.
				return palette.Name;
			}
			set
			{
				// A new Palette is built from the name on every assignment, even when the name is
				// unchanged.
				palette = propertyManager.Set<Palette>(new Palette(value), 35);
				Repaint(RepaintFlags.Invalidate | RepaintFlags.ToolBar | RepaintFlags.MenuBar | RepaintFlags.InvalidateFrame | RepaintFlags.ApplyToAll);
				// frame may not exist yet, so the color-change notification to the bars is sent
				// only once it does.
				if (frame != null)
				{
					frame.SendBarEvent(BarEvent.ChangeColors, null);
				}
			}
		}

        // is the chart Dirty?
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Dirty
        {
            // Get
            get
            {
                // Dirty is the Flag10 bit of stateFlags, not a field of its own.
                return (stateFlags & RenderOptions.Flag10) != 0;
            }
            // Set
            set
            {
                if (value)
				{
					// Setting true only raises the bit; no other state is touched.
					stateFlags |= RenderOptions.Flag10;
				}
                else
				{
                    stateFlags &= ~RenderOptions.Flag10;
					// Clearing the bit is followed by ResetDirty, so setting false does more than
					// the getter's bit reflects.
					ResetDirty();
				}
            }
        }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileContents FileContents
		{
			get
			{
				return contents;
			}
			set
			{
				// FileContents is a plain field and bypasses propertyManager, unlike
				// TemplateContents below.
				if (contents != value)
				{
					contents = value;
				}
			}
		}

		[Browsable(false)]
		[DefaultValue(FileContents.Template)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileContents TemplateContents
		{
			get
			{
				return templateContents;
			}
			set
			{
				templateContents = propertyManager.Set<FileContents>(value, 1);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		public DataSourceSettings DataSourceSettings
		{
			get
			{
				// Created on first read and bound to this chart; later reads return the same
				// instance.
				if (dataSourceSettings == null)
				{
					dataSourceSettings = new DataSourceSettings(this);
				}
				return dataSourceSettings;
			}
		}

		public DataAnalysisViewCollection DataAnalysisViews
		{
			get
			{
				if (analysisViews == null)
				{
					analysisViews = new DataAnalysisViewCollection(this);
				}
				return analysisViews;
			}
		}

		[DefaultValue(DrillDownType.None)]
		public DrillDownType DrillDownType
		{
			get
			{
				return drillDownType;
			}
			set
			{
				// Set is called only when the value actually changes, so assigning the current
				// value leaves propertyManager untouched.
				if (value != drillDownType)
				{
					drillDownType = propertyManager.Set<DrillDownType>(value, 45);
				}
			}
		}
        
		/// <summary>Gets or sets the data source.</summary>

		[Category("Data"),
		RefreshProperties(RefreshProperties.Repaint),
		TypeConverterAttribute("System.Windows.Forms.Design.DataSourceConverter"),
        AttributeProvider(typeof(IListSource)),
		XmlDescription("Chart.DataSource"),
		DefaultValue(null)]
		public object DataSource
		{
			get
			{
				// Reading DataSource does not create DataSourceSettings; it returns null when none
				// exists yet, while the setter goes through DataSourceSettings and so does create
				// one.
				if (dataSourceSettings == null)
				{
					return null;
				}
				return dataSourceSettings.DataSource;
			}
			set
			{
				this.DataSourceSettings.DataSource = value;
			}
		}

		[Category("Data"),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		XmlDescription("Chart.RandomData")]
		public RandomData RandomData
		{
			get
			{
				if (randomData == null)
				{
					// Created lazily over dataValues, so it works on the same data the Data
					// property exposes.
					randomData = new RandomData(dataValues);
				}
				return randomData;
			}
		}

		/// <summary>Gets the Data portion of the Chart control.</summary>

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataValues Data
		{
			get
			{
				return dataValues;
			}
		}

		[Category("Attributes"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		XmlDescription("Chart.AllSeries")]
		public GlobalAttributes AllSeries
		{
			get
			{
				return globalAttributes;
			}
		}

		[Category("Attributes"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor)),
		XmlDescription("Chart.Series"),
		TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter))]
		public Collection<SeriesAttributes> Series
		{
			get
			{
				// InitializeSeries runs on every read before SeriesAttributes is returned, so
				// callers always get an initialized collection.
				InitializeSeries();
				return SeriesAttributes;
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointAttributesCollection Points
		{
			get
			{
				if (PointAttributes == null)
				{
					// PointAttributes is created on first read; ConditionalAttributes reads Points
					// and can trigger this creation too.
					PointAttributes = new PointAttributesCollection(this);
				}
				return PointAttributes;
			}
		}

		[Category("Axes And Titles"), Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), XmlDescription("Chart.Titles"), TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter))]
        public Collection<TitleDockable> Titles
        {
			get
			{
				if (TitleCollection == null)
				{
					// The ambient link to this chart is set only once, when the collection is
					// created, so titles can resolve inherited values from the chart.
					TitleCollection = new TitleCollection();
					AmbientUtils.SetAmbient(TitleCollection, this);
				}
				return TitleCollection;
			}
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor)), XmlDescription("Chart.ConditionalAttributes"), TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter)), Category("Attributes")]
        public IConditionalAttributesCollection ConditionalAttributes
        {
			get
			{
				if (ConditionalAttributesCollection == null)
				{
					// Passing Points forces the point attribute collection to exist before the
					// conditional attributes are built over it.
					ConditionalAttributesCollection = new ConditionalAttributesCollection(this, Points);
				}
				return ConditionalAttributesCollection;
			}
        }

        // holds the array of Panes
        [Category("Axes And Titles"), Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), XmlDescription("Chart.Panes"), TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter))]
		public Collection<Pane> Panes
		{
			get
			{
				return PaneCollection;
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Pane MainPane
		{
			get
			{
				// MainPane, AxesY, AxisY and AxisY2 all rely on PaneCollection holding at least
				// one pane.
				return PaneCollection[0];
			}
		}

		// Collection of Y axes within the the chart.
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Collection<AxisY> AxesY
		{
			get
			{
				// Y axes belong to the first pane, while X axes come from a chart-level
				// collection.
				return PaneCollection[0].Axes;
			}
		}

		// Collection of X axes within the the chart.
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Collection<AxisX> AxesX
		{
			get
			{
				return AxisXCollection;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Axes And Titles"),
        XmlDescription("Chart.AxisX")]
		public AxisX AxisX
		{
			get
			{
				return AxisXCollection[0];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Axes And Titles"), XmlDescription("Chart.AxisY")]
		public AxisY AxisY
		{
			get
			{
				return AxesY[0];
			}
		}

		[Category("Axes And Titles"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), XmlDescription("Chart.AxisY2")]
		public AxisY AxisY2
		{
			get
			{
				// Reading AxisY2 can add an axis: with one Y axis, Count is 1, so a new AxisY is
				// appended and index 1 returns it. Later reads return that same axis.
				if (AxesY.Count < 2)
				{
					AxesY.Add(new AxisY());
				}
				return AxesY[1];
			}
		}

		[DefaultValue(AxesStyle.XAxisOnly), Category("Axes And Titles"), XmlDescription("Chart.AxesStyle")]
		public AxesStyle AxesStyle
		{
			get
			{
				return axesStyle;
			}
			set
			{
				// Only an invalidate is requested; axis style changes do not touch bars or frame.
				axesStyle = propertyManager.Set<AxesStyle>(value, 4);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandCollection Commands
		{
			get
			{
				// InitializeCommands runs on every read, so the returned collection is always
				// prepared before use.
				InitializeCommands(false, false, false);
				return commands;
			}
		}

		[Category("User Interaction"), XmlDescription("Chart.AllowDrag"), DefaultValue(false)]
		public bool AllowDrag
		{
			get
			{
				return (allowChanges & AllowChanges.AllowDrag) != 0;
			}
			set
			{
				// Starts from the current AllowChanges value so other change-permission bits are
				// kept.
				AllowChanges ct = AllowChanges;
				// The bit is set or cleared from the value propertyManager.Set returns, not
				// directly from value.
				if (!propertyManager.Set<bool>(value, 7))
					ct &= ~AllowChanges.AllowDrag;
				else
					ct |= AllowChanges.AllowDrag;
				allowChanges = propertyManager.Set<AllowChanges>(ct, 5);
				// scaleInfo keeps its own copy of the permission flags, so it must be refreshed
				// after every change or it would use stale permissions.
				scaleInfo.m_chartAllowChanges = allowChanges;
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Crosshairs
		{
			get
			{
				return (chartStyles & ChartStyles.Crosshairs) != 0;
			}
			set
			{
				// The return of Set is discarded; the effective state is the chartStyles bit,
				// which UpdateStyles sets or clears and the getter reads.
				propertyManager.Set<bool>(value, 9);
				UpdateStyles(ChartStyles.Crosshairs, value);
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Monochrome
		{
			get
			{
				return (chartStyles & ChartStyles.Monochrome) != 0;
			}
			set
			{
				// Same pattern as Crosshairs: the propertyManager entry uses key 11, and the
				// Monochrome bit lives in chartStyles.
				propertyManager.Set<bool>(value, 11);
				UpdateStyles(ChartStyles.Monochrome, value);
			}
		}

		// Turns data dependant ToolTip capability of the chart on and off.
		[DefaultValue(true), Category("User Interaction"), XmlDescription("Chart.ToolTips")]
		public bool ToolTips
		{
			get
			{
				return (chartStyles & ChartStyles.ToolTips) != 0;
			}
			set
			{
				// Key 10 records the setting; UpdateStyles holds the ToolTips bit the getter
				// reads.
				propertyManager.Set<bool>(value, 10);
				UpdateStyles(ChartStyles.ToolTips, value);
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ToolTipFormat
		{
			get
			{
				return toolTipFormat;
			}
			set
			{
				// Stored only through propertyManager; no repaint is requested.
				toolTipFormat = propertyManager.Set<string>(value, 12);
			}
		}

		// Toggles the display of context menus for the chart.
		[DefaultValue(true), Category("User Interaction"), XmlDescription("Chart.ContextMenus")]
		public bool ContextMenus
		{
			get
			{
				// ContextMenus is backed by the MenusOnDemand style bit.
				return (chartStyles & ChartStyles.MenusOnDemand) != 0;
			}
			set
			{
				propertyManager.Set<bool>(value, 8);
				UpdateStyles(ChartStyles.MenusOnDemand, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("User Interaction"), XmlDescription("Chart.Highlight")]
		public HighlightAttributes Highlight
		{
			get
			{
				return highlightAttributes;
			}
		}

		[Category("User Interaction"), XmlDescription("Chart.Personalize"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PersonalizeAttributes Personalize
		{
			get
			{
				return personalizeAttributes;
			}
		}

		[Category("User Interaction"), XmlDescription("Chart.ToolBar"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DockableToolBar ToolBar
		{
			get
			{
				if (toolBar == null)
				{
					// The toolbar is created on first read, stored through propertyManager, and
					// registered as a dockable bar before its commands are set up.
					toolBar = propertyManager.Set<DockableToolBar>(new DockableToolBar(this), 38);
					AddDockableBar(toolBar);
					// Reading Commands here initializes the command collection first, so the
					// toolbar's inner bar receives prepared commands, set up according to
					// IsRichClient.
					ToolBarHelper.InitToolBarCommands(Commands, toolBar.InnerToolBar, false, IsRichClient);
				}
				return toolBar;
			}
		}
    } // Chart

}
