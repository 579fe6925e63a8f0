using System;
using System.Collections.ObjectModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The cell attributes of a data grid; later entries win over earlier ones.
	/// </summary>
	public sealed class CellAttributesCollection : Collection<CellAttributes>, IRequiresAmbient
	{
		private IAmbient ambient;

		public CellAttributesCollection()
		{
		}

		/// <summary>
		/// Applies every entry covering the cell to attributes; false when none does.
		/// </summary>
		internal bool FindData(CellAttributes attributes, int point, int series)
		{
			bool found = false;
			foreach (CellAttributes item in Items)
			{
				if (item != null && item.Covers(point, series))
				{
					item.ApplyTo(attributes);
					found = true;
				}
			}
			return found;
		}

		protected override void InsertItem(int index, CellAttributes item)
		{
			base.InsertItem(index, item);
			if (ambient != null && item != null)
			{
				((IRequiresAmbient)item).SetAmbient(ambient);
				ambient.Repaint(RepaintFlags.Invalidate);
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (CellAttributes item in Items)
				((IRequiresAmbient)item).SetAmbient(ambient);
		}
	}
}
