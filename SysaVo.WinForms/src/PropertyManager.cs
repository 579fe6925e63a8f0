/*
 * Tracks, for up to 64 properties of an owning object, which hold an explicit value, which have
 * changed and which a loaded stream carried, each as one bit of a ulong indexed by property
 * number. Owners route getters and setters through Get, Set and Reset, which flip the bits and
 * raise PropertyChanging. Save and Load persist a set or dirty mask, and the ShouldSerialize
 * overloads test those masks per property to decide what to write or read. For nested objects,
 * containers are walked depth first by ResolveNestedProperties, writing records keyed by level and
 * index into a stream and folding child flags into parent bits. RestorePropertyManagers later
 * walks the same order and finds each record with SynchronizeReader.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Because this is a struct, any copy has its own masks and handler list, so owners must keep
    /// it in a field and pass it by ref, as ContainerCollection does.
    /// </summary>
    [CLSCompliant(false)]
    public struct PropertyManager
    {
        /// <summary>
        /// Bit i is 1 when property i holds an explicit value; Get returns the default otherwise.
        /// </summary>
        private ulong _isSet;
        /// <summary>
        /// Bit i is 1 when property i changed since the last ResetDirty, which puts the untraced
        /// bits back to 1.
        /// </summary>
        private ulong _dirty;
        /// <summary>
        /// Mask read by Load and tested by ShouldSerialize(reader); untraced properties are added
        /// to it.
        /// </summary>
        private ulong _serialize;
        /// <summary>
        /// Properties whose changes are not tracked: they start set, dirty and serialized, and
        /// IsAnyDirty ignores them.
        /// </summary>
        private readonly ulong _untracedProperties;
        /// <summary>
        /// Looked up only when a PropertyChanging handler is attached, so it must then cover every
        /// index passed to Set&lt;T&gt; or Reset&lt;T&gt;.
        /// </summary>
        private readonly string[] _propertyNames;
        private EventHandler<PropertyManagerChangeEventArgs> _propertyChanging;

        /// <summary>
        /// Indices must be 0 to 63, since C# keeps only the low six bits of a ulong shift count and
        /// 64 would land on bit 0. Example: untraced 1 and 3 give mask 0b1010, copied into all
        /// three masks.
        /// </summary>
        public PropertyManager(string[] propertyNames, params int[] untracedProperties)
        {
            _propertyNames = propertyNames;
            _untracedProperties = 0;
            foreach (int p in untracedProperties)
                _untracedProperties |= (ulong)1 << p;
            _dirty = _isSet = _serialize = _untracedProperties;
            _propertyChanging = null;
        }

        /// <summary>
        /// Human-readable output carries no mask. Otherwise a marker byte 1 is written, then the
        /// set mask when only set properties are written, or the dirty mask for every other
        /// serialization type.
        /// </summary>
        [CLSCompliant(false)]
        public void Save(IPersistWriter writer)
        {
            if ((writer.Style & PersistableStyle.HumanReadable) != 0)
                return;
            writer.Write(null, (byte)1);
            if (writer.SerializationType == SerializationType.SerializeSetProperties)
                writer.Write(null, _isSet);
            else
                writer.Write(null, _dirty);
        }

        /// <summary>
        /// Human-readable input has no mask, so every property is treated as present.
        /// </summary>
        [CLSCompliant(false)]
        public void Load(IPersistReader reader)
        {
            if ((reader.Style & PersistableStyle.HumanReadable) != 0)
            {
                _serialize = ulong.MaxValue;
                return;
            }
            byte singleSetIsDirty = 1;
            // The mask is read only when the Read of the marker byte returns true; untraced bits
            // are added because those properties are always written.
            if (reader.Read(null, ref singleSetIsDirty))
            {
                reader.Read(null, ref _serialize);
                _serialize |= _untracedProperties;
            }
            // Compatibility mode ignores any stored mask and expects every property.
            if (reader.SerializationType == SerializationType.CompatibilityMode)
                _serialize = ulong.MaxValue;
        }

        /// <summary>
        /// The default is produced only when the property is unset, so it is never computed for set
        /// properties.
        /// </summary>
        public T Get<T>(T memberValue, int index, GetValueDelegate<T> defaultValue)
        {
            return IsSet(index) ? memberValue : defaultValue();
        }

        public T Get<T>(T memberValue, int index, T defaultValue)
        {
            return IsSet(index) ? memberValue : defaultValue;
        }

        /// <summary>
        /// Marks the property set and dirty before raising PropertyChanging, then returns value so
        /// a setter can assign it to its backing field in one statement. The sender is a boxed copy
        /// of this struct.
        /// </summary>
        public T Set<T>(T value, int index)
        {
            Set(index);
            if (_propertyChanging != null)
                _propertyChanging(this, new PropertyManagerChangeEventArgs<T>(index, _propertyNames[index], value));
            return value;
        }

        /// <summary>
        /// Clears the set bit so Get falls back to the default, but marks the property dirty so a
        /// dirty-only save still records the reset; value only goes to the event and back to the
        /// caller.
        /// </summary>
        public T Reset<T>(int index, T value)
        {
            Reset(index);
            if (_propertyChanging != null)
                _propertyChanging(this, new PropertyManagerChangeEventArgs<T>(index, _propertyNames[index], value));
            return value;
        }

        public void Set(int index)
        {
            ulong indexMask = (ulong)1 << index;
            _isSet |= indexMask;
            _dirty |= indexMask;
        }

        public void Reset(int index)
        {
            ulong indexMask = (ulong)1 << index;
            _isSet &= ~indexMask;
            _dirty |= indexMask;
        }

        public void ResetDirty()
        {
            // Restores the untraced mask rather than zero, so IsAnyDirty, which compares against
            // it, is false right afterwards.
            _dirty = _untracedProperties;
        }

        public void MakeSetDirty()
        {
            // Every set property becomes dirty and every unset one clean, so a dirty-only save
            // then writes what a set-only save would.
            _dirty = _isSet;
        }

        public bool IsSet(int index)
        {
            return (_isSet & (1UL << index)) != 0UL;
        }

        public bool IsDirty(int index)
        {
            return (_dirty & (1UL << index)) != 0UL;
        }

        /// <summary>
        /// Untraced properties count here, as they start set.
        /// </summary>
        public bool IsAnySet
        {
            get { return _isSet != 0UL; }
        }

        public bool IsAnyDirty
        {
            get { return _dirty != _untracedProperties; }
        }

        /// <summary>
        /// The child writes its own records at the given level and index; if anything in it is set
        /// or dirty, the bit for the property holding it here becomes set or dirty too. Bits are
        /// only added here, never cleared.
        /// </summary>
        public void ResolveChildProperties(BinaryWriter savedPropertyManagers, IPropertyManagerContainer child, int propertyIndex,
            int level, int index, bool reverseOperations)
        {
            bool isAnyPropertySet, isAnyPropertyDirty;
            child.ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            ulong indexMask = (ulong)1 << propertyIndex;
            if (isAnyPropertyDirty)
                _dirty |= indexMask;
            if (isAnyPropertySet)
                _isSet |= indexMask;
        }

        public void RestoreFromState(BinaryReader savedPropertyManagers, int level, int index)
        {
            if (SynchronizeReader(savedPropertyManagers, level, index))
                LoadState(savedPropertyManagers);
        }

        /// <summary>
        /// Expects records in the depth-first order written during ResolveNestedProperties. Skips
        /// records nested deeper or earlier at the same level, stops at the first other record or
        /// at the end, then seeks back over that record's header and payload so the reader sits on
        /// its header. Example: seeking level 1 index 2 in (1,0),(2,0),(1,1),(1,2) reads all four,
        /// steps back 24 bytes and returns true. A stream already at its end returns false
        /// untouched.
        /// </summary>
        public static bool SynchronizeReader(BinaryReader savedPropertyManagers, int level, int index)
        {
            if (savedPropertyManagers.BaseStream.Position == savedPropertyManagers.BaseStream.Length)
                return false;

            int smLevel, smIndex, dataSize;
            do
            {
                dataSize = LoadStateHeader(savedPropertyManagers, out smLevel, out smIndex);
                savedPropertyManagers.BaseStream.Seek(dataSize, SeekOrigin.Current);
            }
            while ((smLevel > level || (smLevel == level && smIndex < index))
                && savedPropertyManagers.BaseStream.Position != savedPropertyManagers.BaseStream.Length);

            // The 8 bytes equal the header written by SaveStateHeader: two UInt16 values and one
            // Int32.
            savedPropertyManagers.BaseStream.Seek(-(dataSize + sizeof(int) + sizeof(int)), SeekOrigin.Current);
            return smLevel == level && smIndex == index;
        }

        /// <summary>
        /// Level and index are stored as UInt16, so they must stay within 0 to 65535 to match in
        /// SynchronizeReader.
        /// </summary>
        public static void SaveStateHeader(BinaryWriter savedPropertyManagers, int level, int index, int dataSize)
        {
            savedPropertyManagers.Write((UInt16)level);
            savedPropertyManagers.Write((UInt16)index);
            savedPropertyManagers.Write(dataSize);
        }

        /// <summary>
        /// The payload is 16 bytes, set mask then dirty mask, read in that order by LoadState and
        /// CombineStates.
        /// </summary>
        public void SaveState(BinaryWriter savedPropertyManagers, int level, int index)
        {
            SaveStateHeader(savedPropertyManagers, level, index, sizeof(ulong) + sizeof(ulong));
            savedPropertyManagers.Write(_isSet);
            savedPropertyManagers.Write(_dirty);
        }

        public static int LoadStateHeader(BinaryReader savedPropertyManagers, out int level, out int index)
        {
            level = savedPropertyManagers.ReadUInt16();
            index = savedPropertyManagers.ReadUInt16();
            int result = savedPropertyManagers.ReadInt32();
            return result;
        }

        /// <summary>
        /// The header is read again because SynchronizeReader leaves the reader on it; its level
        /// and index are not checked.
        /// </summary>
        public void LoadState(BinaryReader savedPropertyManagers)
        {
            int level, index;
            LoadStateHeader(savedPropertyManagers, out level, out index);
            _isSet = savedPropertyManagers.ReadUInt64();
            _dirty = savedPropertyManagers.ReadUInt64();
        }

        /// <summary>
        /// The set mask comes from newState alone and the dirty masks are ORed; e.g. new dirty
        /// 0b0010 with old 0b0100 gives 0b0110. Empty payloads, as CollectionContainer writes, and
        /// any other size read and write nothing. No header is written here.
        /// </summary>
        public static void CombineStates(BinaryWriter combinedState, BinaryReader newState, BinaryReader savedState, int dataSize)
        {
            switch (dataSize)
            {
                case 0:
                    break;
                case sizeof(ulong) + sizeof(ulong):
                    {
                        ulong isSet = newState.ReadUInt64();
                        ulong dirty = newState.ReadUInt64();
                        // The old set mask is read only to move past it.
                        savedState.ReadUInt64();
                        ulong oldDirty = savedState.ReadUInt64();
                        ulong combinedDirty = dirty | oldDirty;
                        ulong combinedIsSet = isSet;
                        combinedState.Write(combinedIsSet);
                        combinedState.Write(combinedDirty);
                        break;
                    }

                default:
                    break;
            }
        }

        public event EventHandler<PropertyManagerChangeEventArgs> PropertyChanging
        {
            add { _propertyChanging += value; }
            remove { _propertyChanging -= value; }
        }

        /// <summary>
        /// Human-readable input carries no mask, so every property is read.
        /// </summary>
        public bool ShouldSerialize(IPersistReader reader, int index)
        {
            return (reader.Style & PersistableStyle.HumanReadable) != 0 || (_serialize & (1UL << index)) != 0UL;
        }

        public bool ShouldSerialize(IPersistWriter writer, int index)
        {
            switch (writer.SerializationType)
            {
                case SerializationType.SerializeDirtyProperties:
                    return IsDirty(index);
                case SerializationType.SerializeSetProperties:
                    return IsSet(index);
                // All other serialization types write every property.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Records are written by the resolve pass, then the container is written, then the stream
        /// is rewound to 0 so RestorePropertyManagers reads the records in the order they were
        /// written. The returned stream is left wherever that pass stopped.
        /// </summary>
        public static MemoryStream SaveContainer(IPropertyManagerContainer container, IPersistWriter writer, bool reverseOperations)
        {
            MemoryStream savedPropertyManagers = new MemoryStream();
            bool isAnyPropertySet, isAnyPropertyDirty;
            container.ResolveNestedProperties(new BinaryWriter(savedPropertyManagers), 0, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            writer.WriteObject("Container", container, container.GetType());
            savedPropertyManagers.Position = 0;
            container.RestorePropertyManagers(new BinaryReader(savedPropertyManagers), 0, 0, reverseOperations);
            return savedPropertyManagers;
        }

        /// <summary>
        /// Writes an empty record for the sequence itself and numbers only its container items, one
        /// level deeper, from 0.
        /// </summary>
        public class CollectionContainer<T> : IPropertyManagerContainer
        {
            private IEnumerable<T> _collection;

            public CollectionContainer(IEnumerable<T> collection)
            {
                _collection = collection;
            }

            public void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // An empty header, also for a null collection, gives RestorePropertyManagers a
                // matching record for its level and index.
                PropertyManager.SaveStateHeader(savedPropertyManagers, level, index, 0);
                if (_collection == null)
                {
                    isAnyPropertyDirty = isAnyPropertySet = false;
                    return;
                }
                isAnyPropertyDirty = isAnyPropertySet = false;
                int childIndex = 0;
                foreach (T item in _collection)
                {
                    IPropertyManagerContainer child = item as IPropertyManagerContainer;
                    if (child == null)
                        continue;
                    bool childSetProperty, childDirtyProperty;
                    // childIndex counts only container items, so the restore pass must skip the
                    // same items, and the sequence must enumerate in the same order, for indices
                    // to match.
                    child.ResolveNestedProperties(savedPropertyManagers, level + 1, childIndex++, reverseOperations, out childSetProperty, out childDirtyProperty);
                    isAnyPropertySet |= childSetProperty;
                    isAnyPropertyDirty |= childDirtyProperty;
                }
            }

            public void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                // Without a matching record nothing is restored, children included.
                if (!PropertyManager.SynchronizeReader(savedPropertyManagers, level, index))
                    return;
                // Consumes the empty header so the reader moves on to the first child's record.
                PropertyManager.LoadStateHeader(savedPropertyManagers, out level, out index);
                if (_collection == null)
                    return;
                int childIndex = 0;
                foreach (T item in _collection)
                {
                    // As when saving, items that are not containers are skipped and take no index.
                    IPropertyManagerContainer child = item as IPropertyManagerContainer;
                    if (child == null)
                        continue;
                    child.RestorePropertyManagers(savedPropertyManagers, level + 1, childIndex++, reverseOperations);
                }
            }

            public void ResetDirty()
            {
                if (_collection == null)
                    return;
                // If the sequence object is itself a container, it is reset before its items.
                IPropertyManagerContainer container = _collection as IPropertyManagerContainer;
                if (container != null)
                    container.ResetDirty();
                foreach (T item in _collection)
                {
                    IPropertyManagerContainer child = item as IPropertyManagerContainer;
                    if (child != null)
                        child.ResetDirty();
                }
            }
            public void MakeSetDirty()
            {
                if (_collection == null)
                    return;
                // Same traversal as ResetDirty.
                IPropertyManagerContainer container = _collection as IPropertyManagerContainer;
                if (container != null)
                    container.MakeSetDirty();
                foreach (T item in _collection)
                {
                    IPropertyManagerContainer child = item as IPropertyManagerContainer;
                    if (child != null)
                        child.MakeSetDirty();
                }
            }
        }

        /// <summary>
        /// Pairs each nested container with the owner's property index for it. Add throws once
        /// count entries are filled, and unfilled slots hold a null container.
        /// </summary>
        public class ContainerCollection
        {
            private KeyValuePair<int, IPropertyManagerContainer>[] _containers;
            private int _containerCount;

            public ContainerCollection(int count)
            {
                _containers = new KeyValuePair<int, IPropertyManagerContainer>[count];
                _containerCount = 0;
            }

            public void Add(IPropertyManagerContainer container, int propertyIndex)
            {
                _containers[_containerCount++] = new KeyValuePair<int, IPropertyManagerContainer>(propertyIndex, container);
            }

            public void ResolveNestedProperties(ref PropertyManager propertyManager, BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, ref bool isAnyPropertySet, ref bool isAnyPropertyDirty)
            {
                foreach (KeyValuePair<int, IPropertyManagerContainer> container in _containers)
                {
                    // Null slots still use up an index so the numbering matches
                    // RestorePropertyManagers.
                    if (container.Value == null)
                    {
                        ++index;
                        continue;
                    }
                    // Children stay at the caller's level, with consecutive indices starting at
                    // index.
                    propertyManager.ResolveChildProperties(savedPropertyManagers, container.Value, container.Key, level, index, reverseOperations);
                    ++index;
                }
                // Folded in after the children so the bits they added count.
                isAnyPropertySet |= propertyManager.IsAnySet;
                isAnyPropertyDirty |= propertyManager.IsAnyDirty;
            }

            public void RestorePropertyManagers(ref PropertyManager propertyManager, BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                foreach (KeyValuePair<int, IPropertyManagerContainer> container in _containers)
                {
                    if (container.Value == null)
                    {
                        ++index;
                        continue;
                    }
                    // Each child finds its own record; the owner's masks are not read here.
                    container.Value.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
                    ++index;
                }
            }

            public void ResetDirty(ref PropertyManager propertyManager)
            {
                propertyManager.ResetDirty();
                foreach (KeyValuePair<int, IPropertyManagerContainer> container in _containers)
                {
                    if (container.Value == null)
                        continue;
                    container.Value.ResetDirty();
                }
            }

            public void MakeSetDirty(ref PropertyManager propertyManager)
            {
                propertyManager.MakeSetDirty();
                foreach (KeyValuePair<int, IPropertyManagerContainer> container in _containers)
                {
                    if (container.Value == null)
                        continue;
                    container.Value.MakeSetDirty();
                }
            }
        }

        /// <summary>
        /// Supplies a default lazily for Get.
        /// </summary>
        public delegate T GetValueDelegate<T>();

    }
}
