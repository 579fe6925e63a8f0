/*
 * Holds a vector border either as a preset enum value or as a template string, and converts
 * implicitly to and from both forms. When a preset's template text is needed, it is read from the
 * BorderTemplates resources in this assembly.
 */
using System;
using System.Text;
using SysaVo.WinForms.Internal.Vector;
using System.Resources;
using System.Globalization;

namespace ChartFX.WinForms.Adornments {
	public class VectorBorderTemplate : TemplateValue<VectorBorderType> {

		public VectorBorderTemplate() : 
			base() {
			// The parameterless form defaults to the Default preset.
			base.Preset = VectorBorderType.Default;
		}

		public VectorBorderTemplate(string template) {
			base.Template = template;
		}

		public VectorBorderTemplate(VectorBorderType preset) {
			base.Preset = preset;
		}

		protected override string GetTemplateFromResources(VectorBorderType template) {
			ResourceManager manager = ResourceHelper.CreateResourceManager(ResourceStore.ResourcePrefix + "BorderTemplates");
			ResourceSet resourceSet = manager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
			if (manager != null)
				return resourceSet.GetString(String.Format("VectorBorder{0}", template.ToString()));
			return String.Empty;
		}

		public static implicit operator VectorBorderTemplate(VectorBorderType preset) {
			return new VectorBorderTemplate(preset);
		}

		public static implicit operator VectorBorderTemplate(string value) {
			return new VectorBorderTemplate(value);
		}

		public static implicit operator VectorBorderType(VectorBorderTemplate unit) {
			// A null template converts to the Default preset, and the string conversion below
			// turns null into String.Empty, so neither conversion throws on null.
			return unit == null ? VectorBorderType.Default : unit.Preset;
		}

		public static implicit operator string(VectorBorderTemplate unit) {
			return unit == null ? String.Empty : unit.Template;
		}
	}
}
