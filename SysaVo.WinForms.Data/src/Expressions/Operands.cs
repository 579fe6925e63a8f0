using System;
using System.Collections.Generic;

namespace SysaVo.WinForms.Data.Expressions
{
  /// <summary>
  /// Node of a filtering expression tree.
  /// </summary>
  public interface IOperand
  {
    IOperand[] Children { get; }

    /// <summary>
    /// Settable so a node can be attached under a new parent. Nothing here ties it to the parent's
    /// Children.
    /// </summary>
    IOperand Parent { get; set; }

    string ID { get; }

    T Format<T>( IFormatter<T> formatter );

    /// <summary>
    /// Returns IComparable so node results from a data row can be compared with each other.
    /// </summary>
    IComparable GetValue( object dataRow );

    void RemoveChild( IOperand child );

    void AddChild( IOperand child );

    void ReplaceChild( IOperand oldChild, IOperand newChild );

    bool ContainsDataField( DataField field );

    IList<DataField> GetDataFields();

    void UpdateDataFields( DataFieldCollection dataFields );
  }

  /// <summary>
  /// Node of a filtering expression tree with a typed value.
  /// </summary>
  /// <typeparam name="T">Type of the value.</typeparam>
  public interface IOperand<T> : IOperand
  {
    /// <summary>
    /// Typed counterpart of GetValue, for nodes whose result type is fixed.
    /// </summary>
    T GetTypedValue( object dataRow );
  }

  /// <summary>
  /// Leaf node bound to a data field.
  /// </summary>
  public interface ILeafOperand : IOperand
  {
    DataField DataField { get; }

    object Value { get; }
  }

  /// <summary>
  /// Operation with a left hand and a right hand operand.
  /// </summary>
  public interface IBinaryOperation : IOperand
  {
    IOperand LeftHandOperand { get; set; }

    IOperand RightHandOperand { get; set; }

    /// <summary>
    /// Input and output types may differ; a comparison can take numbers and yield a boolean.
    /// </summary>
    Type InputType { get; }

    Type OutputType { get; }
  }
}
