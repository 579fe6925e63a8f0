/*
 * Provides a filter editor that negates a day-of-week condition by hosting a day-of-week editor
 * inside itself and reusing its check boxes. The inner editor's change events are raised again as
 * this editor's own. CreateCondition copies the seven check states into a NotDayOfWeekCondition,
 * and SetConditionProtected copies them back. The nested condition keeps those flags in an inner
 * day-of-week condition built on demand, and wraps that condition's expression tree in a Not. Its
 * persistence and dirty-tracking overrides handle its own property state first, then the base
 * class, then the inner condition.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Expressions = SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal {
	class DateTimeNotDayOfWeekEditor : ConditionEditorBase, IDayOfWeekEditor {
		DateTimeDayOfWeekEditor m_innerEditor;

		public DateTimeNotDayOfWeekEditor() {
			m_innerEditor = new DateTimeDayOfWeekEditor();
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			// Forwarding the inner editor's ConditionChanged lets edits to its check boxes reach
			// this editor's listeners; without it, the host would not see the changes.
			m_innerEditor.ConditionChanged += (sender, args) => OnConditionChanged(args);
			Controls.Add(m_innerEditor);
		}

		#region IDayOfWeekEditor Members

		System.Windows.Forms.CheckBox[] IDayOfWeekEditor.Checks {
			get { return m_innerEditor.Checks; }
		}

		#endregion

		public override string DisplayString {
			get { return Resources.FilterConditionNotDayOfWeek; }
		}

		protected override ITreeFieldFilteringCondition CreateCondition() {
			NotDayOfWeekCondition condition = new NotDayOfWeekCondition(DataField);
			// Exactly seven flags are copied, with check box i going to flag i, so the inner
			// editor must expose at least seven check boxes.
			for(int i = 0; i < 7; i++)
				condition[i] = m_innerEditor.Checks[i].Checked;
			return condition;
		}

		protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition) {
			NotDayOfWeekCondition dayOfWeekCondition = condition as NotDayOfWeekCondition;
			// Any other condition type is rejected: the check boxes keep their state and false is
			// returned.
			if(dayOfWeekCondition != null)
				for(int i = 0; i < 7; i++) {
					m_innerEditor.Checks[i].Checked = dayOfWeekCondition[i];
				}
			return dayOfWeekCondition != null;
		}

		protected override void CopyValuesProtected(ConditionEditorBase editor) {
			m_innerEditor.CopyValues(editor);
		}

		internal sealed class NotDayOfWeekCondition : TreeFieldFilteringCondition, SysaVo.WinForms.Internal.IPropertyManagerContainer {
			static readonly string[] PropertyNames = new string[] { "InnerCondition" };
			static class PropertyIndex {
				public const int InnerCondition = 0;
			}
			/// <summary>
			/// Stays null until InnerCondition is first read. Load also sets it back to null when
			/// nothing was read and old values are not kept.
			/// </summary>
			DateTimeDayOfWeekEditor.DayOfWeekCondition m_innerCondition;
			SysaVo.WinForms.Internal.PropertyManager Properties = new SysaVo.WinForms.Internal.PropertyManager(NotDayOfWeekCondition.PropertyNames, new int[] {
				0,
			});

			#region Constructors
			/// <summary> Internal use only.</summary>
			NotDayOfWeekCondition() {
			}
			public NotDayOfWeekCondition(DataField field)
				: base(field) {
			}
			#endregion
			/// <summary>
			/// Builds the inner condition from this condition's DataField on first use, so the
			/// indexer, Accepted and the tree always get an instance.
			/// </summary>
			DateTimeDayOfWeekEditor.DayOfWeekCondition InnerCondition {
				get {
					if(m_innerCondition == null)
						m_innerCondition = new DateTimeDayOfWeekEditor.DayOfWeekCondition(DataField);
					return m_innerCondition;
				}
			}
			protected override Expressions.IOperand<bool> TreeProtected {
				// Negates the inner day-of-week expression, so a value the inner test matches is
				// excluded and one it rejects passes.
				get { return new Expressions.Not(InnerCondition.Tree); }
			}
			protected override bool ShowAddChildLeaves {
				get { return false; }
			}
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
			/// Own state is written at the given level and index, the base class at level + 1 index
			/// 0, and the inner condition at level + 1 index 1. RestorePropertyManagers reads the
			/// same layout, so the two methods must change together.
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
				writer.WriteObject("InnerCondition", m_innerCondition, typeof(DateTimeDayOfWeekEditor.DayOfWeekCondition));
			}
			protected override void Load(SysaVo.WinForms.Internal.IPersistReader reader) {
				base.Load(reader);
				bool serializingFromDesignerSerialization = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0);
				if(serializingFromDesignerSerialization)
					return;
				Properties.Load(reader);
				System.Diagnostics.Debug.Assert(((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) == 0));
				// With KeepOldValues clear and no InnerCondition in the stream, hadValue stays
				// false and the field is reset to null. The next InnerCondition access then builds
				// a fresh inner condition from DataField.
				bool isDefaultValue = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0);
				bool hadValue = false;
				if(Properties.ShouldSerialize(reader, PropertyIndex.InnerCondition)) {
					DateTimeDayOfWeekEditor.DayOfWeekCondition newValue = (DateTimeDayOfWeekEditor.DayOfWeekCondition)reader.ReadObject("InnerCondition", m_innerCondition, typeof(DateTimeDayOfWeekEditor.DayOfWeekCondition), out hadValue);
					if(hadValue)
						m_innerCondition = newValue;
				}
				if(isDefaultValue && !hadValue)
					m_innerCondition = default(DateTimeDayOfWeekEditor.DayOfWeekCondition);
			}
			#endregion
		}
	}
}
