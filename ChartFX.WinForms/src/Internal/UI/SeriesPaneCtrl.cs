/*
 * A MenuContainer whose drop-down form is SeriesPaneOptionForm; adds nothing else.
 */
namespace ChartFX.WinForms.Internal.UI
{
	internal class SeriesPaneCtrl : MenuContainer<SeriesPaneOptionForm>
	{
		public SeriesPaneCtrl()
		{
		}
	}
}
