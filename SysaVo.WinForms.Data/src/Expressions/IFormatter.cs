using System;

namespace SysaVo.WinForms.Data.Expressions
{
  /// <summary>
  /// Formatter that turns filtering values, operands and conditions into nodes of a given type.
  /// </summary>
  /// <typeparam name="TNode">Type of the formatted result.</typeparam>
  public interface IFormatter<TNode>
  {
    /// <summary>
    /// Formats a string.
    /// </summary>
    TNode Format( string value );

    /// <summary>
    /// Formats a nullable double.
    /// </summary>
    TNode Format( double? value );

    /// <summary>
    /// Formats a nullable boolean.
    /// </summary>
    TNode Format( bool? value );

    /// <summary>
    /// Formats a nullable <see cref="System.DateTime"/>.
    /// </summary>
    TNode Format( DateTime? value );

    /// <summary>
    /// Formats a nullable <see cref="System.TimeSpan"/>.
    /// </summary>
    TNode Format( TimeSpan? value );

    /// <summary>
    /// Formats an <see cref="IOperand"/>.
    /// </summary>
    TNode Format( IOperand operand );

    /// <summary>
    /// Formats an <see cref="OperationBase"/>.
    /// </summary>
    TNode Format( OperationBase operation );

    /// <summary>
    /// Formats an <see cref="ILeafOperand"/>.
    /// </summary>
    TNode Format( ILeafOperand leaf );

    /// <summary>
    /// Formats a typed condition.
    /// </summary>
    /// <typeparam name="T">Generic type of condition.</typeparam>
    TNode Format<T>( Condition<T> condition )
      where T : IComparable;
  }
}
