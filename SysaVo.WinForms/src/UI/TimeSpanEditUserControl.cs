/*
 * Shows a TimeSpan as text in a TextBox, with a small NumericUpDown beside it, and lets the user
 * edit the value segment by segment. The text is built from a format string: the tokens d, h, m, s
 * and f become zero-padded numbers, while quoted text and separator characters are copied as they
 * stand. ParseFormat rebuilds both the text and the list of segment positions from Format and
 * Value. Key, mouse and up-down handlers look up the segment under the caret in that list and turn
 * each edit into a delta added to Value. The Value setter clamps the result to MinValue/MaxValue,
 * raises ValueChanged and re-renders when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal.UI
{
	[DefaultEvent("ValueChanged")]
	public class TimeSpanEditUserControl : UserControl
	{
		/// <summary>
		/// Pixel width given to the up-down button by the Width setter; the text box gets the rest.
		/// </summary>
		private const int UpDownBorderWidth = 18;
		/// <summary>
		/// Characters that end a pending token; the quote starts literal mode and the others are
		/// appended to the text unchanged.
		/// </summary>
		private const string Separator = ".': ";

	private enum TimeUnit
	{
		Days = 0,
		Hours = 1,
		Minutes = 2,
		Seconds = 3,
		Milliseconds = 4
	}

	/// <summary>
	/// Where one token's digits sit in the displayed text: Start is the first character and End is
	/// Start plus the digit count.
	/// </summary>
	private class FormatSegment
	{
		public string Token { get; set; }
		public TimeUnit Unit { get; set; }
		public string FormatText { get; set; }
		public int Start { get; set; }
		public int End { get; set; }

		/// <summary>
		/// Compares every property, so a collection lookup such as IndexOf matches a segment by its
		/// content.
		/// </summary>
		public override bool Equals(object obj)
		{
			FormatSegment seg = obj as FormatSegment;

			if (seg == null)
				return false;

			if (this.Token != seg.Token)
				return false;

			if (this.Unit != seg.Unit)
				return false;

			if (this.FormatText != seg.FormatText)
				return false;

			if (this.Start != seg.Start)
				return false;

			return this.End == seg.End;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	private class EntryCollection : Collection<FormatSegment>
	{
		/// <summary>
		/// Treats End as inclusive, so a caret just after a segment's digits still maps to it; for
		/// "000 days 00:00:00", index 11 returns the hours segment (9..11) and not the colon, while
		/// index 5 inside "days" returns null.
		/// </summary>
		public FormatSegment FindSegmentAt(int index)
		{
			FormatSegment retval = null;

			foreach (FormatSegment sd in this)
			{
				if (sd.Start <= index && sd.End >= index)
				{
					retval = sd;
					break;
				}
			}

			return retval;
		}
	}

	/// <summary>
	/// An apostrophe opens and closes a literal run that is copied without being read as tokens.
	/// </summary>
	private const char FieldSeparator = '\'';

	/// <summary>
	/// Segments are kept in display order, which the caret navigation methods depend on.
	/// </summary>
	private EntryCollection _parsedFormat;
	private TimeSpan _currentValue;
	private TimeSpan _minValue;
	private TimeSpan _maxValue;
	private string _format;
	private EventHandler _valueChanged;

	private IContainer components = null;
	private NumericUpDown m_nudTimeSpan;
	private FlowLayoutPanel flowLayoutPanel1;
	private TextBox m_txtDisplay;

	/// <summary>
	/// InitializeComponent must run first because ParseFormat writes to m_txtDisplay.Text; with the
	/// default format, a zero value renders as "000 days 00:00:00".
	/// </summary>
	public TimeSpanEditUserControl()
	{
		this.InitializeComponent();

		_currentValue = TimeSpan.Zero;
		_minValue = TimeSpan.Zero;
		_maxValue = TimeSpan.MaxValue;
		this._format = "d 'days' h:m:s";

		this.ParseFormat();

		// The inner box's focus changes are reported as the control's own through base, which
		// bypasses the OnGotFocus/OnLostFocus overrides below.
		this.m_txtDisplay.GotFocus += this.GotFocusHandler;
		this.m_txtDisplay.LostFocus += this.LostFocusHandler;
	}

	private void LostFocusHandler(object sender, EventArgs e)
	{
		if (this.Focused == false)
			base.OnLostFocus(e);
	}

	private void GotFocusHandler(object sender, EventArgs e)
	{
		base.OnGotFocus(e);
	}

	private void RaiseValueChanged()
	{
		if (this._valueChanged != null)
			this._valueChanged(this, new EventArgs());
	}

	/// <summary>
	/// Walks the format one character at a time, gathering token letters in currentSegment and
	/// output text in sb. A null or empty format returns early and keeps the previous text and
	/// segments.
	/// </summary>
	private void ParseFormat()
	{
		if (string.IsNullOrEmpty(this.Format))
			return;

		this._parsedFormat = new EntryCollection();

		StringBuilder sb = new StringBuilder();
		bool parsingField = false;
		string currentSegment = string.Empty;
		string formatcopy = this.Format;
		int currentIndex = 0;

		char currentChar = default(char);

		while (currentIndex < formatcopy.Length)
		{
			currentChar = formatcopy[currentIndex];

			if (parsingField)
			{
				if (currentChar == FieldSeparator)
					parsingField = !parsingField;
				else
					sb.Append(currentChar);
			}
			else if (Separator.IndexOf(currentChar) != -1)
			{
				// The pending token is rendered before the separator is appended, so the recorded
				// offsets match the final text.
				if (!string.IsNullOrEmpty(currentSegment))
				{
					this.ParseCommand(currentSegment, sb);
					currentSegment = string.Empty;
				}

				if (currentChar == FieldSeparator)
					parsingField = !parsingField;
				else
					sb.Append(currentChar);
			}
			else
				currentSegment += currentChar;

			++currentIndex;
		}

		// Renders a token that ends the format with no separator after it.
		if (currentSegment.Length != 0)
			this.ParseCommand(currentSegment, sb);

		m_txtDisplay.Text = sb.ToString();
	}

	/// <summary>
	/// Reads the component matching the token's unit from Value, pads it and records where it lands
	/// in sb.
	/// </summary>
	private void ParseCommand(string command, StringBuilder sb)
	{
		FormatSegment sd = this.GetCommand(command);

		int value;

		switch (sd.Unit)
		{
			case TimeUnit.Days:
				value = this.Value.Days;
				break;

			case TimeUnit.Hours:
				value = this.Value.Hours;
				break;

			case TimeUnit.Minutes:
				value = this.Value.Minutes;
				break;

			case TimeUnit.Seconds:
				value = this.Value.Seconds;
				break;

			case TimeUnit.Milliseconds:
				value = this.Value.Milliseconds;
				break;

			default:
				throw new NotSupportedException();
		}

		// For example, 5 days with "000" gives "005"; a larger day count produces more digits and
		// a wider segment.
		string sv = value.ToString(sd.FormatText);

		sd.Start = sb.Length;
		sb.Append(sv);
		sd.End = sd.Start + sv.Length;
		this._parsedFormat.Add(sd);
	}

	/// <summary>
	/// The number of repeated letters does not change the padding: "d" and "ddd" both give "000".
	/// Any other token throws NotSupportedException, which reaches callers of the Format setter.
	/// </summary>
	private FormatSegment GetCommand(string command)
	{
		FormatSegment segmentDescriptor = null;
		switch (command)
		{
			case "d":
			case "dd":
			case "ddd":

				segmentDescriptor = new FormatSegment();

				segmentDescriptor.Token = command;
				segmentDescriptor.Unit = TimeUnit.Days;
				segmentDescriptor.FormatText = "000";

				break;

			case "h":
			case "hh":

				segmentDescriptor = new FormatSegment();

				segmentDescriptor.Token = command;
				segmentDescriptor.Unit = TimeUnit.Hours;
				segmentDescriptor.FormatText = "00";

				break;

			case "m":
			case "mm":

				segmentDescriptor = new FormatSegment();

				segmentDescriptor.Token = command;
				segmentDescriptor.Unit = TimeUnit.Minutes;
				segmentDescriptor.FormatText = "00";

				break;

			case "s":
			case "ss":

				segmentDescriptor = new FormatSegment();

				segmentDescriptor.Token = command;
				segmentDescriptor.Unit = TimeUnit.Seconds;
				segmentDescriptor.FormatText = "00";

				break;

			case "f":
			case "ff":
			case "fff":

				segmentDescriptor = new FormatSegment();

				segmentDescriptor.Token = command;
				segmentDescriptor.Unit = TimeUnit.Milliseconds;
				segmentDescriptor.FormatText = "000";

				break;

			default:
				throw new NotSupportedException(string.Format("Command not found '{0}'", command));
		}

		return segmentDescriptor;
	}

	private void ModifySegmentValue(int value)
	{
		this.ModifySegmentValue(value, m_txtDisplay.SelectionStart, m_txtDisplay.SelectionLength, true);
	}

	/// <summary>
	/// Adds value units of the segment's unit to the whole TimeSpan, so carries happen: 23 hours
	/// plus 1 becomes one more day and 0 hours. The result then passes through the clamping Value
	/// setter.
	/// </summary>
	private void ModifySegmentValue(int value, int start, int length, bool adjustSelectionAfterModifying)
	{
		FormatSegment sd = _parsedFormat.FindSegmentAt(start);

		if (sd == null)
			return;

		switch (sd.Unit)
		{
			case TimeUnit.Days:
				Value = _currentValue.Add(new TimeSpan(value, 0, 0, 0));
				break;

			case TimeUnit.Hours:
				Value = _currentValue.Add(new TimeSpan(value, 0, 0));
				break;

			case TimeUnit.Minutes:
				Value = _currentValue.Add(new TimeSpan(0, value, 0));
				break;

			case TimeUnit.Seconds:
				Value = _currentValue.Add(new TimeSpan(0, 0, value));
				break;

			case TimeUnit.Milliseconds:
				Value = _currentValue.Add(new TimeSpan(0, 0, 0, 0, value));
				break;
		}

		// true selects the whole segment (arrow keys, up-down); false keeps the given caret
		// position (typing).
		if (adjustSelectionAfterModifying)
		{
			m_txtDisplay.SelectionStart = sd.Start;
			m_txtDisplay.SelectionLength = sd.End - sd.Start;
		}
		else
		{
			m_txtDisplay.SelectionStart = start;
			m_txtDisplay.SelectionLength = length;
		}
	}

	/// <summary>
	/// Rebuilds the segment's digits with ch written at position last. Selected digits before it
	/// become zeros and the other digits are copied from the text. For example, hours "07" at 9..11
	/// with the caret at 10 and '3' typed gives "03"; the delta is -4, and the caret then moves to
	/// the minutes segment.
	/// </summary>
	private void AddCharacterToCurrentSegment(char ch, int index)
	{
		FormatSegment sd = _parsedFormat.FindSegmentAt(index);

		if (sd == null)
			return;

		// find the position that receives the character
		int last;
		if (m_txtDisplay.SelectionLength == 0)
			last = index;
		else
			last = Math.Min(index + m_txtDisplay.SelectionLength - 1, sd.End - 1);

		string v = string.Empty;

		// make a new value from the old one; selected digits in front of the character become zeros
		int begin = sd.Start;

		while (begin < sd.End)
		{
			if (begin >= index && begin < last)
			{
				v = v + '0';
			}
			else if (begin == last)
			{
				v = v + ch;
			}
			else
			{
				v = v + m_txtDisplay.Text[begin];
			}

			++begin;
		}

		// get the integer value from the string
		int old = int.Parse(v);

		// compute the difference to the current value of the segment
		switch (sd.Unit)
		{
			case TimeUnit.Days:
				old = old - _currentValue.Days;
				break;

			case TimeUnit.Hours:
				old = old - _currentValue.Hours;
				break;

			case TimeUnit.Minutes:
				old = old - _currentValue.Minutes;
				break;

			case TimeUnit.Seconds:
				old = old - _currentValue.Seconds;
				break;

			case TimeUnit.Milliseconds:
				old = old - _currentValue.Milliseconds;
				break;
		}

		// The caret goes past the written digit; when it reaches End, the inclusive lookup still
		// finds this segment.
		++last;
		this.ModifySegmentValue(old, last, 0, false);

		// move on to the next segment once the end of this one is reached
		if (last == sd.End)
		{
			int next = _parsedFormat.IndexOf(sd) + 1;

			if (next < _parsedFormat.Count)
				m_txtDisplay.SelectionStart = _parsedFormat[next].Start;
		}
	}

	/// <summary>
	/// Moves one character within a segment and jumps over gaps to the next segment's start. From
	/// caret 3 (end of days), index 4 is not inside days, so the caret goes to the hours start, 9.
	/// The result is clamped to the last segment's End.
	/// </summary>
	private void SelectFollowingComponent(int index)
	{
		++index;

		foreach (FormatSegment sd in this._parsedFormat)
		{
				if (index <= sd.Start)
				{
					index = sd.Start;
					break;
				}

				if (index <= sd.End)
					break;
		}

		FormatSegment previous = this._parsedFormat[this._parsedFormat.Count - 1];

		if (index > previous.End)
			index = previous.End;

			m_txtDisplay.SelectionStart = index;
			m_txtDisplay.SelectionLength = 0;
	}

	/// <summary>
	/// Mirror of SelectFollowingComponent, scanning segments from last to first. From caret 9,
	/// index 8 lies between days and hours, so the caret goes to the days end, 3. The result is
	/// clamped to the first segment's Start.
	/// </summary>
	private void SelectPreviousComponent(int index)
	{
		if (index == 0)
			return;

		--index;

		List<FormatSegment> reversed = new List<FormatSegment>(this._parsedFormat);
		reversed.Reverse();

		foreach (FormatSegment sd in reversed)
		{
			if (index >= sd.End)
			{
				index = sd.End;
				break;
			}

			if (index >= sd.Start)
				break;
		}

		FormatSegment first = this._parsedFormat[0];

		if (index < first.Start)
			index = first.Start;

		m_txtDisplay.SelectionStart = index;
		m_txtDisplay.SelectionLength = 0;
	}

	/// <summary>
	/// The up-down ranges from -1 to 1, so each click applies a one-unit step and the control is
	/// then reset to zero. The reset raises this handler again with 0, which the check ignores.
	/// </summary>
	private void UpdateUpDownButtonClick(object sender, EventArgs e)
	{
		int value = (int) m_nudTimeSpan.Value;

		if (value != 0)
		{
			this.ModifySegmentValue(value);
			this.m_nudTimeSpan.Value = new Decimal(0);
		}

		// focus events are supressed when updating the value
		// so we need to move the focus back to the control (if it is focused)
		if (this.m_nudTimeSpan.Focused)
		{
			// The selection is saved because moving focus can change it.
			int start = this.m_txtDisplay.SelectionStart;
			int length = this.m_txtDisplay.SelectionLength;

			this.m_txtDisplay.Focus();

			this.m_txtDisplay.SelectionStart = start;
			this.m_txtDisplay.SelectionLength = length;
		}
	}

	/// <summary>
	/// SuppressKeyPress stops the TextBox from editing its own text; every change goes through
	/// Value and a re-render.
	/// </summary>
	private void KeyDownHandler(object sender, KeyEventArgs e)
	{
		int index;

		if (e.Handled == false)
		{
			switch (e.KeyCode)
			{
				case Keys.Right:

					this.SelectFollowingComponent(m_txtDisplay.SelectionStart + m_txtDisplay.SelectionLength);

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;

				case Keys.Up:

					this.ModifySegmentValue(1);

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;

				case Keys.Left:

					this.SelectPreviousComponent(m_txtDisplay.SelectionStart);

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;

				case Keys.Down:

					this.ModifySegmentValue(-1);

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;

				case Keys.Delete:

					// set the number at the cursor to zero and leave the cursor at its original location
					index = m_txtDisplay.SelectionStart;

					this.AddCharacterToCurrentSegment('0', index);

					m_txtDisplay.SelectionStart = index;

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;

				// With no selection, the digit before the caret is zeroed; at caret 0 the index
				// becomes -1, no segment is found, and Math.Max keeps the caret valid.
				case Keys.Back:

                    index = m_txtDisplay.SelectionStart;

                    if (m_txtDisplay.SelectionLength == 0)
                        index--;

					this.AddCharacterToCurrentSegment('0', index);
					m_txtDisplay.SelectionStart = Math.Max(0, index);

					e.Handled = true;
					e.SuppressKeyPress = true;

					break;
			}
		}
	}

	/// <summary>
	/// Every character is marked handled so the TextBox never inserts it; only digits change the
	/// value.
	/// </summary>
	private void KeyPressHandler(object sender, KeyPressEventArgs e)
	{
		char ch;

		if (e.Handled == false)
		{
			ch = e.KeyChar;

			if (ch >= '0' && ch <= '9')
			{
				this.AddCharacterToCurrentSegment(ch, m_txtDisplay.SelectionStart);
			}
            e.Handled = true;
		}
	}

	/// <summary>
	/// Attached to MouseUp. After a drag selection, it widens the selection to the nearest segment,
	/// searching forward from the selection start and then backward; plain clicks are left alone.
	/// </summary>
	private void PreviewMouseDown(object sender, MouseEventArgs e)
	{
		int index;
		FormatSegment sd;

		if (m_txtDisplay.SelectionLength <= 0)
			return;

		index = m_txtDisplay.SelectionStart;
		sd = _parsedFormat.FindSegmentAt(index);

		while (sd == null && index < m_txtDisplay.Text.Length)
		{
			sd = _parsedFormat.FindSegmentAt(++index);
		}

		if (sd == null)
		{
			index = m_txtDisplay.SelectionStart;

			while (sd == null && index >= 0)
			{
				sd = _parsedFormat.FindSegmentAt(--index);
			}
		}

		if (sd != null)
		{
			m_txtDisplay.SelectionStart = sd.Start;
			m_txtDisplay.SelectionLength = sd.End - sd.Start;
		}
	}

	/// <summary>
	/// Entering or leaving the box drops any selection and keeps only the caret.
	/// </summary>
	private void FocusHandler(object sender, EventArgs e)
	{
		m_txtDisplay.SelectionLength = 0;
	}

	private void LeaveHandler(object sender, EventArgs e)
	{
		m_txtDisplay.SelectionLength = 0;
	}

	/// <summary>
	/// Left empty so that lost focus is raised only by LostFocusHandler, after checking that the
	/// control itself has lost focus.
	/// </summary>
	protected override void OnLostFocus(EventArgs e)
	{
	}

	/// <summary>
	/// Focus given to the user control is passed on to the text box.
	/// </summary>
	protected override void OnGotFocus(EventArgs e)
	{
		m_txtDisplay.Focus();
	}

	/// <summary>
	/// Returns the rendered text; assigned text is ignored because the text always comes from Value
	/// and Format.
	/// </summary>
	public override string Text
	{
		get { return m_txtDisplay.Text; }
		set { }
	}

	/// <summary>
	/// Declared with new, so it only takes effect when called through this type.
	/// </summary>
	public new int Height
	{
		get { return base.Height; }
		set
		{
			m_txtDisplay.Height = value;
			m_nudTimeSpan.Height = value;
			base.Height = value;
		}
	}

	/// <summary>
	/// For example, 160 gives 18 pixels to the up-down and 142 to the text box, matching the
	/// designer sizes.
	/// </summary>
	public new int Width
	{
		get { return base.Width; }
		set
		{
			if (value <= UpDownBorderWidth)
			{
				m_nudTimeSpan.Width = value;
				m_txtDisplay.Width = 0;
			}
			else
			{
				m_nudTimeSpan.Width = UpDownBorderWidth;
				m_txtDisplay.Width = value - UpDownBorderWidth;
			}

			base.Width = value;
		}
	}

	/// <summary>
	/// Clamps to MaxValue first and then to MinValue. ValueChanged is raised before ParseFormat, so
	/// handlers reading Text still see the old text.
	/// </summary>
	public TimeSpan Value
	{
		get { return _currentValue; }
		set
		{
			if (value > this.MaxValue)
				value = MaxValue;
			if (value < this.MinValue)
				value = MinValue;

			if (_currentValue != value)
			{
				_currentValue = value;
				this.RaiseValueChanged();
				this.ParseFormat();
			}
		}
	}

	/// <summary>
	/// Throws if above MaxValue, so when raising both bounds set MaxValue first; the current value
	/// is pulled up if needed.
	/// </summary>
	public TimeSpan MinValue
	{
		get { return _minValue; }
		set
		{
			if (value > this._maxValue)
				throw new ArgumentException();

			this._minValue = value;

			if (this.Value < value)
				this.Value = value;
		}
	}

	/// <summary>
	/// Throws if below MinValue; the current value is pulled down if needed.
	/// </summary>
	public TimeSpan MaxValue
	{
		get { return _maxValue; }
		set
		{
			if (value < this._minValue)
				throw new ArgumentException();

			this._maxValue = value;

			if (this.Value > value)
				this.Value = value;
		}
	}

	/// <summary>
	/// "g" and "G" expand to fixed patterns. The string is stored before ParseFormat runs, so an
	/// unsupported token throws after _format has changed.
	/// </summary>
	public string Format
	{
		get { return this._format; }
		set
		{
			//
			// Create the short-style TimeSpan format.
			//
			if (value == "g")
				_format = "h:m:s";
			//
			// Create the long-style TimeSpan format.
			//
			else if (value == "G")
				_format = "d h:m:s.f";
			else this._format = value;

			this.ParseFormat();
		}
	}
		
	/// <summary>
	/// Stores handlers in the delegate field that RaiseValueChanged invokes.
	/// </summary>
	public event EventHandler ValueChanged
	{
		add { this._valueChanged  += value; }
		remove { this._valueChanged -= value; }
	}

	/// <summary>
	/// Re-raises the inner box's TextChanged as the control's own.
	/// </summary>
	private void TexstChangedHandler(object sender, EventArgs e)
	{
		this.OnTextChanged(e);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The text box and the up-down sit side by side in a docked flow panel, and the text box's
	/// key, mouse and focus events are routed to the handlers above.
	/// </summary>
	private void InitializeComponent()
	{
		this.m_nudTimeSpan = new NumericUpDown();
		this.flowLayoutPanel1 = new FlowLayoutPanel();
		this.m_txtDisplay = new TextBox();
		((ISupportInitialize)(this.m_nudTimeSpan)).BeginInit();
		this.flowLayoutPanel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// m_nudTimeSpan
		// 
		this.m_nudTimeSpan.Location = new Point(142, 3);
		this.m_nudTimeSpan.Margin = new Padding(0, 3, 0, 3);
		this.m_nudTimeSpan.Maximum = new decimal(new int[] { 1, 0, 0, 0 });
		this.m_nudTimeSpan.Minimum = new decimal(new int[] { 1, 0, 0, int.MinValue });
		this.m_nudTimeSpan.Name = "m_nudTimeSpan";
		this.m_nudTimeSpan.Size = new Size(18, 20);
		this.m_nudTimeSpan.TabIndex = 1;
		this.m_nudTimeSpan.TabStop = false;
		this.m_nudTimeSpan.ValueChanged += new EventHandler(this.UpdateUpDownButtonClick);
		// 
		// flowLayoutPanel1
		// 
		this.flowLayoutPanel1.Controls.Add(this.m_txtDisplay);
		this.flowLayoutPanel1.Controls.Add(this.m_nudTimeSpan);
		this.flowLayoutPanel1.Dock = DockStyle.Fill;
		this.flowLayoutPanel1.Location = new Point(0, 0);
		this.flowLayoutPanel1.Name = "flowLayoutPanel1";
		this.flowLayoutPanel1.Size = new Size(160, 26);
		this.flowLayoutPanel1.TabIndex = 8;
		// 
		// m_txtDisplay
		// 
		this.m_txtDisplay.BackColor = SystemColors.Window;
		this.m_txtDisplay.HideSelection = false;
		this.m_txtDisplay.Location = new Point(0, 3);
		this.m_txtDisplay.Margin = new Padding(0, 3, 0, 3);
		this.m_txtDisplay.Name = "m_txtDisplay";
		this.m_txtDisplay.Size = new Size(142, 20);
		this.m_txtDisplay.TabIndex = 11;
		this.m_txtDisplay.TextChanged += new EventHandler(this.TexstChangedHandler);
		this.m_txtDisplay.Enter += new EventHandler(this.FocusHandler);
		this.m_txtDisplay.KeyDown += new KeyEventHandler(this.KeyDownHandler);
		this.m_txtDisplay.KeyPress += new KeyPressEventHandler(this.KeyPressHandler);
		this.m_txtDisplay.Leave += new EventHandler(this.LeaveHandler);
		this.m_txtDisplay.MouseUp += new MouseEventHandler(this.PreviewMouseDown);
		// 
		// TimeSpanEditUserControl
		// 
		this.Controls.Add(this.flowLayoutPanel1);
		this.Name = "TimeSpanEditUserControl";
		this.Size = new Size(160, 26);
		((ISupportInitialize)(this.m_nudTimeSpan)).EndInit();
		this.flowLayoutPanel1.ResumeLayout(false);
		this.flowLayoutPanel1.PerformLayout();
		this.ResumeLayout(false);
	}
}
}
