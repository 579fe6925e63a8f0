/*
 * Models a chart's horizontal axis: it adds to the base axis a bindings object holding the Label
 * and KeyLabel data fields. A property manager tracks that one Bindings property, and persistence
 * runs in a fixed order: this axis's manager state first, then the base axis one level deeper at
 * index 0, then the bindings at index 1. Save and Load handle Bindings only when the file contents
 * carry the DataBind flag. SetDataFieldInternal routes incoming fields into the bindings, and the
 * pixel overrides map offsets onto the horizontal pixel range, mirrored when Inverted.
 */
namespace ChartFX.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Windows.Forms;
	using System.ComponentModel.Design;

	using ChartFX.WinForms.Adornments;
	using ChartFX.WinForms.Internal;
	
	using SysaVo.WinForms.Data;
    using SysaVo.WinForms.Data.Internal;

    using SysaVo.WinForms.Internal;
    using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

    /// <include file='Doc/AxisX.xml' path='Class[@name="AxisX"]/Title'/>	
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class AxisX : Axis, IVisualHitTestElement, IPropertyManagerContainer
    {        
    
        /// <summary>
        /// Passes false to the internal constructor, which forwards it as the second
        /// base-constructor argument.
        /// </summary>
        public AxisX() : this(false)
        {
        }

        /// <summary>
        /// Tracks set and dirty state for the single property named in PropertyNames; slot 0 there
        /// must stay aligned with AxisXIndexes.BindingsIndex.
        /// </summary>
        PropertyManager __PropertyManager = new PropertyManager(PropertyNames, new int[0]);

        internal AxisX(bool flag) : base(false, flag)
        {
            // Every X axis starts with its major gridlines forced hidden.
            this.Grids.Major.ForceHide = true;
        }

        protected override void SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
            // The base ambient is set first, then the same ambient goes to the bindings, whose
            // SetAmbient replays both label fields to it.
            AmbientUtils.SetAmbient(_bindings, ambient);
        }

        #region Properties

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisScale Scale { get { return Scales[0]; } set { Scales[0] = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisBindings Bindings
        {
            get
            {
                // Created on first read with the current Ambient and passed through the manager's
                // Set at BindingsIndex; the value Set returns is what gets stored.
                if (_bindings == null)
                    _bindings = this.__PropertyManager.Set(new AxisBindings(Ambient), AxisXIndexes.BindingsIndex);
                return _bindings;
            }
        }
        /// <summary>
        /// Stays null until the Bindings getter, Load or GetDataField assigns it; SetAmbient,
        /// ContainerCollection and Save read this field directly, not the lazy getter.
        /// </summary>
        AxisBindings _bindings;

        #endregion

        #region Methods

        public override string ToString()
        {
            // Index 0 and 1 get fixed names; any other index is shown one-based, e.g. Index 2
            // gives "X Axis #3".
            if (Index == 0) return "Main X Axis"; else if (Index == 1)
                return "Secondary X Axis";
            else return string.Format(CultureInfo.InvariantCulture, "X Axis #{0}", Index + 1); 
        }



		#region IPropertyManagerContainer members

		PropertyManager.ContainerCollection ContainerCollection
		{
			get
			{
				// Built fresh on every access, so it always wraps whatever object _bindings
				// currently holds, including null.
				PropertyManager.ContainerCollection _containerCollection = new PropertyManager.ContainerCollection(1);
				_containerCollection.Add(_bindings, AxisXIndexes.BindingsIndex);
				return _containerCollection;
			}
		}

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Own state goes at the given level and index, the base axis at level + 1 index 0, and
			// the bindings at level + 1 index 1; RestorePropertyManagers must read them back in
			// this same order with the same numbers.
			this.__PropertyManager.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			// The set and dirty flags produced by the base call are passed by ref, so the bindings
			// can add to them rather than replace them.
			ContainerCollection.ResolveNestedProperties(ref this.__PropertyManager, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors ResolveNestedProperties step for step; changing the order or the level and
			// index arguments in only one of the two breaks restoring.
			this.__PropertyManager.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			ContainerCollection.RestorePropertyManagers(ref this.__PropertyManager, savedPropertyManagers, level + 1, 1, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			// Dirty state is cleared on the base axis first, then on the bindings through the
			// container.
			ContainerCollection.ResetDirty(ref __PropertyManager);
		}


		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			// Same order as ResetDirty: base first, then the bindings container.
			ContainerCollection.MakeSetDirty(ref this.__PropertyManager);
		}

		#endregion
		
		#region IPersistable members

		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			// Manager state is written before any property value; Load reads it back first in the
			// same position.
			this.__PropertyManager.Save(writer);
			SysaVo.WinForms.Internal.PersistableStyle _style = writer.Style;
			FileContents _fileContents = (FileContents)writer.FileContents;

			// Bindings are written only when the writer's file contents include DataBind; other
			// saves leave them out entirely.
			if ((_fileContents & FileContents.DataBind) != 0)
			{
				if (this.__PropertyManager.ShouldSerialize(writer, AxisXIndexes.BindingsIndex))
				{
                    // Written as an AxisBindings object, which then persists its own fields
                    // through its IPersistable.Save.
                    writer.WriteObject("Bindings", _bindings, typeof(AxisBindings));
       			}
			}
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			this.__PropertyManager.Load(reader);
			SysaVo.WinForms.Internal.PersistableStyle _style = reader.Style;
			// Without KeepOldValues a load acts as a full replace, so properties missing from the
			// stream fall back to defaults.
			bool _isDefault = (_style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;

			FileContents _fileContents = (FileContents)reader.FileContents;

			if ((_fileContents & FileContents.DataBind) != 0)
			{
				bool _isValueRead = false;
				if (this.__PropertyManager.ShouldSerialize(reader, AxisXIndexes.BindingsIndex))
				{
                    // The current _bindings is handed in as the existing value, and the result is
                    // stored through Set only if the reader reports a value was read.
                    AxisBindings _val_Bindings = (AxisBindings)reader.ReadObject("Bindings", _bindings, typeof(AxisBindings), out _isValueRead);
                    if (_isValueRead)
                        _bindings = this.__PropertyManager.Set(_val_Bindings, AxisXIndexes.BindingsIndex);
    			}
				// Example: loading DataBind content that has no Bindings entry under the default
				// style resets _bindings to a null default; with KeepOldValues the existing
				// bindings stay.
				if (_isDefault && !_isValueRead)
				{
					_bindings = this.__PropertyManager.Reset<AxisBindings>(AxisXIndexes.BindingsIndex, null);
				}
			}
		}

		/// <summary>
		/// Entry order defines the property indexes: "Bindings" is index 0.
		/// </summary>
		static readonly string[] PropertyNames = new string[]
		{
			"Bindings"
		};
		#endregion
        #endregion


        /// <summary>
        /// Holds the two data fields an X axis can be bound to plus the IsAnyLabelSet flag, and
        /// forwards data-field container requests to its ambient; it has its own property manager
        /// and persists as a nested object of the axis.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public sealed class AxisBindings : IRequiresAmbient, SysaVo.WinForms.Data.Internal.IDataFieldContainer, IPersistable, IPropertyManagerContainer
        {
            DataField _val_Label;
            DataField _val_KeyLabel;
            IAmbient __ambient;
            /// <summary>
            /// Order matches BindingPropertyIndexes: Label 0, KeyLabel 1, IsAnyLabelSet 2.
            /// </summary>
            static readonly string[] _dirtyPropertyNames = new string[]
            {
                "Label",
                "KeyLabel",
                "IsAnyLabelSet"
            };
            /// <summary>
            /// The IsAnyLabelSet index is passed in the second array, apart from the two field
            /// properties.
            /// </summary>
            PropertyManager __dirtyPropertyManager = new PropertyManager(_dirtyPropertyNames, new int[] { BindingPropertyIndexes.IsAnyLabelSetIndex });

            /// <summary>
            /// Leaves the ambient null, so the property setters skip notification until SetAmbient
            /// supplies one.
            /// </summary>
            public AxisBindings() { }

            internal AxisBindings(IAmbient ambient)
            {
                __ambient = ambient;
            }

            void IRequiresAmbient.SetAmbient(IAmbient ambient)
            {
                __ambient = ambient;
                // Fields assigned before an ambient existed are reported to the new ambient here.
                __ambient.OnDataFieldAdded(_val_Label);
                __ambient.OnDataFieldAdded(_val_KeyLabel);
            }

            SysaVo.WinForms.Data.DataFieldCollection SysaVo.WinForms.Data.Internal.IDataFieldContainer.DataFields
            {
                get
                {
                    // Delegates to the ambient when it also implements IDataFieldContainer;
                    // otherwise, including when there is no ambient, there is no field collection
                    // and null is returned.
                    SysaVo.WinForms.Data.Internal.IDataFieldContainer container = __ambient as SysaVo.WinForms.Data.Internal.IDataFieldContainer;
                    if (container != null)
                        return container.DataFields;
                    return null;
                }
            }

            void SysaVo.WinForms.Data.Internal.IDataFieldContainer.InvalidateData(ListChangedEventArgs args)
            {
                // With no suitable ambient the invalidation is dropped silently.
                SysaVo.WinForms.Data.Internal.IDataFieldContainer container = __ambient as SysaVo.WinForms.Data.Internal.IDataFieldContainer;
                if (container != null)
                    container.InvalidateData(args);
            }

            #region Members

            /// <summary>
            /// Set to true by either property setter, even when the value assigned is null; only
            /// Clear and Load set it back to false.
            /// </summary>
            internal bool IsAnyLabelSet { get; private set; }

            /// <summary>
            /// Unlike the Label setter this bypasses the property manager, leaves IsAnyLabelSet
            /// unchanged and does not notify the ambient.
            /// </summary>
            internal void SetLabelField(DataField dataField)
            {
                _val_Label = dataField;
            }

            internal void SetKeyLabelField(DataField dataField)
            {
                _val_KeyLabel = dataField;
            }

            internal void ResolveReferences(DataFieldCollection dataFields)
            {
                // Both fields are passed by ref with the collection, so DataField.ResolveReference
                // may replace the stored references.
                DataField.ResolveReference(ref _val_Label, dataFields);
                DataField.ResolveReference(ref _val_KeyLabel, dataFields);
            }

            [DefaultValue(null)]
            [TypeConverter(typeof(DataFieldReferenceConverter))]
            [NotifyParentProperty(true)]
            public DataField Label
            {
                get { return _val_Label; }
                set
                {
                    // The value is recorded in the dirty manager at LabelIndex, then the flag is
                    // raised and the ambient is told about the stored field.
                    _val_Label = __dirtyPropertyManager.Set(value, BindingPropertyIndexes.LabelIndex);
                    IsAnyLabelSet = true;
                    if (__ambient != null)
                        __ambient.OnDataFieldAdded(_val_Label);
                }
            }

            [DefaultValue(null)]
            [NotifyParentProperty(true)]
            [TypeConverter(typeof(DataFieldReferenceConverter))]
            public DataField KeyLabel
            {
                get { return _val_KeyLabel; }
                set
                {
                    // Same steps as Label, recorded at KeyLabelIndex.
                    _val_KeyLabel = __dirtyPropertyManager.Set(value, BindingPropertyIndexes.KeyLabelIndex);
                    IsAnyLabelSet = true;
                    if (__ambient != null)
                        __ambient.OnDataFieldAdded(_val_KeyLabel);
                }
            }

            public void Clear()
            {
                IsAnyLabelSet = false;
                // Both fields are reset through the manager to a null default, then, if an ambient
                // exists, a repaint is requested that also recalculates layout and rebinds data.
                _val_Label = __dirtyPropertyManager.Reset<DataField>(BindingPropertyIndexes.LabelIndex, null);
                _val_KeyLabel = __dirtyPropertyManager.Reset<DataField>(BindingPropertyIndexes.KeyLabelIndex, null);
                if (__ambient != null)
                    __ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.DataBind | RepaintFlags.ApplyToAll);
            }

            public override string ToString()
            {
                return "Data Bindings";
            }

            #endregion

            #region IPropertyManagerContainer members

            PropertyManager.ContainerCollection ContainerCollection
            {
                get
                {
                    // Entries are added at their dirty-manager indexes; IsAnyLabelSet has no entry
                    // because it is not an object.
                    PropertyManager.ContainerCollection _containerCollection = new PropertyManager.ContainerCollection(2);
                    _containerCollection.Add(_val_Label, BindingPropertyIndexes.LabelIndex);
                    _containerCollection.Add(_val_KeyLabel, BindingPropertyIndexes.KeyLabelIndex);
                    return _containerCollection;
                }
            }

            private void ResolveNestedProperties(BinaryWriter _BinaryWriter, int _Level, int _Index, bool _ReverseOperations, out bool _IsAnyPropertySet, out bool _IsAnyPropertyDirty)
            {
                __dirtyPropertyManager.SaveState(_BinaryWriter, _Level, _Index);
                // The out flags must be assigned before they can go by ref; starting false means
                // only the two field children can set them.
                _IsAnyPropertySet = _IsAnyPropertyDirty = false;
                // Children are resolved one level below this object, starting at index 0.
                ContainerCollection.ResolveNestedProperties(ref __dirtyPropertyManager, _BinaryWriter, _Level + 1, 0, _ReverseOperations, ref _IsAnyPropertySet, ref _IsAnyPropertyDirty);
            }

            /// <summary>
            /// Each explicit interface member here and below just forwards to the private method of
            /// the same name.
            /// </summary>
            void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter _BinaryWriter, int _Level, int _Index, bool _ReverseOperations, out bool _IsAnyPropertySet, out bool _IsAnyPropertyDirty)
            {
                ResolveNestedProperties(_BinaryWriter, _Level, _Index, _ReverseOperations, out _IsAnyPropertySet, out _IsAnyPropertyDirty);
            }

            private void RestorePropertyManagers(BinaryReader _BinaryReader, int _Level, int _Index, bool _ReverseOperations)
            {
                __dirtyPropertyManager.RestoreFromState(_BinaryReader, _Level, _Index);
                ContainerCollection.RestorePropertyManagers(ref __dirtyPropertyManager, _BinaryReader, _Level + 1, 0, _ReverseOperations);
            }

            void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader _BinaryReader, int _Level, int _Index, bool _ReverseOperations)
            {
                RestorePropertyManagers(_BinaryReader, _Level, _Index, _ReverseOperations);
            }

            private void ResetDirty()
            {
                // Only the child fields are affected; IsAnyLabelSet is not changed.
                ContainerCollection.ResetDirty(ref __dirtyPropertyManager);
            }

            void IPropertyManagerContainer.ResetDirty()
            {
                ResetDirty();
            }

            private void MakeSetDirty()
            {
                ContainerCollection.MakeSetDirty(ref __dirtyPropertyManager);
            }

            void IPropertyManagerContainer.MakeSetDirty()
            {
                MakeSetDirty();
            }

            #endregion
            #region IPersistable members

            #region Save

            void IPersistable.Save(IPersistWriter writer)
            {
                Save(writer);
            }

            void Save(IPersistWriter writer)
            {
                __dirtyPropertyManager.Save(writer);
                SysaVo.WinForms.Internal.PersistableStyle _style = writer.Style;
                // Each field is written only when the manager says it should be; IsAnyLabelSet is
                // written every time, while Load reads it only when ShouldSerialize allows.
                if (__dirtyPropertyManager.ShouldSerialize(writer, BindingPropertyIndexes.LabelIndex))
                    writer.WriteObject("Label", _val_Label, null);
                if (__dirtyPropertyManager.ShouldSerialize(writer, BindingPropertyIndexes.KeyLabelIndex))
                    writer.WriteObject("KeyLabel", _val_KeyLabel, null);
                writer.Write("IsAnyLabelSet", IsAnyLabelSet);
            }
            #endregion
            #region Load

            void IPersistable.Load(IPersistReader reader)
            {
                Load(reader);
            }

            void Load(IPersistReader reader)
            {
                __dirtyPropertyManager.Load(reader);
                SysaVo.WinForms.Internal.PersistableStyle _style = reader.Style;
                // Without KeepOldValues, any property not found in the stream is reset to its
                // default below.
                bool _isDefault = (_style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
                bool _isValueRead = false;
                if (__dirtyPropertyManager.ShouldSerialize(reader, BindingPropertyIndexes.LabelIndex))
                {
                    DataField _val__val_Label = (DataField)reader.ReadObject("Label", _val_Label, null, out _isValueRead);
                    if (_isValueRead)
                        _val_Label = __dirtyPropertyManager.Set(_val__val_Label, BindingPropertyIndexes.LabelIndex);
                }
                if (_isDefault && !_isValueRead)
                    _val_Label = __dirtyPropertyManager.Reset<DataField>(BindingPropertyIndexes.LabelIndex, null);

                // Cleared before each property so a value read for Label cannot stop KeyLabel from
                // being reset; e.g. Label found and KeyLabel absent under the default style keeps
                // the loaded Label and nulls KeyLabel.
                _isValueRead = false;
                if (__dirtyPropertyManager.ShouldSerialize(reader, BindingPropertyIndexes.KeyLabelIndex))
                {
                    DataField _val__val_KeyLabel = (DataField)reader.ReadObject("KeyLabel", _val_KeyLabel, null, out _isValueRead);
                    if (_isValueRead)
                        _val_KeyLabel = __dirtyPropertyManager.Set(_val__val_KeyLabel, BindingPropertyIndexes.KeyLabelIndex);
                }
                if (_isDefault && !_isValueRead)
                    _val_KeyLabel = __dirtyPropertyManager.Reset<DataField>(BindingPropertyIndexes.KeyLabelIndex, null);

                _isValueRead = false;
                if (__dirtyPropertyManager.ShouldSerialize(reader, BindingPropertyIndexes.IsAnyLabelSetIndex))
                {
                    bool _val_IsAnyLabelSet = false;
                    // Read reports whether the entry existed; the temporary keeps false when it
                    // did not.
                    _isValueRead = reader.Read("IsAnyLabelSet", ref _val_IsAnyLabelSet);
                    if (_isValueRead)
                        IsAnyLabelSet = _val_IsAnyLabelSet;
                }
                // A missing flag under the default style becomes false, matching a cleared
                // bindings object.
                if (_isDefault && !_isValueRead)
                    IsAnyLabelSet = false;
            }
            #endregion

            #endregion
            /// <summary>
            /// Must stay in the order of _dirtyPropertyNames, since both the manager and the
            /// container use these values as positions.
            /// </summary>
            private static class BindingPropertyIndexes
            {
                public const int LabelIndex = 0;
                public const int KeyLabelIndex = 1;
                public const int IsAnyLabelSetIndex = 2;
            };

        } //AxisBindings

		protected override void SetDataFieldInternal(DataField dataField, IDataAnalysisTransformer dataAnalysisTransformer)
		{
            // The field's extended settings decide its role: Label sets only the label field,
            // Grouping sets the label field and also adds the field to the transformer's grouping
            // list, and any other preference leaves the axis unchanged.
            XAxisPreference xAxisPreference = dataField.GetChartExtendedSettings().XAxisPreference;
            switch (xAxisPreference)
            {
                case XAxisPreference.Label:
                    // Goes through the Bindings getter, so bindings are created if missing;
                    // SetLabelField leaves IsAnyLabelSet untouched and does not notify the
                    // ambient.
                    Bindings.SetLabelField(dataField);
					break;
				case XAxisPreference.Grouping:
                    Bindings.SetLabelField(dataField);
					dataAnalysisTransformer.Grouping.Add(dataField);
					break;
			}
		}

        private static class AxisXIndexes
        {
            public const int BindingsIndex = 0;
        }

        #region override PDP
        /// <summary>
        /// Example with m_minXPix 100, m_maxXPix 500, m_xSign 1 and offset 30: 130 normally, 470
        /// when Inverted.
        /// </summary>
        protected override int OffsetToAbsolute(ScaleInfoBase scaleInfo, int offset)
        {
            if (Inverted)
                return scaleInfo.m_maxXPix - scaleInfo.m_xSign * offset;
            return (scaleInfo.m_minXPix + scaleInfo.m_xSign * offset);
        }
        /// <summary>
        /// Reverses OffsetToAbsolute when m_xSign is 1 or -1: pixel 130 gives (130 - 100) * 1 = 30,
        /// and when Inverted pixel 470 gives (500 - 470) * 1 = 30.
        /// </summary>
        protected override int AbsoluteToOffset(ScaleInfoBase scaleInfo, int pixel)
        {
            if (Inverted)
                return (scaleInfo.m_maxXPix - pixel) * scaleInfo.m_xSign;
            return (pixel - scaleInfo.m_minXPix) * scaleInfo.m_xSign;
        }

        internal protected override int GetSign(ScaleInfoBase scaleInfo)
        {
            // Inverting flips the direction, so the sign is negated to match the mirrored
            // conversions above.
            if (Inverted)
                return (-scaleInfo.m_xSign);
            return (scaleInfo.m_xSign);
        }
        #endregion

        protected override int[] GetCommandsInternal()
        {
            // The cast throws InvalidCastException if the ambient is not a Chart.
            var chart = (Chart)Ambient;
            // The move command's checked state is refreshed on every call, showing whether the
            // axis sits at the far position.
            Ambient.GetCommand(CommandId.MoveUpDown).Checked = Position == AxisPosition.Far;
            // Grouping and filtering commands are offered only when the data-analysis UI is
            // enabled. Otherwise the row/column swap and the move are listed.
            if (chart.DataSourceSettings.ShowDataAnalysisTransformerUI)
            {
                Ambient.GetCommand(CommandId.Grouping).Visible = chart.GroupingCommandVisible;
                Ambient.GetCommand(CommandId.GroupFiltering).Visible = chart.GroupFilterCommandVisible;
                // Array order is the order in which the command ids are returned.
                return new int[] { (int)CommandId.Pivoting, (int)CommandId.MoveUpDown, (int)CommandId.GroupFiltering, (int)CommandId.Grouping};
            }
            return new int[] { (int)CommandId.Pivoting, (int)CommandId.MoveUpDown };
        }
        #region override _PDP

        internal void GetDataField()
        {
            // Resets the Bindings property through the manager with a null default and stores the
            // result; if that result is null, the Bindings getter builds a new object on its next
            // read.
            _bindings = __PropertyManager.Reset<AxisBindings>(AxisXIndexes.BindingsIndex, null);
        }
        #endregion
    }
}
