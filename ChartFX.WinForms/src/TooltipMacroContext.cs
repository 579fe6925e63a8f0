using System;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The point a tooltip or label format is expanded for; its Expand method is the macro
	/// expander handed to FormatStringExpander (Chart.CreateMacroExpander).
	/// </summary>
	internal sealed class TooltipMacroContext
	{
		internal int seriesIndex;
		internal int pointIndex;
		internal Chart chart;

		public TooltipMacroContext() { }

		/// <summary>
		/// Expands one macro: %field:Name macros read the bound data field, every other macro is a
		/// label macro of the point (series text, value, percentage, ...).
		/// </summary>
		internal FormatStringExpander.IRenderableItem Expand(FormatStringExpander.ExpandableMacro token)
		{
			string text;
			if (token.IsField)
				text = chart.ResolveDataFieldValue(token.Value, pointIndex);
			else
				text = chart.ExpandLabelMacro(seriesIndex, pointIndex, token.Value, token.Offset, token.Index);
			return new FormatStringExpander.TextItem(text ?? string.Empty);
		}
	}
}
