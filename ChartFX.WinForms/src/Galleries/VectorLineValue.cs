/*
 * Wraps a line chart's vector template as a preset enum or a template string, implicitly
 * convertible in both directions. A preset is looked up as "Line" followed by its enum name. A
 * null value converts to the Default preset or to an empty string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorLineValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorLineTemplate>
	{
		public VectorLineValue()
		{
		}

		public VectorLineValue(string template)
		{
			Template = template;
		}

		public VectorLineValue(VectorLineTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorLineTemplate template)
		{
			return Chart.GetVectorTemplate("Line" + template.ToString());
		}

		// To make it simpler for end users
		public static implicit operator VectorLineValue(VectorLineTemplate preset)
		{
			return new VectorLineValue(preset);
		}

		public static implicit operator VectorLineValue(string value)
		{
			return new VectorLineValue(value);
		}

		public static implicit operator VectorLineTemplate(VectorLineValue unit)
		{
			if (unit == null)
				return VectorLineTemplate.Default;
			return unit.Preset;
		}	
		
		public static implicit operator string(VectorLineValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
