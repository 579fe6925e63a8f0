/*
 * Lets an editable collection be told that editing has ended.
 */
namespace ChartFX.WinForms.Internal {
	public interface ICollectionEditable {
		void EndEdit();
	}
}
