/*
 * Keeps the designer property state and the legend plumbing of the partial Axis class. Each
 * ShouldSerialize/Reset pair asks propertyManager about a constant from PropertyBits. Those
 * constants run 0–31 and are also the positions of the matching names in propertyNames, which
 * keeps a bit, a name and a backing field tied together. The label-layout helpers set the
 * Show2Levels style and the label angle together. For the legend, LegendItemEnumerator works out
 * the visible or full point range once, picks the text providers once, and yields an
 * AxisLegendItem for each point; that item calls its providers only when its text is read.
 */
namespace ChartFX.WinForms {
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using System.Threading;

    using SysaVo.WinForms.Internal;

    using ChartFX.WinForms.Internal;
    using ChartFX.WinForms.Internal.Highlight;

    using System.Collections.Generic;

    public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable,
        ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer {

        /// <summary>
        /// Fills propertyNames with one name per PropertyBits constant, in the same order, so the
        /// entry at position n names the property whose bit is n. A new property must be added here
        /// and in PropertyBits at the same position.
        /// </summary>
        static Axis() {
            propertyNames = new string[] 
			{
				"Index" ,
				"Style" ,
				"Notify" ,
				"Visible" ,
                "ForceZero",
                "Staggered" ,
                "Inverted" ,
				"Scales" ,
                "LabelsFormat" ,
                "DataFormat" ,
                "LabelAngle" ,
				"Line" ,
                "Position" ,
                "Separation" ,
                "LineSpacing" ,
                "MaxSizePercentage" ,
                "LabelTrimming" ,
                "Labels" ,
                "KeyLabels" ,
				"Font" ,
                "Zoomed" ,
                "ScrollPositionPixel" ,
                "PixelsPerUnit" ,
                "TotalSizeInPixels" ,
				"Title" ,
                "Sections" ,
                "CustomGridLines",
                "MarginFromMin",
                "MarginFromMax",
                "DataMin",
                "DataMax",
                "Baseline"
             };
        }
        #region ShouldSerialize and Reset methods

        /// <summary>
        /// These methods follow the System.ComponentModel ShouldSerialize/Reset naming convention,
        /// which designers find by reflection. Resetting stores AxisStyles.Default, which replaces
        /// every style flag at once rather than one flag.
        /// </summary>
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStyle() {
            return propertyManager.IsSet((int)PropertyBits.StyleBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetStyle() {
            styles = propertyManager.Reset(
                (int)PropertyBits.StyleBit,
                AxisStyles.Default);
        }
        private bool ShouldSerializeNotify() {
            return propertyManager.IsSet((int)PropertyBits.NotifyBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetNotify() {
            // Notify shares the styles field with other flags, so the reset masks out only the
            // Notify flag; for example, styles = Notify|Inverted becomes Inverted.
            styles = propertyManager.Reset(
                (int)PropertyBits.NotifyBit,
                styles & ~AxisStyles.Notify);
        }
        private bool ShouldSerializeVisible() {
            return propertyManager.IsSet((int)PropertyBits.VisibleBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetVisible() {
            // Visibility is kept inverted, as the Hide flag, so restoring the default means
            // clearing Hide.
            styles = propertyManager.Reset(
                (int)PropertyBits.VisibleBit,
                styles & ~AxisStyles.Hide);
        }
        private bool ShouldSerializeForceZero() {
            return propertyManager.IsSet((int)PropertyBits.ForceZeroBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetForceZero() {
            // Unlike the other single-flag resets, ForceZero's default is on, so the flag is ORed
            // in rather than masked out.
            styles = propertyManager.Reset(
                (int)PropertyBits.ForceZeroBit,
                styles | AxisStyles.ForceZero);
        }
        private bool ShouldSerializeStaggered() {
            return propertyManager.IsSet((int)PropertyBits.StaggeredBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetStaggered() {
            // Clears only Staggered and leaves the other flags in styles as they were.
            styles = propertyManager.Reset(
                (int)PropertyBits.StaggeredBit,
                styles & ~AxisStyles.Staggered);
        }
        private bool ShouldSerializeInverted() {
            return propertyManager.IsSet((int)PropertyBits.InvertedBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetInverted() {
            // Clears only Inverted and leaves the other flags in styles as they were.
            styles = propertyManager.Reset(
                (int)PropertyBits.InvertedBit,
                styles & ~AxisStyles.Inverted);
        }
        private bool ShouldSerializeLabelAngle() {
            return propertyManager.IsSet((int)PropertyBits.LabelAngleBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetLabelAngle() {
            // The explicit short type argument makes Reset work with short; the literal 0 alone
            // would be inferred as int.
            labelAngle = propertyManager.Reset<short>(
                (int)PropertyBits.LabelAngleBit, 0);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePosition() {
            return propertyManager.IsSet((int)PropertyBits.PositionBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPosition()
        {
            // The reset value is the fixed AxisPosition.Near, whatever kind of axis this is.
            position = propertyManager.Reset(
                (int)PropertyBits.PositionBit,
                AxisPosition.Near);
        }
        private bool ShouldSerializeSeparation() {
            return propertyManager.IsSet((int)PropertyBits.SeparationBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSeparation() {
            separation = propertyManager.Reset(
                (int)PropertyBits.SeparationBit, 4);
        }
        private bool ShouldSerializeLineSpacing() {
            return propertyManager.IsSet((int)PropertyBits.LineSpacingBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetLineSpacing() {
            lineSpacing = propertyManager.Reset(
                (int)PropertyBits.LineSpacingBit, 1.5);
        }
        private bool ShouldSerializeMaxSizePercentage() {
            return propertyManager.IsSet((int)PropertyBits.MaxSizePercentageBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetMaxSizePercentage() {
            maxSizePercentage = propertyManager.Reset(
                (int)PropertyBits.MaxSizePercentageBit, 100);
        }
        private bool ShouldSerializeLabelTrimming() {
            return propertyManager.IsSet((int)PropertyBits.LabelTrimmingBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetLabelTrimming() {
            labelTrimming = propertyManager.Reset(
                (int)PropertyBits.LabelTrimmingBit, StringTrimming.None);
        }
        private bool ShouldSerializeFont() {
            return propertyManager.IsSet((int)PropertyBits.FontBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetFont()
        {
            // A null default means no custom font is held. The explicit Font type argument is
            // needed because null alone gives Reset no type to infer.
            customFont = propertyManager.Reset<Font>(
                (int)PropertyBits.FontBit, null);
        }
        private bool ShouldSerializeZoomed() {
            return propertyManager.IsSet((int)PropertyBits.ZoomedBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetZoomed() {
            zoomed = propertyManager.Reset(
                (int)PropertyBits.ZoomedBit, false);
        }
        private bool ShouldSerializeScrollPositionPixel() {
            return propertyManager.IsSet((int)PropertyBits.ScrollPositionPixelBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetScrollPositionPixel() {
            // The ScrollPositionPixel property is backed by the marginOffset field, so resetting
            // the scroll position zeroes that field.
            marginOffset = propertyManager.Reset(
                (int)PropertyBits.ScrollPositionPixelBit, 0);
        }
        private bool ShouldSerializePixelsPerUnit() {
            return propertyManager.IsSet((int)PropertyBits.PixelsPerUnitBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPixelsPerUnit() {
            // The literal 0.0 makes the inferred type double; a plain 0 would infer int.
            pixelsPerUnit = propertyManager.Reset(
                (int)PropertyBits.PixelsPerUnitBit, 0.0);
        }
        private bool ShouldSerializeTotalSizeInPixels() {
            return propertyManager.IsSet((int)PropertyBits.TotalSizeInPixelsBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetTotalSizeInPixels() {
            totalSizeInPixels = propertyManager.Reset(
                (int)PropertyBits.TotalSizeInPixelsBit, 0);
        }
        private bool ShouldSerializeMarginFromMin() {
            return propertyManager.IsSet((int)PropertyBits.MarginFromMinBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetMarginFromMin() {
            marginFromMin = propertyManager.Reset(
                (int)PropertyBits.MarginFromMinBit, 0);
        }
        private bool ShouldSerializeMarginFromMax() {
            return propertyManager.IsSet((int)PropertyBits.MarginFromMaxBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetMarginFromMax() {
            marginFromMax = propertyManager.Reset(
                (int)PropertyBits.MarginFromMaxBit, 0);
        }
        private bool ShouldSerializeBaseline() {
            return propertyManager.IsSet((int)PropertyBits.BaselineBit);
        }
        [HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBaseline() {
            // The Baseline property is backed by baselineValue and is reset to 0.0 as a double.
            baselineValue = propertyManager.Reset(
                (int)PropertyBits.BaselineBit, 0.0);
        }
        #endregion
        #region label layout and legend text

        /// <summary>
        /// Bit positions passed to propertyManager, one per property. The values run 0 to 31
        /// without gaps and follow the order of propertyNames, so a value here is also an index
        /// into that array.
        /// </summary>
        private static class PropertyBits {
            public const int IndexBit = 0;
            public const int StyleBit = 1;
            public const int NotifyBit = 2;
            public const int VisibleBit = 3;
            public const int ForceZeroBit = 4;
            public const int StaggeredBit = 5;
            public const int InvertedBit = 6;
            public const int ScalesBit = 7;
            public const int LabelsFormatBit = 8;
            public const int DataFormatBit = 9;
            public const int LabelAngleBit = 10;
            public const int LineBit = 11;
            public const int PositionBit = 12;
            public const int SeparationBit = 13;
            public const int LineSpacingBit = 14;
            public const int MaxSizePercentageBit = 15;
            public const int LabelTrimmingBit = 16;
            public const int LabelsBit = 17;
            public const int KeyLabelsBit = 18;
            public const int FontBit = 19;
            public const int ZoomedBit = 20;
            public const int ScrollPositionPixelBit = 21;
            public const int PixelsPerUnitBit = 22;
            public const int TotalSizeInPixelsBit = 23;
            public const int TitleBit = 24;
            public const int SectionsBit = 25;
            public const int CustomGridLinesBit = 26;
            public const int MarginFromMinBit = 27;
            public const int MarginFromMaxBit = 28;
            public const int DataMinBit = 29;
            public const int DataMaxBit = 30;
            public const int BaselineBit = 31;
        }

        /// <summary>
        /// horizontal labels in a single level.
        /// </summary>
        private void SetHorizontalLabels() {
            // Passes false for Show2Levels; SetTwoLevelHorizontalLabels passes true in the same
            // slot. The angle is written straight to labelAngle, not through propertyManager.
            ApplyStyle(AxisStyles.Show2Levels, false, false);
            labelAngle = 0;
        }

        /// <summary>
        /// horizontal labels shown in two levels.
        /// </summary>
        private void SetTwoLevelHorizontalLabels() {
            ApplyStyle(AxisStyles.Show2Levels, true, false);
            labelAngle = 0;
        }

        /// <summary>
        /// 45 degrees angle.
        /// </summary>
        private void SetDiagonalLabels() {
            // Makes the same style call as the single-level case; only the angle differs, 45 here
            // and 90 in SetVerticalLabels.
            ApplyStyle(AxisStyles.Show2Levels, false, false);
            labelAngle = 45;
        }

        /// <summary>
        /// 90 degrees angle.
        /// </summary>
        private void SetVerticalLabels() {
            ApplyStyle(AxisStyles.Show2Levels, false, false);
            labelAngle = 90;
        }
        /// <summary>
        /// Builds the fallback legend text. The LegMask.Values string from the ambient string table
        /// serves as a composite format, with the one-based point number as its only argument, so
        /// point index 0 is shown as number 1.
        /// </summary>
        private string FormatLegendLabel(int pointIndex) {
            var ci = ((IStringAmbient)Ambient).Culture;
            var fmt = ((IStringAmbient)Ambient).GetStringFromTable("LegMask.Values");
            return String.Format(ci, fmt, pointIndex + 1);
        }
        /// <summary>
        /// Fallback key text is the one-based index in the ambient culture; for example, index 4
        /// gives "5".
        /// </summary>
        private string FormatIndexLabel(int pointIndex) {
            return (pointIndex + 1).ToString(((IStringAmbient)Ambient).Culture);
        }
        #endregion
        #region default position
        /// <summary>
        /// Returns the default position of the axis
        /// </summary>
        private AxisPosition GetDefaultPosition() {
            // The main axis defaults to the near side and every other axis to the far side.
            return IsMainAxis ? AxisPosition.Near : AxisPosition.Far;
        }
        #endregion

        /// <summary>
        /// This parameterless void shape matches SetHorizontalLabels, SetTwoLevelHorizontalLabels,
        /// SetDiagonalLabels and SetVerticalLabels.
        /// </summary>
        public delegate void SetLabelLayoutDelegate();

        /// <summary>
        /// Maps a point index to a legend or key string; LegendItemEnumerator decides which method
        /// backs each provider.
        /// </summary>
        private delegate string LegendTextProvider(int index);

        /// <summary>
        /// One legend entry per axis point. It stores only the index and two providers, so its text
        /// is produced each time it is read, from whatever the providers captured.
        /// </summary>
        private sealed class AxisLegendItem : ILegendItem {
            private int index;
            private LegendTextProvider legendText;
            private LegendTextProvider keyText;
            private ILegendItemCollection collection;

            public AxisLegendItem(int index, LegendTextProvider legendText, LegendTextProvider keyText, ILegendItemCollection collection) {
                this.index = index;
                this.legendText = legendText;
                this.keyText = keyText;
                this.collection = collection;
            }

            /// <summary>
            /// Items are top-level: they have no parent reference, and their markers are not drawn
            /// as continuous.
            /// </summary>
            LegendItemReference ILegendItem.Parent {
                get { return null; }
            }

            bool ILegendItem.ContinousMarker {
                get { return false; }
            }

            string ILegendItem.KeyText {
                get { return keyText(index); }
            }

            string ILegendItem.LegendText {
                get { return legendText(index); }
            }

            int ILegendItem.Index {
                get { return index; }
            }

            ILegendItemCollection ILegendItem.Collection {
                get { return collection; }
            }

            AttributesBase ILegendItem.GetAttributes(PaintMarkBase paintMark) {
                // Starts from a Clone of the global attributes, then applies the point's own
                // attributes for this index on top.
                AttributesBase attributes = paintMark.m_attributesGlobal.Clone();
                attributes = paintMark.GetPointAttributes(attributes, index);
                // Falls back to a rectangle marker when the gallery type has no Marker property,
                // or when 3D is on for any gallery except Scatter; a 3D Scatter keeps its own
                // marker shape.
                if ((attributes.typeProp & GalleryProp.Marker) == 0 ||
                    (attributes.IsFlag(AttributesFlags.Show3D) && attributes.gallery != Gallery.Scatter)) {
                    attributes.markerShape = MarkerShape.Rect;
                }
                return attributes;
            }

            bool ILegendItem.ShouldDrawLine(AttributesBase attributes) {
                // A line is drawn in the legend key only when the gallery needs a pen and 3D is
                // off.
                return (attributes.typeProp & GalleryProp.NeedPen) != 0 && !attributes.IsFlag(AttributesFlags.Show3D);
            }
        }

        /// <summary>
        /// A field bundle with no methods; it only carries values.
        /// </summary>
        private class AxisLayout {
            public int ValueIndex;
            public int LabelStart;
            public int LabelEnd;
            public int PointCount;
            public int PageSize;
            public bool IsStaggered;
            public int ScrollOffset;
            public int Level;
            public int Spacing;
            public bool IsInverted;
            public bool IsVisible;
            public bool HasTitle;
            public bool HasLabels2;
            public bool IsZoomed;
            public bool ShowGrid;
            public int MaxSizePercent;
            public bool IsFirst;
            public ILabelCollection LabelSource;
            public int MarginMin;
            public int MarginMax;
            public double Baseline2;
            public double LineSpace;
            public Size Size;
            public int Angle;
            public int Offset;
            public double Scale;
            public IGraphicsEx Graphics;
            public bool IsHighlighted;
            public bool IsMainAxis2;
            public bool IsSelected;
            public HighlightState Highlight;
            public AxisSection Section;
            public LayoutFlags Cache;
            public StringAlignment HorizontalAlign;
            public StringAlignment VerticalAlign;
            public int Trim;
            public bool NeedsLayout;
        }

        /// <summary>
        /// Captures the scale info, labels, key labels and value format when enumeration starts.
        /// Its methods are the targets of the LegendTextProvider delegates.
        /// </summary>
        private sealed class LegendLabelSource {
            public ScaleInfoBase ScaleInfo;
            public ILabelCollection Labels2;
            public ILabelCollection KeyLabels2;
            public ValueFormat ValueFormat;
            public Axis Owner;

            public string GetLabel(int index) {
                return Labels2[index];
            }

            public string GetFormattedValue(int index) {
                // Formats the point's X data value rather than its position; this provider is
                // chosen when the axis has X data but no labels.
                return ValueFormat.FormatNumber(ScaleInfo.m_data.X[index]);
            }

            public string GetKeyLabel(int index) {
                return KeyLabels2[index];
            }

            public string GetSecondKeyLabel(int index) {
                return KeyLabels2[index];
            }
        }

        /// <summary>
        /// A hand-written iterator that is both the sequence and its cursor. State -2 marks a
        /// sequence whose own instance may still serve as its enumerator, 0 one ready to start, 1
        /// one that has yielded an item, and -1 one that is mid-step or finished.
        /// </summary>
        private sealed class LegendItemEnumerator : IEnumerable<ILegendItem>, IEnumerator<ILegendItem> {
            private ILegendItem currentItem;
            private int state;
            /// <summary>
            /// The thread that created the object; only that thread may reuse this instance as its
            /// own enumerator.
            /// </summary>
            private int ownerThreadId;
            public Axis Owner;
            public bool IsReversed;
            public bool IsAscending;
            public bool IsScrollActive;
            public bool HasScrollBar;
            public int StartIndex;
            public int EndIndex;
            public int Step2;
            public LegendTextProvider LegendTextGetter;
            public LegendTextProvider KeyTextGetter;
            public int CurrentIndex;
            public LegendLabelSource LabelSource;

            public LegendItemEnumerator(int initialState) {
                state = initialState;
                ownerThreadId = Thread.CurrentThread.ManagedThreadId;
            }

            IEnumerator<ILegendItem> IEnumerable<ILegendItem>.GetEnumerator() {
                LegendItemEnumerator enumerator;
                // The first GetEnumerator call on the creating thread reuses this instance. Any
                // later call, or a call from another thread, gets a new instance with the same
                // Owner, so two loops over one sequence do not share CurrentIndex.
                if (Thread.CurrentThread.ManagedThreadId == ownerThreadId && state == -2) {
                    state = 0;
                    enumerator = this;
                } else {
                    enumerator = new LegendItemEnumerator(0);
                    enumerator.Owner = Owner;
                }
                // On both paths, this sequence's IsAscending and HasScrollBar are copied into the
                // enumerator's IsReversed and IsScrollActive, which are the fields MoveNext reads.
                enumerator.IsReversed = IsAscending;
                enumerator.IsScrollActive = HasScrollBar;
                return enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<ILegendItem>)this).GetEnumerator();
            }

            bool IEnumerator.MoveNext() {
                switch (state) {
                    case 0:
                        // Setting -1 before the setup means that if the setup throws, later
                        // MoveNext calls fall to the default case and return false.
                        state = -1;
                        LabelSource = new LegendLabelSource();
                        LabelSource.Owner = Owner;
                        LabelSource.ScaleInfo = Owner.Ambient.ScaleInfo;
                        // With a scroll bar only the visible page is listed: scroll position 10
                        // with 5 points per page gives indexes 10 to 14. Otherwise all points are
                        // listed, from 0 to pointCount-1; with no points, EndIndex is -1 and
                        // nothing is yielded.
                        if (IsScrollActive) {
                            StartIndex = LabelSource.ScaleInfo.m_scrollPosition;
                            EndIndex = StartIndex + LabelSource.ScaleInfo.m_pointsPerPage - 1;
                        } else {
                            StartIndex = 0;
                            EndIndex = LabelSource.ScaleInfo.m_pointCount - 1;
                        }
                        Step2 = 1;
                        // Reversing swaps the two ends and walks with step -1, for example from 14
                        // down to 10.
                        if (IsReversed) {
                            BorderColors.Swap(ref StartIndex, ref EndIndex);
                            Step2 = -1;
                        }
                        LabelSource.Labels2 = Owner.labels;
                        LabelSource.KeyLabels2 = Owner.keyLabels;
                        LabelSource.ValueFormat = Owner.GetEffectiveFormat();
                        // Legend text priority is axis labels first, then formatted X values, then
                        // key labels, then the numbered LegMask.Values text.
                        LegendTextGetter = Owner.HasLabels ? new LegendTextProvider(LabelSource.GetLabel)
                            : Axis.HasXData(LabelSource.ScaleInfo) ? new LegendTextProvider(LabelSource.GetFormattedValue)
                            : Owner.HasKeyLabels ? new LegendTextProvider(LabelSource.GetKeyLabel)
                            : new LegendTextProvider(Owner.FormatLegendLabel);
                        // Key text uses the key labels when there are any; otherwise it uses the
                        // one-based index.
                        KeyTextGetter = Owner.HasKeyLabels ? new LegendTextProvider(LabelSource.GetSecondKeyLabel)
                            : new LegendTextProvider(Owner.FormatIndexLabel);
                        CurrentIndex = StartIndex;
                        break;
                    case 1:
                        state = -1;
                        // Moves one step in the chosen direction before the bound test below.
                        CurrentIndex += Step2;
                        break;
                    default:
                        // Any other state, including -1 after the last item, reports that there
                        // are no more items.
                        return false;
                }
                // Multiplying both sides by Step2 makes this test <= when going up and >= when
                // going down. Going from 14 down to 10, index 10 passes (-10 <= -10) and index 9
                // stops (-9 > -10).
                if (Step2 * CurrentIndex <= Step2 * EndIndex) {
                    currentItem = new AxisLegendItem(CurrentIndex, LegendTextGetter, KeyTextGetter, Owner);
                    // Only a successful step sets state 1, so the next MoveNext advances instead
                    // of starting again.
                    state = 1;
                    return true;
                }
                return false;
            }

            ILegendItem IEnumerator<ILegendItem>.Current {
                get { return currentItem; }
            }

            void IEnumerator.Reset() {
                // Rewinding is not supported; call GetEnumerator again to enumerate once more.
                throw new NotSupportedException();
            }

            /// <summary>
            /// Nothing to release; the enumerator holds only references, flags and counters.
            /// </summary>
            void IDisposable.Dispose() {
            }

            object IEnumerator.Current {
                get { return currentItem; }
            }
        }
    }
}
