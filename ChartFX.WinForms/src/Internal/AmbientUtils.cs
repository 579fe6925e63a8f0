using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Hands an ambient to the chart parts that take one and resolves the colours and fonts a part
	/// leaves unset from its ambient.
	/// </summary>
	internal static class AmbientUtils
	{
		/// <summary>
		/// Gives the ambient to item through whichever of the ambient interfaces it takes; items
		/// that take none (and null) are left alone.
		/// </summary>
		internal static void SetAmbient(object item, IAmbient ambient)
		{
			IRequiresAmbient requiresAmbient = item as IRequiresAmbient;
			if (requiresAmbient != null)
			{
				requiresAmbient.SetAmbient(ambient);
				return;
			}
			IRequiresFrameAmbient requiresFrameAmbient = item as IRequiresFrameAmbient;
			if (requiresFrameAmbient != null)
			{
				requiresFrameAmbient.SetAmbient(ambient);
				return;
			}
			IRequiresDisplayAmbient requiresDisplayAmbient = item as IRequiresDisplayAmbient;
			if (requiresDisplayAmbient != null)
				requiresDisplayAmbient.SetAmbient(ambient);
		}

		internal static void SetFrameAmbient(object item, IFrameAmbient ambient)
		{
			IRequiresFrameAmbient requiresFrameAmbient = item as IRequiresFrameAmbient;
			if (requiresFrameAmbient != null)
			{
				requiresFrameAmbient.SetAmbient(ambient);
				return;
			}
			IRequiresDisplayAmbient requiresDisplayAmbient = item as IRequiresDisplayAmbient;
			if (requiresDisplayAmbient != null)
			{
				requiresDisplayAmbient.SetAmbient(ambient);
				return;
			}
			IAmbient fullAmbient = ambient as IAmbient;
			IRequiresAmbient requiresAmbient = item as IRequiresAmbient;
			if (requiresAmbient != null && (fullAmbient != null || ambient == null))
				requiresAmbient.SetAmbient(fullAmbient);
		}

		/// <summary>
		/// The colour set in slot index, or the ambient's colour for element while it is unset.
		/// </summary>
		internal static Color GetColor(PropertyManager properties, IDisplayAmbient ambient, Color value, int index, ElementColor element)
		{
			if (properties.IsSet(index) || ambient == null)
				return value;
			return ambient.GetElementColor(element);
		}

		/// <summary>
		/// The font set in slot index, or the ambient's font while it is unset.
		/// </summary>
		internal static Font GetFont(PropertyManager properties, IDisplayAmbient ambient, Font value, int index)
		{
			if ((properties.IsSet(index) && value != null) || ambient == null)
				return value;
			return ambient.AmbientFont;
		}
	}
}
