/*
 * Callbacks for one hit-test interaction: start, move, end or cancel, plus hover, each with
 * HitTestEventArgs.
 */
namespace ChartFX.WinForms {
	internal interface IHitTestHandler {
		void OnHitTestStart(HitTestEventArgs e);
		void OnHitTestMove(HitTestEventArgs e);
		void OnHitTestEnd(HitTestEventArgs e);
		void OnHitTestCancel(HitTestEventArgs e);
		void OnHitTestHover(HitTestEventArgs e);
	}
}
