/*
 * Provides a drop-down button for choosing the granularity of a date-time filter and keeps
 * attached date pickers in step with it. SetDataField fills the options from the field's content
 * type and selects a default. Each picker added to Pickers is given the custom display format for
 * the current level, and all pickers are reformatted whenever the selection changes. A selection
 * change then raises LevelChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;

namespace SysaVo.WinForms.Data.Internal
{
	/// <summary>
	/// Lets the Windows Forms designer create a LevelChanged handler when the control is
	/// double-clicked.
	/// </summary>
	[DefaultEvent("LevelChanged")]
	internal class DateTimeLevelEditor : DropDownImageButton
	{
		private const string TimeCustomFormat = "hh:mm:ss tt";
		private const string ExactTimeCustomFormat = "dd MMM,yyyy - hh:mm:ss tt";
		private const string DayCustomFormat = "dd MMM,yyyy";
		private const string DayOfMonthCustomFormat = "dd";
		private const string MonthAndYearCustomFormat = "MMMM,yyyy";
		private const string MonthOfYearCustomFormat = "MMMM";
		private const string YearCustomFormat = "yyyy";

		/// <summary>
		/// CurrentFormat indexes this array by the numeric value of DateTimeLevel, so its order
		/// must follow that enum's values. For example, "dd MMM,yyyy" shows 05 Mar,2020 at Day
		/// level.
		/// </summary>
		private static readonly string[] g_formats =
			new String[]{ ExactTimeCustomFormat, TimeCustomFormat, DayCustomFormat,
						 DayOfMonthCustomFormat, MonthOfYearCustomFormat, YearCustomFormat, MonthAndYearCustomFormat};

		public DateTimeLevelEditor()
			: base()
		{
		}

		private MonitoredCollection<DateTimePicker> m_pickers = null;
		private DateTimeDataField m_dataField;

		public void SetDataField(DateTimeDataField dataField)
		{
			m_dataField = dataField;
			Initialize();
		}

		/// <summary>
		/// Date-only fields get five options with Day selected. Time fields get ExactTime and Time,
		/// with ExactTime selected. Any other content gets all seven, with index 2 (Day) selected.
		/// Items are appended, and m_dataField must be set before this runs because its ContentType
		/// is read.
		/// </summary>
		private void Initialize()
		{
			if (m_dataField.ContentType == DateTimeDataField.DateTimeContent.Date)
			{
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Day, Text = Resources.FilterLevelDay});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.DayOfMonth, Text = Resources.FilterLevelDayOfMonth});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.MonthOfYear, Text = Resources.FilterLevelMonthOfYear});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Year, Text = Resources.FilterLevelYear});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.MonthAndYear, Text = Resources.FilterLevelMonthAndYear});
				SelectedIndex = 0;
			}
			else if (m_dataField.ContentType == DateTimeDataField.DateTimeContent.Time)
			{
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.ExactTime, Text = Resources.FilterLevelExactTime});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Time, Text = Resources.FilterLevelTime});
				SelectedIndex = 0;
			}
			else
			{
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.ExactTime, Text = Resources.FilterLevelExactTime});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Time, Text = Resources.FilterLevelTime});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Day, Text = Resources.FilterLevelDay});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.DayOfMonth, Text = Resources.FilterLevelDayOfMonth});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.MonthOfYear, Text = Resources.FilterLevelMonthOfYear});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.Year, Text = Resources.FilterLevelYear});
				Items.Add(new DropDownButtonOption { Value = (int)DateTimeLevel.MonthAndYear, Text = Resources.FilterLevelMonthAndYear});
				SelectedIndex = 2;
			}
		}

		private string CurrentFormat
		{
			get
			{
				return g_formats[(int)Level];
			}
		}

		private void SetFormatToPickers()
		{
			foreach (DateTimePicker picker in Pickers)
				picker.CustomFormat = CurrentFormat;
		}

		void m_pickers_CollectionChanged(object sender, ListChangedEventArgs e)
		{
			// Only newly added pickers are formatted here; pickers already in the collection are
			// updated by SetFormatToPickers when the level changes.
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				DateTimePicker picker = m_pickers[e.NewIndex];
				picker.Format = DateTimePickerFormat.Custom;
				picker.CustomFormat = CurrentFormat;
			}
		}

		[Browsable(false)]
		public MonitoredCollection<DateTimePicker> Pickers
		{
			get
			{
				// The collection is created on first use and its change handler is attached once,
				// so pickers added through it are formatted as they arrive.
				if (m_pickers == null)
				{
					m_pickers = new MonitoredCollection<DateTimePicker>();
					m_pickers.CollectionChanged += new ListChangedEventHandler(m_pickers_CollectionChanged);
				}

				return m_pickers;
			}
		}

		public DateTimeLevel Level
		{
			get
			{
				// Reads the selected option's Value back as a level; the options store levels as
				// int.
				return (DateTimeLevel)SelectedValue;
			}
			set
			{
				if ((DateTimeLevel)SelectedValue != value)
					SelectedValue = (int)value;
			}
		}

		protected override void OnSelectedValueChanged(object sender)
		{
			// Pickers are reformatted before LevelChanged fires, so handlers already see the new
			// format.
			base.OnSelectedValueChanged(sender);
			SetFormatToPickers();
			OnLevelChanged(EventArgs.Empty);
		}

		protected void OnLevelChanged(EventArgs args)
		{
			// The handler is copied to a local so it cannot become null between the check and the
			// call.
			EventHandler eh = LevelChanged;
			if (eh != null)
				eh(this, args);
		}

		public event EventHandler LevelChanged;
	}
}
