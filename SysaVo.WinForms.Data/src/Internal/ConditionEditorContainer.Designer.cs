#pragma warning disable 1591

namespace SysaVo.WinForms.Data.Internal {
	partial class ConditionEditorContainer {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.m_editorContainer = new System.Windows.Forms.FlowLayoutPanel();
			this.m_contentPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.m_conditionTypePanel = new System.Windows.Forms.Panel();
			this.m_mandatoryPanel = new System.Windows.Forms.Panel();
			this.m_contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_editorContainer
			// 
			this.m_editorContainer.Location = new System.Drawing.Point(143, 0);
			this.m_editorContainer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.m_editorContainer.Name = "m_editorContainer";
			this.m_editorContainer.Size = new System.Drawing.Size(210, 23);
			this.m_editorContainer.TabIndex = 1;
			// 
			// m_contentPanel
			// 
			this.m_contentPanel.AutoSize = true;
			this.m_contentPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_contentPanel.Controls.Add(this.m_conditionTypePanel);
			this.m_contentPanel.Controls.Add(this.m_editorContainer);
			this.m_contentPanel.Controls.Add(this.m_mandatoryPanel);
			this.m_contentPanel.Location = new System.Drawing.Point(0, 2);
			this.m_contentPanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_contentPanel.Name = "m_contentPanel";
			this.m_contentPanel.Size = new System.Drawing.Size(373, 23);
			this.m_contentPanel.TabIndex = 2;
			// 
			// m_conditionTypePanel
			// 
			this.m_conditionTypePanel.Location = new System.Drawing.Point(0, 0);
			this.m_conditionTypePanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_conditionTypePanel.Name = "m_conditionTypePanel";
			this.m_conditionTypePanel.Size = new System.Drawing.Size(139, 23);
			this.m_conditionTypePanel.TabIndex = 3;
			// 
			// m_mandatoryPanel
			// 
			this.m_mandatoryPanel.Location = new System.Drawing.Point(357, 0);
			this.m_mandatoryPanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_mandatoryPanel.Name = "m_mandatoryPanel";
			this.m_mandatoryPanel.Size = new System.Drawing.Size(16, 16);
			this.m_mandatoryPanel.TabIndex = 2;
			// 
			// ConditionEditorContainer
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.m_contentPanel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ConditionEditorContainer";
			this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
			this.Size = new System.Drawing.Size(373, 27);
			this.m_contentPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel m_editorContainer;
		private System.Windows.Forms.FlowLayoutPanel m_contentPanel;
		private System.Windows.Forms.Panel m_mandatoryPanel;
		private System.Windows.Forms.Panel m_conditionTypePanel;
	}
}
