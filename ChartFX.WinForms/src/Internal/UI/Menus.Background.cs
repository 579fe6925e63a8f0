/*
 * Lets a user set the chart's font and text color from a drop-down menu form. BackgroundColorCtrl
 * and BackgroundFontCtrl are menu containers for their forms. BackgroundFontForm hosts one font
 * picker, fills it from the chart's current font and ForeColor in LoadState, and writes every
 * picker change back to the chart through ApplyChartStyle. InitializeForm creates the picker, so
 * it has to run before LoadState, which reads fontPicker.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI {
	internal class BackgroundColorCtrl : ChartFX.WinForms.Internal.UI.MenuContainer<BackgroundColorForm> {
	}

	internal class BackgroundFontCtrl : ChartFX.WinForms.Internal.UI.MenuContainer<BackgroundFontForm> {
	}

	internal class BackgroundFontForm : ChartFX.WinForms.Internal.UI.DropDownMenuForm {

		/// <summary>
		/// Each property is assigned only when it differs from the chart's current value, so an
		/// unchanged font or color does not trigger the chart's setter.
		/// </summary>
		internal static void ApplyChartStyle(Chart chart, Font font, Color color) {
			if (!chart.Font.Equals(font))
				chart.Font = font;
			if (chart.ForeColor != color)
				chart.ForeColor = color;
		}

		public BackgroundFontForm() {
		}

		public override void LoadState(object state) {

			base.LoadState(state);
			// Cloned so that the picker and the chart do not share one Font instance.
			fontPicker.SelectedFont = (Font)this.Chart.Font.Clone();
			fontPicker.SelectedColor = this.Chart.ForeColor;
		}

		/// <summary>
		/// Wired to both SelectedFontChanged and SelectedColorChanged, so a change to either one
		/// reapplies both the font and the color.
		/// </summary>
		public void OnSelectionChanged(object sender, EventArgs e) {
			ApplyChartStyle(this.Chart, (Font)fontPicker.SelectedFont.Clone(), fontPicker.SelectedColor);
		}

		public override Size DefaultSize {
			get {
				return new Size(240, 100);
			}
		}

		#region Methods
		
		public override void InitializeForm() {
			this.InitializeComponent();
		}

		#endregion
	
		#region Dispose
		
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	
		#region Designer methods

		private void InitializeComponent() {
			this.fontPicker = new FontPicker();
			this.SuspendLayout();
			
			// fontPicker
			
			this.fontPicker.BackColor = System.Drawing.Color.Transparent;
			this.fontPicker.DisplayCompact = true;
			this.fontPicker.Location = new System.Drawing.Point(7, 7);
			this.fontPicker.Name = "m_fontPicker";
			this.fontPicker.ShowGradientBackground = false;
			this.fontPicker.Size = new System.Drawing.Size(192, 80);
			this.fontPicker.TabIndex = 0;
			this.fontPicker.SelectedFontChanged += new System.EventHandler(this.OnSelectionChanged);
			this.fontPicker.SelectedColorChanged += new System.EventHandler(this.OnSelectionChanged);
			
			// this
			
			this.Controls.Add(this.fontPicker);
			this.Name = "BackgroundFontForm";
			this.Size = new System.Drawing.Size(240, 100);
			this.Controls.SetChildIndex(this.fontPicker, 0);
			this.ResumeLayout(false);
			
		}

		#endregion
	
		#region Private fileds
		
		private System.ComponentModel.IContainer components;
		private FontPicker fontPicker;
		
		#endregion

	}			// class BackgroundFontForm

}		// namespace ChartFX.WinForms.Internal.UI
