/*
 * Filter collection for a condition that is not an expression tree: a row must pass both the
 * per-field conditions of the base and the wrapped InnerCondition. It adds its own PropertyManager
 * layer for InnerCondition, which it saves and restores at the given level while handing the base
 * level + 1. InnerCondition is written and read after the base data.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
	internal sealed class NoTreeFilterConditionCollection : FilterConditionCollection, IPropertyManagerContainer
	{
		private static class PropertyIndex
		{
			public const int InnerCondition = 0;
		}

		private static readonly string[] PropertyNames = new string[] { "InnerCondition" };
		/// <summary>
		/// Kept apart from the base manager, with a single slot for InnerCondition.
		/// </summary>
		private new PropertyManager Properties = new PropertyManager(PropertyNames, new int[1]);

		public NoTreeFilterConditionCollection()
			: base() { }

		public NoTreeFilterConditionCollection(IFilteringCondition innerCondition)
			: base() 
		{
			this.InnerCondition = innerCondition;
		}

		private IFilteringCondition InnerCondition
		{
			get;
			set;
		}

		public override bool Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			// With no field conditions the base tree is the true leaf, so the result is just the
			// inner condition's.
			bool res = base.Evaluate(dataRow, dataFields);

			if (InnerCondition != null)
				res &= InnerCondition.Evaluate(dataRow, dataFields);

			return res;
		}

		private new PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}

		protected override void ResolveNestedProperties
			(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			Properties.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(
				savedPropertyManagers, level + 1, 0, reverseOperations,
				out isAnyPropertySet, out isAnyPropertyDirty);
			// Either layer being set or dirty marks the whole object as set or dirty.
			isAnyPropertySet |= Properties.IsAnySet;
			isAnyPropertyDirty |= Properties.IsAnyDirty;
		}

		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			Properties.ResetDirty();
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			Properties.MakeSetDirty();
		}

		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);
			this.Properties.Save(writer);
			writer.WriteObject("InnerCondition", InnerCondition, null);
		}

		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);
			Properties.Load(reader);
			// Unless old values are kept, an InnerCondition absent from the stream is cleared to
			// null.
			bool shouldReset = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
			bool propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.InnerCondition))
			{
				// The current value is passed in so that the reader can return it or fill it when
				// loading.
				var innerCondition = (IFilteringCondition)reader.ReadObject("InnerCondition", InnerCondition, null, out propertyLoaded);
				if (propertyLoaded)
					InnerCondition = innerCondition;
			}
			if (shouldReset && !propertyLoaded)
				InnerCondition = null;
		}
	}
}
