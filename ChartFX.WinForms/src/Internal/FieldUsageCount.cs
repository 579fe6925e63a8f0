/*
 * Mutable value struct that counts y, x, from, label and key-label fields, with a date-labels
 * flag; a default instance has every count at zero and the flag false.
 */
using System.Windows.Forms;
namespace ChartFX.WinForms.Internal 
{
	using Accessiblity = System.Windows.Forms.AccessibleStates;
	using Keys = System.Windows.Forms.Keys;
	using Accessibility = System.Windows.Forms.AccessibleStates;

	public struct FieldUsageCount 
	{
		public int yValues;
		public int xValues;
		public bool dateLabels;
		public int fromValues;
		public int labels;
		public int keyLabels;
	}

}
