/*
 * A WinForms editor for date-time filter conditions that switches between read-only labels and
 * live editing controls as the mouse and focus move. A preset combo, a numeric count and a date
 * picker together make up Value, which is built from and split back into a VariableDateTime. A
 * level editor, linked to the picker, supplies Level. Setting DataField runs Initialize, which
 * rebinds the level editor each time but wires events only on its first call. Changes to the
 * preset, count, date or level raise OnConditionChanged, and the generic subclass turns the
 * current DataField, Value and Level into a new condition of its type parameter.
 */
namespace SysaVo.WinForms.Data.Internal {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SysaVo.WinForms.Data.Expressions;

    /// <remarks>
    /// <para lang="en">This is a helper abstract class to create conditon editors filtering data of <see cref="DateTime"/> type.</para>
    /// </remarks>
    internal abstract class DateTimeConditionEditor : ConditionEditorBase {

        /// <summary>
        /// <para lang="en">Constructs the <see cref="DateTimeConditionEditor"/> object and initializes the visual components.</para>
        /// </summary>
        internal DateTimeConditionEditor() : base() {
            InitializeComponent();
        }

        /// <summary>
        /// <para lang="en">Gets or sets condition value.</para>
        /// </summary>
        /// <include file='../Help/AccessorDocumentationComments.xml' path='doc/item[@name="DateTimeConditionEditor.Value"]/*'/>
        public VariableDateTime Value {
            get {
                // The combo's selected position is cast straight to the preset enum, so it depends
                // on the combo items having been added in enum order by SetVariableListBoxData.
                // The decimal count is truncated to int.
                return VariableDateTime.FromPresetValue((PresetVariableDateTimes) m_dateTypeCombo.SelectedIndex,
                    (int) m_numberPicker.Value, m_picker.Value);
            }
            set {
                // Order matters here: the VariableDateTime is implicitly converted for the picker
                // first. Changing SelectedIndex next fires DateType_TextChanged, which rebuilds
                // the picker date from Value while m_numberPicker still holds its old count. Only
                // after that is the count updated.
                m_picker.Value = value;
                var val = (PresetVariableDateTime) value.ToPresetValue();
                m_dateTypeCombo.SelectedIndex = (int) val.Value;
                // NumericUpDown throws ArgumentOutOfRangeException for an XValue outside 0 to 366,
                // the range set in InitializeComponent.
                m_numberPicker.Value = value.XValue;
            }
        }
        /// <summary>
        /// <para lang="en">Gets or sets the level to search data.</para>
        /// </summary>
        /// <include file='../Help/AccessorDocumentationComments.xml' path='doc/item[@name="DateTimeConditionEditor.Level"]/*'/>
        public DateTimeLevel Level {
            get {
                return m_levelEditor.Level;
            }
            set {
                m_levelEditor.Level = value;
            }
        }
        /// <summary>
        /// <para lang="en">Gets ir sets the type of variable name of date.</para>
        /// </summary>
        /// <include file='../Help/AccessorDocumentationComments.xml' path='doc/item[@name="DateTimeConditionEditor.VariableDate"]/*'/>
        public string VariableDate {
            get {
                // This works with the displayed text of the selected preset, not its index.
                return m_dateTypeCombo.Text;
            }
            set {
                m_dateTypeCombo.Text = value;
            }
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="DataEditor.DataField"]'/>
        public override DataField DataField {
            get { return base.DataField; }
            set {
                // The base is assigned first, so that Initialize casts the new field. A field that
                // is not a DateTimeDataField makes that cast throw InvalidCastException.
                base.DataField = value;
                Initialize();
            }
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.CopyValuesProtected"]'/>
        protected override void CopyValuesProtected(ConditionEditorBase editor) {
            // Values are copied only from another date-time editor; any other editor type is
            // ignored without error. Value is copied before Level.
            var de = editor as DateTimeConditionEditor;
            if (de != null) {
                Value = de.Value;
                Level = de.Level;
            }
        }

        /// <summary>
        /// <para lang="en">Gets or sets the value indicating whether any editable controls are shown.</para>
        /// </summary>
        /// <include file='../Help/AccessorDocumentationComments.xml' path='doc/item[@name="DateTimeConditionEditor.ShowEditableControls"]/*'/>
        public bool ShowEditableControls {
            get {
                return m_picker.Visible;
            }
            set {
                // The count input appears only in edit mode, and only for presets from index 15 on.
                m_numberPicker.Visible = value && m_dateTypeCombo.SelectedIndex >= 15;
                // Edit mode shows the picker and combo and hides the three labels that mirror
                // them. Control.Visible also reflects parent visibility, so the getter reads false
                // while the editor itself is hidden.
                m_picker.Visible = m_dateTypeCombo.Visible = value;
                m_label.Visible = m_xValueText.Visible = m_dateTypeLabel.Visible = !value;
            }
        }

        /// <summary>
        /// <para lang="en">Initializes the internal members: level editor, datetime picker, datetype editor.</para>
        /// </summary>
        private void Initialize() {
            // The level editor is rebound on every DataField assignment. Everything after the
            // guard runs once per instance, so no handler is attached twice.
            m_levelEditor.SetDataField((DateTimeDataField) DataField);
            if (m_initialized) return;
            m_initialized = true;
            m_levelEditor.Pickers.Add(m_picker);
            m_levelEditor.AlwaysPaintBorderAndArrow = false;
            // Any later change to the level editor's back color is reset to this editor's color.
            // Assigning an equal color raises no further BackColorChanged, so this does not loop.
            m_levelEditor.BackColorChanged += (sender, args) => {
                m_levelEditor.BackColor = BackColor;
            };
            // Creates the picker's window handle before its Text is copied into m_label below.
            m_picker.CreateControl();
            // This must run before the labels copy text from the picker and combo.
            SetVariableListBoxData();
            m_label.Text = m_picker.Text;
            m_dateTypeLabel.Text = m_dateTypeCombo.Text;
            m_picker.TextChanged += Picker_TextChanged;
            m_label.MouseEnter += Label_MouseEnter;
            // Starts in display mode, which also hides the count input.
            ShowEditableControls = false;
            // The count label is empty when the count is 0 or the preset index is below 15. For
            // example, index 16 with count 3 shows "3". The same rule is repeated in both DateType
            // handlers.
            m_xValueText.Text = m_numberPicker.Value == 0 || m_dateTypeCombo.SelectedIndex < 15 ? string.Empty : m_numberPicker.Value.ToString();
            m_picker.MouseLeave += Control_MouseLeave;
            m_levelEditor.MouseLeave += Control_MouseLeave;
            m_picker.LostFocus += Picker_LostFocus;
            MouseLeave += Control_MouseLeave;
        }

        private void Picker_LostFocus(object sender, EventArgs e) {
            ShowEditableControls = false;
            m_label.Focus();
        }
        private void Label_MouseEnter(object sender, EventArgs e) {
            // Hovering the date label opens edit mode and focuses the picker, so a later loss of
            // focus returns to display mode.
            ShowEditableControls = true;
            m_picker.Focus();
        }
        private void Picker_TextChanged(object sender, EventArgs e) {
            // This only mirrors the text. It raises no condition change; Picker_ValueChanged does
            // that.
            m_label.Text = m_picker.Text;
        }
        private void LevelEditor_LevelChanged(object sender, EventArgs e) {
            m_label.Text = m_picker.Text;
            OnConditionChanged(ConditionChangedEventArgs.Empty);
        }
        private void Picker_ValueChanged(object sender, EventArgs e) {
            m_label.Text = m_picker.Text;
            OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        private void Control_MouseLeave(object sender, EventArgs e) {
            // MouseLeave also fires when the pointer moves onto a child control. Edit mode
            // therefore ends only when the pointer lies outside the display rectangle shrunk by 2
            // pixels on each side, so a point on that outer rim counts as outside.
            var r = DisplayRectangle;
            r.Inflate(-2, -2);
            if (!r.Contains(PointToClient(MousePosition))) ShowEditableControls = false;
        }

        private void DateType_TextChanged(object sender, EventArgs e) {
            // Only the preset at index 0 enables the date picker.
            m_picker.Enabled = m_dateTypeCombo.SelectedIndex == 0;
            m_dateTypeLabel.Text = m_dateTypeCombo.Text;
            // The count input is shown only while in edit mode, which is tested through the
            // picker's visibility.
            m_numberPicker.Visible = m_picker.Visible && m_dateTypeCombo.SelectedIndex >= 15;
            m_xValueText.Text = m_numberPicker.Value == 0 || m_dateTypeCombo.SelectedIndex < 15 ? string.Empty : m_numberPicker.Value.ToString();
            // The resolved Value is written back into the picker, so a disabled picker still shows
            // the date converted from the new preset.
            m_picker.Value = Value;
            OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        private void DateType_XValueChanged(object sender, EventArgs e) {
            m_xValueText.Text = m_numberPicker.Value == 0 || m_dateTypeCombo.SelectedIndex < 15 ? string.Empty : m_numberPicker.Value.ToString();
            OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.OnMouseEnter"]'/>
        protected override void OnMouseEnter(EventArgs e) {
            // Edit mode is entered before the base handler runs.
            ShowEditableControls = true;
            base.OnMouseEnter(e);
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.OnParentBackColorChanged"]'/>
        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            // Takes the parent's color. Through OnBackColorChanged that color also reaches the
            // level editor and the picker. The hover color is matched as well, so the flat level
            // button keeps its color under the mouse.
            BackColor = Parent.BackColor;
            m_levelEditor.FlatAppearance.MouseOverBackColor = BackColor;
        }
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="ConditionEditorBase.OnBackColorChanged"]'/>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            m_levelEditor.BackColor = BackColor;
            m_picker.BackColor = BackColor;
        }

        /// <summary>
        /// <para lang="en">Sets the date variable names to check box control.</para>
        /// </summary>
        protected void SetVariableListBoxData()
        {
            // Adds one combo item per enum value, in the order Enum.GetValues returns them. The
            // Value getter maps positions back by cast.
            var vals = Enum.GetValues(typeof(PresetVariableDateTimes));
            foreach (PresetVariableDateTimes val in vals)
            {
                m_dateTypeCombo.Items.Add((PresetVariableDateTime) val);
            }

            // The default is position 5. Changing the selection raises SelectedIndexChanged, which
            // runs DateType_TextChanged and raises a condition change while Initialize is still
            // running.
            m_dateTypeCombo.SelectedIndex = 5;
            m_dateTypeCombo.CreateControl();
        }
        /// <summary>
        /// <para lang="en">Clean up any resources being used.</para>
        /// </summary>
        /// <include file='../Help/DocumentationComments.xml' path='doc/item[@name="Dispose.Parameters"]/*'/>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private bool m_initialized;
        private DateTimePicker m_picker;
        private DateTimeLevelEditor m_levelEditor;
        private Label m_label;
        private NumericUpDown m_numberPicker;
        private ComboBox m_dateTypeCombo;
        private Label m_dateTypeLabel;
        private Label m_xValueText;

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.m_picker = new System.Windows.Forms.DateTimePicker();
            this.m_levelEditor = new DateTimeLevelEditor();
            this.m_label = new System.Windows.Forms.Label();
            this.m_numberPicker = new System.Windows.Forms.NumericUpDown();
            this.m_dateTypeCombo = new System.Windows.Forms.ComboBox();
            this.m_dateTypeLabel = new System.Windows.Forms.Label();
            this.m_xValueText = new System.Windows.Forms.Label();

            ((System.ComponentModel.ISupportInitialize)(this.m_numberPicker)).BeginInit();
            this.SuspendLayout();
            //
            // m_picker
            //
            this.m_picker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_picker.Location = new System.Drawing.Point(5, 24);
            this.m_picker.Name = "m_picker";
            this.m_picker.Size = new System.Drawing.Size(198, 20);
            this.m_picker.TabIndex = 0;
            this.m_picker.ValueChanged += new System.EventHandler(this.Picker_ValueChanged);
            //
            // m_levelEditor
            //
            this.m_levelEditor.AlwaysPaintBorderAndArrow = true;
            this.m_levelEditor.BackColor = System.Drawing.SystemColors.Control;
            this.m_levelEditor.ButtonImage = null;
            this.m_levelEditor.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_levelEditor.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_levelEditor.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_levelEditor.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_levelEditor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_levelEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_levelEditor.ItemsPerRow = 1;
            this.m_levelEditor.Location = new System.Drawing.Point(5, 46);
            this.m_levelEditor.Margin = new System.Windows.Forms.Padding(0);
            this.m_levelEditor.Name = "m_levelEditor";
            this.m_levelEditor.RespectImageSize = false;
            this.m_levelEditor.Size = new System.Drawing.Size(198, 23);
            this.m_levelEditor.TabIndex = 1;
            this.m_levelEditor.UseVisualStyleBackColor = false;
            this.m_levelEditor.LevelChanged += new System.EventHandler(this.LevelEditor_LevelChanged);
            //
            // m_label
            //
            this.m_label.Location = new System.Drawing.Point(5, 24);
            this.m_label.Margin = new System.Windows.Forms.Padding(0);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(196, 18);
            this.m_label.TabIndex = 2;
            //
            // m_numberPicker
            //
            this.m_numberPicker.Location = new System.Drawing.Point(5, 0);
            this.m_numberPicker.Maximum = new decimal(new int[] {
            366,
            0,
            0,
            0});
            this.m_numberPicker.Name = "m_numberPicker";
            this.m_numberPicker.Size = new System.Drawing.Size(36, 20);
            this.m_numberPicker.TabIndex = 4;
            this.m_numberPicker.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.m_numberPicker.ValueChanged += new System.EventHandler(this.DateType_XValueChanged);
            //
            // m_dateTypeCombo
            //
            this.m_dateTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_dateTypeCombo.FormattingEnabled = true;
            this.m_dateTypeCombo.Location = new System.Drawing.Point(45, 0);
            this.m_dateTypeCombo.Name = "m_dateTypeCombo";
            this.m_dateTypeCombo.Size = new System.Drawing.Size(158, 21);
            this.m_dateTypeCombo.TabIndex = 3;
            this.m_dateTypeCombo.SelectedIndexChanged += new System.EventHandler(this.DateType_TextChanged);
            //
            // m_dateTypeLabel
            //
            this.m_dateTypeLabel.Location = new System.Drawing.Point(46, 2);
            this.m_dateTypeLabel.Margin = new System.Windows.Forms.Padding(0);
            this.m_dateTypeLabel.Name = "m_dateTypeLabel";
            this.m_dateTypeLabel.Size = new System.Drawing.Size(154, 18);
            this.m_dateTypeLabel.TabIndex = 5;
            //
            // m_xValueText
            //
            this.m_xValueText.Location = new System.Drawing.Point(6, 1);
            this.m_xValueText.Margin = new System.Windows.Forms.Padding(0);
            this.m_xValueText.Name = "m_xValueText";
            this.m_xValueText.Size = new System.Drawing.Size(20, 18);
            this.m_xValueText.TabIndex = 6;
            //
            // DateTimeConditionEditor
            //
            this.Controls.Add(this.m_xValueText);
            this.Controls.Add(this.m_dateTypeLabel);
            this.Controls.Add(this.m_numberPicker);
            this.Controls.Add(this.m_dateTypeCombo);
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_levelEditor);
            this.Controls.Add(this.m_picker);
            this.Name = "DateTimeConditionEditor";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(208, 70);
            ((System.ComponentModel.ISupportInitialize)(this.m_numberPicker)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// T must have a parameterless constructor so that CreateCondition can create a fresh condition
    /// each time.
    /// </summary>
    internal abstract class DateTimeConditionEditor<T> : DateTimeConditionEditor where T : TypedTreeFieldFilteringCondition<VariableDateTime>, new() {
        protected sealed override ITreeFieldFilteringCondition CreateCondition() {
            // Each call builds a new condition from the current DataField and Value. Level is
            // copied only when T also implements IDateTimeFilteringCondition; otherwise it is
            // dropped.
            var cond = new T { DataField = DataField, Value = Value };
            var cond2 = cond as IDateTimeFilteringCondition;
            if (cond2 != null) {
                cond2.Level = Level;
            }
            return cond;
        }
    }
}
