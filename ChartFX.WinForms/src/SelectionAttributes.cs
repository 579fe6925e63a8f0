/*
 * Holds a chart's selection state (an enable flag, one selected series/point pair and, in multiple
 * mode, two parallel lists of series and point indices) and turns left mouse hits into selection
 * changes. HandleMouseHit sends point hits to Select and background hits to ClearSelection. Both
 * update the state through the property manager and then call RaiseSelectionChanged, which moves
 * bound binding managers, asks the ambient to repaint and fires SelectionChanged. MatchesSelection
 * answers whether a given item is selected, while Save and Load stream the same fields.
 * WrapDataItem packs the selected data item with extender items into a SelectionRow read by its
 * own descriptors, and the CLIENT symbol defined here keeps the Conditional call to
 * SyncBindingPosition compiled in.
 */
#define CLIENT

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using ChartFX.WinForms.Internal;

#pragma warning disable 618, 612, 635, 628, 414
#pragma warning disable 1591

namespace ChartFX.WinForms
{	
	#region SelectionAttributes

	/// <summary>
	/// Specifies attributes defining selection.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SelectionAttributes: SysaVo.WinForms.Internal.IPropertyManagerContainer, IRequiresAmbient, SysaVo.WinForms.Internal.IPersistable, SysaVo.WinForms.Internal.IItemSelectionProvider
	{
		#region Private instance members / shortcuts
		#region Private static

		// defined property groups
		private static readonly string[] propertyNames = {
			"Attributes",
			"Enabled",
			"AllowMultiple",
			"SelectSeries",
			"SelectedSeries",
			"SelectedPoint",
			"MultipleSelectedPoint",
			"MultipleSelectedSeries"
			};

		// defined property IDs
		private static class PropertyIds
		{
			// indices of properties
			public const int AttributesId = 0; // "Attributes", id: "SelectionAttributes.Attributes", type: PointAttributes
			public const int EnabledId = 1; // "Enabled", id: "SelectionAttributes.Enabled", type: Boolean
			public const int AllowMultipleId = 2; // "AllowMultiple", id: "SelectionAttributes.AllowMultiple", type: Boolean
			public const int SelectSeriesId = 3; // "SelectSeries", id: "SelectionAttributes.SelectSeries", type: Boolean
			public const int SelectedSeriesId = 4; // "SelectedSeries", id: "SelectionAttributes.SelectedSeries", type: Int32
			public const int SelectedPointId = 5; // "SelectedPoint", id: "SelectionAttributes.SelectedPoint", type: Int32
			public const int MultipleSelectedPointId = 6; // "MultipleSelectedPoint", id: "SelectionAttributes.MultipleSelectedPoint", type: Int32[]
			public const int MultipleSelectedSeriesId = 7; // "MultipleSelectedSeries", id: "SelectionAttributes.MultipleSelectedSeries", type: Int32[]

		}
		#endregion
		// containers of nested property managers
		private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection NestedContainers()
		{
			// A new collection is built on each call, so it reflects the current attributes field.
			// Attributes is the only nested container and sits at slot 0.
			var parent = new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(1);
			parent.Add((SysaVo.WinForms.Internal.IPropertyManagerContainer)this.attributes, 0);
			return parent;
		}
		#region PropertyManager override members
		/// <exclude />
		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, 
				bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Own state is written at (level, index) before the nested containers are written at
			// level + 1 from index 0. RestorePropertyManagers reads in this same order, so the two
			// methods must change together.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			// The out flags start false and are passed by ref to the nested pass, which is the
			// only place here where they can become true.
			isAnyPropertySet = isAnyPropertyDirty = false;
			NestedContainers().ResolveNestedProperties(ref propertyManager,
				savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}
		/// <exclude />
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		/// <exclude />
		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors ResolveNestedProperties: own state first, then the attributes container one
			// level deeper.
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			NestedContainers().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}
		/// <exclude />
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		/// <exclude />
		protected virtual void ResetDirty()
		{
			NestedContainers().ResetDirty(ref propertyManager);
		}
		/// <exclude />
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		/// <exclude />
		protected virtual void MakeSetDirty()
		{
			NestedContainers().MakeSetDirty(ref propertyManager);
		}
		/// <exclude />
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}
		#endregion
		/// <summary>
		/// Explicit interface members forward to the protected virtual versions, so a subclass can
		/// override persistence without reimplementing the interface.
		/// </summary>
		void SysaVo.WinForms.Internal.IPersistable.Save(SysaVo.WinForms.Internal.IPersistWriter writer)
		{
			Save(writer);
		}

		/// <exclude />
		[CLSCompliant(false)]
		protected virtual void Save(SysaVo.WinForms.Internal.IPersistWriter writer)
		{
			#region Stream out
			// Scalar properties and Attributes are written only when the property manager allows
			// it for this writer, but both index lists are written on every save, even when empty.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIds.AttributesId))
			writer.WriteObject("Attributes", attributes, typeof(PointAttributes));
			if (propertyManager.ShouldSerialize(writer, PropertyIds.EnabledId))
			writer.Write("Enabled", enabled);
			if (propertyManager.ShouldSerialize(writer, PropertyIds.AllowMultipleId))
			writer.Write("AllowMultiple", allowMultiple);
			if (propertyManager.ShouldSerialize(writer, PropertyIds.SelectSeriesId))
			writer.Write("SelectSeries", selectSeries);
			if (propertyManager.ShouldSerialize(writer, PropertyIds.SelectedSeriesId))
			writer.Write("SelectedSeries", selectedSeries);
			if (propertyManager.ShouldSerialize(writer, PropertyIds.SelectedPointId))
			writer.Write("SelectedPoint", selectedPoint);
			writer.WriteCollection("MultipleSelectedPoint", multipleSelectedPoint, typeof(List<int>), typeof(int));
			writer.WriteCollection("MultipleSelectedSeries", multipleSelectedSeries, typeof(List<int>), typeof(int));
			#endregion
		}
		
		void SysaVo.WinForms.Internal.IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader)
		{
			Load(reader);
		}

		/// <exclude />
		[CLSCompliant(false)]
		protected virtual void Load(SysaVo.WinForms.Internal.IPersistReader reader)
		{
			#region Stream in
			propertyManager.Load(reader);
			// Without KeepOldValues the load is full, and every property not found in the stream
			// is reset to its default (false, -1 or a new empty list). With KeepOldValues, missing
			// entries leave current values alone, so an already selected point 4 stays 4.
			bool fullLoad = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0);
			bool read = false;

			if (propertyManager.ShouldSerialize(reader, PropertyIds.AttributesId))
			{
				PointAttributes loadedAttributes = (PointAttributes)reader.ReadObject("Attributes", attributes, typeof(PointAttributes), out read);
				if (read)
					attributes = propertyManager.Set(loadedAttributes, PropertyIds.AttributesId);
			}
			// For Attributes the reset value passed is the type default, null, and the Attributes
			// getter builds a new default highlight when it finds null.
			if (fullLoad && !read)
				attributes = propertyManager.Reset(PropertyIds.AttributesId, default(PointAttributes));

			// read is cleared before each property, so a successful read of the previous property
			// cannot suppress the reset of this one.
			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.EnabledId))
			{
				bool loadedEnabled = false;
				read = reader.Read("Enabled", ref loadedEnabled);
				if (read)
					enabled = propertyManager.Set(loadedEnabled, PropertyIds.EnabledId);
			}
			if (fullLoad && !read)
				ResetEnabled();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.AllowMultipleId))
			{
				bool loadedAllowMultiple = false;
				read = reader.Read("AllowMultiple", ref loadedAllowMultiple);
				if (read)
					allowMultiple = propertyManager.Set(loadedAllowMultiple, PropertyIds.AllowMultipleId);
			}
			if (fullLoad && !read)
				ResetAllowMultiple();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.SelectSeriesId))
			{
				bool loadedSelectSeries = false;
				read = reader.Read("SelectSeries", ref loadedSelectSeries);
				if (read)
					selectSeries = propertyManager.Set(loadedSelectSeries, PropertyIds.SelectSeriesId);
			}
			if (fullLoad && !read)
				ResetSelectSeries();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.SelectedSeriesId))
			{
				int loadedSelectedSeries = 0;
				read = reader.Read("SelectedSeries", ref loadedSelectedSeries);
				if (read)
					selectedSeries = propertyManager.Set(loadedSelectedSeries, PropertyIds.SelectedSeriesId);
			}
			if (fullLoad && !read)
				ResetSelectedSeries();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.SelectedPointId))
			{
				int loadedSelectedPoint = 0;
				read = reader.Read("SelectedPoint", ref loadedSelectedPoint);
				if (read)
					selectedPoint = propertyManager.Set(loadedSelectedPoint, PropertyIds.SelectedPointId);
			}
			if (fullLoad && !read)
				ResetSelectedPoint();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.MultipleSelectedPointId))
			{
				// The two lists are loaded independently. The stream must keep them the same
				// length, because entry i of each list together forms one selected item.
				List<int> loadedPoints = (List<int>)reader.ReadCollection("MultipleSelectedPoint", multipleSelectedPoint, typeof(List<int>), typeof(int), out read);
				if (read)
					multipleSelectedPoint = loadedPoints;
			}
			if (fullLoad && !read)
				multipleSelectedPoint = new List<int>();

			read = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIds.MultipleSelectedSeriesId))
			{
				List<int> loadedSeries = (List<int>)reader.ReadCollection("MultipleSelectedSeries", multipleSelectedSeries, typeof(List<int>), typeof(int), out read);
				if (read)
					multipleSelectedSeries = loadedSeries;
			}
			if (fullLoad && !read)
				multipleSelectedSeries = new List<int>();
			#endregion
		}

		/// <summary>
		/// These private ShouldSerializeX methods and the public ResetX methods follow the .NET
		/// designer convention that lets the Properties window and code serializer ask whether a
		/// property is set and reset it.
		/// </summary>
		private bool ShouldSerializeEnabled()
		{
			return propertyManager.IsSet(PropertyIds.EnabledId);
		}
		/// <summary>
		/// Resets the Enabled property to its default value.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetEnabled()
		{
			// The reset value false matches the DefaultValue attribute on Enabled and the
			// constructor's initial value.
			enabled = propertyManager.Reset(PropertyIds.EnabledId, false);
		}

		private bool ShouldSerializeAllowMultiple()
		{
			return propertyManager.IsSet(PropertyIds.AllowMultipleId);
		}
		/// <summary>
		/// Resets the AllowMultiple property to its default value.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetAllowMultiple()
		{
			allowMultiple = propertyManager.Reset(PropertyIds.AllowMultipleId, false);
		}

		private bool ShouldSerializeSelectSeries()
		{
			return propertyManager.IsSet(PropertyIds.SelectSeriesId);
		}
		/// <summary>
		/// Resets the SelectSeries property to its default value.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSelectSeries()
		{
			selectSeries = propertyManager.Reset(PropertyIds.SelectSeriesId, false);
		}

		private bool ShouldSerializeSelectedSeries()
		{
			return propertyManager.IsSet(PropertyIds.SelectedSeriesId);
		}
		/// <summary>
		/// Resets the SelectedSeries property to its default value.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSelectedSeries()
		{
			// -1 means no series is selected. It is the same sentinel the constructor uses and
			// ClearSelection tests.
			selectedSeries = propertyManager.Reset(PropertyIds.SelectedSeriesId, -1);
		}

		private bool ShouldSerializeSelectedPoint()
		{
			return propertyManager.IsSet(PropertyIds.SelectedPointId);
		}
		/// <summary>
		/// Resets the SelectedPoint property to its default value.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSelectedPoint()
		{
			// -1 for the point is what IsAnySelected checks, so resetting the point alone makes
			// the chart report no selection.
			selectedPoint = propertyManager.Reset(PropertyIds.SelectedPointId, -1);
		}

		#endregion


		#region Construction/destruction
		/// <exclude />
		public SelectionAttributes(IAmbient ambient)
		{
			// Both indices start at the -1 sentinel, and both lists start empty, so
			// MatchesSelection and Select can index them without null checks.
			selectedPoint = selectedSeries = -1;
			#region Instance initialization
			// attributes stays null here and is created on first access of Attributes with this
			// ambient.
			this.ambient = ambient;
			enabled = false;
			allowMultiple = false;
			multipleSelectedSeries = new List<int>();
			multipleSelectedPoint = new List<int>();
			#endregion
		}

		/// <exclude />
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			#region Set ambient
			// Only this object's reference is replaced; an Attributes object already created keeps
			// the ambient it was given in its getter.
			this.ambient = ambient;
			#endregion

		}
		#endregion

		internal bool MatchesSelection(int series, int point)
		{
			#region Check if item is selected
			// While selection is disabled nothing counts as selected, even if indices remain from
			// before it was turned off.
			if (!enabled)
				return false;
			// In multiple mode the single selectedPoint/selectedSeries pair is ignored and only
			// the parallel lists are checked. They must have equal length, since index i is read
			// from both.
			if (allowMultiple)
			{
				for (int i = 0; i < multipleSelectedSeries.Count; i++)
				{
					// With SelectSeries false any series matches, so a listed point index counts
					// in every series. For example, with series [0,2] and points [5,7], series 1
					// point 7 matches; with SelectSeries true it does not, because 2 is not 1.
					if ((!selectSeries || multipleSelectedSeries[i] == series) && multipleSelectedPoint[i] == point)
						return true;
				}
				return false;
			}
			// In single mode the point must match first, and the series is compared only when
			// SelectSeries is on.
			if (selectedPoint != point)
				return false;
			return !selectSeries || selectedSeries == series;
			#endregion

		}

		/// <summary>
		/// Only the point index is tested, so a pair with series -1 and a valid point still counts
		/// as a selection.
		/// </summary>
		internal bool IsAnySelected { get { return selectedPoint != -1; } }

		/// <summary>
		/// Returns true when the hit changed the selection. Non-left buttons and disabled selection
		/// return false without touching any state.
		/// </summary>
		internal bool HandleMouseHit(HitTestEventArgs e)
		{
			#region Select item
			if (e.Button == MouseButtons.Left)
			{
				if (enabled)
				{
					// HitElement is recorded for every left click while selection is enabled,
					// including hit types that change nothing. It is null when the context is not
					// an IHitTestElement.
					HitElement = e.Context as IHitTestElement;
					switch (e.HitType)
					{
					case HitType.Background:
					case HitType.BackgroundAllSeries:
					case HitType.InsideArea:
						// A background hit clears only when something is selected, so clicking
						// empty space with nothing selected raises no event and returns false.
						if (IsAnySelected)
						{
							ClearSelection();
							return true;
						}
						break;
					case HitType.Between:
					case HitType.Point:
						// Between hits are treated like point hits, and Select decides whether
						// anything changed.
						return Select(e.Series, e.Point);
					}
				}
			}
			return false;
			#endregion
		}

		#region Definitions
		/// <exclude />
		internal bool HasEvent { get { return selectionChanged != null; } }

		#endregion
		#region Implicit implementation of IItemSelectionProvider
		/// <summary>
		/// Occurs when the selection changes.
		/// </summary>
		public event System.EventHandler SelectionChanged
		{
			add
			{
				// Handlers are kept in the private field, so HasEvent and RaiseSelectionChanged
				// can test it for null.
				selectionChanged += value;
			}
			remove
			{
				selectionChanged -= value;
			}
		}

		/// <summary>
		/// The selected item is the boxed point index, which is -1 when nothing is selected.
		/// </summary>
		object SysaVo.WinForms.Internal.IItemSelectionProvider.SelectedItem { get { return selectedPoint; } }

		SysaVo.WinForms.Internal.IIndexableEnumerable<System.ComponentModel.PropertyDescriptor> SysaVo.WinForms.Internal.IItemSelectionProvider.GetItemProperties()
		{
			// An empty descriptor array is returned, so users of this interface see no item
			// properties.
			return SysaVo.WinForms.Internal.IndexableEnumerable<System.ComponentModel.PropertyDescriptor>.FromArray(new PropertyDescriptor[0]);
		}
		#endregion

		#region Simple properties, collections and objects
		/// <summary>
		/// 6 and 7 are the PropertyIds of the two index-list properties, and propertyNames gives
		/// the names in id order.
		/// </summary>
		private SysaVo.WinForms.Internal.PropertyManager propertyManager = new SysaVo.WinForms.Internal.PropertyManager(propertyNames, new int[] { 6, 7 });
		private PointAttributes attributes;
		private IAmbient ambient;
		private bool enabled;
		private bool allowMultiple;
		private bool selectSeries;
		private int selectedSeries;
		private int selectedPoint;
		/// <summary>
		/// The two lists are parallel: entry i of each names one selected item, so every change
		/// adds to or clears both.
		/// </summary>
		private List<int> multipleSelectedSeries;
		private List<int> multipleSelectedPoint;

		private System.EventHandler selectionChanged;
		private IHitTestElement hitElement;
		#endregion
		#region Internal methods
		/// <summary>
		/// The binding position is synced first, then a repaint is requested, then handlers run, so
		/// handlers see the binding managers already moved.
		/// </summary>
		private void RaiseSelectionChanged()
		{
			#region Selection changed event
			// The selected point index becomes the binding manager position.
			SyncBindingPosition(selectedPoint);
			ambient.Repaint(RepaintFlags.Invalidate);
			if (selectionChanged != null)
				selectionChanged(this, EventArgs.Empty);
			#endregion
		}

		/// <summary>
		/// Conditional drops calls from code compiled without CLIENT. The #define at the top of
		/// this file keeps the call in RaiseSelectionChanged.
		/// </summary>
		[Conditional("CLIENT")]
		internal void SyncBindingPosition(int position)
		{
			#region Set binding manager position
			// ambient must be a Control here. The lookups use the control itself as data source,
			// with the data member names All, Current and CurrentDetail.
			Control ctrl = (Control)ambient;
			// A chart on no form has no binding context, and nothing is bound to follow it.
			if (ctrl.BindingContext == null)
				return;
			// set binding manager.
			if (ctrl.BindingContext.Contains(ctrl, "All"))
			{
				// After ClearSelection the position passed here is -1.
				BindingManagerBase managerBase = ctrl.BindingContext[ctrl, "All"];
				if (managerBase != null)
					managerBase.Position = position;
			}
			if (ctrl.BindingContext.Contains(ctrl, "Current"))
			{
				// Current and CurrentDetail are only refreshed, not repositioned, so controls
				// bound to them re-read their values.
				CurrencyManager currencyManager = ctrl.BindingContext[ctrl, "Current"] as CurrencyManager;
				if (currencyManager != null)
					currencyManager.Refresh();
			}
			if (ctrl.BindingContext.Contains(ctrl, "CurrentDetail"))
			{
				CurrencyManager detailManager = ctrl.BindingContext[ctrl, "CurrentDetail"] as CurrencyManager;
				if (detailManager != null)
					detailManager.Refresh();
			}
			#endregion

		}
		#endregion


		#region Properties
		#region Unprefixed external property side
		/// <summary>
		/// Determines whether selection is enabled for this control.
		/// </summary>
		[DefaultValue(false)]
		public bool Enabled
		{
			get
			{
				#region Getter
				return enabled;
				#endregion
			}
		
			set
			{
				#region Setter
				// The result of propertyManager.Set is stored, and ShouldSerializeEnabled asks the
				// same manager through IsSet.
				enabled = propertyManager.Set(value, PropertyIds.EnabledId);
				#endregion
			}
		}

		/// <summary>
		/// Determines multiple selections may be selected.
		/// </summary>
		[DefaultValue(false)]
		public bool AllowMultiple
		{
			get
			{
				#region Getter
				return allowMultiple;
				#endregion
			}
		
			set
			{
				#region Setter
				// Only an actual change of mode empties both lists. The single selected pair is
				// kept, and no SelectionChanged is raised.
				if (allowMultiple != value)
				{
					allowMultiple = propertyManager.Set(value, PropertyIds.AllowMultipleId);
					multipleSelectedSeries.Clear();
					multipleSelectedPoint.Clear();
				}
				#endregion
			}
		}

		/// <summary>
		/// When multiple selection is used, contains indices pair of all selected series (for @see AllowMultiple).
		/// </summary>
		public IList<int> MultipleSelectedSeries
		{
			get
			{
				#region Getter
				// The live list is returned. A caller that adds to it must add to
				// MultipleSelectedPoint at the same index to keep the pairs aligned.
				return multipleSelectedSeries;
				#endregion
			}
		}

		/// <summary>
		/// When multiple selection is used, contains indices pair of all selected points (for @see AllowMultiple).
		/// </summary>
		public IList<int> MultipleSelectedPoint
		{
			get
			{
				#region Getter
				return multipleSelectedPoint;
				#endregion
			}
		}

		/// <summary>
		/// Determines whether selection matches the series as well as the point.
		/// </summary>
		[DefaultValue(false)]
		public bool SelectSeries
		{
			get
			{
				#region Getter
				return selectSeries;
				#endregion
			}
		
			set
			{
				#region Setter
				selectSeries = propertyManager.Set(value, PropertyIds.SelectSeriesId);
				#endregion
			}
		}

		/// <summary>
		/// When selection is used, contains index of series selected (for @see SelectSeries).
		/// </summary>
		[DefaultValue(-1)]
		public int SelectedSeries
		{
			get
			{
				#region Getter
				return selectedSeries;
				#endregion
			}
		
			// The setter is private, so the selected indices change only through Select and
			// ClearSelection here, or through Load, which assigns the fields directly.
			private set
			{
				#region Setter
				selectedSeries = propertyManager.Set(value, PropertyIds.SelectedSeriesId);
				#endregion
			}
		}

		/// <summary>
		/// When selection is used, contains index of point selected.
		/// </summary>
		[DefaultValue(-1)]
		public int SelectedPoint
		{
			get
			{
				#region Getter
				return selectedPoint;
				#endregion
			}
		
			private set
			{
				#region Setter
				selectedPoint = propertyManager.Set(value, PropertyIds.SelectedPointId);
				#endregion
			}
		}

		/// <summary>
		/// Specifies attributes of selected item.
		/// </summary>
		[Browsable(false), Category("Attributes"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), SysaVo.WinForms.Internal.XmlDescription("Chart.SelectionAttributes")]
		public PointAttributes Attributes
		{
			get
			{
				#region Getter
				// Builds the default highlight on first use: three IncrementNumericEffect entries
				// naming marker size, border width and label border width with amounts 2, 1 and 1,
				// plus a LightDownwardDiagonal hatch shown through FillMode.Pattern.
				if (attributes == null)
				{
					attributes = new PointAttributes();
					
					attributes.Effects.Add(new IncrementNumericEffect("MarkerSize", 2));
					attributes.Effects.Add(new IncrementNumericEffect("Border.Width", 1));
					attributes.Effects.Add(new IncrementNumericEffect("PointLabels.BorderWidth", 1));
					attributes.FillMode = FillMode.Pattern;
					attributes.Pattern = System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal;
					
					((IRequiresAmbient)attributes).SetAmbient(ambient);
				}
				return attributes;
				#endregion
			}
		}

		/// <summary>
		/// Reference to hit test object determining the last selected item.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IHitTestElement HitElement
		{
			get
			{
				#region Getter
				return hitElement;
				#endregion
			}
			private set
			{
				#region Setter
				hitElement = value;
				#endregion
			}
		}

		/// <summary>
		/// Volatile information about hit test point
		/// </summary>
		public HitType HitType
		{
			get
			{
				#region Getter
				// Reflects the element recorded by the last left click that HandleMouseHit
				// processed, and None before any.
				if (HitElement == null)
					return HitType.None;
				return HitElement.HitType;
				#endregion
			}
		}
		#endregion

		#endregion

		#region Methods
		/// <summary>
		/// Selects an item.
		/// </summary>
		/// <param name="series" type="int">Index of selected series</param>
		/// <param name="point" type="int">Index of selected point</param>
		/// <returns type="bool">Value indicating whether a new item became selected</returns>
		public bool Select(int series, int point)
		{
			#region User code
			// ret reports whether a new item became selected. It is true only when the single pair
			// changes and, in multiple mode, the pair was not already in the lists.
			bool ret = false, alreadySelected = false;
			if (allowMultiple)
			{
				// An index of -1 on either side empties the lists instead of adding, so -1 never
				// enters them.
				if (series == -1 || point == -1)
				{
					// reset list.
					multipleSelectedPoint.Clear();
					multipleSelectedSeries.Clear();
				}
				else
				{
					// A linear scan for duplicates keeps each (series, point) pair in the lists at
					// most once.
					for (int i = 0; i < multipleSelectedSeries.Count; i++)
					{
						if (multipleSelectedSeries[i] == series && multipleSelectedPoint[i] == point)
						{
							alreadySelected = true;
							break;
						}
					}
					if (!alreadySelected)
					{
						multipleSelectedSeries.Add(series);
						multipleSelectedPoint.Add(point);
					}
				}
			}

			// The single pair follows the latest Select call in both modes. For example, from
			// (0,3), Select(1,2) with (1,2) not listed adds it, sets the pair to (1,2), raises the
			// event and returns true; a second Select(1,2) changes nothing and returns false.
			if (selectedPoint != point || selectedSeries != series)
			{
				// Both indices are set before the event, so handlers and the binding sync read the
				// new pair.
				SelectedSeries = series;
				SelectedPoint = point;
				// make selection changed event...
				RaiseSelectionChanged();
				// If the pair was already listed but was not the current one, the event is still
				// raised but the result is false.
				ret = !alreadySelected;
			}
			return ret;
			#endregion
		}

		/// <summary>
		/// Clears current selection.
		/// </summary>
		public void ClearSelection()
		{
			#region User code
			// Clearing the lists raises no event by itself. The event fires only when the single
			// pair was not already -1/-1.
			if (multipleSelectedSeries.Count > 0)
			{
				multipleSelectedSeries.Clear();
				multipleSelectedPoint.Clear();
			}
			if (selectedSeries != -1 || selectedPoint != -1)
			{
				ResetSelectedSeries();
				ResetSelectedPoint();
				// make event...
				RaiseSelectionChanged();
			}
			#endregion
		}

		#endregion

		/// <summary>
		/// Each data extender's descriptors are wrapped with that extender's ordinal, and the
		/// provider's descriptors with the count of extenders. This matches SelectionRow's layout
		/// of extender items followed by the data item: with two extenders, their descriptors get
		/// indices 0 and 1 and the provider's get 2.
		/// </summary>
		internal PropertyDescriptor[] GetDataProperties(SysaVo.WinForms.Data.Internal.IDataProvider provider, ExtensionCollection extensions)
		{
			int nDataProperties = 0;
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			IDataExtenderX extender;
			foreach (object obj in extensions)
			{
				extender = obj as IDataExtenderX;
				if (extender != null)
				{
					foreach (PropertyDescriptor pd in extender.GetItemProperties())
						list.Add(new SelectionRow.SelectedDataItemDescriptor(pd, nDataProperties));
					// nDataProperties counts extenders, not descriptors, so it advances even for
					// an extender that has no properties.
					nDataProperties++;
				}
			}
			if (provider != null)
			{
				// When no extender contributed a descriptor, the provider's descriptors are added
				// unwrapped.
				if (list.Count == 0)
				{
					// no data extender is implemented..
					list.AddRange(provider.GetItemProperties());
				}
				else
				{
					foreach (PropertyDescriptor pd in provider.GetItemProperties())
						list.Add(new SelectionRow.SelectedDataItemDescriptor(pd, nDataProperties));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns the item itself when no extender is present; otherwise it returns a SelectionRow
		/// tagged with the current selectedPoint.
		/// </summary>
		internal object WrapDataItem(object item, SysaVo.WinForms.Data.Internal.IDataProvider provider, ExtensionCollection extensions)
		{
			List<object> dataObjects = new List<object>();
			if (extensions != null)
			{
				IDataExtenderX ext;
				foreach (object obj in extensions)
				{
					ext = obj as IDataExtenderX;
					if (ext != null)
						dataObjects.Add(ext.GetDataItem());
				}
			}
			if (dataObjects.Count != 0)
				return new SelectionRow(GetDataProperties(provider, extensions), selectedPoint, item, dataObjects.ToArray());
			return item;
		}

		internal class SelectionRow
		{
			private PropertyDescriptorCollection properties;
			private int pointIndex;
			private object[] values;

			/// <summary>
			/// values keeps the extender items in order and puts the data item last, at index
			/// extenderItems.Length. With a null data item, the extender array itself is used and
			/// nothing is appended.
			/// </summary>
			public SelectionRow(PropertyDescriptor[] descriptors, int pointIndex, object dataItem, object[] extenderItems)
			{
				properties = new PropertyDescriptorCollection(descriptors);
				this.pointIndex = pointIndex;
				if (dataItem != null)
				{
					values = new object[extenderItems.Length + 1];
					Array.Copy(extenderItems, values, extenderItems.Length);
					values[values.Length - 1] = dataItem;
				}
				else
					values = extenderItems;
			}

			public int GetPointIndex()
			{
				return pointIndex;
			}

			public object[] GetValues()
			{
				return values;
			}

			public class SelectedDataItemDescriptor : SysaVo.WinForms.Data.Internal.TypedPropertyDescriptor
			{
				private PropertyDescriptor underlyingDescriptor;
				private SysaVo.WinForms.Data.Internal.IDataBoundPropertyDescriptor dataBoundDescriptor;
				private int dataItemIndex;

				public SelectedDataItemDescriptor(PropertyDescriptor underlyingDescriptor, int dataItemIndex)
					: base(underlyingDescriptor.Name, underlyingDescriptor.PropertyType)
				{
					this.underlyingDescriptor = underlyingDescriptor;
					this.dataBoundDescriptor = underlyingDescriptor as SysaVo.WinForms.Data.Internal.IDataBoundPropertyDescriptor;
					this.dataItemIndex = dataItemIndex;
				}

				public override object GetValue(object component)
				{
					// The row slot at dataItemIndex holds the object the wrapped descriptor reads
					// from. A component that is not a SelectionRow, or a slot past the end (for
					// example provider properties when the data item was null), gives null.
					SelectionRow row = component as SelectionRow;
					object value = null;
					if (row != null && row.GetValues().Length > dataItemIndex)
					{
						value = row.GetValues()[dataItemIndex];
						value = underlyingDescriptor.GetValue(value);
					}
					return value;
				}

				public override string ToString()
				{
					return DisplayName;
				}
			}
		}
	}

	#endregion
}
#pragma warning restore 618, 612, 635, 628, 414
#pragma warning restore 1591
