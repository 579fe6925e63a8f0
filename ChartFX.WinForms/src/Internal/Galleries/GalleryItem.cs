/*
 * GalleryItems builds, on its first request, a table from category keys to arrays of GalleryItem,
 * and each item pairs a display text and thumbnail index with a gallery and its options. Both
 * expands one main type and up to two variants into 2D and 3D items, and a closure numbers the
 * thumbnails in creation order. GalleryItem.Apply writes the stored options onto the chart's
 * AllSeries and View3D. GalleryItemHelper then hides financial items when the chart has too few
 * series.
 */
namespace ChartFX.WinForms.Internal.Galleries
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using ChartFX.WinForms.Internal.UI;
    using SysaVo.WinForms.Data;

    /// <summary>
    /// One chart type of the gallery picker: its thumbnail (an index into the gallery strip
    /// image), and the gallery and options Apply sets on the chart.
    /// </summary>
    public sealed class GalleryItem : ImageListItem
    {
        private readonly Gallery gallery;
        private readonly bool is3D;
        private readonly Stacked stacked;
        private readonly BarShape? barShape;
        private readonly bool horizontal;

        public GalleryItem(string text, Image strip, int imageIndex, Gallery gallery, bool is3D)
            : this(text, strip, imageIndex, gallery, is3D, Stacked.No, null, false)
        {
        }

        public GalleryItem(string text, Image strip, int imageIndex, Gallery gallery, bool is3D, Stacked stacked, BarShape? barShape, bool horizontal)
            : base(strip, true, imageIndex)
        {
            this.Text = text;
            // The key is the gallery name, so items of one gallery share a key; Bars and Stacked
            // bars are both keyed by Gallery.Bar.
            this.Key = gallery.ToString();
            this.gallery = gallery;
            this.is3D = is3D;
            this.stacked = stacked;
            this.barShape = barShape;
            this.horizontal = horizontal;
        }

        /// <summary>True for the items of the 3D page.</summary>
        public bool Is3D
        {
            get { return this.is3D; }
        }

        public Gallery Gallery
        {
            get { return this.gallery; }
        }

        /// <summary>Makes the chart this type: gallery, 3D, stacking, bar shape and orientation.</summary>
        public void Apply(Chart chart)
        {
            chart.AllSeries.Gallery = this.gallery;
            chart.View3D.Enabled = this.is3D;
            chart.AllSeries.Stacked = this.stacked;
            chart.AllSeries.Horizontal = this.horizontal;
            // With no shape, the chart keeps whatever BarShape attribute it already has.
            if (this.barShape.HasValue)
                chart.AllSeries.SetAttribute(AttributeCode.BarShape, this.barShape.Value);
        }
    }

    /// <summary>
    /// The chart types of each gallery category (LINES, BARS, AREA, ...), in both 2D and 3D.
    /// </summary>
    internal static class GalleryItems
    {
        private static Dictionary<string, GalleryItem[]> categories;

        internal static GalleryItem[] GetCategory(string key)
        {
            // The table is built on the first call and reused by every later call.
            if (categories == null)
                categories = Build();
            GalleryItem[] items;
            // A null or unknown key returns a new empty array, never null.
            if (key != null && categories.TryGetValue(key, out items))
                return items;
            return new GalleryItem[0];
        }

        private static Dictionary<string, GalleryItem[]> Build()
        {
            Dictionary<string, GalleryItem[]> map = new Dictionary<string, GalleryItem[]>();
            Image strip = null;
            // The delegate captures index and increments it once per item, so thumbnail numbers
            // depend on the order of the assignments below; LINES takes 0 to 5 (Lines, Step, Curve
            // in 2D, then in 3D) and BARS takes 6 to 9.
            int index = 0;
            Func<string, Gallery, bool, Stacked, BarShape?, bool, GalleryItem> item = delegate(string text, Gallery g, bool d3, Stacked s, BarShape? shape, bool h)
            {
                return new GalleryItem(text, strip, index++, g, d3, s, shape, h);
            };
            map["LINES"] = Both(item, "Lines", Gallery.Lines, Stacked.No, null, false, "Step", Gallery.Step, "Curve", Gallery.Curve);
            // Because stacked3 is Normal, the "Stacked bars" variant is Stacked.Normal, and with
            // no shape3 it keeps the Rectangle shape.
            map["BARS"] = Both(item, "Bars", Gallery.Bar, Stacked.No, BarShape.Rectangle, false, "Stacked bars", Gallery.Bar, null, Gallery.Bar, Stacked.Normal);
            map["HBARS"] = Both(item, "Horizontal bars", Gallery.Bar, Stacked.No, BarShape.Rectangle, true, "Stacked horizontal bars", Gallery.Bar, null, Gallery.Bar, Stacked.Normal);
            // Here stacked3 is No, so "Cylinders" keeps the main Stacked.No and takes
            // BarShape.Cylinder from shape3.
            map["CONES"] = Both(item, "Cones", Gallery.Bar, Stacked.No, BarShape.Cone, false, "Cylinders", Gallery.Bar, null, Gallery.Bar, Stacked.No, BarShape.Cylinder);
            // The stacked3 value Normal applies to both variants, so "Curve area" is stacked as
            // well as "Stacked area".
            map["AREA"] = Both(item, "Area", Gallery.Area, Stacked.No, null, false, "Stacked area", Gallery.Area, "Curve area", Gallery.CurveArea, Stacked.Normal);
            // With both variant texts null, this category holds only Bubble, in 2D and 3D: two
            // items.
            map["BUBBLE"] = Both(item, "Bubble", Gallery.Bubble, Stacked.No, null, false, null, Gallery.Bubble, null, Gallery.Bubble);
            map["PIEDOUGHNUT"] = Both(item, "Pie", Gallery.Pie, Stacked.No, null, false, "Doughnut", Gallery.Doughnut, null, Gallery.Pie);
            map["PYRAMID"] = Both(item, "Pyramid", Gallery.Pyramid, Stacked.No, null, false, "Pyramid bars", Gallery.Bar, null, Gallery.Bar, Stacked.No, BarShape.Pyramid);
            map["SCATTER"] = Both(item, "Scatter", Gallery.Scatter, Stacked.No, null, false, null, Gallery.Scatter, null, Gallery.Scatter);
            // Categories built without Both get no 3D copies; here Surface is the only 3D item.
            map["SURFACECONTOUR"] = new GalleryItem[] { item("Contour", Gallery.Contour, false, Stacked.No, null, false), item("Surface", Gallery.Surface, true, Stacked.No, null, false) };
            map["RADARPOLAR"] = new GalleryItem[] { item("Radar", Gallery.Radar, false, Stacked.No, null, false), item("Polar", Gallery.Polar, false, Stacked.No, null, false) };
            map["COMBINATION"] = new GalleryItem[] { item("Pareto", Gallery.Pareto, false, Stacked.No, null, false) };
            map["FINANCIAL"] = new GalleryItem[] { item("High-low-close", Gallery.HighLowClose, false, Stacked.No, null, false), item("Open-high-low-close", Gallery.OpenHighLowClose, false, Stacked.No, null, false), item("Candlestick", Gallery.Candlestick, false, Stacked.No, null, false) };
            return map;
        }

        /// <summary>
        /// The items of a category in 2D and 3D: a main type, and up to two variants (a null text
        /// leaves a variant out).
        /// </summary>
        private static GalleryItem[] Both(Func<string, Gallery, bool, Stacked, BarShape?, bool, GalleryItem> item,
            string text, Gallery gallery, Stacked stacked, BarShape? shape, bool horizontal,
            string text2, Gallery gallery2, string text3, Gallery gallery3, Stacked stacked3 = Stacked.No, BarShape? shape3 = null)
        {
            List<GalleryItem> list = new List<GalleryItem>();
            // All 2D items come first in the array, followed by the same types in 3D.
            foreach (bool is3D in new bool[] { false, true })
            {
                list.Add(item(text, gallery, is3D, stacked, shape, horizontal));
                if (text2 != null)
                    list.Add(item(text2, gallery2, is3D, stacked3 == Stacked.No ? stacked : stacked3, shape3 ?? shape, horizontal));
                if (text3 != null)
                    list.Add(item(text3, gallery3, is3D, stacked3, shape3 ?? shape, horizontal));
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// Which chart types the picker offers for the chart.
    /// </summary>
    internal static class GalleryItemHelper
    {
        /// <summary>
        /// Every type applies, except that the financial types need at least three series.
        /// </summary>
        internal static bool ItemAppliesForChartType(GalleryItem item, Chart chart, IDataAnalysisTransformer transformer)
        {
            // A null item or chart hides the item.
            if (item == null || chart == null)
                return false;
            // HighLowClose needs three series, and OpenHighLowClose and Candlestick need four. A
            // chart with three series therefore offers High-low-close but neither of the other
            // two.
            switch (item.Gallery)
            {
                case Gallery.HighLowClose:
                    return chart.Data.Series >= 3;
                case Gallery.OpenHighLowClose:
                case Gallery.Candlestick:
                    return chart.Data.Series >= 4;
            }
            return true;
        }
    }
}
