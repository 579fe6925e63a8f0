namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Groups the changes made between BeginOperation and EndOperation into one operation that can
	/// be undone; CancelOperation drops the pending one.
	/// </summary>
	public interface IReversibleOperationProvider
	{
		bool BeginOperation();

		void EndOperation(string name);

		void CancelOperation();
	}
}
