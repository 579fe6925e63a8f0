/*
 * Holds a Text string and can pass its label to an IIndexedTextSetter.
 */
namespace ChartFX.WinForms {
	internal interface ITextOwner {
		void ApplyLabel(IIndexedTextSetter setter);
		string Text
		{ get; set; }
	}
}
