namespace SysaVo.WinForms.Data
{
	public abstract partial class DataField
	{
		/// <summary>
		/// Marks a group membership that puts every row in one group (ConstantGrouping): it adds no
		/// grouping key to a query.
		/// </summary>
		public interface IConstantGrouping
		{
		}
	}
}
