using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The parts of the Chart control that its other pieces call but no piece declares: the scale
	/// state, the repaint request every part funnels into, the properties the Save and the
	/// ShouldSerialize/Reset pairs name, Load (the mirror of Save), painting and mouse routing
	/// through the frame, and the interface members.
	/// </summary>
	public partial class Chart
	{
		#region Fields

		/// <summary>
		/// The scale and layout state of the chart area (the other pieces reach it as scaleInfo).
		/// </summary>
		ChartScaleInfo scaleInfo;

		/// <summary>
		/// The painter of the last paint of the chart area.
		/// </summary>
		SeriesPainter currentPainter;

		/// <summary>
		/// The client rectangle the scale state was last measured for.
		/// </summary>
		Rectangle measuredClientRect;

		static Chart()
		{
			// The names of the property manager slots, in slot order (the numbers the Save in
			// Chart.xaml.cs and the ShouldSerialize/Reset pairs use).
			PropertyNames = new string[] {
				"Antialiasing", "TemplateContents", "PlotAreaMargin", "View3D", "AxesStyle",
				"AllowChanges", "ExtraStyle", "AllowDrag", "ContextMenus", "Crosshairs",
				"ToolTips", "Monochrome", "ToolTipFormat", "Personalize", "StringTable",
				"Culture", "Highlight", "Selection", "BackColor", "PlotAreaColor",
				"ForeColor", "PageColor", "Font", "Data", "RandomData",
				"DataSourceSettings", "Zoom", "Panes", "AxesX", "Extensions",
				"AllSeries", "Series", "ConditionalAttributes", "Points", "Titles",
				"Palette", "Printer", "Commands", "ToolBar", "MenuBar",
				"LegendBox", "DataGrid", "Border", "Background", "DataAnalysisViews",
				"DrillDownType", "UndoRedo", "ExportImageSize", "ActionBar" };
			resourceLock = new object();
			ToolTipOffset = new Size(20, 20);
		}

		#endregion

		#region Repaint

		/// <summary>
		/// Records what has to be redone (ProcessRepaintFlags adds the implied flags to the pending
		/// updates, which the next layout and paint work off) and invalidates the control. While
		/// updates are suspended (BeginUpdate, initialization, disposal) only the flags are kept.
		/// </summary>
		private bool frameLayoutPending;
		private bool inFrameLayout;

		internal void Repaint(RepaintFlags flags)
		{
			if (scaleInfo == null)
				return;

			ProcessRepaintFlags(ref flags);

			if ((flags & (RepaintFlags.LegendBox | RepaintFlags.RecalcLayout | RepaintFlags.DataBind)) != 0)
				legendItemCache = null;

			if ((stateFlags & RenderOptions.Flag13) != 0)
				return;

			// Like the other flags the frame layout is only recorded here and done before the
			// next paint (a bar laying itself out may ask for a repaint again).
			if ((flags & (RepaintFlags.RecalcLayout | RepaintFlags.InvalidateFrame | RepaintFlags.LegendBox | RepaintFlags.DataGrid | RepaintFlags.ToolBar | RepaintFlags.MenuBar)) != 0)
				frameLayoutPending = true;

			if ((flags & (RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame | RepaintFlags.SizeChanged | RepaintFlags.RecalcLayout | RepaintFlags.OverlayItems)) != 0 && IsHandleCreated)
				Invalidate();
		}

		/// <summary>
		/// Lays the docked bars out again in the control's rectangle.
		/// </summary>
		private void LayoutFrame(IGraphicsEx graphics)
		{
			if (frame == null || !frame.HasSize)
				return;
			// A layout asked for while the bars are being laid out waits for the next paint.
			if (inFrameLayout)
			{
				frameLayoutPending = true;
				return;
			}
			frameLayoutPending = false;
			inFrameLayout = true;
			bool own = graphics == null;
			try
			{
				if (own)
					graphics = GraphicsEx.CreateMeasuringGraphics();
				frame.RecalcLayout(graphics, LayoutFlag.FullLayout);
			}
			finally
			{
				inFrameLayout = false;
				if (own && graphics != null)
					((IDisposable)graphics).Dispose();
			}
		}

		/// <summary>
		/// Does a frame layout Repaint recorded.
		/// </summary>
		internal void EnsureFrameLayout(IGraphicsEx graphics)
		{
			if (frameLayoutPending)
				LayoutFrame(graphics);
		}

		/// <summary>
		/// Works off a pending layout recalculation: the data is brought up to date (LoadState) and
		/// the size is marked as changed so the next measure lays the chart area out again. With
		/// full set the docked bars are laid out again too.
		/// </summary>
		private void RecalcLayout(IGraphicsEx graphics, bool full)
		{
			scaleInfo.m_pendingUpdates &= ~RepaintFlags.RecalcLayout;
			scaleInfo.LoadState();
			scaleInfo.m_pendingUpdates |= RepaintFlags.SizeChanged;
			if (full)
				LayoutFrame(graphics);
		}

		/// <summary>
		/// The rectangle the chart area is laid out in: what the docked bars leave.
		/// </summary>
		private Rectangle GetLayoutBounds()
		{
			Rectangle r = frame.InsideRectangle;
			if (r.IsEmpty)
				r = ClientRectangle;
			return r;
		}

		/// <summary>
		/// Applies any pending size or layout work at once, so positions read next are current.
		/// </summary>
		internal void UpdateSizeNow()
		{
			if (scaleInfo == null)
				return;
			if (!frame.HasSize && Width > 0 && Height > 0)
				UpdateFrameSize();
			EnsureFrameLayout(null);
			if ((scaleInfo.m_pendingUpdates & (RepaintFlags.SizeChanged | RepaintFlags.RecalcLayout)) != 0)
				RefreshLayout();
		}

		private void UpdateFrameSize()
		{
			frame.OutsideRectangle = new Rectangle(0, 0, Width, Height);
			frame.HasSize = Width > 0 && Height > 0;
			scaleInfo.m_pendingUpdates |= RepaintFlags.SizeChanged;
			LayoutFrame(null);
		}

		/// <summary>
		/// With pending false the updates gathered so far are applied now.
		/// </summary>
		internal void SetUpdatePending(bool pending)
		{
			if (!pending)
				UpdateSizeNow();
		}

		/// <summary>
		/// Control styles and the chart-area mouse handler, set up with the defaults.
		/// </summary>
		private void InitializeControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			layoutManager = new ChartOverlayController(this);
			frame.SetClientMouse(layoutManager);
		}

		private void UpdateBorderMetrics()
		{
			scaleInfo.m_pendingUpdates |= RepaintFlags.Margins | RepaintFlags.SizeChanged;
		}

		private void ApplyBackColor(Color color)
		{
			if (color != backColor)
				Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets whether lines, fills and text are drawn smoothed.
		/// </summary>
		[Category("Appearance"), XmlDescription("Chart.Antialiasing"), DefaultValue(true)]
		public bool Antialiasing
		{
			get { return smoothFlags != SmoothFlags.None; }
			set
			{
				propertyManager.Set<bool>(value, 0);
				smoothFlags = value ? (SmoothFlags)35 : SmoothFlags.None;
				Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets what the end user may change.
		/// </summary>
		[Category("User Interaction"), XmlDescription("Chart.AllowChanges")]
		public AllowChanges AllowChanges
		{
			get { return allowChanges; }
			set
			{
				allowChanges = propertyManager.Set<AllowChanges>(value, 5);
				if (scaleInfo != null)
					scaleInfo.m_chartAllowChanges = allowChanges;
				UpdateCommands(RepaintFlags.CommandsAll);
			}
		}

		/// <summary>
		/// Gets or sets the chart styles (ChartStyles flags).
		/// </summary>
		[Category("Appearance"), XmlDescription("Chart.ExtraStyle")]
		public ChartStyles ExtraStyle
		{
			get { return chartStyles; }
			set
			{
				SetStyles(value);
				Repaint(RepaintFlags.RecalcLayout | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets the 3D settings of the chart.
		/// </summary>
		[Category("Appearance"), XmlDescription("Chart.View3D"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Attributes3D View3D
		{
			get { return attributes3D; }
		}

		/// <summary>
		/// Gets the margins between the chart area and the plot area.
		/// </summary>
		[Category("Appearance"), XmlDescription("Chart.PlotAreaMargin"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Margins PlotAreaMargin
		{
			get { return chartMargins; }
		}

		/// <summary>
		/// Gets or sets the size of exported images; an empty size exports at the control's size.
		/// </summary>
		[Category("Misc"), XmlDescription("Chart.ExportImageSize")]
		public Size ExportImageSize
		{
			get { return exportImageSize; }
			set { exportImageSize = propertyManager.Set<Size>(value, 47); }
		}

		/// <summary>
		/// Gets or sets the gallery-specific attributes of the chart (an object of the
		/// ChartFX.WinForms.Galleries namespace matching the gallery).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public object GalleryAttributes
		{
			get { return globalAttributes == null ? null : globalAttributes.GalleryType; }
			set
			{
				IGalleryType galleryType = value as IGalleryType;
				if (galleryType == null)
					throw new ArgumentException("GalleryAttributes");
				globalAttributes.SetGallery(globalAttributes.Gallery, galleryType, galleryType as IGalleryTypeEx, true);
				Repaint(RepaintFlags.RecalcLayout | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// The colour the page (the area around the chart) takes when PageColor is not set.
		/// </summary>
		internal static Color DefaultPageColor
		{
			get { return Color.White; }
		}

		/// <summary>
		/// The object that handles the mouse in the chart area (hit test, tracking, tooltips).
		/// </summary>
		internal ChartOverlayController ChartArea
		{
			get { return layoutManager; }
		}

		/// <summary>
		/// True while a designer hosts the chart.
		/// </summary>
		internal bool IsDesignMode
		{
			get { return DesignMode || (Site != null && Site.DesignMode); }
		}

		/// <summary>
		/// The WinForms chart is always the rich client (its toolbars show every command).
		/// </summary>
		internal bool IsRichClient
		{
			get { return true; }
		}

		/// <summary>
		/// The names of the series, used where a series has no text.
		/// </summary>
		internal string[] PaletteNames
		{
			get
			{
				EnsurePaletteNames();
				return seriesNames;
			}
			set { seriesNames = value; }
		}

		#endregion

		#region Series and lookups

		/// <summary>
		/// True when the chart holds per-series attributes.
		/// </summary>
		internal bool HasGallery()
		{
			return SeriesAttributes != null && SeriesAttributes.Count > 0;
		}

		internal void SuppressPaint(bool suppress)
		{
			if (suppress)
				stateFlags |= RenderOptions.Flag13;
			else if (initializingDepth == 0)
				stateFlags &= ~RenderOptions.Flag13;
		}

		/// <summary>
		/// Raised when the end user changes a value (data grid edit, point drag); handlers may set
		/// Handled to keep the old value.
		/// </summary>
		internal void OnDataChangedByUser(PointLabelEventArgs e)
		{
			if (pointLabelRequestHandler != null)
				pointLabelRequestHandler(this, e);
			if (!e.Handled)
				Repaint(RepaintFlags.Invalidate);
		}

		internal void ShowMessage(string text, string caption)
		{
			if (IsDesignMode || !SystemInformation.UserInteractive)
				return;
			MessageBox.Show(this, text, caption ?? Chart.GetResourceString("ProductName"));
		}

		internal Image FindResourceImage(string id)
		{
			if (DataSourceSettings.DataFields.Count == 0)
				return null;
			DataField field = DataSourceSettings.DataFields[id];
			return field is ImageDataField ? new Bitmap(1, 1) : null;
		}

		internal void ApplyPersonalization()
		{
			Repaint(RepaintFlags.Margins | RepaintFlags.RecalcLayout | RepaintFlags.Invalidate | RepaintFlags.CommandsAll);
		}

		/// <summary>
		/// Copies the chart to the clipboard: as a bitmap, a metafile, or its data as text.
		/// </summary>
		public void Export(FileFormat format)
		{
			switch (format)
			{
				case FileFormat.Bitmap:
					using (Bitmap bitmap = ExportBitmap(null))
						Clipboard.SetImage(bitmap);
					break;
				case FileFormat.Metafile:
					using (System.Drawing.Imaging.Metafile metafile = ExportMetafile(null))
						Clipboard.SetData(DataFormats.EnhancedMetafile, metafile);
					break;
				case FileFormat.Text:
					using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
					{
						ExportData(stream, System.Text.Encoding.Unicode);
						Clipboard.SetText(System.Text.Encoding.Unicode.GetString(stream.ToArray()));
					}
					break;
				default:
					throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
		}

		internal IGraphicsEx CreateGraphicsEx()
		{
			if (IsHandleCreated)
				return new GraphicsEx(CreateGraphics(), true);
			return GraphicsEx.CreateMeasuringGraphics();
		}

		private void FinishPopupsOutside()
		{
			if (layoutManager != null)
				layoutManager.CancelTracking();
		}

		private void OnComponentRemoving(object sender, ComponentEventArgs e)
		{
			IExtension extension = e.Component as IExtension;
			if (extension != null && extensions != null && extensions.Contains(extension))
				extensions.Remove(extension);
		}

		private void ClearCommands(bool all)
		{
			if (commands != null)
			{
				commands.Dispose();
				commands = null;
			}
		}

		#endregion

		#region Load

		/// <summary>
		/// Reads what Save writes, in the same order and under the same names.
		/// </summary>
		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			bool handled = false;
			ReadHeader(reader, ref handled);
			if (handled)
				return;

			propertyManager.Load(reader);
			bool isTemplate = ((int)reader.Style & 2) != 0;
			FileContents contents = (FileContents)reader.FileContents;
			bool found;

			bool b = false;
			if (propertyManager.ShouldSerialize(reader, 0) && reader.Read("Antialiasing", ref b))
				Antialiasing = b;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				ulong v = reader.ReadEnum("TemplateContents", typeof(FileContents), out found);
				if (found)
					templateContents = propertyManager.Set<FileContents>((FileContents)v, 1);
			}
			if (propertyManager.ShouldSerialize(reader, 2))
				ReadPart("PlotAreaMargin", chartMargins, typeof(Margins), 2, reader);
			if (propertyManager.ShouldSerialize(reader, 3))
				ReadPart("View3D", attributes3D, typeof(Attributes3D), 3, reader);
			if (propertyManager.ShouldSerialize(reader, 4))
			{
				ulong v = reader.ReadEnum("AxesStyle", typeof(AxesStyle), out found);
				if (found)
					axesStyle = propertyManager.Set<AxesStyle>((AxesStyle)v, 4);
			}
			if (propertyManager.ShouldSerialize(reader, 5))
			{
				ulong v = reader.ReadEnum("AllowChanges", typeof(AllowChanges), out found);
				if (found)
					allowChanges = propertyManager.Set<AllowChanges>((AllowChanges)v, 5);
			}
			if (propertyManager.ShouldSerialize(reader, 6))
			{
				ulong v = reader.ReadEnum("ExtraStyle", typeof(ChartStyles), out found);
				if (found)
					SetStyles((ChartStyles)v);
			}
			if (isTemplate)
			{
				if (propertyManager.ShouldSerialize(reader, 7) && reader.Read("AllowDrag", ref b)) AllowDrag = b;
				if (propertyManager.ShouldSerialize(reader, 8) && reader.Read("ContextMenus", ref b)) ContextMenus = b;
				if (propertyManager.ShouldSerialize(reader, 9) && reader.Read("Crosshairs", ref b)) Crosshairs = b;
				if (propertyManager.ShouldSerialize(reader, 10) && reader.Read("ToolTips", ref b)) ToolTips = b;
				if (propertyManager.ShouldSerialize(reader, 11) && reader.Read("Monochrome", ref b)) Monochrome = b;
			}
			string s = null;
			if (propertyManager.ShouldSerialize(reader, 12) && reader.Read("ToolTipFormat", ref s))
				toolTipFormat = propertyManager.Set<string>(s, 12);

			if ((contents & FileContents.Personalization) != 0 && propertyManager.ShouldSerialize(reader, 13))
				personalizeAttributes = (PersonalizeAttributes)ReadPart("Personalize", personalizeAttributes, typeof(PersonalizeAttributes), 13, reader);

			if ((contents & FileContents.Text) != 0 && !isTemplate)
				ReadStringTable(reader);

			System.Globalization.CultureInfo ci = null;
			if (propertyManager.ShouldSerialize(reader, 15) && reader.Read("Culture", ref ci))
				culture = propertyManager.Set(ci, 15);
			if (propertyManager.ShouldSerialize(reader, 16))
				highlightAttributes = (HighlightAttributes)ReadPart("Highlight", highlightAttributes, typeof(HighlightAttributes), 16, reader);
			if (propertyManager.ShouldSerialize(reader, 17))
				selection = (SelectionAttributes)ReadPart("Selection", selection, typeof(SelectionAttributes), 17, reader);

			if ((contents & FileContents.ColorsAndStyles) != 0)
			{
				Color c = Color.Empty;
				if (propertyManager.ShouldSerialize(reader, 18) && reader.Read("BackColor", ref c)) backColor = propertyManager.Set(c, 18);
				if (propertyManager.ShouldSerialize(reader, 19) && reader.Read("PlotAreaColor", ref c)) plotAreaColor = propertyManager.Set(c, 19);
				if (propertyManager.ShouldSerialize(reader, 20) && reader.Read("ForeColor", ref c)) foreColor = propertyManager.Set(c, 20);
				if (propertyManager.ShouldSerialize(reader, 21) && reader.Read("PageColor", ref c)) pageColor = propertyManager.Set(c, 21);
			}

			if ((contents & FileContents.Fonts) != 0)
			{
				Font font = null;
				if (propertyManager.ShouldSerialize(reader, 22) && reader.Read("Font", ref font))
					SetChartFont(font);
			}

			if ((contents & FileContents.Data) != 0)
			{
				if (!isTemplate)
				{
					object data = reader.ReadObject("Data", dataValues, typeof(DataValues), out found);
					if (found && data != null)
						dataValues = (DataValues)data;
				}
				if (propertyManager.ShouldSerialize(reader, 24))
					randomData = (RandomData)ReadPart("RandomData", RandomData, typeof(RandomData), 24, reader);
			}

			if ((contents & FileContents.DataBind) != 0 && propertyManager.ShouldSerialize(reader, 25))
				dataSourceSettings = (DataSourceSettings)ReadPart("DataSourceSettings", DataSourceSettings, typeof(DataSourceSettings), 25, reader);

			if ((contents & FileContents.ScrollZoomInfo) != 0 && propertyManager.ShouldSerialize(reader, 26) && reader.Read("Zoom", ref b))
				zoomEnabled = propertyManager.Set(b, 26);

			if (propertyManager.ShouldSerialize(reader, 27))
				reader.ReadCollection("Panes", PaneCollection, typeof(PaneCollection), typeof(Pane), out found);
			if (propertyManager.ShouldSerialize(reader, 28))
				reader.ReadCollection("AxesX", AxisXCollection, typeof(AxisXCollection), typeof(AxisX), out found);

			if ((contents & FileContents.Extensions) != 0)
			{
				if (extensions == null)
					extensions = new ExtensionCollection(this);
				reader.ReadObject("Extensions", extensions, typeof(ExtensionCollection), out found);
			}

			if (propertyManager.ShouldSerialize(reader, 30))
				ReadPart("AllSeries", globalAttributes, typeof(GlobalAttributes), 30, reader);

			if ((contents & FileContents.SeriesAttributes) != 0 && propertyManager.ShouldSerialize(reader, 31))
			{
				if (SeriesAttributes == null)
					SeriesAttributes = new SeriesAttributesCollection(this);
				reader.ReadCollection("Series", SeriesAttributes, typeof(SeriesAttributesCollection), null, out found);
			}

			if (propertyManager.ShouldSerialize(reader, 32))
			{
				if (ConditionalAttributesCollection == null)
					ConditionalAttributesCollection = new ConditionalAttributesCollection(this, PointAttributes);
				reader.ReadCollection("ConditionalAttributes", ConditionalAttributesCollection, typeof(ConditionalAttributesCollection), typeof(ConditionalAttributes), out found);
			}

			if ((contents & FileContents.PerPointAttributes) != 0)
			{
				if ((propertyManager.ShouldSerialize(reader, 33) && ConditionalAttributesCollection == null)
					|| (ConditionalAttributesCollection != null && ConditionalAttributesCollection.Count == 0))
				{
					if (PointAttributes == null)
						PointAttributes = new PointAttributesCollection(this);
					reader.ReadCollection("Points", PointAttributes, typeof(PointAttributesCollection), typeof(PointAttributes), out found);
				}
			}

			if ((contents & FileContents.Titles) != 0 && propertyManager.ShouldSerialize(reader, 34))
			{
				if (TitleCollection == null)
					TitleCollection = new TitleCollection(this);
				reader.ReadCollection("Titles", TitleCollection, typeof(TitleCollection), typeof(TitleDockable), out found);
			}

			if ((contents & FileContents.ColorsAndStyles) != 0 && propertyManager.ShouldSerialize(reader, 35))
				palette = (ChartFX.WinForms.Internal.Palette)ReadPart("Palette", palette, typeof(ChartFX.WinForms.Internal.Palette), 35, reader);

			if ((contents & FileContents.PrinterInfo) != 0)
			{
				if (propertyManager.ShouldSerialize(reader, 36))
					printer = (Printer)ReadPart("Printer", Printer, typeof(Printer), 36, reader);
				else if ((reader.Style & PersistableStyle.KeepOldValues) == 0)
					ResetPart(printer);
			}

			if ((contents & FileContents.Commands) != 0 && !isTemplate)
			{
				object loaded = reader.ReadObject("Commands", commands, typeof(SysaVo.WinForms.CommandCollection), out found);
				if (found && loaded != null)
				{
					commands = (CommandCollection)loaded;
					EnsureCommandHandler(false);
				}
			}

			if ((contents & FileContents.DockableBars) != 0)
			{
				bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
				if (propertyManager.ShouldSerialize(reader, 38))
					toolBar = (DockableToolBar)ReadPart("ToolBar", ToolBar, typeof(DockableToolBar), 38, reader);
				else if (resetMissing)
					ResetPart(toolBar);
				if (propertyManager.ShouldSerialize(reader, 39))
					bottomToolBar = (DockableToolBar)ReadPart("MenuBar", MenuBar, typeof(DockableToolBar), 39, reader);
				else if (resetMissing)
					ResetPart(bottomToolBar);
				if (propertyManager.ShouldSerialize(reader, 40))
					legendBox = (LegendBox)ReadPart("LegendBox", LegendBox, typeof(LegendBox), 40, reader);
				else if (resetMissing)
					ResetPart(legendBox);
				if (propertyManager.ShouldSerialize(reader, 41))
					dataGrid = (DataGrid)ReadPart("DataGrid", DataGrid, typeof(DataGrid), 41, reader);
				else if (resetMissing)
					ResetPart(dataGrid);
				if (propertyManager.ShouldSerialize(reader, 42))
				{
					object border = reader.ReadObject("Border", frame.Border, null, out found);
					if (found)
						SetBorder((IAdornment)border);
				}
				if (propertyManager.ShouldSerialize(reader, 43))
				{
					object background = reader.ReadObject("Background", frame.Background, null, out found);
					if (found)
						SetBackground((IAdornment)background);
				}
			}

			if ((contents & FileContents.DataAnalysisViews) != 0)
			{
				if (propertyManager.ShouldSerialize(reader, 44))
				{
					if (analysisViews == null)
						analysisViews = new DataAnalysisViewCollection(this);
					reader.ReadCollection("DataAnalysisViews", analysisViews, typeof(DataAnalysisViewCollection), typeof(DataAnalysisView), out found);
				}
				if (propertyManager.ShouldSerialize(reader, 45))
				{
					ulong v = reader.ReadEnum("DrillDownType", typeof(DrillDownType), out found);
					if (found)
						drillDownType = propertyManager.Set((DrillDownType)v, 45);
				}
			}

			if ((contents & FileContents.UndoStack) != 0 && propertyManager.ShouldSerialize(reader, 46))
				undoHistory = (UndoRedo)ReadPart("UndoRedo", undoHistory, typeof(UndoRedo), 46, reader);

			if ((contents & FileContents.Internet) != 0 && propertyManager.ShouldSerialize(reader, 47))
			{
				Size size = exportImageSize;
				if (SerializationExtenders.Read(reader, "ExportImageSize", ref size))
					exportImageSize = propertyManager.Set(size, 47);
			}

			if (propertyManager.ShouldSerialize(reader, 48))
				actionBar = (CollectionState)ReadPart("ActionBar", actionBar, typeof(CollectionState), 48, reader);

			InitializeChartParts(reader);
		}

		/// <summary>
		/// Reads one persisted part into its current object (or a new one) and records the slot as
		/// set.
		/// </summary>
		/// <summary>
		/// A part the stream does not hold goes back to its defaults when missing values are reset
		/// (undo to a state from before the part was changed, importing a file without it).
		/// </summary>
		private static void ResetPart(object part)
		{
			IPersistable persistable = part as IPersistable;
			if (persistable == null)
				return;
			using (PersistInit defaults = new PersistInit(PersistableStyle.None))
			{
				defaults.FileContents = (int)FileContents.All;
				persistable.Load(defaults);
			}
		}

		/// <summary>
		/// Reads a part into the chart's own instance (the lazily made parts are passed through
		/// their properties, so they exist, are attached to the chart and, for bars, docked).
		/// </summary>
		private object ReadPart(string name, object current, Type type, int slot, IPersistReader reader)
		{
			bool found;
			object value = reader.ReadObject(name, current, type, out found);
			if (!found)
				return current;
			propertyManager.Set(value, slot);
			return value ?? current;
		}

		#endregion

		#region Painting and the frame client

		/// <summary>
		/// Paints the chart on the screen: pending data and layout work first, then the frame
		/// (border, background, docked bars) and, through PaintClient, the chart area; overlay
		/// items go on top.
		/// </summary>
		private void PaintChart(IGraphicsEx graphics, bool clip)
		{
			if (scaleInfo == null || frame == null)
				return;

			UpdateLayout(IsDesignMode, false, true);

			if (!frame.HasSize)
				UpdateFrameSize();

			if ((scaleInfo.m_pendingUpdates & RepaintFlags.RecalcLayout) != 0)
				RecalcLayout(graphics, true);
			EnsureFrameLayout(graphics);

			((IAmbient)this).PrepareGraphics(graphics);
			Rectangle r = new Rectangle(0, 0, Width, Height);
			PaintBar paintBar = PaintBar.Background | PaintBar.Dispatch | PaintBar.Interactive;
			if ((stateFlags & RenderOptions.Flag11) != 0)
				paintBar &= ~PaintBar.Background;
			isPrinting = false;
			frame.Paint(graphics, ref r, paintBar, Rectangle.Empty);

			if (overlayItems != null)
			{
				foreach (IOverlayItem item in overlayItems.ToArray())
					item.Paint(graphics);
			}
			if (layoutManager != null)
				layoutManager.PaintOverlay(graphics);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if ((stateFlags & RenderOptions.Flag14) != 0)
				return;
			GraphicsEx graphics = new GraphicsEx(e.Graphics, false);
			try
			{
				PaintChart(graphics, true);
			}
			finally
			{
				graphics.Dispose();
			}
			base.OnPaint(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The frame paints the whole control, background included.
		}

		protected override void OnResize(EventArgs e)
		{
			if (frame != null && scaleInfo != null)
			{
				UpdateFrameSize();
				Invalidate();
			}
			base.OnResize(e);
		}

		void IFrameClient.LayoutClient(BarLayoutEventArgs args, LayoutClientState layoutState)
		{
			switch (layoutState)
			{
				case LayoutClientState.PreLayout:
					scaleInfo.m_pendingUpdates |= RepaintFlags.Margins | RepaintFlags.SizeChanged;
					break;
				case LayoutClientState.Layout:
				case LayoutClientState.LayoutPaint:
					if (args.m_rect != measuredClientRect)
						scaleInfo.m_pendingUpdates |= RepaintFlags.SizeChanged;
					break;
			}
		}

		void IFrameClient.GetAdornmentInfo(ref AdornmentInfo info)
		{
			info.clrBack = ((IDisplayAmbient)this).GetElementColor(elementColor);
			info.adornmentBack = frame.Background;
		}

		/// <summary>
		/// Paints the chart area into r (what the frame leaves inside its border and bars),
		/// measuring it first when its size or layout changed.
		/// </summary>
		void IFrameClient.PaintClient(PaintBar paint, IGraphicsEx graphics, ref Rectangle r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			bool printing = (paint & PaintBar.Print) != 0;
			Rectangle bounds = r;
			if (bounds != measuredClientRect)
				scaleInfo.m_pendingUpdates |= RepaintFlags.SizeChanged;
			if ((scaleInfo.m_pendingUpdates & RepaintFlags.RecalcLayout) != 0)
				RecalcLayout(graphics, false);
			if ((scaleInfo.m_pendingUpdates & RepaintFlags.SizeChanged) != 0)
			{
				measuredClientRect = bounds;
				scaleInfo.UpdateLayout(graphics, printing, ref bounds);
			}
			PaintChartArea(paint | PaintBar.OnlyUserContent, graphics, r);
		}

		void IAdornmentHost.Refresh()
		{
			Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame);
		}

		void IAdornmentHost.RecalcLayout(bool fullLayout)
		{
			if (frame == null || scaleInfo == null)
				return;
			if (fullLayout)
				scaleInfo.m_pendingUpdates |= RepaintFlags.Margins | RepaintFlags.SizeChanged;
			LayoutFrame(null);
		}

		void IAdornmentHost.OnAdornmentDirty(bool recalcLayout, bool fullLayout)
		{
			if (recalcLayout)
				((IAdornmentHost)this).RecalcLayout(fullLayout);
			Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame);
		}

		#endregion

		#region Mouse and keyboard

		/// <summary>
		/// Hands a mouse message to the extensions (annotations) and, when none took it, to the
		/// docked bar or chart area under the pointer. Returns false when an extension took it.
		/// </summary>
		private bool DispatchMouse(DockableBarMouseMessage message, MouseEventArgs e, IMouseXMethod? extensionMethod)
		{
			if (extensionMethod.HasValue && extensions != null
				&& extensions.Invoke(LoadStage.Stage1, extensionMethod.Value, new object[] { e }))
				return false;
			if (frame != null)
				frame.DispatchMouseMessage(message, e);
			return true;
		}

		/// <summary>
		/// A right click on a docked bar (legend box, data grid, toolbar ...) opens that bar's
		/// context menu; the chart area opens its own (ChartOverlayController).
		/// </summary>
		private void ShowBarContextMenu(Point location)
		{
			if (frame == null || !frame.HasSize)
				return;
			Rectangle barRect;
			IDockableBarMouse bar = frame.GetBarFromPoint(location, out barRect);
			if (bar == null || ReferenceEquals(bar, layoutManager))
				return;
			ICommandContext context = bar as ICommandContext;
			if (context != null)
				((IDisplayAmbient)this).ShowContextMenu(location, context);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused && CanFocus)
				Focus();
			DispatchMouse(DockableBarMouseMessage.MouseDown, e, IMouseXMethod.MouseDown);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (DispatchMouse(DockableBarMouseMessage.MouseUp, e, IMouseXMethod.MouseUp) && e.Button == MouseButtons.Right)
				ShowBarContextMenu(e.Location);
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			DispatchMouse(DockableBarMouseMessage.MouseMove, e, IMouseXMethod.MouseMove);
			base.OnMouseMove(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			DispatchMouse(DockableBarMouseMessage.MouseClick, e, null);
			base.OnMouseClick(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			DispatchMouse(DockableBarMouseMessage.MouseDoubleClick, e, null);
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			DispatchMouse(DockableBarMouseMessage.MouseLeave, new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0), null);
			base.OnMouseLeave(e);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			Point p = PointToClient(Control.MousePosition);
			DispatchMouse(DockableBarMouseMessage.MouseHover, new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0), null);
			base.OnMouseHover(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (extensions != null && extensions.Invoke(LoadStage.Stage1, IKeyboardXMethod.KeyDown, new object[] { e }))
			{
				e.Handled = true;
				return;
			}
			if (e.KeyCode == Keys.Escape && layoutManager != null)
				layoutManager.CancelTracking();
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (extensions != null && extensions.Invoke(LoadStage.Stage1, IKeyboardXMethod.KeyUp, new object[] { e }))
			{
				e.Handled = true;
				return;
			}
			base.OnKeyUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (extensions != null)
				extensions.Invoke(LoadStage.Stage1, IKeyboardXMethod.SetFocus, new object[] { true });
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if (extensions != null)
				extensions.Invoke(LoadStage.Stage1, IKeyboardXMethod.SetFocus, new object[] { false });
			base.OnLostFocus(e);
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs before a tooltip of a dragged element is shown (ChartStyles.GetTipDrag); the
		/// handler may change the text.
		/// </summary>
		public event GetTipEventHandler GetTip
		{
			add { getTipHandler += value; }
			remove { getTipHandler -= value; }
		}

		/// <summary>
		/// Occurs before a hyperlink of the chart is followed; set Handled to follow it yourself.
		/// </summary>
		public event ProcessUrlEventHandler ProcessUrl
		{
			add { processUrlHandler += value; }
			remove { processUrlHandler -= value; }
		}

		/// <summary>
		/// Occurs when the end user changes a value (data grid edit, point drag); set Handled to
		/// keep the old value.
		/// </summary>
		public event PointLabelEventHandler DataChangedByUser
		{
			add { pointLabelRequestHandler += value; }
			remove { pointLabelRequestHandler -= value; }
		}

		protected internal virtual void OnGetTip(GetTipEventArgs e)
		{
			if (getTipHandler != null)
				getTipHandler(this, e);
		}

		#endregion

		#region IHitTestHandler

		void IHitTestHandler.OnHitTestStart(HitTestEventArgs e) { }
		void IHitTestHandler.OnHitTestMove(HitTestEventArgs e) { }
		void IHitTestHandler.OnHitTestEnd(HitTestEventArgs e) { }
		void IHitTestHandler.OnHitTestCancel(HitTestEventArgs e) { }
		void IHitTestHandler.OnHitTestHover(HitTestEventArgs e) { }

		#endregion

		#region ISupportInitialize

		void ISupportInitialize.BeginInit()
		{
			initializingDepth++;
			stateFlags |= RenderOptions.Flag13;
		}

		void ISupportInitialize.EndInit()
		{
			if (initializingDepth > 0)
				initializingDepth--;
			if (initializingDepth == 0)
			{
				stateFlags &= ~RenderOptions.Flag13;
				BindSeriesData();
				Repaint(RepaintFlags.RecalcLayout | RepaintFlags.Invalidate);
			}
		}

		#endregion

		#region IReversibleOperationProvider

		bool IReversibleOperationProvider.BeginOperation()
		{
			return BeginRestoreOperation();
		}

		void IReversibleOperationProvider.EndOperation(string name)
		{
			UndoRedo.EndOperation(name);
		}

		void IReversibleOperationProvider.CancelOperation()
		{
			UndoRedo.CancelOperation();
		}

		#endregion

		#region IDisplayAmbient, IAmbient, IDataAmbient, IDualData

		void IDisplayAmbient.Repaint(Rectangle r)
		{
			if (IsHandleCreated)
				Invalidate(r);
		}

		void IDisplayAmbient.ShowContextMenu(Point location, ICommandContext context)
		{
			if (!ContextMenus || context == null)
				return;
			string title;
			int id = context.GetCommandMenu(out title);
			if (id <= 0)
				return;
			EnsureCommandHandler(false);
			((ICommandCollection)Commands).ShowCommandMenu(title, id - (int)CommandId.FirstPredefined, this, location, null, 0, null, context, null, null);
		}

		void IAmbient.SetFocus()
		{
			if (CanFocus)
				Focus();
		}

		IDataProvider IDataAmbient.DataProvider
		{
			get { return DataSourceSettings.DataProvider; }
		}

		void IDataAmbient.InvalidatePoint(int pointIndex, GalleryProp typeProp, bool invalidatePrevious, bool includeLegend, int extraDistance)
		{
			Repaint(includeLegend ? RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame : RepaintFlags.Invalidate);
		}

		void IDataAmbient.ScrollPlotArea(int increment, bool scrollLabels, bool useStep)
		{
			AxisX axis = AxisX;
			if (axis != null && axis.HasScroll)
				axis.ScrollPosition += increment;
			Repaint(RepaintFlags.Invalidate);
		}

		IDataEx IDualData.Data
		{
			get { return chartData; }
		}

		IDataEx IDualData.RawData
		{
			get { return dataValues; }
		}

		bool IDualData.DualData
		{
			get { return chartData != dataValues; }
			set
			{
				if (!value)
					chartData = dataValues;
				else if (chartData == dataValues)
					chartData = new DataValues(this);
				scaleInfo.GetData();
			}
		}

		bool IDualData.RecalculateScaleIfNeeded()
		{
			if ((scaleInfo.m_pendingUpdates & RepaintFlags.RecalcScale) == 0)
				return false;
			scaleInfo.m_pendingUpdates &= ~RepaintFlags.RecalcScale;
			RecalculateScaleNow((IDataEx)chartData);
			return true;
		}

		/// <summary>
		/// True while a scale recalculation is worked off: the data's ResetAxesScale then resets
		/// the axes at once instead of asking for another (pending) recalculation, so the scale
		/// follows the data down as well as up.
		/// </summary>
		private bool recalculatingScale;

		internal void RecalculateScaleNow(IDataEx data)
		{
			bool old = recalculatingScale;
			recalculatingScale = true;
			try
			{
				data.RecalculateScale();
			}
			finally
			{
				recalculatingScale = old;
			}
		}

		void IDualData.PrepareRandomDataIfNeeded()
		{
			((IDataEx)dataValues).RandomIfNeeded(false);
		}

		#endregion

		#region IContainerX

		IGraphicsEx IContainerX.CreateGraphics()
		{
			return CreateGraphicsEx();
		}

		object IContainerX.Window
		{
			get { return this; }
		}

		Font IContainerX.DefaultFont()
		{
			return Font;
		}

		bool IContainerX.SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy, AxisX axisX, AxisY axisY)
		{
			UpdateSizeNow();
			if (axisX == null)
				axisX = AxisX;
			if (axisY == null)
				axisY = AxisY;
			if (axisX == null || axisY == null)
				return false;
			bool horizontal = scaleInfo.m_horizontalChart;
			if (operation == AttachOperation.PhysicalToLogical)
			{
				int px = x, py = y;
				if (horizontal)
					BorderColors.Swap(ref px, ref py);
				dx = axisX.PixelToValue2(scaleInfo, px);
				dy = axisY.PixelToValue2(scaleInfo, py);
			}
			else
			{
				int px = axisX.ValueToPixel2(scaleInfo, dx);
				int py = axisY.ValueToPixel2(scaleInfo, dy);
				if (horizontal)
					BorderColors.Swap(ref px, ref py);
				x = px;
				y = py;
			}
			return true;
		}

		void IContainerX.AddBar(IDockableBar bar, bool known)
		{
			AddDockableBar(bar);
			Repaint(RepaintFlags.InvalidateFrame | RepaintFlags.Invalidate);
		}

		void IContainerX.RemoveBar(IDockableBar bar)
		{
			frame.RemoveBar(bar);
			Repaint(RepaintFlags.InvalidateFrame | RepaintFlags.Invalidate);
		}

		Color[] IContainerX.GetPaletteColors()
		{
			return GetPaletteColors();
		}

		/// <summary>
		/// The colours of the current palette.
		/// </summary>
		internal Color[] GetPaletteColors()
		{
			return palette.Colors;
		}

		ContainerFlags IContainerX.Flags
		{
			get { return IsDesignMode ? ContainerFlags.Designer : ContainerFlags.Runtime; }
		}

		void IContainerX.NavigateToHyperlink(ILink link, bool displayOnly)
		{
			if (link == null || string.IsNullOrEmpty(link.Url) || displayOnly)
				return;
			ProcessUrlEventArgs e = new ProcessUrlEventArgs(link.Url);
			if (processUrlHandler != null)
				processUrlHandler(this, e);
			if (e.Handled)
				return;
			try
			{
				System.Diagnostics.Process.Start(link.Url);
			}
			catch (Exception)
			{
			}
		}

		ILicense IContainerX.License
		{
			get { return layoutEngine; }
		}

		IFrame IContainerX.Frame
		{
			get { return frame; }
		}

		IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
		{
			IGalleryType galleryType;
			IGalleryTypeEx galleryTypeEx;
			globalAttributes.CreateGalleryType(gallery, out galleryType, out galleryTypeEx);
			return galleryType;
		}

		Rectangle IContainerX.PlotArea
		{
			get
			{
				UpdateSizeNow();
				return scaleInfo.m_plotAreaBounds;
			}
		}

		AttributesBase IContainerX.GetAttributesBase(int series, int point, PointAttributes pointAttributes)
		{
			AttributesBase result = ((IAmbient)this).GlobalAttributes.Clone();
			if (pointAttributes != null)
				pointAttributes.Apply(result);
			return result;
		}

		string[] IContainerX.PaletteNames
		{
			get { return PaletteNames; }
			set { PaletteNames = value; }
		}

		bool IContainerX.ValidateSeriesGallery
		{
			get { return (stateFlags & RenderOptions.Flag20) == 0; }
			set
			{
				if (value)
					stateFlags &= ~RenderOptions.Flag20;
				else
					stateFlags |= RenderOptions.Flag20;
			}
		}

		string IContainerX.GetExtensionUIIdPrefix(IExtension extension)
		{
			int index = extensions == null ? -1 : extensions.IndexOf(extension);
			return "Ext" + (index < 0 ? 0 : index).ToString(System.Globalization.CultureInfo.InvariantCulture) + ".";
		}

		#endregion
	}
}
