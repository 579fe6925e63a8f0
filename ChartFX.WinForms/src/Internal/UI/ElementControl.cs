/*
 * Drop-down page that edits where an axis section or custom grid line gets its values: fixed
 * numbers typed by the user, or a calculation tied to a chart series. LoadState resolves the
 * edited object, fills the calculation and series lists and sets every control from the object's
 * current values while change handlers are detached. After that, any radio, text or selection
 * change runs OnValueChanged, which re-enables the matching controls and writes all values back
 * through ApplyOptionValues. Axis sections use both the From and To controls; grid lines use only
 * the From ones.
 */
namespace ChartFX.WinForms.Internal.UI
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Diagnostics.CodeAnalysis;
	using System.ComponentModel;

	using ChartFX.WinForms;
	using SysaVo.WinForms.Internal;

	/// <summary>
	/// Drop down page used to edit the data values of axis sections and custom grid lines.
	/// </summary>
	class SectionGridLineDataOptionForm : DropDownMenuForm
	{
		#region Private properties
		/// <summary>
		/// Resolves the edited object from ObjectState: an AxisSection or CustomGridLine is used as
		/// it is, a hit-test element yields its Context, and anything else gives null.
		/// </summary>
		private object Target
		{
			get
			{
				if (this.ObjectState is AxisSection)
					return this.ObjectState;
				else if (this.ObjectState is CustomGridLine)
					return this.ObjectState;
				else if (this.ObjectState is IHitTestElement)
					return ((IHitTestElement)this.ObjectState).Context;
				return null;
			}
		}
		#endregion // Private properties

		/// <summary>
		/// The container must implement IStringAmbient, or these casts throw; only the series label
		/// gets a trailing colon added to the table text.
		/// </summary>
		protected override void LoadStrings(IAmbient container)
		{
			this.fromLabel.Text = ((IStringAmbient)container).GetStringFromTable("From");
			this.toLabel.Text = ((IStringAmbient)container).GetStringFromTable("To");

			this.seriesLabel.Text = ((IStringAmbient)container).GetStringFromTable("Series") + ":";
			this.fromCalculationLabel.Text = ((IStringAmbient)container).GetStringFromTable("From");
			this.toCalculationLabel.Text = ((IStringAmbient)container).GetStringFromTable("To");
			this.seriesLinkRadio.Text = ((IStringAmbient)container).GetStringFromTable("SeriesDependent");
			this.useValueRadio.Text = ((IStringAmbient)container).GetStringFromTable("Fixed");
		}

		/// <summary>
		/// Sets visibility, enabled state, list contents and selections from the target; it runs
		/// while change handlers are detached, so none of these assignments writes back to the
		/// target.
		/// </summary>
		private void UpdateControls()
		{
			// Only display AxisSection controls if target object is AxisSection
			bool isAxisSection = this.Target is AxisSection;
			this.toValueTextBox.Visible = isAxisSection;
			this.toCalculationDropdown.Visible = isAxisSection;
			this.toLabel.Visible = isAxisSection;
			this.toCalculationLabel.Visible = isAxisSection;

			if(isAxisSection)
			{
				this.FillCalculationLists(typeof(AxisSectionCalculation));
				this.FillSeriesList(this.Chart);

				AxisSection section = this.Target as AxisSection;

				// The section is series dependent only when both ends are calculated.
				bool useSeries = (section.From.Calculation != AxisSectionCalculation.None) && (section.To.Calculation != AxisSectionCalculation.None);
				this.fromCalculationDropdown.Enabled = useSeries;
				this.toCalculationDropdown.Enabled = useSeries;
				this.seriesDropdown.Enabled = useSeries;
				this.seriesLinkRadio.Checked = useSeries;
				this.fromValueTextBox.Enabled = !useSeries;
				this.toValueTextBox.Enabled = !useSeries;
				this.useValueRadio.Checked = !useSeries;

				// Selections are reset to the first entry before the target's own values are
				// applied, so a fixed-value section still shows a valid default calculation and
				// series.
				this.fromCalculationDropdown.SelectedIndex = 0;
				this.toCalculationDropdown.SelectedIndex = 0;
				this.seriesDropdown.SelectedIndex = this.seriesDropdown.Items.Count > 0 ? 0 : -1;

				if(useSeries)
				{
					// Update UI with axis Section properties.
					this.seriesDropdown.SelectedIndex = this.GetSeriesIndex(this.Chart, section.Series);
					// The lists omit the enum's first value (None), so the list index is the enum
					// value minus one: a calculation with value 2 selects index 1 when the values
					// run 0, 1, 2 and so on.
					this.fromCalculationDropdown.SelectedIndex = (int)section.From.Calculation - 1;
					this.toCalculationDropdown.SelectedIndex = (int)section.To.Calculation - 1;
				}
				else
				{
					this.fromValueTextBox.Text = section.FromNumeric.ToString();
					this.toValueTextBox.Text = section.ToNumeric.ToString();
				}
			}
			else
			{
				// The lists are cleared and refilled on every load.
				this.FillCalculationLists(typeof(CustomGridLineCalculation));
				this.FillSeriesList(this.Chart);

				this.fromCalculationDropdown.SelectedIndex = 0;
				this.seriesDropdown.SelectedIndex = this.seriesDropdown.Items.Count > 0 ? 0 : -1;

				// CustomGridLines only have one of these values. Enable drop-down and textbox respectively
				// if one or the other has been selected as the value.
				CustomGridLine line = this.Target as CustomGridLine;
				// A grid line has a single value, so it counts as series dependent whenever that
				// value's calculation is anything other than None.
				bool useSeries = line.Value.Calculation != CustomGridLineCalculation.None;
				this.fromCalculationDropdown.Enabled = useSeries;
				this.seriesDropdown.Enabled = useSeries;
				this.seriesLinkRadio.Checked = useSeries;
				this.fromValueTextBox.Enabled = !useSeries;
				this.useValueRadio.Checked = !useSeries;

				if(useSeries)
				{
					this.seriesDropdown.SelectedIndex = this.GetSeriesIndex(this.Chart, line.Series);
					this.fromCalculationDropdown.SelectedIndex = (int)line.Value.Calculation - 1;
				}
				else
				{
					this.fromValueTextBox.Text = line.NumericValue.ToString();
				}
			}
		}

		/// <summary>
		/// Maps a series reference to a position in chart.Series: null gives -1, a reference with
		/// no data field gives its stored SeriesIndex, otherwise the first series whose X or Y
		/// binding equals the data field wins, falling back to SeriesIndex when none matches.
		/// </summary>
		private int GetSeriesIndex(Chart chart, SeriesReference series)
		{
			if(series == null)
				return -1;

			if(series.DataField == null)
				return series.SeriesIndex;

			foreach(SeriesAttributes sa in chart.Series)
			{
				if((sa.Bindings.X == series.DataField) || (sa.Bindings.Y == series.DataField))
					return chart.Series.IndexOf(sa);
			}

			return series.SeriesIndex;
		}

		/// <summary>
		/// Rebuilds the series list with one entry per chart series, using each series' ToString
		/// text; ApplyCalculations later finds the chosen series by matching the selected text
		/// against the same strings.
		/// </summary>
		private void FillSeriesList(Chart chart)
		{
			this.seriesDropdown.Items.Clear();

			foreach(SeriesAttributes sa in chart.Series)
				this.seriesDropdown.Items.Add(string.Format(sa.ToString()));

			// An empty list has no index 0, so no entry is selected when the chart has no series.
			this.seriesDropdown.SelectedIndex = this.seriesDropdown.Items.Count > 0 ? 0 : -1;
		}

		/// <summary>
		/// Clears and refills the calculation lists from an enum, starting at index 1. The To list
		/// is filled only for AxisSectionCalculation, so for grid lines it stays empty. A type that
		/// is not an enum returns before either list is cleared.
		/// </summary>
		private void FillCalculationLists(Type type)
		{
			if(!type.IsEnum)
				return;

			// The first value of the enumeration (None) is not listed.
			bool isAxisSection = type == typeof(AxisSectionCalculation);
			this.fromCalculationDropdown.Items.Clear();
			this.toCalculationDropdown.Items.Clear();
			Array values = Enum.GetValues(type);
			for(int i = 1; i < values.Length; ++i)
			{
				// From
				this.fromCalculationDropdown.Items.Add(values.GetValue(i).ToString());

				// To
				if(isAxisSection)
					this.toCalculationDropdown.Items.Add(values.GetValue(i).ToString());
			}

			this.fromCalculationDropdown.SelectedIndex = 0;
			if(isAxisSection)
				this.toCalculationDropdown.SelectedIndex = 0;
		}

		/// <summary>
		/// A DockableBarHitElement is first swapped for its command context. With useValues true
		/// the element must be an AxisSection, otherwise a CustomGridLine, or the cast throws.
		/// </summary>
		static private void ApplyValues(object element, double value, double value2, bool useValues)
		{
			if(element is DockableBarHitElement)
				element = ((DockableBarHitElement)element).GetCommandContext();

			if(useValues)
			{
				AxisSection section = (AxisSection)element;
				// The smaller number always becomes From and the larger To: entering 10 and 5
				// stores From 5 and To 10; equal values give both ends the same number.
				section.From = (AxisSectionValue)(((value > value2) ? value2 : value));
				section.To = (AxisSectionValue)((value2 < value) ? value : value2);
			}
			else
			{
				CustomGridLine line = (CustomGridLine)element;
				line.Value = (CustomGridLineValue)value;
			}
		}

		/// <summary>
		/// Finds the series index by counting entries until one's ToString equals the selected
		/// text. With duplicate names the first match wins; with no match the index ends equal to
		/// the series count. Enum.Parse throws ArgumentException on text that names no member of
		/// the enum.
		/// </summary>
		static private void ApplyCalculations(Chart chart, object element, string series, string from, string to, bool useValues)
		{
			int seriesId = 0;

			foreach(SeriesAttributes sa in chart.Series)
			{
				if(sa.ToString() == series)
					break;
				else
					seriesId++;
			}

			if(useValues)
			{
				AxisSection section = (AxisSection)element;
				section.Series.SeriesIndex = seriesId;
				section.From = (AxisSectionValue)((AxisSectionCalculation)Enum.Parse(typeof(AxisSectionCalculation), from));
				section.To = (AxisSectionValue)((AxisSectionCalculation)Enum.Parse(typeof(AxisSectionCalculation), to));
			}
			else
			{
				CustomGridLine line = (CustomGridLine)element;
				line.Value = (CustomGridLineValue)((CustomGridLineCalculation)Enum.Parse(typeof(CustomGridLineCalculation), from));
				line.Series.SeriesIndex = seriesId;
			}
		}

		/// <summary>
		/// Shared entry point for writing the editor's values, taking the raw control texts. In
		/// fixed mode the text is parsed with double.TryParse under the current thread culture. A
		/// section is changed only when both ends parse, a grid line only when From parses;
		/// otherwise the target is left as it was.
		/// </summary>
		static internal void ApplyOptionValues(object target, Chart chart, bool isFixedValue, string from, string to,
			string series, string fromType, string toType, bool isAxisSection)
		{
			double fromValue = 0;
			double toValue = 0;

			if(isFixedValue)
			{
				if(isAxisSection)
				{
					if(double.TryParse(from, out fromValue) && double.TryParse(to, out toValue))
						ApplyValues(target, fromValue, toValue, true);
				}
				else if(double.TryParse(from, out fromValue))
				{
					// NaN fills the second argument because the grid-line branch of ApplyValues
					// reads only the first value.
					ApplyValues(target, fromValue, double.NaN, false);
				}
			}
			else
			{
				ApplyCalculations(chart, target, series, fromType, toType, isAxisSection);
			}
		}

		public SectionGridLineDataOptionForm()
		{
		}

		/// <summary>
		/// Attaches OnValueChanged to all seven input events. Each call must be paired with
		/// _StopValueChangedHandling, because attaching twice would apply every change twice.
		/// </summary>
		private void _ResumeValueChangedHandling()
		{
			this.useValueRadio.CheckedChanged += new EventHandler(this.OnValueChanged);
			this.seriesLinkRadio.CheckedChanged += new EventHandler(this.OnValueChanged);
			this.fromValueTextBox.TextChanged += new EventHandler(this.OnValueChanged);
			this.toValueTextBox.TextChanged += new EventHandler(this.OnValueChanged);
			this.fromCalculationDropdown.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
			this.toCalculationDropdown.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
			this.seriesDropdown.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
		}

		/// <summary>
		/// Removing with a new delegate works because delegates compare equal by target and method;
		/// removing a handler that is not attached does nothing.
		/// </summary>
		private void _StopValueChangedHandling()
		{
			this.useValueRadio.CheckedChanged -= new EventHandler(this.OnValueChanged);
			this.seriesLinkRadio.CheckedChanged -= new EventHandler(this.OnValueChanged);
			this.fromValueTextBox.TextChanged -= new EventHandler(this.OnValueChanged);
			this.toValueTextBox.TextChanged -= new EventHandler(this.OnValueChanged);
			this.fromCalculationDropdown.SelectedIndexChanged -= new EventHandler(this.OnValueChanged);
			this.toCalculationDropdown.SelectedIndexChanged -= new EventHandler(this.OnValueChanged);
			this.seriesDropdown.SelectedIndexChanged -= new EventHandler(this.OnValueChanged);
		}

		/// <summary>
		/// Enables or disables the fixed\series dependent controls available to user.
		/// </summary>
		/// <param name="value">true when the values depend on a series.</param>
		private void SetSeriesDependent(bool value)
		{
			// Both radios are set explicitly, since they change while handlers are detached and
			// the pair must stay consistent.
			this.seriesLinkRadio.Checked = value;
			this.useValueRadio.Checked = !value;

			this.toValueTextBox.Enabled = !value;
			this.fromValueTextBox.Enabled = !value;

			this.fromCalculationDropdown.Enabled = value;
			this.toCalculationDropdown.Enabled = value;
			this.seriesDropdown.Enabled = value;
		}

		/// <summary>
		/// Event Handler for the DropDowns\TextBoxes for the GridLine's\GridSection's Dialog Boxes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnValueChanged(object sender, EventArgs e)
		{
			// Stop events firing while the controls are updated so that the
			// values are only applied once, at the end of this function.
			this._StopValueChangedHandling();

			// The series radio alone decides the mode; SetSeriesDependent then sets the fixed
			// radio to its opposite.
			bool isSeriesDependent = this.seriesLinkRadio.Checked;

			this.SetSeriesDependent(isSeriesDependent);

			// Only AxisSections have start and end ranges.
			bool isAxisSection = this.Target is AxisSection;

			// Every change re-applies all current values, not just the control that changed:
			// typing in the From box also writes the To box's text, so a section stays unchanged
			// until both boxes hold numbers.
			ApplyOptionValues(
				this.Target,		// target
				this.Chart,		// chart
				!isSeriesDependent,				// isFixedValue
				this.fromValueTextBox.Text,	// from
				this.toValueTextBox.Text,	// to
				this.seriesDropdown.Text,		// series
				this.fromCalculationDropdown.Text,		// fromType
				this.toCalculationDropdown.Text,		// toType
				isAxisSection);

			// Restart collection once done.
			this._ResumeValueChangedHandling();
		}

		/// <summary>
		/// Filters typed characters against the chart culture's currency separators and negative
		/// sign. Setting KeyChar to '\0' drops the key. Because hasSeparator covers both
		/// separators, once either is present neither can be typed again. Letters and other
		/// characters pass through unfiltered.
		/// </summary>
		private void OnValueKeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox textBox	= sender as TextBox;
			string key		= e.KeyChar.ToString();

			bool hasSeparator = textBox.Text.Contains(this.Chart.Culture.NumberFormat.CurrencyDecimalSeparator) ||
				textBox.Text.Contains(this.Chart.Culture.NumberFormat.CurrencyGroupSeparator);
			bool hasNegativeSign = textBox.Text.Contains(this.Chart.Culture.NumberFormat.NegativeSign);

			// Digits and control characters are always allowed.
			if(!char.IsNumber(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				// Ensure you can't insert multiple separators or signs
				if((key == this.Chart.Culture.NumberFormat.CurrencyGroupSeparator) && hasSeparator)
					e.KeyChar = '\0';
				else if((key == this.Chart.Culture.NumberFormat.CurrencyDecimalSeparator) && hasSeparator)
					e.KeyChar = '\0';
				else if((key == this.Chart.Culture.NumberFormat.NegativeSign) && hasNegativeSign)
					e.KeyChar = '\0';
			}
		}

		/// <summary>
		/// The base call comes before UpdateControls, which reads the edited object through Target;
		/// handlers are reattached only once every control holds the loaded values.
		/// </summary>
		public override void LoadState(object state)
		{
			// Stop undo events being created while the UI elements are set.
			this._StopValueChangedHandling();

			base.LoadState(state);

			// Change which Form controls are visible and their values.
			this.UpdateControls();

			this._ResumeValueChangedHandling();
		}

		public override Size DefaultSize
		{
			// Fixed default size of the page, in pixels.
			get { return new Size(210, 208); }
		}

		#region Static Elements
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		/// <summary>
		/// The control fields stay null until this runs, so LoadStrings, LoadState and the event
		/// handlers all rely on it having been called first.
		/// </summary>
		public override void InitializeForm()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(null != this.components)
					this.components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionGridLineDataOptionForm));
			this.useValueRadio = new System.Windows.Forms.RadioButton();
			this.fromLabel = new System.Windows.Forms.Label();
			this.toLabel = new System.Windows.Forms.Label();
			this.seriesLinkRadio = new System.Windows.Forms.RadioButton();
			this.seriesLabel = new System.Windows.Forms.Label();
			this.fromCalculationLabel = new System.Windows.Forms.Label();
			this.toCalculationLabel = new System.Windows.Forms.Label();
			this.seriesDropdown = new System.Windows.Forms.ComboBox();
			this.fromCalculationDropdown = new System.Windows.Forms.ComboBox();
			this.toCalculationDropdown = new System.Windows.Forms.ComboBox();
			this.fromValueTextBox = new System.Windows.Forms.TextBox();
			this.toValueTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// useValueRadio
			// 
			resources.ApplyResources(this.useValueRadio, "m_useValueRadio");
			this.useValueRadio.Name = "m_useValueRadio";
			this.useValueRadio.TabStop = true;
			this.useValueRadio.UseVisualStyleBackColor = true;
			// 
			// fromLabel
			// 
			resources.ApplyResources(this.fromLabel, "label1");
			this.fromLabel.Name = "label1";
			// 
			// toLabel
			// 
			resources.ApplyResources(this.toLabel, "label2");
			this.toLabel.Name = "label2";
			// 
			// seriesLinkRadio
			// 
			resources.ApplyResources(this.seriesLinkRadio, "m_seriesLinkRadio");
			this.seriesLinkRadio.Name = "m_seriesLinkRadio";
			this.seriesLinkRadio.TabStop = true;
			this.seriesLinkRadio.UseVisualStyleBackColor = true;
			// 
			// seriesLabel
			// 
			resources.ApplyResources(this.seriesLabel, "label3");
			this.seriesLabel.Name = "label3";
			// 
			// fromCalculationLabel
			// 
			resources.ApplyResources(this.fromCalculationLabel, "label4");
			this.fromCalculationLabel.Name = "label4";
			// 
			// toCalculationLabel
			// 
			resources.ApplyResources(this.toCalculationLabel, "label5");
			this.toCalculationLabel.Name = "label5";
			// 
			// seriesDropdown
			// 
			this.seriesDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.seriesDropdown.FormattingEnabled = true;
			resources.ApplyResources(this.seriesDropdown, "m_seriesDropdown");
			this.seriesDropdown.Name = "m_seriesDropdown";
			// 
			// fromCalculationDropdown
			// 
			this.fromCalculationDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fromCalculationDropdown.FormattingEnabled = true;
			resources.ApplyResources(this.fromCalculationDropdown, "m_fromCalculationDropdown");
			this.fromCalculationDropdown.Name = "m_fromCalculationDropdown";
			// 
			// toCalculationDropdown
			// 
			this.toCalculationDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toCalculationDropdown.FormattingEnabled = true;
			resources.ApplyResources(this.toCalculationDropdown, "m_toCalculationDropdown");
			this.toCalculationDropdown.Name = "m_toCalculationDropdown";
			// 
			// fromValueTextBox
			// 
			resources.ApplyResources(this.fromValueTextBox, "m_fromValueTextBox");
			this.fromValueTextBox.Name = "m_fromValueTextBox";
			this.fromValueTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnValueKeyPress);
			// 
			// toValueTextBox
			// 
			resources.ApplyResources(this.toValueTextBox, "m_toValueTextBox");
			this.toValueTextBox.Name = "m_toValueTextBox";
			this.toValueTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnValueKeyPress);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.toValueTextBox);
			this.Controls.Add(this.fromValueTextBox);
			this.Controls.Add(this.toCalculationDropdown);
			this.Controls.Add(this.fromCalculationDropdown);
			this.Controls.Add(this.seriesDropdown);
			this.Controls.Add(this.toCalculationLabel);
			this.Controls.Add(this.fromCalculationLabel);
			this.Controls.Add(this.seriesLabel);
			this.Controls.Add(this.seriesLinkRadio);
			this.Controls.Add(this.toLabel);
			this.Controls.Add(this.fromLabel);
			this.Controls.Add(this.useValueRadio);
			this.Name = "SectionGridLineDataOption";
			this.Controls.SetChildIndex(this.useValueRadio, 0);
			this.Controls.SetChildIndex(this.fromLabel, 0);
			this.Controls.SetChildIndex(this.toLabel, 0);
			this.Controls.SetChildIndex(this.seriesLinkRadio, 0);
			this.Controls.SetChildIndex(this.seriesLabel, 0);
			this.Controls.SetChildIndex(this.fromCalculationLabel, 0);
			this.Controls.SetChildIndex(this.toCalculationLabel, 0);
			this.Controls.SetChildIndex(this.seriesDropdown, 0);
			this.Controls.SetChildIndex(this.fromCalculationDropdown, 0);
			this.Controls.SetChildIndex(this.toCalculationDropdown, 0);
			this.Controls.SetChildIndex(this.fromValueTextBox, 0);
			this.Controls.SetChildIndex(this.toValueTextBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="RadioButton", Justification="This is a naming inconsistency with Microsoft .NET's Control naming convention and open for future revision.")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="ComboBox", Justification="This is a naming inconsistency with Microsoft .NET's Control naming convention and open for future revision.")]
		private System.Windows.Forms.RadioButton useValueRadio;
		private System.Windows.Forms.Label fromLabel;
		private System.Windows.Forms.Label toLabel;
		private System.Windows.Forms.RadioButton seriesLinkRadio;
		private System.Windows.Forms.Label seriesLabel;
		private System.Windows.Forms.Label fromCalculationLabel;
		private System.Windows.Forms.Label toCalculationLabel;
		private System.Windows.Forms.ComboBox seriesDropdown;
		private System.Windows.Forms.ComboBox fromCalculationDropdown;
		private System.Windows.Forms.ComboBox toCalculationDropdown;
		private System.Windows.Forms.TextBox fromValueTextBox;
		private System.Windows.Forms.TextBox toValueTextBox;
	}

	/// <summary>
	/// Adds no members; it exposes the form above through MenuContainer.
	/// </summary>
	[SuppressMessage("Microsoft.Usage", "CA2301:EmbeddableTypesInContainersRule", MessageId="ChartFX.WinForms.Internal.UI.SectionGridLineDataOptionCtrl", Justification="This base class will be removed in the next version.")]
	internal sealed class SectionGridLineDataOptionCtrl : MenuContainer<SectionGridLineDataOptionForm>
	{
	}
}
