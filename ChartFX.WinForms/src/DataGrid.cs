/*
 * Persists and restores the grid's settings through a property manager. Save writes each setting
 * only when the manager approves that setting's index. The nested-property methods snapshot and
 * replay manager state across the grid, its base bar and its attribute collections.
 * BuildPropertyContainers groups the cell-attribute collection and the highlight attributes, and
 * all four state methods rebuild that group on each call and handle the base class before it. The
 * fields hold the grid's appearance, layout, scroll position and input state, shared with the rest
 * of the partial class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A DataGrid object.
	/// </summary>
	public sealed partial class DataGrid : DockableBar, IPropertyManagerContainer, IRequiresAmbient, IHitTestElement, IScrollBarContainer, IHighlightSource, IDockableBarMouse, IHitTest
	{
		//*****************************************************************************
		//	public interface
		//*****************************************************************************
		#region public interface

		private PropertyManager.ContainerCollection BuildPropertyContainers()
		{
		    // Capacity 2 matches the two containers added below. The second argument of each Add
		    // is the property-manager index the container is tied to, the same indices Save checks
		    // before writing Cells (18) and Highlight (19).
		    PropertyManager.ContainerCollection holders = new PropertyManager.ContainerCollection(2);
			holders.Add( new PropertyManager.CollectionContainer<CellAttributes>(cellAttributes), 18 );
			holders.Add(highlightAttributes, 19);
			return holders;
		}
		private const int MinRowCount = 2;
		private const int DefaultRowCount = 1;
		private const int MaxHeaderLength = 25;

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The grid's own manager is saved at the caller's level and index first. The base
			// class then saves at level+1, slot 0, and the containers at level+1 from slot 1, so
			// nested state sits one level below this grid.
			propertyManager.SaveState( savedPropertyManagers, level, index );
			base.ResolveNestedProperties (savedPropertyManagers, level+1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

			PropertyManager.ContainerCollection containers = BuildPropertyContainers();
			// The flags come out of the base call and are passed by ref, so the containers start
			// from the base results and can update them.
			containers.ResolveNestedProperties( ref propertyManager, savedPropertyManagers, level+1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty );
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors ResolveNestedProperties step for step, with the same levels, slots and
			// order. The reader's position must line up with what was written, so changing the
			// order in one method and not the other misreads the stream.
			propertyManager.RestoreFromState( savedPropertyManagers, level, index );
			base.RestorePropertyManagers(savedPropertyManagers, level+1, 0, reverseOperations);

			PropertyManager.ContainerCollection containers = BuildPropertyContainers();
			containers.RestorePropertyManagers( ref propertyManager, savedPropertyManagers, level+1, 1, reverseOperations );
		}

		protected override void ResetDirty()
		{
			// The base state is handled first, then the cell and highlight containers, so the
			// nested attribute objects are reset along with the grid.
			base.ResetDirty ();

			PropertyManager.ContainerCollection containers = BuildPropertyContainers();
			containers.ResetDirty( ref propertyManager );
		}
	    protected override void MakeSetDirty()
	    {
	        // Same order as ResetDirty: the base first, then the rebuilt container group.
	        base.MakeSetDirty();

			PropertyManager.ContainerCollection containers = BuildPropertyContainers();
			containers.MakeSetDirty( ref propertyManager );
	    }


		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			// Base bar settings and the manager's own data are written before the grid's
			// properties. After that, each property is written only when ShouldSerialize approves
			// its index; for example, index 4 gates TextColorData.
			base.Save (writer);
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Font", dataFont);
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.WriteEnum("ContentLayout", (ulong)contentLayout, typeof(ContentLayout));
			if (propertyManager.ShouldSerialize(writer, 2))
				writer.WriteEnum("Interlaced", (ulong)interlaced, typeof(Interlaced));
			if (propertyManager.ShouldSerialize(writer, 3))
				writer.Write("BackColorData", backColorDataCache);
			if (propertyManager.ShouldSerialize(writer, 4))
				writer.Write("TextColorData", textColorData);
			if (propertyManager.ShouldSerialize(writer, 5))
				writer.Write("BackColorDataAlternate", backColorDataAlternate);
			if (propertyManager.ShouldSerialize(writer, 6))
				writer.Write("TextColorDataAlternate", textColorDataAlternate);
			if (propertyManager.ShouldSerialize(writer, 7))
				writer.Write("VerticalGridColor", verticalGridColor);
			if (propertyManager.ShouldSerialize(writer, 8))
				writer.Write("HorizontalGridColor", horizontalGridColor);
			if (propertyManager.ShouldSerialize(writer, 9))
				writer.Write("BackColorHeader", backColorHeader);
			if (propertyManager.ShouldSerialize(writer, 10))
				writer.Write("TextColorHeader", textColorHeader);
			if (propertyManager.ShouldSerialize(writer, 11))
				writer.Write("ShowMarkers", showMarkers);
			if (propertyManager.ShouldSerialize(writer, 12))
				writer.Write("ShowHeader", showHeader);
			if (propertyManager.ShouldSerialize(writer, 13))
				writer.Write("ShowHiddenSeries", showHiddenSeries);
			if (propertyManager.ShouldSerialize(writer, 14))
				writer.Write("MaxSizePercentage", maxSizePercent);
			if (propertyManager.ShouldSerialize(writer, 15))
				writer.Write("ReadOnly", readOnly);
			if (propertyManager.ShouldSerialize(writer, 16))
				writer.Write("UseRawData", useRawData);
			if (propertyManager.ShouldSerialize(writer, 17))
				writer.Write("XValuesAsHeaders", xValuesAsHeaders);
			if(propertyManager.ShouldSerialize(writer, 18))
				writer.WriteCollection("Cells", this.cellAttributes, typeof(CellAttributesCollection), typeof(CellAttributes));
			if (propertyManager.ShouldSerialize(writer, 19))
				writer.WriteObject("Highlight", highlightAttributes, typeof(HighlightDataGridAttributes));
			// The scroll position is written on every save with no ShouldSerialize check:
			// FirstColumn comes from bodyTarget and FirstRow from columnCursor. Indices 20 and 21
			// are not checked anywhere in this method.
			writer.Write("FirstColumn", bodyTarget.First);
			writer.Write("FirstRow", columnCursor.First);
			// HideXValues is gated by index 22 and is written after the unconditional scroll
			// values.
			if (propertyManager.ShouldSerialize(writer, 22))
				writer.Write("HideXValues", hideXValues);
		}
		#endregion public interface

		/// <summary>
		/// Names of persisted grid properties, each tagged with its position in a trailing comment.
		/// These positions follow a different numbering from the ShouldSerialize indices in Save:
		/// Font is 12 here but 0 there. A position in this array is therefore not a Save index.
		/// </summary>
		static readonly string[] columnLabels = new string[]
		{
			"Style", /*0*/
			"BackColorData", /*1*/
			"BackColorDataAlternate", /*2*/
			"ShowMarkers", /*3*/
			"FirstColumn", /*4*/
			"FirstRow", /*5*/
			"HorizontalGridColor", /*6*/
			"VerticalGridColor", /*7*/
			"TextColorData", /*8*/
			"TextColorDataAlternate", /*9*/
			"BackColorHeader", /*10*/
			"TextColorHeader", /*11*/
			"Font", /*12*/
			"ContentLayout", /*13*/
			"ShowHeader", /*14*/
			"Interlaced", /*15*/
			"Highlight", /*16*/
			"HideXValues", /*17*/
			"Cells", /*18*/
			"ShowHiddenSeries", /*19*/
			"MaxSizePercentage", /*20*/
			"UseRawData", /*21*/
			"ReadOnly", /*22*/
			"XValuesAsHeaders", /*23*/
		};

		IAmbient ambient;
		private IDataEx dataSource;
		bool layoutDirty;

		//*****************************************************************************
		//	Properties
		//*****************************************************************************
		#region Properties
		DataGrid.GridIndex bodyTarget=new GridIndex(), columnCursor=new GridIndex();
		bool hasHorizontalLabel;
		bool isArmed;
		bool isSeriesTrimmed;
		int barSpacing;
		bool isHighlighted;
		bool isHorizontal;
		bool isHeaderVisible;
		int cellWidth;
		int rowHeight;
		int cellWidth2;
		Rectangle bodyBounds, dataBounds;
		
		/// <summary>
		/// These font, color and flag fields are the values Save writes, each under the
		/// ShouldSerialize index it is paired with there.
		/// </summary>
		Font dataFont;
		Color backColorDataCache;
		Color textColorData;
		Color backColorDataAlternate;
		Color textColorDataAlternate;
		Color backColorHeader;
		Color textColorHeader;
		Color verticalGridColor;
		Color horizontalGridColor;
		bool showMarkers;
		Interlaced interlaced;
		/// <summary>
		/// Set to false explicitly, which is also the default for a bool field.
		/// </summary>
		bool showHeader = false;
		ContentLayout contentLayout;
		bool showHiddenSeries;
		/// <summary>
		/// Stored as a short and written under the name MaxSizePercentage.
		/// </summary>
		short maxSizePercent;
		bool hideXValues;
		bool useRawData;
		bool xValuesAsHeaders;
		bool readOnly;
		/// <summary>
		/// Wrapped by BuildPropertyContainers as container index 18 and written as the Cells
		/// collection.
		/// </summary>
		CellAttributesCollection cellAttributes;
		SeriesPointIndex hitPoint;
		/// <summary>
		/// Container index 19, written as the Highlight object typed as
		/// HighlightDataGridAttributes.
		/// </summary>
		HighlightDataGridAttributes highlightAttributes;
		string caption;
		#endregion Properties

		//*****************************************************************************
		//	ScrollBar
		//*****************************************************************************
		#region ScrollBar
		private EmbeddedScrollBar scrollBar;

		#endregion ScrollBar Implementation

		private System.EventHandler lostFocusHandler;
		private System.Windows.Forms.KeyEventHandler keyDownHandler;
		private System.Windows.Forms.KeyEventHandler keyUpHandler;
	}
}
