/*
 * Indexed string labels with total and non-empty counts, an emptiness check, clearing, and
 * measured text extent, which also returns an out flag.
 */
using System;

namespace ChartFX.WinForms.Internal 
{
	using SysaVo.WinForms.Internal;
	using System.Drawing;
	
	public interface ILabelCollection {
		string this[Int32 index]{ get; set; }
		System.Drawing.Size GetTextExtent(IGraphicsEx gx, Font font, bool setFont, out bool fresh);
		Int32 Count{ get; }
		Int32 CountNotEmpty { get; }
		Boolean IsEmpty { get; }
		void Clear();
	}

}
