/*
 * Public painter option values. Those from 1 to 0x8000 are single bits, and InternalRect,
 * InternalRectExtra and AdvancedDib sit far above them at 0x1000000 and up.
 */
using ChartFX.WinForms.Adornments;
using System.Runtime.CompilerServices;
using ChartFX.WinForms.Adornments.Internal;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Adornments
{
	public enum PainterFlags
	{
		CornerMask = 1,
		InternalLine = 2,
		MaskScale = 4,
		MaskExternal = 8,
		RoundedRectStock = 0x10,
		InternalRectObj = 0x20,
		SquareRectStock = 0x40,
		ExternalCorners = 0x80,
		GradientList = 0x100,
		ExtractBitmaps = 0x200,
		ExternalColor = 0x400,
		BorderColor = 0x800,
		UseTopMargins = 0x1000,
		UseLtMargins = 0x2000,
		UseRtMargins = 0x4000,
		UseBotMargins = 0x8000,
		/// <summary>
		/// This value is the four Use*Margins bits together: 0x1000|0x2000|0x4000|0x8000 = 0xF000.
		/// </summary>
		All = UseTopMargins | UseLtMargins | UseRtMargins | UseBotMargins,
		InternalRect = 0x1000000,
		InternalRectExtra = 0x2000000,
		AdvancedDib = 0x4000000,
	}
}
