/*
 * Turns a CheckBox into a flat, menu-styled toggle button that shows an image to the left of
 * centered text, with separate color sets for the checked and unchecked states. Each color
 * property stores its value and, when the current Checked state matches, writes it straight into
 * FlatAppearance. The mouse and CheckedChanged overrides then reapply the matching set as the
 * pointer enters, presses, releases or leaves, and when Checked changes. The unchecked background
 * is BackColor itself rather than a separate field.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
	public class ImageTextCheckBox : CheckBox
	{
		public ImageTextCheckBox()
		{
			this.FlatStyle = FlatStyle.Flat;
			// With AutoCheck off, clicking never toggles Checked. Calling code must set Checked,
			// and that routes through OnCheckedChanged to restyle the button.
			this.AutoCheck = false;
			this.Appearance = Appearance.Button;
			this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.UnCheckedMouseDownBorderColor = this.CheckedMouseDownBorderColor = MenuColors.MenuBorderHighlighted;
			this.UnCheckedMouseOverBorderColor = this.CheckedMouseOverBorderColor = MenuColors.MenuBorderSeparatorLight;
			this.BackColor = ProfessionalColors.MenuStripGradientBegin;
			this.CheckedBorderColor = MenuColors.MenuBorderHighlighted;
			// This reads the BackColor assigned just above, so the unchecked border and background
			// colors start as the menu gradient color. Moving these lines before that assignment
			// would copy the control's default BackColor instead.
			this.UnCheckedBorderColor = this.BackColor;
			this.CheckedBackColor = ProfessionalColors.MenuStripGradientBegin;
			this.UnCheckedBackColor = this.BackColor;
			this.UnCheckedMouseDownBackColor = this.CheckedMouseDownBackColor = this.BackColor;
			this.CheckedMouseOverBackColor = this.UnCheckedMouseOverBackColor = this.BackColor;
		}

		#region IMPLEMENTATION

		/// <summary>
		/// Restores the resting checked look. It also puts back FlatAppearance.CheckedBackColor,
		/// which OnMouseDown replaces with the pressed color.
		/// </summary>
		private void ApplyCheckedStyles()
		{
			FlatButtonAppearance appearance = this.FlatAppearance;
			appearance.BorderColor = this.CheckedBorderColor;
			appearance.MouseDownBackColor = this.CheckedMouseDownBackColor;
			appearance.MouseOverBackColor = this.CheckedMouseOverBackColor;
			appearance.CheckedBackColor = this.CheckedBackColor;
		}

		/// <summary>
		/// Restores the resting unchecked look. UnCheckedBackColor aliases BackColor, so the final
		/// assignment writes the control's current BackColor back to itself.
		/// </summary>
		private void ApplyUnCheckedStyles()
		{
			FlatButtonAppearance appearance = this.FlatAppearance;
			appearance.BorderColor = this.UnCheckedBorderColor;
			appearance.MouseDownBackColor = this.UnCheckedMouseDownBackColor;
			appearance.MouseOverBackColor = this.UnCheckedMouseOverBackColor;
			this.BackColor = this.UnCheckedBackColor;
		}

		/// <summary>
		/// Chooses the hover colors for the current Checked state. Both pointer entry and a release
		/// inside the button use it.
		/// </summary>
		private void ApplyMouseOverStyles()
		{
			if(this.Checked)
			{
				this.FlatAppearance.MouseOverBackColor = this.CheckedMouseOverBackColor;
				this.FlatAppearance.BorderColor = this.CheckedMouseOverBorderColor;
			}
			else
			{
				this.FlatAppearance.MouseOverBackColor = this.UnCheckedMouseOverBackColor;
				this.FlatAppearance.BorderColor = this.UnCheckedMouseOverBorderColor;
			}
		}

		#endregion

		#region CUSTOM PROPERTIES

		#region BORDER

		/// <summary>
		/// These four are plain auto-properties, so nothing repaints when they change. They are
		/// read only in OnMouseDown and ApplyMouseOverStyles, so a new value shows on the next
		/// hover or press.
		/// </summary>
		public Color CheckedMouseDownBorderColor { get; set; }
		public Color CheckedMouseOverBorderColor { get; set; }
		public Color UnCheckedMouseDownBorderColor { get; set; }
		public Color UnCheckedMouseOverBorderColor { get; set; }

		private Color m_checkedBorderColor;
		public Color CheckedBorderColor
		{
			get
			{
				return m_checkedBorderColor;
			}
			// Always stores the value but only applies it while checked. Otherwise
			// ApplyCheckedStyles picks it up on the next state change or mouse leave.
			set
			{
				m_checkedBorderColor = value;

				if(this.Checked)
				{
					this.FlatAppearance.BorderColor = value;
				}
			}
		}

		private Color m_unCheckedBorderColor;
		public Color UnCheckedBorderColor
		{
			get
			{
				return m_unCheckedBorderColor;
			}
			set
			{
				m_unCheckedBorderColor = value;

				if(!this.Checked)
				{
					this.FlatAppearance.BorderColor = value;
				}
			}
		}

		#endregion

		#region CHECKED

		private Color m_checkedBackColor;
		public Color CheckedBackColor
		{
			get
			{
				return m_checkedBackColor;
			}
			set
			{
				// FlatAppearance.CheckedBackColor only paints while checked, so it is safe to
				// write at once in either state.
				m_checkedBackColor = this.FlatAppearance.CheckedBackColor = value;
			}
		}

		/// <summary>
		/// Has no backing field: reading or writing this property reads or writes BackColor.
		/// </summary>
		public Color UnCheckedBackColor
		{
			get
			{
				return this.BackColor;
			}
			set
			{
				this.BackColor = value;
			}
		}

		private Color m_checkedMouseOverBackColor;
		public Color CheckedMouseOverBackColor
		{
			get
			{
				return m_checkedMouseOverBackColor;
			}
			set
			{
				m_checkedMouseOverBackColor = value;

				if(this.Checked)
				{
					this.FlatAppearance.MouseOverBackColor = value;
				}
			}
		}

		private Color m_checkedMouseDownBackColor;
		public Color CheckedMouseDownBackColor
		{
			get
			{
				return m_checkedMouseDownBackColor;
			}
			set
			{
				m_checkedMouseDownBackColor = value;

				if(this.Checked)
				{
					this.FlatAppearance.MouseDownBackColor = value;
				}
			}
		}

		private Color m_unCheckedMouseOverBackColor;
		public Color UnCheckedMouseOverBackColor
		{
			get
			{
				return m_unCheckedMouseOverBackColor;
			}
			set
			{
				m_unCheckedMouseOverBackColor = value;

				if(!this.Checked)
				{
					this.FlatAppearance.MouseOverBackColor = value;
				}
			}
		}

		private Color m_unCheckedMouseDownBackColor;
		public Color UnCheckedMouseDownBackColor
		{
			get
			{
				return m_unCheckedMouseDownBackColor;
			}
			set
			{
				m_unCheckedMouseDownBackColor = value;

				if(!this.Checked)
				{
					this.FlatAppearance.MouseDownBackColor = value;
				}
			}
		}

		#endregion

		#endregion


		#region EVENT OVERRIDES

		protected override void OnMouseLeave(EventArgs args)
		{
			base.OnMouseLeave(args);

			if(this.Checked)
			{
				this.ApplyCheckedStyles();
			}
			else
			{
				this.ApplyUnCheckedStyles();
			}
		}

		protected override void OnMouseEnter(EventArgs args)
		{
			base.OnMouseEnter(args);

			this.ApplyMouseOverStyles();
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			base.OnMouseUp(args);

			// The release point is in client coordinates. Inside the button it keeps the hover
			// look; outside, it falls back to the resting colors for the state.
			if(this.DisplayRectangle.Contains(args.Location))
			{
				this.ApplyMouseOverStyles();
			}
			else if(this.Checked)
			{
				this.ApplyCheckedStyles();
			}
			else
			{
				this.ApplyUnCheckedStyles();
			}
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			base.OnMouseDown(args);

			if(this.Checked)
			{
				// When checked, the press swaps the checked background itself. ApplyCheckedStyles
				// later restores it from CheckedBackColor.
				this.FlatAppearance.CheckedBackColor = this.CheckedMouseDownBackColor;
				this.FlatAppearance.BorderColor = this.CheckedMouseDownBorderColor;
			}
			else
			{
				// Unchecked press writes FlatAppearance.MouseDownBackColor, so BackColor (which is
				// also UnCheckedBackColor) keeps its resting value.
				this.FlatAppearance.MouseDownBackColor = this.UnCheckedMouseDownBackColor;
				this.FlatAppearance.BorderColor = this.UnCheckedMouseDownBorderColor;
			}
		}

		protected override void OnCheckedChanged(EventArgs args)
		{
			// The new colors are applied before the base call raises CheckedChanged, so handlers
			// already see the updated appearance.
			if(this.Checked)
			{
				this.ApplyCheckedStyles();
			}
			else
			{
				this.ApplyUnCheckedStyles();
			}

			base.OnCheckedChanged(args);
		}

		#endregion
	}
}
