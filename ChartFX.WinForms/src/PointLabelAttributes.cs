/*
 * Exposes the point-label settings stored in one PointAttributes as typed properties. Each getter
 * reads the object stored under its AttributeCode and casts it. Each setter stores the new value
 * under that code and then asks the owner to repaint. The only state held here is the owner
 * reference, so two instances over the same owner read and write the same values.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The labels painted beside the points: visibility, font, colours, alignment, angle and format.
	/// Values are kept by the owning attributes, so an unset value is inherited.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointLabelAttributes
	{
		/// <summary>
		/// Owner that holds every label value; it is readonly, so it is fixed once the constructor
		/// has run.
		/// </summary>
		private readonly PointAttributes pointAttributes;

		internal PointLabelAttributes(PointAttributes pointAttributes)
		{
			this.pointAttributes = pointAttributes;
		}

		public override string ToString()
		{
			// The property grid shows this fixed text on the collapsed row, because
			// ExpandableObjectConverter displays the object through ToString.
			return "Point Labels";
		}

		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return (bool)pointAttributes.GetAttribute(AttributeCode.PointLabels_Visible, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_Visible, value);
				// SizeChanged is requested as well as InvalidateAll because showing or hiding
				// labels changes how much room they take. Font, Angle and Format do the same,
				// while the colour, border and alignment setters only invalidate.
				pointAttributes.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public Font Font
		{
			get { return (Font)pointAttributes.GetAttribute(AttributeCode.PointLabels_Font, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_Font, value);
				pointAttributes.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return (Color)pointAttributes.GetAttribute(AttributeCode.PointLabels_TextColor, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_TextColor, value);
				// A colour change leaves label sizes alone, so a plain invalidation is enough.
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get { return (Color)pointAttributes.GetAttribute(AttributeCode.PointLabels_BackColor, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_BackColor, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public Color BorderColor
		{
			get { return (Color)pointAttributes.GetAttribute(AttributeCode.PointLabels_BorderColor, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_BorderColor, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public short BorderWidth
		{
			// The stored object is unboxed straight to short, so it must have been stored as a
			// short; the setter's short parameter keeps that true.
			get { return (short)pointAttributes.GetAttribute(AttributeCode.PointLabels_BorderWidth, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_BorderWidth, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public StringAlignment Alignment
		{
			// Alignment is the StringAlignment along the text line (Near, Center or Far), and
			// LineAlignment is the one across it.
			get { return (StringAlignment)pointAttributes.GetAttribute(AttributeCode.PointLabels_Alignment, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_Alignment, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get { return (StringAlignment)pointAttributes.GetAttribute(AttributeCode.PointLabels_LineAlignment, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_LineAlignment, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public short Angle
		{
			get { return (short)pointAttributes.GetAttribute(AttributeCode.PointLabels_Angle, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.PointLabels_Angle, value);
				// Rotating a label changes the box it covers, so the layout is sized again.
				pointAttributes.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public string Format
		{
			get { return (string)pointAttributes.GetAttribute(AttributeCode.PointLabels_Format, true); }
			set
			{
				// A different format string can change the label text and its length, so the size
				// is recomputed as with Font.
				pointAttributes.SetAttribute(AttributeCode.PointLabels_Format, value);
				pointAttributes.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}
	}
}
