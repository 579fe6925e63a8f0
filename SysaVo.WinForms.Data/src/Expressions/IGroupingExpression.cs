namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>
	/// Expression that gives the group key of a data row.
	/// </summary>
	public interface IGroupingExpression
	{
		IOperand Tree { get; }
	}
}
