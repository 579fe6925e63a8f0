/*
 * Filter collection that stays an expression tree. Its tree is the base per-field tree ANDed with
 * the tree of an optional inner condition, and it exposes that combined tree through
 * ITreeFilteringCondition so that it can be read as a tree again. It has its own PropertyManager
 * for InnerCondition, which is saved and restored at the given level with the base at level + 1.
 * InnerCondition is persisted after the base data.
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
	internal sealed class TreeFilterConditionCollection : FilterConditionCollection, ITreeFilteringCondition, IPropertyManagerContainer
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

		public TreeFilterConditionCollection() : base() { }

		public TreeFilterConditionCollection(ITreeFilteringCondition innerCondition) 
			: base()
		{
			this.InnerCondition = innerCondition;
		}

		private ITreeFilteringCondition InnerCondition 
		{
			get;
			set;
		}

		/// <summary>
		/// Without an inner condition the base's cached tree is returned. Otherwise a new And node
		/// is built on every read. Example: field conditions A with inner tree T give A And T, and
		/// with no active field conditions they give True And T.
		/// </summary>
		protected override IOperand<bool> Tree
		{
			get 
			{
				if (InnerCondition == null)
					return base.Tree;
				return new And(base.Tree, InnerCondition.Tree);
			}
		}

		/// <summary>
		/// Outside callers see the same combined tree, inner condition included.
		/// </summary>
		IOperand<bool> ITreeFilteringCondition.Tree
		{
			get
			{
				return Tree;
			}
		}

		private new PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}

		protected override void ResolveNestedProperties
			(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The own state goes first at this level, with the base at level + 1;
			// RestorePropertyManagers follows the same order.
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
			// Written after the base data, and Load reads it in the same order.
			writer.WriteObject("InnerCondition", InnerCondition, null);
		}

		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);
			Properties.Load(reader);
			// Unless old values are kept, an InnerCondition absent from the stream is cleared to
			// null, leaving only the base tree.
			bool shouldReset = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
			bool propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.InnerCondition))
			{
				var innerCondition = (ITreeFilteringCondition)reader.ReadObject("InnerCondition", InnerCondition, null, out propertyLoaded);
				if (propertyLoaded)
					InnerCondition = innerCondition;
			}
			if (shouldReset && !propertyLoaded)
				InnerCondition = null;
		}
	}
}
