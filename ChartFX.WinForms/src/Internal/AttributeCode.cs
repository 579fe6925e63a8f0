/*
 * Names each visual attribute of a series or point by a code; IGalleryDefaults.GetAttribute looks
 * values up by it. Names with an underscore pair an owner with one of its sub-properties, as in
 * Line_Width or PointLabels_Angle.
 */
using System.Drawing;
using System.Windows.Forms;
namespace ChartFX.WinForms.Internal 
{
		using Accessiblity = System.Windows.Forms.AccessibleStates;
		using Keys = System.Windows.Forms.Keys;
		using Accessibility = System.Windows.Forms.AccessibleStates;

	
	/// <summary>
	/// Members take implicit values from 0 in declaration order, so inserting a member shifts every
	/// later value; add new codes only at the end.
	/// </summary>
	public enum AttributeCode {
		BarShape,
		MarkerShape,
		MarkerSize,
		Picture,
		Volume,
		Line_Width,
		Line_Style,
		Border_Width,
		Border_Style,
		Border_Color,
		PointLabels_Alignment,
		PointLabels_Angle,
		FillMode,
		Border_Effect,
		Color,
		AlternateColor,
		Link,
		MarkerStep,
		Stacked,
		AxisY,
		AxisX,
		Gallery,
		Pattern,
		Visible,
		Border_Visible,
		PointLabels_Visible,
		SeparateSlice,
		PointLabels_TextColor,
		PointLabels_BackColor,
		PointLabels_BorderColor,
		PointLabels_BorderWidth,
		PointLabels_Font,
		Tag,
		Text,
		Line_StartCap,
		Line_EndCap,
		Border_BetweenSegments,
		MarkerFont,
		PointLabels_LineAlignment,
		PointLabels_Offset,
		PointLabels_Format,
		PointLabels_RichText,
		Border_UseForLines,
		DelayedMultiMask,
      PointLabelAttributes,
      BorderAttributes,
      LineAttributes,
		Effects,
		MarkerWidth,
		MarkerStyle
	}
}
