using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Gallery;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The COLOUR AND STYLE Sub Control
	/// </summary>
	class SeriesColorAndStyleCtrl : MenuContainer<SeriesColorAndStyleOption>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SeriesColorAndStyleCtrl ( )
		{
		}
	}
}
