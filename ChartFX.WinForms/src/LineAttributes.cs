/*
 * Exposes the line settings of a PointAttributes object (width, dash style and end caps) as
 * properties a designer can edit. No value is held here: every getter reads through GetAttribute
 * with a surrogate default, and every setter stores through SetAttribute and then requests a full
 * repaint. The ShouldSerialize methods decide what the designer persists. They compare against
 * fixed defaults for GlobalAttributes and otherwise check for a locally stored value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {

    /// <summary>
    /// The expandable converter lets a property grid show these settings as nested child properties
    /// of the owning object.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class LineAttributes
    {
        /// <summary>
        /// The owning attribute set; all reads, writes, removals and repaint requests go to it.
        /// </summary>
        PointAttributes pointAttributes;

        internal LineAttributes(PointAttributes pointAttributes)
        {
            for (; ; )
            {
                this.pointAttributes = pointAttributes;
                break;
            }
        }

        /// <summary>
        /// Getters pass true for surrogateDefault. The ShouldSerialize methods pass false and read
        /// a null result as meaning no value is stored on this object.
        /// </summary>
        object GetAttribute(AttributeCode code, bool surrogateDefault)
        {

            for(;;)
            {
                return pointAttributes.GetAttribute(code, surrogateDefault);
            }
        }

        void SetAttribute(AttributeCode code, object val)
        {
            for (; ; )
            {
                pointAttributes.SetAttribute(code, val);
                break;
            }
        }

        void Repaint(RepaintFlags repaintFlags)
        {
            for(;;)
            {
                pointAttributes.RequestRepaint(repaintFlags);
                break;
            }
        }

        // System.Object implementation
        public override string ToString()
        {
            for(;;)
            {
                return "Line (Between Markers)";
            }
        }

        [NotifyParentProperty(true)]
        public short Width {
            get {
                for(;;)
                {
                    // The unboxing cast needs the stored value to be a boxed short, which the
                    // setter provides by boxing its short argument.
                    return (short)GetAttribute(AttributeCode.Line_Width, true);
                }
            }
            set 
            {
                for(;;) 
                {
                    SetAttribute(AttributeCode.Line_Width, (object)value);
                    // Each setter stores the value first and then invalidates the whole chart so
                    // the change shows.
                    Repaint(RepaintFlags.InvalidateAll);
                    break;
                }
            }
        }

        [NotifyParentProperty(true)]
        public DashStyle Style {
            get {
                for(;;)
                {
                    return (DashStyle)GetAttribute(AttributeCode.Line_Style, true);
                }
            }
            set 
            {
                for(;;)
                {
                    SetAttribute(AttributeCode.Line_Style, (object)value);
                    Repaint(RepaintFlags.InvalidateAll);
                    break;
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid and from designer code generation, so caps can only be set
        /// in code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LineCap StartCap {
            get {
                for(;;)
                {
                    return (LineCap)GetAttribute(AttributeCode.Line_StartCap, true);
                }
            }
            set 
            {
                for(;;)
                {
                    SetAttribute(AttributeCode.Line_StartCap, (object)value);
                    Repaint(RepaintFlags.InvalidateAll);
                    break;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LineCap EndCap {
            get {
                for(;;)
                {
                    return (LineCap)GetAttribute(AttributeCode.Line_EndCap, true);
                }
            }
            set 
            {
                for(;;)
                {
                    SetAttribute(AttributeCode.Line_EndCap, (object)value);
                    Repaint(RepaintFlags.InvalidateAll);
                    break;
                }
            }
        }

        /// <summary>
        /// Follows the designer's ShouldSerialize naming pattern. For GlobalAttributes the width is
        /// written only when it differs from 3. For other attribute sets it is written whenever a
        /// width is stored locally, even one equal to the inherited value.
        /// </summary>
        internal bool ShouldSerializeWidth() 
        {
            for(;;)
            {
                if (pointAttributes is GlobalAttributes)
                {
                    return Width != 3;
                }
                else
                {
                    return(GetAttribute(AttributeCode.Line_Width, false) != null);
                }
            }
        }

        internal bool ShouldSerializeStyle() 
        {
            for(;;)
            {
                if (pointAttributes is GlobalAttributes)
                {
                    return (Style != DashStyle.Solid);
                }
                else
                {
                    return(GetAttribute(AttributeCode.Line_Style, false) != null);
                }
            }
        }

		/// <summary>
		/// Removes the locally stored style, so later reads of Style depend on how GetAttribute
		/// treats an absent code. Unlike the setters, it requests no repaint.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetStyle()
		{
			for(;;)
			{
				pointAttributes.RemoveAttribute(AttributeCode.Line_Style);
				break;
			}
		}
    }
}
