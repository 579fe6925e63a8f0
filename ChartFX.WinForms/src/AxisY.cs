/*
 * Describes a vertical axis that remembers its pane and converts between pixel rows and offsets
 * along the plot's height. The conversions use the min and max Y pixels and the Y sign from the
 * scale info, and they swap ends when the axis is Inverted. When the axis has several scales,
 * values outside a scale are pinned to an edge pixel.
 */
namespace ChartFX.WinForms
{
    using ChartFX.WinForms.Internal;
    using SysaVo.WinForms.Internal;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class AxisY : Axis, IPropertyManagerContainer
    {
        private Pane pane;

        internal AxisY(bool mainAxis) : base(true, mainAxis)
        {
        }

        public AxisY() : this(false)
        {
        }

        /// <summary>
        /// The index is applied through IRequiresIndex after the non-main constructor has run.
        /// </summary>
        public AxisY(int index) : this(false)
        {
            ((IRequiresIndex) this).SetIndex(index);
        }

        protected internal override Pane GetPaneIfPossible()
        {
            return this.pane;
        }

        public override string ToString()
        {
            if (base.Index == 0)
            {
                return "Main Y Axis";
            }
            // Indexes from 2 on are shown one-based: Index 2 gives "Y Axis #3".
            if (base.Index == 1)
            {
                return "Secondary Y Axis";
            }
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "Y Axis #{0}", new object[] { base.Index + 1 });
        }

        protected override bool ScaleBreakOffset(ScaleInfoBase scaleInfo, AxisScale scale, double value, ref int absoluteOffset)
        {
            // With one scale there is no break to handle, so the caller's normal mapping applies.
            if (this.Scales.Count <= 1)
            {
                return false;
            }
            // A value below the scale is pinned to the min pixel, or to the max pixel when
            // Inverted; a value above it goes to the opposite end. True tells the caller
            // absoluteOffset is set.
            if (value < scale.MinValue)
            {
                absoluteOffset = this.Inverted ? scaleInfo.m_maxYPix : scaleInfo.m_minYPix;
                return true;
            }
            if (value > scale.MaxValue)
            {
                absoluteOffset = this.Inverted ? scaleInfo.m_minYPix : scaleInfo.m_maxYPix;
                return true;
            }
            return false;
        }

        protected override int OffsetToAbsolute(ScaleInfoBase scaleInfo, int offset)
        {
            // With min 10, max 210 and sign 1, offset 50 gives pixel 60, or 160 when Inverted.
            if (this.Inverted)
            {
                return (scaleInfo.m_maxYPix - (scaleInfo.m_ySign * offset));
            }
            return (scaleInfo.m_minYPix + (scaleInfo.m_ySign * offset));
        }

        protected override int AbsoluteToOffset(ScaleInfoBase scaleInfo, int pixel)
        {
            // Reverses OffsetToAbsolute: with the same numbers, pixel 60 gives offset 50, and
            // pixel 160 gives 50 when Inverted.
            if (this.Inverted)
            {
                return ((scaleInfo.m_maxYPix - pixel) * scaleInfo.m_ySign);
            }
            return ((pixel - scaleInfo.m_minYPix) * scaleInfo.m_ySign);
        }

        protected internal override int GetSign(ScaleInfoBase scaleInfo)
        {
            if (!this.Inverted)
            {
                return scaleInfo.m_ySign;
            }
            // Inversion flips the direction, so the sign is negated.
            return -scaleInfo.m_ySign;
        }

        [Editor("ChartFX.Designer.AxisCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(CollectionTypeConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Collection<AxisScale> Scales
        {
            get
            {
                return base.Scales;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisScale MainScale
        {
            get
            {
                // The first scale is treated as the main one.
                return ((Collection<AxisScale>) base.Scales)[0];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Pane Pane
        {
            get
            {
                return this.pane;
            }
            internal set
            {
                this.pane = value;
            }
        }

        public bool ShouldSerializeScales()
        {
            // Follows the designer's ShouldSerialize pattern, so Scales is written only when there
            // are scales beyond the first.
            return (((Collection<AxisScale>) base.Scales).Count > 1);
        }
    }
}
