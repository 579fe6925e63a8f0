using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The SERIES TYPES Sub Control
	/// </summary>
	class SeriesGalleryCtrl : MenuContainer
	{
		/// <summary>
		/// The gallery form is the only sub control this menu hosts.
		/// </summary>
		public override void CreateSubControls ( )
		{
			SubControls.Add ( new SeriesGalleryForm ( ) );
		}

		public override void Reset ( )
		{
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SeriesGalleryCtrl ( )
		{
		}
	}
}
