/*
 * Wraps a curve chart's vector template as a preset enum or a template string, with implicit
 * conversions each way. A preset is looked up under its bare enum name, since formatting with
 * "{0}" yields the same text as ToString. A null value converts to CurveDefault or to an empty
 * string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorCurveValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorCurveTemplate>
	{
		public VectorCurveValue()
		{
		}

		public VectorCurveValue(string template)
		{
			Template= template;
		}

		public VectorCurveValue(VectorCurveTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorCurveTemplate template)
		{
			return Chart.GetVectorTemplate(string.Format("{0}", template.ToString()));
		}

		// To make it simpler for end users
		public static implicit operator VectorCurveValue(VectorCurveTemplate preset)
		{
			return new VectorCurveValue(preset);
		}

		public static implicit operator VectorCurveValue(string value)
		{
			return new VectorCurveValue(value);
		}

		public static implicit operator VectorCurveTemplate(VectorCurveValue unit)
		{
			if (unit == null)
				return VectorCurveTemplate.CurveDefault;
			return unit.Preset;
		}	
		
		public static implicit operator string(VectorCurveValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
