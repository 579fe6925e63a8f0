/*
 * Shows a text condition value as a label that turns into a TextBox when the pointer enters it,
 * and back into the label when the pointer leaves or the box loses focus. While the value is empty
 * the box stays visible instead of showing a blank label. Each text change updates the label and
 * raises ConditionChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SysaVo.WinForms.Data.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class StringConditionEditor : ConditionEditorBase
    {
        private IContainer components;
        private TextBox m_textBox;
        private Label m_label;

        internal StringConditionEditor()
            : base()
        {
            InitializeComponent();

            // The text is still empty here, so the box is shown and the label is hidden.
            this.ShowLabel();
            this.m_label.MouseEnter += new EventHandler(this.Label_MouseEnter);
            this.m_textBox.MouseLeave += new EventHandler(this.TextBox_MouseLeave);
            this.m_textBox.LostFocus += new EventHandler(this.TextBox_LostFocus);
        }

        private void ShowLabel()
        {
            // An empty or null value keeps the box visible, so there is always something to click.
            m_textBox.Visible = string.IsNullOrEmpty(this.Value);
            m_label.Visible = !m_textBox.Visible;
        }

        private void ShowTextBox()
        {
            m_label.Visible = false;
            m_textBox.Visible = true;
            m_textBox.Focus();
            // Places the caret after the last character instead of selecting the whole text.
            m_textBox.SelectionStart = m_textBox.Text.Length;
        }

        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            this.ShowLabel();
        }

        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            this.ShowLabel();
            // Focusing the label pulls focus off the box, which also triggers TextBox_LostFocus.
            m_label.Focus();
        }

        private void Label_MouseEnter(object sender, EventArgs e)
        {
            this.ShowTextBox();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The base event is raised before the editor checks whether the pointer has left the
            // shrunken inner area.
            base.OnMouseLeave(e);

            Rectangle r = this.DisplayRectangle;
            r.Inflate(-3, -3);

            if (!r.Contains(this.PointToClient(Control.MousePosition)))
            {
                ShowLabel();
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Runs for both typed and programmatic changes, because the Value setter assigns the
            // box's Text.
            m_label.Text = this.Value;
            this.OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.m_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_textBox
            // 
            this.m_textBox.Location = new System.Drawing.Point(1, 1);
            this.m_textBox.Margin = new System.Windows.Forms.Padding(0);
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.Size = new System.Drawing.Size(118, 20);
            this.m_textBox.TabIndex = 0;
            this.m_textBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // m_label
            // 
            this.m_label.Location = new System.Drawing.Point(4, 3);
            this.m_label.Margin = new System.Windows.Forms.Padding(0);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(112, 16);
            this.m_label.TabIndex = 1;
            // 
            // StringConditionEditor
            // 
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_textBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "StringConditionEditor";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(120, 22);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public string Value
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        protected override void CopyValuesProtected(ConditionEditorBase editor)
        {
            StringConditionEditor we = editor as StringConditionEditor;
            if (we != null)
                this.Value = we.Value;
        }
    }
}
