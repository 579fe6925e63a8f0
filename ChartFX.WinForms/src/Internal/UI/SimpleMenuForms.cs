/*
 * Small drop-down menu pages that each edit one chart setting: an axis's grid lines, a title's
 * text, a series' gallery, an axis's scale and the chart's background colour, plus a 3 by 3
 * alignment picker. Each page builds its controls in InitializeForm, fills them from the state
 * object in LoadState and writes changes back from its handlers. Pages with a loading flag set it
 * while LoadState fills the controls, so the handlers don't write the values just read.
 * MenuFormContext turns the state object into the axis or series to edit, falling back to the Y
 * axis or to all series.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The field menu page of an X axis field (like the Y axis one, it only hosts the bar).
	/// </summary>
	internal class XAxisContainer : MenuContainer<IBarHost>
	{
		public XAxisContainer()
			: base()
		{
		}
	}

	/// <summary>
	/// Helpers the small menu pages share: the axis the page was opened on.
	/// </summary>
	internal static class MenuFormContext
	{
		/// <summary>
		/// Tries the state as an axis, then as an axis scale, then as a hit-test element whose
		/// context is an axis; failing all three it returns the chart's Y axis, or null when there
		/// is no chart.
		/// </summary>
		internal static Axis GetAxis(object state, Chart chart)
		{
			Axis axis = state as Axis;
			if (axis != null)
				return axis;
			AxisScale scale = state as AxisScale;
			if (scale != null)
				return scale.Axis;
			IHitTestElement element = state as IHitTestElement;
			if (element != null && element.Context is Axis)
				return (Axis)element.Context;
			return chart == null ? null : (Axis)chart.AxisY;
		}

		/// <summary>
		/// Uses the series of a clicked point, or of a hit element whose context is a series and
		/// point index, only when that index is in range; otherwise returns AllSeries, so the
		/// change applies to every series.
		/// </summary>
		internal static SeriesAttributes GetSeries(object state, Chart chart)
		{
			PointHitElement point = state as PointHitElement;
			if (point != null && point.GetSeriesIndex() >= 0 && point.GetSeriesIndex() < chart.Series.Count)
				return chart.Series[point.GetSeriesIndex()];
			IHitTestElement element = state as IHitTestElement;
			if (element != null)
			{
				SeriesPointIndex index = element.Context as SeriesPointIndex;
				if (index != null && index.series >= 0 && index.series < chart.Series.Count)
					return chart.Series[index.series];
			}
			return chart.AllSeries;
		}
	}

	/// <summary>
	/// Shows or hides the major and minor grid lines of an axis.
	/// </summary>
	internal class AxisGridlinesForm : DropDownMenuForm
	{
		private CheckBox major;
		private CheckBox minor;
		private bool loading;

		public override void InitializeForm()
		{
			major = new CheckBox();
			major.Text = Chart.GetResourceString("MajorGridlines") ?? "Major grid lines";
			major.SetBounds(8, 6, 200, 22);
			// Both boxes share one handler, which writes both grid states at once.
			major.CheckedChanged += OnChanged;
			minor = new CheckBox();
			minor.Text = Chart.GetResourceString("MinorGridlines") ?? "Minor grid lines";
			minor.SetBounds(8, 30, 200, 22);
			minor.CheckedChanged += OnChanged;
			Controls.Add(major);
			Controls.Add(minor);
		}

		public override void LoadState(object state)
		{
			base.LoadState(state);
			Axis axis = MenuFormContext.GetAxis(state, Chart);
			if (axis == null)
				return;
			// While set, the CheckedChanged events raised by the two assignments below return
			// without touching the axis.
			loading = true;
			major.Checked = axis.Grids.Major.Visible;
			minor.Checked = axis.Grids.Minor.Visible;
			loading = false;
		}

		private void OnChanged(object sender, EventArgs e)
		{
			if (loading)
				return;
			// Looks the axis up again from ObjectState, the state LoadState received.
			Axis axis = MenuFormContext.GetAxis(ObjectState, Chart);
			if (axis == null)
				return;
			axis.Grids.Major.Visible = major.Checked;
			axis.Grids.Minor.Visible = minor.Checked;
		}

		public override Size DefaultSize
		{
			get { return new Size(220, 60); }
		}
	}

	/// <summary>
	/// Edits the text of a title (an axis title or a chart title).
	/// </summary>
	internal class AxisTitleForm : DropDownMenuForm
	{
		private TextBox text;
		private Title title;

		public override void InitializeForm()
		{
			text = new TextBox();
			text.SetBounds(8, 8, 200, 22);
			text.TextChanged += OnChanged;
			Controls.Add(text);
		}

		public override void LoadState(object state)
		{
			base.LoadState(state);
			title = state as Title;
			// A missing title and a title with null text both show an empty box.
			text.Text = title == null ? string.Empty : title.Text ?? string.Empty;
		}

		private void OnChanged(object sender, EventArgs e)
		{
			// Writes only on a real difference, so the assignment in LoadState leaves the title
			// untouched.
			if (title != null && title.Text != text.Text)
				title.Text = text.Text;
		}

		public override Size DefaultSize
		{
			get { return new Size(220, 38); }
		}
	}

	/// <summary>
	/// Picks the gallery (chart type) of a series, or of all series.
	/// </summary>
	internal class SeriesGalleryForm : DropDownMenuForm
	{
		private ListBox list;
		private bool loading;

		public override void InitializeForm()
		{
			list = new ListBox();
			list.SetBounds(4, 4, 200, 160);
			// One entry per Gallery value, in enum order; LoadState selects the series' gallery
			// among these.
			foreach (Gallery gallery in Enum.GetValues(typeof(Gallery)))
				list.Items.Add(gallery);
			list.SelectedIndexChanged += OnChanged;
			Controls.Add(list);
		}

		public override void LoadState(object state)
		{
			base.LoadState(state);
			loading = true;
			list.SelectedItem = MenuFormContext.GetSeries(state, Chart).Gallery;
			loading = false;
		}

		private void OnChanged(object sender, EventArgs e)
		{
			if (loading || list.SelectedItem == null)
				return;
			MenuFormContext.GetSeries(ObjectState, Chart).Gallery = (Gallery)list.SelectedItem;
		}

		public override Size DefaultSize
		{
			get { return new Size(210, 170); }
		}
	}

	/// <summary>
	/// Edits the minimum, maximum and step of an axis (empty for automatic).
	/// </summary>
	internal class AxisScaleMenuForm : DropDownMenuForm
	{
		private TextBox min;
		private TextBox max;
		private TextBox step;
		private bool loading;

		public override void InitializeForm()
		{
			min = AddField(Chart.GetResourceString("Minimum") ?? "Minimum", 0);
			max = AddField(Chart.GetResourceString("Maximum") ?? "Maximum", 1);
			step = AddField(Chart.GetResourceString("Step") ?? "Step", 2);
		}

		private TextBox AddField(string caption, int row)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(8, 8 + row * 26, 80, 22);
			TextBox box = new TextBox();
			box.SetBounds(92, 6 + row * 26, 110, 22);
			// Values are applied when a box loses focus rather than on each keystroke.
			box.Leave += OnChanged;
			Controls.Add(label);
			Controls.Add(box);
			return box;
		}

		/// <summary>
		/// NaN shows as an empty box; Parse turns empty or unreadable text back into NaN.
		/// </summary>
		private static string Format(double value)
		{
			return double.IsNaN(value) ? string.Empty : value.ToString(CultureInfo.CurrentCulture);
		}

		public override void LoadState(object state)
		{
			base.LoadState(state);
			Axis axis = MenuFormContext.GetAxis(state, Chart);
			if (axis == null)
				return;
			loading = true;
			min.Text = Format(axis.Min);
			max.Text = Format(axis.Max);
			step.Text = Format(axis.Step);
			loading = false;
		}

		private static double Parse(string text)
		{
			double value;
			// Both directions use the current culture so values round-trip; in a culture with a
			// decimal comma, "1,5" reads as 1.5.
			return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : double.NaN;
		}

		private void OnChanged(object sender, EventArgs e)
		{
			if (loading)
				return;
			Axis axis = MenuFormContext.GetAxis(ObjectState, Chart);
			if (axis == null)
				return;
			// Min and Max take NaN from empty boxes, but the step is written only when positive,
			// so an empty, zero or negative step keeps the axis's current step.
			axis.Min = Parse(min.Text);
			axis.Max = Parse(max.Text);
			double s = Parse(step.Text);
			if (!double.IsNaN(s) && s > 0)
				axis.Step = s;
		}

		public override Size DefaultSize
		{
			get { return new Size(212, 86); }
		}
	}

	/// <summary>
	/// Picks the background colour of the chart.
	/// </summary>
	internal class BackgroundColorForm : DropDownMenuForm
	{
		private static readonly Color[] Colors = new Color[]
		{
			Color.White, Color.WhiteSmoke, Color.LightYellow, Color.LightCyan, Color.LightBlue, Color.LightGreen,
			Color.MistyRose, Color.Lavender, Color.Beige, Color.Gainsboro, Color.Silver, Color.Gray,
			Color.SteelBlue, Color.DarkSlateGray, Color.Navy, Color.Black
		};

		public override void InitializeForm()
		{
			for (int i = 0; i < Colors.Length; i++)
			{
				Button button = new Button();
				button.FlatStyle = FlatStyle.Flat;
				button.BackColor = Colors[i];
				// Eight swatches per row, 24 pixels apart: index 9 sits in column 1, row 1, at
				// (30, 30).
				button.SetBounds(6 + (i % 8) * 24, 6 + (i / 8) * 24, 20, 20);
				// Copied to a local so each button's handler sets its own colour.
				Color color = Colors[i];
				button.Click += delegate { Chart.BackColor = color; };
				Controls.Add(button);
			}
		}

		public override Size DefaultSize
		{
			get { return new Size(204, 58); }
		}
	}

	/// <summary>
	/// A 3 by 3 grid that picks a horizontal and a vertical alignment (of point labels).
	/// </summary>
	internal class LabelAlignSelector : UserControl
	{
		private StringAlignment alignment = StringAlignment.Center;
		private StringAlignment lineAlignment = StringAlignment.Center;

		public LabelAlignSelector()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>Raised when the user picks another cell.</summary>
		public event EventHandler ValueChanged;

		public StringAlignment Alignment
		{
			get { return alignment; }
			set
			{
				alignment = value;
				Invalidate();
			}
		}

		public StringAlignment LineAlignment
		{
			get { return lineAlignment; }
			set
			{
				lineAlignment = value;
				Invalidate();
			}
		}

		/// <summary>The picked alignment as text, for example "Near, Center".</summary>
		public string AlignmentString
		{
			// Shows the two enum names, horizontal first.
			get { return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", alignment, lineAlignment); }
		}

		/// <summary>
		/// Each cell is a third of the control size less one pixel, at least 1; a 61 by 61 control
		/// gives 20 by 20 cells, so the outer border lines stay inside the control.
		/// </summary>
		private Rectangle Cell(int column, int row)
		{
			int w = Math.Max(1, (Width - 1) / 3);
			int h = Math.Max(1, (Height - 1) / 3);
			return new Rectangle(column * w, row * h, w, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			for (int row = 0; row < 3; row++)
			{
				for (int column = 0; column < 3; column++)
				{
					Rectangle cell = Cell(column, row);
					// Columns stand for the horizontal alignment and rows for the vertical, in the
					// enum's order Near, Center, Far.
					bool picked = (int)alignment == column && (int)lineAlignment == row;
					if (picked)
						e.Graphics.FillRectangle(SystemBrushes.Highlight, cell);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
				}
			}
		}

		/// <summary>
		/// Takes the first cell that contains the click; a click in the spare pixels beyond the
		/// grid changes nothing and raises no event.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			for (int row = 0; row < 3; row++)
			{
				for (int column = 0; column < 3; column++)
				{
					if (!Cell(column, row).Contains(e.Location))
						continue;
					alignment = (StringAlignment)column;
					lineAlignment = (StringAlignment)row;
					Invalidate();
					// Only clicks raise ValueChanged; setting Alignment or LineAlignment just
					// repaints.
					if (ValueChanged != null)
						ValueChanged(this, EventArgs.Empty);
					return;
				}
			}
		}
	}
}
