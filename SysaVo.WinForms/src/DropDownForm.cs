/*
 * Shows a borderless popup that closes itself on a click outside it, on Escape, when it loses
 * activation, or when the pointer stays outside it for the timer interval. Mouse-leave handlers on
 * every control start the timer, moving back inside stops it, and mouse capture lets a click
 * outside reach OnMouseDown. A nested popup set through InnerForm keeps this one open, gets
 * forwarded mouse events, moves with it and clears itself from this form when it closes. On
 * showing, the form is pushed inside its screen's working area and animated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace SysaVo.WinForms.Internal
{
	[ToolboxItem(false)]
	public class DropDownForm : Form
	{
		/// <summary>
		/// Milliseconds the pointer may stay outside the form before toolTick closes it.
		/// </summary>
		private const int timeOut = 2000;
		private const int animateTime = 250;
		private Timer timer;
		/// <summary>
		/// Child popup; while set, neither the timer nor deactivation closes this form.
		/// </summary>
		private DropDownForm innerForm;
		/// <summary>
		/// Set in OnClosing so OnDeactivate during closing does not call Close again.
		/// </summary>
		private bool isClosing;
		private bool autoClose;
		private System.ComponentModel.IContainer components;
		private int m_ParentControlHeight;

		[DllImport("user32", EntryPoint="AnimateWindow")]
		[CLSCompliant(false)]
		public static extern int AnimateWindow(HandleRef wnd, uint time, uint flags);

		protected bool AutoClose
		{
			get
			{
				return autoClose;
			}
			set
			{
				autoClose = value;
			}
		}

		public DropDownForm()
		{
			autoClose = true;

			InitializeComponent();
		}
		/// <summary>
		/// Hooks every control already in the tree, so leaving any child is noticed; controls added
		/// after OnCreateControl get no handler.
		/// </summary>
		private void rAddHandler(Control root)
		{
			attachMouseLeave(root);

			foreach (Control control in root.Controls)
				rAddHandler(control);
		}

		private void attachMouseLeave(Control control)
		{
			control.MouseLeave += new EventHandler(rMouseLeave);
		}

		private void EnsureVisible()
		{
			Screen screen = Screen.FromPoint(this.Location);
			Rectangle wa = screen.WorkingArea;
			if (!wa.Contains(Bounds))
				AdjustScreenPos(wa, Bounds);
		}

		/// <summary>
		/// Right and bottom overflow shift the form back by the overflow, e.g. right edge 2000
		/// against 1920 moves X left by 80; the left and top checks run last, so a form larger than
		/// the area keeps its top-left corner visible.
		/// </summary>
		private void AdjustScreenPos(Rectangle wa, Rectangle bb)
		{
			Point p = this.Location;
			if (bb.Right > wa.Right)
				p.X -= bb.Right - wa.Right;

			if (bb.Bottom > wa.Bottom)
				p.Y -= bb.Bottom - wa.Bottom;

			if (bb.Left < wa.Left)
				p.X = wa.Left;

			if (bb.Top < wa.Top)
				p.Y = wa.Top;

			this.Location = p;
		}

		/// <summary>
		/// Unsubscribing and clearing the field makes HasDependantWindows false again, so the timer
		/// or deactivation can close this form later.
		/// </summary>
		private void childFormclosed(object sender, FormClosedEventArgs e)
		{
			innerForm.FormClosed -= new FormClosedEventHandler(childFormclosed);
			innerForm = null;
			this.Focus();
		}

		/// <summary>
		/// The timer is not stopped here, so with an inner form open it tries again each interval.
		/// </summary>
		private void toolTick(object sender, System.EventArgs e)
		{
			if (this.HasDependantWindows)
				return;

			Close();
		}

		private void rMouseLeave(object sender, System.EventArgs e)
		{
			// Leaving a child control into this form's own client area also raises MouseLeave, so
			// the timer starts only when the pointer is really outside.
			if (innerForm != null)
				innerForm.rMouseLeave(sender, e);

			Rectangle r = this.ClientRectangle;
			if (!r.Contains(this.PointToClient(Control.MousePosition)) && AutoClose)
			{
				if (timer != null)
					timer.Start();

				// Taking capture back routes a later click outside the form to OnMouseDown.
				Capture = CaptureProtected;
			}
		}

		protected virtual void SetLocation(Point newLocation)
		{
			if (Location != newLocation)
			{
				// The inner form keeps its offset: moving from (100,100) to (120,90) shifts an
				// inner form at (300,200) to (320,190).
				if (innerForm != null)
					innerForm.Location = new Point(
						innerForm.Location.X + newLocation.X - Location.X,
						innerForm.Location.Y + newLocation.Y - Location.Y);

				base.Location = newLocation;

				if (Visible)
					EnsureVisible();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Rectangle r = this.ClientRectangle;
			if (r.Contains(this.PointToClient(Control.MousePosition)))
			{
				if (timer != null)
					timer.Stop();
	   			// Releasing capture lets child controls receive mouse input again.
	   			this.Capture = false;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Capture = false;
			base.OnMouseDown(e);

			if (innerForm != null)
				innerForm.OnMouseDown(e);
			else
			{
				Rectangle r = this.ClientRectangle;
				// With no inner form, a click outside the client area closes the popup.
				if (!r.Contains(this.PointToClient(Control.MousePosition)) && this.Visible)
					this.Close();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x08000000;
				
				if (!DesignMode)
				{
					cp.Style = unchecked((int)0x82000000);
				}

				cp.ClassStyle |= 0x00020800;

				cp.Parent = IntPtr.Zero;

				return cp;
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			rAddHandler(this);
		}

		/// <summary>
		/// Escape closes the popup, as a click outside it does.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (!isClosing && !HasDependantWindows)
				Close();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);

			isClosing = true;
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			if (timer != null)
			{
				timer.Tick -= new EventHandler(toolTick);
				timer.Dispose();
			}
		}

		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		protected override void SetVisibleCore(bool value)
		{
			if (value)
			{
				EnsureVisible();

				// The handle must exist before capture can be taken.
				if (!this.IsHandleCreated)
                    this.CreateHandle();

				Capture = CaptureProtected;
			}

			base.SetVisibleCore(value);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);


			if (Visible)
			{
				// Created on first show only; it runs only after the pointer leaves.
				if (!this.DesignMode && timer == null)
				{
					timer = new System.Windows.Forms.Timer();
					timer.Interval = timeOut;
					timer.Tick += new EventHandler(toolTick);
				}

				AnimateForm(true);
			}
		}

		private void AnimateForm(bool visible)
		{
			try
			{
				HandleRef hWnd = new HandleRef(this, this.Handle);
				int t = animateTime;
				int style = 0x00080000 | (visible ? 0 : 0x00010000);

				AnimateWindow(hWnd, (uint)t, (uint)style);
			}
			catch (System.Security.SecurityException)
			{
				//swallow
			}
		}

		protected virtual bool CaptureProtected
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Virtual so subclasses can report other windows that must keep the popup open.
		/// </summary>
		protected virtual bool HasDependantWindows
		{
			get
			{
				return innerForm != null;
			}
		}
		/// <summary>
		/// Hidden with new, so only setters using a DropDownForm reference go through SetLocation;
		/// a Form or Control reference bypasses it.
		/// </summary>
		public new Point Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				SetLocation(value);
			}
		}

		public int ParentControlHeight
		{
			get
			{
				return m_ParentControlHeight;
			}
			set
			{
				m_ParentControlHeight = value;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DropDownForm InnerForm
		{
			get
			{
				return innerForm;
			}
			set
			{
				// Unsubscribing before closing keeps childFormclosed from clearing the newly
				// assigned form.
				if (innerForm != null)
				{
					innerForm.FormClosed -= new FormClosedEventHandler(childFormclosed);
					innerForm.Close();
				}

				innerForm = value;

				if (innerForm != null)
					innerForm.FormClosed += new FormClosedEventHandler(childFormclosed);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DropDownForm
			// 
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "DropDownForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);

		}
#endregion
	}
}
