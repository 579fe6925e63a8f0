/*
 * Persists the X, Y and YFrom bindings in two ways: as a binary snapshot of property-manager state
 * for nested save and restore, and as named entries through the persist writer and reader. The
 * explicit interface members only forward to private methods. Nested save and restore handle this
 * manager at the given level and its fields one level deeper, starting at index 0, so both sides
 * must walk the same levels in the same order.
 */
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    public partial class SeriesAttributes
    {
        public sealed partial class SeriesBindings
        {
            void SaveNestedState(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // This manager's own state goes first at the caller's level; the fields follow at
                // level + 1.
                propertyManager.SaveState(savedPropertyManagers, level, index);

                // Both flags start false and are raised only by the nested walk that follows.
                isAnyPropertySet = isAnyPropertyDirty = false;

                GetContainers().ResolveNestedProperties(
                    ref propertyManager,
                    savedPropertyManagers,
                    level + 1,
                    0,
                    reverseOperations,
                    ref isAnyPropertySet,
                    ref isAnyPropertyDirty);
            }

            void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                this.SaveNestedState(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            }

            /// <summary>
            /// Must mirror SaveNestedState, with this manager first and then the fields at level +
            /// 1 from index 0, or the reader falls out of step with the stream.
            /// </summary>
            void RestoreNestedState(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                propertyManager.RestoreFromState(savedPropertyManagers, level, index);

                GetContainers().RestorePropertyManagers(
                    ref propertyManager,
                    savedPropertyManagers,
                    level + 1,
                    0,
                    reverseOperations);
            }

            void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                this.RestoreNestedState(savedPropertyManagers, level, index, reverseOperations);
            }

            private void ResetDirtyState()
            {
                // Clears dirty marks through the containers built from the current field values
                // and through this manager.
                GetContainers().ResetDirty(ref propertyManager);
            }

            void IPropertyManagerContainer.ResetDirty()
            {
                this.ResetDirtyState();
            }

            void MakeSetDirtyState()
            {
                GetContainers().MakeSetDirty(ref propertyManager);
            }

            void IPropertyManagerContainer.MakeSetDirty()
            {
                this.MakeSetDirtyState();
            }

            void IPersistable.Save(IPersistWriter writer)
            {
                this.SaveBindings(writer);
            }

            void SaveBindings(IPersistWriter writer)
            {
                // Manager state is written before the entries so the load side can consult it for
                // each ShouldSerialize check.
                propertyManager.Save(writer);
                // Each binding is written only when the manager says its slot should be serialized
                // for this writer; an entry left out is handled on load by the reset rule.
                if (propertyManager.ShouldSerialize(writer, SeriesBindingIndex.XIndex))
                {
                    writer.WriteObject("X", x, null);
                }
                if (propertyManager.ShouldSerialize(writer, SeriesBindingIndex.YIndex))
                {
                    writer.WriteObject("Y", y, null);
                }
                if (propertyManager.ShouldSerialize(writer, SeriesBindingIndex.YFromIndex))
                {
                    writer.WriteObject("YFrom", yFrom, null);
                }
            }

            void IPersistable.Load(IPersistReader reader)
            {
                this.LoadBindings(reader);
            }

            void LoadBindings(IPersistReader reader)
            {
                propertyManager.Load(reader);
                // When bit 0 of the reader's Style is clear, any binding missing from the stream
                // is reset to null. When the bit is set, missing bindings keep their current
                // value.
                bool resetMissing = ((int)((IPersistBase)reader).Style & 1) == 0;

                // found is cleared before each binding so that a hit on one field does not keep
                // the next one from being reset.
                bool found = false;
                if (propertyManager.ShouldSerialize(reader, SeriesBindingIndex.XIndex))
                {
                    // The current value is passed in as the existing object; only a found entry is
                    // stored, through Set so that its slot is marked as set.
                    DataField dataField = (DataField)reader.ReadObject("X", x, null, out found);
                    if (found)
                    {
                        x = propertyManager.Set(dataField, SeriesBindingIndex.XIndex);
                    }
                }
                // Also runs when ShouldSerialize skipped the read, because found is still false.
                // For example, with Style 0 and no X entry, x becomes null and its slot is reset.
                if (resetMissing && !found)
                {
                    x = propertyManager.Reset(SeriesBindingIndex.XIndex, (DataField)null);
                }

                found = false;
                if (propertyManager.ShouldSerialize(reader, SeriesBindingIndex.YIndex))
                {
                    DataField dataField2 = (DataField)reader.ReadObject("Y", y, null, out found);
                    if (found)
                    {
                        y = propertyManager.Set(dataField2, SeriesBindingIndex.YIndex);
                    }
                }
                if (resetMissing && !found)
                {
                    y = propertyManager.Reset(SeriesBindingIndex.YIndex, (DataField)null);
                }

                found = false;
                if (propertyManager.ShouldSerialize(reader, SeriesBindingIndex.YFromIndex))
                {
                    DataField dataField3 = (DataField)reader.ReadObject("YFrom", yFrom, null, out found);
                    if (found)
                    {
                        yFrom = propertyManager.Set(dataField3, SeriesBindingIndex.YFromIndex);
                    }
                }
                if (resetMissing && !found)
                {
                    yFrom = propertyManager.Reset(SeriesBindingIndex.YFromIndex, (DataField)null);
                }
            }
        }
    }
}
