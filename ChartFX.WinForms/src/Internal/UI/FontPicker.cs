/*
 * Provides a WinForms control for choosing a font name, size, bold/italic/underline style and text
 * color, and reports changes through SelectedFontChanged and SelectedColorChanged. The font-name
 * list is built once per process on a thread-pool thread, which keeps only families that offer
 * both a regular face and a combined bold-italic-underline face; the first drop-down waits on a
 * shared lock for that work. Edits to the name, size or style controls all go through
 * UpdateSelectedFont, which rebuilds the font and raises the font event. The SelectedFont setter
 * raises a flag so that its own writes to those controls do not feed back into that update.
 */
namespace ChartFX.WinForms.Internal.UI
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Threading;
    using SysaVo.WinForms.Internal.UI;

    [ToolboxItem(false)]
    public sealed class FontPicker : UserControl
    {
	    Font m_selectedFont;
		Color m_selectedColor, m_defaultColor;
        bool m_displayCompact = false;
      
        bool m_bShowGradientBackground = true;
        
        private event EventHandler m_selectedFontChanged;
        private event EventHandler m_selectedColorChanged;
        private System.ComponentModel.IContainer components;
        private Label m_lblFont;
        private Label m_lblSize;
        private ComboBox m_selectedFontName;
        private ComboBox m_selectedFontSize;
        private Label m_lblColor;
        private ColorPickerButton m_textColorPicker;
        private BiuSelector m_biuSelector;
        /// <summary>
        /// Set only while the SelectedFont setter writes to the child controls, so that the
        /// TextChanged and SelectedIndexChanged handlers they trigger do not rebuild the font or
        /// raise SelectedFontChanged.
        /// </summary>
        bool m_bPerformInternalPropertySetter;

		/// <summary>
		/// Sizes offered in the size drop-down. Items are stored as floats, so the SelectedFont
		/// setter must select with a float value for a match.
		/// </summary>
		static readonly float[] g_fonts = new float[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
		/// <summary>
		/// Shared by all instances. It is assigned inside the lock before the background
		/// enumeration is queued, so the enumeration is queued only once per process.
		/// </summary>
		static volatile List<string> g_monoFontStyleFilter;
		static object g_syncRoot = new object();
		/// <summary>
		/// Stays null until GetMoreFonts finishes filling the list. It is used only as a completion
		/// marker.
		/// </summary>
		static volatile object g_monoFontFilter = null;

        public FontPicker()
        {
			// SupportsTransparentBackColor must be set before BackColor is made Transparent,
			// because WinForms rejects a transparent back color otherwise.
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);

            BackColor = Color.Transparent;

			// The child controls are created here, and FillFontSize and ApplyLabels below depend
			// on them, so this call must come first.
			InitializeComponent();

			StartMonoFontStyleFilterCalculation();
            
            FillFontSize();
            ApplyLabels();
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
			// The brush is sized to the parent's client area, expressed in this control's
			// coordinates. This lets a gradient line up with the parent's background rather than
			// restart at this control's edge.
			Rectangle rect = RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle));
			Brush bg = ControlStyleUtils.CreateBackgroundBrush(rect, ShowGradientBackground);
			e.Graphics.FillRectangle(bg, e.ClipRectangle);
            if (ShowGradientBackground)
            {
				bg.Dispose();
            }
        }

		/// <summary>
		/// Uses double-checked locking. The volatile read skips the lock once the list exists, and
		/// the second check inside the lock stops two controls created at the same time from both
		/// queuing an enumeration.
		/// </summary>
		private void StartMonoFontStyleFilterCalculation()
		{
			if (g_monoFontStyleFilter == null)
			{
				lock (g_syncRoot)
				{
					if (g_monoFontStyleFilter == null)
					{
						g_monoFontStyleFilter = new List<string>();

						ThreadPool.QueueUserWorkItem(new WaitCallback(GetMoreFonts));
					}
				}
			}
		}

        /// <summary>
        /// Suspends layout while the combo box is cleared and refilled with one item per entry in
        /// g_fonts, which is 16 items.
        /// </summary>
        private void FillFontSize()
        {
            m_selectedFontSize.SuspendLayout();
            m_selectedFontSize.Items.Clear();
            int i = 0 ;
            while (i < g_fonts.Length){
                m_selectedFontSize.Items.Add(g_fonts[i]);
                i++;
            }
            m_selectedFontSize.ResumeLayout();
        }
        
        private void ApplyLabels()
        {
            // The label texts come from the chart's resource lookup. Only the size label has a
            // colon appended.
            m_lblFont.Text = Chart.GetResourceString("Font");
            m_lblSize.Text = Chart.GetResourceString("Size") + ":";
            m_lblColor.Text = Chart.GetResourceString("Color");
        }
        
        /// <summary>
        /// Keeps the cached color in step with the picker before forwarding the change to this
        /// control's own subscribers.
        /// </summary>
        private void OnColorPickerSelectedColorChanged(object sender, EventArgs e)
        {
            m_selectedColor = m_textColorPicker.SelectedColor;
            RaiseSelectedColorChanged(e);
        }
        
        private void OnSelectedFontNameDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            // An index below zero means there is no item to draw, for example in the edit portion.
            // Only the background and the focus rectangle are drawn then.
            if (e.Index < 0)
            {
                e.DrawFocusRectangle();
                return;
            }

            string name = m_selectedFontName.Items[e.Index].ToString();
            // Each family name is shown in its own face, at this control's font size. The
            // temporary font is disposed in the finally block even if drawing throws.
            Font font = new Font(name, Font.Size);

			try
			{
				using (var brush = new SolidBrush(e.ForeColor))
				using (var format = new StringFormat(StringFormatFlags.NoWrap))
				{
					format.LineAlignment = StringAlignment.Center;
					e.Graphics.DrawString(name, font, brush, e.Bounds, format);
				}
			}
			finally
			{
				font.Dispose();
			}
			e.DrawFocusRectangle();
        }
        
        /// <summary>
        /// Handles name and size edits, whether typed or picked from the list, and style changes
        /// from the style selector.
        /// </summary>
        private void UpdateSelectedFont(object sender, EventArgs e)
        {
            if (m_bPerformInternalPropertySetter)
                return;

            float fontSize = 0;
            string fontName = "";

            // Size text that cannot be parsed keeps the current size. For example, "abc" with a
            // 10pt font gives 10.
            if (!float.TryParse(m_selectedFontSize.Text, out fontSize))
            {
                fontSize = m_selectedFont.Size;
            }

            // Clamps the size to at least 1, so "0" or "-5" becomes 1.
            fontSize = Math.Max(fontSize, 1);
            fontName = m_selectedFontName.Text;
                
            // A new Font is built only when the name, size or style differs from the current one.
            // SelectedFontChanged is raised either way.
            if ((m_selectedFont.Name != fontName || m_selectedFont.Size != fontSize || m_selectedFont.Style != m_biuSelector.GetFontStyle()))
            {
                m_selectedFont = new Font(fontName, fontSize, m_biuSelector.GetFontStyle());
            }

            RaiseSelectedFontChanged(e);
        }

		/// <summary>
		/// Holds g_syncRoot for the whole enumeration, so FillFontSelector's empty lock blocks
		/// while this work is running.
		/// </summary>
		private static void GetMoreFonts(object _)
		{
			object syncRoot = g_syncRoot;
			lock (syncRoot)
			{
				foreach (var family in System.Drawing.FontFamily.Families)
				{
					if (!family.IsStyleAvailable(FontStyle.Regular))
						continue;

					// Requires the combined bold, italic and underline style as one flag set, not
					// each style separately.
					if (!family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic | FontStyle.Underline))
						continue;

					g_monoFontStyleFilter.Add(family.Name);
				}

				// Published only after every family has been added, which signals that the list is
				// complete.
				g_monoFontFilter = new object();
			}
		}

        internal void RaiseSelectedFontChanged(EventArgs value)
        {
            if (m_selectedFontChanged != null)
            {
                m_selectedFontChanged(this, value);
            }
        }
        
        internal void RaiseSelectedColorChanged(EventArgs value)
        {
            if (m_selectedColorChanged != null)
            {
                m_selectedColorChanged(this, value);
                return;
            }
        }
        
        #region Internals
        
        public bool DisplayCompact
        {
            get
            { 
                return m_displayCompact;
            }

            set
            { 
                m_displayCompact = value;

                // The compact layout moves the style selector under the name box and puts size and
                // color on a third row, in a 192x80 control. The wide layout uses two rows in a
                // 252x56 control.
                if (value)
                {                    
                    m_lblFont.Location = new Point(0, 3);
                    m_lblFont.Size = new Size(31, 13);

                    m_lblSize.Location = new Point(0, 56);
                    m_lblSize.Size = new Size(30, 13);

                    m_selectedFontName.Location = new Point(35, 1);
                    m_selectedFontName.Size = new Size(137, 21);

                    m_selectedFontSize.Location = new Point(35, 53);
                    m_selectedFontSize.Size = new Size(47, 21);

                    m_lblColor.Location = new Point(92, 56);
                    m_lblColor.Size = new Size(34, 13);

                    m_biuSelector.Location = new Point(35, 28);
                    m_biuSelector.Size = new Size(58, 20);

                    m_textColorPicker.Location = new Point(128, 53);
                    m_textColorPicker.Size = new Size(44, 24);

                    Size = new Size(192, 80);
                                        
                }
                else
                {
                    m_lblSize.Location = new Point(0, 36);
                    m_lblSize.Size = new Size(26, 13);

                    m_selectedFontName.Location = new Point(45, 1);
                    m_selectedFontName.Size = new Size(142, 21);

                    m_selectedFontSize.Location = new Point(45, 33);
                    m_selectedFontSize.Size = new Size(47, 21);

                    m_lblColor.Location = new Point(153, 36);
                    m_lblColor.Size = new Size(30, 13);

                    m_biuSelector.Location = new Point(190, 2);
                    m_biuSelector.Size = new Size(58, 20);

                    m_textColorPicker.Location = new Point(189, 33);
                    m_textColorPicker.Size = new Size(59, 24);

                    Size = new Size(252, 56);
                }

                Invalidate();

                
            }
        }
        
        /// <summary>
        /// Gets or sets a boolean value determining whether this control has background gradined
        /// </summary>
        public bool ShowGradientBackground
        {
            get { return m_bShowGradientBackground; }
            set
            {
				m_bShowGradientBackground = value;
				// Forwards the setting so the style selector paints a matching background.
				m_biuSelector.SetDrawBackground(value);
                Invalidate();
            }
        }      
        
        /// <summary>
        /// Gets or sets the currently selected font
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font SelectedFont
        {
            get { return m_selectedFont; }
            set 
	        {
                // Suppresses UpdateSelectedFont while the child controls are updated below, so
                // this assignment is stored as given and not rebuilt from the controls.
                m_bPerformInternalPropertySetter = true;
                
		        m_selectedFont = value;
                m_selectedFontName.SelectedItem = m_selectedFont.Name;
                m_selectedFontName.Text = m_selectedFont.Name;
                // The size is truncated to a whole number so it can match a g_fonts entry. For
                // example, 8.25 becomes 8f, and the text shows "8".
                m_selectedFontSize.SelectedItem = (float) (int) m_selectedFont.Size;
                m_selectedFontSize.Text = ((int) m_selectedFont.Size).ToString();
                m_biuSelector.SetFontStyle(m_selectedFont.Style);

                m_bPerformInternalPropertySetter = false;
	        }
        }
        
        /// <summary>
        /// Gets or sets the currently selected color
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color SelectedColor
        {
            get { return m_selectedColor; }
            set { 
				m_selectedColor = value;
                // Setting the picker's color may raise its change event, which reaches
                // OnColorPickerSelectedColorChanged.
                m_textColorPicker.SelectedColor = m_selectedColor;
            }
        }

		/// <summary>
		/// Gets or sets the default color.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Color DefaultColor
		{
			get { return m_defaultColor; }
			set
			{
				m_defaultColor = value;
				m_textColorPicker.DefaultColor = value;
			}
		}

        /// <summary>
        /// Triggered when the selected font changes
        /// </summary>
        public event EventHandler SelectedFontChanged
        {
            // A synchronized instance accessor locks on this control, so concurrent subscribe and
            // unsubscribe calls are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_selectedFontChanged += value; }            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_selectedFontChanged -= value; }
        }

        /// <summary>
        /// Triggered when the selected color changes
        /// </summary>
        public event EventHandler SelectedColorChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_selectedColorChanged += value; }            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_selectedColorChanged -= value; }
        }

        
        /// <summary>
        /// Fills the font name selector with appropriate font families
        /// </summary>
        private void FillFontSelector(object sender, EventArgs e)
        {
            // Entering and leaving the lock blocks while GetMoreFonts holds g_syncRoot.
            if (g_monoFontFilter == null)
            {
                // Waits for the background font enumeration to finish
                lock (g_syncRoot)
                {
                }
            }

            // Runs on every drop-down, but the list is filled only the first time, while the combo
            // box is still empty.
            if (m_selectedFontName.Items.Count != 0)
                return;

            this.m_selectedFontName.SuspendLayout();
            foreach(string familyName in g_monoFontStyleFilter)
	        {
                this.m_selectedFontName.Items.Add(familyName);
	        }
            this.m_selectedFontName.ResumeLayout();
        }
   
        /// <summary>
        /// Disposes the designer component container, if there is one, before running the base
        /// control disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Creates the child controls, lays them out in the wide arrangement, and wires their
        /// events. Name and size changes go through both SelectedIndexChanged and TextChanged to
        /// UpdateSelectedFont, and the name drop-down triggers the lazy fill of the font list.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblFont = new System.Windows.Forms.Label();
            this.m_lblSize = new System.Windows.Forms.Label();
            this.m_selectedFontName = new System.Windows.Forms.ComboBox();
            this.m_selectedFontSize = new System.Windows.Forms.ComboBox();
            this.m_lblColor = new System.Windows.Forms.Label();
            this.m_biuSelector = new BiuSelector();
            this.m_textColorPicker = new ColorPickerButton();
            this.SuspendLayout();

            this.m_lblFont.AutoSize = true;
            this.m_lblFont.Location = new System.Drawing.Point(0, 3);
            this.m_lblFont.Name = "m_lblFont";
            this.m_lblFont.Size = new System.Drawing.Size(31, 13);
            this.m_lblFont.TabIndex = 0;

            this.m_lblSize.AutoSize = true;
            this.m_lblSize.Location = new System.Drawing.Point(0, 36);
            this.m_lblSize.Name = "m_lblSize";
            this.m_lblSize.Size = new System.Drawing.Size(30, 13);
            this.m_lblSize.TabIndex = 3;

            this.m_selectedFontName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.m_selectedFontName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.m_selectedFontName.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_selectedFontName.DropDownHeight = 160;
            this.m_selectedFontName.DropDownWidth = 180;
            this.m_selectedFontName.FormattingEnabled = true;
            this.m_selectedFontName.IntegralHeight = false;
            this.m_selectedFontName.Location = new System.Drawing.Point(45, 1);
            this.m_selectedFontName.Margin = new System.Windows.Forms.Padding(3, 3, 2, 3);
            this.m_selectedFontName.Name = "m_selectedFontName";
            this.m_selectedFontName.Size = new System.Drawing.Size(142, 21);
            this.m_selectedFontName.TabIndex = 1;
            this.m_selectedFontName.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnSelectedFontNameDrawItem);
            this.m_selectedFontName.DropDown += new EventHandler(this.FillFontSelector);
            this.m_selectedFontName.SelectedIndexChanged += new EventHandler(this.UpdateSelectedFont);
            this.m_selectedFontName.TextChanged += new System.EventHandler(this.UpdateSelectedFont);
            
            this.m_selectedFontSize.DropDownHeight = 160;
            this.m_selectedFontSize.FormattingEnabled = true;
            this.m_selectedFontSize.IntegralHeight = false;
            this.m_selectedFontSize.Location = new System.Drawing.Point(45, 33);
            this.m_selectedFontSize.Name = "m_selectedFontSize";
            this.m_selectedFontSize.Size = new System.Drawing.Size(47, 21);
            this.m_selectedFontSize.TabIndex = 4;
            this.m_selectedFontSize.SelectedIndexChanged += new EventHandler(this.UpdateSelectedFont);
            this.m_selectedFontSize.TextChanged += new System.EventHandler(this.UpdateSelectedFont);
            
            this.m_lblColor.AutoSize = true;
            this.m_lblColor.Location = new System.Drawing.Point(153, 36);
            this.m_lblColor.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.m_lblColor.Name = "m_lblColor";
            this.m_lblColor.Size = new System.Drawing.Size(34, 13);
            this.m_lblColor.TabIndex = 5;
            
            
            this.m_biuSelector.BackColor = System.Drawing.SystemColors.Control;
            this.m_biuSelector.SetFontStyle(System.Drawing.FontStyle.Regular);
            this.m_biuSelector.Location = new System.Drawing.Point(190, 2);
            this.m_biuSelector.Margin = new System.Windows.Forms.Padding(1, 3, 3, 1);
            this.m_biuSelector.Name = "m_biuSelector";
            this.m_biuSelector.SetDrawBackground(false);
            this.m_biuSelector.Size = new System.Drawing.Size(58, 20);
            this.m_biuSelector.TabIndex = 2;
            this.m_biuSelector.AddStyleChanged(new System.EventHandler(this.UpdateSelectedFont));
            
            this.m_textColorPicker.AlwaysPaintBorderAndArrow = true;
            this.m_textColorPicker.BackColor = System.Drawing.SystemColors.Control;
            this.m_textColorPicker.DefaultColor = System.Drawing.Color.Empty;
            this.m_textColorPicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
            this.m_textColorPicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
            this.m_textColorPicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
            this.m_textColorPicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_textColorPicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_textColorPicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_textColorPicker.Location = new System.Drawing.Point(189, 33);
            this.m_textColorPicker.Margin = new System.Windows.Forms.Padding(1, 2, 3, 3);
            this.m_textColorPicker.Name = "m_textColorPicker";
            this.m_textColorPicker.Palette = null;
            this.m_textColorPicker.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.m_textColorPicker.Size = new System.Drawing.Size(59, 23);
            this.m_textColorPicker.TabIndex = 6;
            this.m_textColorPicker.UseVisualStyleBackColor = false;
            this.m_textColorPicker.SelectedColorChanged += new System.EventHandler(this.OnColorPickerSelectedColorChanged);

            this.Controls.Add(this.m_biuSelector);
            this.Controls.Add(this.m_lblColor);
            this.Controls.Add(this.m_textColorPicker);
            this.Controls.Add(this.m_selectedFontSize);
            this.Controls.Add(this.m_selectedFontName);
            this.Controls.Add(this.m_lblSize);
            this.Controls.Add(this.m_lblFont);
            this.Name = "FontPicker";
            this.Size = new System.Drawing.Size(252, 56);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
