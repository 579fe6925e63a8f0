/*
 * Holds Y axes tied to one Pane: that pane is assigned to every axis present at construction, to
 * each item before it is added, and to all axes again after the ambient changes.
 */
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {
	internal sealed class AxisYCollection: AxisCollection<AxisY>, IRequiresAmbient {
		Pane m_pane;

		internal AxisYCollection(IAmbient ambient, Pane pane): base(ambient) {
			this.m_pane = pane;
			foreach (AxisY item in this) {
				item.Pane = m_pane;
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			base.SetAmbient(ambient);
			foreach (AxisY item in this) {
				item.Pane = m_pane;
			}
		}

		/// <summary>
		/// The pane is set before the base preparation runs, so that step already sees the axis
		/// attached.
		/// </summary>
		protected override void PrepareItemBeforeAdding(AxisY item, int index) {
			item.Pane = m_pane;
			base.PrepareItemBeforeAdding(item, index);
		}

		protected override AxisY NewItem(bool mainAxis) {
			return new AxisY(mainAxis);
		}
	}
}
