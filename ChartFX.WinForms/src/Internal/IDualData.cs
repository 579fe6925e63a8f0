/*
 * Pairs processed and raw IDataEx views behind a DualData switch.
 */
namespace ChartFX.WinForms.Internal {


	public interface IDualData {

		IDataEx Data{ get; }
		IDataEx RawData{ get; }
		bool DualData{ get; set; }
		bool RecalculateScaleIfNeeded();
		void PrepareRandomDataIfNeeded();

	}

}
