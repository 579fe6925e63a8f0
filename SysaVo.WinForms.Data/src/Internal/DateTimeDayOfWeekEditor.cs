/*
 * A filter editor with seven day check boxes plus an All box, which builds a condition matching
 * dates that fall on any checked day. Checks orders the boxes Sunday to Saturday. That position is
 * both the DayOfWeekCondition slot and the number compared with the date's day of week in the
 * generated expression tree. Two flags stop the All box and the day boxes from echoing each other:
 * ticking All sets every day with a single notification, and changing any day clears All.
 * DayOfWeekCondition keeps its days in a lazily created bool array that is saved, loaded and
 * tracked for changes through a PropertyManager.
 */
namespace SysaVo.WinForms.Data.Internal {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using SysaVo.WinForms.Data.Expressions;
    using SysaVo.WinForms.Internal;
    using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

    /// <summary>
    /// Hides the type from IntelliSense member lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class DateTimeDayOfWeekEditor : ConditionEditorBase, IDayOfWeekEditor {
        /// <summary>
        /// Filled on first use of Checks. Its order is the day index used by the condition.
        /// </summary>
        private CheckBox[] m_checks;
        /// <summary>
        /// Set while the All box pushes its state into the day boxes. This suppresses the per-box
        /// notifications and those routed through OnConditionChanged.
        /// </summary>
        private bool m_ignoreConditionChanged = false;
        /// <summary>
        /// Set while a day box clears the All box, so m_allCheck_CheckedChanged does not then
        /// re-tick or clear every day.
        /// </summary>
        private bool m_ignoreAllCheckChange = false;

        private IContainer components;
        private CheckBox m_checkSunday;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox m_checkMonday;
        private CheckBox m_checkTuesday;
        private CheckBox m_checkWednesday;
        private CheckBox m_checkThursday;
        private CheckBox m_checkFriday;
        private CheckBox m_checkSaturday;
        private CheckBox m_allCheck;

        CheckBox[] IDayOfWeekEditor.Checks
        {
            get
            {
                return Checks;
            }
        }
        internal CheckBox[] Checks
        {
            get
            {
                // Built on first access. That access must come after InitializeComponent,
                // otherwise the array would keep null entries for good.
                if (m_checks == null)
                {
                    m_checks = new CheckBox[7] {
                        m_checkSunday, m_checkMonday, m_checkTuesday, m_checkWednesday,
                        m_checkThursday, m_checkFriday, m_checkSaturday
                    };
                }

                return m_checks;
            }
        }
        private bool All {
            get {
                return m_allCheck.Checked;
            }
            set {
                m_allCheck.Checked = value;
            }
        }

        private void SetTextToCheckBoxes()
        {
            // Localized resource text replaces the English text set by the designer.
            m_checkSunday.Text = Resources.DayOfWeekSunday;
            m_checkMonday.Text = Resources.DayOfWeekMonday;
            m_checkTuesday.Text = Resources.DayOfWeekTuesday;
            m_checkWednesday.Text = Resources.DayOfWeekWednesday;
            m_checkThursday.Text = Resources.DayOfWeekThrursday;
            m_checkFriday.Text = Resources.DayOfWeekFriday;
            m_checkSaturday.Text = Resources.DayOfWeekSaturday;
            m_allCheck.Text = Resources.DayOfWeekAll;
        }

        protected override ITreeFieldFilteringCondition CreateCondition() {
            var cond = new DayOfWeekCondition(DataField);
            // Copies box i into slot i for 0 to 6. Each indexer set also marks the condition as
            // changed.
            for (int i=0; i<7; i++) cond[i] = Checks[i].Checked;
            return cond;
        }

        internal class DayOfWeekCondition : TreeFieldFilteringCondition, IPropertyManagerContainer {
            private bool[] m_days;
            /// <summary>
            /// Created on first use over FieldLeaf, which must be a DateTimeLeaf or the cast
            /// throws. The same instance is then shared by every comparison in the tree.
            /// </summary>
            private DateTimeDayOfWeek m_dayOfWeek;

            protected DayOfWeekCondition() : base() { }
            public DayOfWeekCondition(DataField field) : base(field) { }

            private DateTimeDayOfWeek DayOfWeek {
                get {
                    if (m_dayOfWeek == null)
                        m_dayOfWeek = new DateTimeDayOfWeek() {
                            Operand = (DateTimeLeaf) FieldLeaf
                        };
                    return m_dayOfWeek;
                }
            }
            private bool[] Days {
                get {
                    // Null means no day has been set since construction, or that loading cleared
                    // the flags. Reading through Days then yields seven false values.
                    if (m_days == null) m_days = new bool[7];
                    return m_days;
                }
            }

            protected override bool ShowAddChildLeaves {
                get { return false; }
            }
            protected override IOperand<bool> TreeProtected {
                get {
                    var days = Accepted;
                    // No accepted day gives constant false and all seven give constant true, which
                    // skips the comparison chain.
                    if (days.Count == 0) {
                        return new BooleanLeaf() { Value = false };
                    }

                    if (days.Count == 7) {
                        return new BooleanLeaf() { Value = true };
                    }

                    IOperand<bool> res = null;
                    // Otherwise one NumericEqual per accepted day is joined with Or. For example,
                    // Monday and Wednesday at slots 1 and 3 give two equalities of 1 and 3 against
                    // the day-of-week operand.
                    foreach (int day in days) {
                        var eq = new NumericEqual() {
                            LeftHandOperand = new NumericLeaf { Value = day },
                            RightHandOperand = DayOfWeek
                        };
                        res = BoolOperandsUtils.Join<Or>(res, eq);
                    }
                    return res;
                }
            }

            public List<int> Accepted
            {
                get
                {
                    // Returns a new list of set slots in ascending order on each call. For
                    // example, Sunday and Friday give [0, 5].
                    var res = new List<int>();
                    for (int i = 0; i < Days.Length; i++)
                    {
                        if (Days[i]) res.Add(i);
                    }
                    return res;
                }
            }
            public bool this[int day]
            {
                get
                {
                    return Days[day];
                }
                set
                {
                    // The day must be 0 to 6, or the array access throws IndexOutOfRangeException.
                    // Every set marks ConditionChanged, even one that leaves the value the same.
                    Days[day] = value;
                    ConditionChanged = true;
                }
            }
            protected override void AddChildLeaves(IOperand<bool> tree) {
            }
            private PropertyManager.ContainerCollection GetPropertyManagerContainers() {
                return null;
            }

            #region Serialization
            /// <summary>
            /// The single name sits at index 0, the slot checked by ShouldSerialize when loading.
            /// </summary>
            private static readonly string[] PropertyNames = new string[] { "Days" };
            private static class PropertyIndex {
                public const int Days = 0;
            }
            private PropertyManager Properties = new PropertyManager(PropertyNames, 0);

            protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
                // This level's state is saved at the given index, and the base handles the next
                // level down at index 0. Set and dirty flags from both levels are then combined.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
                isAnyPropertySet |= Properties.IsAnySet;
                isAnyPropertyDirty |= Properties.IsAnyDirty;
            }
            protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
                Properties.RestoreFromState(savedPropertyManagers, level, index);
                base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            }
            protected override void ResetDirty() {
                base.ResetDirty();
                Properties.ResetDirty();
            }
            protected override void MakeSetDirty() {
                base.MakeSetDirty();
                Properties.MakeSetDirty();
            }
            protected override void Save(IPersistWriter writer) {
                base.Save(writer);
                Properties.Save(writer);

                // Writes the backing field rather than Days, so a condition that was never touched
                // passes null instead of seven false values.
                writer.WriteArray("Days", m_days, typeof (bool[]), null);
            }
            protected override void Load(IPersistReader reader) {
                base.Load(reader);
                Properties.Load(reader);
                var style = reader.Style;
                // True when the KeepOldValues flag is absent.
                var removeFromEnd = (style & PersistableStyle.KeepOldValues) == 0;
                var valueIsSet = false;
                // Days is read only when the property manager reports that slot 0 should be
                // serialized.
                if (Properties.ShouldSerialize(reader, 0)) {
                    var val = (bool[])reader.ReadArray("Days", null, typeof(bool[]), null, out valueIsSet);
                    if (valueIsSet) m_days = val;
                }
                // Without KeepOldValues, a Days entry that is missing or skipped resets the flags
                // to all false. With KeepOldValues, the previous flags remain.
                if (removeFromEnd && !valueIsSet) m_days = null;
            }
            #endregion
        }

        public override string DisplayString {
            get { return Resources.FilterConditionDayOfWeek; }
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.SetConditionProtected"]'/>
        protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition) {
            var cond = condition as DayOfWeekCondition;
            // Any other condition type returns false and leaves the boxes untouched. Each box that
            // actually changes fires CheckBox_CheckedChanged, which clears All and raises its own
            // condition change.
            if (cond != null) {
                for (int i = 0; i < 7; i++) Checks[i].Checked = cond[i];
            }
            return cond != null;
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.CopyValuesProtected"]'/>
        protected override void CopyValuesProtected(ConditionEditorBase editor) {
            var dn = editor as IDayOfWeekEditor;
            // Copies box by box from any editor exposing Checks, not only from this class. The
            // loop runs over the source's length.
            if (dn != null) {
                for (int i = 0; i < dn.Checks.Length; i++) {
                    Checks[i].Checked = dn.Checks[i].Checked;
                }
            }
        }

        public DateTimeDayOfWeekEditor() {
            InitializeComponent();
            // Text resources are applied after the designer has created the boxes. The handler is
            // attached to the seven day boxes only, because All gets its own handler in
            // InitializeComponent.
            SetTextToCheckBoxes();
            foreach (var check in Checks) {
                check.CheckedChanged += CheckBox_CheckedChanged;
            }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!m_ignoreConditionChanged) {
                // A direct day change clears All under m_ignoreAllCheckChange, so the All handler
                // does not overwrite every day. The notification follows afterwards.
                m_ignoreAllCheckChange = true;
                m_allCheck.Checked = false;
                m_ignoreAllCheckChange = false;
                OnConditionChanged(ConditionChangedEventArgs.Empty);
            }
        }

        private void m_allCheck_CheckedChanged(object sender, EventArgs e) {
            if (!m_ignoreAllCheckChange)
            {
                // Ticking or clearing All sets every day to match. The flag silences the seven box
                // handlers, so only the one notification after the loop is raised.
                m_ignoreConditionChanged = true;
                foreach (var check in Checks)
                {
                    check.Checked = m_allCheck.Checked;
                }
                m_ignoreConditionChanged = false;
                OnConditionChanged(ConditionChangedEventArgs.Empty);
            }
        }

        protected override void OnConditionChanged(ConditionChangedEventArgs args) {
            // Also drops any notification raised while m_ignoreConditionChanged is set, whoever
            // calls it.
            if (!m_ignoreConditionChanged) base.OnConditionChanged(args);
        }

        /// <summary>
        /// <para lang="en">Clean up any resources being used.</para>
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.m_checkSunday = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_allCheck = new System.Windows.Forms.CheckBox();
            this.m_checkMonday = new System.Windows.Forms.CheckBox();
            this.m_checkTuesday = new System.Windows.Forms.CheckBox();
            this.m_checkWednesday = new System.Windows.Forms.CheckBox();
            this.m_checkThursday = new System.Windows.Forms.CheckBox();
            this.m_checkFriday = new System.Windows.Forms.CheckBox();
            this.m_checkSaturday = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // m_checkSunday
            //
            this.m_checkSunday.AutoSize = true;
            this.m_checkSunday.Location = new System.Drawing.Point(3, 26);
            this.m_checkSunday.Name = "m_checkSunday";
            this.m_checkSunday.Size = new System.Drawing.Size(62, 17);
            this.m_checkSunday.TabIndex = 0;
            this.m_checkSunday.Text = "Sunday";
            this.m_checkSunday.UseVisualStyleBackColor = true;
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.m_allCheck);
            this.flowLayoutPanel1.Controls.Add(this.m_checkSunday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkMonday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkTuesday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkWednesday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkThursday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkFriday);
            this.flowLayoutPanel1.Controls.Add(this.m_checkSaturday);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(164, 92);
            this.flowLayoutPanel1.TabIndex = 1;
            //
            // m_allCheck
            //
            this.m_allCheck.AutoSize = true;
            this.m_allCheck.Location = new System.Drawing.Point(3, 3);
            this.m_allCheck.Name = "m_allCheck";
            this.m_allCheck.Size = new System.Drawing.Size(37, 17);
            this.m_allCheck.TabIndex = 7;
            this.m_allCheck.Text = "All";
            this.m_allCheck.UseVisualStyleBackColor = true;
            this.m_allCheck.CheckedChanged += new System.EventHandler(this.m_allCheck_CheckedChanged);
            //
            // m_checkMonday
            //
            this.m_checkMonday.AutoSize = true;
            this.m_checkMonday.Location = new System.Drawing.Point(3, 49);
            this.m_checkMonday.Name = "m_checkMonday";
            this.m_checkMonday.Size = new System.Drawing.Size(64, 17);
            this.m_checkMonday.TabIndex = 1;
            this.m_checkMonday.Text = "Monday";
            this.m_checkMonday.UseVisualStyleBackColor = true;
            //
            // m_checkTuesday
            //
            this.m_checkTuesday.AutoSize = true;
            this.m_checkTuesday.Location = new System.Drawing.Point(3, 72);
            this.m_checkTuesday.Name = "m_checkTuesday";
            this.m_checkTuesday.Size = new System.Drawing.Size(67, 17);
            this.m_checkTuesday.TabIndex = 2;
            this.m_checkTuesday.Text = "Tuesday";
            this.m_checkTuesday.UseVisualStyleBackColor = true;
            //
            // m_checkWednesday
            //
            this.m_checkWednesday.AutoSize = true;
            this.m_checkWednesday.Location = new System.Drawing.Point(76, 3);
            this.m_checkWednesday.Name = "m_checkWednesday";
            this.m_checkWednesday.Size = new System.Drawing.Size(83, 17);
            this.m_checkWednesday.TabIndex = 3;
            this.m_checkWednesday.Text = "Wednesday";
            this.m_checkWednesday.UseVisualStyleBackColor = true;
            //
            // m_checkThursday
            //
            this.m_checkThursday.AutoSize = true;
            this.m_checkThursday.Location = new System.Drawing.Point(76, 26);
            this.m_checkThursday.Name = "m_checkThursday";
            this.m_checkThursday.Size = new System.Drawing.Size(70, 17);
            this.m_checkThursday.TabIndex = 4;
            this.m_checkThursday.Text = "Thursday";
            this.m_checkThursday.UseVisualStyleBackColor = true;
            //
            // m_checkFriday
            //
            this.m_checkFriday.AutoSize = true;
            this.m_checkFriday.Location = new System.Drawing.Point(76, 49);
            this.m_checkFriday.Name = "m_checkFriday";
            this.m_checkFriday.Size = new System.Drawing.Size(54, 17);
            this.m_checkFriday.TabIndex = 5;
            this.m_checkFriday.Text = "Friday";
            this.m_checkFriday.UseVisualStyleBackColor = true;
            //
            // m_checkSaturday
            //
            this.m_checkSaturday.AutoSize = true;
            this.m_checkSaturday.Location = new System.Drawing.Point(76, 72);
            this.m_checkSaturday.Name = "m_checkSaturday";
            this.m_checkSaturday.Size = new System.Drawing.Size(68, 17);
            this.m_checkSaturday.TabIndex = 6;
            this.m_checkSaturday.Text = "Saturday";
            this.m_checkSaturday.UseVisualStyleBackColor = true;
            //
            // DateTimeDayOfWeekEditor
            //
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "DateTimeDayOfWeekEditor";
            this.Size = new System.Drawing.Size(170, 300);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
