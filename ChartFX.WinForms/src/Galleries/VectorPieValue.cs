/*
 * Wraps a pie chart's vector template as a preset enum or a template string, with implicit
 * conversions each way. A preset resolves under its bare enum name, since the "{0}" format adds
 * nothing to ToString. A null value converts to PieDefault or to an empty string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorPieValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorPieTemplate>
	{
		public VectorPieValue()
		{
		}

		public VectorPieValue(string template)
		{
			Template = template;
		}

		public VectorPieValue(VectorPieTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorPieTemplate template)
		{
			return Chart.GetVectorTemplate(string.Format("{0}", template.ToString()));
		}

		// To make it simpler for end users
		public static implicit operator VectorPieValue(VectorPieTemplate preset)
		{
			return new VectorPieValue(preset);
		}

		public static implicit operator VectorPieValue(string value)
		{
			return new VectorPieValue(value);
		}

		public static implicit operator VectorPieTemplate(VectorPieValue unit)
		{
			if (unit == null)
				return VectorPieTemplate.PieDefault;
			return unit.Preset;
		}	

		public static implicit operator string(VectorPieValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
