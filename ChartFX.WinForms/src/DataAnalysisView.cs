/*
 * Holds a saved data-analysis setup (transformer, data fields, an optional drill-down child view
 * and parameters) and applies it to a Chart by clearing the chart's bindings, installing cloned
 * fields and a cloned transformer, and repainting. Data fields are resolved lazily, from the
 * parent view, from the ambient chart, or from a private consumer that reads the data source's
 * schema. Persistence goes through a PropertyManager that tracks which properties are set or
 * dirty, and Save and Load walk the same properties in the same order. Nested containers
 * (transformer, fields, drill-down view, parameters) are reached through ContainerManagers. An
 * undo/redo snapshot is taken around the chart's configure delegate, and clearing IsLoaded
 * restores the ambient chart from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal;


namespace ChartFX.WinForms
{
	/// <summary>
	/// SetAmbient must supply the owning chart before the chart fallbacks in DataSource and
	/// DataFields, or the restore in IsLoaded, can use it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class DataAnalysisView : SysaVo.WinForms.Internal.IPersistable, IRequiresAmbient, SysaVo.WinForms.Internal.IPropertyManagerContainer
	{
		/// <summary>
		/// The owning chart, reached through SetAmbient. It is cast both to Chart and to
		/// IDataFieldContainer, so the paths that use it need it to be both.
		/// </summary>
		private IAmbient ambient;
		/// <summary>
		/// Created lazily by Consumer. While it is null, the DataSource getter defers to the parent
		/// view or to the chart.
		/// </summary>
		private ContainerConsumer chartConsumer;
		private List<DataAnalysisViewParameter> parameters;
		private SysaVo.WinForms.Data.IDataAnalysisTransformer transformer;
		private DataAnalysisView drillDownView;
		/// <summary>
		/// A null or empty collection counts as unresolved, and the DataFields getter rebuilds it
		/// on the next read.
		/// </summary>
		private SysaVo.WinForms.Data.DataFieldCollection dataFields;
		private bool isLoaded;
		private string nameField;
		private string idField;
		/// <summary>
		/// Snapshot produced by ApplyConfiguration; the IsLoaded setter uses its Before state to
		/// roll the chart back.
		/// </summary>
		private UndoRedo.ChartState undoRedo;
		/// <summary>
		/// Positions in this array must match the constants in PropertyIndexes, because the manager
		/// addresses properties by index.
		/// </summary>
		private static readonly string[] propertyNames = new string[] { "Name", "Transformer", "DataFields", "DrillDownView", "Parameters", "IsLoaded", "ID", "FromGroup" };
		private SysaVo.WinForms.Internal.PropertyManager propertyManager = new PropertyManager(propertyNames, new int[] { 7 });

		public DataAnalysisView()
		{
			undoRedo = new UndoRedo.ChartState();
		}

		/// <summary>
		/// Data consumer with no binding control that forwards list-change notifications to its
		/// container and persists one extra property, Container, alongside the base consumer state.
		/// </summary>
		private class ContainerConsumer : SysaVo.WinForms.Data.DataConsumer, SysaVo.WinForms.Internal.IPropertyManagerContainer
		{
			private static readonly string[] propertyNames = new string[] { "Container" };
			private SysaVo.WinForms.Data.Internal.IDataFieldContainer container;

			public SysaVo.WinForms.Data.Internal.IDataFieldContainer GetContainer()
			{
				return container;
			}
			public void SetContainer(SysaVo.WinForms.Data.Internal.IDataFieldContainer value)
			{
				container = value;
			}

			private SysaVo.WinForms.Internal.PropertyManager propertyManager = new PropertyManager(propertyNames, new int[1]);

			public ContainerConsumer() { }
			public ContainerConsumer(SysaVo.WinForms.Data.Internal.IDataFieldContainer owner) 
			{
				SetContainer(owner);
			}
			protected override System.Windows.Forms.Control BindingControl
			{
				get { return null; }
			}
			protected override string DataMember
			{
				get { return String.Empty; }
			}
			/// <summary>
			/// With no container set, the change notification is dropped.
			/// </summary>
			protected override void OnDataChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
			{

				if (GetContainer() != null)
					GetContainer().InvalidateData(e);

			}
			protected override void OnReadData()
			{
				return;
			}

			private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection ContainerManagers
			{
				get { return null; }
			}
			/// <summary>
			/// The consumer's own manager is saved at this level and the base state one level
			/// deeper. The base's set/dirty results are then ORed with the consumer's own flags.
			/// </summary>
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				propertyManager.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
				isAnyPropertySet |= propertyManager.IsAnySet;
				isAnyPropertyDirty |= propertyManager.IsAnyDirty;
			}
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				propertyManager.RestoreFromState(savedPropertyManagers, level, index);
				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}
			protected override void ResetDirty()
			{
				base.ResetDirty();
				propertyManager.ResetDirty();
			}
			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();
				propertyManager.MakeSetDirty();
			}
			protected override void Save(SysaVo.WinForms.Internal.IPersistWriter writer)
			{
				base.Save(writer);
				propertyManager.Save(writer);
				writer.WriteObject("Container", GetContainer(), null);
			}
			protected override void Load(SysaVo.WinForms.Internal.IPersistReader reader)
			{
				base.Load(reader);
				propertyManager.Load(reader);
				// When style bit 1 is clear, a Container missing from the stream resets to null.
				// When it is set, the current container is kept.
				bool localDataSourceAllowed = ((int)reader.Style & 1) == 0;
				bool found = false;
				if (propertyManager.ShouldSerialize(reader, ContainerPropertyIndexes.Container)) {
					SysaVo.WinForms.Data.Internal.IDataFieldContainer loadedContainer = (SysaVo.WinForms.Data.Internal.IDataFieldContainer)reader.ReadObject("Container", GetContainer(), null, out found);
					if (found)
						SetContainer(loadedContainer);
				}
				if (localDataSourceAllowed && !found)
					SetContainer(null);
			}
			private static class ContainerPropertyIndexes
			{
				public const int Container = 0;
			}
		}
        /// <summary>
        /// Each constant is the position of its name in propertyNames, from Name = 0 to FromGroup =
        /// 7.
        /// </summary>
        private static class PropertyIndexes
        {
            public const int Name = 0;
            public const int Transformer = 1;
            public const int DataFields = 2;
            public const int DrillDownView = 3;
            public const int Parameters = 4;
            public const int IsLoaded = 5;
            public const int ID = 6;
            public const int FromGroup = 7;
        }

		/// <summary>
		/// The consumer is created bound to the ambient chart as its container. If the ambient is
		/// not an IDataFieldContainer, the container stays null and change forwarding does nothing.
		/// </summary>
		private SysaVo.WinForms.Data.DataConsumer Consumer
		{
			get
			{
				if (chartConsumer == null)
					chartConsumer = new ContainerConsumer(ambient as SysaVo.WinForms.Data.Internal.IDataFieldContainer);
				return chartConsumer;
			}
		}

		internal bool IsLoaded
		{
			get { return isLoaded; }
			set
			{
				// Only a true-to-false change with a Before snapshot restores the chart. Both
				// snapshots are then cleared, so a later false-to-false set does nothing.
				if (isLoaded && !value && undoRedo != null && undoRedo.Before != null)
				{
					UndoRedo.RestoreState((Chart)ambient, undoRedo);
					undoRedo.Before = null;
					undoRedo.After = null;
				}
				isLoaded = propertyManager.Set<bool>(value, PropertyIndexes.IsLoaded);
			}
		}

		internal bool HasOwnDataSource { get; set; }

		public DataAnalysisView Parent { get; private set; }

		internal bool FromGroup { get; set; }

		/// <summary>
		/// Builds a new collection of per-field clones, so edits to the result do not touch the
		/// source fields. An empty source gives an empty collection.
		/// </summary>
		private SysaVo.WinForms.Data.DataFieldCollection CloneDataFields(SysaVo.WinForms.Data.DataFieldCollection source)
		{
			SysaVo.WinForms.Data.DataFieldCollection result = new SysaVo.WinForms.Data.DataFieldCollection();
			foreach (SysaVo.WinForms.Data.DataField field in source)
				result.Add(DataFieldChartExtensions.CloneDataField(field));
			return result;
		}

		internal SysaVo.WinForms.Data.IDataAnalysisTransformer CloneTransformer(SysaVo.WinForms.Data.IDataAnalysisTransformer source)
		{
			return DataFieldChartExtensions.CloneDataAnalysisTransformer(source);
		}

		/// <summary>
		/// Replaces every sorting, grouping and pivoting entry with the field of the same ID in
		/// fields. For example, a sort on ID "Sales" taken from the view's fields ends up pointing
		/// at the "Sales" clone owned by the chart. Each ID must be resolvable in fields.
		/// </summary>
		private void RemapFields(SysaVo.WinForms.Data.IDataAnalysisTransformer target, SysaVo.WinForms.Data.DataFieldCollection fields)
		{
			for (int i = 0; i < target.Sorting.Count; i++)
				target.Sorting[i] = fields[target.Sorting[i].ID];
			for (int i = 0; i < target.Grouping.Count; i++)
				target.Grouping[i] = fields[target.Grouping[i].ID];
			for (int i = 0; i < target.Pivoting.Count; i++)
				target.Pivoting[i] = fields[target.Pivoting[i].ID];
		}

		protected virtual void OnLoaded()
		{
			if (Loaded != null)
				Loaded(this, EventArgs.Empty);
		}

		/// <summary>
		/// Binary and BinaryTemplate share one reader; XML parses with the current culture; any
		/// other value throws InvalidEnumArgumentException.
		/// </summary>
		internal static SysaVo.WinForms.Internal.IPersistReader CreateReader(FileFormat format, System.IO.Stream stream)
		{
			switch (format)
			{
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
					return new PersistBinaryRead(stream);
				case FileFormat.Xml:
					return new PersistXmlRead(stream, System.Globalization.CultureInfo.CurrentCulture);
				default:
					throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
		}

		/// <summary>
		/// Mirrors CreateReader, so a stream written with one format reads back with the same
		/// format.
		/// </summary>
		internal static SysaVo.WinForms.Internal.IPersistWriter CreateWriter(FileFormat format, System.IO.Stream stream)
		{
			switch (format)
			{
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
					return new PersistBinaryWrite(stream);
				case FileFormat.Xml:
					return new PersistXmlWrite(stream, System.Globalization.CultureInfo.CurrentCulture);
				default:
					throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
		}

		internal void ApplyToChart(Chart chart)
		{
			// Skipped while the chart is being serialized, so applying a view cannot change chart
			// state in the middle of a save or load.
			if (chart == null || chart.IsSerializing)
				return;
			// Set before anything else. A true value never triggers the restore branch in the
			// setter.
			IsLoaded = true;
			// Existing transformers, axis/series bindings and the selection are cleared so that
			// only this view's configuration drives the chart.
			chart.DataSourceSettings.Transformers.Clear();
			chart.AxisX.Bindings.Clear();
			chart.AllSeries.Bindings.Clear();
			chart.Selection.ClearSelection();
			foreach (SeriesAttributes series in chart.Series)
				series.Bindings.Clear();
			// The chart's data source is replaced only when the view resolves a non-null source
			// that differs from the current one.
			if (chart.DataSource != DataSource && DataSource != null)
				chart.DataSource = DataSource;
			chart.DataSourceSettings.DataFields.Clear();
			// The chart receives clones, so later edits to the chart's fields leave this view's
			// fields unchanged.
			chart.DataSourceSettings.DataFields.AddRange(CloneDataFields(DataFields));
			SysaVo.WinForms.Data.IDataAnalysisTransformer clonedTransformer = CloneTransformer(Transformer);
			// The fields must be added to the chart first, because the cloned transformer is
			// remapped onto the chart's own field objects by ID.
			RemapFields(clonedTransformer, chart.DataSourceSettings.DataFields);
			chart.DataSourceSettings.Transformers.Add(clonedTransformer);
			// Runs the configure delegate after the transformer is installed, so the delegate sees
			// the bound state. A Loaded handler then sees the chart after the repaint request.
			ApplyConfiguration(chart);
			chart.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataBind);
			OnLoaded();
		}

		/// <summary>
		/// Copies PropertyDescriptors onto each of this view's fields from the field in source with
		/// the same ID.
		/// </summary>
		internal void CopyPropertyDescriptors(SysaVo.WinForms.Data.DataFieldCollection source)
		{
			foreach (SysaVo.WinForms.Data.DataField field in DataFields)
				((IDataFieldEx)field).PropertyDescriptors = ((IDataFieldEx)source[field.ID]).PropertyDescriptors;
		}

		/// <summary>
		/// Creates an empty state when none exists, so every Save writes an undo section that
		/// LoadUndoState can read back.
		/// </summary>
		private void SaveUndoState(SysaVo.WinForms.Internal.IPersistWriter writer)
		{
			if (undoRedo == null)
				undoRedo = new UndoRedo.ChartState();
			undoRedo.Save(writer);
		}

		/// <summary>
		/// Writes isLoaded directly, bypassing the property setter, so no chart restore happens and
		/// the manager is not touched. This method never sets cancel.
		/// </summary>
		private void BeginLoad(SysaVo.WinForms.Internal.IPersistReader reader, ref bool cancel)
		{
			isLoaded = false;
		}

		/// <summary>
		/// Always reads the undo section, matching SaveUndoState at the end of Save.
		/// </summary>
		private void LoadUndoState(SysaVo.WinForms.Internal.IPersistReader reader)
		{
			if (undoRedo == null)
				undoRedo = new UndoRedo.ChartState();
			undoRedo.Load(reader);
		}

		public string Name
		{
			get { return nameField; }
			set { nameField = propertyManager.Set<string>(value, PropertyIndexes.Name); }
		}

		/// <summary>
		/// Falls back to Name when no ID has been set. Because Equals and GetHashCode use this
		/// value, two views with no ID but the same Name compare equal.
		/// </summary>
		public string ID
		{
			get { return idField ?? nameField; }
			set { idField = propertyManager.Set<string>(value, PropertyIndexes.ID); }
		}

		public SysaVo.WinForms.Data.IDataAnalysisTransformer Transformer
		{
			get
			{
				// The first read creates a default AnalysisDataTransformer and records it in the
				// manager as set.
				if (transformer == null)
					transformer = propertyManager.Set<SysaVo.WinForms.Data.IDataAnalysisTransformer>(new SysaVo.WinForms.Data.AnalysisDataTransformer(), PropertyIndexes.Transformer);
				return transformer;
			}
			internal set
			{
				transformer = propertyManager.Set<SysaVo.WinForms.Data.IDataAnalysisTransformer>(value, PropertyIndexes.Transformer);
				// Remaps the new transformer onto this view's fields. Reading DataFields here can
				// trigger field resolution first.
				RemapFields(transformer, DataFields);
			}
		}

		public object DataSource
		{
			get
			{
				// Order of lookup: the parent's source when this view has no source of its own;
				// then the ambient chart's source when no consumer exists; otherwise the
				// consumer's source, which may be null.
				if (Parent != null && (chartConsumer == null || chartConsumer.DataSource == null))
					return Parent.DataSource;
				if (chartConsumer == null && ambient != null)
					return ((Chart)ambient).DataSourceSettings.DataSource;
				return chartConsumer != null ? chartConsumer.DataSource : null;
			}
			set
			{
				// Setting a source creates the consumer and marks HasOwnDataSource. This stops
				// DataFields from copying the chart's fields.
				Consumer.DataSource = value;
				HasOwnDataSource = true;
			}
		}

		public SysaVo.WinForms.Data.DataFieldCollection DataFields
		{
			get
			{
				// Resolution order: clone the parent's fields; else clone the chart's fields when
				// the view has no source of its own; else use the consumer's fields. The
				// consumer's fields are filled from the data source schema if they are still
				// empty.
				if (dataFields == null || dataFields.Count == 0)
				{
					if (Parent != null)
						dataFields = CloneDataFields(Parent.DataFields);
					else
					{
						if (ambient != null && !HasOwnDataSource)
							dataFields = CloneDataFields(((SysaVo.WinForms.Data.Internal.IDataFieldContainer)ambient).DataFields);
						if (dataFields == null || dataFields.Count == 0)
						{
							object dataSource = DataSource;
							// The schema is read only when the consumer has no fields yet, so
							// repeated reads do not refill it.
							if (dataSource != null && Consumer.DataFields.Count == 0)
							{
								Consumer.DataSource = dataSource;
								Consumer.FillFromSchema();
							}
							// This path keeps the consumer's collection itself rather than a
							// clone.
							dataFields = Consumer.DataFields;
						}
					}
					// After every rebuild, the transformer is repointed at the new field objects.
					RemapFields(Transformer, dataFields);
				}
				return dataFields;
			}
			internal set
			{
				// Stores a clone without remapping the transformer and without recording the
				// property in the manager.
				dataFields = CloneDataFields(value);
			}
		}

		public DataAnalysisView DrillDownView
		{
			get { return drillDownView; }
			set
			{
				drillDownView = propertyManager.Set<DataAnalysisView>(value, PropertyIndexes.DrillDownView);
				// Links the child back to this view, so the child inherits DataSource and
				// DataFields whenever it has none of its own.
				if (drillDownView != null)
					drillDownView.Parent = this;
			}
		}

		public List<DataAnalysisViewParameter> Parameters
		{
			get
			{
				// Created on first read, so callers always get a list. The persisted field can
				// stay null until then.
				if (parameters == null)
					parameters = new List<DataAnalysisViewParameter>();
				return parameters;
			}
		}

		public event EventHandler Loaded;

		public override string ToString()
		{
			// When Name is null, ID can only yield the stored ID, because its fallback to Name is
			// also null. With neither set, the result is an empty string.
			return Name ?? ID ?? string.Empty;
		}

		public override bool Equals(object obj)
		{
			DataAnalysisView other = obj as DataAnalysisView;
			if (other == null)
				return false;
			// A null ID (no ID and no Name) equals only another view with a null ID.
			if (ID == null)
				return other.ID == null;
			return ID.Equals(other.ID);
		}

		public override int GetHashCode()
		{
			return ID == null ? 0 : ID.GetHashCode();
		}

		public void Export(FileFormat format, System.IO.Stream stream)
		{
			// The writer is disposed by the using block once the container has been saved.
			using (SysaVo.WinForms.Internal.IPersistWriter writer = CreateWriter(format, stream))
			{
				writer.Start(this, "DataAnalysisView");
				writer.FileContents = 33357823;
				// SaveContainer walks this object's property managers and ends up calling Save
				// below.
				PropertyManager.SaveContainer(this, writer, false);
			}
		}

		public void Import(FileFormat format, System.IO.Stream stream)
		{
			using (SysaVo.WinForms.Internal.IPersistReader reader = CreateReader(format, stream))
			{
				// Registers the data-field assembly so that field and transformer types stored in
				// the stream can be resolved. The stream is then read into this instance rather
				// than into a new object.
				reader.AddAssemblyReference(typeof(SysaVo.WinForms.Data.DataField).Assembly.GetName());
				reader.Start(this, "DataAnalysisView");
				bool found;
				reader.ReadObject("Container", this, typeof(DataAnalysisView), out found);
			}
		}

		private void ApplyConfiguration(Chart chart)
		{
			// Without a configure delegate, no snapshot is taken and undoRedo stays as it was.
			if (chart.ConfigureChartViewDelegate == null)
				return;
			// Some content flags are masked out of the chart's template contents, and the
			// remaining flags are captured in the snapshot.
			FileContents contents = chart.TemplateContents & ~(FileContents)0x480000;
			System.IO.Stream stateStream;
			// The before-state is captured, then the delegate runs, then CreateState builds a
			// snapshot from the before-state and the chart's current state. A null result keeps
			// the previous undoRedo.
			byte[] stateData = UndoRedo.SaveState(chart, contents, out stateStream);
			chart.ConfigureChartViewDelegate(chart, this);
			UndoRedo.ChartState state = UndoRedo.CreateState(chart, contents, stateStream, stateData, false);
			if (state != null)
				undoRedo = state;
			// The stream handed out by SaveState is closed here, after CreateState has used it.
			stateStream.Close();
			stateStream.Dispose();
		}

        #region IRequiresAmbient Members
        void ChartFX.WinForms.Internal.IRequiresAmbient.SetAmbient(ChartFX.WinForms.Internal.IAmbient ambient)
        {
            this.ambient = ambient;
            // An existing consumer is repointed too, so change notifications follow the new owner.
            if (chartConsumer != null)
                chartConsumer.SetContainer(ambient as SysaVo.WinForms.Data.Internal.IDataFieldContainer);
        }
        #endregion

        private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection ContainerManagers {
            get {
                // Built fresh on each access from the raw fields. Unresolved members are passed as
                // they are, and the parameter list is wrapped as a collection container.
                PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(4);
                containers.Add(transformer as IPropertyManagerContainer, PropertyIndexes.Transformer);
                containers.Add(dataFields, PropertyIndexes.DataFields);
                containers.Add(DrillDownView, PropertyIndexes.DrillDownView);
                containers.Add(new PropertyManager.CollectionContainer<DataAnalysisViewParameter>(parameters), PropertyIndexes.Parameters);
                return containers;
            }
        }
		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This view's manager is saved at the given level, and its nested containers at level
			// + 1 starting at index 0. The flags start false and are accumulated through the
			// nested call.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;
			ContainerManagers.ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			this.ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}
		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Must mirror ResolveNestedProperties in level and index, so the saved managers are
			// restored to the same objects.
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			ContainerManagers.RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			this.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}
		protected virtual void ResetDirty()
		{
			// Applies the reset to this manager and to every nested container from
			// ContainerManagers.
			ContainerManagers.ResetDirty(ref propertyManager);
		}
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.ResetDirty()
		{
			this.ResetDirty();
		}
		protected virtual void MakeSetDirty()
		{
			// Marks this manager and every nested container's manager as set-dirty through
			// ContainerManagers.
			ContainerManagers.MakeSetDirty(ref propertyManager);
		}
		void SysaVo.WinForms.Internal.IPropertyManagerContainer.MakeSetDirty()
		{
			this.MakeSetDirty();
		}
		#region IPersistable Members
		void SysaVo.WinForms.Internal.IPersistable.Save(SysaVo.WinForms.Internal.IPersistWriter writer)
		{
			this.Save(writer);
		}
		/// <summary>Saves the object state.</summary>
		/// <param name="writer">The writer.</param>
		[CLSCompliant(false)]
		protected virtual void Save(SysaVo.WinForms.Internal.IPersistWriter writer)
		{
			// The write order here must match the read order in Load: Name, Transformer,
			// DataFields, DrillDownView, Parameters, IsLoaded, ID, FromGroup, and then the undo
			// state.
			propertyManager.Save(writer);
			// When style bit 2 is set, the cached undo state carries the loaded state, so IsLoaded
			// is not written.
			bool includeCachedUndoRedo = ((int)writer.Style & 2) != 0;
			FileContents contents = (FileContents)writer.FileContents;
			if (propertyManager.ShouldSerialize(writer, PropertyIndexes.Name))
                writer.Write("Name", nameField);
			// The transformer and the data fields are written only when the contents include
			// DataBind.
			if ((contents & FileContents.DataBind) != 0)
			{
				if (propertyManager.ShouldSerialize(writer, PropertyIndexes.Transformer))
					writer.WriteObject("Transformer", transformer, null);
				if (propertyManager.ShouldSerialize(writer, PropertyIndexes.DataFields))
					writer.WriteCollection("DataFields", dataFields, typeof(SysaVo.WinForms.Data.DataFieldCollection), null);
			}
			if (propertyManager.ShouldSerialize(writer, PropertyIndexes.DrillDownView))
				writer.WriteObject("DrillDownView", DrillDownView, typeof(DataAnalysisView));
			if (propertyManager.ShouldSerialize(writer, PropertyIndexes.Parameters))
				writer.WriteCollection("Parameters", parameters, typeof(List<DataAnalysisViewParameter>), null);
			if (!includeCachedUndoRedo)
			{
				if (propertyManager.ShouldSerialize(writer, PropertyIndexes.IsLoaded))
					writer.Write("IsLoaded", isLoaded);
			}
			if (propertyManager.ShouldSerialize(writer, PropertyIndexes.ID))
                writer.Write("ID", idField);

			// Written on every save, without a manager check.
			writer.Write("FromGroup", FromGroup);
			// The undo snapshot goes last, matching LoadUndoState at the end of Load.
			SaveUndoState(writer);
		}
		void SysaVo.WinForms.Internal.IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader)
		{
			this.Load(reader);
		}

		/// <summary>Loads the object.</summary>
		/// <param name="reader">The reader.</param>
		[CLSCompliant(false)]
		protected virtual void Load(SysaVo.WinForms.Internal.IPersistReader reader)
		{
			bool cancel = false;
			// Clears isLoaded before anything is read.
			BeginLoad(reader, ref cancel);
			if (cancel)
				return;
            propertyManager.Load(reader);
            bool includeCachedUndoRedo = ((int)reader.Style & 2) != 0;
            // Every property below follows the same rule: read it when the manager says it was
            // saved. If it is missing and style bit 1 is clear, reset it to its default; otherwise
            // keep the current value.
            bool localDataSourceAllowed = ((int)reader.Style & 1) == 0;
            FileContents contents = (FileContents)reader.FileContents;
            bool found = false;

            if (propertyManager.ShouldSerialize(reader, PropertyIndexes.Name))
            {
                string name = null;
                found = reader.Read("Name", ref name);
                if (found)
                    nameField = propertyManager.Set<string>(name, PropertyIndexes.Name);
            }
            if (localDataSourceAllowed && !found)
                ResetName();

			if ((contents & FileContents.DataBind) != 0)
			{
				// found is cleared before each property, so a hit on an earlier property cannot
				// suppress a later reset.
				found = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndexes.Transformer))
				{
					SysaVo.WinForms.Data.IDataAnalysisTransformer loadedTransformer = (SysaVo.WinForms.Data.IDataAnalysisTransformer)reader.ReadObject("Transformer", transformer, null, out found);
					if (found)
						transformer = propertyManager.Set<SysaVo.WinForms.Data.IDataAnalysisTransformer>(loadedTransformer, PropertyIndexes.Transformer);
				}
				if (localDataSourceAllowed && !found)
					transformer = propertyManager.Reset<SysaVo.WinForms.Data.IDataAnalysisTransformer>(PropertyIndexes.Transformer, null);

				found = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndexes.DataFields))
				{
					SysaVo.WinForms.Data.DataFieldCollection loadedFields = (SysaVo.WinForms.Data.DataFieldCollection)reader.ReadCollection("DataFields", dataFields, typeof(SysaVo.WinForms.Data.DataFieldCollection), null, out found);
					if (found)
						dataFields = propertyManager.Set<SysaVo.WinForms.Data.DataFieldCollection>(loadedFields, PropertyIndexes.DataFields);
				}
				if (localDataSourceAllowed && !found)
					dataFields = propertyManager.Reset<SysaVo.WinForms.Data.DataFieldCollection>(PropertyIndexes.DataFields, null);
			}

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndexes.DrillDownView))
			{
				DataAnalysisView loadedView = (DataAnalysisView)reader.ReadObject("DrillDownView", DrillDownView, typeof(DataAnalysisView), out found);
				if (found)
					DrillDownView = propertyManager.Set<DataAnalysisView>(loadedView, PropertyIndexes.DrillDownView);
			}
			if (localDataSourceAllowed && !found)
				DrillDownView = propertyManager.Reset<DataAnalysisView>(PropertyIndexes.DrillDownView, null);

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndexes.Parameters))
			{
				List<DataAnalysisViewParameter> loadedParameters = (List<DataAnalysisViewParameter>)reader.ReadCollection("Parameters", parameters, typeof(List<DataAnalysisViewParameter>), null, out found);
				if (found)
					parameters = propertyManager.Set<List<DataAnalysisViewParameter>>(loadedParameters, PropertyIndexes.Parameters);
			}
			if (localDataSourceAllowed && !found)
				parameters = propertyManager.Reset<List<DataAnalysisViewParameter>>(PropertyIndexes.Parameters, null);

			// Read only when no cached undo state is included, mirroring Save.
			if (!includeCachedUndoRedo)
			{
				found = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndexes.IsLoaded))
				{
					bool loaded = false;
					found = reader.Read("IsLoaded", ref loaded);
					if (found)
						isLoaded = propertyManager.Set<bool>(loaded, PropertyIndexes.IsLoaded);
				}
				if (localDataSourceAllowed && !found)
					ResetIsLoaded();
			}

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndexes.ID))
			{
				string id = null;
				found = reader.Read("ID", ref id);
				if (found)
					idField = propertyManager.Set<string>(id, PropertyIndexes.ID);
			}
			if (localDataSourceAllowed && !found)
				ResetID();

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndexes.FromGroup))
			{
				bool fromGroup = false;
				found = reader.Read("FromGroup", ref fromGroup);
				// FromGroup is a plain property and is not recorded in the property manager.
				if (found)
					FromGroup = fromGroup;
			}
			if (localDataSourceAllowed && !found)
				FromGroup = false;

			LoadUndoState(reader);
		}
		#endregion

		#region ShouldSerialize and Reset methods
		/// <summary>
		/// These private ShouldSerialize methods follow the component-model naming convention. Each
		/// reports whether the manager has the property marked as set.
		/// </summary>
		private bool ShouldSerializeName() { return propertyManager.IsSet(PropertyIndexes.Name); }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[SysaVo.WinForms.Internal.HiddenAPI]
		public void ResetName() { nameField = propertyManager.Reset<string>(PropertyIndexes.Name, null); }
		private bool ShouldSerializeIsLoaded() { return propertyManager.IsSet(PropertyIndexes.IsLoaded); }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[SysaVo.WinForms.Internal.HiddenAPI]
		public void ResetIsLoaded() { isLoaded = propertyManager.Reset<bool>(PropertyIndexes.IsLoaded, false); }
		private bool ShouldSerializeID() { return propertyManager.IsSet(PropertyIndexes.ID); }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[SysaVo.WinForms.Internal.HiddenAPI]
		public void ResetID() { idField = propertyManager.Reset<string>(PropertyIndexes.ID, null); }
		#endregion


	}
}
