/*
 * Declares one GalleryMenu subclass for each chart category, and each subclass differs from the
 * others only in the constant string that its CategoryName override returns. None of these
 * subclasses holds state or adds behavior of its own. This makes a new category a matter of adding
 * another subclass with its own literal. Any use of that key happens outside these overrides.
 */
namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// This container's key is an empty string and so matches no named gallery category.
	/// </summary>
	internal class GalleryExtensionContainer : GalleryMenu
	{
		/// <summary>
		/// The getter returns an empty string instead of null, so a caller reading the key never
		/// gets null.
		/// </summary>
		protected override string CategoryName
		{
			get { return string.Empty; }
		}
	}

	/// <summary>
	/// Each key names the gallery category the container lists; the keys must stay distinct.
	/// </summary>
	internal class GalleryLineContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "LINES"; }
		}
	}

	/// <summary>
	/// Each container below has the same form: a read-only override that returns a fixed upper-case
	/// literal and has no setter, so an instance's category never changes once it is created.
	/// </summary>
	internal class GalleryBarContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "BARS"; }
		}
	}

	internal class GalleryHorizontalBarContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "HBARS"; }
		}
	}

	internal class GalleryConeContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "CONES"; }
		}
	}

	internal class GalleryAreaContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "AREA"; }
		}
	}

	internal class GalleryBubbleContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "BUBBLE"; }
		}
	}

	internal class GalleryPieDoughnutContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "PIEDOUGHNUT"; }
		}
	}

	internal class GalleryPyramidContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "PYRAMID"; }
		}
	}


	internal class GalleryScatterContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "SCATTER"; }
		}
	}

	internal class GallerySurfaceContourContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "SURFACECONTOUR"; }
		}
	}

	internal class GalleryRadarPolarContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "RADARPOLAR"; }
		}
	}

	internal class GalleryCombinationContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "COMBINATION"; }
		}
	}

	internal class GalleryFinancialContainer : GalleryMenu
	{
		protected override string CategoryName
		{
			get { return "FINANCIAL"; }
		}
	}
}
