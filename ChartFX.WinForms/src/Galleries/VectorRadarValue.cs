/*
 * Wraps a radar chart's vector template as a preset enum or a template string, convertible
 * implicitly in both directions so callers can assign either form. A null value converts to the
 * Default preset or to an empty string. The string conversion reads the m_template field directly
 * rather than going through the Template property.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorRadarValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorRadarTemplate>
	{
		public VectorRadarValue()
		{
		}

		public VectorRadarValue(string template)
		{
			Template = template;
		}

		public VectorRadarValue(VectorRadarTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorRadarTemplate template)
		{
			// The resource name is "Radar" followed by the preset's enum name.
			return Chart.GetVectorTemplate("Radar" + template.ToString());
		}

		// To make it simpler for end users
		public static implicit operator VectorRadarValue(VectorRadarTemplate preset)
		{
			return new VectorRadarValue(preset);
		}

		public static implicit operator VectorRadarValue(string value)
		{
			return new VectorRadarValue(value);
		}

		public static implicit operator VectorRadarTemplate(VectorRadarValue unit)
		{
			if (unit == null)
				return VectorRadarTemplate.Default;
			return unit.Preset;
		}	

		public static implicit operator string(VectorRadarValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
