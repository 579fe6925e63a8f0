/*
 * Holds group memberships with at most one entry per exact runtime type. Inserting an item whose
 * type is already present overwrites that entry in place instead of adding a new one. The list
 * constructor goes through Add, so when types repeat in the input the later item wins.
 */
namespace SysaVo.WinForms.Data
{
	using System.Collections.Generic;
	using SysaVo.WinForms.Internal;

	internal class GroupMembershipCollection : TraceableCollection<DataField.IGroupMembership>
	{
		public GroupMembershipCollection() { }

		public GroupMembershipCollection(IEnumerable<DataField.IGroupMembership> list)
		{
			foreach (DataField.IGroupMembership item in list) Add(item);
		}

		protected override void InsertItem(int index, DataField.IGroupMembership item)
		{
			// Searches by type rather than by equality, so two different objects of the same type
			// count as duplicates. The requested index is ignored in that case.
			int pos = Find(item);

			if (pos >= 0)
			{
				this.SetItem(pos, item);
			}
			else
			{
				base.InsertItem(index, item);
			}
		}

		private int Find(DataField.IGroupMembership item)
		{
			int idx = 0;
			foreach (DataField.IGroupMembership member in Items)
			{
				// Requires an exact type match, so a subclass instance is kept separately from its
				// base type.
				if (member.GetType() == item.GetType()) return idx;
				idx++;
			}

			return -1;
		}
	}
}
