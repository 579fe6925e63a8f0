/*
 * Public template choices for vector rendering, with one enum per chart kind: area, bar, bubble,
 * curve, line, pie, pyramid and radar. Each enum starts with None at zero, so a
 * default-initialized value means no template.
 */
namespace ChartFX.WinForms.Galleries {

	public enum VectorAreaTemplate {
		None,
		Default,
		Glass,
		Basic
	}

	/// <summary>
	/// Bar and Gantt templates share this one enum.
	/// </summary>
	public enum VectorBarTemplate {
		None,
		BarDefault,
		BarSpotlight,
		BarLights,
		BarBasic,
		GanttDefault,
		GanttBasic
	}

	public enum VectorBubbleTemplate {
		None,
		Default,
		Basic
	}

	public enum VectorCurveTemplate {
		None,
		CurveDefault,
		CurveBasic,
		CurveAreaDefault,
		CurveAreaBasic
	}

	public enum VectorLineTemplate {
		None,
		Default,
		Basic
	}

	public enum VectorPieTemplate {
		None,
		PieDefault,
		PieBasic,
		PieMetal,
		DoughnutDefault,
		DoughnutBasic,
		DoughnutMetal
	}

	public enum VectorPyramidTemplate {
		None,
		Default,
		Basic
	}

	public enum VectorRadarTemplate {
		None,
		Default,
		Basic
	}
}
