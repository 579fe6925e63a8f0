/*
 * Expands the macro at a point; out parameters also return the expander delegate and its context.
 */
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms {
	internal interface IMacroExpander {
		string ExpandMacro(Point location, out FormatStringExpander.MacroExpanderDelegate expander, out object context);
		bool IsExpandable
		{ get; }
		void Reset();
		bool Matches(object value);
	}
}
