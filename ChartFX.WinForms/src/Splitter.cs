/*
 * Lets the user drag the gap between two panes to move their Proportion values. BeginMouseTrack
 * records the start coordinate, both proportions and the panes' combined pixel length. Each later
 * MouseTracking call, with EndMouseTrack applying the final position, recomputes both proportions
 * from the total drag distance so their sum stays the same.
 */
using System;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The gap between two panes: dragging it moves the share of the plot area between them
	/// (their Proportion values), keeping the sum of the two.
	/// </summary>
	internal sealed class Splitter : ITrackableHitTestElement
	{
		private readonly Pane first;
		private readonly Pane second;
		private readonly bool horizontal;
		private int start;
		private double firstProportion;
		private double secondProportion;
		private int span;

		internal Splitter(Pane first, Pane second, bool horizontal)
		{
			this.first = first;
			this.second = second;
			this.horizontal = horizontal;
		}

		internal Pane First
		{
			get { return first; }
		}

		internal Pane Second
		{
			get { return second; }
		}

		HitType IHitTestElement.HitType
		{
			get { return HitType.Other; }
		}

		object IHitTestElement.Context
		{
			get { return this; }
		}

		string IHotSpot.ID
		{
			get { return null; }
		}

		string IHotSpot.Title
		{
			get { return null; }
		}

		ILink IHotSpot.Link
		{
			get { return null; }
		}

		bool ITrackableHitTestElement.MouseTrack(int x, int y)
		{
			return true;
		}

		UITrackDirection ITrackableHitTestElement.BeginMouseTrack(int x, int y)
		{
			// The coordinate along the drag axis: x when horizontal, otherwise y.
			start = horizontal ? x : y;
			firstProportion = first.Proportion;
			secondProportion = second.Proportion;
			Rectangle a = first.BoundingRectangle;
			Rectangle b = second.BoundingRectangle;
			// Combined pixel length of both panes along the drag axis; MouseTracking ignores every
			// move while this is zero or less.
			span = horizontal ? a.Width + b.Width : a.Height + b.Height;
			return UITrackDirection.Splitter;
		}

		void ITrackableHitTestElement.MouseTracking(int x, int y)
		{
			if (span <= 0)
				return;
			int delta = (horizontal ? x : y) - start;
			double total = firstProportion + secondProportion;
			// Converts pixels to proportion units: proportions 1 and 1 over a 400-pixel span
			// dragged 100 pixels give 2 * 100 / 400 = 0.5, so the panes become 1.5 and 0.5.
			double moved = total * delta / span;
			// Keeps the first pane between 5% and 95% of the total (0.1 to 1.9 for a total of 2),
			// so neither pane can be dragged down to nothing.
			double a = Math.Max(total * 0.05, Math.Min(total * 0.95, firstProportion + moved));
			first.Proportion = a;
			second.Proportion = total - a;
		}

		void ITrackableHitTestElement.EndMouseTrack(int x, int y)
		{
			((ITrackableHitTestElement)this).MouseTracking(x, y);
		}
	}
}
