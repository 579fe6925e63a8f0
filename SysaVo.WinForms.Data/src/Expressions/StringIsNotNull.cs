namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>
	/// Represents the "string is not null" expression.
	/// </summary>
	public sealed class StringIsNotNull : UnaryOperation<bool, string>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StringIsNotNull"/> class.
		/// </summary>
		public StringIsNotNull()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringIsNotNull"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		public StringIsNotNull(StringDataField field) : base((DataField)field)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringIsNotNull"/> class.
		/// </summary>
		/// <param name="operand">The operand.</param>
		public StringIsNotNull(IOperand<string> operand) : base(operand)
		{
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public override string ID
		{
			get
			{
				// The ID is the inherited IsNotNull value, not one specific to strings.
				return IsNotNull;
			}
		}

		/// <summary>
		/// Gets the typed value.
		/// </summary>
		/// <param name="dataRow">The data row.</param>
		/// <returns>The value.</returns>
		public override bool GetTypedValue(object dataRow)
		{
			// Only a null reference from the operand gives false. An empty string is still a
			// value, so it gives true. The result goes through GetValue rather than a typed
			// getter, so the check is a plain reference comparison with null.
			return Operand.GetValue(dataRow) != null;
		}
	}
}
