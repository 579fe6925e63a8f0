/*
 * Ordered load stages, from Initial (0) through Stage5 (5).
 */
namespace ChartFX.WinForms {
	internal enum LoadStage {
		Initial,
		Stage1,
		Stage2,
		Stage3,
		Stage4,
		Stage5
	}
}
