/*
 * A single-line rich text editor that offers macro names when '{' is typed: a drop-down list pops
 * up under the caret and takes the keyboard. Keys pressed in the list are copied into the text
 * after the brace and into a buffer, and the first item starting with that buffer (ignoring case)
 * is selected. Enter, double-click or '}' finishes the macro with a closing brace. After every
 * text change, each brace span is redrawn in KeyFont. The control's own TextChanged is held back
 * while the list is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Data
{
    public class MacroEditUserControl : UserControl
    {
        /// <summary>
        /// Index of the '{' that opened the list; the typed buffer starts at m_currentStart + 1.
        /// </summary>
        private int m_currentStart;

        /// <summary>
        /// Characters typed while the list is open, mirrored into the text right after the brace.
        /// </summary>
        private string m_currentBuffer;

        private List<string> m_macros;

        /// <summary>
        /// The setter copies the collection, but the getter returns the live list, which is sorted
        /// in place each time the list opens.
        /// </summary>
        public ICollection<string> Macros
        {
            get
            {
                return m_macros;
            }
            set
            {
                m_macros = new List<string>(value);
            }
        }

        /// <summary>
        /// Hides Control.Text so reads and writes go straight to the rich text box.
        /// </summary>
        public new string Text
        {
            get
            {
                return m_richTextBox.Text;
            }
            set
            {
                m_richTextBox.Text = value;
            }
        }

        public bool IsDropDownVisible
        {
            get
            {
                return m_dropDownStrip.Visible;
            }
        }

        private ListBox m_listBoxMacros;

        private ToolStripDropDown m_dropDownStrip;

        private IContainer components;

        private RichTextBox m_richTextBox;

        /// <summary>
        /// Font for brace spans; if it is null when formatting runs, it is built from the box font
        /// with bold toggled.
        /// </summary>
        public Font KeyFont { get; set; }

        /// <summary>
        /// The list box sits in a ToolStripDropDown host with no margin or padding, so it can pop
        /// up outside the control's bounds.
        /// </summary>
        public MacroEditUserControl()
        {
            this.InitializeComponent();
            m_currentBuffer = string.Empty;
            m_macros = new List<string>();
            m_listBoxMacros = new ListBox();
            m_listBoxMacros.Name = "m_listBoxMacros";
            m_listBoxMacros.Size = new Size(200, 200);
            m_listBoxMacros.Visible = false;
            m_listBoxMacros.FormattingEnabled = true;
            m_listBoxMacros.KeyPress += ListBoxMacros_KeyPress;
            m_listBoxMacros.DoubleClick += ListBoxMacros_DoubleClick;
            m_dropDownStrip = new ToolStripDropDown();
            ToolStripControlHost tscHost = new ToolStripControlHost(m_listBoxMacros);
            tscHost.Margin = Padding.Empty;
            tscHost.Padding = Padding.Empty;
            m_dropDownStrip.Items.Add(tscHost);
        }

        private void ListBoxMacros_DoubleClick(object sender, EventArgs e)
        {
            if (m_listBoxMacros.SelectedItem != null)
            {
                m_dropDownStrip.Hide();
                // Replaces the typed buffer with the chosen name plus '}'. Example: brace at 5 and
                // buffer "ab" selects indexes 6 and 7, which become "abc}".
                m_richTextBox.Select(m_currentStart + 1, m_currentBuffer.Length);
                m_richTextBox.SelectedText = m_listBoxMacros.SelectedItem.ToString() + '}';
                m_currentBuffer = string.Empty;
            }
        }

        private void ListBoxMacros_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '}' keeps the literal buffer even when no item matches it.
            if (e.KeyChar == '}')
            {
                m_dropDownStrip.Hide();
                m_richTextBox.Select(m_currentStart + 1, m_currentBuffer.Length);
                m_richTextBox.SelectedText = m_currentBuffer + '}';
                m_currentBuffer = string.Empty;
                return;
            }
            if (e.KeyChar == '\r' && m_listBoxMacros.SelectedItem != null)
            {
                m_dropDownStrip.Hide();
                m_richTextBox.Select(m_currentStart + 1, m_currentBuffer.Length);
                m_richTextBox.SelectedText = m_listBoxMacros.SelectedItem.ToString() + '}';
                m_currentBuffer = string.Empty;
                return;
            }
            // Index m_currentStart + buffer length is the last buffer character, or the '{' itself
            // when the buffer is empty. Assigning Text moves the caret, so its old position is
            // saved first. Removing the brace closes the list, and TextChanged is raised again
            // once the list is hidden.
            if (e.KeyChar == '\b')
            {
                var selStart = m_richTextBox.SelectionStart;
                m_richTextBox.Text = m_richTextBox.Text.Remove(m_currentStart + m_currentBuffer.Length, 1);
                if (m_currentBuffer.Length > 0)
                {
                    m_currentBuffer = m_currentBuffer.Remove(m_currentBuffer.Length - 1);
                    m_richTextBox.SelectionStart = selStart - 1;
                }
                else
                {
                    m_dropDownStrip.Hide();
                    OnTextChanged(EventArgs.Empty);
                    return;
                }
            }
            else
            {
                // Any other key is inserted at the caret and added to the buffer.
                var newChar = e.KeyChar.ToString();
                m_richTextBox.SelectedText = newChar;
                m_currentBuffer += newChar;
            }
            // Items are in ordinal order, so this selects the first such match; with no match the
            // selection is cleared. Handled stops the list box from acting on the key itself.
            object foundItem = null;
            string mcr;
            foreach (object item in m_listBoxMacros.Items)
            {
                mcr = item.ToString();
                if (mcr.StartsWith(m_currentBuffer, true, null))
                {
                    foundItem = item;
                    break;
                }
            }
            m_listBoxMacros.SelectedItem = foundItem;
            e.Handled = true;
        }

        private void RichTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPress comes before the brace is inserted, so SelectionStart is where the brace
            // will land; the brace itself is inserted normally.
            if (e.KeyChar == '{')
            {
                m_currentStart = m_richTextBox.SelectionStart;
                m_macros.Sort(StringComparer.Ordinal);
                m_listBoxMacros.Items.Clear();
                m_listBoxMacros.Items.AddRange(m_macros.ToArray());
                ShowDropDown();
            }
        }

        private void RichTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateTextFormat();
            OnTextChanged(EventArgs.Empty);
        }

        private void UpdateTextFormat()
        {
            // Unhooked so the selection and font changes below cannot re-enter this handler; it is
            // re-hooked at the end.
            m_richTextBox.TextChanged -= RichTextBox_TextChanged;
            if (m_richTextBox.Font == null)
            {
                m_richTextBox.Font = m_richTextBox.SelectionFont;
            }
            if (KeyFont == null)
            {
                KeyFont = new Font(m_richTextBox.Font, m_richTextBox.Font.Bold ? FontStyle.Regular : FontStyle.Bold);
            }
            var selStart = m_richTextBox.SelectionStart;
            m_richTextBox.SelectionStart = 0;
            // The whole text is reset to the base font before the brace spans are reapplied.
            m_richTextBox.SelectionLength = m_richTextBox.Text.Length;
            m_richTextBox.SelectionFont = m_richTextBox.Font;
            int findIndex = m_richTextBox.Find("{", 0, RichTextBoxFinds.None);
            while (findIndex >= 0 && findIndex < m_richTextBox.Text.Length)
            {
                // An unclosed brace runs to the end: in "a{bc", the span is index 1 to 3.
                var closeBracket = m_richTextBox.Find("}", findIndex, RichTextBoxFinds.None);
                if (closeBracket < 0)
                {
                    closeBracket = m_richTextBox.Text.Length - 1;
                }
                m_richTextBox.SelectionStart = findIndex;
                m_richTextBox.SelectionLength = closeBracket - findIndex + 1;
                m_richTextBox.SelectionFont = KeyFont;
                var prevIndex = findIndex;
                // The search resumes after the current brace; the index check ends the loop if
                // Find does not move forward.
                findIndex = m_richTextBox.Find("{", findIndex + 1, RichTextBoxFinds.None);
                if (findIndex <= prevIndex)
                {
                    break;
                }
            }
            // Restores the caret with an empty selection in the base font, so new typing is not in
            // KeyFont.
            m_richTextBox.SelectionStart = selStart;
            m_richTextBox.SelectionLength = 0;
            m_richTextBox.SelectionFont = m_richTextBox.Font;
            m_richTextBox.TextChanged += RichTextBox_TextChanged;
            Refresh();
        }

        private void ShowDropDown()
        {
            // Caret position plus the box height puts the list below the line. Focus moves to the
            // list, so later keys reach ListBoxMacros_KeyPress.
            var pos = m_richTextBox.GetPositionFromCharIndex(m_richTextBox.SelectionStart);
            pos.Y += m_richTextBox.Height;
            m_dropDownStrip.Show(m_richTextBox, pos);
            m_listBoxMacros.Focus();
        }

        /// <summary>
        /// The null check matters because InitializeComponent sets Text before m_dropDownStrip
        /// exists.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (m_dropDownStrip == null || !m_dropDownStrip.Visible)
            {
                base.OnTextChanged(e);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                UpdateTextFormat();
            }
        }

        /// <summary>
        /// Hiding and showing again places the list at the caret's current position.
        /// </summary>
        public void UpdateLocation()
        {
            if (IsDropDownVisible)
            {
                m_dropDownStrip.Hide();
                ShowDropDown();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A borderless, single-line box fills the control, and the control draws the border.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_richTextBox = new RichTextBox();
            this.SuspendLayout();
            this.m_richTextBox.BorderStyle = BorderStyle.None;
            this.m_richTextBox.Dock = DockStyle.Fill;
            this.m_richTextBox.Location = new Point(0, 0);
            this.m_richTextBox.Multiline = false;
            this.m_richTextBox.Name = "m_richTextBox";
            this.m_richTextBox.Size = new Size(98, 18);
            this.m_richTextBox.TabIndex = 0;
            this.m_richTextBox.Text = "";
            this.m_richTextBox.TextChanged += RichTextBox_TextChanged;
            this.m_richTextBox.KeyPress += RichTextBox_KeyPress;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.m_richTextBox);
            this.Name = "MacroEditUserControl";
            this.Size = new Size(98, 18);
            this.ResumeLayout(false);
        }
    }
}
