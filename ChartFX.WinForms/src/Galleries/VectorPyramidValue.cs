/*
 * Wraps a pyramid chart's vector template as a preset enum or a template string, implicitly
 * convertible in both directions for easy assignment. A preset is looked up as "Pyramid" plus its
 * enum name. A null value converts to the Default preset or to an empty string.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorPyramidValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorPyramidTemplate>
	{
		public VectorPyramidValue()
		{
		}

		public VectorPyramidValue(string template)
		{
			Template = template;
		}

		public VectorPyramidValue(VectorPyramidTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorPyramidTemplate template)
		{
			return Chart.GetVectorTemplate("Pyramid" + template.ToString());
		}
		// To make it simpler for end users
		public static implicit operator VectorPyramidValue(VectorPyramidTemplate preset)
		{
			return new VectorPyramidValue(preset);
		}

		public static implicit operator VectorPyramidValue(string value)
		{
			return new VectorPyramidValue(value);
		}

		public static implicit operator VectorPyramidTemplate(VectorPyramidValue unit)
		{
			if (unit == null)
				return VectorPyramidTemplate.Default;
			return unit.Preset;
		}	

		public static implicit operator string(VectorPyramidValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}
}
