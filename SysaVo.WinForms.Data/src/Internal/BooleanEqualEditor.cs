using System.ComponentModel;
using System.Windows.Forms;

namespace SysaVo.WinForms.Data.Internal {
	/// <summary>
	/// Editor for bool fields
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public partial class BooleanEqualEditor : ConditionEditorBase {

		/// <summary>
		/// Creates new instance
		/// </summary>
		public BooleanEqualEditor() {
			InitializeComponent();
			SetTexts();
			// A radio click changes the condition directly, with no separate apply step.
			Immediate = true;
		}

		#region ConditionEditorBase

		/// <summary>
		/// Gets display string
		/// </summary>
		public override string DisplayString {
			get { return Resources.FilterConditionEqual; }
		}

		/// <summary>
		/// Copies values from given editor
		/// </summary>
		/// <param name="editor">editor to copy from</param>
		protected override void CopyValuesProtected(ConditionEditorBase editor) {
			BooleanEqualEditor be = editor as BooleanEqualEditor;
			if (be != null) {
				// Only the true radio is read, so a source with neither checked copies as false;
				// both radios are set so exactly one ends up checked.
				bool value = be.m_trueRadio.Checked;
				m_trueRadio.Checked = value;
				m_falseRadio.Checked = !value;
			}
		}

		/// <summary>
		/// Creates current condition
		/// </summary>
		/// <returns>current condition</returns>
		protected override ITreeFieldFilteringCondition CreateCondition() {
			// Until either radio is checked this yields Value false.
			return new EqualFilteringCondition<bool> {
				DataField = DataField,
				Value = m_trueRadio.Checked
			};
		}

		/// <summary>
		/// Sets condition
		/// </summary>
		/// <param name="condition">condition to set</param>
		/// <returns><c>true</c> if condition matches editor, <c>false</c> otherwise</returns>
		protected override bool SetConditionProtected(ITreeFieldFilteringCondition condition) {
			EqualFilteringCondition<bool> eq = condition as EqualFilteringCondition<bool>;
			if (eq != null) {
				if (eq.Value) {
					m_trueRadio.Checked = true;
				} else {
					m_falseRadio.Checked = true;
				}
			}
			// Returning false leaves the radios untouched so the caller can try the next editor.
			return eq != null;
		}
		#endregion

		private void SetTexts() {
			m_falseRadio.Text = Resources.BooleanFilterOptionFalse;
			m_trueRadio.Text = Resources.BooleanFilterOptionTrue;
		}

		/// <summary>
		/// Changing the choice fires CheckedChanged on both radios, so one click raises
		/// ConditionChanged twice.
		/// </summary>
		private void m_trueRadio_CheckedChanged(object sender, System.EventArgs e) {
			OnConditionChanged(ConditionChangedEventArgs.Empty);
		}

		private void m_falseRadio_CheckedChanged(object sender, System.EventArgs e) {
			OnConditionChanged(ConditionChangedEventArgs.Empty);
		}
	}
}
