/*
 * Base for menu containers that each hold one gallery category. A subclass supplies the category
 * name. The constructor wraps that name in a GalleryForm, and CreateSubControls adds the form to
 * the container. ShouldShow asks the form whether the category has any item that applies to the
 * chart. GetContainerType is separate: it maps a gallery, plus a bar shape for bars, to the
 * container class for that chart type.
 */
using System;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal.Galleries;

namespace ChartFX.WinForms.Internal.UI
{
	internal abstract class GalleryMenu : MenuContainer
	{
		/// <summary>
		/// Form holding this category's items; created in the constructor and used by ShouldShow
		/// and CreateSubControls.
		/// </summary>
		GalleryForm m_type;
		#region Abstract Members
		protected abstract String CategoryName { get; }
		#endregion
		#region Protected Methods
		protected override bool ShouldShow(Object element)
		{
			// Decided by the hidden-category list and a count-only item pass, without filling the
			// strips.
			return m_type.IsCategoryVisible(element as Chart);
		}
		#endregion
		#region Public Methods
		public override void Reset()
		{
		}
		#endregion

		/// <summary>
		/// Returns null for any gallery, or bar shape, that is not listed, for example a Bar whose
		/// shape is not Rectangle, Cone or Pyramid.
		/// </summary>
		internal static Type GetContainerType(AttributesBase attributes)
		{
			Type t = null;
			Gallery g = attributes.gallery;

			switch (g)
			{
				case Gallery.Lines:
				case Gallery.Step:
				case Gallery.Curve:
					t = typeof(GalleryLineContainer);
					break;
				case Gallery.Bar:
					BarShape shape = attributes.barShape;
					switch (shape)
					{
						case BarShape.Rectangle:
							t = typeof(GalleryBarContainer);
							break;
						case BarShape.Cone:
							t = typeof(GalleryConeContainer);
							break;
						case BarShape.Pyramid:
							t = typeof(GalleryPyramidContainer);
							break;
					}
					break;
				case Gallery.Pie:
				case Gallery.Doughnut:
					t = typeof(GalleryPieDoughnutContainer);
					break;
				case Gallery.Area:
				case Gallery.CurveArea:
					t = typeof(GalleryAreaContainer);
					break;
				case Gallery.Pyramid:
					t = typeof(GalleryPyramidContainer);
					break;
				case Gallery.Scatter:
				case Gallery.Cube:
					t = typeof(GalleryScatterContainer);
					break;
				case Gallery.Radar:
					t = typeof(GalleryRadarPolarContainer);
					break;
				case Gallery.Pareto:
					t = typeof(GalleryCombinationContainer);
					break;
				case Gallery.Surface:
				case Gallery.Contour:
					t = typeof(GallerySurfaceContourContainer);
					break;
				// A rectangle-shaped Gantt maps to the horizontal bar container, while cone and
				// pyramid shapes map as they do for Bar.
				case Gallery.Gantt:
					shape = attributes.barShape;
					switch (shape)
					{
						case BarShape.Rectangle:
							t = typeof(GalleryHorizontalBarContainer);
							break;
						case BarShape.Cone:
							t = typeof(GalleryConeContainer);
							break;
						case BarShape.Pyramid:
							t = typeof(GalleryPyramidContainer);
							break;
					}
					break;
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					t = typeof(GalleryFinancialContainer);
					break;
				case Gallery.Bubble:
					t = typeof(GalleryBubbleContainer);
					break;
			}
			return t;
		}

		public GalleryMenu()
		{
			// CategoryName is abstract, so the subclass override runs here, before the subclass
			// constructor body has run.
			m_type = new GalleryForm(CategoryName);
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		}
		public override void CreateSubControls()
		{
			SubControls.Add(m_type);
		}
	}
}
