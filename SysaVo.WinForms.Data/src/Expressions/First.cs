/*
 * Defines a leaf operand, identified as "first", that refers to one data field and never has
 * children. FirstBase stores the field. First<T> reports no children, ignores child edits and
 * passes formatting back to the formatter. When handed a new field collection, it rebinds its
 * field by ID.
 */
namespace SysaVo.WinForms.Data.Expressions
{
    using System.Collections.Generic;

    internal abstract class FirstBase
    {
        private DataField m_field;

        /// <summary>
        /// The field may be null; UpdateDataFields then leaves it unchanged.
        /// </summary>
        public FirstBase(DataField field)
        {
            m_field = field;
        }

        public DataField DataField
        {
            get
            {
                return m_field;
            }
            protected set
            {
                m_field = value;
            }
        }
    }

    internal sealed partial class First<T> : FirstBase, IOperand<T>
    {
        public First(DataField field) : base(field) { }

        public IOperand[] Children
        {
            // Builds a new empty array on every call, so no array is shared between callers.
            get { return new IOperand[] { }; }
        }

        public IOperand Parent { get; set; }

        public string ID { get { return "first"; } }

        public TFormat Format<TFormat>(IFormatter<TFormat> formatter)
        {
            return formatter.Format (this);
        }

        public void RemoveChild(IOperand child)
        {
            // No children, so do nothing
        }

        public void AddChild(IOperand child)
        {
            // No children, so do nothing
        }

        public void ReplaceChild(IOperand oldChild, IOperand newChild)
        {
            // No children, so do nothing
        }

        public bool ContainsDataField(DataField field)
        {
            // Relies on DataField's == comparison against the single stored field.
            return this.DataField == field;
        }

        public IList<DataField> GetDataFields()
        {
            // Always returns a one-element list, which holds null when no field is set.
            return new List<DataField> { this.DataField };
        }

        /// <summary>
        /// Swaps the stored field for the entry in dataFields with the same ID, so this operand
        /// then refers to that collection's instance. What happens when the ID is absent depends on
        /// the collection's indexer.
        /// </summary>
        void IOperand.UpdateDataFields(DataFieldCollection dataFields)
        {
            if (this.DataField != null)
                this.DataField = dataFields[this.DataField.ID];
        }
    }
}
