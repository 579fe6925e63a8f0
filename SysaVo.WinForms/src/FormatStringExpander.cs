using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Globalization;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Class implementation that parses a text format string into an object (a list of tokens) 
    /// that can than be repetitively expanded without parsing using either the default expansion 
    /// mechanism or a user provided expansion callback delegate.
    /// </summary>
	public sealed partial class FormatStringExpander : ICloneable
	{
		#region Nested types

        /// <summary>
        /// Delegate type for the user provided macro expansion callback function.
        /// </summary>
        /// <param name="token">Macro token being processed for expansion</param>
        /// <returns>Expansion result represented as an object that supports IRenderable interface</returns>
        public delegate IRenderableItem MacroExpanderDelegate(ExpandableMacro token);

        /// <summary>
        /// Defines the interface in the object model to allow rendering the formatting result.
        /// </summary>
        public interface IRenderableItem
        {
            /// <summary>
            /// Renders the object.
            /// </summary>
            /// <param name="gx">Graphics to render on</param>
            /// <param name="font">Font to use for rendering</param>
            /// <param name="brush">Brush to use for rendering</param>
            /// <param name="location">Upper-left corner of the rendering area</param>
            void Paint(IGraphicsEx gx, Font font, Brush brush, PointF location);
            /// <summary>
            /// Measures the object.
            /// </summary>
            /// <param name="gx">Graphics to render on</param>
            /// <param name="font">Font to calculate with</param>
            /// <returns>Bounding box for the object</returns>
            SizeF Measure(IGraphicsEx gx, Font font);
            /// <summary>
            /// Represents the value of the object.
            /// </summary>
            object Value { get; set; }
        }

        /// <summary>
        /// Implements the IRenderable interface for textual data.
        /// </summary>
        public class TextItem : IRenderableItem
        {
            /// <summary>
            /// TextItem literal to be rendered.
            /// </summary>
            public string m_text;

            #region IRenderableItem Members

            /// <summary>
            /// Constructs a TextItem object that contains the supplied data.
            /// </summary>
            /// <param name="text">Data to be rendered as string</param>
            public TextItem(string text) { m_text = text; }
            
            /// <summary>
            /// Default constructor for the TextItem object.
            /// </summary>
            public TextItem() { }
            
            /// <summary>
            /// Render the TextItem on the supplied Graphics object.
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="font"></param>
            /// <param name="brush"></param>
            /// <param name="location"></param>
            public void Paint(IGraphicsEx gx, Font font, Brush brush, PointF location)
            {
                if (m_text == null) return;
                gx.DrawString(m_text, font, brush, location.X, location.Y, StringFormat.GenericDefault);
            }

            /// <summary>
            /// Calculates bounding box for the provided data, taking into account new line indications.
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="font"></param>
            /// <returns></returns>
            public SizeF Measure(IGraphicsEx gx, Font font)
            {
                if (string.IsNullOrEmpty(m_text)) return SizeF.Empty;
                string[] lines = m_text.Split('\n');
                SizeF size = new SizeF(0, 0);
                foreach (string s in lines)
                {
                    // The whole text is measured on each pass, not just line s, so every line gets
                    // the width of all the text. The height adds one font height per line.
                    SizeF lineSize = gx.MeasureString(m_text, font, 0, false);
                    size.Height += font.Height;
                    size.Width = Math.Max(lineSize.Width, size.Width);
                }
                return size;
            }

            /// <summary>
            /// Value of the object
            /// </summary>
            public object Value
            {
                get
                {
                    return m_text;
                }
                set
                {
                    m_text = (value == null) ? null : value.ToString();
                }
            }

            #endregion

            /// <summary>
            /// Returns the value of the TextItem as a string.
            /// </summary>
            /// <returns>String value of the TextItem</returns>
            public override string ToString()
            {
                return m_text ?? string.Empty;
            }
        }
        
        /// <summary>
        /// Base token type.
        /// </summary>
        public abstract class Token
        {
            private string m_value;
            private int m_offsetWithinFormat;
            private int m_lenght;
            private IRenderableItem m_item;
            private PointF m_cellOffset;

            /// <summary>
            /// Whether the token represent a separator or not
            /// </summary>
            public abstract bool IsSeparator { get; }

            /// <summary>
            /// Whether the token represent a field or not
            /// </summary>
            public abstract bool IsField { get; }

            /// <summary>
            /// Gets the index part within the token
            /// </summary>
            public abstract int Index { get; }

            /// <summary>
            /// Gets the offset part within the token
            /// </summary>
            public abstract int Offset { get; }

            /// <summary>
            /// Actual value of the token
            /// </summary>
            public string Value
            {
                get { return m_value; }
                protected set { m_value = value; }
            }

            /// <summary>
            /// Returns the value of the token
            /// </summary>
            /// <returns>Token's value</returns>
            public override string ToString()
            {
                return m_value;
            }

            /// <summary>
            /// Offset within the format text where the token is found
            /// </summary>
            public int OffsetWithinFormat
            {
                get { return m_offsetWithinFormat; }
                set { m_offsetWithinFormat = value; }
            }

            /// <summary>
            /// Length of the token within the format string
            /// </summary>
            public int Lenght
            {
                get { return m_lenght; }
                set { m_lenght = value; }
            }

            /// <summary>
            /// Renderable object of the token
            /// </summary>
            public IRenderableItem RenderableItem
            {
                get { return m_item; }
                protected set { m_item = value; }
            }

            /// <summary>
            /// Returns or sets offset of the item within the text structure
            /// rendering chunk it normally belongs to.
            /// </summary>
            public PointF CellOffset
            {
                get { return m_cellOffset; }
                set { m_cellOffset = value; }
            }

            /// <summary>
            /// Expands (performs context related substitution) of the token 
            /// (applicabel if token represents a macro)
            /// </summary>
            /// <param name="expander">User provided macro expansion callback</param>
            public abstract void Expand(MacroExpanderDelegate expander);
        }

        /// <summary>
        /// Implementation of a macro token, dealing with either indexed inline macro 
        /// or a field macro.
        /// </summary>
        public class ExpandableMacro : Token
        {
            private readonly int m_index;
            private readonly int m_offset;
            private readonly bool m_isField;

            /// <summary>
            /// Constructs an ExpandableMacro token based on the supplied text.
            /// </summary>
            /// <param name="value">String representation of the macro</param>
            public ExpandableMacro(string value)
            {
                m_offset = m_index = 0;

                int n1 = value.IndexOf('[');
                if (n1 >= 0)
                {
                    int n2 = value.IndexOf(']', n1 + 1);
                    if (n2 >= 0)
                    {
                        // When the index text does not parse, TryParse leaves the index at 0. The
                        // bracketed part is cut off before the dash is searched for.
                        int.TryParse(value.Substring(n1 + 1, n2 - n1 - 1), out m_index);
                        value = value.Substring(0, n1);
                    }
                }

                int n1d = value.IndexOf('-');
                if (n1d >= 0)
                {
                    // Everything after the first dash is taken as the offset. For example,
                    // "field:Name-3[2]" gives index 2, offset 3 and value "Name".
                    int.TryParse(value.Substring(n1d + 1), out m_offset);
                    value = value.Substring(0, n1d);
                }

                m_isField = value.StartsWith("field:", StringComparison.InvariantCultureIgnoreCase);
                if (m_isField)
                {
                    // Six is the length of the prefix "field:".
                    value = value.Substring(6);
                }
                
                Value = value;
            }

            /// <summary>
            /// Is this ExpandableMacro a field macro or not
            /// </summary>
            public override bool IsField { get { return m_isField; } }

            /// <summary>
            /// Index part of the macro
            /// </summary>
            public override int Index { get { return m_index; } }
            
            /// <summary>
            /// Offset part of the macros
            /// </summary>
            public override int Offset { get { return m_offset; } }
            
            /// <summary>
            /// Expandable macros themselves cannot be separarator tokens.
            /// </summary>
            public override bool IsSeparator { get { return false; } }
            
            /// <summary>
            /// <see cref="Token.Expand"/>
            /// </summary>
            /// <param name="expander"></param>
            public override void Expand(MacroExpanderDelegate expander)
            {
                // Without an expander a macro expands to no value, like an empty macro.
                RenderableItem = expander != null ? expander(this) : new TextItem();
            }

            /// <summary>
            /// Returns and ExpandableMacro's value.
            /// </summary>
            /// <returns>String representation of the macro token.</returns>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}-{1}[{2}]", Value, Index, Offset);
            }
        }
        
        /// <summary>
        /// Defines font, size, color, and other text characteristics.
        /// </summary>
        public class TextAttributes
        {
            private string m_name = null;
            private FontStyle m_style;
            private float m_size = 0;
            private Color m_color = Color.Empty;

            /// <summary>
            /// Constructs TextAttributes object based on a referenced one.
            /// </summary>
            /// <param name="reference">Referenced TextAttributes object</param>
            public TextAttributes(TextAttributes reference)
            {
                Name = reference.Name;
                Style = reference.Style;
                Size = reference.Size;
                Color = reference.Color;
            }

            /// <summary>
            /// Default constructor for the TextAttributes object.
            /// </summary>
            public TextAttributes() { }

            /// <summary>
            /// Name of the font
            /// </summary>
            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }

            /// <summary>
            /// Font style
            /// </summary>
            public FontStyle Style
            {
                get { return m_style; }
                set { m_style = value; }
            }

            /// <summary>
            /// Font size
            /// </summary>
            public float Size
            {
                get { return m_size; }
                set { m_size = value; }
            }
            
            /// <summary>
            /// Font color
            /// </summary>
            public Color Color
            {
                get { return m_color; }
                set { m_color = value; }
            }

            /// <summary>
            /// Retrieves a specific System.Drawing.Font Object given a base object
            /// to use for certain members which are not part of the formatting.
            /// </summary>
            /// <param name="fontBase">Base font</param>
            /// <returns>Specific font.</returns>
            public Font GetFont(Font fontBase) 
            {
                // A style below zero stands for the unset value -1, and in that case the base
                // font's style is used. A size of 0 means the base size is inherited.
                return new Font(
                    Name ?? fontBase.Name,
                    Size != 0 ? Size : fontBase.Size,
                    Style >= 0 ? Style : fontBase.Style);
            }

            /// <summary>
            /// Retrieves a specific System.Drawing.Brush object based off a color.
            /// </summary>
            /// <param name="colorBase">Base color.</param>
            /// <returns>Specific brush</returns>
            public Brush GetBrush(Color colorBase) 
            { 
                return new SolidBrush(Color.IsEmpty ? colorBase : Color); 
            }
        }

        /// <summary>
        /// Defines an object in the object model of the FormatStringExpander that
        /// implements structured representation of the formatted result.
        /// </summary>
        abstract class LayoutNode
        {
            private SizeF m_size;
            private PointF m_location;
            private IList<LayoutNode> m_children;
            private TextAttributes m_attributes;

            /// <summary>
            /// Helper for constructing abstract node types.
            /// </summary>
            public LayoutNode()
            {
                m_children = new List<LayoutNode>();
            }

            /// <summary>
            /// Abstract method to calculate and store size of this node and its children.
            /// </summary>
            /// <param name="gx">Graphics for rendering</param>
            /// <param name="fontBase">Base font for rendering</param>
            public abstract void MeasureContent(IGraphicsEx gx, Font fontBase);

            /// <summary>
            /// Size of the node
            /// </summary>
            public SizeF Size2
            {
                get { return m_size; }
            }

            /// <summary>
            /// Sets the size of the node
            /// </summary>
            public SizeF Size3
            {
                set { m_size = value; }
            }

            /// <summary>
            /// Rendering location of the node
            /// </summary>
            public PointF Location
            {
                get { return m_location; }
                internal set { m_location = value; }
            }

            /// <summary>
            /// List of child nodes
            /// </summary>
            public IList<LayoutNode> Children
            {
                get { return m_children; }
                private set { m_children = value; }
            }

            /// <summary>
            /// Text attributes of the node
            /// </summary>
            public TextAttributes Attributes
            {
                get { return m_attributes; }
                set { m_attributes = value; }
            }

            /// <summary>
            /// Virtual function that renders the entire node structure.
            /// </summary>
            /// <param name="gx">Graphics for rendering</param>
            /// <param name="baseFont">Base font for rendering</param>
            /// <param name="baseColor">Base color for rendering</param>
            /// <param name="offset">Offset of the node</param>
            public virtual void Paint2(IGraphicsEx gx, Font baseFont, Color baseColor, PointF offset)
            {
                // Child positions are relative, so each level adds its own location before
                // painting its children.
                offset = new PointF(offset.X + Location.X, offset.Y + Location.Y);
                foreach (LayoutNode node in Children) 
                    node.Paint2(gx, baseFont, baseColor, offset);
            }
        }

        /// <summary>
        /// Run of tokens sharing the same text attributes
        /// </summary>
        sealed class InlineRun : LayoutNode
        {
            private IList<Token> m_tokens;

            /// <summary>
            /// Default constructor, creates an empty token list.
            /// </summary>
            public InlineRun() 
            { 
                m_tokens = new List<Token>(); 
            }

            /// <summary>
            /// List of tokens represented by the node
            /// </summary>
            public IList<Token> Tokens
            {
                get { return m_tokens; }
                private set { m_tokens = value; }
            }

            /// <summary>
            /// <see cref="FormatStringExpander.LayoutNode.MeasureContent"/>
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="font"></param>
            public override void MeasureContent(IGraphicsEx gx, Font font)
            {
                // reset geometries
                Size3 = SizeF.Empty;
                Location = Point.Empty;

                // render items in the container
                foreach (Token token in SkipSeparators(Tokens))
                {
                    Font itemFont = Attributes.GetFont(font);
                    SizeF itemSize;

                    using (itemFont)
                    itemSize = token.RenderableItem.Measure(gx, itemFont);
                    token.CellOffset = new PointF(Size2.Width, 0);
                    // Items sit side by side. Each item's offset is the width taken so far, and
                    // the run is as tall as its tallest item.
                    Size3 = new SizeF(Size2.Width + itemSize.Width, Math.Max(Size2.Height, itemSize.Height));
                }
            }

            /// <summary>
            /// <see cref="FormatStringExpander.LayoutNode.Paint2"/>
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="baseFont"></param>
            /// <param name="baseColor"></param>
            /// <param name="offset"></param>
            public override void Paint2(IGraphicsEx gx, Font baseFont, Color baseColor, PointF offset)
            {
                foreach (Token item in SkipSeparators(Tokens))
                {
                    Font font = Attributes != null ? Attributes.GetFont(baseFont) : baseFont;
                    // Location has been reset to zero by MeasureContent, so in practice only the
                    // offset and the cell offset place the item.
                    PointF renderLocation = new PointF(offset.X + item.CellOffset.X + Location.X, offset.Y + item.CellOffset.Y + Location.Y);

                    using (font)
                    using (Brush brush = Attributes != null ? Attributes.GetBrush(baseColor) : new SolidBrush(baseColor))
                        item.RenderableItem.Paint(gx, font, brush, renderLocation);
                }

                base.Paint2(gx, baseFont, baseColor, offset);
            }
        }

        /// <summary>
        /// Block node object of the object model, stacking its children vertically
        /// </summary>
        sealed class BlockBox : LayoutNode
        {
            private float m_width;
            private float m_spacing;
            private float m_padding;

            #region Properties

            /// <summary>
            /// The minimum width of the block.
            /// </summary>
            public float Width
            {
                get { return m_width; }
                set { m_width = value; }
            }

            /// <summary>
            /// The minimum height of the block.
            /// </summary>
            public float Spacing
            {
                get { return m_spacing; }
                set { m_spacing = value; }
            }

            /// <summary>
            /// The empty space around the content of the block.
            /// </summary>
            public float Padding
            {
                get { return m_padding; }
                set { m_padding = value; }
            }
            
            #endregion

            /// <summary>
            /// <see cref="FormatStringExpander.LayoutNode.MeasureContent"/>
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="baseFont"></param>
            public override void MeasureContent(IGraphicsEx gx, Font baseFont)
            {
                // reset geometries
                Size3 = new SizeF(Width, Padding);
                // This stored location is overwritten by the parent row, which places each cell
                // itself.
                Location = new PointF(Padding, Padding);

                // render items in the container
                foreach (LayoutNode item in Children)
                {
                    item.MeasureContent(gx, baseFont);
                    // Children are stacked below the height used so far. That height starts at
                    // Padding, so the first child sits one padding unit down.
                    item.Location = new PointF(item.Location.X + Padding, item.Location.Y + Size2.Height);
                    Size3 = new SizeF(
                        Math.Max(Size2.Width, item.Size2.Width + 2 * Padding),
                        Size2.Height + item.Size2.Height);
                }

                // adhere to requested geometries
                Size3 = new SizeF(Size2.Width, Math.Max(Size2.Height + Padding, Spacing));
            }
        }

        /// <summary>
        /// Row node object of the object model, placing its children side by side
        /// </summary>
        sealed class RowBox : LayoutNode
        {
            /// <summary>
            /// <see cref="FormatStringExpander.LayoutNode.MeasureContent"/>
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="font"></param>
            public override void MeasureContent(IGraphicsEx gx, Font font)
            {
                // reset geometries
                Size3 = SizeF.Empty;
                Location = Point.Empty;

                // render items in the container
                foreach (LayoutNode item in Children)
                {
                    item.MeasureContent(gx, font);
                    item.Location = new PointF(Size2.Width, 0);
                    Size3 = new SizeF(Size2.Width + item.Size2.Width, Math.Max(Size2.Height, item.Size2.Height));
                }
            }
        }

        /// <summary>
        /// Table node object of the object model, stacking rows and aligning their cells in columns
        /// </summary>
        sealed class TableBox : LayoutNode
        {
            /// <summary>
            /// <see cref="FormatStringExpander.LayoutNode.MeasureContent"/>
            /// </summary>
            /// <param name="gx"></param>
            /// <param name="font"></param>
            public override void MeasureContent(IGraphicsEx gx, Font font)
            {
                // reset geometries
                Size3 = SizeF.Empty;
                Location = Point.Empty;

                // stack the rows
                foreach (LayoutNode row in Children)
                {
                    row.MeasureContent(gx, font);
                    row.Location = new PointF(0, Size2.Height);
                    // Width stays 0 during stacking. It is only set once the columns are aligned.
                    Size3 = new SizeF(0, Size2.Height + row.Size2.Height);
                }

                // align the cells of every column to the widest one
                float left = 0;
                int column = 0;
                while (true)
                {
                    float columnWidth = 0;
                    bool hasCells = false;
                    foreach (LayoutNode row in Children)
                    {
                        if (row.Children.Count > column)
                        {
                            hasCells = true;
                            columnWidth = Math.Max(columnWidth, row.Children[column].Size2.Width);
                        }
                    }

                    // The loop ends at the first column index that no row reaches. This means
                    // ragged rows are handled.
                    if (!hasCells) break;

                    foreach (LayoutNode row in Children)
                    {
                        if (row.Children.Count > column)
                        {
                            LayoutNode cell = row.Children[column];
                            // Every cell in a column is widened to the widest one. Its own X
                            // position is replaced by the running column start.
                            cell.Size3 = new SizeF(columnWidth, cell.Size2.Height);
                            cell.Location = new PointF(left, cell.Location.Y);
                        }
                    }

                    left += columnWidth;
                    ++column;
                }

                // every row spans the whole table
                foreach (LayoutNode row in Children)
                {
                    // Every row gets the same total width, which is the sum of all the column
                    // widths.
                    row.Size3 = new SizeF(left, row.Size2.Height);
                }

                Size3 = new SizeF(left, Size2.Height);
            }
        }
        #endregion

        private IList<Token> m_tokens;
        private string m_formatString;
        private BlockBox m_root;
        private MacroExpanderDelegate m_expander;
		
		/// <summary>
        /// Default constructor for the FormatStringExpander.
        /// </summary>
		public FormatStringExpander() { }

		/// <summary>
        /// Constructs a FormatStringExpander to manipulate the supplied format string.
        /// </summary>
        /// <param name="formatString">Format string with which to construct</param>
		public FormatStringExpander(string formatString)
		{
			FormatString = formatString;
		}

		#region ICloneable Members

        /// <summary>
        /// Creates a new FormatStringExpander that represents the current format string.
        /// </summary>
        /// <returns>new FormatStringExpander that represents the current format string.</returns>
		object ICloneable.Clone()
		{
			var clone = new FormatStringExpander(m_formatString);
			// The clone parses its own tokens. It does not take over the layout tree or the
			// expander.
			clone.m_tokens = null;
			return clone;
		}

		#endregion

        /// <summary>
        /// Formatting template
        /// </summary>
		public string FormatString
		{
			get { return m_formatString; }
			set
			{
				// Cached tokens are dropped only when the raw text differs from the stored one.
				// The stored text is preprocessed, so setting the same raw text again still
				// compares unequal and forces a reparse.
				if (m_formatString != value)
				{
					m_tokens = null;
				}
				m_formatString = PreprocessFormat(value);
			}
		}
        
        /// <summary>
        /// Transforms percent-prefixed single letter macros into the braced macro expression
        /// and turns a doubled percent sign into a single one.
        /// </summary>
        /// <param name="value">Formatting template</param>
        /// <returns>Modified formatting template</returns>
        private static string PreprocessFormat(string value)
        {
            // The string is rebuilt inside the loop, so n is used against the new string. After
            // "%%" is collapsed, the search goes on past the percent sign that is kept, so that
            // sign never starts a new macro. After a letter macro is rewritten, n points at the
            // "{" and the next search begins inside the braces.
            for(int n = value.IndexOf('%'); n >= 0 ; n = value.IndexOf('%', n + 1))
            {
                // A percent sign as the last character is left as it is.
                if (n >= value.Length - 1) break;
                char c = value[n + 1];

                switch (c)
                {
                    // escaped percent sign
                    case '%':
                        value = value.Substring(0, n) + value.Substring(n + 1);
                        continue;
                    // single letter macro
                    case 'L':
                    case 'N':
                    case 'P':
                    case 'S':
                    case 'T':
                    case 'X':
                    case 'i':
                    case 'k':
                    case 'l':
                    case 'p':
                    case 's':
                    case 't':
                    case 'v':
                    case 'x':
                        // For example, "a%Lb" becomes "a{L}b", which Parse later turns into a
                        // macro token whose value is "L".
                        value = string.Concat(value.Substring(0, n), "{", value.Substring(n + 1, 1), "}", value.Substring(n + 2));
                        continue;
                    default:
                        continue;
                }
            }

            return value;
        }

        /// <summary>
        /// Parses the format string as markup into tokens and the node structure used for
        /// measuring and rendering, unless this has already been done.
        /// </summary>
        public void ParseXmlIfNeeded()
        {
            if (m_tokens != null) return;

            m_tokens = new List<Token>();
            // The text is wrapped in a root element so that a format with several top-level
            // pieces, or with plain text only, still reads as one XML document.
            XmlTextReader reader = new XmlTextReader(new StringReader(string.Concat("<root>", m_formatString, "</root>")));
            Stack<TextAttributes> attributesStack = new Stack<TextAttributes>();
            Stack<LayoutNode> nodeStack = new Stack<LayoutNode>();

            TextAttributes attributes = new TextAttributes();
            attributes.Name = null;
            attributes.Color = Color.Empty;
            // A style of -1 means no style is set, so GetFont falls back to the base font's style.
            // The first b, i, u or s tag replaces this value instead of OR-ing into it.
            attributes.Style = (FontStyle)(-1);

            Dictionary<string, FontStyle> styles = new Dictionary<string, FontStyle>();
            styles.Add("b", FontStyle.Bold);
            styles.Add("i", FontStyle.Italic);
            styles.Add("u", FontStyle.Underline);
            styles.Add("s", FontStyle.Strikeout);

            m_root = new BlockBox();
            LayoutNode node = m_root;

            try
            {
                while (reader.Read())
                {
                    XmlNodeType nodeType = (reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace) && node is BlockBox
                        ? XmlNodeType.Text : reader.MoveToContent();
                    if (nodeType == XmlNodeType.Text)
                    {
                        int first = m_tokens.Count;
                        Tokenize(reader.Value);
                        InlineRun run = new InlineRun();
                        for (int n = first; n < m_tokens.Count; n++)
                        {
                            run.Tokens.Add(m_tokens[n]);
                            // Every run takes the attribute object that is current for its text.
                            // That object is never changed after it is pushed, because each tag
                            // works on a new instance.
                            run.Attributes = attributes;
                        }
                        node.Children.Add(run);
                        continue;
                    }

                    string name = reader.Name.ToLower(CultureInfo.InvariantCulture);
                    switch (name)
                    {
                        case "br":
                            break;
                        case "b":
                        case "i":
                        case "u":
                        case "s":
                            if (reader.IsStartElement())
                            {
                                attributesStack.Push(attributes);
                                // A copy is pushed and changed, so the enclosing attributes stay
                                // as they were for when the closing tag pops them.
                                attributes = new TextAttributes(attributes);
                                // Styles stack up inside nested tags. For example, the markup
                                // <b><i> gives Bold|Italic.
                                attributes.Style = attributes.Style < 0 ? styles[name] : attributes.Style | styles[name];
                            }
                            else
                            {
                                attributes = attributesStack.Pop();
                            }
                            break;
                        case "font":
                            if (reader.IsStartElement())
                            {
                                attributesStack.Push(attributes);
                                string colorText = reader.GetAttribute("color");
                                Color color = attributes.Color;
                                if (colorText != null)
                                {
                                    try
                                    {
                                        color = SerializerBase.StringToColor(colorText);
                                    }
                                    catch (XmlException)
                                    {
                                        // keep the inherited color
                                    }
                                }

                                string face = reader.GetAttribute("face");
                                if (face == null) face = attributes.Name;

                                float size;
                                // A size that is missing or cannot be parsed keeps the size
                                // inherited from the enclosing attributes. Parsing uses the
                                // invariant culture.
                                if (!float.TryParse(reader.GetAttribute("size"), NumberStyles.Float, CultureInfo.InvariantCulture, out size)) size = attributes.Size;

                                TextAttributes fontAttributes = new TextAttributes();
                                fontAttributes.Name = face;
                                fontAttributes.Size = size;
                                fontAttributes.Style = attributes.Style;
                                fontAttributes.Color = color;
                                attributes = fontAttributes;
                            }
                            else
                            {
                                attributes = attributesStack.Pop();
                            }
                            break;
                        case "table":
                            if (reader.IsStartElement())
                            {
                                // A table may only open directly inside a block, that is the root
                                // or a td cell. Anywhere else, this cast throws
                                // InvalidCastException.
                                BlockBox block = (BlockBox)node;
                                TableBox table = new TableBox();
                                block.Children.Add(table);
                                nodeStack.Push(node);
                                node = table;
                            }
                            else
                            {
                                node = nodeStack.Pop();
                            }
                            break;
                        case "tr":
                            if (reader.IsStartElement())
                            {
                                RowBox row = new RowBox();
                                node.Children.Add(row);
                                nodeStack.Push(node);
                                node = row;
                            }
                            else
                            {
                                node = nodeStack.Pop();
                            }
                            break;
                        case "td":
                            if (reader.IsStartElement())
                            {
                                BlockBox cell = new BlockBox();
                                string width = reader.GetAttribute("width");
                                string height = reader.GetAttribute("height");
                                string padding = reader.GetAttribute("padding");
                                float number;
                                if (float.TryParse(width, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) cell.Width = number;
                                if (float.TryParse(height, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) cell.Spacing = number;
                                if (float.TryParse(padding, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) cell.Padding = number;
                                node.Children.Add(cell);
                                nodeStack.Push(node);
                                node = cell;
                            }
                            else
                            {
                                node = nodeStack.Pop();
                            }
                            break;
                    }
                }
            }
            catch (XmlException)
            {
                // malformed markup: keep what has been parsed so far
            }
        }

        /// <summary>
        /// Splits the supplied text into tokens and appends them to the token list.
        /// </summary>
        /// <param name="text">Text to split</param>
        private void Tokenize(string text)
        {
            if (string.IsNullOrEmpty(text)) return;

            int offset = -1;
            do
            {
                // Parse starts one past the inclusive end of the last token, so the first call
                // starts at 0.
                Token token = Parse(text, offset + 1, out offset);
                m_tokens.Add(token);
            } while (offset < text.Length - 1);
        }

        /// <summary>
        /// Checks to determine if the character matches any standard separators.
        /// </summary>
        /// <param name="c">Character to match</param>
        /// <returns>Whether the character matches a standard separator or not</returns>
        private static bool IsSeparator(char c)
        {
            return (c == ' ' || c == '\n' || c == '-');
        }

        /// <summary>
        /// Parses inidividual tokens from the format text.
        /// </summary>
        /// <param name="stringFormat">The formatting string from which to parse</param>
        /// <param name="offset">The start offset at with to start parsing.</param>
        /// <param name="nextOffset">When the method returns, holds the end position of the parsed token.</param>
        /// <returns>An instance of Token representing the parsed item.</returns>
        private Token Parse(string stringFormat, int offset, out int nextOffset)
        {
            Token token;
            nextOffset = offset;

            if (stringFormat[offset] == '{')
            {
                // macro up to the closing brace
                while (nextOffset < stringFormat.Length && stringFormat[nextOffset] != '}')
                    ++nextOffset;

                // The macro text excludes both braces; for "{L}" it is "L", and when no closing
                // brace follows, it runs to the end of the text and nextOffset stops at the text
                // length.
                token = new ExpandableMacro(stringFormat.Substring(offset + 1, nextOffset - offset - 1));
            }
            else if (IsSeparator(stringFormat[offset]))
            {
                // run of separators
                while (nextOffset < stringFormat.Length && IsSeparator(stringFormat[nextOffset]))
                    ++nextOffset;

                // The loop ends one past the last separator, so this steps back to make nextOffset
                // the inclusive end, as the other branches also leave it.
                --nextOffset;
                token = new SeparatorToken(stringFormat.Substring(offset, nextOffset - offset + 1));
            }
            else
            {
                // literal text up to the next macro, doubled braces are escapes
                bool escaped = false;
                int brace = offset - 1;
                while (true)
                {
                    brace = stringFormat.IndexOf('{', brace + 1);
                    // A doubled brace "{{" is passed over as literal text, and the scan goes on
                    // from its second brace. A lone brace as the last character also ends the
                    // scan, so it stays inside the literal.
                    if (brace < 0 || brace == stringFormat.Length - 1 || stringFormat[brace + 1] != '{') break;
                    ++brace;
                    escaped = true;
                }

                // Literal text ends just before the first single brace, or at the end of the text
                // when none is left. With "ab{x}" from offset 0, brace is 2 and nextOffset is 1,
                // so the token is "ab".
                nextOffset = brace < 0 ? stringFormat.Length - 1 : brace - 1;
                token = new TextToken(stringFormat.Substring(offset, nextOffset - offset + 1), escaped);
            }

	        token.OffsetWithinFormat = offset;
	        // Lenght is the inclusive span from offset to nextOffset. Expand() relies on it to
	        // copy the format text that lies between tokens.
	        token.Lenght = nextOffset - offset + 1;

	        return token;
        }

        /// <summary>
        /// Enumerates the tokens, skipping separators that follow a token without value.
        /// </summary>
        /// <param name="tokens">Tokens to enumerate.</param>
        /// <returns></returns>
        private static IEnumerable<Token> SkipSeparators(IEnumerable<Token> tokens)
        {
            bool lastWasEmpty = false;

            foreach (Token item in tokens)
            {
                if (lastWasEmpty && item.IsSeparator) continue;

                // A token whose expanded value is null hides the separators that come right after
                // it, so an empty macro leaves no stray spaces. This requires every token to have
                // been expanded already; otherwise RenderableItem is null and this line throws.
                lastWasEmpty = item.RenderableItem.Value == null;

                yield return item;
            }
        }

        /// <summary>
        /// Recursively calculate the sizes of the individual metric nodes and groups.
        /// </summary>
        /// <param name="baseFont"></param>
        /// <returns></returns>
        private Size ComputeNodeMetrics(IGraphicsEx gx, Font baseFont)
        {
            // The tokens are parsed only once. Macros, however, are expanded again on every
            // measure, so that values the callback returns are current.
            if (m_tokens == null) ParseXmlIfNeeded();
            DoMacroSubstitution();
            m_root.MeasureContent(gx, baseFont);
            return m_root.Size2.ToSize();
        }

        /// <summary>
        /// Go over the entire text structure and perform macro substitution by invoking expansion delegates for the relevant macros
        /// </summary>
        private void DoMacroSubstitution()
        {
            foreach (Token token in m_tokens)
                token.Expand(MacroExpander);
        }

        /// <summary>
        /// Renders the formatted text using the supplied rendering parameters.
        /// </summary>
        public void Paint(IGraphicsEx gx, Font baseFont, Color baseColor, PointF offset)
        {
            // This requires Measure to have been called first, because it builds the tree and
            // places each node.
            m_root.Paint2(gx, baseFont, baseColor, offset);
        }

        /// <summary>
        /// Measures the formatted string based on a font.
        /// </summary>
        /// <param name="baseFont">Font to measure with.</param>
        /// <returns>The measured size of the formatted string.</returns>
        public Size Measure(Font baseFont)
        {
            return ComputeNodeMetrics(GraphicsEx.CreateMeasuringGraphics(), baseFont);
        }

        /// <summary>
        /// Expands (performs context related substitution) of all of the macros
        /// in the format text and returns the expanded string. It could be used
        /// in sitautions where full formatting is not relevant/not supported.
        /// </summary>
        /// <returns>Text with all the macros expanded</returns>
        public string Expand()
        {
            // tokenize the whole format
            IList<Token> parsedTokens = m_tokens;
            m_tokens = new List<Token>();
            Tokenize(m_formatString);

            // do the real expansion
            DoMacroSubstitution();

            // merge the expanded pieces back into the format text
            StringBuilder sb = new StringBuilder();
            int previousOffset = 0;
            foreach (Token item in m_tokens)
            {
                // The format text that lies between tokens is copied over unchanged. With full
                // coverage by Tokenize, this gap is always empty.
                sb.Append(m_formatString.Substring(previousOffset, item.OffsetWithinFormat - previousOffset));
                previousOffset = item.OffsetWithinFormat + item.Lenght;
                // This throws when the expander returns null, because the token then has no
                // renderable item.
                sb.Append(item.RenderableItem.ToString());
            }

            m_tokens = parsedTokens;
            return sb.ToString();
        }

        /// <summary>
        /// Property to get/set expansion delegate used to customize the macro substitution
        /// </summary>
        public MacroExpanderDelegate MacroExpander
        {
            get { return m_expander; }
            set { m_expander = value; }
        }
	}
}
