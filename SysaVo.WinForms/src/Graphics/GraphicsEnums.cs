using System;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Smoothing of an IGraphicsEx (see GraphicsEx.Smooth for how each bit is applied).
	/// </summary>
	[Flags]
	public enum SmoothFlags
	{
		None = 0,
		Fill = 0x1,
		Border = 0x2,
		/// <summary>Antialiased edges: the Border bit.</summary>
		Edges = Border,
		Antialias = Fill | Border,
		AlphaBlend = 0x4,
		SmoothDefault = 0x8,
		TextSystem = 0x10,
		Text = 0x20,
		TextAntiAlias = 0x40,
		Highquality = 0x80,
	}

	[Flags]
	public enum GraphicsCapabilities
	{
		None = 0,
	}

	/// <summary>
	/// Items IGraphicsEx.ChangeItem replaces.
	/// </summary>
	public enum GraphicsItem
	{
		OpacityMask,
	}

	[Flags]
	public enum GraphicsPaintFlags
	{
		None = 0,
	}
}
