/*
 * Holds two settings, a highlight condition and a point index, and saves them by name. Load puts
 * None or -1 back for any entry the reader lacks, so a partial save ends up at the defaults rather
 * than keeping the prior values. Neither setter repaints. The property-manager methods keep no
 * state of their own and only call EmptyPropertyState.
 */
using System.ComponentModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// How a custom grid line highlights the points: those above or below its value (Condition),
	/// and the point it stands for in the legend (Point, -1 for none).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ConditionalHighlightAttributes : IPersistable, IPropertyManagerContainer
	{
		private HighlightCondition condition = HighlightCondition.None;
		/// <summary>
		/// -1 means no point and matches the DefaultValue below, so the designer treats -1 as
		/// unchanged.
		/// </summary>
		private int point = -1;

		[NotifyParentProperty(true), DefaultValue(HighlightCondition.None)]
		public HighlightCondition Condition
		{
			get { return condition; }
			set { condition = value; }
		}

		[NotifyParentProperty(true), DefaultValue(-1)]
		public int Point
		{
			get { return point; }
			set { point = value; }
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			// The enum is written as a ulong together with its type, and Load reads it back the
			// same way.
			writer.WriteEnum("Condition", (ulong)condition, typeof(HighlightCondition));
			writer.Write("Point", point);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			bool found;
			ulong value = reader.ReadEnum("Condition", typeof(HighlightCondition), out found);
			condition = found ? (HighlightCondition)value : HighlightCondition.None;
			int p = -1;
			// A missing Point entry gives -1 whatever Read left in p.
			point = reader.Read("Point", ref p) ? p : -1;
		}
	
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Resolve(savedPropertyManagers, level, index, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Restore(savedPropertyManagers, level, index);
		}

		/// <summary>
		/// There is no dirty tracking here, so both methods are empty.
		/// </summary>
		void IPropertyManagerContainer.ResetDirty()
		{
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
		}
	}
}
