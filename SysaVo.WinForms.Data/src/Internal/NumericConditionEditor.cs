/*
 * Shows a numeric condition value as a plain label that swaps to a NumericUpDown while the pointer
 * is over it, and swaps back when the pointer leaves or focus is lost. Typed text is parsed into
 * the spinner's Value, and the label mirrors the formatted text. Each change to Value raises
 * ConditionChanged. The spinner's decimal places come from the bound field's Precision, and Value
 * is exposed as a double.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SysaVo.WinForms.Data.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class NumericConditionEditor : ConditionEditorBase
    {
        private IContainer components;
        private NumericUpDown m_upDown;
        private Label m_label;

        internal NumericConditionEditor()
            : base()
        {
            InitializeComponent();

            // Widen the range to the full decimal span so that any parsable number can be assigned
            // without being rejected as out of range.
            m_upDown.Maximum = decimal.MaxValue;
            m_upDown.Minimum = decimal.MinValue;
            m_upDown.Visible = false;

            // Start the label with the spinner's formatted text, because the label is what is
            // visible until the pointer enters it.
            m_label.Text = m_upDown.Text;

            this.m_label.MouseEnter += new EventHandler(this.Label_MouseEnter);
            this.m_upDown.MouseLeave += new EventHandler(this.UpDown_MouseLeave);

            m_upDown.TextChanged += new EventHandler(this.UpDown_TextChanged);
            m_upDown.LostFocus += new EventHandler(this.UpDown_LostFocus);
        }

        void UpDown_LostFocus(object sender, EventArgs e)
        {
            // Shrinking the bounds by 3 pixels on each side makes a pointer on the border count as
            // outside: a 118x20 area becomes 112x14, starting at (3,3).
            Rectangle r = m_upDown.DisplayRectangle;
            r.Inflate(-3, -3);

            if (!r.Contains(m_upDown.PointToClient(Control.MousePosition)))
            {
                m_upDown.Visible = false;
                m_label.Visible = true;
            }
        }

        void UpDown_TextChanged(object sender, EventArgs e)
        {
            // Text that decimal.Parse rejects, or a value the spinner refuses, throws and is
            // swallowed here, so Value and the label keep their last good state while typing.
            try
            {
                decimal d = decimal.Parse(m_upDown.Text);
                m_upDown.Value = d;
                m_label.Text = m_upDown.Text;
            }
            catch { }
        }

        private void UpDown_MouseLeave(object sender, EventArgs e)
        {
            Rectangle r = m_upDown.DisplayRectangle;
            r.Inflate(-3, -3);

            if (!r.Contains(m_upDown.PointToClient(Control.MousePosition)))
            {
                m_upDown.Visible = false;
                m_label.Visible = true;
                // Moving focus to the label takes it away from the spinner, so LostFocus also
                // fires.
                m_label.Focus();
            }
        }

        private void Label_MouseEnter(object sender, EventArgs e)
        {
            m_label.Visible = false;
            m_upDown.Visible = true;
            m_upDown.Focus();
        }

        private void UpDown_ValueChanged(object sender, EventArgs e)
        {
            // Fires on every change to Value, including changes from typed text, from the Value
            // setter and from CopyValuesProtected.
            this.OnConditionChanged(ConditionChangedEventArgs.Empty);
        }

        /// <summary>
        /// Raises the MouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            Rectangle r = this.DisplayRectangle;
            r.Inflate(-3, -3);

            if (!r.Contains(this.PointToClient(Control.MousePosition)))
            {
                m_label.Visible = true;
                m_upDown.Visible = false;
            }

            base.OnMouseLeave(e);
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
            this.m_label = new System.Windows.Forms.Label();
            this.m_upDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.m_upDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_label
            // 
            this.m_label.Location = new System.Drawing.Point(5, 4);
            this.m_label.Margin = new System.Windows.Forms.Padding(0);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(110, 14);
            this.m_label.TabIndex = 1;
            // 
            // m_upDown
            // 
            this.m_upDown.Location = new System.Drawing.Point(2, 2);
            this.m_upDown.Margin = new System.Windows.Forms.Padding(0);
            this.m_upDown.Name = "m_upDown";
            this.m_upDown.Size = new System.Drawing.Size(118, 20);
            this.m_upDown.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_upDown.TabIndex = 0;
            this.m_upDown.ValueChanged += new System.EventHandler(this.UpDown_ValueChanged);
            // 
            // NumericConditionEditor
            // 
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_upDown);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NumericConditionEditor";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(124, 30);
            ((System.ComponentModel.ISupportInitialize)(this.m_upDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public double Value
        {
            // Conversion goes through decimal, so a double that is NaN, infinite or outside
            // decimal's range throws OverflowException in the setter.
            get { return (double)m_upDown.Value; }
            set { m_upDown.Value = (decimal)value; }
        }

        protected override void DataFieldSet()
        {
            base.DataFieldSet();

            // Requires DataField to be a NumericDataField; any other type makes the cast throw.
            m_upDown.DecimalPlaces = ((NumericDataField)this.DataField).Precision;
        }

        protected override void CopyValuesProtected(ConditionEditorBase editor)
        {
            // A null editor or one of another kind leaves this value unchanged.
            NumericConditionEditor ne = editor as NumericConditionEditor;
            if (ne != null)
                this.Value = ne.Value;
        }
    }
}
