/*
 * Provides a WinForms condition editor that restricts a DateTime field to chosen weeks of the
 * month, first through fifth, with an extra box that sets or clears all of them. CreateCondition
 * copies the five week boxes into a nested WeekOfMonthCondition. SetConditionProtected and
 * CopyValuesProtected load the boxes back from a condition or from another IWeekOfMonthEditor. The
 * condition turns its week flags into an expression tree that compares 1-based week numbers with a
 * DateTimeWeekOfMonth operand over the field leaf. Two guard flags stop the all box and the week
 * boxes from re-triggering each other and raising repeated change notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Internal;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
    /// <summary>
    /// Represents a filter condition editor used to specify conditions that are applicable to a DateTime data field: week of month.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DateTimeWeekOfMonthEditor: ConditionEditorBase, IWeekOfMonthEditor
    {
        #region WeekOfMonthCondition class

        /// <summary>
        /// Condition holding five week flags, indexed 0 to 4 in the same order as the editor's week
        /// boxes, and persisting them together with the base condition state.
        /// </summary>
        internal class WeekOfMonthCondition: TreeFieldFilteringCondition, IPropertyManagerContainer
        {
            #region PropertyManager class

            private static readonly string[] PropertyNames = new string[]{"Weeks"};

            private PropertyManager Properties = new PropertyManager(PropertyNames, new int[1]);

            private static class PropertyIndex
            {
                public const int Weeks = 0;
            }

            #endregion

            /// <summary>
            /// Stays null until first read through Weeks, and Load can set it back to null, so Save
            /// may write a null array.
            /// </summary>
            private bool[] m_weeks;

            /// <summary>
            /// Allocates all five flags as false on first access, so an unset condition reads as
            /// "no week accepted"; an index outside 0..4 throws IndexOutOfRangeException.
            /// </summary>
            private bool[] Weeks
            {
                get
                {
                    if (m_weeks == null)
                    {
                        m_weeks = new bool[5];
                    }
                    return m_weeks;
                }
            }

            private DateTimeWeekOfMonth m_weekOfMonth;

            /// <summary>
            /// Built once and cached, so every equality node in a tree shares this one operand; the
            /// cast throws InvalidCastException if FieldLeaf is not a DateTimeLeaf.
            /// </summary>
            private DateTimeWeekOfMonth WeekOfMonth
            {
                get
                {
                    if (m_weekOfMonth == null)
                    {
                        m_weekOfMonth = new DateTimeWeekOfMonth() { Operand = (DateTimeLeaf)FieldLeaf };
                    }
                    return m_weekOfMonth;
                }
            }

            /// <summary>
            /// Example: flags for indices 0 and 2 set gives Accepted [0, 2] and the tree (1 == week
            /// of month) Or (3 == week of month).
            /// </summary>
            protected override IOperand<bool> TreeProtected
            {
                get
                {
                    List<int> accepted = Accepted;

                    // With no week accepted the condition is a constant false and matches no row.
                    if (accepted.Count == 0)
                    {
                        return new BooleanLeaf() { Value = false };
                    }

                    // With all five accepted the condition is a constant true, and no comparisons
                    // are built.
                    if (accepted.Count == 5)
                    {
                        return new BooleanLeaf() { Value = true };
                    }

                    // Starts as null, so the first pass hands Join a null tree together with the
                    // first comparison.
                    IOperand<bool> tree = null;
                    foreach (int week in accepted)
                    {
                        // Adds 1 to turn the zero-based flag index into the 1-based week number.
                        NumericEqual weekEqual =
                            new NumericEqual()
                            {
                                LeftHandOperand = new NumericLeaf() { Value = week + 1 },
                                RightHandOperand = WeekOfMonth
                            };

                        tree = BoolOperandsUtils.Join<Or>(tree, weekEqual);
                    }

                    return tree;
                }
            }

            /// <summary>
            /// Setting a flag marks ConditionChanged even when the new value equals the old one.
            /// </summary>
            public bool this[int week]
            {
                get
                {
                    return Weeks[week];
                }
                set
                {
                    Weeks[week] = value;
                    ConditionChanged = true;
                }
            }

            /// <summary>
            /// Builds a new list on each call, holding the zero-based indices of the set flags in
            /// ascending order.
            /// </summary>
            public List<int> Accepted
            {
                get
                {
                    List<int> result = new List<int>();
                    for (int i = 0; i < Weeks.Length; i++)
                    {
                        if (Weeks[i])
                        {
                            result.Add(i);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// No child leaves are offered, and AddChildLeaves below does nothing.
            /// </summary>
            protected override bool ShowAddChildLeaves
            {
                get
                {
                    return false;
                }
            }

            protected override void AddChildLeaves(IOperand<bool> tree)
            {
            }

            protected WeekOfMonthCondition()
            {
            }

            public WeekOfMonthCondition(DataField field)
                : base(field)
            {
            }

            #region Persisting

            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }

            /// <summary>
            /// Saves this class's property state at the given level and index, then the base at
            /// level + 1 and index 0; RestorePropertyManagers must read in the same order. The
            /// base's out flags are then ORed with this manager's flags.
            /// </summary>
            protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                Properties.SaveState(savedPropertyManagers, level, index);

                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

                isAnyPropertySet |= Properties.IsAnySet;
                isAnyPropertyDirty |= Properties.IsAnyDirty;
            }

            /// <summary>
            /// Mirrors ResolveNestedProperties: own state first, then the base one level deeper.
            /// </summary>
            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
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

                Properties.Save(writer);

                // Writes the raw field, so flags that were never touched are saved as null.
                writer.WriteArray("Weeks", m_weeks, typeof(bool[]), null);
            }

            protected override void Load(IPersistReader reader)
            {
                base.Load(reader);

                Properties.Load(reader);

                // True unless the reader style includes KeepOldValues.
                bool _loadAll = (reader.Style & PersistableStyle.KeepOldValues) == 0;

                bool isSerialized = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.Weeks))
                {
                    bool[] array = (bool[])reader.ReadArray("Weeks", null, typeof(bool[]), null, out isSerialized);
                    if (isSerialized) m_weeks = array;
                }
                // When loading everything and no array was read, the flags return to null, which
                // reads as all weeks unchecked; with KeepOldValues the current flags are kept.
                if (_loadAll && !isSerialized) m_weeks = null;
            }

            #endregion
        }

        #endregion

        private System.Windows.Forms.CheckBox[] m_checks;

        /// <summary>
        /// Order is first through fifth, so an entry's index equals the week index in
        /// WeekOfMonthCondition. It is filled lazily because the check box fields exist only after
        /// InitializeComponent.
        /// </summary>
        internal System.Windows.Forms.CheckBox[] Checks
        {
            get
            {
                if (m_checks == null)
                {
                    m_checks = new System.Windows.Forms.CheckBox[] { m_firstCheck, m_secondCheck, m_thirdCheck, m_fourthCheck, m_fifthCheck };
                }
                return m_checks;
            }
        }

        private bool All
        {
            get
            {
                return m_allCheck.Checked;
            }
            set
            {
                m_allCheck.Checked = value;
            }
        }

        System.Windows.Forms.CheckBox[] IWeekOfMonthEditor.Checks
        {
            get
            {
                return Checks;
            }
        }

        /// <summary>
        /// Replaces the designer's fixed texts with resource strings.
        /// </summary>
        private void SetTextToCheckBoxes()
        {
            m_firstCheck.Text = SysaVo.WinForms.Data.Resources.First;
            m_secondCheck.Text = SysaVo.WinForms.Data.Resources.Second;
            m_thirdCheck.Text = SysaVo.WinForms.Data.Resources.Third;
            m_fourthCheck.Text = SysaVo.WinForms.Data.Resources.Fourth;
            m_fifthCheck.Text = SysaVo.WinForms.Data.Resources.Fifth;
            m_allCheck.Text = SysaVo.WinForms.Data.Resources.WeekOfMonthAll;
        }

        /// <summary>
        /// Copies each week box into the matching flag; the all box is not stored separately.
        /// </summary>
        protected override ITreeFieldFilteringCondition CreateCondition()
        {
            WeekOfMonthCondition condition = new WeekOfMonthCondition(DataField);

            for (int i = 0; i < Checks.Length; i++)
            {
                condition[i] = Checks[i].Checked;
            }

            return condition;
        }

        public override string DisplayString
        {
            get
            {
                return SysaVo.WinForms.Data.Resources.FilterConditionWeekOfMonth;
            }
        }

        /// <summary>
        /// Returns false and leaves the boxes untouched for any other condition type. Each box
        /// whose state changes fires CheckBox_CheckedChanged, which clears the all box and raises a
        /// change notification.
        /// </summary>
        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition)
        {
            WeekOfMonthCondition weekOfMonthCondition = condition as WeekOfMonthCondition;
            if (weekOfMonthCondition != null)
            {
                for (int i = 0; i < Checks.Length; i++)
                {
                    Checks[i].Checked = weekOfMonthCondition[i];
                }
            }

            return weekOfMonthCondition != null;
        }

        /// <summary>
        /// Copies the week boxes by position from any IWeekOfMonthEditor; the all box is not copied
        /// directly, but each changed week box clears it through CheckBox_CheckedChanged.
        /// </summary>
        protected override void CopyValuesProtected(ConditionEditorBase editor)
        {
            IWeekOfMonthEditor complementaryEditor = editor as IWeekOfMonthEditor;

            if (complementaryEditor != null)
            {
                for (int i = 0; i < complementaryEditor.Checks.Length; i++)
                {
                    System.Windows.Forms.CheckBox check = complementaryEditor.Checks[i];

                    Checks[i].Checked = check.Checked;
                }
            }
        }

        public DateTimeWeekOfMonthEditor()
        {
            InitializeComponent();

            SetTextToCheckBoxes();

            // Only the week boxes are wired here; the all box gets its handler in
            // InitializeComponent.
            foreach (System.Windows.Forms.CheckBox check in Checks)
            {
                check.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            }
        }

        /// <summary>
        /// While set, per-box handlers and OnConditionChanged do nothing, so a bulk update raises
        /// one notification.
        /// </summary>
        private bool m_ignoreConditionChanged;
        /// <summary>
        /// While set, AllCheck_CheckedChanged ignores the change made when a week box clears the
        /// all box.
        /// </summary>
        private bool m_ignoreAllCheckChange;

        /// <summary>
        /// Any manual change to a week box clears the all box without re-running its handler, which
        /// would otherwise overwrite every week box with false.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_ignoreConditionChanged)
            {
                m_ignoreAllCheckChange = true;
                m_allCheck.Checked = false;
                m_ignoreAllCheckChange = false;

                OnConditionChanged(ConditionChangedEventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets every week box to the all box's state under m_ignoreConditionChanged, then raises
        /// one notification. Unchecking one week later clears the all box but leaves the other
        /// weeks checked.
        /// </summary>
        private void AllCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_ignoreAllCheckChange)
            {
                m_ignoreConditionChanged = true;
                foreach (System.Windows.Forms.CheckBox check in Checks)
                {
                    check.Checked = m_allCheck.Checked;
                }
                m_ignoreConditionChanged = false;

                OnConditionChanged(ConditionChangedEventArgs.Empty);
            }
        }

        /// <summary>
        /// Drops notifications raised while a bulk update is in progress.
        /// </summary>
        protected override void OnConditionChanged(ConditionChangedEventArgs args)
        {
            if (!m_ignoreConditionChanged)
            {
                base.OnConditionChanged(args);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CheckBox m_allCheck;
        private CheckBox m_firstCheck;
        /// <summary>
        /// Lays out the all box and the five week boxes top-down; the flow break after the second
        /// box starts a second column.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox m_secondCheck;
        private CheckBox m_thirdCheck;
        private CheckBox m_fourthCheck;
        private CheckBox m_fifthCheck;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_allCheck = new System.Windows.Forms.CheckBox();
            this.m_firstCheck = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_secondCheck = new System.Windows.Forms.CheckBox();
            this.m_thirdCheck = new System.Windows.Forms.CheckBox();
            this.m_fourthCheck = new System.Windows.Forms.CheckBox();
            this.m_fifthCheck = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_allCheck
            // 
            this.m_allCheck.AutoSize = true;
            this.m_allCheck.Location = new System.Drawing.Point(3, 3);
            this.m_allCheck.Name = "m_allCheck";
            this.m_allCheck.Size = new System.Drawing.Size(37, 17);
            this.m_allCheck.TabIndex = 0;
            this.m_allCheck.Text = "All";
            this.m_allCheck.UseVisualStyleBackColor = true;
            this.m_allCheck.CheckedChanged += new System.EventHandler(this.AllCheck_CheckedChanged);
            // 
            // m_firstCheck
            // 
            this.m_firstCheck.AutoSize = true;
            this.m_firstCheck.Location = new System.Drawing.Point(3, 26);
            this.m_firstCheck.Name = "m_firstCheck";
            this.m_firstCheck.Size = new System.Drawing.Size(45, 17);
            this.m_firstCheck.TabIndex = 1;
            this.m_firstCheck.Text = "First";
            this.m_firstCheck.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.m_allCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_firstCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_secondCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_thirdCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_fourthCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_fifthCheck);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(131, 69);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // m_secondCheck
            // 
            this.m_secondCheck.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.m_secondCheck, true);
            this.m_secondCheck.Location = new System.Drawing.Point(3, 49);
            this.m_secondCheck.Name = "m_secondCheck";
            this.m_secondCheck.Size = new System.Drawing.Size(63, 17);
            this.m_secondCheck.TabIndex = 2;
            this.m_secondCheck.Text = "Second";
            this.m_secondCheck.UseVisualStyleBackColor = true;
            // 
            // m_thirdCheck
            // 
            this.m_thirdCheck.AutoSize = true;
            this.m_thirdCheck.Location = new System.Drawing.Point(72, 3);
            this.m_thirdCheck.Name = "m_thirdCheck";
            this.m_thirdCheck.Size = new System.Drawing.Size(50, 17);
            this.m_thirdCheck.TabIndex = 3;
            this.m_thirdCheck.Text = "Third";
            this.m_thirdCheck.UseVisualStyleBackColor = true;
            // 
            // m_fourthCheck
            // 
            this.m_fourthCheck.AutoSize = true;
            this.m_fourthCheck.Location = new System.Drawing.Point(72, 26);
            this.m_fourthCheck.Name = "m_fourthCheck";
            this.m_fourthCheck.Size = new System.Drawing.Size(56, 17);
            this.m_fourthCheck.TabIndex = 4;
            this.m_fourthCheck.Text = "Fourth";
            this.m_fourthCheck.UseVisualStyleBackColor = true;
            // 
            // m_fifthCheck
            // 
            this.m_fifthCheck.AutoSize = true;
            this.m_fifthCheck.Location = new System.Drawing.Point(72, 49);
            this.m_fifthCheck.Name = "m_fifthCheck";
            this.m_fifthCheck.Size = new System.Drawing.Size(46, 17);
            this.m_fifthCheck.TabIndex = 5;
            this.m_fifthCheck.Text = "Fifth";
            this.m_fifthCheck.UseVisualStyleBackColor = true;
            // 
            // DateTimeWeekOfMonthEditor
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "DateTimeWeekOfMonthEditor";
            this.Size = new System.Drawing.Size(131, 69);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
