using System;
using System.Collections.Generic;

namespace SysaVo.WinForms.Data.Internal
{
    /// <summary>
    /// Specialized collection for detailing information 
    /// that will be used when doing an Insert
    /// or Update
    /// </summary>
    public sealed class EditingDetailsCollection : SysaVo.WinForms.Internal.OrderedDictionary<String, EditingDetail>
    {
        /// <summary>
        /// Entries are keyed by the field's data path, so a second detail for the same field counts
        /// as a duplicate key.
        /// </summary>
        protected override string GetKeyFromValue(EditingDetail key)
        {
            return key.DataField.DataPath;
        }

        private DataFieldCollection m_fields;

        public EditingDetailsCollection(DataFieldCollection fields)
        {
            m_fields = fields;
        }

        public DataFieldCollection Fields
        {
            get
            {
                return m_fields;
            }
        }

        /// <summary>
        /// Adds the specified editing detail to the collection
        /// </summary>
        /// <param name="data"></param>
        public void Add(EditingDetail data)
        {
            if (data.DataField == null)
            { throw new ArgumentNullException("field cannot be null."); }
            // The field must belong to the collection given at construction.
            if (!m_fields.Contains(data.DataField))
            { throw new ArgumentException("field is not in the given collection of data fields."); }
            // DBNull is treated the same as null, so database-sourced values pass through this
            // check.
            if (data.RawValue == null || data.RawValue is DBNull)
            {
                // A null is refused only for AssumeValue fields with no NullValue. Other null usages accept it.
                if (data.DataField.NullUsage == NullUsage.AssumeValue && data.DataField.NullValue == null)
                {
                    throw new ArgumentException("Cannot add a null value when the field does not accept it.");
                }
            }
            else if (data.DataField.Type != data.RawValue.GetType())
            { throw new ArgumentException("Value is not of the same type as the field into which it is intended to go."); }
            base.Add(data);
        }

        /// <summary>
        /// Validates column values against the specified columns.  Returns true 
        /// if validation succeeds, otherwise false.
        /// </summary>
        /// <param name="errorMessage">Should validation fail, this 
        /// will contain detail about the error that occured</param>
        internal bool ValidateColumnValues(out string errorMessage)
        {
            // Every detail is checked. Only the last error found is reported, and the result is
            // false if any error is found.
            errorMessage = string.Empty;
            foreach (EditingDetail detail in this)
            {
                if(detail.RawValue != null && !(detail.RawValue is DBNull))
                {
                    if (detail.DataField.Type != detail.RawValue.GetType())
                    {
                        errorMessage = "Value is not of the same type as the field into which it is intended to go.";
                        continue;
                    }
                }
                else if (detail.DataField.NullUsage == NullUsage.AssumeValue && detail.DataField.NullValue == null)
                {
                    errorMessage = "Cannot use a null value on a field that does not accept nulls.";
                }
            }
            return string.IsNullOrEmpty(errorMessage);
        }
    }

    /// <summary>
    /// Detailed information about a edit value
    /// (such as the data field)
    /// </summary>
    public sealed class EditingDetail
    {
        public DataField DataField { get; set; }
        public object RawValue { get; set; }
        public object FormattedValue { get; set; }
    }
}
