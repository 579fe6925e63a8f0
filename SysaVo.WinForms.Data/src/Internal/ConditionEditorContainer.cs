/*
 * Lets the user pick a filtering condition type for one data field from a drop-down, edit its
 * value in the matching editor and toggle a mandatory flag. Assigning DataField fills the
 * drop-down with the editors made from the field's factories and requests the first one as
 * current; each selection change swaps the visible editor, carries values over from the previous
 * one and refreshes one shared condition container. Editor edits, type switches and mandatory
 * toggles are all reported through ConditionChanged, while m_settingCondition holds back value
 * copying and most notifications during an external Condition assignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;

namespace SysaVo.WinForms.Data.Internal {
	/// <summary>
	/// Container for ConditionEditorBase objects
	/// </summary>
	[ToolboxItem(false)]
	public partial class ConditionEditorContainer : UserControl {
		/// <summary>
		/// Creates new instance
		/// </summary>
		public ConditionEditorContainer() {
			// InitializeComponent has to run first, because Initialize places the checkbox and
			// drop-down inside the designer panels and sizes them from those panels.
			InitializeComponent();
			Initialize();
		}

		#region Properties

		/// <summary>
		/// Gets text editors
		/// </summary>
		private List<ConditionEditorBase> Editors {
			get {
				// The list is built once, on first access, from DataField.ConditionEditorList, so
				// DataField must already be set; later DataField assignments reuse the same
				// editors.
				if (m_editors == null) {
					IList<IFilteringConditionEditorFactory> fl = DataField.ConditionEditorList;
					m_editors = new List<ConditionEditorBase>(fl.Count);
					ConditionEditorBase result;
					foreach (IFilteringConditionEditorFactory factory in DataField.ConditionEditorList) {
						result = factory.CreateEditor(DataField);
						// DataFieldSet removes and re-adds this same handler, so each editor ends
						// up subscribed once.
						result.ConditionChanged += editor_ConditionChanged;
						m_editors.Add(result);
					}
				}
				return m_editors;
			}
		}

		/// <summary>
		/// Gets condition
		/// </summary>
		protected ITreeFieldFilteringCondition ConditionProtected {
			get { return CurrentEditor.Condition; }
		}

		/// <summary>
		/// Gets/sets mandatorynessof filtering of current column
		/// </summary>
		public Boolean Mandatory {
			get { return m_mandatoryCheckBox.Checked; }
			set {
				// Comparing first avoids a redundant CheckedChanged, whose handler also updates
				// the checkbox image and, outside a Condition assignment, writes the editor and
				// raises ConditionChanged.
				if (m_mandatoryCheckBox.Checked != value) {
					m_mandatoryCheckBox.Checked = m_currentEditor.Mandatory = value;
				}
			}
		}

		/// <summary>
		/// Gets whether filtering must be conducted after exact condition change or after explicit request
		/// </summary>
		public Boolean Immediate {
			get { return CurrentEditor.Immediate; }
		}

		/// <summary>
		/// Gets and sets condition
		/// </summary>
		public TreeFieldFilteringConditionContainer Condition {
			get {
				// The same container instance is returned on every call and refreshed with the
				// current editor's condition, which is null before any editor has been selected.
				ITreeFieldFilteringCondition condition = CurrentEditor == null ? null : CurrentEditor.Condition;
				if (m_conditionContainer == null) {
					m_conditionContainer = new TreeFieldFilteringConditionContainer();
				}
				m_conditionContainer.Condition = condition;
				return m_conditionContainer;
			}
			internal set {
				// The flag stays set for the whole assignment, so the editor switch keeps the
				// values that SetCondition just loaded and the selection and mandatory handlers
				// raise no events; CurrentEditor raises a single ConditionChanged instead.
				m_settingCondition = true;
				m_conditionContainer = value;
				// The DataField setter runs DataFieldSet, which skips its automatic first
				// selection while the flag is set.
				DataField = value.DataField;
				for (Int32 i = 0; i < Editors.Count; i++) {
					ConditionEditorBase editor = Editors[i];
					// The first editor that accepts the condition becomes selected, for example a
					// BooleanEqualEditor for an EqualFilteringCondition<bool>; if no editor
					// accepts it, the selection stays as it was.
					if (editor.SetCondition(value.Condition)) {
						m_dropDownConditionType.SelectedIndex = i;
						// Brings the checkbox in line with the mandatory state of the newly
						// selected editor.
						Mandatory = m_currentEditor.Mandatory;
						break;
					}
				}
				m_settingCondition = false;
			}
		}
		#endregion

		#region Data Field and columns setup

		/// <summary>
		/// Gets/sets data field
		/// </summary>
		public DataField DataField {
			get { return m_field; }
			set {
				m_field = value;
				DataFieldSet();
			}
		}

		private void editor_ConditionChanged(System.Object sender, ConditionChangedEventArgs args) {
			// Hidden editors are subscribed too, but the container always takes the condition of
			// the current editor, whichever editor raised the change.
			if (CurrentEditor != null) {
				if (m_conditionContainer == null) {
					m_conditionContainer = new TreeFieldFilteringConditionContainer();
				}
				m_conditionContainer.Condition = CurrentEditor.Condition;
				OnConditionChanged(args);
			}
		}
		#endregion

		#region Private routines
		#region Properties
		/// <summary>
		/// Gets/sets current control flags editor
		/// </summary>
		private ConditionEditorBase CurrentEditor {
			get { return m_currentEditor; }
			set {
				// When the user switches editors, the new one takes the values and the mandatory
				// state of the old one; on the very first selection the checkbox is synced from
				// the editor instead.
				if (value != m_currentEditor) {
					SuspendLayout();
					ConditionEditorBase oldEditor = m_currentEditor;
					m_currentEditor = value;

					if (oldEditor != null) {
						oldEditor.Visible = false;
						if (!m_settingCondition) {
							value.CopyValues(oldEditor);
							value.Mandatory = oldEditor.Mandatory;
						}
					} else {
						Mandatory = value.Mandatory;
					}
					m_currentEditor.Visible = true;
					// The editor host follows the height of the chosen editor, which lets editors
					// of different sizes fit.
					m_editorContainer.Height = m_currentEditor.Height;
					if (m_conditionContainer == null) {
						m_conditionContainer = new TreeFieldFilteringConditionContainer();
					}
					if (!m_settingCondition) {
						m_conditionContainer.Condition = m_currentEditor.Condition;
					}
					ResumeLayout(true);
					// Outside a Condition assignment the drop-down handler raises the event, so it
					// is raised here only in the other case, which keeps it to one event per
					// switch.
					if (m_settingCondition) {
						OnConditionChanged(ConditionChangedEventArgs.Empty);
					}
				}
			}
		}
		#endregion

		#region Event handling
		/// <summary>
		/// Sets colors
		/// </summary>
		/// <param name="e"></param>
		protected override void OnParentChanged(System.EventArgs e) {
			base.OnParentChanged(e);
			SetColors();
		}

		/// <summary>
		/// Sets colors
		/// </summary>
		/// <param name="e"></param>
		protected override void OnParentBackColorChanged(System.EventArgs e) {
			base.OnParentBackColorChanged(e);
			SetColors();
		}

		/// <summary>
		/// Matches the checkbox and drop-down backgrounds to this control, which takes its back
		/// color from the parent when there is one, so that only hover borders stand out.
		/// </summary>
		void SetColors() {
			if (Parent != null) {
				BackColor = Parent.BackColor;
			}
			m_mandatoryCheckBox.BackColor = BackColor;
			m_mandatoryCheckBox.CheckedMouseDownBackColor = m_mandatoryCheckBox.CheckedMouseOverBackColor = BackColor;
			m_mandatoryCheckBox.UnCheckedMouseOverBackColor = m_mandatoryCheckBox.UnCheckedMouseDownBackColor = BackColor;
			m_mandatoryCheckBox.UnCheckedBackColor = m_mandatoryCheckBox.CheckedBackColor = BackColor;
			m_mandatoryCheckBox.CheckedBorderColor = m_mandatoryCheckBox.UnCheckedBorderColor = BackColor;
			m_mandatoryCheckBox.CheckedMouseOverBorderColor = m_mandatoryCheckBox.UnCheckedMouseOverBorderColor = MenuColors.MenuBorderSeparatorLight;
			m_mandatoryCheckBox.CheckedMouseOverBorderColor = m_mandatoryCheckBox.UnCheckedMouseOverBorderColor = ControlStyleUtils.BorderHoverColor;
			m_dropDownConditionType.BackColor = BackColor;
			m_dropDownConditionType.FlatAppearance.MouseOverBackColor = BackColor;
		}

		#region Initialization
		/// <summary>
		/// Initializes control to show newly installed skin styles, just inserted rows etc
		/// </summary>
		private void Initialize() {
			// mandatory check box
			ImageList il = new ImageList();
			il.ColorDepth = ColorDepth.Depth32Bit;
			// The Mandatory image is split into frames; ImageIndexMandatory and
			// ImageIndexNotMandatory pick the frames for the checked and unchecked states.
			il.Images.AddStrip(Resources.Mandatory);
			m_mandatoryCheckBox = new ImageTextCheckBox();
			m_mandatoryCheckBox.ImageList = il;
			m_mandatoryCheckBox.ImageIndex = ImageIndexNotMandatory;
			m_mandatoryCheckBox.AutoCheck = true;
			m_mandatoryCheckBox.AutoSize = true;
			m_mandatoryCheckBox.TextImageRelation = TextImageRelation.Overlay;
			m_mandatoryCheckBox.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			m_mandatoryPanel.Controls.Add(m_mandatoryCheckBox);
			m_mandatoryPanel.Size = m_mandatoryCheckBox.Size;
			m_mandatoryCheckBox.CheckedChanged += MandatoryCheckBox_CheckedChanged;
			m_dropDownConditionType = new DropDownImageButton();
			m_dropDownConditionType.AlwaysPaintBorderAndArrow = false;
			// Any back color change on the drop-down is reset to the container's color, keeping it
			// blended.
			m_dropDownConditionType.BackColorChanged += ( sender, args ) => { m_dropDownConditionType.BackColor = BackColor; };
			m_conditionTypePanel.Controls.Add(m_dropDownConditionType);
			m_dropDownConditionType.Size = m_conditionTypePanel.Size;
			SetColors();
		}

		private void InitializeMembers() {
			// With a single condition type there is nothing to choose, so the drop-down is
			// disabled.
			Boolean enabled = Editors.Count > 1;
			m_dropDownConditionType.Enabled = enabled;
			if (m_dropDownConditionType.Items.Count == 0) {
				foreach (ConditionEditorBase editor in Editors) {
					m_dropDownConditionType.Items.Add(
						new DropDownButtonOption() {
							Value = editor,
							Text = editor.DisplayString
						}
					);
				}
			}
			// Removing before adding keeps exactly one subscription when DataField is assigned
			// repeatedly.
			m_dropDownConditionType.SelectedValueChanged -= ConditionModeComboSelectedIndexChanged;
			m_dropDownConditionType.SelectedValueChanged += ConditionModeComboSelectedIndexChanged;
		}
		#endregion
		#region Controls events handling
		private void ConditionModeComboSelectedIndexChanged(object sender, System.EventArgs args) {
			ConditionEditorBase editor = m_dropDownConditionType.SelectedValue as ConditionEditorBase;
			if (editor != null) {
				CurrentEditor = editor;
			}
			// Raised even when the selected value is not an editor, but never during a Condition
			// assignment.
			if (!m_settingCondition) {
				OnConditionChanged(ConditionChangedEventArgs.Empty);
			}
		}

		private void MandatoryCheckBox_CheckedChanged(object sender, System.EventArgs e) {
			// The image is updated even during a Condition assignment, so the display always
			// matches the checked state.
			m_mandatoryCheckBox.ImageIndex = m_mandatoryCheckBox.Checked ? ImageIndexMandatory : ImageIndexNotMandatory;
			if (!m_settingCondition) {
				m_currentEditor.Mandatory = m_mandatoryCheckBox.Checked;
				OnConditionChanged(ConditionChangedEventArgs.Empty);
			}
		}
		#endregion

		#region virtual invokers of events
		/// <summary>
		/// Calls condition changed event
		/// </summary>
		/// <param name="args">object that contains event arguments</param>
		protected virtual void OnConditionChanged(ConditionChangedEventArgs args) {
			// Copying the delegate to a local first means a handler removed between the check and
			// the call can't cause a null invocation.
			ConditionChangedEventHandler handler = ConditionChanged;
			if (handler != null) {
				handler(this, args);
			}
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Handles new data field values
		/// </summary>
		protected void DataFieldSet() {
			InitializeMembers();
			for (Int32 i = 0; i < Editors.Count; i++) {
				ConditionEditorBase editor = Editors[i];
				editor.Visible = false;
				editor.ConditionChanged -= editor_ConditionChanged;
				editor.ConditionChanged += editor_ConditionChanged;
				editor.Margin = new Padding(0);
				m_editorContainer.Controls.Add(editor);
				// Requests the first editor as current only when none is selected yet and no
				// Condition assignment is in progress.
				if (CurrentEditor == null && !m_settingCondition) {
					m_dropDownConditionType.SelectedIndex = i;
				}
			}
		}
		#endregion
		#endregion
		#endregion

		#region Events
		/// <summary>Occurs when condition is changed</summary>
		public event ConditionChangedEventHandler ConditionChanged;

		#endregion

		#region Fields
		private List<ConditionEditorBase> m_editors;
		private ConditionEditorBase m_currentEditor;
		private TreeFieldFilteringConditionContainer m_conditionContainer;
		private DataField m_field;
		private bool m_settingCondition;
		/// <summary>
		/// Frame indexes into the strip loaded from Resources.Mandatory.
		/// </summary>
		private const int ImageIndexMandatory = 1;
		private const int ImageIndexNotMandatory = 3;
		ImageTextCheckBox m_mandatoryCheckBox;
		DropDownImageButton m_dropDownConditionType;
		#endregion
	}
}
