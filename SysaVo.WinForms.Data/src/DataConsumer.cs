/*
 * Turns an arbitrary DataSource into an IDataProvider, describes its columns with DataFields, and
 * runs the data through an ordered Transformers chain. The DataProvider getter builds the provider
 * lazily by checking the source's type, and the setter moves the change subscription and string
 * ambient from the old provider to the new one. ReadData wraps the subclass's OnReadData in
 * BeginUpdate/EndUpdate and the Working/Error flags. Subclasses call GetDataFields and then
 * GetItems, which caches the final sequence that GetItemCount and GetItemByIndex later index.
 * Edits pass through Validate and Format on an IUpdateableDataProvider, and persistence saves and
 * restores the two collections by PropertyManager index.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Internal;
using System.Globalization;
using System.Data;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
    public abstract class DataConsumer : IRequireStringAmbient,
        IAssignDataProvider, IDataFieldContainer,
        IPersistable, IUpdateableConsumer,
        IPropertyManagerContainer
    {
        /// <summary>
        /// The order matters: index 0 is DataFields and 1 is Transformers, the same as the
        /// PropertyIndex constants and the container order in GetPropertyManagerContainers.
        /// </summary>
        private static readonly string[] PropertyNames =
            new string[]{nameof(DataFields), nameof(Transformers)};

        /// <summary>
        /// Working is set during Load and during ReadData; Error is set when OnReadData throws and
        /// cleared at the start of the next read.
        /// </summary>
        [Flags]
        private enum InternalFlags
        {
            Working = 0x0001,
            IgnoreOnData = 0x0002,
            Error = 0x0004
        }

        private object m_dataSource = null;
        /// <summary>
        /// One delegate instance is shared by the provider and all transformers, so the -= in
        /// UnwireDataSource removes exactly what WireDataSource added.
        /// </summary>
        private ListChangedEventHandler
             m_dataChangedHandler;
        private InternalFlags m_internalFlags = 0;
        private PropertyManager Properties =
            new PropertyManager(PropertyNames);
        private IStringAmbient m_ambient;
        private IDataProvider m_dataProvider;
        private DataFieldCollection m_fields;
        private MonitoredCollection<IDataTransformer> m_transformers;
        /// <summary>
        /// The sequence produced by the last GetItems call. It is cleared whenever the provider
        /// changes or ReadData starts, and it is the only source for GetItemCount and
        /// GetItemByIndex.
        /// </summary>
        private IEnumerable m_items;
        /// <summary>
        /// Only assigned inside the transformers collection-change listener.
        /// </summary>
        private IDataAnalysisTransformer m_dataAnalysisTransformer;

        public DataConsumer()
        {
            m_dataChangedHandler = new ListChangedEventHandler(OnDataChanged);
        }

        /// <summary>
        /// A provider assigned later receives the ambient through the DataProvider setter, so the
        /// order of the two calls does not matter.
        /// </summary>
        void IRequireStringAmbient.SetAmbient(IStringAmbient ambient)
        {
            m_ambient = ambient;
            if (m_dataProvider != null)
                SetStringAmbient(m_dataProvider as IRequireStringAmbient,
                    m_ambient);
        }

        /// <summary>
        /// Providers that are not observable never raise DataChanged, so nothing is attached to
        /// them.
        /// </summary>
        private void UnwireDataSource()
        {
            IObservableDataProvider observableDataProvider =
                m_dataProvider as IObservableDataProvider;
            if (observableDataProvider != null)
                observableDataProvider.DataChanged -= m_dataChangedHandler;
        }

        private void WireDataSource()
        {
            IObservableDataProvider observableDataProvider =
                m_dataProvider as IObservableDataProvider;
            if (observableDataProvider != null)
                observableDataProvider.DataChanged += m_dataChangedHandler;
        }

        /// <summary>
        /// Marks the consumer as working for the length of Load; stop is left unchanged here, so
        /// Load always continues.
        /// </summary>
        private void BeforeLoad(IPersistReader reader, ref bool stop)
        {
            m_internalFlags |= InternalFlags.Working;
        }

        private void AfterLoad(IPersistReader reader)
        {
            if (m_transformers != null)
            {
                // Every restored transformer is subscribed to data changes, whatever its type.
                foreach (IDataTransformer transformer in m_transformers)
                    transformer.DataChanged += m_dataChangedHandler;
                // Hooks the restored collection so later additions get subscribed and the analysis
                // transformer is looked up again. The analysis transformer is updated only from
                // that listener.
                ListenToTransformersChanges();
            }
            // Makes this consumer the container of the loaded field collection.
            if (m_fields != null)
                m_fields.Container = this;
            m_internalFlags &= ~InternalFlags.Working;
        }

        private void ListenToTransformersChanges()
        {
            // On every change the listener rescans the whole collection for the first analysis
            // transformer, forwards the event to OnDataChanged, and subscribes the item that was
            // added or replaced.
            m_transformers.CollectionChanged += delegate(object sender, ListChangedEventArgs e)
            {
                foreach (IDataTransformer dataTransformer in m_transformers)
                {
                    IDataAnalysisTransformer analysisTransformer =
                        dataTransformer as IDataAnalysisTransformer;
                    if (analysisTransformer != null)
                    {
                        // The first match wins and the scan stops there. If no analysis
                        // transformer is present, the previously stored one is kept.
                        m_dataAnalysisTransformer = analysisTransformer;
                        m_dataAnalysisTransformer.ResolveReferences(m_fields);
                        break;
                    }
                }
                // Goes through the shared delegate, so the subclass's OnDataChanged sees
                // collection edits the same way it sees data changes.
                m_dataChangedHandler(sender, e);
                // Only ItemAdded and ItemChanged subscribe the entry at NewIndex, and a null entry
                // is skipped.
                if (e.ListChangedType == ListChangedType.ItemAdded ||
                    e.ListChangedType == ListChangedType.ItemChanged)
                    if (m_transformers[e.NewIndex] != null)
                        m_transformers[e.NewIndex].DataChanged += m_dataChangedHandler;
            };
        }

        protected IStringAmbient Ambient { get { return m_ambient; } }

        /// <summary>
        /// Callers pass the result of an "as" cast, so objects that do not need an ambient arrive
        /// as null and are ignored.
        /// </summary>
        private static void SetStringAmbient(IRequireStringAmbient requiresStringAmbient, IStringAmbient ambient)
        {
            if (requiresStringAmbient != null)
                requiresStringAmbient.SetAmbient(ambient);
        }

        /// <summary>
        /// An empty hook for subclasses. ReadData calls it before OnReadData and calls EndUpdate in
        /// a finally block, so the two always pair up once a provider exists.
        /// </summary>
        protected virtual void BeginUpdate()
        {
        }

        protected virtual void EndUpdate()
        {
        }

        protected abstract void OnReadData();

        protected void CreateProviderFromDataSource()
        {
            // Always rebuilds, unlike EnsureDataProvider, which builds only when no provider is
            // set yet.
            DataProvider = CreateProviderFromDataSource(m_dataSource);
        }

        protected void EnsureDataProvider()
        {
            if (m_dataProvider == null)
                DataProvider = CreateProviderFromDataSource(m_dataSource);
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so a source that implements
        /// several interfaces gets the earliest applicable provider. A null source, or one matching
        /// nothing, yields null.
        /// </summary>
        protected virtual IDataProvider CreateProviderFromDataSource(
            object dataSource)
        {
            if (dataSource == null)
                return null;
            IDataProvider provider = dataSource as IDataProvider;
            if (provider != null)
                return provider;
            Type dataSourceType = dataSource.GetType();
            // The queryable provider is created by name, so this code needs no direct reference
            // to LINQ query types; it is built into this assembly (031 with 030).
            Type implementsQueryable = dataSourceType.GetInterface("System.Linq.IQueryable");
            // The class is built by reflection from this assembly, using the consumer's namespace
            // plus "QueryableProvider". If creation returns something that is not an
            // IDataProvider, the "as" cast gives null.
            if (implementsQueryable != null)
            {
                var assembly = typeof(DataConsumer).Assembly;
                return assembly.CreateInstance(
                    typeof(DataConsumer).Namespace + Type.Delimiter +
                    "QueryableProvider", false, BindingFlags.CreateInstance,
                    null, new object[] { dataSource }, CultureInfo.CurrentCulture, null) as IDataProvider;
            }
            // Sources whose runtime type name begins with System.Linq.Enumerable are wrapped as
            // plain object sequences, before the interface checks below.
            if (dataSourceType.FullName.StartsWith("System.Linq.Enumerable"))
                return new ObjectProvider((IEnumerable)dataSource);
            IDataGroup dataGroup = dataSource as IDataGroup;
            if (dataGroup != null)
                return new DataGroupProvider(dataGroup);
            IDbDataAdapter dataAdapter = dataSource as IDbDataAdapter;
            // A SqlDataAdapter gets the SQL Server provider; any other IDbDataAdapter gets the
            // generic adapter provider.
            if (dataAdapter != null)
                if (dataAdapter is System.Data.SqlClient.SqlDataAdapter)
                    return SqlServerDataProvider.CreateFromDataSource(dataAdapter);
                else
                    return DbDataAdapterProvider.CreateFromDataSource(dataAdapter);
            DataSet dataSet = dataSource as DataSet;
            // Example: a DataSet with an empty DataMember and three tables is read from Tables[0].
            // With a DataMember set, it falls through to the binding manager or the IListSource
            // branch.
            if (dataSet != null && String.IsNullOrEmpty(DataMember) && dataSet.Tables.Count > 0)
                return new DataTableProvider(dataSet.Tables[0]);
            // A binding manager is used only when a binding control exists. If its BindingContext
            // is null, GetBindingManager returns null and the checks continue.
            if (BindingControl != null)
            {
                BindingManagerBase bindingManager = GetBindingManager(dataSource);
                if (bindingManager != null)
                    return new BindingManagerProvider(bindingManager);
            }
            // DataSet implements IListSource, so a DataSet with a DataMember and no binding
            // control ends up here, with DataMember picking the list.
            IListSource listSource = dataSource as IListSource;
            if (listSource != null)
                return new ListSourceProvider(listSource, DataMember);
            IDataReader dataReader = dataSource as IDataReader;
            if (dataReader != null)
                return new DataReaderProvider(dataReader);
            DataTable table = dataSource as DataTable;
            if (table != null)
                return new DataTableProvider(table);
            DataView view = dataSource as DataView;
            if (view != null)
                return new DataViewProvider(view);
            // The last resort: any remaining enumerable is read as objects. Anything else produces
            // no provider.
            IEnumerable enumerable = dataSource as IEnumerable;
            if (enumerable != null)
                return new ObjectProvider(enumerable);
            return null;
        }

        /// <summary>
        /// BindingContext's indexer returns the manager for the (source, DataMember) pair and
        /// creates one if it does not exist yet.
        /// </summary>
        private BindingManagerBase GetBindingManager(object dataSource)
        {
            BindingContext bindingContext = BindingControl.BindingContext;
            BindingManagerBase result = null;
            if (bindingContext != null && dataSource != null)
                result = bindingContext[dataSource, DataMember];
            return result;
        }

        protected abstract Control BindingControl { get; }
        protected abstract string DataMember { get; }

        /// <summary>
        /// Reading the property builds the provider on demand, so any caller of DataProvider may
        /// trigger source inspection.
        /// </summary>
        protected IDataProvider DataProvider
        {
            get
            {
                if (m_dataProvider == null)
                    CreateProviderFromDataSource();
                return m_dataProvider;
            }
            private set
            {
                // The old provider must be detached before the field is overwritten; after that
                // there is no reference left to remove the handler from.
                UnwireDataSource();
                m_dataProvider = value;
                // The cached items came from the old provider and must not be indexed after a
                // switch.
                m_items = null;
                SetStringAmbient(m_dataProvider as IRequireStringAmbient,
                    m_ambient);
                WireDataSource();
            }
        }

        IDataProvider IAssignDataProvider.DataProvider
        {
            set
            {
                DataProvider = value;
            }
        }

        void IDataFieldContainer.InvalidateData(ListChangedEventArgs e)
        {
            // Invalidation reported by the field collection takes the same OnDataChanged path as
            // provider events, with this consumer as the sender.
            OnDataChanged(this, e);
        }

        #region Public properties

        /// <summary>
        /// !EN IList or IListSource that will be used to create this data model. This property can be a <see cref="DataSet"/> or a <see cref="DataTable"/>.
        /// </summary>
        [NotifyParentProperty(true)]
        [AttributeProviderAttribute(typeof(IListSource))]
        [TypeConverter("System.Windows.Forms.Design.DataSourceConverter")]
        [Category("Data")]
        [DefaultValue(null)]        
        public virtual object DataSource
        {
            get { return m_dataSource; }
            set 
            {
                // Dropping the provider first detaches it, so the next DataProvider read rebuilds
                // from the new source.
                DataProvider = null;
                m_dataSource = value;
                SetStringAmbient(m_dataSource as IRequireStringAmbient,
                    m_ambient);
            }
        }

        /// <summary>
        /// !EN The <see cref="DataField"/> fields describing the data attached to this control.
        /// </summary>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(CollectionTypeConverter))]
        [Browsable(false)]
        public DataFieldCollection DataFields
        {
            get
            {
                // Created on first access and registered in Properties under index 0.
                if (m_fields == null)
                    m_fields = Properties.Set(new DataFieldCollection(this), 0);
                return m_fields;
            }
        }

        #region Transformers section
        /// <summary>
        /// !EN The Tranformers collection allows for an chain of ordered 
        /// <see cref="IDataTransformer">transformations</see> to be applied to 
        /// a <see cref="DataProvider"/>.
        /// </summary>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public Collection<IDataTransformer> Transformers
        {
            get
            {
                // The collection-change listener is attached exactly once, when the collection is
                // created here.
                if (m_transformers == null)
                {
                    m_transformers = new MonitoredCollection<IDataTransformer>();
                    ListenToTransformersChanges();
                }
                return m_transformers;
            }
        }

        /// <summary>
        /// If this is returning an object, it means that the first
        /// <see cref="IDataAnalysisTransformer">analysis transformer</see> 
        /// was found and it could be modified.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NotifyParentProperty(true)]
        public IDataAnalysisTransformer DataAnalysisTransformer
        {
            get { return m_dataAnalysisTransformer; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Fills the <see cref="DataFields"/> collection with information about 
        /// the data provider, including all available fields.
        /// </summary>
        public void FillFromSchema()
        {
            // Reading DataProvider may create the provider. With no source, nothing is filled.
            if (DataProvider != null)
                DataFields.FillFromSchema(DataProvider.GetItemProperties());
        }

        /// <summary>
        /// !EN Reads data from the data provider using the data field and transformer configurations provided.
        /// </summary>
        public void ReadData()
        {
            // Clearing first makes GetItemCount return -1 until OnReadData fills the cache again.
            // Without a provider the method returns before BeginUpdate, and no flags change.
            m_items = null;
            if (DataProvider == null)
                return;
            BeginUpdate();
            m_internalFlags |= InternalFlags.Working;
            // Cleared before each read so Error reflects only the latest attempt.
            m_internalFlags &= ~InternalFlags.Error;
            try
            {
                OnReadData();
            }
            catch
            {
                // Exceptions from OnReadData are not rethrown; subclasses learn of the failure
                // only through the Error property.
                m_internalFlags |= InternalFlags.Error;
            }
            finally
            {
                m_internalFlags &= ~InternalFlags.Working;
                EndUpdate();
            }
        }

        [Obsolete("Use ReadData")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReloadData()
        {
            ReadData();
        }

        protected bool Working
        {
            get { return (m_internalFlags & InternalFlags.Working) != 0; }
        }

        protected bool Error
        {
            get { return (m_internalFlags & InternalFlags.Error) != 0; }
        }

        protected abstract void OnDataChanged(object sender,
            ListChangedEventArgs e);

        protected DataFieldCollection GetDataFields()
        {
            return GetDataFields(false);
        }

        /// <summary>
        /// With an empty DataFields, the fields are filled from the schema, and with createNew a
        /// separate collection is filled so DataFields stays empty. Otherwise each existing field
        /// is rebound to current descriptors. Every transformer then adjusts the result in order.
        /// </summary>
        protected DataFieldCollection GetDataFields(bool createNew)
        {
            if (DataProvider == null)
                return null;
            ItemProperties properties = DataProvider.GetItemProperties();
            DataFieldCollection result = DataFields;
            if (result.Count == 0)
            {
                if (createNew)
                    result = new DataFieldCollection();
                result.FillFromSchema(properties);
            }
            else
            {
                foreach (DataField field in result)
                {
                    if (field.GetValueDelegate == null)
                    {
                        PropertyDescriptor temp = properties.Find(field.DataPath, true);
                        // When DataPath is not found, the field receives null. A CountDataField
                        // turns that into its constant descriptor of 1.
                        field.PropertyDescriptors = temp == null ? null : new PropertyDescriptor[] { temp };
                    }
                    else
                        field.PropertyDescriptors = new PropertyDescriptor[] 
                            { new DataField.GetValueDelegatePropertyDescriptor(
                                field.GetValueDelegate, field.ID, field.Type) };
                }
            }
            // Each transformer sees the fields as the previous one left them, so reordering
            // Transformers changes the outcome.
            if (m_transformers != null)
            {
                foreach (IDataTransformer transformer in m_transformers)
                    transformer.TransformDataFields(result, DataProvider);
            }
            return result;
        }

        protected IEnumerable GetItems(DataFieldCollection dataFields)
        {
            // The chain starts from the provider itself and each transformer wraps the previous
            // output. The final sequence is cached for the index-based readers.
            m_items = DataProvider;
            if (m_transformers != null)
            {
                foreach (IDataTransformer transformer in m_transformers)
                {
                    m_items = transformer.TransformItems(dataFields, m_items);
                }
            }
            return m_items;
        }

        /// <summary>
        /// Throws ArgumentException for a negative start or count. With transformers, every
        /// transformer gets the same start and count plus the previous result. A provider that is
        /// not random access is returned unsliced.
        /// </summary>
        protected IEnumerable GetItemRange(int startIndex,
            int count, bool getOnlyLeaves)
        {
            if (startIndex < 0)
                throw new ArgumentException("Item startIndex cannot be less than 0.");
            if (count < 0)
                throw new ArgumentException("Item range count cannot be less than 0.");
            IEnumerable result = DataProvider;
            if (m_transformers != null && m_transformers.Count > 0)
            {
                foreach (IDataTransformer transformer in m_transformers)
                {
                    result = transformer.TransformItemRange(startIndex,
                        count, result, getOnlyLeaves);
                }
            }
            else if (result is IRandomAccessDataProvider)
            {
                List<object> subset = new List<object>();
                IRandomAccessDataProvider vectorResult =
                    result as IRandomAccessDataProvider;
                // Example: Count 10, start 8, count 5 gives endIndex 13, clamped to 10, so items 8
                // and 9 are copied. A start at or beyond Count yields an empty list.
                int endIndex = startIndex + count;
                endIndex = endIndex > vectorResult.Count ? vectorResult.Count : endIndex;
                for (int index = startIndex; index < endIndex; index++)
                    subset.Add(vectorResult[index]);
                result = subset;
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when nothing is cached or the cached sequence is not indexable.
        /// </summary>
        protected int GetItemCount()
        {
            IIndexableEnumerable indexableResult =
                m_items as IIndexableEnumerable;
            if (indexableResult != null)
                return indexableResult.Count;
            else
                return -1;
        }

        protected object GetItemByIndex(int rowIndex, int columnIndex)
        {
            IIndexableEnumerable mutableResult =
                m_items as IIndexableEnumerable;
            if (mutableResult == null)
                return null;
            object obj = mutableResult[rowIndex];
            IColumnarDataGroup pivotResult = obj as IColumnarDataGroup;
            // The column wraps by PivotCount. Example: PivotCount 3 and column 7 read slot 1,
            // while column -2 gives -2 % 3 = -2, which Math.Max raises to 0.
            if (pivotResult != null && pivotResult.IsPivoted)
            {
                // Note that if the row was not pivoted, you end up returning this same
                // object.  This is so that you can always access it by the column,
                // regardless of whether it's pivoted.
                return pivotResult.GetData(Math.Max(columnIndex % pivotResult.PivotCount, 0));
            }
            else
                return obj;
        }

        /// <summary>
        /// !EN Returns an <see cref="IEnumerable"/> reference to the final items that this consumer represents.
        /// </summary>
        public IEnumerable GetDataItems()
        {
            // Re-resolves the fields and reruns every transformer, replacing the cached items used
            // by GetDataItem.
            return GetItems(GetDataFields());
        }

        public object GetDataItem(int rowIndex, int columnIndex)
        {
            // Reads only the cached items, so it returns null until GetItems has run through
            // ReadData or GetDataItems.
            return GetItemByIndex(rowIndex, columnIndex);
        }

        #region IUpdateableConsumer Members

        int IUpdateableConsumer.Insert(EditingDetailsCollection[] rows)
        {
            // Throws InvalidOperationException when the provider cannot edit. When inserting is
            // unsupported, the rows are left untouched and 0 is returned.
            var provider = EnsureEditingProvider();
            if (provider.InsertSupport == DataEditingCapability.None)
                return 0;
            foreach (EditingDetailsCollection row in rows)
            {
                // Each row is validated and then formatted before a single Insert call receives
                // the whole batch.
                provider.Validate(row);
                provider.Format(row);
            }
            return provider.Insert(rows);
        }

        bool IUpdateableConsumer.Update(EditingDetailsCollection key,
            EditingDetailsCollection updatedItems)
        {
            var provider = EnsureEditingProvider();
            if (provider.UpdateSupport == DataEditingCapability.None)
                return false;
            // Both the key and the new values are validated before either is formatted.
            provider.Validate(key);
            provider.Validate(updatedItems);
            provider.Format(key);
            provider.Format(updatedItems);
            return provider.Update(key, updatedItems);
        }

        bool IUpdateableConsumer.Delete(EditingDetailsCollection key)
        {
            var provider = EnsureEditingProvider();
            if (provider.DeleteSupport == DataEditingCapability.None)
                return false;
            provider.Validate(key);
            provider.Format(key);
            return provider.Delete(key);
        }

        private IUpdateableDataProvider EnsureEditingProvider()
        {
            var provider = DataProvider as IUpdateableDataProvider;
            if (provider == null)
                throw new InvalidOperationException(
                    "Given provider does not support editing.");
            return provider;
        }

        DataEditingCapability IUpdateableConsumer.DeleteSupport
        {
            // Reports None for a provider that cannot edit, unlike Delete, which throws in that
            // case.
            get
            {
                var provider =  DataProvider as IUpdateableDataProvider;
                if (provider != null)
                    return provider.DeleteSupport;
                return DataEditingCapability.None;
            }
        }

        DataEditingCapability IUpdateableConsumer.InsertSupport
        {
            get
            {
                var provider =  DataProvider as IUpdateableDataProvider;
                if (provider != null)
                    return provider.InsertSupport;
                return DataEditingCapability.None;
            }
        }

        DataEditingCapability IUpdateableConsumer.UpdateSupport
        {
            get
            {
                var provider =  DataProvider as IUpdateableDataProvider;
                if (provider != null)
                    return provider.UpdateSupport;
                return DataEditingCapability.None;
            }
        }

        #endregion

        #region PropertyManager Container

        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            // Positions 0 and 1 follow PropertyIndex. Either entry is null while its collection
            // has not been created.
            var containers = new PropertyManager.ContainerCollection(2);
            containers.Add(m_fields, 0);
            containers.Add(m_transformers, 1);
            return containers;
        }

        [CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers,
                                                       int level, int index,
                                                       bool reverseOperations,
                                                       out bool isAnyPropertySet,
                                                       out bool isAnyPropertyDirty)
        {
            // This consumer's state is written at its own level and index, and the child
            // collections follow at level + 1 from index 0. The out flags start false and the
            // children can only set them by ref.
            Properties.SaveState(savedPropertyManagers, level, index);
            isAnyPropertySet = false;
            isAnyPropertyDirty = false;
            GetPropertyManagerContainers().
                ResolveNestedProperties(ref Properties,
                    savedPropertyManagers, level + 1, 0, reverseOperations, 
                    ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        void IPropertyManagerContainer.ResolveNestedProperties(
            BinaryWriter savedPropertyManagers, int level, int index, 
            bool reverseOperations,
            out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations,
                out isAnyPropertySet, out isAnyPropertyDirty);
        }

        [CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers,
                                                       int level, int index,
                                                       bool reverseOperations)
        {
            // Reads in the same level and index order that ResolveNestedProperties wrote, so the
            // two must stay symmetric.
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            GetPropertyManagerContainers().
                RestorePropertyManagers(ref Properties,
                    savedPropertyManagers, level + 1, 0, reverseOperations);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(
            BinaryReader savedPropertyManagers, int level, int index, 
            bool reverseOperations)
        {
            RestorePropertyManagers(savedPropertyManagers, level, index,
                reverseOperations);
        }

        protected virtual void ResetDirty()
        {
            // Delegates to the containers, which also receive the consumer's own property manager.
            GetPropertyManagerContainers().ResetDirty(ref Properties);
        }

        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        protected virtual void MakeSetDirty()
        {
            GetPropertyManagerContainers().MakeSetDirty(ref Properties);
        }

        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }
        #endregion

        #region Persist methods
        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }

        [CLSCompliant(false)]
        protected virtual void Save(IPersistWriter writer)
        {
            bool stop = false;
            if (stop) return;

            // Resolve all saved nested properties
            Properties.Save(writer);

            if (Properties.ShouldSerialize(writer, PropertyIndex.DataFields))
                writer.WriteCollection("DataFields",
                    m_fields, typeof(DataFieldCollection), null);
            if (Properties.ShouldSerialize(writer, PropertyIndex.Transformers))
                writer.WriteCollection("Transformers",
                    m_transformers, typeof(MonitoredCollection<IDataTransformer>), null);
        }

        void IPersistable.Load(IPersistReader reader)
        {
            Load(reader);
        }

        [CLSCompliant(false)]
        protected virtual void Load(IPersistReader reader)
        {
            bool stop = false;
            // Sets Working until AfterLoad clears it at the end.
            BeforeLoad(reader, ref stop);
            if (stop) return;

            // Resolve all saved nested properties
            Properties.Load(reader);

            // Despite its name, this is true when the KeepOldValues style is absent. In that case, a
            // collection the reader did not supply is reset to its default.
            bool reseting = (reader.Style & PersistableStyle.KeepOldValues) == 0;
            bool isBiFlags = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.DataFields))
            {
                DataFieldCollection fields = (DataFieldCollection)
                    reader.ReadCollection("DataFields", m_fields,
                    typeof(DataFieldCollection), null, out isBiFlags);
                // A collection that the reader reports as read is registered under its index with
                // Set.
                if (isBiFlags)
                    m_fields = Properties.Set(fields, PropertyIndex.DataFields);
            }
            // When nothing was read and old values are not kept, the collection is reset to its
            // default through Properties.
            if (reseting && !isBiFlags)
                m_fields = Properties.Reset<DataFieldCollection>(
                    PropertyIndex.DataFields, null);

            // Cleared so the transformers decision does not inherit the result of the fields read.
            isBiFlags = false;
            if (Properties.ShouldSerialize(reader, PropertyIndex.Transformers))
            {
                MonitoredCollection<IDataTransformer> transformers =
                    (MonitoredCollection<IDataTransformer>)
                    reader.ReadCollection("Transformers", m_transformers,
                    typeof(MonitoredCollection<IDataTransformer>),
                    null, out isBiFlags);
                if (isBiFlags)
                    m_transformers = Properties.Set(transformers,
                        PropertyIndex.Transformers);
            }
            if (reseting && !isBiFlags)
                m_transformers =
                    Properties.Reset<MonitoredCollection<IDataTransformer>>(
                    PropertyIndex.Transformers, null);

            // Subscribes the restored transformers, reattaches the field container, and clears
            // Working.
            AfterLoad(reader);
        }

        #endregion

        /// <summary>
        /// Indexes into Properties; they must match the order of PropertyNames.
        /// </summary>
        private static class PropertyIndex
        {
            public const int DataFields = 0;
            public const int Transformers = 1;
        }
    }
}
