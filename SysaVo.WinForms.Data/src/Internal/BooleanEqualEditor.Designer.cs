#pragma warning disable 1591

namespace SysaVo.WinForms.Data.Internal {
	partial class BooleanEqualEditor {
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
			this.m_trueRadio = new System.Windows.Forms.RadioButton();
			this.m_falseRadio = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// m_trueRadio
			// 
			this.m_trueRadio.AutoSize = true;
			this.m_trueRadio.Location = new System.Drawing.Point(6, 4);
			this.m_trueRadio.Name = "m_trueRadio";
			this.m_trueRadio.Size = new System.Drawing.Size(47, 17);
			this.m_trueRadio.TabIndex = 1;
			this.m_trueRadio.TabStop = true;
			this.m_trueRadio.Text = "True";
			this.m_trueRadio.UseVisualStyleBackColor = true;
			this.m_trueRadio.CheckedChanged += new System.EventHandler(this.m_trueRadio_CheckedChanged);
			// 
			// m_falseRadio
			// 
			this.m_falseRadio.AutoSize = true;
			this.m_falseRadio.Location = new System.Drawing.Point(6, 27);
			this.m_falseRadio.Name = "m_falseRadio";
			this.m_falseRadio.Size = new System.Drawing.Size(50, 17);
			this.m_falseRadio.TabIndex = 2;
			this.m_falseRadio.TabStop = true;
			this.m_falseRadio.Text = "False";
			this.m_falseRadio.UseVisualStyleBackColor = true;
			this.m_falseRadio.CheckedChanged += new System.EventHandler(this.m_falseRadio_CheckedChanged);
			// 
			// BooleanEqualEditor
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.m_falseRadio);
			this.Controls.Add(this.m_trueRadio);
			this.Name = "BooleanEqualEditor";
			this.Size = new System.Drawing.Size(59, 47);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.RadioButton m_trueRadio;
		private System.Windows.Forms.RadioButton m_falseRadio;
	}
}
