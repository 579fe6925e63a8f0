using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter
	{
		/// <summary>
		/// The chart being painted, and the same chart as the ambient the painter asks for colours,
		/// strings and graphics preparation.
		/// </summary>
		internal Chart chartModel;

		internal IAmbient m_lo;

		/// <summary>
		/// Brush and pen used when only shapes matter (hit testing and measuring).
		/// </summary>
		internal Brush Dummybrush;

		internal Pen dummyPen;

		/// <summary>
		/// Caches the brushes, pens and fonts of the series being painted; released after each
		/// paint pass.
		/// </summary>
		private ElementDisposer m_markBarBase;

		/// <summary>
		/// The 3D engine saved while the painter works with another one.
		/// </summary>
		private IEngine3D m_savedEngine3D;

		/// <summary>
		/// The point label organizer active during the paint pass (null when it is off).
		/// </summary>
		private PointLabelOrganizer m_labelOrganizer;

		private IHitTestElement hitElement;

		private bool hasStackedLayout;

		private Bitmap hitBitmap;

		/// <summary>
		/// The brushes, pens and fonts cached for one level (series or point) and the attribute
		/// values they were built from.
		/// </summary>
		private struct SeriesSlot
		{
			public Brush fillBrush;
			public FillMode fillMode;
			public Color brushColor;
			public Color alternateColor;
			public HatchStyle pattern;
			public Image image;
			public int yPaneIndex;
			public Pen borderPen;
			public Pen markerPen;
			public Pen originalPen;
			public BorderEffect borderEffect;
			public Color penColor;
			public LineInfo line;
			public LineInfo border;
			public GalleryProp typeProp;
			public bool borders;
			public Font markerFont;
			public short markerSize;
			public string fontName;
			public FontStyle fontStyle;
		}

		private sealed partial class ElementDisposer
		{
			private SeriesSlot[] slots;
		}

		private sealed partial class PaneRectangleEnumerator
		{
			private int state;
			private Rectangle current;
			private int initialThreadId;
			private IEnumerable<Pane> panes;
			internal IEnumerable<Pane> panesArgument;
			private ScaleInfoBase scaleInfo;
			internal ScaleInfoBase scaleInfoArgument;
			private Pane pane;
			private IEnumerator<Pane> paneEnumerator;

			private void DisposeOnFault()
			{
				DisposeEnumerator();
			}
		}
	
		/// <summary>
		/// The pen and brush element outlines are drawn with into the hit-test bitmap.
		/// </summary>
		/// <summary>
		/// Segment break test of 2D lines: a run breaks where a point is flagged to start a new
		/// run (after a hidden point that is not interpolated) or where the style and fill change.
		/// </summary>
		public static bool BreakOnForce(PaintMarkBase paint, AttributesBase aFirst, AttributesBase aSecond, LogicalItem[] li, int firstIndex, int secondIndex)
		{
			if (secondIndex >= 0 && secondIndex < li.Length && li[secondIndex].ForceBreak)
				return true;
			return ShouldBreakSegment(paint, aFirst, aSecond, li, firstIndex, secondIndex);
		}

		internal System.Drawing.Pen m_hitTestPen = System.Drawing.Pens.Black;
		internal System.Drawing.Brush m_hitTestBrush = System.Drawing.Brushes.Black;
	}
}
