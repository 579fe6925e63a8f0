using System;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Base of the items the chart area tracks with the mouse and paints over the chart (the zoom
	/// rectangle and the crosshair): it keeps where tracking started and where the mouse is now,
	/// and maps the tracking interface onto StartTrack, ResizeTrack / UpdateToolTip and EndTrack.
	/// </summary>
	internal abstract class OverlayItemBase : ITrackableHitTestElement
	{
		private Point start;
		private Point current;
		private bool tracking;

		protected OverlayItemBase()
		{
		}

		/// <summary>The kind of element this item is.</summary>
		public abstract HitType GetHitType();

		/// <summary>Tracking begins at (x, y); returns the directions the item follows.</summary>
		public virtual UITrackDirection StartTrack(int x, int y)
		{
			BeginMouseTrack(x, y);
			return UITrackDirection.Both;
		}

		/// <summary>The mouse moved to (x, y) while tracking.</summary>
		public virtual void ResizeTrack(int x, int y)
		{
			UpdateToolTip(x, y);
		}

		/// <summary>Updates what the item shows for the mouse at (x, y).</summary>
		public virtual void UpdateToolTip(int x, int y)
		{
			MouseTracking(x, y);
		}

		/// <summary>Tracking ended at (x, y).</summary>
		public virtual void EndTrack(int x, int y)
		{
			EndMouseTrack(x, y);
		}

		/// <summary>True between the start and the end of tracking.</summary>
		public bool IsTracking
		{
			get { return tracking; }
		}

		protected void BeginMouseTrack(int x, int y)
		{
			start = current = new Point(x, y);
			tracking = true;
		}

		protected void MouseTracking(int x, int y)
		{
			current = new Point(x, y);
		}

		protected void EndMouseTrack(int x, int y)
		{
			current = new Point(x, y);
			tracking = false;
		}

		/// <summary>Where tracking started.</summary>
		protected Point GetStartPoint()
		{
			return start;
		}

		/// <summary>Where the mouse is now.</summary>
		protected Point GetCurrentPoint()
		{
			return current;
		}

		HitType IHitTestElement.HitType
		{
			get { return GetHitType(); }
		}

		object IHitTestElement.Context
		{
			get { return null; }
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
			return StartTrack(x, y);
		}

		void ITrackableHitTestElement.MouseTracking(int x, int y)
		{
			ResizeTrack(x, y);
		}

		void ITrackableHitTestElement.EndMouseTrack(int x, int y)
		{
			EndTrack(x, y);
		}
	}
}
