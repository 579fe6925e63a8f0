using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The PointLabelsCtrl Sub Control
	/// </summary>
	class PointLabelsCtrl : MenuContainer<PointLabelsForm>
	{
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public PointLabelsCtrl ( )
		{
		}
	}
}
