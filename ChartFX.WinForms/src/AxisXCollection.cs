/*
 * Holds a chart's X axes: each new item is created as an AxisX with the main-axis flag, and
 * ClearBindings calls GetDataField on every axis.
 */
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {
	internal sealed class AxisXCollection: AxisCollection<AxisX> {
		internal AxisXCollection(IAmbient ambient): base(ambient) {
		}

		protected override AxisX NewItem(bool mainAxis) {
			return new AxisX(mainAxis);
		}

		internal void ClearBindings() {
			foreach (AxisX item in Items) {
				item.GetDataField();
			}
		}
	}
}
