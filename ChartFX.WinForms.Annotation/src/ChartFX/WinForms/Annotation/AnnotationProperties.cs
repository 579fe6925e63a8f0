/*
 * Holds a values array, an attach mode, an X and a Y axis and two string alignments, and keeps a
 * PropertyManager that tracks the six properties by slot index. Each setter passes its value
 * through PropertyManager.Set with its slot, and the ShouldSerialize and Reset methods query and
 * clear that same slot. Saving writes Values and then each other property the manager approves for
 * the writer. Loading reads the same names back and, unless the reader's style carries the
 * KeepOldValues bit, resets any property whose section was absent. The two axes are registered as
 * nested containers, so state and dirty-flag walks descend into them one level down.
 */
namespace ChartFX.WinForms.Annotation
{
using System.ComponentModel;
using System.Drawing;
using System.IO;
using SysaVo.WinForms.Internal;
// FIELD: private double[] _values
// FIELD: private AttachMode _attachMode
// FIELD: private StringAlignment _horizontalAlignment
// FIELD: private StringAlignment _verticalAlignment
// FIELD: private AxisX _axisX
// FIELD: private AxisY _axisY

internal sealed class AnnotationProperties
    : IPersistable, IPropertyManagerContainer
{
        // FIELD: private PropertyManager _propertyManager
        static private readonly string[] _localNames = new string[] {
            "Values", "AttachMode", "AxisX", "AxisY", "HorizontalAlignment", "VerticalAlignment"};

        private double[] _values;
        private AttachMode _attachMode;
        private StringAlignment _horizontalAlignment;
        private StringAlignment _verticalAlignment;
        private AxisX _axisX;
        private AxisY _axisY;
        /// <summary>
        /// Slot indices passed to Set, IsSet, Reset and ShouldSerialize follow the order of
        /// _localNames, not the order of the fields above: Values 0, AttachMode 1, AxisX 2, AxisY
        /// 3, HorizontalAlignment 4, VerticalAlignment 5.
        /// </summary>
        private PropertyManager _propertyManager = new PropertyManager(
            _localNames
            // Default values mask
            , new int[] {0x0});

        /// <summary>
        /// The constructor starts both alignments at Center, and ResetHorizontalAlignment and
        /// ResetVerticalAlignment restore Center. A fresh object and a reset one therefore match.
        /// </summary>
        public AnnotationProperties() {
            _horizontalAlignment = _verticalAlignment = StringAlignment.Center;
        }
        // PROPERTIES SECTION
        // PROPERTY: double[] Values
        public double[] get_Values() {
            return _values;
        }

        public void set_Values(double[] value) {
            _values = (double[]) _propertyManager.Set(value, 0);
        }

        // PROPERTY: AttachMode AttachMode
        public AttachMode get_AttachMode() {
            return _attachMode;
        }

        public void set_AttachMode(AttachMode value) {
            // The field is assigned the value Set returns, cast back to AttachMode, with 1 as this
            // property's slot.
            _attachMode = (AttachMode) _propertyManager.Set(value, 1);
        }

        private bool ShouldSerializeAttachMode() {
            // Follows the WinForms designer pairing of a private ShouldSerializeX with a public
            // ResetX; both consult slot 1 of the manager.
            return _propertyManager.IsSet(1);
        }

        [HiddenAPI()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetAttachMode() {
            // Reset is given the default to store, None here, and the field takes what it returns;
            // DoLoad also calls this when the section is missing.
            _attachMode = (AttachMode) _propertyManager.Reset(1, AttachMode.None);
        }

        // PROPERTY: AxisX AxisX (IPropertyManagerContainer)
        public AxisX get_AxisX() {
            return _axisX;
        }

        public void set_AxisX(AxisX value) {
            // Slot 2 is also the index GetContainers uses when it registers this axis as a nested
            // container.
            _axisX = (AxisX) _propertyManager.Set(value, 2);
        }

        // PROPERTY: AxisY AxisY (IPropertyManagerContainer)
        public AxisY get_AxisY() {
            return _axisY;
        }

        public void set_AxisY(AxisY value) {
            _axisY = (AxisY) _propertyManager.Set(value, 3);
        }

        // PROPERTY: StringAlignment HorizontalAlignment
        public StringAlignment get_HorizontalAlignment() {
            return _horizontalAlignment;
        }

        public void set_HorizontalAlignment(StringAlignment value) {
            _horizontalAlignment = (StringAlignment) _propertyManager.Set(value, 4);
        }

        private bool ShouldSerializeHorizontalAlignment() {
            return _propertyManager.IsSet(4);
        }

        [HiddenAPI()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetHorizontalAlignment() {
            _horizontalAlignment = (StringAlignment) _propertyManager.Reset(4, StringAlignment.Center);
        }

        // PROPERTY: StringAlignment VerticalAlignment
        public StringAlignment get_VerticalAlignment() {
            return _verticalAlignment;
        }

        public void set_VerticalAlignment(StringAlignment value) {
            _verticalAlignment = (StringAlignment) _propertyManager.Set(value, 5);
        }

        private bool ShouldSerializeVerticalAlignment() {
            return _propertyManager.IsSet(5);
        }

        [HiddenAPI()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetVerticalAlignment() {
            _verticalAlignment = (StringAlignment) _propertyManager.Reset(5, StringAlignment.Center);
        }

        // PROPERTY MANAGER PART

        private PropertyManager.ContainerCollection GetContainers() {
            // Built anew on every call with capacity 2, registering each axis under the same index
            // as its property slot, 2 and 3.
            PropertyManager.ContainerCollection res = new PropertyManager.ContainerCollection(2);
            res.Add(_axisX, 2);
            res.Add(_axisY, 3);
            return res;
        }

        private void ResolveNestedProperties(BinaryWriter bw, int level, int indexInParent, bool resetProps, out bool resetDirty, out bool isComplete) {
            // This object's own state is written before the nested axes, and
            // RestorePropertyManagers reads in that same order, so the two methods must change
            // together.
            _propertyManager.SaveState(bw, level, indexInParent);
            // Both out flags start false; after this only the container walk can change them,
            // through its ref parameters.
            resetDirty = isComplete = false;
            GetContainers().ResolveNestedProperties(ref _propertyManager, bw, level + 1, 0, resetProps, ref resetDirty, ref isComplete);
        }

        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter bw, int level, int indexInParent, bool resetProps, out bool resetDirty, out bool isComplete) {
            // The explicit interface members only forward to the private methods, so outside code
            // reaches them through IPropertyManagerContainer.
            ResolveNestedProperties(bw, level, indexInParent, resetProps,  out resetDirty, out isComplete);
        }

        private void RestorePropertyManagers(BinaryReader br, int level, int indexInParent, bool loadDirtyFlags) {
            _propertyManager.RestoreFromState(br, level, indexInParent);
            // Mirrors the save side: own state first, then the axes at level + 1.
            GetContainers().RestorePropertyManagers(ref _propertyManager, br, level + 1, 0, loadDirtyFlags);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader br, int level, int indexInParent, bool loadDirtyFlags) {
            RestorePropertyManagers(br, level, indexInParent, loadDirtyFlags);
        }

        private void ResetDirty() {
            GetContainers().ResetDirty(ref _propertyManager);
        }

        void IPropertyManagerContainer.ResetDirty() {
            ResetDirty();
        }

        private void MakeSetDirty() {
            GetContainers().MakeSetDirty(ref _propertyManager);
        }

        void IPropertyManagerContainer.MakeSetDirty() {
            MakeSetDirty();
        }

        // METHODS SECTION
        // METHOD: void Save (IPersistWriter)
        void IPersistable.Save(IPersistWriter writer) {
            DoSave(writer);
        }

        private void DoSave(IPersistWriter writer) {
            _propertyManager.Save(writer);
            // Dummy read of unused property for default values restoration code.
            bool defaultValue = ((IPersistBase) writer).Style == PersistableStyle.KeepOldValues;

            // Values is written on every save with no slot check; the remaining five are written
            // only when ShouldSerialize approves their slot for this writer.
            writer.WriteArray("Values", _values, typeof(double[]), null);
            if(_propertyManager.ShouldSerialize(writer, 1)) {
                writer.WriteEnum("AttachMode", (ulong) _attachMode, typeof(AttachMode));
            }
            if(_propertyManager.ShouldSerialize(writer, 2)) {
                // The whole axis is written as a nested object under its property name.
                writer.WriteObject("AxisX", _axisX, typeof(AxisX));
            }
            if(_propertyManager.ShouldSerialize(writer, 3)) {
                writer.WriteObject("AxisY", _axisY, typeof(AxisY));
            }
            if(_propertyManager.ShouldSerialize(writer, 4)) {
                writer.WriteEnum("HorizontalAlignment", (ulong) _horizontalAlignment, typeof(StringAlignment));
            }
            if(_propertyManager.ShouldSerialize(writer, 5)) {
                writer.WriteEnum("VerticalAlignment", (ulong) _verticalAlignment, typeof(StringAlignment));
            }
        }

        // METHOD: void Load (IPersistReader)
        void IPersistable.Load(IPersistReader reader) {
            DoLoad(reader);
        }

        private void DoLoad(IPersistReader reader) {
            _propertyManager.Load(reader);
            // Dummy read of unused property for default values restoration code.
            bool defaultValue = ((IPersistBase) reader).Style == PersistableStyle.KeepOldValues;
            // KeepOldValues is tested as a flag bit here, whereas defaultValue above needs an exact
            // match. Only default_values decides whether missing sections reset their properties.
            bool default_values = (((IPersistBase) reader).Style & PersistableStyle.KeepOldValues) != 0;
            // load_section reports whether the reader found the named section; it is cleared
            // before each property so one property's result cannot carry into the next.
            bool load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 0)) {
                double []temp_Values = (double []) reader.ReadArray("Values", null, typeof(double []), null, out load_section);
                if(load_section) {
                    _values = temp_Values;
                }
            }
            // When ShouldSerialize turns a slot down, load_section stays false and the property
            // counts as missing. Without the KeepOldValues bit a missing Values becomes null; with
            // it the current array is kept.
            if(!default_values && !load_section) {
                _values = null;
            }
            load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 1)) {
                // Example: with no AttachMode section and a style lacking KeepOldValues,
                // load_section stays false, so ResetAttachMode below restores None; with
                // KeepOldValues the current mode stays.
                AttachMode temp_AttachMode = (AttachMode) reader.ReadEnum("AttachMode", typeof(AttachMode), out load_section);
                if(load_section) {
                    _attachMode = (AttachMode) _propertyManager.Set(temp_AttachMode, 1);
                }
            }
            if(!default_values && !load_section) {
                ResetAttachMode();
            }
            load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 2)) {
                // ReadObject receives the current axis along with the name and type; its result is
                // stored only when the section was present.
                AxisX temp_AxisX = (AxisX) reader.ReadObject("AxisX", _axisX, typeof(AxisX), out load_section);
                if(load_section) {
                    _axisX = (AxisX) _propertyManager.Set(temp_AxisX, 2);
                }
            }
            if(!default_values && !load_section) {
                // The axes have no Reset method, so a missing axis section clears slot 2 directly,
                // with null as the default.
                _axisX = (AxisX) _propertyManager.Reset(2, (AxisX) null);
            }
            load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 3)) {
                AxisY temp_AxisY = (AxisY) reader.ReadObject("AxisY", _axisY, typeof(AxisY), out load_section);
                if(load_section) {
                    _axisY = (AxisY) _propertyManager.Set(temp_AxisY, 3);
                }
            }
            if(!default_values && !load_section) {
                _axisY = (AxisY) _propertyManager.Reset(3, (AxisY) null);
            }
            load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 4)) {
                StringAlignment temp_HorizontalAlignment = (StringAlignment) reader.ReadEnum("HorizontalAlignment", typeof(StringAlignment), out load_section);
                if(load_section) {
                    _horizontalAlignment = (StringAlignment) _propertyManager.Set(temp_HorizontalAlignment, 4);
                }
            }
            if(!default_values && !load_section) {
                ResetHorizontalAlignment();
            }
            load_section = false;
            if(_propertyManager.ShouldSerialize(reader, 5)) {
                StringAlignment temp_VerticalAlignment = (StringAlignment) reader.ReadEnum("VerticalAlignment", typeof(StringAlignment), out load_section);
                if(load_section) {
                    _verticalAlignment = (StringAlignment) _propertyManager.Set(temp_VerticalAlignment, 5);
                }
            }
            if(!default_values && !load_section) {
                ResetVerticalAlignment();
            }
        }

        private static class PropertyIds {
            public const int ValuesId = 0, AttachModeId = 1, AxisXId = 2, AxisYId = 3, HorizontalAlignmentId = 4, VerticalAlignmentId = 5;
        }

}

}
