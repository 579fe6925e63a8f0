/*
 * Provides the base UserControl for editors that turn user input on a data field into a tree
 * filtering condition, along with the comparison condition classes those editors build. The editor
 * caches the condition it creates. Condition builds one through the overridable CreateCondition on
 * first read, and every change notification through OnConditionChanged drops the cache so the next
 * read builds afresh. Subclasses supply the condition, accept existing ones in
 * SetConditionProtected and copy settings in CopyValuesProtected, while the public wrappers keep
 * Mandatory in step. As a factory, an editor makes new editors of its own runtime type bound to a
 * given field.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Expressions.Internal;

namespace SysaVo.WinForms.Data.Internal
{
    [ToolboxItem(false)]
    public class ConditionEditorBase : UserControl, IFilteringConditionEditorFactory
    {
        #region Subclass - EqualFilteringCondition

        /// <summary>
        /// Compares the field with the value for equality; each nested condition class differs only
        /// in the operation name it passes to OperationBuilder. The getter calls the builder on
        /// every read and casts the result to a Boolean operand.
        /// </summary>
        public class EqualFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public EqualFilteringCondition() { }

            public EqualFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("equal", typeof(T)); }
            }
        }

        #endregion

        #region Subclass - NotEqualFilteringCondition

        /// <summary>
        /// Same pattern as EqualFilteringCondition with the "notEqual" operation; this class and
        /// the comparison classes after it are internal to the assembly.
        /// </summary>
        internal class NotEqualFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public NotEqualFilteringCondition() { }

            public NotEqualFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("notEqual", typeof(T)); }
            }
        }

        #endregion

        #region Subclass - LessThanFilteringCondition

        internal class LessThanFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public LessThanFilteringCondition() { }

            public LessThanFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("lessThan", typeof(T)); }
            }
        }

        #endregion

        #region Subclass - LessThanEqualFilteringCondition

        internal class LessThanEqualFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public LessThanEqualFilteringCondition() { }

            public LessThanEqualFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("lessThanEqual", typeof(T)); }
            }
        }

        #endregion

        #region Subclass - GreaterThanFilteringCondition

        internal class GreaterThanFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public GreaterThanFilteringCondition() { }

            public GreaterThanFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("greaterThan", typeof(T)); }
            }
        }

        #endregion

        #region Subclass - GreaterThanEqualFilteringCondition

        internal class GreaterThanEqualFilteringCondition<T> : TypedTreeFieldFilteringCondition<T>
        {
            public GreaterThanEqualFilteringCondition() { }

            public GreaterThanEqualFilteringCondition(DataField field, T value) : base(field, value) { return; }

            protected override IOperand<Boolean> TreeProtected
            {
                get { return (IOperand<Boolean>)OperationBuilder.BuildOperation("greaterThanEqual", typeof(T)); }
            }
        }

        #endregion

        private DataField m_dataField;
        private Boolean m_mandatory = false;
        /// <summary>
        /// Cached result of CreateCondition; null means Condition must build a new one on its next
        /// read.
        /// </summary>
        private ITreeFieldFilteringCondition m_condition;

        public event ConditionChangedEventHandler ConditionChanged;

        /// <summary>
        /// Builds a fresh editor through CreateEditorProtected, binds it to the field and forces
        /// Mandatory on. For an editor that starts at the default of false, that assignment also
        /// raises ConditionChanged on the new editor.
        /// </summary>
        ConditionEditorBase IFilteringConditionEditorFactory.CreateEditor(DataField dataField)
        {
            ConditionEditorBase res = CreateEditorProtected();
            res.DataField = dataField;
            res.Mandatory = true;
            return res;
        }

        internal Boolean Immediate { get; set; }

        /// <summary>
        /// Raises ConditionChanged with empty arguments, which also drops the cached condition.
        /// </summary>
        internal void ResetCondition()
        {
            OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        /// <summary>
        /// The cache is cleared before handlers run, so a handler that reads Condition gets one
        /// rebuilt from the editor's current state. An override that skips this base leaves the old
        /// condition cached and raises no event.
        /// </summary>
        protected virtual void OnConditionChanged(ConditionChangedEventArgs args)
        {
            m_condition = null;

            var eh = ConditionChanged;
            if (eh != null)
                eh(this, args);
            return;
        }

        /// <summary>
        /// Gets condition
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITreeFieldFilteringCondition Condition
        {
            get
            {
                // CreateCondition must return a non-null condition here because the next line
                // dereferences it; the base version returns null, so concrete editors override it.
                if (m_condition == null)
                    m_condition = CreateCondition();

                // Mandatory is copied on every read, so a cached condition still follows later
                // changes to the editor's flag.
                m_condition.Mandatory = Mandatory;
                return m_condition;
            }
        }

        /// <summary>
        /// Creates a new instance of the IFilteringCondition object.
        /// </summary>
        /// <returns></returns>
        protected virtual ITreeFieldFilteringCondition CreateCondition()
        {
            return null;
        }

        /// <summary>
        /// Creates a new instance of the ConditionEditorBase object for internal use.
        /// </summary>
        /// <returns></returns>
        protected virtual ConditionEditorBase CreateEditorProtected()
        {
            // Activator needs a public parameterless constructor on the runtime type; a subclass
            // without one has to override this method.
            Type type = GetType();
            return (ConditionEditorBase)Activator.CreateInstance(type);
        }

        public Boolean Mandatory
        {
            get { return m_mandatory; }

            set
            {
                // Only a real change raises ConditionChanged; assigning the current value does
                // nothing.
                if (m_mandatory != value)
                {
                    m_mandatory = value;
                    OnConditionChanged(ConditionChangedEventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets associated data field.
        /// </summary>
        public virtual DataField DataField
        {
            get { return m_dataField; }

            set
            {
                // The DataFieldSet hook runs only for a non-null field, and setting the field
                // neither raises ConditionChanged nor clears the cached condition.
                m_dataField = value;
                if (value != null)
                    DataFieldSet();
            }
        }

        /// <summary>
        /// Gets additional information about current condition.
        /// </summary>
        public virtual String DisplayString
        {
            get { return null; }
        }

        /// <summary>
        /// Copyes settings from specified editor.
        /// </summary>
        /// <param name="editor">Filtering condition editor</param>
        public void CopyValues(ConditionEditorBase editor)
        {
            // Mandatory is copied first, so its change notification fires before the subclass
            // copies its own values.
            Mandatory = editor.Mandatory;
            CopyValuesProtected(editor);
        }

        protected virtual void CopyValuesProtected(ConditionEditorBase editor)
        {
        }

        public Boolean SetCondition(ITreeFieldFilteringCondition condition)
        {
            // Mandatory is taken from the condition only when the subclass accepted it; with the
            // base SetConditionProtected, which returns false, nothing changes.
            Boolean res = SetConditionProtected(condition);
            if (res)
                Mandatory = condition.Mandatory;

            return res;
        }

        protected virtual Boolean SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            return false;
        }

        protected virtual void DataFieldSet()
        {

        }
    }
}
