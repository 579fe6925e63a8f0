/*
 * Something that can be told to refresh itself with one parameterless call.
 */
namespace ChartFX.WinForms {
	internal interface IRefreshable {
		void Refresh();
	}
}
