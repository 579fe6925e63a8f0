using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Represents the binding of a data field to a property of the bound rows.
	/// </summary>
	[TypeConverter( typeof( InstanceDescriptorConverter ) )]
	public sealed class DataFieldMapping
	{
		NumericConverter _cNumberConv;
		ToStringConverter _cToStringConv;
		DataField _df;
		PropertyDescriptor _pd;
		DataFieldUsage _nUsage;
		int _nBindingIndex;
		string _sText;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataFieldMapping"/> class.
		/// </summary>
		public DataFieldMapping()
		{
		}

		public override string ToString()
		{
			// Returns an empty string rather than null when no field is bound.
			return DataField != null ? DataField.DataPath : string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataFieldMapping"/> class.
		/// </summary>
		/// <param name="field">The <see cref="DataField">field</see>.</param>
		/// <param name="propertyDescriptor">The <see cref="PropertyDescriptor"/>.</param>
		/// <param name="usage">The <see cref="DataFieldUsage">usage</see>.</param>
		public DataFieldMapping( DataField field, PropertyDescriptor propertyDescriptor, DataFieldUsage usage )
		{
			DataField = field;
			Usage = usage;
			PropertyDescriptor = propertyDescriptor;
		}

		/// <summary>
		/// Represents the instance of <see cref="DataField"/> referenced by this mapping.
		/// </summary>
		public DataField DataField {
			get { return _df; }
			private set { _df = value; }
		}

		/// <summary>
		/// Represents the instance of <see cref="System.ComponentModel.PropertyDescriptor"/> referenced by this mapping.
		/// </summary>
		public PropertyDescriptor PropertyDescriptor {
			get { return _pd; }
			private set { _pd = value; }
		}

		/// <summary>
		/// Represents the <see cref="Internal.DataFieldUsage">usage</see> of this mapping.
		/// </summary>
		public DataFieldUsage Usage {
			get { return _nUsage; }
			set { _nUsage = value; }
		}

		/// <summary>
		/// Represents an optional index, for use with a multi-dimensional
		/// field.
		/// </summary>
		public int BindingIndex {
			get { return _nBindingIndex; }
			set { _nBindingIndex = value; }
		}

		public string Text {
			get { return _sText; }
			set { _sText = value; }
		}

		/// <summary>
		/// Represents a display friendly name for this mapping.
		/// </summary>
		public string DisplayName {
			get {
				if ( DataField != null )
				{
					if ( !string.IsNullOrEmpty( Text ) )
						return Text;
					// When the field exposes more than one property descriptor, the descriptor's
					// name tells the mappings apart; otherwise the field's own name is used. An
					// explicit Text always wins.
					return ( (IDataFieldEx)DataField ).PropertyDescriptorCount > 1 ? PropertyDescriptor.DisplayName : DataField.DisplayName;
				}
				// With no field, Text is the only name available and may be null.
				return Text;
			}
		}

		public NumericConverter ToDoubleConverter {
			get
			{
				// The converter is fetched from the field once and cached, so later changes to the
				// field's converter are not seen by this mapping.
				if ( _cNumberConv == null )
					_cNumberConv = ( (IDataFieldEx)DataField ).DoubleConverter;
				return _cNumberConv;
			}
		}

		public ToStringConverter ToStringConverter {
			// A numeric converter is passed only when the property type is one the numeric field
			// supports; other types get a converter built with null.
			get { return _cToStringConv ?? ( _cToStringConv = new ToStringConverter( NumericDataField.SupportsDataType( PropertyDescriptor.PropertyType ) ?
																					 ToDoubleConverter : null ) ); }
		}

		public object GetValue( object currentRow )
		{
			object oValue = PropertyDescriptor.GetValue( currentRow );
			// A null read is replaced by the field's NullValue only when the field asks for it;
			// otherwise null is returned as is.
			return oValue == null && DataField.NullUsage == NullUsage.AssumeValue ? DataField.NullValue : oValue;
		}
	}
}
