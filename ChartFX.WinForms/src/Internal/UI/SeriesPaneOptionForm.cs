/*
 * Drop-down form that shows the chart's pane layout for one series under a localized caption. The
 * series is picked from the state given to LoadState. InitializeForm builds the label and layout
 * panel, and LoadState and LoadStrings write into them, so they rely on it having run first.
 */
using ChartFX.WinForms;
using ChartFX.WinForms.Adornments;
using SysaVo.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	internal class SeriesPaneOptionForm : DropDownMenuForm
	{
		private IContainer components;

		private PaneLayoutPanel paneLayoutPanel;

		private Label label;

		/// <summary>
		/// A PointHitElement supplies its series index directly, and any other IHitTestElement must
		/// carry a SeriesPointIndex context; anything else yields null.
		/// </summary>
		private SeriesAttributes SelectedSeries
		{
			get
			{
				PointHitElement hitElement = base.ObjectState as PointHitElement;
				if (hitElement != null)
				{
					return Chart.Series[hitElement.GetSeriesIndex()];
				}
				if (!(base.ObjectState is IHitTestElement))
				{
					return null;
				}
				SeriesPointIndex hitTestObject = (SeriesPointIndex)((IHitTestElement)base.ObjectState).Context;
				if (hitTestObject == null)
				{
					return null;
				}
				// Rejects out-of-range indexes: with three series, index 3 or -1 gives null.
				if (hitTestObject.series >= Chart.Series.Count)
				{
					return null;
				}
				if (hitTestObject.series < 0)
				{
					return null;
				}
				return Chart.Series[hitTestObject.series];
			}
		}

		protected override void LoadStrings(IAmbient ambient)
		{
			label.Text = ((IStringAmbient)ambient).GetStringFromTable("MoveSeriesTo");
		}

		public SeriesPaneOptionForm()
		{
		}

		public override void LoadState(object state)
		{
			base.LoadState(state);
			paneLayoutPanel.OwnerChart = Chart;
			paneLayoutPanel.Attributes = SelectedSeries;
			// Repaints the panel so it reflects the new chart and series.
			paneLayoutPanel.Invalidate();
		}

		public override Size DefaultSize
		{
			get
			{
				return new Size(276, 300);
			}
		}

		public override void InitializeForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			paneLayoutPanel = new PaneLayoutPanel();
			label = new Label();
			SuspendLayout();
			paneLayoutPanel.BorderStyle = BorderStyle.FixedSingle;
			paneLayoutPanel.Location = new Point(16, 30);
			paneLayoutPanel.Name = "m_paneDisplayControl";
			paneLayoutPanel.Size = new Size(246, 257);
			paneLayoutPanel.TabIndex = 0;
			label.AutoSize = true;
			label.Location = new Point(7, 7);
			label.Name = "label1";
			label.Size = new Size(79, 13);
			label.TabIndex = 2;
			Controls.Add(label);
			Controls.Add(paneLayoutPanel);
			Name = "SeriesPaneOption";
			base.Size = new Size(276, 300);
			Controls.SetChildIndex(paneLayoutPanel, 0);
			Controls.SetChildIndex(label, 0);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
