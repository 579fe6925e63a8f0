/*
 * Axis converts between data values and pixel positions and picks how its labels are laid out. A
 * value goes to an AxisScale through FindScaleByValue, which gives a scale-relative offset. That
 * offset is shifted by the scale's start, the padding, the margin and marginOffset, then handed to
 * the subclass's OffsetToAbsolute; OffsetToValue runs the same steps in reverse. For labels,
 * DrawLabels measures them and then LayoutLabels tries layout delegates, calling
 * CalculateLabelSize after each one so that every scale's step is recomputed. minValue starts as
 * double.MaxValue, so label layout does nothing until a real range has been stored.
 */
namespace ChartFX.WinForms
{
    using ChartFX.WinForms.Internal;
    using ChartFX.WinForms.Internal.Highlight;
    using SysaVo.WinForms.Internal;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
    {
        internal const int DefaultGapSize = 40;

        internal const int TickMarkLength = 6;

        private const int MinimumScaleCount = 1;

        private const int DefaultMaxSteps = 100;

        private const int LabelLayoutRetries = 4;

        private const double DefaultLabelScale = 1.5;

        internal const int DefaultMarginPixels = 20;

        /// <summary>
        /// minValue starts at double.MaxValue and maxValue at double.MinValue, so any real data
        /// value replaces them and IsValidValue rejects them until then.
        /// </summary>
        private double minValue;

        private double maxValue;

        private double dataMin;

        private double dataMax;

        private double baseOffset;

        private double rangeEnd;

        private AxisScaleCollection scales;

        private double baselineValue;

        private short labelAngle;

        /// <summary>
        /// Sum of the scale proportions; CalculateLabelSize divides by it to give each scale its
        /// share of the label capacity.
        /// </summary>
        private double totalProportion;

        private bool isMainAxis;

        private int index;

        private Font customFont;

        private Line axisLine;

        private AxisPosition position;

        private int separation;

        private bool freezeView;

        private RepaintFlags repaintFlags;

        private AxisStyles styles;

        /// <summary>
        /// Padding at the axis start for a normal axis; endInset takes its place when the axis is
        /// inverted, in both conversion directions.
        /// </summary>
        private int bottomPadding;

        private int endInset;

        private int marginFromMin;

        private int marginFromMax;

        private IScaleCalculator labelFormatter;

        private EmbeddedScrollBar scrollBar;

        private bool zoomed;

        /// <summary>
        /// Subtracted when mapping values to pixels and added back when mapping pixels to values,
        /// which keeps the two conversions symmetric.
        /// </summary>
        private int marginOffset;

        private int labelBreakCount;

        private double pixelsPerUnit;

        private int totalSizeInPixels;

        private int minorTickCount;

        private ValueFormat valueFormat;

        private ValueFormat dataFormat;

        private double lineSpacing;

        private int maxSizePercentage;

        private StringTrimming labelTrimming;

        private Title title;

        private LabelCollection keyLabels;

        private LabelCollection labels;

        private AxisSectionCollection sections;

        private CustomGridLineCollection customGridLines;

        private Rectangle bounds;

        private bool hitIsAxis;

        private double hitValue;

        private static readonly string[] propertyNames;

        private int clipPadding;

        private PropertyManager propertyManager = new PropertyManager(propertyNames, new int[] { 0, 29, 30 });

        internal Axis(bool isMainAxis, bool isVisibleInLegend)
            : base((IAmbient) null)
        {
            this.isMainAxis = isMainAxis;
            this.valueFormat = new ValueFormat(base.Ambient);
            this.styles = AxisStyles.Default;
            this.separation = 4;
            this.axisLine = new Line(ElementColor.AxesAndGridlines, 2);
            this.index = -1;
            this.lineSpacing = 1.5;
            // NaN means no value has been hit yet.
            this.hitValue = double.NaN;
            this.maxSizePercentage = 100;
            this.labelTrimming = StringTrimming.None;
            // These inverted extremes make IsValidValue(minValue) false, so LayoutLabels returns
            // at once until a range is assigned.
            this.minValue = double.MaxValue;
            this.maxValue = double.MinValue;
            this.scales = new AxisScaleCollection(base.Ambient, this);
        }

        protected abstract int OffsetToAbsolute(ScaleInfoBase scaleInfo, int offset);

        protected abstract int AbsoluteToOffset(ScaleInfoBase scaleInfo, int pixel);

        protected internal abstract int GetSign(ScaleInfoBase scaleInfo);

        /// <summary>
        /// Rebuilds members that persisted state may leave null, and points owned collections back
        /// at this axis, because they were created without it.
        /// </summary>
        private void LoadState(IPersistReader reader)
        {
            if (this.valueFormat == null)
            {
                this.valueFormat = new ValueFormat();
            }
            if (this.axisLine == null)
            {
                this.axisLine = new Line(ElementColor.AxesAndGridlines, 2);
            }
            if (this.sections != null)
            {
                this.sections.OwnerAxis = this;
            }
            if (this.customGridLines != null)
            {
                this.customGridLines.SetOwnerAxis(this);
            }
            if (this.labels != null)
            {
                // Labels take their text from the data only on the main X axis.
                this.labels.UseData = this.IsMainXAxis;
            }
            if (this.keyLabels != null)
            {
                this.keyLabels.UseData = this.IsMainXAxis;
            }
        }

        internal Size MeasureLabels(IGraphicsEx graphics, Font font, bool thin)
        {
            // Thin measurement uses the effective format rather than the plain LabelsFormat.
            ValueFormat actualLabelsFormat = thin ? this.GetEffectiveFormat() : this.LabelsFormat;
            Size size = Size.Empty;
            // Takes the largest width and the largest height separately over all scales, so sizes
            // 40x12 and 30x16 give 40x16; with no scales the result stays Size.Empty.
            foreach (AxisScale current in this.scales)
            {
                Size size2 = current.GetSize(graphics, font, actualLabelsFormat);
                size = new Size(Math.Max(size.Width, size2.Width), Math.Max(size.Height, size2.Height));
            }
            return size;
        }

        /// <summary>
        /// Rejects the sentinel extremes and any value DataUnit marks as hidden.
        /// </summary>
        internal static bool IsValidValue(double value) => 
            (value != double.MaxValue) && (value != double.MinValue) && !DataUnit.IsValueHidden(value);

        internal void DrawLabels(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int min)
        {
            Size size;
            ILabelCollection labels = this.MeasureLabels(graphics, false, out size);
            this.LayoutLabels(scaleInfo, graphics, min, labels, size);
        }

        private void LayoutLabels(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int min, ILabelCollection labels, Size size)
        {
            // A hidden axis, or one with no valid range yet, gets no layout.
            if (((this.Style & AxisStyles.Hide) != 0) || !IsValidValue(this.minValue))
            {
                return;
            }
            bool flag = !labels.IsEmpty;
            // The order matters: horizontal comes first and is the fallback, then two-level,
            // diagonal and vertical are tried in that order.
            SetLabelLayoutDelegate[] delegateArray = new SetLabelLayoutDelegate[] { new SetLabelLayoutDelegate(this.SetHorizontalLabels), new SetLabelLayoutDelegate(this.SetTwoLevelHorizontalLabels), new SetLabelLayoutDelegate(this.SetDiagonalLabels), new SetLabelLayoutDelegate(this.SetVerticalLabels) };
            AxisStyles style = this.Style;
            int num = this.labelAngle;
            if ((style & AxisStyles.AutoLabelLayout) != 0)
            {
                // Automatic layout starts every pass from horizontal labels, so a layout chosen
                // earlier does not bias the step that is measured first.
                delegateArray[0]();
            }
            this.CalculateLabelSize(scaleInfo, min, size, flag);
            // Other layouts are tried only for a single scale with labels, automatic layout and
            // matching orientation, and only when the step is above 1, meaning labels are being
            // skipped.
            if (flag && (this.scales.Count == 1) && (this.FirstScale.CurrentStep > 1.0) && this.IsOrientationMatch(scaleInfo) && ((style & AxisStyles.AutoLabelLayout) != 0))
            {
                SetLabelLayoutDelegate delegate2 = delegateArray[0];
                // Each attempt is kept if it lowers the step below that of the previous attempt,
                // and the loop stops once the step reaches 1; steps 4, 2, 2, 1 keep two-level and
                // then vertical.
                for (int jj = 1; (jj < delegateArray.Length) && (this.FirstScale.CurrentStep > 1.0); jj++)
                {
                    double currentStep = this.FirstScale.CurrentStep;
                    delegateArray[jj]();
                    this.CalculateLabelSize(scaleInfo, min, size, flag);
                    if (this.FirstScale.CurrentStep < currentStep)
                    {
                        delegate2 = delegateArray[jj];
                    }
                }
                delegate2();
            }
            // A change in style or angle alters the space the labels need, so the affected margins
            // are repainted.
            if ((this.Style != style) || (num != this.labelAngle))
            {
                this.Repaint(this.AffectedMargins);
            }
        }

        private void CalculateLabelSize(ScaleInfoBase scaleInfo, int min, Size size, bool groupLabels)
        {
            double num;
            bool flag = this.IsOrientationMatch(scaleInfo);
            // Half the font size, in physical units, is added to the label width as a gap between
            // labels.
            int num2 = scaleInfo.LogicalToPhysical((int) this.Font.Size) / 2;
            // Two-level labels alternate rows, so twice the length is available, except in a
            // rotated view with matching orientation.
            if (((this.Style & AxisStyles.Show2Levels) != 0) && (!scaleInfo.m_rotatedView || !flag))
            {
                min *= 2;
            }
            size.Width += num2;
            size.Height = (int) (size.Height * this.lineSpacing);
            if (this.labelAngle != 0)
            {
                Axis.RotateSizeBounds(flag, ref size, this.labelAngle);
            }
            // In 3D the available length is measured by projecting the origin and a point min
            // units along the axis, then dividing the screen distance by the label size.
            if (scaleInfo.m_rotatedView)
            {
                Point3D point = new Point3D();
                Point point2 = scaleInfo.m_engine3D.Project(ref point);
                if (flag)
                {
                    point.x = min;
                }
                else
                {
                    point.y = min;
                }
                Point point3 = scaleInfo.m_engine3D.Project(ref point);
                num = Math.Abs(point3.X - point2.X) / size.Width;
                // Unless the text is rotated along a matching axis, the vertical screen distance
                // is counted too, and the larger count is used.
                if (!flag || ((this.Style & AxisStyles.RotateText) == 0))
                {
                    int num3 = Math.Abs(point3.Y - point2.Y) / size.Height;
                    num = Math.Max((double) num3, num);
                }
            }
            else
            {
                // In 2D, min 400 pixels and a label width of 50 (40 plus a 10-pixel gap) give room
                // for 8 labels.
                num = ((double) min) / (flag ? size.Width : size.Height);
            }
            // The style is saved because ApplyGroupLabelStyle may add GroupLabels; it is restored
            // at the end, so the flag holds only for this calculation.
            AxisStyles style = this.Style;
            this.ApplyGroupLabelStyle();
            IScaleCalculator calculator = this.GetOrCreateScale(scaleInfo);
            foreach (AxisScale current in this.scales)
            {
                // A scale gets a rounding calculator only when RoundStep is set; otherwise it gets
                // null.
                IScaleCalculator scaleCalculator = ((this.Style & AxisStyles.RoundStep) != 0) ? current.GetCalculator(this, calculator) : null;
                // Capacity is split by proportion: 8 labels with proportion 1 out of a total of 2
                // gives the scale 4.
                current.CalculateScale(this.baseOffset, this.rangeEnd, (num * current.Proportion) / this.totalProportion, scaleCalculator, groupLabels);
            }
            this.styles = style;
        }

        private void ApplyGroupLabelStyle()
        {
            // The ambient must be a Chart for this cast to succeed.
            Chart chart = (Chart) base.Ambient;
            if (chart.DataSourceSettings.HasDataAnalysisTransformer && (chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Count > 0))
            {
                this.styles |= AxisStyles.GroupLabels;
            }
        }

        internal double OffsetToValue(ScaleInfoBase scaleInfo, int offset, out AxisScale scale)
        {
            int num2;
            if (this.Inverted)
            {
                num2 = this.endInset;
            }
            else
            {
                num2 = this.bottomPadding;
            }
            // Reverses the shift in ValueToAbsolute: an offset of 150 with padding 10,
            // MarginFromMin 20 and marginOffset 5 becomes 125.
            int num3 = ((this.AbsoluteToOffset(scaleInfo, offset) - num2) - this.MarginFromMin) + this.marginOffset;
            // With several scales this also makes the offset relative to the scale that is found.
            scale = this.FindScaleByOffset(scaleInfo, ref num3);
            return scale.GetValue(num3);
        }

        internal double PixelToValue2(ScaleInfoBase scaleInfo, int offset) => 
            this.OffsetToValue(scaleInfo, offset, out _);

        internal int ValueToOffset(ScaleInfoBase scaleInfo, double value)
        {
            AxisScale scale = this.FindScaleByValue(value);
            // The result counts from the axis start and leaves out padding and margins.
            return (scale.GetOffset(value) + scale.Offset);
        }

        internal int ValueToAbsolute(ScaleInfoBase scaleInfo, AxisScale scale, double value)
        {
            int num2;
            int num = 0;
            // A scale break can supply the pixel directly, and then the usual mapping is skipped.
            if (ScaleBreakOffset(scaleInfo, scale, value, ref num))
            {
                return num;
            }
            num = scale.GetOffset(value) + scale.Offset;
            // Clamping to plus or minus 1073741823 keeps values far out of range from overflowing
            // int when the padding and margins are added.
            if (num > 0x3fffffff)
            {
                num = 0x3fffffff;
            }
            else if (num < -1073741824)
            {
                num = -1073741824;
            }
            if (this.Inverted)
            {
                num2 = this.endInset;
            }
            else
            {
                num2 = this.bottomPadding;
            }
            // Mirrors OffsetToValue, so 125 becomes 125 + 10 + 20 - 5 = 150.
            num += (num2 + this.MarginFromMin) - this.marginOffset;
            return this.OffsetToAbsolute(scaleInfo, num);
        }

        internal int ValueToPixel2(ScaleInfoBase scaleInfo, double value) => 
            this.ValueToAbsolute(scaleInfo, this.FindScaleByValue(value), value);

        private AxisScale FindScaleByOffset(ScaleInfoBase scaleInfo, ref int offset)
        {
            // A single scale is returned with the offset left unchanged.
            if (this.scales.Count <= 1)
            {
                return this.scales[0];
            }
            foreach (AxisScale scale in this.scales)
            {
                // The range is inclusive with one extra pixel of slack; the first matching scale
                // wins, and the offset is made relative to it.
                if ((offset >= scale.Offset) && (offset <= ((scale.Offset + scale.Size) + 1)))
                {
                    offset -= scale.Offset;
                    return scale;
                }
            }
            // An offset outside every scale falls back to the first scale, and the offset is not
            // adjusted.
            return this.scales[0];
        }

        internal AxisScale FindScaleByValue(double value)
        {
            if (this.scales.Count <= 1)
            {
                return this.scales[0];
            }
            foreach (AxisScale scale in this.scales)
            {
                // Both ends are inclusive, so a value on a shared boundary goes to the earlier
                // scale; values outside all scales fall back to the first one.
                if ((value >= ((double) scale.From)) && (value <= ((double) scale.To)))
                {
                    return scale;
                }
            }
            return this.scales[0];
        }
    }
}
