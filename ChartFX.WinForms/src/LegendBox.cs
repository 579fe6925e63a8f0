/*
 * Implements the chart's legend bar: it gathers the visible legend item collections from the
 * ambient chart, measures them into one shared column width and row height, and lays the items out
 * column by column in a grid sized by the dock side and the available space. The dirty flags link
 * the steps: bar events and property setters mark the layout stale, PaintLegend recomputes it, and
 * painting and BestSize queries reuse the cached measurements. The same cached grid drives hit
 * testing, which feeds highlighting, the context menu and command routing, and left clicks on
 * items with children toggle their expanded state. Property values pass through a PropertyManager
 * slot by slot so they can be saved, loaded, reset and restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Legend Bar displays Legend Items with information about series.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed partial class LegendBox : DockableBar, IPropertyManagerContainer, IRequiresAmbient, IDisposable, IVisualHitTestElement, IChartCommandContext, IHighlightSource, IHighlightListener, IHitTest, IUIObjPaint
	{
		/// <summary>
		/// Margins are logical units; every use doubles them (one per side) and converts them with
		/// ScaleInfo.LogicalToPhysical.
		/// </summary>
		private const int DEFAULT_MARGINY = 7;
		private const int DEFAULT_MARGINX = 5;
		private const int DEFAULT_INDENT = 10;
		/// <summary>
		/// Line spacing is a multiple of the font height; 2.0 adds one full font height between
		/// rows (see PaintLegend).
		/// </summary>
		private const double DEFAULT_LINESPACING = 2.0;
		/// <summary>
		/// After scaling, this becomes the indent that is added once to the column width when any
		/// item with children is expanded.
		/// </summary>
		private const int MIN_COLUMNWIDTH = 20;
		/// <summary>
		/// Matched against toolbar commands in ApplyItems and offered through CommandIds when
		/// pivoting is available.
		/// </summary>
		private const int PivotCommandId = 29543;

		/// <summary>
		/// Tracks which of the named slots below have been set, receives the default on each reset,
		/// and decides what Save and Load touch; ItemAttributesIndex is passed to it as a separate
		/// array.
		/// </summary>
		PropertyManager properties = new PropertyManager(propertyNames, new int[] { LegendIndexes.ItemAttributesIndex });

		IAmbient ambient;
		/// <summary>
		/// Layout cache filled by one PaintLegend pass: item count, column width, item height
		/// (which includes rowSeparation once layout finishes), mark sizes and grid dimensions,
		/// read afterwards by CalculateSize, HitTest and GetRowColumn.
		/// </summary>
		int itemCount;
		int markOffset;
		int layoutColumns;
		int layoutRows;
		int columnWidth;
		int itemHeight;
		int rowSeparation;
		int markSize;
		int markOffsetSize;
		int indent;
		/// <summary>
		/// Zero means no item can expand, so OnMouseUp skips the toggle; PaintLegend resets it
		/// before measuring.
		/// </summary>
		int expandableCount;
		LegendBoxStyles style;
		Color textColor;
		Font font;
		ContentLayout contentLayout;
		/// <summary>
		/// First marks the layout as stale and is cleared by PaintLegend; Second is set on dock
		/// changes and cleared by the ChangeClient or BestSize handling in OnBarEvent.
		/// </summary>
		PrimaryMode dirty;
		/// <summary>
		/// Area occupied by the items, used by HitTest and as the fallback rectangle in GetBounds.
		/// </summary>
		Rectangle bounds;
		CustomLegendItemCollection customItems;
		LegendItemAttributesCollection attributes;
		/// <summary>
		/// Order must match the LegendIndexes constants: each name sits at its slot number, so slot
		/// 5 pairs with MarginX.
		/// </summary>
		static readonly string[] propertyNames =
			new string[] {
				"Font",
				"ContentLayout",
				"Style",
				"TextColor",
				"Highlight",
				"MarginX",
				"MarginY",
				"ItemAttributes",
				"CustomItems",
				"PlotAreaOnly",
				"LineSpacing"
			};
		int marginX;
		int marginY;
		/// <summary>
		/// Result of the last IHitTest.HitTest call; null means the point was on the background or
		/// on an item that is not a command context.
		/// </summary>
		TaggedBounds hit;
		double lineSpacing;
		/// <summary>
		/// Flat item list in layout order; HitTest indexes it column by column, so it must come
		/// from the same pass that set layoutRows and layoutColumns.
		/// </summary>
		IIndexableEnumerable<ILegendItem> items;
		HighlightLegendAttributes highlight;

		/// <summary>
		/// Lists the nested property holders in slot order, highlight first and then custom items,
		/// so save, restore and dirty tracking visit them identically; it is rebuilt on each call,
		/// so it wraps whatever customItems currently references.
		/// </summary>
		PropertyManager.ContainerCollection nestedProps()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(2);
			containers.Add(highlight, LegendIndexes.HighlightIndex);
			containers.Add(new PropertyManager.CollectionContainer<CustomLegendItem>(customItems), LegendIndexes.CustomItemsIndex);
			return containers;
		}

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This manager's state goes at (level, index); the base class takes slot 0 of the next
			// level and the nested holders follow from slot 1. RestorePropertyManagers must read
			// back in this same layout.
			properties.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			nestedProps().ResolveNestedProperties(ref properties, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors ResolveNestedProperties slot for slot; changing one without the other
			// misaligns the saved state.
			properties.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			nestedProps().RestorePropertyManagers(ref properties, savedPropertyManagers, level + 1, 1, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			nestedProps().ResetDirty(ref properties);
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			nestedProps().MakeSetDirty(ref properties);
		}

		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			// The manager state is written before the individual values, and Load reads it back
			// first, so its ShouldSerialize answers agree with what was written.
			properties.Save(writer);

			if (properties.ShouldSerialize(writer, LegendIndexes.FontIndex))
				writer.Write("Font", font);

			if (properties.ShouldSerialize(writer, LegendIndexes.ContentLayoutIndex))
				writer.WriteEnum("ContentLayout", (ulong)contentLayout, typeof(ContentLayout));

			if (properties.ShouldSerialize(writer, LegendIndexes.StyleIndex))
				writer.WriteEnum("Style", (ulong)style, typeof(LegendBoxStyles));

			if (properties.ShouldSerialize(writer, LegendIndexes.TextColorIndex))
				writer.Write("TextColor", textColor);

			if (properties.ShouldSerialize(writer, LegendIndexes.HighlightIndex))
				writer.WriteObject("Highlight", highlight, typeof(HighlightLegendAttributes));

			// MarginX is stored in slot LegendDockAnchor (5), which is the slot named MarginX in
			// propertyNames.
			if (properties.ShouldSerialize(writer, LegendIndexes.LegendDockAnchor))
				writer.Write("MarginX", marginX);

			if (properties.ShouldSerialize(writer, LegendIndexes.MarginYIndex))
				writer.Write("MarginY", marginY);

			// Item attributes are written on every save, without a ShouldSerialize check.
			writer.WriteCollection("ItemAttributes", attributes, typeof(LegendItemAttributesCollection), null);

			if (properties.ShouldSerialize(writer, LegendIndexes.CustomItemsIndex))
				writer.WriteCollection("CustomItems", customItems, typeof(CustomLegendItemCollection), typeof(CustomLegendItem));

			if (properties.ShouldSerialize(writer, LegendIndexes.PlotAreaOnlyIndex))
				writer.Write("PlotAreaOnly", PlotAreaOnly);

			if (properties.ShouldSerialize(writer, LegendIndexes.LineSpacingIndex))
				writer.Write("LineSpacing", lineSpacing);
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			properties.Load(reader);

			// With KeepOldValues clear, any value absent from the stream is reset to its default;
			// with it set, absent values keep what the instance already holds.
			bool resetMissing = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			bool exists;

			exists = false;
			// Every block follows one pattern: read only if the manager says the slot applies,
			// store the value through properties.Set so the slot counts as set, and otherwise fall
			// back to the matching reset.
			if (properties.ShouldSerialize(reader, LegendIndexes.FontIndex))
			{
				Font val = null;
				exists = reader.Read("Font", ref val);
				if (exists)
					font = properties.Set(val, LegendIndexes.FontIndex);
			}
			if (resetMissing && !exists)
				ResetFont();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.ContentLayoutIndex))
			{
				ContentLayout val = (ContentLayout)reader.ReadEnum("ContentLayout", typeof(ContentLayout), out exists);
				if (exists)
					contentLayout = properties.Set(val, LegendIndexes.ContentLayoutIndex);
			}
			if (resetMissing && !exists)
				ResetContentLayout();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.StyleIndex))
			{
				LegendBoxStyles val = (LegendBoxStyles)reader.ReadEnum("Style", typeof(LegendBoxStyles), out exists);
				if (exists)
					style = properties.Set(val, LegendIndexes.StyleIndex);
			}
			if (resetMissing && !exists)
				ResetStyle();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.TextColorIndex))
			{
				Color val = new Color();
				exists = reader.Read("TextColor", ref val);
				if (exists)
					textColor = properties.Set(val, LegendIndexes.TextColorIndex);
			}
			if (resetMissing && !exists)
				ResetTextColor();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.HighlightIndex))
			{
				HighlightLegendAttributes value = (HighlightLegendAttributes)reader.ReadObject("Highlight", highlight, typeof(HighlightLegendAttributes), out exists);
				if (exists)
					highlight = properties.Set(value, LegendIndexes.HighlightIndex);
			}
			// Reset is given the current instance, and whatever it returns replaces highlight.
			if (resetMissing && !exists)
				highlight = properties.Reset<HighlightLegendAttributes>(LegendIndexes.HighlightIndex, highlight);

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.LegendDockAnchor))
			{
				int val = 0;
				exists = reader.Read("MarginX", ref val);
				if (exists)
					marginX = properties.Set<int>(val, LegendIndexes.LegendDockAnchor);
			}
			if (resetMissing && !exists)
				ResetMarginX();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.MarginYIndex))
			{
				int val = 0;
				exists = reader.Read("MarginY", ref val);
				if (exists)
					marginY = properties.Set(val, LegendIndexes.MarginYIndex);
			}
			if (resetMissing && !exists)
				ResetMarginY();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.ItemAttributesIndex))
			{
				LegendItemAttributesCollection value = (LegendItemAttributesCollection)reader.ReadCollection("ItemAttributes", attributes,
					typeof(LegendItemAttributesCollection), null, out exists);
				if (exists)
					attributes = value;
			}
			// Missing item attributes drop the whole collection instead of resetting a manager
			// slot; ItemAttributes recreates it lazily.
			if (resetMissing && !exists)
				attributes = null;

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.CustomItemsIndex))
			{
				CustomLegendItemCollection value = (CustomLegendItemCollection)reader.ReadCollection("CustomItems", customItems,
					typeof(CustomLegendItemCollection), typeof(CustomLegendItem), out exists);
				if (exists)
					customItems = properties.Set(value, LegendIndexes.CustomItemsIndex);
			}
			if (resetMissing && !exists)
				customItems = properties.Reset<CustomLegendItemCollection>(LegendIndexes.CustomItemsIndex, null);

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.PlotAreaOnlyIndex))
			{
				bool val = false;
				exists = reader.Read("PlotAreaOnly", ref val);
				if (exists)
					base.PlotAreaOnly = properties.Set<bool>(val, LegendIndexes.PlotAreaOnlyIndex);
			}
			if (resetMissing && !exists)
				ResetPlotAreaOnly();

			exists = false;
			if (properties.ShouldSerialize(reader, LegendIndexes.LineSpacingIndex))
			{
				double val = 0;
				exists = reader.Read("LineSpacing", ref val);
				if (exists)
					lineSpacing = properties.Set<double>(val, LegendIndexes.LineSpacingIndex);
			}
			if (resetMissing && !exists)
				ResetLineSpacing();

			// Runs after all values are read, so Compact reflects the loaded ContentLayout and
			// loaded custom items get the current ambient.
			LoadFinish(reader);
		}

		/// <summary>
		/// Each ShouldSerialize and Reset pair serves designer serialization: a value is persisted
		/// only when its slot is set, and Reset restores the constructor's default and repaints.
		/// </summary>
		bool ShouldSerializeFont()
		{
			return properties.IsSet(LegendIndexes.FontIndex);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFont()
		{
			// Resetting to null leaves Font to resolve through AmbientUtils.GetFont.
			font = properties.Reset<Font>(LegendIndexes.FontIndex, null);
			Repaint();
		}

		bool ShouldSerializeContentLayout()
		{
			return properties.IsSet(LegendIndexes.ContentLayoutIndex);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetContentLayout()
		{
			contentLayout = properties.Reset(LegendIndexes.ContentLayoutIndex, ChartFX.WinForms.ContentLayout.Near);
			Repaint();
		}

		bool ShouldSerializeStyle()
		{
			return properties.IsSet(LegendIndexes.StyleIndex);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetStyle()
		{
			style = properties.Reset(LegendIndexes.StyleIndex, LegendBoxStyles.ShowMenu);
			Repaint();
		}

		bool ShouldSerializeTextColor()
		{
			return properties.IsSet(LegendIndexes.TextColorIndex);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetTextColor()
		{
			textColor = properties.Reset(LegendIndexes.TextColorIndex, Color.Empty);
			Repaint();
		}

		bool ShouldSerializeMarginX()
		{
			return properties.IsSet(LegendIndexes.LegendDockAnchor);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetMarginX()
		{
			marginX = properties.Reset(LegendIndexes.LegendDockAnchor, DEFAULT_MARGINX);
			Repaint();
		}

		bool ShouldSerializeMarginY()
		{
			return properties.IsSet(LegendIndexes.MarginYIndex);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetMarginY()
		{
			marginY = properties.Reset(LegendIndexes.MarginYIndex, DEFAULT_MARGINY);
			Repaint();
		}

		bool ShouldSerializePlotAreaOnly()
		{
			return properties.IsSet(LegendIndexes.PlotAreaOnlyIndex);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPlotAreaOnly()
		{
			base.PlotAreaOnly = properties.Reset(LegendIndexes.PlotAreaOnlyIndex, true);
			Repaint();
		}

		bool ShouldSerializeLineSpacing()
		{
			return properties.IsSet(LegendIndexes.LineSpacingIndex);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetLineSpacing()
		{
			lineSpacing = properties.Reset(LegendIndexes.LineSpacingIndex, DEFAULT_LINESPACING);
			Repaint();
		}

		public LegendBox()
			: this(null)
		{
		}

		/// <summary>
		/// The defaults here match the Reset methods. Compact starts true because the default
		/// layout is Near rather than Spread. UpdateAmbient runs only when a container is given, so
		/// the parameterless constructor leaves highlight null until SetAmbient is called.
		/// </summary>
		internal LegendBox(IAmbient container)
			: base(ElementColor.LegendBackground)
		{
			ambient = container;
			style = LegendBoxStyles.ShowMenu;
			contentLayout = ChartFX.WinForms.ContentLayout.Near;
			textColor = Color.Empty;
			// A new legend starts with its layout stale, so the first paint measures it.
			dirty = PrimaryMode.First;

			if (ambient != null)
				UpdateAmbient();

			base.PlotAreaOnly = true;
			Compact = true;
			ExternalGap = 10;
			Flags |= BarFlags.SupportTitles;
			marginX = DEFAULT_MARGINX;
			marginY = DEFAULT_MARGINY;
			lineSpacing = DEFAULT_LINESPACING;
		}

		/// <summary>
		///   Sets the ambient.
		/// </summary>
		/// <param name = "container">Ambient to set.</param>
		void IRequiresAmbient.SetAmbient(IAmbient container)
		{
			// Passes the new ambient to the highlight, the item attributes and the custom items,
			// then marks the layout stale because fonts and scaling come from the ambient.
			ambient = container;
			UpdateAmbient();
			ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(attributes, container);
			ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(customItems, container);
			dirty |= PrimaryMode.First;
		}

		private void LoadFinish(IPersistReader reader)
		{
			// Compact follows ContentLayout: only Spread turns compact sizing off, the same rule
			// the ContentLayout setter applies.
			Compact = (contentLayout != ChartFX.WinForms.ContentLayout.Spread);
			if (customItems != null)
				ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(customItems, ambient);
		}

		private void UpdateAmbient()
		{
			// An existing highlight object is only retargeted, so its settings survive an ambient
			// change.
			if (highlight == null)
				highlight = new HighlightLegendAttributes(this);
			else
				highlight.Target = this;

			ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(highlight, ambient);
			highlight.Control = ClientControl;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Releases the font and the custom items after the base bar has disposed.
			BorderColors.DisposeFont(ref font, true);
			BorderColors.DisposeObject(customItems);
		}

		private void Repaint(RepaintFlags flags)
		{
			// With no ambient nothing is repainted, so setters on a detached legend only store
			// their values.
			if (ambient != null)
				ambient.Repaint(flags);
		}

		private void Repaint()
		{
			Repaint(RepaintFlags.LegendBox);
		}

		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
			case ChartFX.WinForms.Internal.BarEvent.ChangeDock:
				// A dock change marks the layout stale and sets Second, so the next ChangeClient
				// forces a relayout even when its flag is false.
				dirty |= PrimaryMode.First | PrimaryMode.Second;
				break;
			case ChartFX.WinForms.Internal.BarEvent.ChangeClient:
				// param is a bool here; the layout is marked stale when it is true or a dock
				// change is pending, and the pending Second flag is consumed.
				if ((bool)param || (dirty & PrimaryMode.Second) != 0)
				{
					dirty |= PrimaryMode.First;
					dirty &= ~PrimaryMode.Second;
				}
				break;
			case ChartFX.WinForms.Internal.BarEvent.SizeChanged:
				// param is an int here; a nonzero value also repaints the legend, but the layout
				// is marked stale in every case.
				if ((int)param != 0)
					Repaint();
				dirty |= PrimaryMode.First;
				break;
			case ChartFX.WinForms.Internal.BarEvent.BestSize:
				{
					// BestSize measures against the offered size, derives a grid without clamping
					// it to the space, and reports that grid's pixel size. The cached grid is
					// marked stale only if the computed rows or columns differ from the current
					// ones.
					BarBestSize bestSize = (BarBestSize)param;
					Size size = bestSize.sizeAvail;
					Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
					this.PaintLegend(bestSize.Graphics, ref rect, bestSize.printing);
					// Margins are taken off before computing dimensions and added back by
					// CalculateSize, so the reported size includes them.
					int extraWidth = ambient.ScaleInfo.LogicalToPhysical(marginX * 2);
					int extraHeight = ambient.ScaleInfo.LogicalToPhysical(marginY * 2);
					size.Width -= extraWidth;
					size.Height -= extraHeight;
					int rows;
					int columns;
					this.CalculateDimensions(bestSize.nDockPos, ref size, out rows, out columns, false);
					bestSize.size = CalculateSize(columns, rows);
					if (rows != layoutRows || columns != layoutColumns)
						dirty |= PrimaryMode.First;
					dirty &= ~PrimaryMode.Second;
					break;
				}
			case ChartFX.WinForms.Internal.BarEvent.PrepareGraphics:
				if (ambient != null)
					ambient.PrepareGraphics(param as IGraphicsEx);
				break;
			case ChartFX.WinForms.Internal.BarEvent.VisibleChanged:
				// The highlight follows the bar's visibility, and then the CommandsOther repaint
				// flag is raised.
				if (highlight != null)
					highlight.SetVisible((bool)param);
				Repaint(RepaintFlags.CommandsOther);
				break;
			}
			return 0;
		}

		protected override bool PaintClient(ChartFX.WinForms.Adornments.Internal.PaintBar paint, ref ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo)
		{
			IGraphicsEx gx = paintInfo.gx;
			// This flag is passed as PaintLegend's printing argument, which reaches
			// UpdateScaleInfo, MeasureCollection and the clamping in CalculateDimensions.
			bool shouldRecalcFrameLayout = (paint & ChartFX.WinForms.Adornments.Internal.PaintBar.RecalcLayoutMask) != 0;
			Rectangle r = paintInfo.rClient;

			// Layout is recomputed only when it is stale and the client area is being painted;
			// drawing always uses the layout currently cached.
			if ((dirty & PrimaryMode.First) != 0 && (paint & ChartFX.WinForms.Adornments.Internal.PaintBar.Client) != 0)
				PaintLegend(gx, ref r, shouldRecalcFrameLayout, ref paintInfo.rMain);

			DrawLegendItems(gx, r, paintInfo.paintBar);
			return true;
		}

		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			// Refreshes a stale layout, then reports the compact size of the cached grid along
			// with the current ContentLayout.
			if ((dirty & PrimaryMode.First) != 0)
				PaintLegend(gx, ref r, false);

			layout = contentLayout;
			return CalculateSize(layoutColumns, layoutRows);
		}

		/// <summary>
		/// width and height are column and row counts. The trailing gap of the last row is dropped
		/// and one pixel is added. Example at 1:1 scale with margins 5 and 7, columnWidth 80,
		/// itemHeight 16 and rowSeparation 3: 2 columns by 3 rows give 2*80+10+1 = 171 wide and
		/// 3*16+14-3+1 = 60 high.
		/// </summary>
		private Size CalculateSize(int width, int height)
		{
			int extraWidth = ambient.ScaleInfo.LogicalToPhysical(marginX * 2);
			int extraHeight = ambient.ScaleInfo.LogicalToPhysical(marginY * 2);
			return new Size(width * columnWidth + extraWidth + 1, height * itemHeight + extraHeight - rowSeparation + 1);
		}

		/// <summary>
		/// Builds the flat item list on demand by first forcing the chart to update its size, then
		/// returns the first item whose Index equals seriesIndex, or null if none matches.
		/// </summary>
		private ILegendItem GetOneItemForSeries(int seriesIndex)
		{
			if (items == null)
			{
				((Chart)ambient).UpdateSizeNow();
				IEnumerable<ILegendItemCollection> allFlattenedLegendItemCollections = this.GetAllFlattenedLegendItemCollections();
				items = this.GetFlatItems(allFlattenedLegendItemCollections);
			}

			foreach (ILegendItem eachItem in items)
			{
				if (eachItem.Index == seriesIndex)
					return eachItem;
			}

			return null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			highlight.OnMouseMove(e, this);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A left click toggles an item's expanded state only when some item is expandable, the
			// point maps to an item and item attributes exist; the highlight sees every mouse-up
			// first.
			ILegendItem item;
			Rectangle itemBounds;

			highlight.OnMouseUp(e, this);

			if (e.Button != MouseButtons.Left)
				return;

			if (expandableCount <= 0)
				return;

			if (!HitTest(e.Location, out item, out itemBounds))
				return;

			if (attributes == null)
				return;

			ToggleItemExpanded(item);
		}

		protected override void OnMouseLeave()
		{
			highlight.UpdateHighlightFigure(this);
		}

		protected override void OnMouseEnter()
		{
			highlight.SetHighlightFigure(this);
		}

		protected override void OnMouseHover(Point location)
		{
		}

		Rectangle ChartFX.WinForms.Internal.IUIObjPaint.Bounds
		{
			get
			{
				return PaintRectangle;
			}
		}

		/// <summary>
		/// Records the hit for later HitType, Context, command and bounds queries, and returns the
		/// legend itself either way. Series items are stored as a SeriesPointIndex with point -1;
		/// other items are stored only if they are command contexts.
		/// </summary>
		IHitTestElement IHitTest.HitTest(Point point)
		{
			ILegendItem item;
			Rectangle itemBounds;

			hit = null;
			if (this.HitTest(point, out item, out itemBounds))
			{
				ICommandContext contextObject = item as ICommandContext;
				if (contextObject is SeriesAttributes)
					hit = new TaggedBounds { tag = new SeriesPointIndex(((SeriesAttributes)contextObject).Series, -1), bounds = itemBounds };
				else if (contextObject != null)
					hit = new TaggedBounds { tag = contextObject, bounds = itemBounds };
			}
			return this;
		}

		/// <summary>
		/// An item under the point asks its own collection for highlight arguments; anywhere else
		/// is not a highlight.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point point, HighlightEventArgs e)
		{
			ILegendItem item;
			Rectangle itemBounds;
			if (HitTest(point, out item, out itemBounds))
			{
				return item.Collection.GetHighlightArgs(chart, item.Index, e);
			}
			return false;
		}

		void IHighlightListener.OnHighlight(object figure, HighlightEventArgs e)
		{
			// Global changes only invalidate the highlight state, without a repaint; transition
			// notifications are ignored; every other mode repaints the legend.
			HighlightModes mode = e.Mode;
			if ((mode & HighlightModes.GlobalChange) != 0)
			{
				highlight.InvalidateHighlight(mode);
				return;
			}

			if ((mode & HighlightModes.Transition) != 0)
				return;

			this.Repaint();
		}

		// IVisualHitTestElement
		HitType IHitTestElement.HitType
		{
			get
			{
				// With no recorded hit the point counts as background, and the legend itself is
				// the context.
				if (hit == null)
					return HitType.Background;
				return HitType.LegendBox;
			}
		}

		object IHitTestElement.Context
		{
			get
			{
				if (hit == null)
					return this;
				return hit.tag;
			}
		}

		int ICommandContext.GetCommandMenu(out string str)
		{
			// With a hit, the menu is rebuilt for that item; otherwise the plain legend edit
			// command is offered.
			if (hit != null)
				return ResolveCommandMenu(null, out str);

			str = Chart.GetResourceString("MenuTitleLegendBox");
			return (int)CommandId.LegendBoxEdit;
		}

		/// <summary>
		/// Builds the LegendBoxSeries menu: the menu is emptied, LegendBoxEdit is added first, and
		/// then the subcommands of the context's own menu command are appended. A null context
		/// falls back to the hit tag, or to a chart-wide PointHitElement with series and point -1.
		/// Returns the LegendBoxSeries id; str comes from the context's GetCommandMenu.
		/// </summary>
		internal int ResolveCommandMenu(object context, out string str)
		{
			if (context == null)
			{
				if (hit != null && hit.tag != null)
					context = hit.tag;
				else
					context = new PointHitElement((Chart)ambient, -1, -1, false, false);
			}

			Command ret = (Command)ambient.GetCommand(CommandId.LegendBoxSeries);
			// Removing from the end avoids index shifts while the list is emptied.
			for (int i = ret.SubCommands.Count - 1; i >= 0; --i)
				ret.SubCommands.RemoveAt(i);

			ret.SubCommands.Add((int)CommandId.LegendBoxEdit);
			ambient.GetCommand(CommandId.LegendBoxEdit).Text = Chart.GetResourceString("MenuTitleLegendBox");

			CommandId cmd;
			if (context is SeriesPointIndex)
			{
				// A series hit is turned into a PointHitElement, so the menu for that series is
				// used.
				PointHitElement seriesContext = new PointHitElement((Chart)ambient, ((SeriesPointIndex)context).series, -1, false, false);
				cmd = (CommandId)((ICommandContext)seriesContext).GetCommandMenu(out str);
			}
			else
			{
				cmd = (CommandId)((ICommandContext)context).GetCommandMenu(out str);
			}

			ICommand ic = ambient.GetCommand(cmd);
			// If the context's menu is LegendBoxSeries itself, its subcommands are not added again
			// to the list being built.
			if (!ReferenceEquals(ret, ic))
			{
				foreach (int subCommand in ic.SubCommands)
					ret.SubCommands.Add(subCommand);
			}

			return ret.ID;
		}

		void ICommandContext.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			// ToolLeft carries the new dock area in nID2 and is handled whether or not anything
			// was hit.
			CommandId id = (CommandId)e.nID;
			if (id == CommandId.ToolLeft)
			{
				Dock = (DockArea)e.nID2;
				return;
			}

			if (hit == null)
			{
				// With no hit, bContinue is set and handled is left as it was.
				e.bContinue = true;
				return;
			}

			// Series hits are routed through a PointHitElement for that series and point; other
			// command contexts receive the event directly.
			SeriesPointIndex sp = hit.tag as SeriesPointIndex;
			if (sp != null)
			{
				PointHitElement cmds = new PointHitElement((Chart)Ambient, sp.series, sp.point, false, false);
				((ICommandContext)cmds).OnCommandEvent(sender, e, ref handled);
				return;
			}

			if (hit.tag is ICommandContext)
				((ICommandContext)hit.tag).OnCommandEvent(sender, e, ref handled);
		}

		string IHotSpot.ID
		{
			get
			{
				return GetId();
			}
		}

		string IHotSpot.Title
		{
			get
			{
				return null;
			}
		}

		ILink IHotSpot.Link
		{
			get
			{
				return null;
			}
		}

		Color IVisualHitTestElement.ForeColor
		{
			get
			{
				return TextColor;
			}
		}

		private void DrawSwatchMark(IGraphicsEx gx, Rectangle bounds, Color mark, LegendItemAttributes attrs)
		{
			// The glyph sits left of bounds.X by markOffset plus half a mark, with py half a font
			// height below the top. Collapsed draws an outlined triangle pointing right; expanded
			// draws a right triangle in the lower right, filled with the border color. Example
			// with markOffsetSize 6: collapsed points are (px, py-3), (px, py+3) and (px+6, py).
			int px = bounds.X - (markOffset + markSize / 2);
			int py = bounds.Y + markOffsetSize;
			Point[] poly = new Point[3];

			if (!attrs.Expanded)
			{
				poly[0].X = px;
				poly[0].Y = py - markOffsetSize / 2;
				poly[1].X = px;
				poly[1].Y = py + markOffsetSize / 2;
				poly[2].X = px + markOffsetSize;
				poly[2].Y = py;
			}
			else
			{
				poly[0].X = px + markOffsetSize;
				poly[0].Y = py;
				poly[1].X = px;
				poly[1].Y = py + markOffsetSize;
				poly[2].X = px + markOffsetSize;
				poly[2].Y = py + markOffsetSize;
			}

			using (Pen pen = new Pen(mark))
			{
				if (attrs.Expanded)
				{
					using (Brush brush = new SolidBrush(((IDisplayAmbient)ambient).GetElementColor(ElementColor.Border)))
						gx.PaintPolygon(brush, pen, poly);
				}
				else
				{
					gx.PaintPolygon(null, pen, poly);
				}
			}
		}

		private void PaintLegend(IGraphicsEx gx, ref Rectangle bounds, bool printing)
		{
			Rectangle semanticBounds = Rectangle.Empty;
			PaintLegend(gx, ref bounds, printing, ref semanticBounds);
		}

		private void PaintLegend(IGraphicsEx gx, ref Rectangle bounds, bool printing, ref Rectangle semanticBounds)
		{
			// Nothing happens without an ambient, so the stale flag stays set until one is
			// attached.
			if (ambient == null)
				return;

			// Scale info is refreshed before it is read, because every logical-to-physical
			// conversion below uses it.
			ambient.UpdateScaleInfo(gx, printing, semanticBounds);
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// Cleared before measuring, so a stale mark raised during this pass is kept.
			dirty &= ~PrimaryMode.First;

			bool shouldBeDisposed = false;
			// Without a graphics object, one is created here and disposed at the end of this
			// method.
			if (gx == null)
			{
				gx = DockableBar.CreateGraphics();
				shouldBeDisposed = true;
			}

			indent = scaleInfo.LogicalToPhysical(MIN_COLUMNWIDTH);

			// An empty rectangle means the bar's DisplayRectangle is used; margins on both sides
			// are removed to get the space left for items.
			Rectangle outerBounds = bounds.IsEmpty ? DisplayRectangle : bounds;
			int borderHorzSpace = scaleInfo.LogicalToPhysical(MarginX * 2);
			int borderVertSpace = scaleInfo.LogicalToPhysical(MarginY * 2);
			Size availableSize = new Size(outerBounds.Width - borderHorzSpace, outerBounds.Height - borderVertSpace);

			Font font = Font;
			int fontHeight = (int)gx.GetFontHeight(font);
			itemHeight = fontHeight;
			// Example: a font height of 13 with line spacing 2.0 gives rowSeparation 13; with 1.5
			// it gives (int)6.5 = 6.
			rowSeparation = (int)(fontHeight * (this.lineSpacing - 1d));
			markOffsetSize = fontHeight / 2;

			SizeF sizeOf1Char = gx.MeasureString("o", font, 0, false);
			// The mark is at least 8 pixels wide, or as wide as one measured character if that is
			// wider.
			markSize = Math.Max(sizeOf1Char.ToSize().Width, 8);

			// The accumulators are reset here; MeasureCollection then raises columnWidth,
			// markOffset and itemHeight to the largest value any collection needs.
			itemCount = 0;
			columnWidth = 0;
			markOffset = 0;
			expandableCount = 0;

			IEnumerable<ILegendItemCollection> allFlattenedLegendItemCollections = this.GetAllFlattenedLegendItemCollections();
			foreach (ILegendItemCollection legendItemCollection in allFlattenedLegendItemCollections)
				MeasureCollection(legendItemCollection, gx, printing);

			items = this.GetFlatItems(allFlattenedLegendItemCollections);
			// Column width grows by the widest mark offset, so every column leaves room for its
			// key or mark.
			columnWidth += markOffset;

			int extra = 0;
			bool hasChildren = false;
			// Scans the items for ones with children: any such item adds room for the expand
			// glyph, and the scan stops at the first expanded one, which also adds one indent to
			// every column.
			if (attributes != null)
			{
				foreach (ILegendItem item in items)
				{
					LegendItemAttributes attrs = this.attributes.FindLegendItemAttributes((ILegendBoxItemCollection)item.Collection, item.Index);
					if (attrs == null || !attrs.HasChildren)
						continue;

					hasChildren = true;
					if (attrs.Expanded)
					{
						extra = 1;
						break;
					}
				}
			}

			if (hasChildren)
				columnWidth += markOffsetSize;

			columnWidth += extra * indent;
			// Row pitch includes the spacing after measuring, so from here on itemHeight is text
			// height plus rowSeparation.
			itemHeight += rowSeparation;
			// Rows and columns are written straight into the cached layout and clamped to the
			// available space.
			this.CalculateDimensions(Dock, ref availableSize, out layoutRows, out layoutColumns, true);

			if (shouldBeDisposed)
				((IDisposable)gx).Dispose();
		}

		private void MeasureCollection(ILegendItemCollection legendItemCollection, IGraphicsEx gx, bool printing)
		{
			Font font = Font;
			bool isPhysical;
			Size keySize;
			Size textSize;

			// Collections the legend chooses to display are measured by the legend; the others
			// report their own text extent.
			if (this.ShouldDisplay(legendItemCollection))
				textSize = this.MeasureLegendItemCollection(legendItemCollection, gx, font, out isPhysical, out keySize);
			else
				textSize = legendItemCollection.GetTextExtent(gx, font, out isPhysical, out keySize);

			int width = textSize.Width;
			int keyWidth = 0;
			if (legendItemCollection.HasKeyLegends)
				keyWidth = keySize.Width + markSize;

			// When printing, extents reported in logical units are converted to physical units.
			if (printing && !isPhysical)
			{
				ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
				width = scaleInfo.LogicalToPhysical(width);
				keyWidth = scaleInfo.LogicalToPhysical(keyWidth);
			}

			// Horizontal docking adds one mark width to every column.
			if (AdornmentUtils.IsHorizontal(Dock))
				width += markSize;

			int offset;
			// The offset is the key width when the collection has key legends, otherwise three
			// half-font heights, plus half a mark in both cases. Example: markOffsetSize 6 and
			// markSize 8 give 18 + 4 = 22.
			if (legendItemCollection.HasKeyLegends)
				offset = keyWidth;
			else
				offset = markOffsetSize * 3;

			offset += markSize / 2;
			columnWidth = Math.Max(columnWidth, width);
			markOffset = Math.Max(markOffset, offset);
			itemHeight = Math.Max(itemHeight, textSize.Height);
		}

		private void ToggleItemExpanded(ILegendItem item)
		{
			// Only items with children can toggle; a full layout recalculation is requested
			// because expansion changes the column width.
			LegendItemAttributes attrs = this.attributes.FindLegendItemAttributes((ILegendBoxItemCollection)item.Collection, item.Index);
			if (attrs == null || !attrs.HasChildren)
				return;

			attrs.Expanded = !(attrs.Expanded);
			Repaint(RepaintFlags.RecalcLayoutFull);
		}

		/// <summary>
		/// height and width receive row and column counts. Vertical docks fill columns top to
		/// bottom and add columns as needed, while horizontal docks fill rows and add rows. The
		/// printing flag then clamps both counts to what fits.
		/// </summary>
		private void CalculateDimensions(DockArea dockArea, ref Size size, out int height, out int width, bool printing)
		{
			if (itemCount == 0)
			{
				height = width = 0;
				return;
			}

			int totalHeight;
			// Without HidePartial, one extra row separation is allowed because the last row needs
			// no trailing gap; with it, the vertical margin is added and the external gap removed.
			if ((this.style & LegendBoxStyles.HidePartial) == 0)
				totalHeight = size.Height + rowSeparation;
			else
				totalHeight = size.Height + marginY - ExternalGap;

			// How many columns and rows fit, each capped at the item count.
			int maxWidth = Math.Min(itemCount, size.Width / columnWidth);
			int maxHeight = Math.Min(itemCount, totalHeight / itemHeight);

			if (AdornmentUtils.IsVertical(dockArea))
			{
				if (maxHeight == 0)
				{
					height = width = 0;
					return;
				}

				// Example: 10 items, 4 rows fit and 5 columns fit: ceil(10/4) = 3 columns, which
				// fit, so rows become ceil(10/3) = 4. If more columns are needed than fit, rows
				// stay at the maximum that fits.
				width = (itemCount + maxHeight - 1) / maxHeight;
				if (width == 0)
				{
					height = 0;
					return;
				}

				if (width > maxWidth)
					height = Math.Min(itemCount, maxHeight);
				else
					height = (itemCount + width - 1) / width;
			}
			else
			{
				if (maxWidth == 0)
				{
					height = width = 0;
					return;
				}

				// Example: 10 items and 4 columns fit: ceil(10/4) = 3 rows. If only 2 rows fit,
				// columns are held at 4 and rows exceed the space unless the printing flag clamps
				// them below.
				height = (itemCount + maxWidth - 1) / maxWidth;
				if (height == 0)
				{
					width = 0;
					return;
				}

				if (height > maxHeight)
					width = Math.Min(itemCount, maxWidth);
				else
					width = (itemCount + height - 1) / height;
			}

			if (printing)
			{
				height = Math.Min(height, maxHeight);
				width = Math.Min(width, maxWidth);
			}

			// At least one column is kept when Wordbreak is set or HidePartial is not, so the
			// legend is not sized to nothing.
			if (width == 0 && ((style & LegendBoxStyles.Wordbreak) != 0 || (style & LegendBoxStyles.HidePartial) == 0))
				width = 1;
		}

		/// <summary>
		/// columns and rows receive pixel pitches, not counts. Rows stretch to fill the height when
		/// docked horizontally or spread, and columns stretch to fill the width when docked
		/// vertically or spread, never below the measured size. Example: height 100 over 4 rows
		/// gives 25 against an itemHeight of 16.
		/// </summary>
		private void GetRowColumn(Rectangle rect, out int columns, out int rows)
		{
			rows = itemHeight;
			if (AdornmentUtils.IsHorizontal(Dock) || contentLayout == ChartFX.WinForms.ContentLayout.Spread)
				rows = Math.Max(rows, rect.Height / layoutRows);

			columns = columnWidth;
			if (AdornmentUtils.IsVertical(Dock) || contentLayout == ChartFX.WinForms.ContentLayout.Spread)
				columns = Math.Max(columns, rect.Width / layoutColumns);
		}

		private bool IsRightToLeft
		{
			get
			{
				// A right-to-left culture always wins; otherwise the RightAlign style decides.
				if (((IStringAmbient)ambient).Culture.TextInfo.IsRightToLeft)
					return true;
				return (style & LegendBoxStyles.RightAlign) != 0;
			}
		}

		/// <summary>
		/// Collects the ambient's collections that are shown in the legend and not hidden by their
		/// item attributes, then orders them with the attributes' comparison when attributes exist.
		/// PaintLegend both measures this result and flattens it into items.
		/// </summary>
		private IEnumerable<ILegendItemCollection> GetAllFlattenedLegendItemCollections()
		{
			List<ILegendItemCollection> result = new List<ILegendItemCollection>();

			ILegendItemCollection[] itemCollections = ambient.LegendBoxItems;
			for (int index = 0; index < itemCollections.Length; index++)
			{
				ILegendItemCollection itemCollection = itemCollections[index];
				if (!itemCollection.ShowInLegend)
					continue;

				bool visible = true;
				if (attributes != null)
				{
					LegendItemAttributes itemAttributes = attributes.FindLegendItemAttributes((ILegendBoxItemCollection)itemCollection);
					if (itemAttributes != null && !itemAttributes.Visible)
						visible = false;
				}

				if (visible)
					result.Add(itemCollection);
			}

			if (attributes != null)
				result.Sort(attributes.GetComparison());

			return result;
		}

		private bool HitTest(Point p, out ILegendItem item, out Rectangle refBounds)
		{
			item = null;
			refBounds = Rectangle.Empty;

			// With no grid there is nothing to hit.
			if (layoutRows == 0 || layoutColumns == 0)
				return false;

			if (!this.bounds.Contains(p))
				return false;

			refBounds = this.bounds;
			int columnSeparation;
			int rowHeight;
			// Cell pitch comes from GetRowColumn; with a single column or row the index on that
			// axis stays 0, so a stretched cell still maps to it.
			GetRowColumn(this.bounds, out columnSeparation, out rowHeight);

			int x = 0;
			if (layoutColumns > 1)
				x = (p.X - this.bounds.Left) / columnSeparation;

			int y = 0;
			if (layoutRows > 1)
				y = (p.Y - this.bounds.Top) / rowHeight;

			// refBounds holds the cell rectangle even when the cell turns out to be empty.
			refBounds = new Rectangle(this.bounds.X + x * columnSeparation, this.bounds.Y + y * rowHeight, columnSeparation, rowHeight);
			// Items run down each column first. Example: with 4 rows, a click in column 1, row 2
			// gives index 1*4+2 = 6; indexes past the item count fall in empty cells and miss.
			int ix = x * layoutRows + y;
			if (ix >= items.Count)
				return false;

			item = items[ix];
			return true;
		}

		/// <summary>
		/// Looks up an item by series index and toggles it if one is found.
		/// </summary>
		internal void ToggleItemExpandedAt(int index)
		{
			ILegendItem item = GetOneItemForSeries(index);
			if (item != null)
				ToggleItemExpanded(item);
		}

		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.External;
			}
		}

		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Right;
			}
		}

		protected override bool DefaultVisible
		{
			get
			{
				return true;
			}
		}

		protected override int DefaultZOrder
		{
			get
			{
				return 30;
			}
		}

		public override string ToString()
		{
			return "Legend Box";
		}

		/// <summary>
		///   Gets or sets the color for legend text.
		/// </summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get
			{
				// Resolved through AmbientUtils from the stored color, the manager's slot and the
				// LegendText element color.
				return AmbientUtils.GetColor(properties, ambient, textColor, LegendIndexes.TextColorIndex, ElementColor.LegendText);
			}
			set
			{
				textColor = properties.Set(value, LegendIndexes.TextColorIndex);
				Repaint();
			}
		}

		/// <summary>
		///   Gets or sets the legend font.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return AmbientUtils.GetFont(properties, ambient, font, LegendIndexes.FontIndex);
			}
			set
			{
				font = properties.Set(value, LegendIndexes.FontIndex);
				// The font changes measurement, so the frame layout is recalculated rather than
				// only repainted.
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		///   Gets or sets the style for legend box.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(LegendBoxStyles.ShowMenu)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendBoxStyles Style
		{
			get
			{
				return style;
			}
			set
			{
				// Style changes raise a legend repaint without a frame layout recalculation.
				style = properties.Set(value, LegendIndexes.StyleIndex);
				Repaint();
			}
		}

		/// <summary>
		///   Gets or sets layout for legend items.
		/// </summary>
		[DefaultValue(ChartFX.WinForms.ContentLayout.Near)]
		[NotifyParentProperty(true)]
		[XmlDescription("LegendBox.ContentLayout")]
		public ContentLayout ContentLayout
		{
			get
			{
				return contentLayout;
			}
			set
			{
				contentLayout = properties.Set(value, LegendIndexes.ContentLayoutIndex);
				// Keeps Compact in step with the layout and marks the cached grid stale before
				// repainting.
				Compact = (contentLayout != ChartFX.WinForms.ContentLayout.Spread);
				dirty |= PrimaryMode.First;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[XmlDescription("LegendBox.PlotAreaOnly")]
		[DefaultValue(true)]
		public bool PlotAreaOnly
		{
			get
			{
				return base.PlotAreaOnly;
			}
			set
			{
				// Stored through the manager so the slot is tracked as set, then applied to the
				// base bar.
				base.PlotAreaOnly = properties.Set(value, LegendIndexes.PlotAreaOnlyIndex);
			}
		}

		/// <summary>
		///   Gets or sets the horizontal margin of the legend box.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(DEFAULT_MARGINX)]
		[Browsable(false)]
		public int MarginX
		{
			get
			{
				return marginX;
			}
			set
			{
				// Margins change the space left for items, so the frame layout is recalculated.
				marginX = properties.Set(value, LegendIndexes.LegendDockAnchor);
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		///   Gets or sets the vertical margin of the legend box.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(DEFAULT_MARGINY)]
		public int MarginY
		{
			get
			{
				return marginY;
			}
			set
			{
				marginY = properties.Set(value, LegendIndexes.MarginYIndex);
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Slot numbers into propertyNames and the PropertyManager; each must equal the position of
		/// its name in propertyNames.
		/// </summary>
		private static class LegendIndexes
		{
			public const int FontIndex = 0;
			public const int ContentLayoutIndex = 1;
			public const int StyleIndex = 2;
			public const int TextColorIndex = 3;
			public const int HighlightIndex = 4;
			public const int LegendDockAnchor = 5;
			public const int MarginYIndex = 6;
			public const int ItemAttributesIndex = 7;
			public const int CustomItemsIndex = 8;
			public const int PlotAreaOnlyIndex = 9;
			public const int LineSpacingIndex = 10;
		}

		/// <summary>
		///   Defines highlighting style for legends.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public HighlightLegendAttributes Highlight
		{
			get
			{
				return highlight;
			}
		}

		/// <summary>
		///   Gets the collection of custom legend box items.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Collection<CustomLegendItem> CustomItems
		{
			get
			{
				// Created on first access with the current ambient; from then on
				// ShouldSerializeCustomItems returns true.
				if (customItems == null)
					customItems = new CustomLegendItemCollection(ambient);
				return customItems;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LegendItemAttributesCollection ItemAttributes
		{
			get
			{
				// Created on first access; until then, a null attributes field skips visibility
				// filtering, sorting, expand glyph sizing and toggling.
				if (attributes == null)
					attributes = new LegendItemAttributesCollection(ambient);
				return attributes;
			}
		}

		/// <summary>
		///   Gets the collection of titles in the bar.
		/// </summary>
		[XmlDescription("LegendBox.Titles")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(CollectionTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
		public Collection<TitleDockable> Titles
		{
			get
			{
				if (titles == null)
					titles = new Collection<TitleDockable>();
				return titles;
			}
		}

		[DefaultValue(DEFAULT_LINESPACING)]
		[NotifyParentProperty(true)]
		[XmlDescription("LegendBox.LineSpacing")]
		public double LineSpacing
		{
			get
			{
				return lineSpacing;
			}
			set
			{
				// Values below 1 are raised to 1, so a spacing set here never makes rowSeparation
				// negative in PaintLegend.
				lineSpacing = properties.Set(Math.Max(value, 1d), LegendIndexes.LineSpacingIndex);
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		///   Resizes the LegendBox with the optimal size.
		/// </summary>
		public void SizeToFit()
		{
			// Asks the chart to invalidate and recalculate its layout, which sizes the legend
			// anew.
			ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout);
		}

		internal bool ShouldSerializeCustomItems()
		{
			return (customItems != null);
		}

		int[] IChartCommandContext.CommandIds
		{
			get
			{
				Chart chart = (Chart)ambient;
				// The pivot command is offered only when the data source has a data analysis
				// transformer and the chart shows pivoting commands.
				if (chart.DataSourceSettings.HasDataAnalysisTransformer && chart.PivotingCommandVisible)
					return new int[] { (int)CommandId.LegendBoxEdit, PivotCommandId };

				return new int[] { (int)CommandId.LegendBoxEdit };
			}
		}

		DataField IChartCommandContext.GetDataField()
		{
			return null;
		}

		Rectangle IChartCommandContext.GetBounds()
		{
			{
				// Prefers the cell of the last hit; without one, the legend's item area is
				// returned.
				if (hit != null)
					return hit.bounds;
				return this.bounds;
			}
		}

		bool IChartCommandContext.IsEnabled
		{
			get
			{
				return false;
			}
		}

		TrackMode IChartCommandContext.GetItemState()
		{
			{
				// Maps the dock side to a tracking mode; any other dock value gives Custom.
				switch (Dock)
				{
				case DockArea.Left:
					return TrackMode.Both;
				case DockArea.Top:
					return TrackMode.Horizontal;
				case DockArea.Right:
					return TrackMode.Vertical;
				case DockArea.Bottom:
					return TrackMode.Off;
				}
				return TrackMode.Custom;
			}
		}

		void IChartCommandContext.ApplyTransformer(DataField field, IDataAnalysisTransformer transformer)
		{
		}

		void IChartCommandContext.ApplyItems(ICollection items, CollectionState state)
		{
			// For each toolbar item whose command is the pivot command, visibility follows the
			// chart setting, and if the transformer has pivoting fields, the first one becomes the
			// selected field.
			IDataAnalysisTransformer transformer = state.GetTransformer();
			bool hasPivoting = transformer != null && transformer.Pivoting.Count > 0;

			foreach (ToolBarItem toolBarItem in state.GetToolBar().Items)
			{
				ICommand command = toolBarItem.Command;
				if (command.ID != PivotCommandId)
					continue;

				command.Visible = ((Chart)ambient).PivotingCommandVisible;
				if (hasPivoting)
					state.SetPivotingField(transformer.Pivoting[0]);
			}
		}

		ICommandContext IChartCommandContext.ContextAt(Point point)
		{
			((IHitTest)this).HitTest(point);
			return this;
		}
	}
}
