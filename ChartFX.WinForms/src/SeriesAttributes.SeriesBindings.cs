/*
 * Holds a series' X, Y and YFrom data-field bindings as one expandable object, and records which
 * of them were set in a property manager whose slots follow PropertyNames and SeriesBindingIndex.
 * Each setter stores its value through that manager and then reports the field to the ambient, if
 * one is attached. Attaching a different ambient later reports all three fields at once.
 * Data-field lookups and invalidations are passed on to the ambient when it is itself a data-field
 * container.
 */
using System.ComponentModel;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
    public partial class SeriesAttributes
    {
        /// <summary>
        /// Represents series data bindings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public sealed partial class SeriesBindings : IPropertyManagerContainer, IRequiresAmbient, IDataFieldContainer, IPersistable
        {
            #region Private Data

            /// <summary>
            /// Slot order of this manager is the order of PropertyNames, so slot 0 is X, slot 1 is
            /// Y and slot 2 is YFrom, matching the SeriesBindingIndex constants.
            /// </summary>
            PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);

            /// <summary>
            /// The order here must stay in step with SeriesBindingIndex, or setters and
            /// serialization would mark the wrong slot.
            /// </summary>
            private static readonly string[] PropertyNames = { "X", "Y", "YFrom" };

            private DataField x;
            private DataField yFrom;
            private DataField y;
            private IAmbient ambient;

            #endregion


            #region Private

            /// <summary>
            /// Built anew on each call, so it pairs the current field objects with their manager
            /// slots; the save, restore and dirty-tracking paths all use it.
            /// </summary>
            PropertyManager.ContainerCollection GetContainers()
            {
                PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(3);
                containers.Add(x, SeriesBindingIndex.XIndex);
                containers.Add(y, SeriesBindingIndex.YIndex);
                containers.Add(yFrom, SeriesBindingIndex.YFromIndex);
                return containers;
            }

            #endregion

            #region Internals

            /// <summary>
            /// Initializes a new instance of the <see cref="SeriesBindings"/> class.
            /// </summary>
            public SeriesBindings()
            {
            }

            /// <summary>
            /// Used when the owning series creates its bindings lazily, so the ambient is known
            /// before any field is set.
            /// </summary>
            internal SeriesBindings(IAmbient ambient)
            {
                this.ambient = ambient;
            }

            /// <summary>
            /// Passing the same ambient again does nothing, so fields are not reported twice;
            /// passing null detaches without notifying anyone.
            /// </summary>
            void IRequiresAmbient.SetAmbient(IAmbient ambient)
            {
                if (this.ambient != ambient)
                {
                    this.ambient = ambient;

                    if (this.ambient != null)
                    {
                        this.ambient.OnDataFieldAdded(x);
                        this.ambient.OnDataFieldAdded(y);
                        this.ambient.OnDataFieldAdded(yFrom);
                    }
                }
            }

            #endregion

            /// <summary>
            /// Returns null when no ambient is attached or when the ambient is not a data-field
            /// container.
            /// </summary>
            DataFieldCollection IDataFieldContainer.DataFields
            {
                get
                {
                    IDataFieldContainer dataFieldContainer = ambient as IDataFieldContainer;
                    return (dataFieldContainer == null) ? null : dataFieldContainer.DataFields;
                }
            }

            /// <summary>
            /// Invalidations are dropped when the ambient cannot take them.
            /// </summary>
            void IDataFieldContainer.InvalidateData(System.ComponentModel.ListChangedEventArgs e)
            {
                IDataFieldContainer dataFieldContainer = ambient as IDataFieldContainer;
                if (dataFieldContainer != null)
                    dataFieldContainer.InvalidateData(e);
            }

            /// <summary>
            /// Each field is passed by reference so it can be replaced by the matching entry of
            /// dataFields.
            /// </summary>
            internal void ResolveReferences(DataFieldCollection dataFields)
            {
                DataField.ResolveReference(ref x, dataFields);
                DataField.ResolveReference(ref y, dataFields);
                DataField.ResolveReference(ref yFrom, dataFields);
            }

            /// <summary>
            /// Gets or sets the X binding.
            /// </summary>
            [TypeConverter(typeof(DataFieldReferenceConverter))]
            [DefaultValue((string)null)]
            [NotifyParentProperty(true)]
            public DataField X
            {
                get { return x; }
                set
                {
                    // Set marks the slot as set and returns the value to store; the ambient hears
                    // about the new field only after it is stored.
                    x = propertyManager.Set(value, SeriesBindingIndex.XIndex);
                    if (ambient != null)
                        ambient.OnDataFieldAdded(x);
                }
            }

            /// <summary>
            /// Gets or sets the Y binding.
            /// </summary>
            [TypeConverter(typeof(DataFieldReferenceConverter))]
            [NotifyParentProperty(true)]
            [DefaultValue((string)null)]
            public DataField Y
            {
                get { return y; }
                set
                {
                    // Same pattern as X: store through the manager first, then report to the
                    // ambient.
                    y = propertyManager.Set(value, SeriesBindingIndex.YIndex);
                    if (ambient != null)
                        ambient.OnDataFieldAdded(y);
                }
            }

            /// <summary>
            /// Gets or sets the YFrom binding.
            /// </summary>
            [NotifyParentProperty(true)]
            [TypeConverter(typeof(DataFieldReferenceConverter))]
            [DefaultValue((string)null)]
            public DataField YFrom
            {
                get { return yFrom; }
                set
                {
                    yFrom = propertyManager.Set(value, SeriesBindingIndex.YFromIndex);
                    if (ambient != null)
                        ambient.OnDataFieldAdded(yFrom);
                }
            }

            /// <summary>
            /// Clears the bindings to all the data sources.
            /// </summary>
            public void Clear()
            {
                // The fields are cleared directly rather than through the property manager. When
                // an ambient is present, it gets a full repaint whose flags include data binding
                // and applying to all.
                x = null;
                yFrom = null;
                y = null;
                if (ambient != null)
                    ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.DataBind | RepaintFlags.ApplyToAll);
            }

            /// <summary>
            /// Returns a string representing the current instance of this <see cref="SeriesBindings"/>
            /// </summary>
            /// <returns>A string representing the current instance of this <see cref="SeriesBindings"/></returns>
            public override string ToString()
            {
                return "Data Bindings";
            }

            /// <summary>
            /// Slot numbers into propertyManager; they must keep the order of PropertyNames.
            /// </summary>
            private static class SeriesBindingIndex
            {
                public const int XIndex = 0;
                public const int YIndex = 1;
                public const int YFromIndex = 2;
            }
        }
    }
}
