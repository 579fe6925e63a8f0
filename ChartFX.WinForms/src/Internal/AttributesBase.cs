/*
 * Holds the complete set of drawing attributes for a chart series or point in one mutable object,
 * with defaults applied by Reset when it is constructed. Callers read and write single attributes
 * generically through an AttributeCode. GetAttribute boxes the matching field, SetAttribute
 * unboxes with exact type casts, and ResetAttribute restores that code's default. Four codes are
 * stored as bits of the flags field rather than in their own fields, and Visible and
 * Border_Visible are stored inverted. A static table maps each AttributeCode, by its integer
 * value, to a MultiFlag. LineInfo packs the pen settings used for lines and borders and builds a
 * GDI+ Pen from them; Point3D is a plain integer triple.
 */
namespace ChartFX.WinForms.Internal {
  using System;
  using System.Diagnostics;
  using SysaVo;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Internal.Vector;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using FillMode = ChartFX.WinForms.FillMode;

  /// <summary>
  /// All state lives in public fields, so the AttributeCode accessors are one way to reach it, not
  /// the only one.
  /// </summary>
  public sealed class AttributesBase {
    public AttributesBase() {
      // Running Reset here means a new instance starts with the same defaults that Reset restores
      // later.
      Reset();
    }

    /// <summary>
    /// Reset restores only the fields it assigns. Image, link, the axes, sliceSeparation,
    /// markerFont, source, multiMask, the gallery type objects, and the color, dash style and caps
    /// inside line and border all keep their current values.
    /// </summary>
    public void Reset() {
      line.width= 3;
      border.width= 1;

      // Clearing every bit leaves HideSeries and NoBorders off, so the series and its borders
      // report as visible.
      flags= 0;

      volume= 75;

      // The whole label settings object is replaced, so any label property not assigned below
      // falls back to that type's own defaults.
      pointLabels= new PointLabelAttributesBase();
      pointLabels.alignment= StringAlignment.Center;
      pointLabels.lineAlignment= StringAlignment.Far;
      pointLabels.borderWidth= 1;

      fillMode= FillMode.Solid;

      // Color.Empty is the same value that ResetAttribute restores for Color and AlternateColor.
      color= Color.Empty;
      alternateColor= Color.Empty;

      gallery= Gallery.Lines;
      stacked= Stacked.No;

      markerStep= 1;
      markerShape= MarkerShape.Circle;
      markerWidth= 2;
      markerSize= 2;

      markerStyle= MarkerStyle.Hollow;
      borderEffect= BorderEffect.Dark;

      // Reset leaves text null, but ResetAttribute(AttributeCode.Text) stores String.Empty, so
      // code testing for "no text" should accept both.
      text= null;

      barShape= BarShape.Rectangle;

      // -1 lies outside the defined HatchStyle members, so it cannot match a real hatch.
      // ResetAttribute(Pattern) uses the same value.
      pattern= (HatchStyle)(-1);
    }

    /// <summary>
    /// MemberwiseClone is a shallow copy. The LineInfo structs are copied by value, but reference
    /// fields such as image, fonts, axes and the gallery type objects are shared with the original.
    /// The copy then drops source and starts with an empty multiMask.
    /// </summary>
    public AttributesBase Clone() {
      AttributesBase clone= (AttributesBase) MemberwiseClone();
      clone.source= null;
      clone.multiMask= 0;
      return clone;
    }

    /// <summary>
    /// Returns true if any bit of the argument is set. For a combined value, one matching bit is
    /// enough.
    /// </summary>
    public bool IsFlag(AttributesFlags flag) {
      return (flags & flag)!=0;
    }

    /// <summary>
    /// Only the bits in flag change. For example, with HideSeries|NoBorders set, SetFlag(NoBorders,
    /// false) leaves HideSeries set.
    /// </summary>
    public void SetFlag(AttributesFlags flag, bool set) {
      if (set)
        flags|= flag;
      else
        flags&= ~flag;
    }

    /// <summary>
    /// The count comes from galleryType for the current gallery. Neither the constructor nor Reset
    /// assigns galleryType, so it must be set before this is called.
    /// </summary>
    public int GetReqSeries() {
      return galleryType.GetNumSeries((int) gallery);
    }

    /// <summary>
    /// Value-type fields come back as boxed copies, so changing the returned object does not change
    /// this instance. Codes with no storage return fixed values: Tag gives null and
    /// DelayedMultiMask gives a boxed int 0.
    /// </summary>
    public object GetAttribute(AttributeCode attributeCode) {
      switch (attributeCode) {
        case AttributeCode.BarShape:
          return barShape;
        case AttributeCode.MarkerShape:
          return markerShape;
        case AttributeCode.MarkerSize:
          return markerSize;
        case AttributeCode.Picture:
          return image;
        case AttributeCode.Volume:
          return volume;
        case AttributeCode.Line_Width:
          return line.width;
        case AttributeCode.Line_Style:
          return line.dashStyle;
        case AttributeCode.Border_Width:
          return border.width;
        case AttributeCode.Border_Style:
          return border.dashStyle;
        case AttributeCode.Border_Color:
          return border.color;
        case AttributeCode.PointLabels_Alignment:
          return pointLabels.alignment;
        case AttributeCode.PointLabels_Angle:
          return pointLabels.angle;
        case AttributeCode.FillMode:
          return fillMode;
        case AttributeCode.Border_Effect:
          return borderEffect;
        case AttributeCode.Color:
          return color;
        case AttributeCode.AlternateColor:
          return alternateColor;
        case AttributeCode.Link:
          return link;
        case AttributeCode.MarkerStep:
          return markerStep;
        case AttributeCode.Stacked:
          return stacked;
        case AttributeCode.AxisY:
          return axisY;
        case AttributeCode.AxisX:
          return axisX;
        case AttributeCode.Gallery:
          return gallery;
        case AttributeCode.Pattern:
          return pattern;
        case AttributeCode.Visible:
          // HideSeries stores the opposite of visibility, so the result is negated.
          return !IsFlag(AttributesFlags.HideSeries);
        case AttributeCode.Border_Visible:
          return !IsFlag(AttributesFlags.NoBorders);
        case AttributeCode.PointLabels_Visible:
          return pointLabels.visible;
        case AttributeCode.SeparateSlice:
          return sliceSeparation;
        case AttributeCode.PointLabels_TextColor:
          return pointLabels.textColor;
        case AttributeCode.PointLabels_BackColor:
          return pointLabels.backColor;
        case AttributeCode.PointLabels_BorderColor:
          return pointLabels.borderColor;
        case AttributeCode.PointLabels_BorderWidth:
          return pointLabels.borderWidth;
        case AttributeCode.PointLabels_Font:
          return pointLabels.font;
        case AttributeCode.Tag:
          return null;
        case AttributeCode.Text:
          return text;
        case AttributeCode.Line_StartCap:
          return line.startCap;
        case AttributeCode.Line_EndCap:
          return line.endCap;
        case AttributeCode.Border_BetweenSegments:
          // Border_BetweenSegments has no field of its own; it reads the InternalBorder bit.
          return IsFlag(AttributesFlags.InternalBorder);
        case AttributeCode.MarkerFont:
          return markerFont;
        case AttributeCode.PointLabels_LineAlignment:
          return pointLabels.lineAlignment;
        case AttributeCode.PointLabels_Offset:
          return pointLabels.offset;
        case AttributeCode.PointLabels_Format:
          return pointLabels.format;
        case AttributeCode.PointLabels_RichText:
          return pointLabels.richText;
        case AttributeCode.Border_UseForLines:
          return IsFlag(AttributesFlags.UseBorderForLines);
        case AttributeCode.DelayedMultiMask:
          // multiMask is not consulted here; the result is always a boxed int zero, not a
          // MultiFlag.
          return 0;
        case AttributeCode.PointLabelAttributes:
          return pointLabelAtributes;
        case AttributeCode.BorderAttributes:
          return borderAttributes;
        case AttributeCode.LineAttributes:
          return lineAtributes;
        case AttributeCode.Effects:
          return effects;
        case AttributeCode.MarkerWidth:
          return markerWidth;
        case AttributeCode.MarkerStyle:
          return markerStyle;
        default:
          // Any code not listed above raises ArgumentException with a localized message.
          throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
      }
    }

    /// <summary>
    /// The casts are unboxing conversions, so the boxed type must match exactly. MarkerSize, Volume
    /// and the width codes need a boxed short, so a boxed int 2 throws InvalidCastException, while
    /// MarkerWidth needs an int. A null value works only for the reference-type codes such as
    /// Picture, Text, fonts and the object holders.
    /// </summary>
    public void SetAttribute(AttributeCode attributeCode, object thisValue) {
      switch (attributeCode) {
        case AttributeCode.BarShape:
          barShape= (BarShape) thisValue;
          break;
        case AttributeCode.MarkerShape:
          markerShape= (MarkerShape) thisValue;
          break;
        case AttributeCode.MarkerSize:
          markerSize= (short) thisValue;
          break;
        case AttributeCode.Picture:
          image= (Image) thisValue;
          break;
        case AttributeCode.Volume:
          volume= (short) thisValue;
          break;
        case AttributeCode.Line_Width:
          line.width= (short) thisValue;
          break;
        case AttributeCode.Line_Style:
          line.dashStyle= (DashStyle) thisValue;
          break;
        case AttributeCode.Border_Width:
          border.width= (short) thisValue;
          break;
        case AttributeCode.Border_Style:
          border.dashStyle= (DashStyle) thisValue;
          break;
        case AttributeCode.Border_Color:
          border.color= (Color) thisValue;
          break;
        case AttributeCode.PointLabels_Alignment:
          pointLabels.alignment= (StringAlignment) thisValue;
          break;
        case AttributeCode.PointLabels_Angle:
          pointLabels.angle= (short) thisValue;
          break;
        case AttributeCode.FillMode:
          fillMode= (FillMode) thisValue;
          break;
        case AttributeCode.Border_Effect:
          borderEffect= (BorderEffect) thisValue;
          break;
        case AttributeCode.Color:
          color= (Color) thisValue;
          break;
        case AttributeCode.AlternateColor:
          alternateColor= (Color) thisValue;
          break;
        case AttributeCode.Link:
          link= (Link) thisValue;
          break;
        case AttributeCode.MarkerStep:
          markerStep= (short) thisValue;
          break;
        case AttributeCode.Stacked:
          stacked= (Stacked) thisValue;
          break;
        case AttributeCode.AxisY:
          axisY= (AxisY) thisValue;
          break;
        case AttributeCode.AxisX:
          axisX= (AxisX) thisValue;
          break;
        case AttributeCode.Gallery:
          gallery= (Gallery) thisValue;
          break;
        case AttributeCode.Pattern:
          // Pattern may arrive as a boxed HatchStyle or as a boxed short, which is then widened to
          // the enum.
          pattern= (thisValue is HatchStyle) ? (HatchStyle) thisValue : (HatchStyle) (short) thisValue;
          break;
        case AttributeCode.Visible:
          // Visible true clears HideSeries, which is the inverse of the stored bit.
          SetFlag(AttributesFlags.HideSeries, !(bool) thisValue);
          break;
        case AttributeCode.Border_Visible:
          SetFlag(AttributesFlags.NoBorders, !(bool) thisValue);
          break;
        case AttributeCode.PointLabels_Visible:
          pointLabels.visible= (bool) thisValue;
          break;
        case AttributeCode.SeparateSlice:
          sliceSeparation= (short) thisValue;
          break;
        case AttributeCode.PointLabels_TextColor:
          pointLabels.textColor= (Color) thisValue;
          break;
        case AttributeCode.PointLabels_BackColor:
          pointLabels.backColor= (Color) thisValue;
          break;
        case AttributeCode.PointLabels_BorderColor:
          pointLabels.borderColor= (Color) thisValue;
          break;
        case AttributeCode.PointLabels_BorderWidth:
          pointLabels.borderWidth= (short) thisValue;
          break;
        case AttributeCode.PointLabels_Font:
          pointLabels.font= (Font) thisValue;
          break;
        case AttributeCode.Tag:
          // Tag is accepted but discarded, matching GetAttribute's null.
          break;
        case AttributeCode.Text:
          text= (string) thisValue;
          break;
        case AttributeCode.Line_StartCap:
          line.startCap= (LineCap) thisValue;
          break;
        case AttributeCode.Line_EndCap:
          line.endCap= (LineCap) thisValue;
          break;
        case AttributeCode.Border_BetweenSegments:
          SetFlag(AttributesFlags.InternalBorder, (bool) thisValue);
          break;
        case AttributeCode.MarkerFont:
          markerFont= (Font) thisValue;
          break;
        case AttributeCode.PointLabels_LineAlignment:
          pointLabels.lineAlignment= (StringAlignment) thisValue;
          break;
        case AttributeCode.PointLabels_Offset:
          pointLabels.offset= (Point) thisValue;
          break;
        case AttributeCode.PointLabels_Format:
          pointLabels.format= (string) thisValue;
          break;
        case AttributeCode.PointLabels_RichText:
          pointLabels.richText= (bool) thisValue;
          break;
        case AttributeCode.Border_UseForLines:
          SetFlag(AttributesFlags.UseBorderForLines, (bool) thisValue);
          break;
        case AttributeCode.DelayedMultiMask:
          // The value is ignored, so GetAttribute keeps returning zero for this code.
          break;
        case AttributeCode.PointLabelAttributes:
          // The four object-typed holders store whatever is passed, with no type check.
          pointLabelAtributes= thisValue;
          break;
        case AttributeCode.BorderAttributes:
          borderAttributes= thisValue;
          break;
        case AttributeCode.LineAttributes:
          lineAtributes= thisValue;
          break;
        case AttributeCode.Effects:
          effects= thisValue;
          break;
        case AttributeCode.MarkerWidth:
          markerWidth= (int) thisValue;
          break;
        case AttributeCode.MarkerStyle:
          markerStyle= (MarkerStyle) thisValue;
          break;
        default:
          throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
      }
    }

    /// <summary>
    /// Most defaults match Reset, but this also covers fields Reset skips. Dash styles become
    /// Solid, caps become Flat, Link and MarkerFont get new instances, and Text becomes
    /// String.Empty rather than null. The axes, Tag, DelayedMultiMask and the four object holders
    /// are left as they are.
    /// </summary>
    public void ResetAttribute( AttributeCode attributeCode )
    {
      switch( attributeCode )
      {
        case AttributeCode.BarShape:
          barShape = BarShape.Rectangle;
          break;

        case AttributeCode.MarkerShape:
          markerShape = MarkerShape.Circle;
          break;

        case AttributeCode.MarkerSize:
          markerSize = 2;
          break;

        case AttributeCode.Picture:
          image = null;
          break;

        case AttributeCode.Volume:
          volume = 75;
          break;

        case AttributeCode.Line_Width:
          line.width = 3;
          break;

        case AttributeCode.Line_Style:
          line.dashStyle = DashStyle.Solid;
          break;

        case AttributeCode.Border_Width:
          border.width = 1;
          break;

        case AttributeCode.Border_Style:
          border.dashStyle = DashStyle.Solid;
          break;

        case AttributeCode.Border_Color:
          border.color = Color.Empty;
          break;
          
        case AttributeCode.PointLabels_Alignment:
          pointLabels.alignment = StringAlignment.Center;
          break;

        case AttributeCode.PointLabels_Angle:
          pointLabels.angle = 0;
          break;

        case AttributeCode.FillMode:
          fillMode = FillMode.Solid;
          break;

        case AttributeCode.Border_Effect:
          borderEffect = BorderEffect.Dark;
          break;

        case AttributeCode.Color:
          color = Color.Empty;
          break;

        case AttributeCode.AlternateColor:
          alternateColor = Color.Empty;
          break;

        case AttributeCode.Link:
          // Each call allocates a fresh Link, so the previous instance is no longer referenced
          // from here.
          link = new Link();
          break;

        case AttributeCode.MarkerStep:
          markerStep=1;
          break;

        case AttributeCode.Stacked:
          stacked = Stacked.No;
          break;

        case AttributeCode.AxisY:
          // Axis assignments are not cleared; the existing AxisY and AxisX stay in place.
          break;

        case AttributeCode.AxisX:
          break;

        case AttributeCode.Gallery:
            gallery = Gallery.Lines;
            break;

        case AttributeCode.Pattern:
          pattern = (HatchStyle) (-1);
          break;

        case AttributeCode.Visible:
          SetFlag( AttributesFlags.HideSeries, false );
          break;

        case AttributeCode.Border_Visible:
          SetFlag( AttributesFlags.NoBorders, false );
          break;

        case AttributeCode.PointLabels_Visible:
          pointLabels.visible = false;
          break;

        case AttributeCode.SeparateSlice:
          sliceSeparation=0;
          break;
          
        case AttributeCode.PointLabels_TextColor:
          pointLabels.textColor = Color.Empty;
          break;

        case AttributeCode.PointLabels_BackColor:
          pointLabels.backColor = Color.Empty;
          break;

        case AttributeCode.PointLabels_BorderColor:
          pointLabels.borderColor = Color.Empty;
          break;

        case AttributeCode.PointLabels_BorderWidth:
          pointLabels.borderWidth = 1;
          break;

        case AttributeCode.PointLabels_Font:
          pointLabels.font = null;
          break;

        case AttributeCode.Tag:
          break;

        case AttributeCode.Text:
          text = String.Empty;
          break;

        case AttributeCode.Line_StartCap:
          line.startCap = LineCap.Flat;
          break;

        case AttributeCode.Line_EndCap:
          line.endCap = LineCap.Flat;
          break;

        case AttributeCode.Border_BetweenSegments:
          SetFlag( AttributesFlags.InternalBorder, false );
          break;

        case AttributeCode.MarkerFont:
          // Each call creates a new 8-point Wingdings Font object.
          markerFont = new Font("Wingdings", 8);
          break;

        case AttributeCode.PointLabels_LineAlignment:
          pointLabels.lineAlignment = StringAlignment.Far;
          break;

        case AttributeCode.PointLabels_Offset:
          pointLabels.offset = Point.Empty;
          break;

        case AttributeCode.PointLabels_Format:
          pointLabels.format = null;
          break;

        case AttributeCode.PointLabels_RichText:
          pointLabels.richText= false;
          break;

        case AttributeCode.Border_UseForLines:
          SetFlag( AttributesFlags.UseBorderForLines, false );
          break;

        case AttributeCode.DelayedMultiMask:
          break;
          
        // Object-typed holders keep their current value; there is no default to return to.
        case AttributeCode.PointLabelAttributes:
          break;

        case AttributeCode.BorderAttributes:
          break;

        case AttributeCode.LineAttributes:
          break;

        case AttributeCode.Effects:
          break;

        case AttributeCode.MarkerWidth:
          markerWidth= 2;
          break;

        case AttributeCode.MarkerStyle:
          markerStyle= MarkerStyle.Hollow;
          break;

        default:
          throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
      }
    }

    /// <summary>
    /// Entry i is the MultiFlag for the AttributeCode whose integer value is i, so this list must
    /// follow that numbering. The entries are in the same order as the cases of GetAttribute.
    /// BorderWidth, BorderStyle, LineCap, PointLabelAlignment, PointLabels and Border each appear
    /// more than once, so different codes can share one flag. Five entries are zero, meaning no
    /// flag bit.
    /// </summary>
    static AttributesBase() {
      attributeCodeToMultiFlag= new MultiFlag[] {
        MultiFlag.BarShape,
        MultiFlag.MarkerShape,
        MultiFlag.MarkerSize,
        MultiFlag.Picture,
        MultiFlag.Volume,
        MultiFlag.BorderWidth,
        MultiFlag.BorderStyle,
        MultiFlag.BorderWidth,
        MultiFlag.BorderStyle,
        MultiFlag.BorderColor,
        MultiFlag.PointLabelAlignment,
        MultiFlag.PointLabelAngle,
        MultiFlag.FillMode,
        MultiFlag.BorderEffect,
        MultiFlag.Color,
        MultiFlag.BkColor,
        MultiFlag.Link,
        MultiFlag.MarkerStep,
        MultiFlag.Stacked,
        MultiFlag.AxisY,
        MultiFlag.AxisX,
        MultiFlag.Gallery,
        MultiFlag.Pattern,
        MultiFlag.Visible,
        MultiFlag.Border,
        MultiFlag.PointLabels,
        MultiFlag.SeparateSlice,
        MultiFlag.PointLabelTextColor,
        MultiFlag.PointLabelBackColor,
        MultiFlag.PointLabelBorderColor,
        MultiFlag.PointLabelBorderWidth,
        MultiFlag.PointLabelFont,
        MultiFlag.Tag,
        MultiFlag.Text,
        MultiFlag.LineCap,
        MultiFlag.LineCap,
        MultiFlag.InternalBorder,
        MultiFlag.MarkerFont,
        MultiFlag.PointLabelAlignment,
        MultiFlag.PointLabelAlignment,
        MultiFlag.PointLabels,
        MultiFlag.PointLabels,
        MultiFlag.Border,
        (MultiFlag) 0,
        (MultiFlag) 0,
        (MultiFlag) 0,
        (MultiFlag) 0,
        (MultiFlag) 0,
        MultiFlag.MarkerWidth,
        MultiFlag.MarkerStyle};
    }

    /// <summary>
    /// This is a direct array index. A code whose integer value falls outside the 50 entries throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static MultiFlag AttributeCodeToMultiFlag(AttributeCode attribute) {
      return attributeCodeToMultiFlag[ (int) attribute];
    }

    /// <summary>
    /// These constants equal the values Reset and ResetAttribute assign for marker shape, border
    /// effect and gallery.
    /// </summary>
    public const MarkerShape MarkerShapeDefault= MarkerShape.Circle;
    public const BorderEffect BorderEffectDefault= BorderEffect.Dark;
    public const Gallery DefaultGallery= Gallery.Lines;

    /// <summary>
    /// Holds the HideSeries, NoBorders, InternalBorder and UseBorderForLines bits that the
    /// accessors expose as booleans. The first two are exposed inverted.
    /// </summary>
    public AttributesFlags flags;
    public short volume;
    public BorderEffect borderEffect;

    public BarShape barShape;
    public Image image;
    public FillMode fillMode;
    public Color color;
    public Color alternateColor;
    /// <summary>
    /// Holds the -1 sentinel after Reset; otherwise it holds a real HatchStyle.
    /// </summary>
    public HatchStyle pattern;
    public Link link;
    public short sliceSeparation;

    /// <summary>
    /// Border settings are kept in a LineInfo struct. The setters assign through the field (for
    /// example border.width), because changing a local copy of a struct would not affect this
    /// object.
    /// </summary>
    public LineInfo border;
    /// <summary>
    /// Line settings, with the same struct copy rule as border. The default width is 3.
    /// </summary>
    public LineInfo line;
    public short markerSize;
    public int markerWidth;
    public MarkerStyle markerStyle;
    public MarkerShape markerShape;
    
    public PointLabelAttributesBase pointLabels;
    public AxisX axisX;
    public AxisY axisY;
    public AxisScale scaleY;

    public DataTemplate m_template;
    public String text;
    public Stacked stacked;
    public Gallery gallery;
    public short markerStep;
    public Font markerFont;

    public int seriesIndex;
    public int pointIndex;

    /// <summary>
    /// Cleared by Clone and never set by Reset.
    /// </summary>
    public object source;
    /// <summary>
    /// Holds MultiFlag bits, the same kind AttributeCodeToMultiFlag returns. Clone resets it to
    /// zero.
    /// </summary>
    public MultiFlag multiMask;

    /// <summary>
    /// Must be assigned before GetReqSeries is called.
    /// </summary>
    public IGalleryType galleryType;
    public IGalleryTypeEx galleryTypeEx;
    public GalleryProp typeProp;
    public object borderAttributes;
    public object lineAtributes;
    public object pointLabelAtributes;
    public object effects;
    public Rectangle bounds;

    /// <summary>
    /// Filled once by the static constructor and indexed by AttributeCodeToMultiFlag.
    /// </summary>
    static MultiFlag[] attributeCodeToMultiFlag;
  }

  /// <summary>
  /// A value type: assignment copies all five fields. It is compared field by field, not by
  /// reference.
  /// </summary>
  public struct LineInfo {
    public short width;
    public Color color;
    public DashStyle dashStyle;
    public LineCap startCap;
    public LineCap endCap;

    /// <summary>
    /// The short width is widened to float for the Pen. The caller owns the returned Pen and must
    /// dispose it.
    /// </summary>
    public Pen CreatePen() {
      Pen pen= new Pen( color, width);

      // A Custom style is skipped because no dash pattern is stored here, so the pen keeps its
      // default Solid style.
      if (dashStyle!=DashStyle.Custom)
        pen.DashStyle= dashStyle;

      pen.StartCap= startCap;
      pen.EndCap= endCap;
      return pen;
    }

    /// <summary>
    /// Returns false for null or any other type. Otherwise it unboxes a copy and compares all five
    /// fields.
    /// </summary>
    public override bool Equals( object obj ) {
      if (obj==null)
        return false;

      if (GetType()!=obj.GetType())
        return false;

      LineInfo line = (LineInfo) obj;

      return Equals(ref line);
    }

    /// <summary>
    /// Uses only width and color. Values that Equals treats as equal share those two fields, so
    /// their hashes agree. For example, width 3 gives 3 plus the color's hash.
    /// </summary>
    public override int GetHashCode() {
      return width+color.GetHashCode();
    }

    /// <summary>
    /// Passing by ref avoids copying the struct. Each field must match, and the first mismatch
    /// returns false.
    /// </summary>
    public bool Equals(ref LineInfo line) {
      if (width!=line.width)
        return false;

      if (!color.Equals(line.color))
        return false;

      if (startCap!=line.startCap)
        return false;

      if (dashStyle!=line.dashStyle)
        return false;

      return endCap==line.endCap;
    }

    /// <summary>
    /// Both operands arrive by value, and b is then passed by ref to the field-by-field comparison.
    /// </summary>
    public static bool operator == ( LineInfo a, LineInfo b ) {
      return a.Equals( ref b );
    }

    /// <summary>
    /// This is the exact negation of ==, so the two operators never disagree.
    /// </summary>
    public static bool operator != ( LineInfo a, LineInfo b ) {
      return !a.Equals( ref b );
    }
  }

  /// <summary>
  /// The debugger shows the point as (x,y,z) instead of the type name.
  /// </summary>
  [DebuggerDisplay("({x},{y},{z})")]
  public struct Point3D {
    public int x, y, z;

    public Point3D(int x, int y, int z) {
      this.x= x; this.y= y; this.z= z;
    }
  }
}
