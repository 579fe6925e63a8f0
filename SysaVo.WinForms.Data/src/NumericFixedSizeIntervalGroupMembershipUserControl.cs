/*
 * Shows a fixed-size interval grouping in two number boxes and copies each later edit back into
 * it. Setting GroupMembership stores the grouping in the base class, casts it, fills the origin
 * and size boxes, and only then attaches handlers that write each box's value to Origin or Size as
 * a double. The size box's decimal places follow the numeric field's Precision. The origin box
 * keeps the default minimum of 0, and the size box's minimum is set to 1 in InitializeComponent.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Edits the origin and size of a FixedSizeIntervalGrouping. Each change is written straight
    /// back to the grouping.
    /// </summary>
    internal class NumericFixedSizeIntervalGroupMembershipUserControl : GroupMembershipUserControl
    {
        private IContainer components;

        private Label m_labelOrigin;

        private Label m_labelSize;

        private NumericUpDown m_numericUpDownOrigin;

        private NumericUpDown m_numericUpDownSize;

        public NumericFixedSizeIntervalGroupMembershipUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reading returns what the base class stores. All the loading and wiring happens in the
        /// setter.
        /// </summary>
        public override DataField.IGroupMembership GroupMembership
        {
            get
            {
                return base.GroupMembership;
            }
            set
            {
                base.GroupMembership = value;
                // A grouping of any other type throws here. Origin must be at least 0 and Size at
                // least 1, or setting the boxes below throws.
                NumericDataField.FixedSizeIntervalGrouping fgroup = (NumericDataField.FixedSizeIntervalGrouping)value;
                m_labelOrigin.Text = Resources.UIGroupingOrigin;
                m_numericUpDownOrigin.Value = (decimal)fgroup.Origin;
                // Each value is loaded before its handler is attached, so loading does not write
                // back to the grouping.
                m_numericUpDownOrigin.ValueChanged += delegate (object sender, System.EventArgs args)
                {
                    // The handler writes to the grouping captured when the setter ran, converting
                    // the box's decimal to double.
                    fgroup.Origin = (double)m_numericUpDownOrigin.Value;
                };
                m_labelSize.Text = Resources.UIGroupingSize;
                m_numericUpDownSize.Value = (decimal)fgroup.Size;
                m_numericUpDownSize.ValueChanged += delegate (object sender, System.EventArgs args)
                {
                    fgroup.Size = (double)m_numericUpDownSize.Value;
                };
                // The size box shows as many decimals as the field's Precision.
                m_numericUpDownSize.DecimalPlaces = ((NumericDataField)fgroup.DataField).Precision;
            }
        }

        /// <summary>
        /// Disposes the designer container, if there is one, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The size box has a minimum and a starting value of 1, so interval sizes below 1 cannot
        /// be entered.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelOrigin = new Label();
            this.m_labelSize = new Label();
            this.m_numericUpDownOrigin = new NumericUpDown();
            this.m_numericUpDownSize = new NumericUpDown();
            ((ISupportInitialize)this.m_numericUpDownOrigin).BeginInit();
            ((ISupportInitialize)this.m_numericUpDownSize).BeginInit();
            this.SuspendLayout();
            this.m_labelOrigin.AutoSize = true;
            this.m_labelOrigin.Location = new Point(4, 33);
            this.m_labelOrigin.Name = "m_labelOrigin";
            this.m_labelOrigin.Size = new Size(35, 13);
            this.m_labelOrigin.TabIndex = 2;
            this.m_labelOrigin.Text = "label1";
            this.m_labelSize.AutoSize = true;
            this.m_labelSize.Location = new Point(4, 62);
            this.m_labelSize.Name = "m_labelSize";
            this.m_labelSize.Size = new Size(35, 13);
            this.m_labelSize.TabIndex = 3;
            this.m_labelSize.Text = "label1";
            this.m_numericUpDownOrigin.Location = new Point(106, 31);
            this.m_numericUpDownOrigin.Maximum = new decimal(new int[] { -1, -1, -1, 0 });
            this.m_numericUpDownOrigin.Name = "m_numericUpDownOrigin";
            this.m_numericUpDownOrigin.Size = new Size(160, 20);
            this.m_numericUpDownOrigin.TabIndex = 8;
            this.m_numericUpDownSize.Location = new Point(106, 62);
            this.m_numericUpDownSize.Maximum = new decimal(new int[] { -1, -1, -1, 0 });
            this.m_numericUpDownSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_numericUpDownSize.Name = "m_numericUpDownSize";
            this.m_numericUpDownSize.Size = new Size(160, 20);
            this.m_numericUpDownSize.TabIndex = 9;
            this.m_numericUpDownSize.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.Controls.Add(this.m_numericUpDownSize);
            this.Controls.Add(this.m_numericUpDownOrigin);
            this.Controls.Add(this.m_labelOrigin);
            this.Controls.Add(this.m_labelSize);
            this.Name = "NumericFixedSizeIntervalGroupMembershipUserControl";
            this.Size = new Size(1281, 667);
            this.Controls.SetChildIndex(this.m_labelSize, 0);
            this.Controls.SetChildIndex(this.m_labelOrigin, 0);
            this.Controls.SetChildIndex(this.m_numericUpDownOrigin, 0);
            this.Controls.SetChildIndex(this.m_numericUpDownSize, 0);
            ((ISupportInitialize)this.m_numericUpDownOrigin).EndInit();
            ((ISupportInitialize)this.m_numericUpDownSize).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
