/*
 * Holds an area chart's vector template either as a preset enum or as a template string, with
 * implicit conversions both ways so either form can be assigned directly. A preset resolves to the
 * resource named "Area" plus the enum name. Converting a null value gives the Default preset or an
 * empty string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorAreaValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorAreaTemplate>
	{
		public VectorAreaValue()
		{
		}

		public VectorAreaValue(string template)
		{
			Template = template;
		}

		public VectorAreaValue(VectorAreaTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorAreaTemplate template)
		{
			return Chart.GetVectorTemplate("Area" + template.ToString());
		}

		// To make it simpler for end users
		public static implicit operator VectorAreaValue(VectorAreaTemplate preset)
		{
			return new VectorAreaValue(preset);
		}

		public static implicit operator VectorAreaValue(string value)
		{
			return new VectorAreaValue(value);
		}

		public static implicit operator VectorAreaTemplate(VectorAreaValue unit)
		{
			if (unit == null)
				return VectorAreaTemplate.Default;
			return unit.Preset;
		}	
		
		public static implicit operator string(VectorAreaValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
