/*
 * Receives the text for a label slot chosen by its integer index.
 */
namespace ChartFX.WinForms {
	internal interface IIndexedTextSetter {
		void SetLabel(int index, string text);
	}
}
