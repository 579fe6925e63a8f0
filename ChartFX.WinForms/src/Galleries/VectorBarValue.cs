/*
 * Pairs the bar template value, which resolves presets under the bare enum name, with a helper
 * that picks per-block templates within a stack. StackTemplateSet splits one data template into
 * first, middle and last variants taken from its resources, and GetStackTemplate chooses among
 * them by face flag.
 */
namespace ChartFX.WinForms.Galleries
{
	public class VectorBarValue : SysaVo.WinForms.Internal.Vector.TemplateValue<VectorBarTemplate>
	{
		public VectorBarValue()
		{
		}
	
		public VectorBarValue(string template)
		{
			Template = template;
		}

		public VectorBarValue(VectorBarTemplate preset)
		{
			Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorBarTemplate template)
		{
			return Chart.GetVectorTemplate(template.ToString());
		}
		
		// To make it simpler for end users
		public static implicit operator VectorBarValue(VectorBarTemplate preset)
		{
			return new VectorBarValue(preset);
		}

		public static implicit operator VectorBarValue(string value)
		{
			return new VectorBarValue(value);
		}

		public static implicit operator VectorBarTemplate(VectorBarValue unit)
		{
			if (unit == null)
				return VectorBarTemplate.BarDefault;
			return unit.Preset;
		}	
		
		public static implicit operator string(VectorBarValue unit)
		{
			if (unit == null)
				return string.Empty;
			return unit.m_template;
		}
	}

	internal class StackTemplateSet
	{
		SysaVo.WinForms.Internal.Vector.DataTemplate m_middle;
		SysaVo.WinForms.Internal.Vector.DataTemplate m_first;
		SysaVo.WinForms.Internal.Vector.DataTemplate m_last;

		/// <param name="data"></param>
		public StackTemplateSet(SysaVo.WinForms.Internal.Vector.DataTemplate data)
		{
			// With no resource dictionary, the single template serves every block.
			SysaVo.WinForms.Internal.Vector.ResourceDictionary r = data.Resources;
			if (r == null)
			{
				m_first = m_middle = m_last = data;
				return;
			}

			// Entries that are missing, or that are not a DataTemplate, come back null from the as
			// cast. First and last then fall back to data, and middle falls back to first, which
			// is already data if cfxFirstStack was absent.
			m_first  = r["cfxFirstStack"] as SysaVo.WinForms.Internal.Vector.DataTemplate;
			m_middle = r["cfxMiddleStack"] as SysaVo.WinForms.Internal.Vector.DataTemplate;
			m_last   = r["cfxLastStack"] as SysaVo.WinForms.Internal.Vector.DataTemplate;

			if (m_first == null)
				m_first = data;
			if (m_last == null)
				m_last = data;
			if (m_middle == null)
				m_middle = m_first;
		}

		/// <summary>
		/// This function returns the template which will be used to draw the
		/// block, which allows different styles for the first, middle and last
		/// blocks of a stack.
		/// </summary>
		/// <param name="f"></param>
		public SysaVo.WinForms.Internal.Vector.DataTemplate GetStackTemplate(ChartFX.WinForms.Internal.Face f)
		{
			SysaVo.WinForms.Internal.Vector.DataTemplate t;

			// Bottom is tested before Top, so a face carrying both flags gets the first template,
			// and a face with neither gets the middle one.
			if ((f & ChartFX.WinForms.Internal.Face.Bottom) != 0)
				t = m_first;
			else if ((f & ChartFX.WinForms.Internal.Face.Top) != 0)
				t = m_last;
			else
				t = m_middle;

			return t;
		}
	}
}
