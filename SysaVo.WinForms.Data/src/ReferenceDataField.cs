using System;

using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Stands for another field by its ID until ResolveReference/ResolveReferences swaps in the
	/// field of that ID from a collection. It holds no data of its own.
	/// </summary>
	public sealed class ReferenceDataField : DataField
	{
		public ReferenceDataField()
		{
		}

		public ReferenceDataField(string id)
		{
			ID = id;
		}

		protected internal override ILeafOperand CreateLeafOperand(object value)
		{
			throw new InvalidOperationException(string.Format("Data field reference '{0}' is not resolved.", ID));
		}

		protected internal override ILeafOperand CreateLeafOperand()
		{
			throw new InvalidOperationException(string.Format("Data field reference '{0}' is not resolved.", ID));
		}

		public override IAggregationMethod AggregationMethod
		{
			get { return null; }
			set { }
		}

		internal protected override object AggregateGroup(IDataGroup group)
		{
			return null;
		}

		protected override IAggregationMethod[] DefaultAggregationMethodList
		{
			get { return new IAggregationMethod[0]; }
		}

		public override IGroupMembership GroupMembership
		{
			get { return null; }
			set { }
		}

		protected override IGroupMembership[] DefaultGroupMembershipList
		{
			get { return new IGroupMembership[0]; }
		}
	}
}
