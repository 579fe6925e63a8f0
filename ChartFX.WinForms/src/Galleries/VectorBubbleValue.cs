/*
 * Wraps a bubble chart's vector template as either a preset enum or a template string, convertible
 * implicitly in both directions. A preset is looked up as "Bubble" followed by its enum name. A
 * null value converts to the Default preset or to an empty string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorBubbleValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorBubbleTemplate>
	{
		public VectorBubbleValue()
		{
		}

		public VectorBubbleValue(string template)
		{
			Template = template;
		}

		public VectorBubbleValue(VectorBubbleTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorBubbleTemplate template)
		{
			return Chart.GetVectorTemplate("Bubble" + template.ToString());
		}

		// To make it simpler for end users
		public static implicit operator VectorBubbleValue(VectorBubbleTemplate preset)
		{
			return new VectorBubbleValue(preset);
		}

		public static implicit operator VectorBubbleValue(string value)
		{
			return new VectorBubbleValue(value);
		}

		public static implicit operator VectorBubbleTemplate(VectorBubbleValue unit)
		{
			if (unit == null)
				return VectorBubbleTemplate.Default;
			return unit.Preset;
		}	
		
		public static implicit operator string(VectorBubbleValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
