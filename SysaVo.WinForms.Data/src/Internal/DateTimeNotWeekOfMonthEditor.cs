/*
 * Provides a filter editor that negates a week-of-month condition by embedding a week-of-month
 * editor and exposing its check boxes as its own. Changes in the embedded editor are raised again
 * here. CreateCondition copies each check state into a NotWeekOfMonthCondition, and
 * SetConditionProtected writes a condition's flags back to the same boxes. The nested condition
 * stores the flags in an inner week-of-month condition built on demand and returns that
 * condition's tree wrapped in a Not. Its save, restore and dirty-tracking overrides process its
 * own property state, then the base class, then the inner condition, in that order.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Expressions = SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal {
	class DateTimeNotWeekOfMonthEditor : ConditionEditorBase, IWeekOfMonthEditor {
		DateTimeWeekOfMonthEditor m_innerEditor;

		public DateTimeNotWeekOfMonthEditor() {
			m_innerEditor = new DateTimeWeekOfMonthEditor();
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			// Re-raising the inner editor's ConditionChanged is what lets listeners of this editor
			// see check box edits.
			m_innerEditor.ConditionChanged += (sender, args) => OnConditionChanged(args);
			Controls.Add(m_innerEditor);
		}
		#region IWeekOfMonthEditor
		CheckBox[] IWeekOfMonthEditor.Checks {
			get { return m_innerEditor.Checks; }
		}
		#endregion
		public override string DisplayString {
			get { return Resources.FilterConditionNotWeekOfMonth; }
		}

		protected override ITreeFieldFilteringCondition CreateCondition() {
			NotWeekOfMonthCondition condition = new NotWeekOfMonthCondition(DataField);
			// Copies as many flags as the inner editor has check boxes, so the count follows that
			// editor rather than a fixed number.
			for(int i = 0; i < m_innerEditor.Checks.Length; i++)
				condition[i] = m_innerEditor.Checks[i].Checked;
			return condition;
		}

		protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition) {
			NotWeekOfMonthCondition weekCondition = condition as NotWeekOfMonthCondition;
			// A condition of another type leaves the check boxes untouched and makes the method
			// return false.
			if(weekCondition != null)
				for(int i = 0; i < m_innerEditor.Checks.Length; i++) {
					m_innerEditor.Checks[i].Checked = weekCondition[i];
				}
			return weekCondition != null;
		}

		protected override void CopyValuesProtected(ConditionEditorBase editor) {
			m_innerEditor.CopyValues(editor);
		}

		internal sealed class NotWeekOfMonthCondition : TreeFieldFilteringCondition, SysaVo.WinForms.Internal.IPropertyManagerContainer {
			static readonly string[] PropertyNames = new string[] { "InnerCondition" };
			static class PropertyIndex {
				public const int InnerCondition = 0;
			}

			/// <summary>
			/// Null until InnerCondition is first read, and reset to null by Load when no value was
			/// read and old values are not kept.
			/// </summary>
			DateTimeWeekOfMonthEditor.WeekOfMonthCondition m_innerCondition;
			SysaVo.WinForms.Internal.PropertyManager Properties = new SysaVo.WinForms.Internal.PropertyManager(NotWeekOfMonthCondition.PropertyNames, new int[] {
				0,
			});

			#region Constructors
			/// <summary> Internal use only.</summary>
			NotWeekOfMonthCondition() {
			}
			public NotWeekOfMonthCondition(DataField field)
				: base(field) {
			}
			#endregion
			/// <summary>
			/// Creates the inner condition from DataField on first access, so callers of the
			/// indexer, Accepted and TreeProtected never handle null.
			/// </summary>
			DateTimeWeekOfMonthEditor.WeekOfMonthCondition InnerCondition {
				get {
					if(m_innerCondition == null)
						m_innerCondition = new DateTimeWeekOfMonthEditor.WeekOfMonthCondition(DataField);
					return m_innerCondition;
				}
			}
			protected override Expressions.IOperand<bool> TreeProtected {
				// Wraps the inner week-of-month expression in a Not, so a value the inner test
				// matches is excluded and one it rejects passes.
				get { return new Expressions.Not(InnerCondition.Tree); }
			}
			protected override bool ShowAddChildLeaves {
				get { return false; }
			}
			/// <summary>
			/// Adds nothing; ShowAddChildLeaves returns false as well, so this condition offers no
			/// child leaves of its own.
			/// </summary>
			protected override void AddChildLeaves(SysaVo.WinForms.Data.Expressions.IOperand<bool> tree) {
			}
			public bool this[int index] {
				get { return InnerCondition[index]; }
				set { InnerCondition[index] = value; }
			}
			public System.Collections.Generic.List<int> Accepted {
				get { return InnerCondition.Accepted; }
			}
			#region PropertyManager
			SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers() {
				SysaVo.WinForms.Internal.PropertyManager.ContainerCollection containers =  new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(1);
				containers.Add(m_innerCondition, 0);
				return containers;
			}
			/// <summary>
			/// Own state is stored at level and index, the base class one level deeper at index 0,
			/// and the inner condition one level deeper at index 1. RestorePropertyManagers reads
			/// in the same order and at the same positions.
			/// </summary>
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
				GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
			}
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
				Properties.RestoreFromState(savedPropertyManagers, level, index);
				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
				GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations);
			}
			protected override void ResetDirty() {
				base.ResetDirty();
				GetPropertyManagerContainers().ResetDirty(ref Properties);
			}
			protected override void MakeSetDirty() {
				base.MakeSetDirty();
				GetPropertyManagerContainers().MakeSetDirty(ref Properties);
			}
			protected override void Save(SysaVo.WinForms.Internal.IPersistWriter writer) {
				base.Save(writer);
				bool persistingToDesignerSerialization = ((writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0);
				if(persistingToDesignerSerialization)
					return;
				Properties.Save(writer);
				System.Diagnostics.Debug.Assert(((writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) == 0));
				writer.WriteObject("InnerCondition", m_innerCondition, typeof(DateTimeWeekOfMonthEditor.WeekOfMonthCondition));
			}
			protected override void Load(SysaVo.WinForms.Internal.IPersistReader reader) {
				base.Load(reader);
				bool serializingFromDesignerSerialization = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0);
				if(serializingFromDesignerSerialization)
					return;
				Properties.Load(reader);
				System.Diagnostics.Debug.Assert(((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) == 0));
				// isDefaultValue is true when KeepOldValues is clear. If the stream then holds no
				// InnerCondition, the field returns to null, and a fresh inner condition is
				// created on the next access.
				bool isDefaultValue = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0);
				bool hadValue = false;
				if(Properties.ShouldSerialize(reader, PropertyIndex.InnerCondition)) {
					DateTimeWeekOfMonthEditor.WeekOfMonthCondition newValue = (DateTimeWeekOfMonthEditor.WeekOfMonthCondition)reader.ReadObject("InnerCondition", m_innerCondition, typeof(DateTimeWeekOfMonthEditor.WeekOfMonthCondition), out hadValue);
					if(hadValue)
						m_innerCondition = newValue;
				}
				if(isDefaultValue && !hadValue)
					m_innerCondition = default(DateTimeWeekOfMonthEditor.WeekOfMonthCondition);
			}
			#endregion
		}
	}
}
