namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// This container's key is an empty string and so matches no named gallery category.
	/// </summary>
	internal class GalleryExtensionContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return string.Empty; }
		}
	}

	/// <summary>
	/// Each key names the gallery category the container lists; the keys must stay distinct.
	/// </summary>
	internal class GalleryLineContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "LINES"; }
		}
	}

	internal class GalleryBarContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "BARS"; }
		}
	}

	internal class GalleryHorizontalBarContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "HBARS"; }
		}
	}

	internal class GalleryConeContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "CONES"; }
		}
	}

	internal class GalleryAreaContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "AREA"; }
		}
	}

	internal class GalleryBubbleContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "BUBBLE"; }
		}
	}

	internal class GalleryPieDoughnutContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "PIEDOUGHNUT"; }
		}
	}

	internal class GalleryPyramidContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "PYRAMID"; }
		}
	}


	internal class GalleryScatterContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "SCATTER"; }
		}
	}

	internal class GallerySurfaceContourContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "SURFACECONTOUR"; }
		}
	}

	internal class GalleryRadarPolarContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "RADARPOLAR"; }
		}
	}

	internal class GalleryCombinationContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "COMBINATION"; }
		}
	}

	internal class GalleryFinancialContainer : GalleryMenu
	{
		protected override string Key
		{
			get { return "FINANCIAL"; }
		}
	}
}
