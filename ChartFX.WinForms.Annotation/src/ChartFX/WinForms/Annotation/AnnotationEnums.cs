using System;

namespace ChartFX.WinForms.Annotation
{
	/// <summary>
	/// What the user may do with an annotation (the StdAttr.Enable attribute). An object with
	/// Movable cleared is locked in place.
	/// </summary>
	[Flags]
	public enum AnnotationFlags
	{
		None = 0,
		Movable = 1,
		Editable = 2
	}

	/// <summary>
	/// How an annotation follows the data: not at all, with both corners on data values (it
	/// stretches with the axes), or with one point on a data value and its size in pixels, placed
	/// by its alignments.
	/// </summary>
	public enum AttachMode
	{
		None,
		Elastic,
		Anchored
	}

	/// <summary>
	/// Which part of an annotation a point is over: the edges of its frame (corners combine two)
	/// or its inside.
	/// </summary>
	[Flags]
	public enum HitFlag
	{
		NoHit = 0,
		Left = 1,
		Top = 2,
		Right = 4,
		Bottom = 8,
		Inside = 0x10
	}

	/// <summary>
	/// The attributes GetAttribute and SetAttribute read and write.
	/// </summary>
	internal enum StdAttr
	{
		Enable,
		Border,
		Color,
		Pattern,
		Link
	}

	/// <summary>
	/// Where a context menu was asked for.
	/// </summary>
	internal enum ContextMenuSource
	{
		Mouse,
		Keyboard
	}

	/// <summary>
	/// The annotation commands, from FirstCommand on. The tools FirstCommand..NewPolygon form one
	/// radio group (FirstCommand + the index in AnnotationToolBar's annotationTypes), and Detach,
	/// AttachElastic another (Detach + the AttachMode); BringToFront..AttachElastic and
	/// Delete..LoadPicture are the commands that need a selection.
	/// </summary>
	public enum AnnCommandID
	{
		FirstCommand = 25856,
		NewRectangle,
		NewCircle,
		NewArrow,
		NewArc,
		NewPicture,
		NewText,
		NewBalloon,
		NewPolygon,
		FillColor,
		BorderColor,
		BorderStyle,
		Copy,
		Paste,
		Cut,
		Group,
		Ungroup,
		BringToFront,
		SendToBack,
		FlipVertical,
		FlipHorizontal,
		RotateRight,
		RotateLeft,
		Lock,
		Detach,
		AttachElastic,
		Delete,
		LoadPicture = 25887
	}
}
