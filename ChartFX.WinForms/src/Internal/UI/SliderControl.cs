/*
 * Draws a slider with a thumb image on a gradient track and maps mouse drags and keyboard keys to
 * an integer position from 0 to a range derived from the minimum and maximum. The thumb rectangle
 * is recomputed only in OnPaint, and mouse hit-testing reads that rectangle, so clicks act on the
 * thumb as last painted. Every position change goes through SetValue, which raises the
 * value-changed handlers and repaints. User drags and key presses also raise the value-committed
 * handlers, while direct SetValue calls do not. Two static helpers convert between percentages and
 * values in a min/max span.
 */
#region Using directives

using ChartFX.WinForms.Properties;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

#endregion

namespace ChartFX.WinForms.Internal.UI
{
	[ToolboxItem(false)]
	sealed internal class SliderControl : Control
	{
		private System.Drawing.Rectangle trackRect;

		private System.Drawing.Rectangle thumbRect;

		private int thumbSize;

		private int maximum;

		private int minimum;

		private int range;

		private double currentValue = 0.0;

		private bool horizontal;

		private bool showFocus;

		private bool hover;

		private bool dragging;

		private double dragStartValue = 0.0;

		private Point dragStartPoint = new Point(0, 0);

		private Image thumbImage;

		private Image hotThumbImage;

		private Image pressedThumbImage;

		private EventHandler valueChanged;

		private EventHandler valueCommitted;

		public SliderControl()
		{
			// Double-buffered user painting lets OnPaint clear and redraw the whole control
			// without flicker.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			ImageList imageList = new ImageList();
			imageList.ImageSize = new Size(18, 18);
			// The strip is cut into 18x18 tiles; tiles 12, 13 and 14 give the normal, pressed and
			// hot thumbs, and the thumb's pixel size is the tile width.
			imageList.Images.AddStrip(ImageResources.SliderIconStripBitmap);
			thumbImage = imageList.Images[12];
			pressedThumbImage = imageList.Images[14];
			hotThumbImage = imageList.Images[13];
			thumbSize = thumbImage.Width;
			Cursor = Cursors.Hand;
		}

		internal void AddValueChanged(EventHandler handler)
		{
			this.valueChanged = (EventHandler)Delegate.Combine(this.valueChanged, handler);
		}
		internal void RemoveValueChanged(EventHandler handler)
		{
			this.valueChanged = (EventHandler)Delegate.Remove(this.valueChanged, handler);
		}
		protected override void Dispose(bool disposing)
		{
		    if (disposing)
            {
                thumbImage.Dispose();
                pressedThumbImage.Dispose();
            }
		    base.Dispose(disposing);
		}
		private bool HitThumb(int x, int y)
		{
			bool result;
			if (thumbRect.Contains(x, y))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		private void BeginDrag(int x, int y)
		{
			dragStartValue = currentValue;
			dragging = true;
			dragStartPoint = new System.Drawing.Point(x, y);
		}
		private void DragTo(int x, int y)
		{
		    // A pixel offset from the press point is scaled by range over the usable track length,
		    // which is the track length less 3 and the thumb size. With a 200-pixel track, an
		    // 18-pixel thumb and a range of 9, moving 40 pixels adds 40*9/179, about 2.01, to the
		    // start value.
		    int num2 = (!horizontal) ? trackRect.Height : trackRect.Width;
		    double num = (!horizontal) ? (dragStartValue + (double)((y - dragStartPoint.Y) * range) / (double)(num2 - 3 - thumbSize)) : (dragStartValue + (double)((x - dragStartPoint.X) * range) / (double)(num2 - 3 - thumbSize));
		    num = Math.Min(num, (double)range);
		    num = Math.Max(num, 0.0);
		    // Compared before SetValue overwrites currentValue, so commit fires only when the
		    // rounded position actually moves. SetValue itself truncates rather than rounds.
		    bool flag = (int)(num + 0.5) != (int)(currentValue + 0.5);
		    SetValue((int)num);
		    if (flag)
		    {
		        OnValueCommitted(EventArgs.Empty);
		    }
		    Invalidate();
		}
		private void EndDrag()
		{
			dragging = false;
			Invalidate();
		}
		private bool IsDragging()
		{
			return dragging;
		}
		public int GetValue()
		{
			return (int)currentValue;
		}
		public void SetValue(int value)
		{
		    // Only negatives are clamped here; the upper bound is enforced by callers such as
		    // DragTo and OnKeyDown.
		    currentValue = ((value > 0) ? value : 0);
		    if (valueChanged != null)
		    {
		        valueChanged(this, EventArgs.Empty);
		    }
		    Invalidate();
		}
		public int GetMaximum()
		{
			return maximum;
		}
		public void SetMaximum(int value)
		{
			maximum = value;
			// Positions run from 0 to range, so a maximum of 10 and minimum of 0 give positions 0
			// to 9.
			range = maximum - minimum - 1;
			Invalidate();
		}
		public int GetMinimum()
		{
			return minimum;
		}
		public void SetMinimum(int value)
		{
			minimum = value;
			range = maximum - minimum - 1;
			Invalidate();
		}
		public bool GetReadOnly()
		{
			return horizontal;
		}
		public void SetReadOnly(bool value)
		{
			// This flag selects the horizontal layout used by painting, dragging and arrow-key
			// handling.
			horizontal = value;
			Invalidate();
		}
		public void AddValueCommitted(EventHandler handler)
		{
			this.valueCommitted = (EventHandler)Delegate.Combine(this.valueCommitted, handler);
		}
		public void RemoveValueCommitted(EventHandler handler)
		{
			this.valueCommitted = (EventHandler)Delegate.Remove(this.valueCommitted, handler);
		}
		private void OnValueCommitted(EventArgs e)
		{
			if (valueCommitted != null)
			{
				valueCommitted(this, e);
			}
		}
		private bool IsScrollable()
		{
		    // Nothing but the background is drawn while the maximum is zero or less or the control
		    // is hidden.
		    return maximum > 0 && Visible;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
		    e.Graphics.Clear(BackColor);
		    if (!this.IsScrollable()) {
		        return;
		    }
		    Graphics graphics = e.Graphics;
		    int num2 = (!horizontal) ? trackRect.Height : trackRect.Width;
		    // The thumb offset is the free track length times the value fraction. For example,
		    // with width 200, thumb 18, range 9 and value 3, the offset is 182*3/9 = 60 pixels.
		    int num3 = (int)((num2 - thumbSize) * currentValue / range);
		    if (horizontal) {
		        thumbRect = new Rectangle(trackRect.X + num3, trackRect.Y + 2, thumbSize, trackRect.Height - 3);
		    }
		    else {
		        thumbRect = new Rectangle(trackRect.X + 2, trackRect.Top + num3, trackRect.Width - 3, thumbSize);
		    }
		    if (horizontal) {
		        // A 4-pixel groove is centred across the track and shaded from white to the dark
		        // control colour.
		        var rect1 = new Rectangle(trackRect.X + 1, (trackRect.Y + trackRect.Bottom - 4) / 2 + 1, trackRect.Width - 2, 4);
		        using (var brush = new LinearGradientBrush(new Point(0, 0), new Point(0, 4), Color.White, SystemColors.ControlDark))
		            graphics.FillRectangle(brush, rect1);
		    }
		    else {
		        var rect1 = new Rectangle((trackRect.X + trackRect.Right - 4) / 2 + 1, trackRect.Y + 1, 4, trackRect.Height - 2);
		        using (var brush = new LinearGradientBrush(new Point(0, 0), new Point(4, 0), Color.White, SystemColors.ControlDark))
		            graphics.FillRectangle(brush, rect1);
		    }
		    // The pressed image wins over the hot one, and the image is centred across the thumb
		    // rectangle.
		    graphics.DrawImage(dragging ? pressedThumbImage : (hover ? hotThumbImage : thumbImage), (thumbRect.X + thumbRect.Right - thumbImage.Width) / 2, thumbRect.Y);
		    if (!showFocus || !Focused) {
		        return;
		    }
		    // A focus rectangle is drawn only when keyboard cues ask for it and the control has
		    // focus.
		    ControlPaint.DrawFocusRectangle(e.Graphics, thumbRect);
		}
		protected override void OnResize(EventArgs e)
		{
			// The track is shrunk by one pixel on the right and bottom so drawing stays inside the
			// client area.
			trackRect = ClientRectangle;
			trackRect.Width--;
			trackRect.Height--;
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
		    base.OnMouseDown(e);
		    if (!Visible) {
		        return;
		    }
		    if (TabStop) {
		        Focus();
		    }
		    // Pressing the thumb starts a drag. Pressing elsewhere calls DragTo with the previous
		    // drag start, so the thumb jumps by that offset.
		    if (HitThumb(e.X, e.Y)) {
		        BeginDrag(e.X, e.Y);
		    }
		    else {
		        DragTo(e.X, e.Y);
		    }
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool flag = hover;
			// Hover state drives which thumb image is painted; while dragging, every move
			// repositions the thumb.
			this.hover = HitThumb(e.X, e.Y);
			flag = (hover == flag);
			if (flag)
			{
				Invalidate();
			}
			if (IsDragging())
			{
				DragTo(e.X, e.Y);
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragging)
			{
				EndDrag();
			}
		}
		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues(e);
			showFocus = e.ShowFocus;
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
		protected override bool IsInputKey(Keys keyData)
		{
			bool result;
			// Page and Home/End keys are always claimed; arrow keys are claimed only along the
			// slider's axis, so the others can still move focus.
			if (base.IsInputKey(keyData) || keyData == Keys.Next || keyData == Keys.Prior || keyData == Keys.End || keyData == Keys.Home)
			{
				result = true;
			}
			else if (horizontal)
			{
				result = keyData == Keys.Left || keyData == Keys.Right;
			}
			else
			{
				result = keyData == Keys.Up || keyData == Keys.Down;
			}
			return result;
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int num = 0;
			Keys keyCode = e.KeyCode;
			switch (keyCode)
			{
			case Keys.Prior:
				num = -1;
				break;
			case Keys.Next:
				num = 1;
				break;
			case Keys.End:
				// The delta lands the value exactly on range.
				num = range - (int)currentValue;
				break;
			case Keys.Home:
				// The delta lands at -1, which the clamp below turns into 0.
				num = -((int)currentValue + 1);
				break;
			case Keys.Left:
			case Keys.Up:
				num = -1;
				break;
			case Keys.Right:
			case Keys.Down:
				num = 1;
				break;
			default:
				return;
			}
			{
				// The clamp keeps the result within 0..range; no events fire when the position
				// does not change.
				int num2 = Math.Min(Math.Max(this.GetValue() + num, 0), range);
				if (num2 == currentValue)
				{
					return;
				}
				SetValue(num2);
				OnValueCommitted(EventArgs.Empty);
			}
		}
		public bool CanScroll()
		{
			return GetMaximum() > 1;
		}
		internal static float PercentToValue(float min, float max, float percent)
		{
			// Linear interpolation: min 10, max 20 and 50 percent give 15.
			return min + percent / 100f * (max - min);
		}
		internal static int ValueToPercent(float min, float max, float value)
		{
			// The inverse of PercentToValue, truncated: min 10, max 20 and value 15.9 give 59.
			return (int)((value - min) / (max - min) * 100f);
		}
	}
}
