/*
 * Reads a border description from an IBorderStyleSource and holds the result as fields for
 * subclasses to paint from. The source is read in order: each GetLevel or GetName call takes the
 * next entry, so the order of reads in LoadAdornment is the data layout. LoadAdornment reads the
 * flags first, and those flags decide whether the border type, color and gradient entries are
 * present. It then reads a fixed run of rectangles and counts, calls the ReadExtras hook for
 * subclass data, and finally resets the source. ReadFlags reads only the flags, and subclasses
 * supply Dispose and CreateSnapshot.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartFX.WinForms.Adornments
{
    internal abstract class Adornment : IDisposable
    {
        internal Rectangle Padding;
        internal Rectangle Outline;
        internal Rectangle InnerBounds;
        internal Rectangle Extent;
        internal Rectangle Area;
        internal Rectangle Inset;
        internal Rectangle Offset;
        internal int Thickness;
        internal int Spacing;
        internal string Category;
        internal string Name;
        internal PainterFlags Flags;
        internal TitlePainter[] Parts;
        internal EdgeRect[] Markers;
        internal Rectangle Clip;
        internal Rectangle Viewport;
        internal SimpleBorderType BorderStyle;
        internal EdgeRect[] Gradients;
        internal LinearGradientMode GradientMode;
        internal ChartFX.WinForms.Adornments.Internal.AdornmentElementColor GradientColorRole;
        internal Color FillColor;
        internal ChartFX.WinForms.Adornments.Internal.AdornmentElementColor ColorRole;
        public Adornment()
        {
            // Border stays the color role unless the loaded data names another role.
            this.ColorRole = ChartFX.WinForms.Adornments.Internal.AdornmentElementColor.Border;
        }



        public abstract void Dispose();

        public abstract AdornmentPainter CreateSnapshot();


        /// <summary>
        /// Takes four consecutive levels as x, y, width and height, so each call advances the
        /// source by four entries.
        /// </summary>
        internal static Rectangle ReadRectangle(IBorderStyleSource source)
        {
            int x = source.GetLevel();
            int y = source.GetLevel();
            int width = source.GetLevel();
            int height = source.GetLevel();
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Accepts "r,g,b" or "a,r,g,b". Null or empty text gives Transparent, and any other part
        /// count gives Color.Empty. A part that is not a number makes int.Parse throw, and a value
        /// outside 0 to 255 makes Color.FromArgb throw.
        /// </summary>
        internal static Color ParseColor(string text)
        {
            if (text == null || text.Length == 0)
            {
                return Color.Transparent;
            }
            string[] strArray = text.Split(',');
            int index;
            int alpha;
            // With three parts alpha is 255, so "255,0,0" yields an opaque red.
            if (strArray.Length == 3)
            {
                index = 0;
                alpha = 255;
            }
            else if (strArray.Length == 4)
            {
                // Part 0 holds alpha here, so the color parts start at 1; "128,0,0,255" gives a
                // half-transparent blue.
                index = 1;
                alpha = int.Parse(strArray[0]);
            }
            else
            {
                return Color.Empty;
            }
            int red = int.Parse(strArray[index++]);
            int green = int.Parse(strArray[index++]);
            int blue = int.Parse(strArray[index++]);
            return Color.FromArgb(alpha, red, green, blue);
        }

        internal static Color ReadColor(IBorderStyleSource source)
        {
            return ParseColor(source.GetName());
        }

        /// <summary>
        /// Reads a count, then five levels per entry in the order edges, left, top, right, bottom.
        /// A count of zero returns null rather than an empty array, so callers must check for null.
        /// </summary>
        internal static EdgeRect[] ReadGradients(IBorderStyleSource source)
        {
            int count = source.GetLevel();
            if (count == 0)
            {
                return null;
            }
            EdgeRect[] list = new EdgeRect[count];
            int index = 0;
            while (index < count)
            {
                list[index].Edges = (EdgeFlags) source.GetLevel();
                list[index].Left = source.GetLevel();
                list[index].Top = source.GetLevel();
                list[index].Right = source.GetLevel();
                list[index].Bottom = source.GetLevel();
                index++;
            }
            return list;
        }

        /// <summary>
        /// Parses the next name case-insensitively as a member of the given enum type, and
        /// comma-separated names combine flags. An unknown name throws.
        /// </summary>
        private static Enum ReadOption(IBorderStyleSource source, Type type)
        {
            string value = source.GetName();
            return (Enum) Enum.Parse(type, value, true);
        }

        /// <summary>
        /// Leaves every field unchanged when the source is null or the section is absent. When no
        /// section is passed, one is built from the name and ".txt" by source.Format.
        /// </summary>
        protected void LoadAdornment(IBorderStyleSource source, string name, string section)
        {
            if (source == null)
            {
                return;
            }
            if (section == null)
            {
                section = source.Format(null, name, ".txt", FillFlags.Append);
            }
            if (!source.Contains(section))
            {
                return;
            }
            this.Flags = (PainterFlags) ReadOption(source, typeof(PainterFlags));
            if ((this.Flags & PainterFlags.InternalRectObj) != 0)
            {
                this.BorderStyle = (SimpleBorderType) ReadOption(source, typeof(SimpleBorderType));
            }
            if ((this.Flags & PainterFlags.BorderColor) != 0)
            {
                string color = source.GetName();
                // A comma marks a literal color, which sets FillColor. Otherwise the text is a
                // role name: "Border" sets ColorRole and leaves FillColor empty.
                if (color.IndexOf(',') != -1)
                {
                    this.FillColor = ParseColor(color);
                }
                else
                {
                    this.ColorRole = (ChartFX.WinForms.Adornments.Internal.AdornmentElementColor) Enum.Parse(typeof(ChartFX.WinForms.Adornments.Internal.AdornmentElementColor), color, true);
                }
            }
            // These reads must stay in exactly this order, because each one takes the next entry
            // from the source.
            this.Name = source.GetName();
            this.Category = source.GetName();
            this.Outline = ReadRectangle(source);
            this.InnerBounds = ReadRectangle(source);
            this.Area = ReadRectangle(source);
            this.Padding = ReadRectangle(source);
            this.Offset = ReadRectangle(source);
            this.Thickness = source.GetLevel();
            this.Inset = ReadRectangle(source);
            this.Spacing = source.GetLevel();
            this.Clip = ReadRectangle(source);
            this.Viewport = ReadRectangle(source);
            this.Markers = ReadGradients(source);
            this.Extent = ReadRectangle(source);
            // A count of zero leaves Parts null. Each TitlePainter is built from the same source
            // and reads its own entries, so it takes the entries that follow.
            int count = source.GetLevel();
            if (count != 0)
            {
                this.Parts = new TitlePainter[count];
                int index = 0;
                while (index < count)
                {
                    this.Parts[index] = new TitlePainter(source);
                    index++;
                }
            }
            // The gradient mode, role and list are present in the data only when GradientList is
            // set. Without that flag, Gradients stays null.
            if ((this.Flags & PainterFlags.GradientList) != 0)
            {
                this.GradientMode = (LinearGradientMode) ReadOption(source, typeof(LinearGradientMode));
                this.GradientColorRole = (ChartFX.WinForms.Adornments.Internal.AdornmentElementColor) ReadOption(source, typeof(ChartFX.WinForms.Adornments.Internal.AdornmentElementColor));
                this.Gradients = ReadGradients(source);
            }
            // The hook runs before Reset, so a subclass continues reading exactly where the base
            // fields ended.
            this.ReadExtras(source);
            source.Reset();
        }

        /// <summary>
        /// The base adornment has no further data, so by default nothing is read.
        /// </summary>
        protected virtual void ReadExtras(IBorderStyleSource source)
        {
        }

        /// <summary>
        /// Returns 0 when the section is absent. Otherwise it reads the flags and, with
        /// InternalRectObj set, also takes the border type entry. It then resets the source so
        /// LoadAdornment can read the same section from the start.
        /// </summary>
        public static PainterFlags ReadFlags(IBorderStyleSource source, string section, out string name)
        {
            PainterFlags flags = 0;
            name = null;
            if (source.Contains(section))
            {
                flags = (PainterFlags) ReadOption(source, typeof(PainterFlags));
                if ((flags & PainterFlags.InternalRectObj) != 0)
                {
                    source.GetName();
                }
                source.Reset();
            }
            return flags;
        }
    }
}
