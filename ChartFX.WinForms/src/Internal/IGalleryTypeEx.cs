using SysaVo.WinForms.Internal;
using System.Drawing;

namespace ChartFX.WinForms.Internal {
		/// <summary>
		/// Gallery types with extra sizing, activation and data conversion steps.
		/// </summary>
		public interface IGalleryTypeEx : IGalleryType 
		{
			//called in SetGallery and SetGalleryAndOrient
			// this method, must return *false*, if the gallery type need to
			// recalcualte the system bounds in response to a size change.
			// Gallery types that are keep to the same size always as the containers,
			// just return true here and return false in the ResizeBounds method.
			bool ScaleResize(IGraphicsEx gx, ref Rectangle bounds, bool printing);

			// this is always called before Activate. A return value of true indicates
			// that the gallery type can activated for the given number of series
			bool CanActivate(int seriesCount);
	            
			/// <summary>
			/// activate is false when the gallery is being switched off.
			/// </summary>
			void Activate(bool activate, int seriesIndex, IDualData chartData);

			/// <summary>
			/// Detect if conversion is needed. On positive case do the conversion and return true.
			/// </summary>
			/// <returns>True if data was converted, otherwise false.</returns>
			bool ConvertData();

			//call this to allow gallery to alter unsafe sections of wizards (there are presumably
			//few sections we could protect from unintentionally altering).
			void OverrideWizardValidation(ValidationInfo validationInfo);
		}
}
