/*
 * Internal contract returning a string for a Type while reading a RenderFlags by ref, plus a Reset
 * call.
 */
using System;

namespace SysaVo.WinForms.Internal {
	internal interface ITextMeasurer {
		string MeasureType(Type panelControl, ref RenderFlags demo);

		void Reset();
	}
}
