namespace SysaVo.WinForms.Data.Expressions
{
    using System;
    using System.Globalization;

    internal sealed partial class First<T>
    {
        /// <summary>
        /// A query provider turns "first" into the field's first value over the query's rows.
        /// Evaluated on a single row in memory, that row's value of the field is the first value.
        /// </summary>
        public T GetTypedValue(object dataRow)
        {
            object value = this.DataField.GetValue(dataRow);
            if (value == null || value == DBNull.Value)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public IComparable GetValue(object dataRow)
        {
            return GetTypedValue(dataRow) as IComparable;
        }
    }
}
