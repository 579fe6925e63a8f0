/*
 * Exposes the border settings of a PointAttributes owner as typed properties that keep no state of
 * their own. Each getter reads the owner's attribute by code with the second argument true and
 * casts it. Each setter stores the value on the owner and then asks it to repaint everything.
 * HasAttributes and ShouldSerializeColor pass false instead and treat null as not set on the owner
 * itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The border of a marker, bar or area: colour, width, dash style, effect and visibility.
	/// Values are kept by the owning attributes, so an unset value is inherited.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class BorderAttributes
	{
		/// <summary>
		/// All reads and writes go to this owner; the class holds no copy of any value.
		/// </summary>
		private readonly PointAttributes pointAttributes;

		internal BorderAttributes(PointAttributes pointAttributes)
		{
			this.pointAttributes = pointAttributes;
		}

		/// <summary>
		/// The expandable converter shows this text as the collapsed value of the property in a
		/// property grid.
		/// </summary>
		public override string ToString()
		{
			return "Border";
		}

		/// <summary>
		/// NotifyParentProperty lets the property grid refresh the parent entry when this value
		/// changes; every property below carries it too.
		/// </summary>
		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return (Color)pointAttributes.GetAttribute(AttributeCode.Border_Color, true); }
			set
			{
				// Each setter stores the value before it requests InvalidateAll, whichever border
				// attribute changed.
				pointAttributes.SetAttribute(AttributeCode.Border_Color, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public short Width
		{
			get { return (short)pointAttributes.GetAttribute(AttributeCode.Border_Width, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_Width, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return (DashStyle)pointAttributes.GetAttribute(AttributeCode.Border_Style, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_Style, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public BorderEffect Effect
		{
			get { return (BorderEffect)pointAttributes.GetAttribute(AttributeCode.Border_Effect, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_Effect, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return (bool)pointAttributes.GetAttribute(AttributeCode.Border_Visible, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_Visible, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public bool BetweenSegments
		{
			get { return (bool)pointAttributes.GetAttribute(AttributeCode.Border_BetweenSegments, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_BetweenSegments, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public bool UseForLines
		{
			get { return (bool)pointAttributes.GetAttribute(AttributeCode.Border_UseForLines, true); }
			set
			{
				pointAttributes.SetAttribute(AttributeCode.Border_UseForLines, value);
				pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		/// <summary>
		/// True when some border attribute is set on the owner itself.
		/// </summary>
		internal bool HasAttributes
		{
			get
			{
				// Only colour, width, style, effect and visibility are checked, so a
				// BetweenSegments or UseForLines value set alone gives false. Passing false asks
				// for the owner's own value, which is null when unset.
				return pointAttributes.GetAttribute(AttributeCode.Border_Color, false) != null
					|| pointAttributes.GetAttribute(AttributeCode.Border_Width, false) != null
					|| pointAttributes.GetAttribute(AttributeCode.Border_Style, false) != null
					|| pointAttributes.GetAttribute(AttributeCode.Border_Effect, false) != null
					|| pointAttributes.GetAttribute(AttributeCode.Border_Visible, false) != null;
			}
		}

		/// <summary>
		/// The colour is written only when the owner itself holds one.
		/// </summary>
		internal bool ShouldSerializeColor()
		{
			return pointAttributes.GetAttribute(AttributeCode.Border_Color, false) != null;
		}

		public void ResetColor()
		{
			// Removing the slot makes ShouldSerializeColor return false again and leaves the
			// getter to its read with true.
			pointAttributes.RemoveAttribute(AttributeCode.Border_Color);
			pointAttributes.RequestRepaint(RepaintFlags.InvalidateAll);
		}
	}
}
