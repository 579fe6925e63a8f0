using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using ChartFX.WinForms.Internal.UI;
using ChartFX.WinForms.Properties;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;

namespace ChartFX.WinForms.Internal.UI
{
    partial class SortingForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            m_sortingOrderLabel = new System.Windows.Forms.Label();
            m_positionLabel = new System.Windows.Forms.Label();
            m_ascendingButton = new ImageTextCheckBox();
            m_descendingButton = new ImageTextCheckBox();
            m_moveDownButton = new ImageTextCheckBox();
            m_moveUpButton = new ImageTextCheckBox();
            m_separator = new System.Windows.Forms.Panel();
            m_contentPanel2 = new System.Windows.Forms.Panel();
            m_contentPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // m_sortingOrderLabel
            // 
            m_sortingOrderLabel.AutoSize = true;
            m_sortingOrderLabel.Location = new System.Drawing.Point(3, 63);
            m_sortingOrderLabel.Name = "m_sortingOrderLabel";
            m_sortingOrderLabel.Size = new System.Drawing.Size(104, 20);
            m_sortingOrderLabel.TabIndex = 0;
            // 
            // m_positionLabel
            // 
            m_positionLabel.AutoSize = true;
            m_positionLabel.Location = new System.Drawing.Point(3, 0);
            m_positionLabel.Name = "m_positionLabel";
            m_positionLabel.Size = new System.Drawing.Size(65, 20);
            m_positionLabel.TabIndex = 2;
            // 
            // m_ascendingButton
            // 
            m_ascendingButton.Appearance = System.Windows.Forms.Appearance.Button;
            m_ascendingButton.AutoCheck = false;
            m_ascendingButton.BackColor = System.Drawing.SystemColors.Control;
            m_ascendingButton.CheckedBackColor = SystemColors.ButtonFace;
            m_ascendingButton.CheckedBorderColor = SystemColors.MenuHighlight;
            m_ascendingButton.CheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_ascendingButton.CheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_ascendingButton.CheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_ascendingButton.CheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_ascendingButton.FlatAppearance.BorderColor = SystemColors.ButtonFace;
            m_ascendingButton.FlatAppearance.CheckedBackColor = SystemColors.ButtonFace;
            m_ascendingButton.FlatAppearance.MouseDownBackColor = SystemColors.ButtonFace;
            m_ascendingButton.FlatAppearance.MouseOverBackColor = SystemColors.ButtonFace;
            m_ascendingButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_ascendingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            m_ascendingButton.Location = new System.Drawing.Point(3, 86);
            m_ascendingButton.Name = "m_ascendingButton";
            m_ascendingButton.Size = new System.Drawing.Size(120, 30);
            m_ascendingButton.TabIndex = 0;
            m_ascendingButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_ascendingButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            m_ascendingButton.UnCheckedBackColor = SystemColors.Control;
            m_ascendingButton.UnCheckedBorderColor = SystemColors.ButtonFace;
            m_ascendingButton.UnCheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_ascendingButton.UnCheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_ascendingButton.UnCheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_ascendingButton.UnCheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_ascendingButton.UseVisualStyleBackColor = false;
            m_ascendingButton.Click += new EventHandler(OnAscendingButtonClick);
            // 
            // m_descendingButton
            // 
            m_descendingButton.Appearance = System.Windows.Forms.Appearance.Button;
            m_descendingButton.AutoCheck = false;
            m_descendingButton.BackColor = System.Drawing.SystemColors.Control;
            m_descendingButton.CheckedBackColor = SystemColors.ButtonFace;
            m_descendingButton.CheckedBorderColor = SystemColors.MenuHighlight;
            m_descendingButton.CheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_descendingButton.CheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_descendingButton.CheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_descendingButton.CheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_descendingButton.FlatAppearance.BorderColor = SystemColors.ButtonFace;
            m_descendingButton.FlatAppearance.CheckedBackColor = SystemColors.ButtonFace;
            m_descendingButton.FlatAppearance.MouseDownBackColor = SystemColors.ButtonFace;
            m_descendingButton.FlatAppearance.MouseOverBackColor = SystemColors.ButtonFace;
            m_descendingButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_descendingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            m_descendingButton.Location = new System.Drawing.Point(129, 86);
            m_descendingButton.Name = "m_descendingButton";
            m_descendingButton.Size = new System.Drawing.Size(120, 30);
            m_descendingButton.TabIndex = 1;
            m_descendingButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_descendingButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            m_descendingButton.UnCheckedBackColor = SystemColors.Control;
            m_descendingButton.UnCheckedBorderColor = SystemColors.ButtonFace;
            m_descendingButton.UnCheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_descendingButton.UnCheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_descendingButton.UnCheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_descendingButton.UnCheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_descendingButton.UseVisualStyleBackColor = false;
            m_descendingButton.Click += new EventHandler(OnDescendingButtonClick);
            // 
            // m_moveDownButton
            // 
            m_moveDownButton.Appearance = System.Windows.Forms.Appearance.Button;
            m_moveDownButton.AutoCheck = false;
            m_moveDownButton.BackColor = System.Drawing.SystemColors.Control;
            m_moveDownButton.CheckedBackColor = SystemColors.ButtonFace;
            m_moveDownButton.CheckedBorderColor = SystemColors.MenuHighlight;
            m_moveDownButton.CheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_moveDownButton.CheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_moveDownButton.CheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_moveDownButton.CheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_moveDownButton.FlatAppearance.BorderColor = SystemColors.ButtonFace;
            m_moveDownButton.FlatAppearance.CheckedBackColor = SystemColors.ButtonFace;
            m_moveDownButton.FlatAppearance.MouseDownBackColor = SystemColors.ButtonFace;
            m_moveDownButton.FlatAppearance.MouseOverBackColor = SystemColors.ButtonFace;
            m_moveDownButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_moveDownButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            m_moveDownButton.Location = new System.Drawing.Point(129, 23);
            m_moveDownButton.Name = "m_moveDownButton";
            m_moveDownButton.Size = new System.Drawing.Size(120, 30);
            m_moveDownButton.TabIndex = 2;
            m_moveDownButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_moveDownButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            m_moveDownButton.UnCheckedBackColor = SystemColors.Control;
            m_moveDownButton.UnCheckedBorderColor = SystemColors.ButtonFace;
            m_moveDownButton.UnCheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_moveDownButton.UnCheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_moveDownButton.UnCheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_moveDownButton.UnCheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_moveDownButton.UseVisualStyleBackColor = false;
            m_moveDownButton.Click += new EventHandler(OnMoveDownFieldClick);
            // 
            // m_moveUpButton
            // 
            m_moveUpButton.Appearance = System.Windows.Forms.Appearance.Button;
            m_moveUpButton.AutoCheck = false;
            m_moveUpButton.BackColor = System.Drawing.SystemColors.Control;
            m_moveUpButton.CheckedBackColor = SystemColors.ButtonFace;
            m_moveUpButton.CheckedBorderColor = SystemColors.MenuHighlight;
            m_moveUpButton.CheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_moveUpButton.CheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_moveUpButton.CheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_moveUpButton.CheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_moveUpButton.FlatAppearance.BorderColor = SystemColors.ButtonFace;
            m_moveUpButton.FlatAppearance.CheckedBackColor = SystemColors.ButtonFace;
            m_moveUpButton.FlatAppearance.MouseDownBackColor = SystemColors.ButtonFace;
            m_moveUpButton.FlatAppearance.MouseOverBackColor = SystemColors.ButtonFace;
            m_moveUpButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_moveUpButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            m_moveUpButton.Location = new System.Drawing.Point(3, 23);
            m_moveUpButton.Name = "m_moveUpButton";
            m_moveUpButton.Size = new System.Drawing.Size(120, 30);
            m_moveUpButton.TabIndex = 1;
            m_moveUpButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_moveUpButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            m_moveUpButton.UnCheckedBackColor = SystemColors.Control;
            m_moveUpButton.UnCheckedBorderColor = SystemColors.ButtonFace;
            m_moveUpButton.UnCheckedMouseDownBackColor = SystemColors.ButtonFace;
            m_moveUpButton.UnCheckedMouseDownBorderColor = SystemColors.MenuHighlight;
            m_moveUpButton.UnCheckedMouseOverBackColor = SystemColors.ButtonFace;
            m_moveUpButton.UnCheckedMouseOverBorderColor = Color.FromArgb(217, 214, 214);
            m_moveUpButton.UseVisualStyleBackColor = false;
            m_moveUpButton.Click += new EventHandler(OnMoveUpFieldClick);
            // 
            // m_separator
            // 
            m_separator.BackColor = System.Drawing.SystemColors.ControlDark;
            m_separator.Location = new System.Drawing.Point(3, 59);
            m_separator.Name = "m_separator";
            m_separator.Size = new System.Drawing.Size(222, 1);
            m_separator.TabIndex = 5;
            // 
            // m_contentPanel2
            // 
            m_contentPanel2.AutoSize = true;
            m_contentPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            m_contentPanel2.Controls.Add(m_positionLabel);
            m_contentPanel2.Controls.Add(m_moveUpButton);
            m_contentPanel2.Controls.Add(m_moveDownButton);
            m_contentPanel2.Controls.Add(m_separator);
            m_contentPanel2.Controls.Add(m_sortingOrderLabel);
            m_contentPanel2.Controls.Add(m_ascendingButton);
            m_contentPanel2.Controls.Add(m_descendingButton);
            m_contentPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            m_contentPanel2.Location = new System.Drawing.Point(0, 0);
            m_contentPanel2.Margin = new System.Windows.Forms.Padding(0);
            m_contentPanel2.Name = "m_contentPanel2";
            m_contentPanel2.Size = new System.Drawing.Size(252, 119);
            m_contentPanel2.TabIndex = 7;
            // 
            // SortingForm
            // 
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Controls.Add(m_contentPanel2);
            DrawTopDottedLine = true;
            Name = "SortingForm";
            Size = new System.Drawing.Size(252, 119);
            Controls.SetChildIndex(m_contentPanel2, 0);
            m_contentPanel2.ResumeLayout(false);
            m_contentPanel2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel m_separator;
        private System.Windows.Forms.Label m_sortingOrderLabel;
        private ImageTextCheckBox m_ascendingButton;
        private ImageTextCheckBox m_descendingButton;
        private System.Windows.Forms.Label m_positionLabel;
        private ImageTextCheckBox m_moveDownButton;
        private ImageTextCheckBox m_moveUpButton;
        private System.Windows.Forms.Panel m_contentPanel2;
    }
}
