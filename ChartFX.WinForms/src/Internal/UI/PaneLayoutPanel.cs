/*
 * Draws a small map of the chart's panes so the user can choose the pane and value axis for one
 * series. BuildLayout stacks one child panel per pane, sized by the pane's proportion. AddPaneArea
 * fills each child with a 15-pixel strip per axis, near axes on the left and the rest on the
 * right, plus a label area between them. Clicking a strip or label calls TryBindSeries. The layout
 * is rebuilt when that call removes the series' old pane, and the whole panel is repainted either
 * way. Setting OwnerChart or Attributes rebuilds, and nothing is drawn until both are non-null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// Responsible for showing the panel layout
	/// </summary>
	class PaneLayoutPanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// The padding to be used to leave empty space between panels
		/// </summary>
		const	int PanelPadding = 4;
		const	int AxisPanelWidth = 15;

		/// <summary>
		/// The nested handlers read chart and attributes through their owner reference, so clicks
		/// always act on the current chart and series.
		/// </summary>
		Chart	chart;
		SeriesAttributes	attributes;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public PaneLayoutPanel ( )
		{
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		}

		/// <summary>
		/// Gets or sets the associated chart object
		/// </summary>
		internal Chart OwnerChart
		{
			get
			{
				return chart;
			}
			set
			{
				chart = value;
				this.BuildLayout();
			}
		}

		/// <summary>
		/// Gets or sets the series attributes to use
		/// </summary>
		internal SeriesAttributes Attributes
		{
			get
			{
				return attributes;
			}
			set
			{
				attributes = value;
				this.BuildLayout();
			}
		}

		/// <summary>
		/// Defines the layout of the panel controls
		/// </summary>
		void	BuildLayout ( )
		{
			double	totalProportion;
			int		maxNear;
			int		maxFar;
			int		nearCount;
			int		farCount;
			int		availableHeight;
			int		top;

			// Old child panels are discarded on every rebuild, so if chart or attributes is null
			// the panel stays empty.
			this.Controls.Clear();
			if ( chart == null )
			{
				return;
			}
			if ( attributes != null )
			{
				totalProportion = 0d;
				maxNear = 0;
				maxFar = 0;
				// Totals the proportions and finds the largest near and far axis counts over all
				// panes, so every pane reserves the same axis columns and the label areas line up;
				// any axis not at Near counts as far.
				foreach ( Pane pane	in chart.Panes )
				{
					totalProportion = totalProportion + pane.Proportion;
					nearCount = 0;
					farCount = 0;
					foreach ( AxisY axis	in pane.Axes )
					{
						if ( axis.Position == AxisPosition.Near )
						{
							nearCount++;
						}
						else
						{
							farCount++;
						}
					}
					maxNear = Math.Max ( nearCount, maxNear );
					maxFar = Math.Max ( farCount, maxFar );
				}
				// Reserves 4 pixels above, between and below the panes: with 3 panes and height
				// 200, availableHeight is 200 - 16 = 184, and the first pane starts at 2.
				availableHeight = this.Height - 4 * ( chart.Panes.Count + 1 );
				top = 2;
				foreach ( Pane pane	in chart.Panes )
				{
					System.Windows.Forms.Panel		panePanel = new System.Windows.Forms.Panel ();
					{
						panePanel.Width = this.Width;
						panePanel.Location = new System.Drawing.Point ( 0, top );
					}
					// With proportions 1 and 3 and 184 pixels available, the heights are 46 and
					// 138; truncation to int can leave a few pixels unused at the bottom.
					panePanel.Height = (int)( availableHeight * ( pane.Proportion / totalProportion ) );
					top = top + panePanel.Height + 4;
					this.AddPaneArea ( panePanel, pane, maxNear, maxFar );
					this.Controls.Add ( panePanel );
				}
			}
		}

		/// <summary>
		/// Returns the text to be displayed
		/// </summary>
		string	GetDisplayText ( string text )
		{
			return text;
		}

		/// <summary>
		/// Adds the area for a pane on a panel
		/// </summary>
		void	AddPaneArea ( System.Windows.Forms.Panel container, Pane pane, int nearAxes, int farAxes )
		{
			int		farX;
			int		nearX;
			System.Windows.Forms.Panel	axisPanel;
			AxisSelectorHandler	axisHandler;
			System.Windows.Forms.Panel	labelPanel;
			PaneLabelHandler	labelHandler;

			labelHandler = new PaneLabelHandler ();
			labelHandler.container = container;
			labelHandler.pane = pane;
			labelHandler.owner = this;
			// The index is captured here and later used to look the pane up in PaneCollection when
			// the label is clicked.
			labelHandler.paneIndex = labelHandler.pane.Index;
			labelHandler.hostPanel = this;
			// Axis columns are 19 pixels apart, a 15-pixel strip plus a 4-pixel gap. With width
			// 200 and 2 far axes, the far strips sit at 160 and then 179. With 2 near axes, the
			// near strips sit at 23 and then 4, stepping leftwards.
			farX = this.Width - 19 * farAxes - 2;
			nearX = 19 * nearAxes - 15;
			foreach ( AxisY axis	in labelHandler.pane.Axes )
			{
				axisHandler = new AxisSelectorHandler ();
				axisHandler.parentHandler = labelHandler;
				axisPanel = new System.Windows.Forms.Panel ();
				{
					axisPanel.Width = 15;
					axisPanel.Height = container.Height;
					// The single-int Point constructor takes x from the low 16 bits and y from the
					// high 16 bits, so a small positive value gives that x with y 0.
					axisPanel.Location = new System.Drawing.Point ( ( axis.Position == AxisPosition.Near ) ? nearX : farX );
				}
				if ( axis.Position == AxisPosition.Near )
				{
					nearX = nearX - 19;
				}
				else
				{
					farX = farX + 19;
				}
				container.Controls.Add ( axisPanel );
				axisHandler.axis = axis;
				axisHandler.ownerPane = labelHandler.pane;
				axisPanel.Paint += new System.Windows.Forms.PaintEventHandler ( axisHandler.PaintAxis );
				axisHandler.axisIndex = axis.Index;
				axisPanel.Click += new System.EventHandler ( axisHandler.HandleAxisClick );
			}
			labelPanel = new System.Windows.Forms.Panel ();
			{
				// The label fills the space between the reserved columns. With width 200, 2 near
				// and 1 far axis, it starts at x 42 and is 200 - 57 - 10 = 133 wide.
				labelPanel.Width = container.Width - ( nearAxes + farAxes ) * 19 - 10;
				labelPanel.Height = container.Height;
				labelPanel.Location = new System.Drawing.Point ( 19 * nearAxes + 4, 0 );
			}
			labelPanel.Paint += new System.Windows.Forms.PaintEventHandler ( labelHandler.PaintLabel );
			labelPanel.Click += new System.EventHandler ( labelHandler.HandleClick );
			container.Controls.Add ( labelPanel );
		}

		/// <summary>
		/// Moves a series to the given pane and axis; its previous pane is removed
		/// from the chart when no other series uses it any more
		/// </summary>
		internal static bool TryBindSeries ( Chart chart, SeriesAttributes series, int paneIndex, int axisIndex )
		{
			Pane		previousPane;

			// The old pane is kept so it can be compared after reassignment.
			previousPane = series.Pane;
			series.AssignPane ( chart.PaneCollection [ paneIndex ] );
			// The axis index refers to the new pane's own axis list; a label click passes 0.
			series.AssignAxisY ( series.Pane.Axes [ axisIndex ] );
			// The scan includes the moved series itself, so staying in the same pane always
			// returns false. True is returned only when the old pane is left empty and gets
			// removed, which is when callers rebuild.
			foreach ( SeriesAttributes other	in chart.Series )
			{
				if ( other.Pane == previousPane )
				{
					return false;
				}
			}
			chart.Panes.Remove ( previousPane );
			return true;
		}

		/// <summary>
		/// Paints and handles clicks on the label area of a pane
		/// </summary>
		private sealed class PaneLabelHandler
		{
			public int	paneIndex;
			public System.Windows.Forms.Panel	hostPanel;
			public PaneLayoutPanel	owner;
			public System.Windows.Forms.Panel	container;
			public Pane	pane;

			public void	PaintLabel ( object sender, System.Windows.Forms.PaintEventArgs e )
			{
				Rectangle		border;
				SizeF			textSize;
				Rectangle		textBounds;

				border = e.ClipRectangle;
				border.Width -= 1;
				border.Height -= 1;
				e.Graphics.DrawRectangle ( System.Drawing.SystemPens.ControlDark, border );
				// Shows "PANEL" with the pane's index, centred within the clip rectangle.
				textSize = e.Graphics.MeasureString ( string.Format ( owner.GetDisplayText ( "PANEL {0}" ), pane.Index ), owner.Font );
				textBounds = new System.Drawing.Rectangle ( ( border.Width / 2 ) - (int)( textSize.Width / 2 ), ( border.Height / 2 ) - (int)( textSize.Height / 2 ), (int)textSize.Width, (int)textSize.Height );
				e.Graphics.DrawString ( string.Format ( owner.GetDisplayText ( "PANEL {0}" ), pane.Index ), owner.Font, System.Drawing.SystemBrushes.ControlDarkDark, textBounds.Location );
			}

			public void	HandleClick ( object sender, System.EventArgs e )
			{
				if ( PaneLayoutPanel.TryBindSeries ( owner.chart, owner.attributes, paneIndex, 0 ) )
				{
					owner.BuildLayout();
				}
				// Invalidating with children repaints the axis strips, so the highlight moves even
				// when no rebuild happened.
				hostPanel.Invalidate ( true );
			}
		}

		/// <summary>
		/// Paints and handles clicks on the area of a value axis
		/// </summary>
		private sealed class AxisSelectorHandler
		{
			public PaneLabelHandler	parentHandler;
			public AxisY	axis;
			public Pane	ownerPane;
			public int	axisIndex;

			public void	PaintAxis ( object sender, System.Windows.Forms.PaintEventArgs e )
			{
				Brush		brush;
				SeriesAttributes	selected = parentHandler.owner.attributes;

				// A solid highlight fill marks the axis holding the selected series; a diagonal
				// hatch marks the pane's own AxisY; anything else gets the plain background.
				if ( selected != null && selected.Pane == ownerPane && selected.AxisY == axis )
				{
					brush = new System.Drawing.SolidBrush ( System.Drawing.SystemColors.Highlight );
				}
				else
					if ( parentHandler.pane.AxisY == axis )
				{
					brush = new System.Drawing.Drawing2D.HatchBrush ( System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, System.Windows.Forms.ControlPaint.Dark ( parentHandler.container.BackColor ), parentHandler.container.BackColor );
				}
				else
				{
					brush = new System.Drawing.SolidBrush ( parentHandler.container.BackColor );
				}
				e.Graphics.FillRectangle ( brush, e.ClipRectangle );
				{
					System.Drawing.Rectangle	border = e.ClipRectangle;

					border.Width -= 1;
					border.Height -= 1;
					e.Graphics.DrawRectangle ( System.Drawing.SystemPens.ControlDark, border );
				}
				// A new brush is created on each paint and released once drawing is done.
				brush.Dispose ();
			}

			public void	HandleAxisClick ( object sender, System.EventArgs e )
			{
				// Uses the axis index captured when this strip was built.
				if ( PaneLayoutPanel.TryBindSeries ( parentHandler.owner.chart, parentHandler.owner.attributes, parentHandler.paneIndex, axisIndex ) )
				{
					parentHandler.owner.BuildLayout();
				}
				parentHandler.hostPanel.Invalidate ( true );
			}
		}
	}
}
