/*
 * Lays out and paints a frame: optional border and background adornments, docked bars around the
 * edges, and a client area in the middle. LayoutBars is the core step. It measures the border,
 * gives each visible bar a slice of the rectangle, and stores the result in drawRect, backRect,
 * insideRect and origin. Paint, the mouse routing and the hit tests all read those stored
 * rectangles, so they reflect whichever layout ran last. For an image or page, BeginPaint lays out
 * for that target, DoPaint paints it, and EndPaint lays out again from OutsideRectangle. Mouse
 * messages go to the one bar under the cursor, or to the one holding capture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
namespace ChartFX.WinForms.Internal
{
	internal sealed partial class DockableFrame:IFrame
	{
		/// <summary>
		/// Bar that currently gets mouse messages. hoverBarRect is the area hit-tested for it.
		/// LayoutBars clears it because the rectangles may have moved.
		/// </summary>
		private IDockableBarMouse hoverBar;
		private Rectangle hoverBarRect;
		/// <summary>
		/// Receives mouse messages for the inside rectangle. It may stay null, and GetBarFromPoint
		/// then returns null even when the point is inside.
		/// </summary>
		private IDockableBarMouse clientMouse;
		/// <summary>
		/// Set on MouseDown and cleared on MouseUp, or when no bar is under the point. While it is
		/// set, messages keep going to hoverBar even after the cursor leaves its rectangle.
		/// </summary>
		private bool mouseCaptured;
		private IFrameClient client;
		private AreaMargins margins;
		private ChartFX.WinForms.Adornments.Internal.IAdornmentHost host;
		private ChartFX.WinForms.Adornments.Internal.IAdornment border;
		private ChartFX.WinForms.Adornments.Internal.IAdornment background;
		private Rectangle drawRect;
		private Rectangle backRect;
		private Point origin;
		/// <summary>
		/// Holds flags derived from the border adornment and from layout. LayoutBars sets Second to
		/// show the draw rectangle was fixed, and Fourth to show a border-flag update is still
		/// owed. UpdateBorderFlags sets First and Sixth.
		/// </summary>
		private ItemFlags itemFlags;
		private Rectangle insideRect;
		/// <summary>
		/// While nonzero, LayoutBars returns without doing anything. Dispose increments it.
		/// </summary>
		private int ignoreLayout;
		/// <summary>
		/// Kept in ZOrder order by GetInsertIndex. Layout, painting and hit testing all walk it
		/// front to back.
		/// </summary>
		private List<IDockableBar> bars;
		private Rectangle outsideRect;
		private Title title;

		public void SetClientMouse(IDockableBarMouse mouse)
		{
			this.clientMouse = mouse;
		}

		/// <summary>
		/// Maps a message kind to the matching bar callback. MouseLeave is ignored here because
		/// DispatchMouseMessage handles leaving itself.
		/// </summary>
		private void SendMouseMessage(IDockableBarMouse bar, DockableBarMouseMessage message, MouseEventArgs e)
		{
			switch (message)
			{
				case DockableBarMouseMessage.MouseHover:
					bar.OnMouseHover(e.Location);
					break;
				case DockableBarMouseMessage.MouseMove:
					bar.OnMouseMove(e);
					break;
				case DockableBarMouseMessage.MouseLeave:
					break;
				case DockableBarMouseMessage.MouseDown:
					bar.OnMouseDown(e);
					break;
				case DockableBarMouseMessage.MouseUp:
					bar.OnMouseUp(e);
					break;
				case DockableBarMouseMessage.MouseClick:
					bar.OnMouseClick(e);
					break;
				case DockableBarMouseMessage.MouseDoubleClick:
					bar.OnMouseDoubleClick(e);
					break;
			}
		}

		/// <summary>
		/// MouseLeave only ends the current hover. Any other message stays with hoverBar while
		/// capture is held or the point is still in its rectangle. Otherwise the old bar gets
		/// OnMouseLeave and a fresh hit test picks the new target. For example, a MouseDown over a
		/// bar followed by moves outside it keeps reaching that bar until MouseUp.
		/// </summary>
		public void DispatchMouseMessage(DockableBarMouseMessage message, MouseEventArgs e)
		{
			if (message == DockableBarMouseMessage.MouseLeave)
			{
				if (this.hoverBar != null)
				{
					this.hoverBar.OnMouseLeave();
					this.hoverBar = null;
				}
				return;
			}
			if (message == DockableBarMouseMessage.MouseDown)
			{
				this.mouseCaptured = true;
			}
			if (this.hoverBar != null)
			{
				if (this.mouseCaptured || this.hoverBarRect.Contains(e.Location))
				{
					// MouseUp releases capture before the bar sees it, so the next move can switch
					// bars.
					if (message == DockableBarMouseMessage.MouseUp)
					{
						this.mouseCaptured = false;
					}
					this.SendMouseMessage(this.hoverBar, message, e);
					return;
				}
				this.hoverBar.OnMouseLeave();
				this.hoverBar = null;
			}
			// The hover bar is replaced, so the new bar gets the same message that made the old
			// one lose hover. When no bar is hit, hoverBarRect is Rectangle.Empty and no bar
			// holds the capture.
			this.hoverBar = this.GetBarFromPoint(e.Location, out this.hoverBarRect);
			if (this.hoverBar != null)
			{
				this.SendMouseMessage(this.hoverBar, message, e);
			}
			else
			{
				this.mouseCaptured = false;
			}
		}

		/// <summary>
		/// The client area is tested first, so a bar rectangle overlapping insideRect never wins
		/// there. After that, the first visible bar in list order whose ClientRectangle holds the
		/// point is chosen. Bars that do not implement IDockableBarMouse are skipped.
		/// </summary>
		public IDockableBarMouse GetBarFromPoint(Point point, out Rectangle barRect)
		{
			if (this.insideRect.Contains(point))
			{
				barRect = this.insideRect;
				return this.clientMouse;
			}
			foreach (IDockableBar bar in ((IFrame)this).Bars)
			{
				if (!bar.Visible)
				{
					continue;
				}
				IDockableBarMouse mouse = bar as IDockableBarMouse;
				if (mouse == null)
				{
					continue;
				}
				Rectangle clientRectangle = bar.ClientRectangle;
				if (clientRectangle.Contains(point))
				{
					barRect = clientRectangle;
					return mouse;
				}
			}
			barRect = Rectangle.Empty;
			return null;
		}

		/// <summary>
		/// The adornment host is the client itself when it implements IAdornmentHost. Border and
		/// background adornments are attached to that host.
		/// </summary>
		public DockableFrame(IFrameClient client)
		{
			this.client = client;
			this.host = (client as IAdornmentHost);
			this.origin = new Point(0, 0);
			this.bars = new List<IDockableBar>();
		}
		
		/// <summary>
		/// Raising IgnoreLayout first makes any later LayoutBars call a no-op, so nothing lays out
		/// with adornments that are being disposed.
		/// </summary>
		public void Dispose()
		{
			((IFrame)this).IgnoreLayout++;
			if (this.border != null)
			{
				((IDisposable)this.border).Dispose();
				this.border = null;
			}
			if (this.background != null)
			{
				((IDisposable)this.background).Dispose();
				this.background = null;
			}
		}

		ChartFX.WinForms.Adornments.Internal.IAdornment IFrame.Border
		{
			get
			{
				return this.border;
			}
			// Attaching the host must happen before UpdateBorderFlags reads the adornment's flags.
			// The host is then asked to lay out again, since a new border changes the inside area.
			set
			{
				this.border = value;
				if (this.border != null)
				{
					this.border.Host = this.host;
				}
				this.UpdateBorderFlags(this.border);
				this.host.RecalcLayout(true);
			}
		}

		ChartFX.WinForms.Adornments.Internal.IAdornment IFrame.Background
		{
			get
			{
				return this.background;
			}
			// The new background is laid out at once into the drawRect and backRect from the last
			// layout, so it can paint before the next full layout.
			set
			{
				this.background = value;
				if (this.background != null)
				{
					this.background.Host = this.host;
					this.background.RecalcLayout((AdornmentItem)3, ref this.drawRect, ref this.backRect, 0);
				}
			}
		}

		IFrameAmbient IFrame.Ambient => this.client;

        /// <summary>
        /// True when the last layout fixed the draw rectangle; see the Second flag in LayoutBars.
        /// </summary>
        bool IFrame.FullBorder => 0 != (this.itemFlags & ItemFlags.Second);

        bool IFrame.HasSize
		{
			get
			{
				return 0 != (this.itemFlags & ItemFlags.Third);
			}
			set
			{
				if (value)
				{
					this.itemFlags |= ItemFlags.Third;
				}
				else
				{
					this.itemFlags &= ~ItemFlags.Third;
				}
			}
		}
		
		int IFrame.IgnoreLayout
		{
			get
			{
                return this.ignoreLayout;
			}
			set
			{
                this.ignoreLayout = value;
			}
		}

        Point IFrame.Origin => this.origin;

        Rectangle IFrame.InsideRectangle => this.insideRect;

        Rectangle IFrame.OutsideRectangle
		{
			get
			{
                return this.outsideRect;
			}
			set
			{
                this.outsideRect = value;
			}
		}

        AreaMargins IFrame.Margins => this.margins;

        Title IFrame.Title
		{
			get
			{
                return this.title;
			}
			set
			{
                this.title = value;
			}
		}

        System.Collections.Generic.IEnumerable<ChartFX.WinForms.Internal.IDockableBar> IFrame.Bars => this.bars;

		/// <summary>
		/// Fills info from the client and returns the frame's own border. The returned border is
		/// the stored one, not the built-in one Paint may create.
		/// </summary>
		public ChartFX.WinForms.Adornments.Internal.IAdornment GetAdornmentInfo(ref ChartFX.WinForms.Adornments.Internal.AdornmentInfo info)
		{
            this.client.GetAdornmentInfo(ref info);
			return this.border;
		}
		
		/// <summary>
		/// Lays out into a copy of OutsideRectangle, so the stored outside rectangle is never
		/// shrunk by the bars.
		/// </summary>
		public void RecalcLayout(IGraphicsEx gx, LayoutFlag what)
		{
			Rectangle rectangle = ((IFrame)this).OutsideRectangle;
            this.LayoutBars(gx, what, ref rectangle);
		}

		/// <summary>
		/// Steps, in order: run the border's layout; notify the client with PreLayout if the bar
		/// margins changed; let the client lay out unless NoVisible is set; let each visible bar
		/// that passes PaintTest take its slice; fix the draw rectangle; lay out the background;
		/// finally hand the client the remaining rect. The caller's rect ends up narrowed by the
		/// border.
		/// </summary>
		internal void LayoutBars(IGraphicsEx gx, LayoutFlag what, ref Rectangle rect)
		{
			if (this.ignoreLayout != 0)
			{
				return;
			}
			ChartFX.WinForms.Adornments.Internal.IAdornment adornment = this.border;
			// A frame without size skips layout. A full-layout request made now is remembered in
			// Fourth, so the border flags are refreshed on the next sized layout.
			if (!((IFrame)this).HasSize)
			{
				if ((what & LayoutFlag.FullLayout) != 0)
				{
					this.itemFlags |= ItemFlags.Fourth;
				}
				return;
			}
			// A zero-width or zero-height rectangle leaves all stored rectangles as they were.
			if (rect.Width == 0 || rect.Height == 0)
			{
				return;
			}
			// BuiltinBorder swaps in a temporary SimpleBorder for this pass only; the stored
			// border field is untouched. Full layout is forced so its flags get applied.
			if ((what & LayoutFlag.BuiltinBorder) != 0)
			{
				adornment = this.CreateBorder();
				what |= LayoutFlag.FullLayout;
			}
			if ((what & LayoutFlag.FullLayout) != 0 || (this.itemFlags & ItemFlags.Fourth) != 0)
			{
				this.itemFlags &= ~ItemFlags.Fourth;
				this.UpdateBorderFlags(adornment);
			}
			// The old margins are kept so PreLayout is only sent when the visible bars' gaps
			// changed.
			AreaMargins oldMargins = this.margins;
			this.CalcMargins();
			bool fullBorder = (this.itemFlags & ItemFlags.First) != 0;
			bool drawFixed = fullBorder;
			this.drawRect = rect;
			this.backRect = rect;
			if (adornment != null)
			{
				adornment.RecalcLayout((AdornmentItem)0, ref rect, ref this.backRect, 0);
			}
			// The event args carry the shrinking rectangle through the client and every bar. Their
			// m_rect is what is left once all bars have taken their share.
			BarLayoutEventArgs barLayoutEventArgs = new BarLayoutEventArgs(adornment, this.host, ref rect, gx, what);
			barLayoutEventArgs.m_rectBack = this.backRect;
			if (fullBorder)
			{
				barLayoutEventArgs.m_bFixDraw = false;
			}
			if (!this.margins.Equals(oldMargins))
			{
				this.client.LayoutClient(barLayoutEventArgs, LayoutClientState.PreLayout);
			}
			if ((what & LayoutFlag.NoVisible) == 0)
			{
				this.client.LayoutClient(barLayoutEventArgs, LayoutClientState.Layout);
			}
			if ((what & LayoutFlag.IgnoreBars) == 0)
			{
				foreach (IDockableBar current in this.bars)
				{
					if (current == null || !current.Visible || !current.PaintTest((ChartFX.WinForms.Adornments.Internal.PaintBar)what))
					{
						continue;
					}
					current.RecalcLayout(barLayoutEventArgs);
					// The first bar that leaves m_bCalcDraw cleared fixes drawRect from
					// m_rectDraw. Later bars cannot move it.
					if (!drawFixed && !barLayoutEventArgs.m_bCalcDraw)
					{
						drawFixed = true;
						this.drawRect = barLayoutEventArgs.m_rectDraw;
					}
				}
			}
			// If the bars left the draw rectangle uncomputed, FixDraw settles it from the args.
			// Even a frame with bars then ends with drawFixed set, unless it has a full border.
			if (!fullBorder && barLayoutEventArgs.m_bCalcDraw)
			{
				barLayoutEventArgs.FixDraw();
				drawFixed = true;
				this.drawRect = barLayoutEventArgs.m_rectDraw;
			}
			// For print-like layouts where nothing fixed the draw rectangle, the border is run
			// again with mode 1 over the inner rectangle. A local copy stands in for the
			// background rectangle in that call.
			if ((what & LayoutFlag.PrintLike) != 0 && !fullBorder && !drawFixed)
			{
				Rectangle rectangle = barLayoutEventArgs.m_rect;
				this.drawRect = barLayoutEventArgs.m_rect;
				if (adornment != null)
				{
					adornment.RecalcLayout((AdornmentItem)0, ref barLayoutEventArgs.m_rect, ref rectangle, 1);
				}
			}
			// The Second flag records whether drawRect was fixed. Paint uses it to decide whether
			// to draw the border, and FullBorder reports it.
			if (drawFixed)
			{
				this.itemFlags |= ItemFlags.Second;
			}
			else
			{
				this.itemFlags &= ~ItemFlags.Second;
			}
			if (this.background != null)
			{
				this.background.RecalcLayout((AdornmentItem)3, ref this.drawRect, ref this.backRect, 0);
			}
			this.origin = barLayoutEventArgs.m_rect.Location;
			// NoVisible chooses which final LayoutClientState the client receives.
			int layoutState = ((what & LayoutFlag.NoVisible) != 0) ? 3 : 1;
			this.client.LayoutClient(barLayoutEventArgs, (LayoutClientState)layoutState);
			this.insideRect = barLayoutEventArgs.m_rect;
			this.hoverBar = null;
		}
		
		/// <summary>
		/// Paints the border, the background, the bars and then the client. On return, rect holds
		/// insideRect. When bits 16 and 32 are clear, and bit 4096 or 8192 is set, a temporary
		/// SimpleBorder replaces a border whose flag 32 is clear, and it is treated as a full
		/// border.
		/// </summary>
		public ChartFX.WinForms.Adornments.Internal.PaintBar Paint(IGraphicsEx gx, ref Rectangle rect, ChartFX.WinForms.Adornments.Internal.PaintBar paintBar, Rectangle clipRect)
		{
            ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo = default(ChartFX.WinForms.Adornments.Internal.PaintInfo);
            paintInfo.gx = gx;
            paintInfo.rMain = this.insideRect;
            bool fullBorder = (this.itemFlags & ItemFlags.First) != 0;
            ChartFX.WinForms.Adornments.Internal.IAdornment adornment = this.border;
			if (((int)paintBar & 16) == 0 && ((int)paintBar & 12288) != 0 && adornment != null && ((int)adornment.Flags & 32) == 0)
			{
				adornment = this.CreateBorder();
				fullBorder = true;
			}
			// With bit 2 set, the caller's paintBar gains bit 8, but the returned result has bit 8
			// removed again.
			if (((int)paintBar & 2) != 0)
			{
				paintBar |= (ChartFX.WinForms.Adornments.Internal.PaintBar)8;
			}
			ChartFX.WinForms.Adornments.Internal.PaintBar result = paintBar;
			paintInfo.adornment = adornment;
			this.client.GetAdornmentInfo(ref paintInfo.adornmentInfo);
			Color backColor = paintInfo.adornmentInfo.clrBack;
			ChartFX.WinForms.Adornments.Internal.IAdornment adornmentBack = paintInfo.adornmentInfo.adornmentBack;
			paintInfo.adornmentBack = adornmentBack;
			// When the draw rectangle was fixed, or bit 4 asks for it, rect is moved to drawRect
			// and a painter border fills the margin outside it first.
			if ((this.itemFlags & ItemFlags.Second) != 0 || ((int)paintBar & 4) != 0)
			{
				rect = this.drawRect;
				IBorderAdornmentPainter painter = adornment as IBorderAdornmentPainter;
				if (painter != null)
				{
					painter.FillOutsideMargin(paintInfo.gx, paintInfo, rect);
				}
			}
			if (((int)paintBar & 2) != 0)
			{
				result &= ~(ChartFX.WinForms.Adornments.Internal.PaintBar)8;
				paintInfo.paintBar = paintBar | (ChartFX.WinForms.Adornments.Internal.PaintBar)32;
				// UpdateTitleMarks is called with true before the background is painted and with
				// false after the border is drawn. The calls wrap those steps around any title.
				if (((IFrame)this).Title != null)
				{
					this.UpdateTitleMarks(true);
				}
				if (adornment == null)
				{
					AdornmentUtils.PaintBackground(ref paintInfo, ref this.backRect, this.background, backColor);
				}
				else if (fullBorder && (this.itemFlags & ItemFlags.Sixth) == 0)
				{
					paintInfo.adornmentInfo.rBack = rect;
					Rectangle borderRect = rect;
					adornment.RecalcLayout((AdornmentItem)0, ref borderRect, ref paintInfo.adornmentInfo.rBack, 1);
					IBorderAdornmentPainter painter = adornment as IBorderAdornmentPainter;
					if (painter != null)
					{
						painter.GetClippingPath(paintInfo.gx, (AdornmentItem)0, ref paintInfo, rect);
					}
					paintInfo.adornmentInfo.ptOffset = paintInfo.adornmentInfo.rBack.Location;
					paintInfo.paintBar |= (ChartFX.WinForms.Adornments.Internal.PaintBar)640;
					AdornmentUtils.PaintBackground(ref paintInfo, ref this.backRect, this.background, backColor);
					paintInfo.paintBar &= ~(ChartFX.WinForms.Adornments.Internal.PaintBar)513;
					paintInfo.clippingPath = null;
				}
			}
			// The border is drawn after the background so it lies on top. For a full border,
			// bNoBack is set and the background adornment from the client is passed through.
			if ((this.itemFlags & ItemFlags.Second) != 0 || ((int)paintBar & 4) != 0)
			{
				paintInfo.adornmentInfo.clrBack = backColor;
				paintInfo.adornmentInfo.bNoBack = fullBorder;
				if (fullBorder)
				{
					paintInfo.adornmentInfo.adornmentBack = adornmentBack;
				}
				paintInfo.adornmentInfo.dockBorder = (DockBorder)0;
				rect = this.drawRect;
				if (adornment != null)
				{
					adornment.Draw((AdornmentItem)0, paintInfo.gx, ref rect, ref paintInfo.adornmentInfo, ref paintInfo);
				}
			}
			if (((IFrame)this).Title != null)
			{
				this.UpdateTitleMarks(false);
			}
			paintInfo.paintBar = paintBar | (ChartFX.WinForms.Adornments.Internal.PaintBar)32 | (ChartFX.WinForms.Adornments.Internal.PaintBar)16;
			if (fullBorder)
			{
				paintInfo.paintBar |= (ChartFX.WinForms.Adornments.Internal.PaintBar)128;
			}
			paintInfo.r = rect;
			// Clipping applies only when clipRect is non-empty and differs from the frame
			// rectangle. Bars and the client outside it are then skipped.
			bool clipped = !clipRect.IsEmpty && clipRect != paintInfo.r;
			this.PaintBars(paintBar, ref paintInfo, clipped, ref clipRect);
			rect = this.insideRect;
			// The client is painted only when bit 4 is set, and under clipping only if clipRect
			// touches insideRect.
			if (((int)paintBar & 4) != 0 && (!clipped || clipRect.IntersectsWith(this.insideRect)))
			{
				this.client.PaintClient(result, gx, ref this.insideRect);
			}
			return result;
		}

		private void PaintBars(ChartFX.WinForms.Adornments.Internal.PaintBar paintBar, ref ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo, bool clipped, ref Rectangle clipRect)
		{
			// Bit 1024 suppresses all bar painting.
			if (((int)paintBar & 1024) != 0)
			{
				return;
			}
			foreach (IDockableBar current in this.bars)
			{
				if (current == null || !current.Visible || !current.PaintTest(paintBar))
				{
					continue;
				}
				if (clipped && !clipRect.IntersectsWith(current.ClientRectangle))
				{
					continue;
				}
				// Each bar paints in the place the last layout gave it (for an image or a page
				// that is the layout BeginPaint made for it); PaintBarArea hands out strips instead.
				Rectangle frameRect = paintInfo.r;
				DockableBar dockableBar = current as DockableBar;
				paintInfo.r = dockableBar != null ? dockableBar.PaintRectangle : current.ClientRectangle;
				paintInfo.rClient = paintInfo.r;
				current.Paint(paintInfo.paintBar, ref paintInfo);
				paintInfo.r = frameRect;
			}
		}

		/// <summary>
		/// Broadcasts to every bar in list order, including hidden ones.
		/// </summary>
		public void SendBarEvent(BarEvent barEvent, object data)
		{
			foreach (object item in this.bars)
			{
				IDockableBar current = item as IDockableBar;
				if (current != null)
				{
					current.BarEvent(barEvent, data);
				}
			}
		}

		/// <summary>
		/// A bar already in the list is ignored. A new one gets the client as its ambient before
		/// being placed by ZOrder, and AddToFrame runs only after it is in the list. No layout is
		/// run here.
		/// </summary>
		public void AddBar(IDockableBar bar, bool recalc)
		{
			if (this.bars.Contains(bar))
			{
				return;
			}
			AmbientUtils.SetFrameAmbient(bar, this.client);
			int index = this.GetInsertIndex(bar);
			if (index != -1)
			{
				this.bars.Insert(index, bar);
			}
			else
			{
				this.bars.Add(bar);
			}
			bar.AddToFrame(this);
		}

		/// <summary>
		/// Removing a bar that is not in the list still runs a full layout. The layout is run
		/// without graphics.
		/// </summary>
		public void RemoveBar(IDockableBar bar)
		{
			this.bars.Remove(bar);
			this.RecalcLayout(null, LayoutFlag.FullLayout);
		}

		/// <summary>
		/// skipLayout lets a caller clear the list and lay out once later, after adding new bars.
		/// </summary>
		public void RemoveAll(bool skipLayout)
		{
			this.bars.Clear();
			if (!skipLayout)
			{
				this.RecalcLayout(null, LayoutFlag.FullLayout);
			}
		}

		/// <summary>
		/// Paints bars as strips cut from area in list order, instead of using their laid-out
		/// rectangles. Each bar gets a strip of its own width or height on its dock side, and that
		/// strip is then removed from area. For example, with area (0,0,100,80), a Left bar 20 wide
		/// paints (0,0,20,80), and the next bar sees (20,0,80,80).
		/// </summary>
		public void PaintBarArea(Rectangle area, ChartFX.WinForms.Adornments.Internal.PaintBar paintBar, ref ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo)
		{
			foreach (IDockableBar current in ((IFrame)this).Bars)
			{
				if (!current.Visible || !current.PaintTest((ChartFX.WinForms.Adornments.Internal.PaintBar)8192))
				{
					continue;
				}
				paintInfo.r = area;
				switch (current.Dock)
				{
					case DockArea.Left:
						paintInfo.r.Width = current.Width;
						break;
					case DockArea.Top:
						paintInfo.r.Height = current.Height;
						break;
					case DockArea.Right:
						paintInfo.r.X = area.Right - current.Width;
						paintInfo.r.Width = current.Width;
						break;
					case DockArea.Bottom:
						paintInfo.r.Y = area.Bottom - current.Height;
						paintInfo.r.Height = current.Height;
						break;
				}
				paintInfo.rClient = paintInfo.r;
				current.Paint(paintBar, ref paintInfo);
				ExcludeBar(current, ref area);
			}
		}

		/// <summary>
		/// Shrinks rect by the space a docked bar takes. For example, a Bottom bar 10 high turns
		/// (0,0,100,80) into (0,0,100,70), and a Top bar of the same height gives (0,10,100,70).
		/// </summary>
		private static void ExcludeBar(IDockableBar bar, ref Rectangle rect)
		{
			DockArea dock = bar.Dock;
			int size;
			// Top (1) and Bottom (3) take off their height, Left (0) and Right (2) their width.
			if (((int)dock & 1) != 0)
			{
				size = bar.Height;
				if (dock == DockArea.Top)
				{
					rect.Y += size;
				}
				rect.Height -= size;
			}
			else
			{
				size = bar.Width;
				if (dock == DockArea.Left)
				{
					rect.X += size;
				}
				rect.Width -= size;
			}
		}

		/// <summary>
		/// Lays the frame out for an image rather than the screen and returns the flags to use. Bit
		/// 4096 adds Print, and bit 16384 adds Interactive. With bit 16 clear and bit 4096 or 8192
		/// set, a border whose flag 32 is clear is replaced by the built-in one. The client then
		/// gets PreLayoutPaint with the new inside rectangle.
		/// </summary>
		public void BeginPaint(IGraphicsEx gx, ref Rectangle client_image, ChartFX.WinForms.Adornments.Internal.PaintBar flags, out LayoutFlag internal_what, out LayoutFlag internal_lockdir)
		{
			internal_what = (LayoutFlag.NoVisible | LayoutFlag.ClientImage | LayoutFlag.PrintLike);
			internal_lockdir = (LayoutFlag.NoVisible | LayoutFlag.Interactive);
			if (((int)flags & 4096) != 0)
			{
				internal_what |= LayoutFlag.Print;
			}
			if (((int)flags & 16384) != 0)
			{
				internal_what |= LayoutFlag.Interactive;
			}
			if (((int)flags & 16) == 0 && ((int)flags & 12288) != 0)
			{
				if (this.border != null && ((int)this.border.Flags & 32) == 0)
				{
					internal_what |= LayoutFlag.BuiltinBorder;
				}
				internal_lockdir |= LayoutFlag.FullLayout;
			}
			Rectangle rectangle = client_image;
			this.LayoutBars(gx, internal_what, ref rectangle);
			BarLayoutEventArgs barLayoutEventArgs = new BarLayoutEventArgs(this.border, this.host, ref this.insideRect, gx, internal_what);
			this.client.LayoutClient(barLayoutEventArgs, LayoutClientState.PreLayoutPaint);
		}

		public void DoPaint(IGraphicsEx gx, ref Rectangle client_image, ChartFX.WinForms.Adornments.Internal.PaintBar flags, LayoutFlag client_lockdir)
		{
			// Paint already hands the inside rectangle to the client (the Dispatch bit 4 is set),
			// so the client is painted once.
			this.Paint(gx, ref client_image, flags | (ChartFX.WinForms.Adornments.Internal.PaintBar)1 | (ChartFX.WinForms.Adornments.Internal.PaintBar)4, Rectangle.Empty);
		}

		/// <summary>
		/// Lays the frame out again from OutsideRectangle, undoing the layout BeginPaint made for
		/// the image.
		/// </summary>
		public void EndPaint(IGraphicsEx gx, LayoutFlag what)
		{
            this.RecalcLayout(gx, what);
		}
		
		/// <summary>
		/// Builds the SimpleBorder that layout and paint use in place of the stored border. It is
		/// attached to the same host.
		/// </summary>
		internal ChartFX.WinForms.Adornments.Internal.IAdornment CreateBorder()
		{
            ChartFX.WinForms.Adornments.Internal.IAdornment adornment = new ChartFX.WinForms.Adornments.SimpleBorder();
            adornment.Host = this.host;
			return adornment;
		}

		/// <summary>
		/// Margins are reset and then assigned, not summed. If several visible bars share a side,
		/// the last one in list order sets that side's gap.
		/// </summary>
		private void CalcMargins()
		{
			this.margins.Bottom = 0;
			this.margins.Right = 0;
			this.margins.Top = 0;
			this.margins.Left = 0;
			foreach (IDockableBar current in this.bars)
			{
				if (current == null || !current.Visible)
				{
					continue;
				}
				DockArea dock = current.Dock;
				int gap = current.ExternalGap;
				switch (dock)
				{
					case DockArea.Left:
						this.margins.Left = gap;
						break;
					case DockArea.Top:
						this.margins.Top = gap;
						break;
					case DockArea.Right:
						this.margins.Right = gap;
						break;
					case DockArea.Bottom:
						this.margins.Bottom = gap;
						break;
				}
			}
		}

		/// <summary>
		/// First and Sixth are recalculated from adornment flags 4 and 64. A null adornment leaves
		/// both cleared.
		/// </summary>
		private void UpdateBorderFlags(ChartFX.WinForms.Adornments.Internal.IAdornment adornment)
		{
			this.itemFlags &= ~(ItemFlags.First | ItemFlags.Sixth);
			if (adornment == null)
			{
				return;
			}
			ChartFX.WinForms.Adornments.Internal.AdornmentFlags adornmentFlags = adornment.Flags;
			if (((int)adornmentFlags & 4) != 0)
			{
				this.itemFlags |= ItemFlags.First;
			}
			if (((int)adornmentFlags & 64) != 0)
			{
				this.itemFlags |= ItemFlags.Sixth;
			}
		}

		/// <summary>
		/// ZOrder 0 means append. Otherwise the bar goes before the first bar with a larger ZOrder,
		/// after any equal ones. For example, for ZOrders [1,3,5], a new 3 gets index 2. A null
		/// entry stops the scan and its index is returned.
		/// </summary>
		private int GetInsertIndex(IDockableBar bar)
		{
			int zOrder = bar.ZOrder;
			if (zOrder == 0)
			{
				return -1;
			}
			int index = 0;
			foreach (IDockableBar current in this.bars)
			{
				if (current == null)
				{
					break;
				}
				if (current.ZOrder > zOrder)
				{
					return index;
				}
				index++;
			}
			return index;
		}
		
		/// <summary>
		/// Paints into a new bitmap of the given size, with a rectangle starting at the origin. The
		/// bitmap is returned to the caller.
		/// </summary>
		public Bitmap PaintToBitmap(Size size, ChartFX.WinForms.Adornments.Internal.PaintBar paintBar)
		{
            Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            IGraphicsEx gx = GraphicsEx.FromImage(bitmap, false);
            PaintToGraphics(gx, ref rect, paintBar);
            return bitmap;
		}

		public void PaintToMetafile(System.Drawing.Imaging.Metafile metafile, Size size)
		{
			GraphicsEx graphicsEx = GraphicsEx.FromImage(metafile, false);
			Rectangle clientBounds = new Rectangle(0, 0, size.Width, size.Height);
			// The metafile is first covered with a transparent rectangle one pixel larger than
			// size each way. The graphics are disposed once painting is done.
			graphicsEx.PaintRectangle(Brushes.Transparent, (Pen)null, 0, 0, size.Width + 1, size.Height + 1);
            this.PaintToGraphics(graphicsEx, ref clientBounds, (ChartFX.WinForms.Adornments.Internal.PaintBar)8466);
            graphicsEx.Dispose();
		}
	}
}
