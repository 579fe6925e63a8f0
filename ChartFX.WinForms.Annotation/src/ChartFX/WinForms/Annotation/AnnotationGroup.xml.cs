/*
 * Groups annotation objects into one container and forwards painting, hit testing, moving,
 * resizing, attribute access and persistence to the members held in a SelectionList. The list
 * lives in a PropertyManager slot named "List", and Selection is reassigned from manager.Set or
 * manager.Reset whenever that slot changes, so the field and the stored value stay the same
 * object. Attribute reads take the first member's value and writes go to all members. Bounds grow
 * as AddMember adds children, or RecalcBounds recomputes them from the visible members.
 * StreamRewinder wraps a stream and seeks it back to the start before handing it out.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Annotation;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using PM = SysaVo.WinForms.Internal.PropertyManager;

#pragma warning disable 1591

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// Returns the held stream positioned at its beginning; a null stream comes back as null
	/// without seeking.
	/// </summary>
	[Serializable]
	internal class StreamRewinder {
		internal Stream Stream;
		public StreamRewinder(Stream stream) {
			this.Stream = stream;
		}

		public Stream GetStreamFromStart() {
			if (Stream != null)
				Stream.Seek(0, SeekOrigin.Begin);
			return Stream;
		}
	}

	public sealed class AnnotationGroup : AnnotationObject, IPropertyManagerContainer {
		// ~ Constants -------------------------------------------------------------------------------

		private static class DefaultValues {
			public const int Zero = 0;
		}

		// ~ Static Fields ---------------------------------------------------------------------------

		private static readonly string[] propertyNamesArray;

		// ~ Fields ----------------------------------------------------------------------------------

		internal SelectionList Selection;
		/// <summary>
		/// Tracks the single "List" property; slot index DefaultValues.Zero refers to it everywhere
		/// below.
		/// </summary>
		private PropertyManager manager = new PropertyManager(propertyNamesArray, new int[0]);

		// ~ Constructors ----------------------------------------------------------------------------

		public AnnotationGroup() {
			// Stores an empty list in the manager slot and keeps the returned reference as
			// Selection.
			Selection = manager.Set<SelectionList>(new SelectionList(null), DefaultValues.Zero);
		}

		// ~ Constructors ----------------------------------------------------------------------------

		public AnnotationGroup(AnnotationObject[] annotationObjects) : this() {
			// Members are added without touching bounds; RecalcBounds then computes the bounds
			// once from the visible members. A null array throws in the foreach.
			foreach (AnnotationObject o in annotationObjects) {
				Selection.Add(o);
			}
			RecalcBounds();
		}

		// ~ Properties ------------------------------------------------------------------------------

		public AnnotationListBase List {
			get { return Selection; }
		}

		// ~ Methods ---------------------------------------------------------------------------------

		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
		}

		/// <summary>
		/// Uses |= rather than || so that every member still gets its HitTestArea call after one
		/// has reported true.
		/// </summary>
		internal override bool HitTestArea(Point startMove, Point endMove) {
			bool moved = base.HitTestArea(startMove, endMove);
			foreach (AnnotationObject o in Selection) {
				moved |= o.HitTestArea(startMove, endMove);
			}
			return moved;
		}

		internal override void RefreshAll() {
			base.RefreshAll();
			foreach (AnnotationObject o in Selection) {
				o.RefreshAll();
			}
		}

		/// <summary>
		/// Grows the current bounds to cover the child, moving the left or top edge out before
		/// recomputing size from the far edge. Example: bounds X 10, width 40 (right 50) and a
		/// child spanning 0..30 give X 0 and width 50.
		/// </summary>
		internal void AddMember(AnnotationObject child) {
			Selection.Add(child);

			// add child rect to bounds
			Rectangle childR = child.Bounds;
			Rectangle boundsR = bounds;
			if (childR.Left < boundsR.Left) {
				boundsR.Width = boundsR.Right - childR.Left;
				boundsR.X = childR.Left;
			}
			if (childR.Right > boundsR.Right)
				boundsR.Width = childR.Right - boundsR.Left;
			if (childR.Top < boundsR.Top) {
				boundsR.Height = boundsR.Bottom - childR.Top;
				boundsR.Y = childR.Top;
			}
			if (childR.Bottom > boundsR.Bottom)
				boundsR.Height = childR.Bottom - boundsR.Top;
			// rectangle, bounds and BoundsNormalized are all set to the union, so they agree
			// afterwards.
			this.rectangle = this.bounds = boundsR;
			this.BoundsNormalized = boundsR;
		}

		public override Line Border {
			// Reads from the first member and writes to all; GetAttribute and SetAttribute below
			// apply the same rule to any attribute.
			get { return (Line)Selection.GetFirstAttribute(StdAttr.Border, 0); }
			set { Selection.SetAttributeOnAll(StdAttr.Border, 0, value); }
		}

		public override Color Color {
			get { return (Color)Selection.GetFirstAttribute(StdAttr.Color, 0); }
			set { Selection.SetAttributeOnAll(StdAttr.Color, 0, value); }
		}

		public override HatchStyle Pattern {
			get { return (HatchStyle)Selection.GetFirstAttribute(StdAttr.Pattern, 0); }
			set { Selection.SetAttributeOnAll(StdAttr.Pattern, 0, value); }
		}

		public override Link Link {
			get {
				// Each read also copies the group's own link onto every member.
				Link link = base.Link;
				Selection.SetAttributeOnAll(StdAttr.Link, 0, link);
				return link;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public override IHitTestElement ExternalUIObject {
			get { return base.ExternalUIObject; }
			set { 
				base.ExternalUIObject = value;
				// The group keeps the object itself and also passes it to each member through the
				// selection list.
				Selection.AssignExternalUIObject(value);
			}
		}

		internal override object GetAttribute(StdAttr attr, int child) {
			return Selection.GetFirstAttribute(attr, child);
		}

		internal override void SetAttribute(StdAttr attr, int child, object value) {
			Selection.SetAttributeOnAll(attr, child, value);
		}

		internal override HitFlag GetHitFlag(Point point) {
			HitFlag flag;

			// Returns the first member flag above NoHit, in list order; a hidden group, or no
			// member hit, yields NoHit.
			if (visible) {
				foreach (AnnotationObject child2 in this.Selection) {
					if ((flag = child2.GetHitFlag(point)) > HitFlag.NoHit)
						return flag;
				}
				return HitFlag.NoHit;
			}
			return HitFlag.NoHit;
		}

		internal override void Draw(IGraphicsEx gx) {
			object prevObject = null;
			bool reset = false;

			// The group becomes gx.CurrentObject only when it has an external UI object or events,
			// and only while its members draw; the previous object is restored afterwards.
			if (this.ExternalUIObject != null || this.Events.HasEvent) {
				prevObject = gx.CurrentObject;
				gx.CurrentObject = this;
				reset = true;
			}
			if (visible)
				Selection.DrawAll(gx);
			if (reset)
				gx.CurrentObject = prevObject;
		}

		internal override void PaintChildren(IGraphicsEx gx) {
			if (visible) {
				Selection.PaintAll(gx);
			}
		}

		internal override bool IsContainer() {
			return true;
		}

		internal override void MoveBy(int dx, int dy, bool snap, bool refresh) {
			base.MoveBy(dx, dy, snap, refresh);
			// Members receive the same offsets and flags the group was moved with.
			Selection.ApplyFlagsToAll(dx, dy, snap, refresh);
		}

		internal override void ResizeBy(int dx, int dy, bool draw, HitFlag flag, bool refresh) {
			// The base resize runs only when not drawing; members are always rescaled to the
			// current bounds afterwards.
			if (!draw)
				base.ResizeBy(dx, dy, draw, flag, refresh);
			ResizeToBounds(bounds, draw);
		}

		internal override void AlignEdge(bool down, int deltaY) {
			base.AlignEdge(down, deltaY);
			// -1 asks for a value taken from the group's bounds: Top + Bottom when down, Left +
			// Right otherwise. Example: Top 10 and Bottom 30 give 40.
			if (deltaY == -1) {
				Rectangle r = this.bounds;
				if (down)
					deltaY = r.Top + r.Bottom;
				else
					deltaY = r.Left + r.Right;
			}
			Selection.UpdateAllWithValue(down, deltaY);
		}

		internal override void SetCenter(bool cw, Point center) {
			// An empty point means using the centre of the bounds instead. Example: Left 10 and
			// Right 30 give X 20.
			if (center.IsEmpty) {
				Rectangle r = bounds;
				center.X = (r.Left + r.Right) / 2;
				center.Y = (r.Top + r.Bottom) / 2;
			}
			base.SetCenter(cw, center);
			Selection.SetLocationAll(cw, center);
		}

		/// <summary>
		/// Rescales each member proportionally from the old group position and size to r. For old X
		/// 0, width 100 and new width 200, a member at 25 moves to 50. The new right and bottom
		/// edges are scaled from the member's own. A zero old width or height would divide by zero.
		/// </summary>
		internal override void ResizeToBounds(Rectangle r, bool draw) {
			Size rOld = new System.Drawing.Size(0, 0), rNew = new System.Drawing.Size(0, 0);
			Point rOldPos = new Point(0, 0);
			Rectangle boundsNew = Rectangle.Empty;
			// Position and Size are read before base.ResizeToBounds, so they describe the frame
			// the members are scaled from.
			Point lss = this.Position;
			Size lsz = this.Size;

			base.ResizeToBounds(r, draw);

			rNew.Width = r.Right - r.Left;
			rNew.Height = r.Bottom - r.Top;
			// rOldPos holds the left and top of r, which are the origin the members are placed
			// against.
			rOldPos.X = r.Left;
			rOldPos.Y = r.Top;

			foreach (AnnotationObject o in Selection) {
				boundsNew = o.Rectangle;
				// Multiplying before dividing means integer truncation hits the scaled offset only
				// once. Example: Left 30, old X 10, old width 40 and new width 80 at r.Left 0 give
				// X 40.
				boundsNew.X = rNew.Width * (boundsNew.Left - lss.X) / lsz.Width + rOldPos.X;
				boundsNew.Width = rNew.Width * (o.Rectangle.Right - lss.X) / lsz.Width + rOldPos.X - boundsNew.X;

				boundsNew.Y = rNew.Height * (boundsNew.Top - lss.Y) / lsz.Height + rOldPos.Y;
				boundsNew.Height = rNew.Height * (o.Rectangle.Bottom - lss.Y) / lsz.Height + rOldPos.Y - boundsNew.Y;

				o.ResizeToBounds(boundsNew, draw);
			}
		}

		internal override void SetAnnotations(Annotations an) {
			base.SetAnnotations(an);
			// The list and each member both receive the Annotations reference.
			Selection.Annotations = an;
			foreach (AnnotationObject o in Selection) {
				o.SetAnnotations(an);
			}
		}

		public void RecalcBounds() {
			// Only visible members count; RecalcExtent then runs on the new bounds.
			bounds = Selection.GetVisibleBounds();
			RecalcExtent();
		}

		private PM.ContainerCollection GetChildrenPropertyManagers() {
			// Exposes Selection as the one child property manager, at index 0.
			PM.ContainerCollection collection = new PM.ContainerCollection(1);
			collection.Add(Selection, 0);
			return collection;
		}

		#region IPropertyManagerContainer Members
		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
			// Writes the group's own state at index, the base at level + 1 index 0, then the
			// children at level + 1 index 1. RestorePropertyManagers reads in this same order, so
			// the two must stay in step.
			manager.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			this.GetChildrenPropertyManagers().ResolveNestedProperties(ref manager, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}


		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
			manager.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			this.GetChildrenPropertyManagers().RestorePropertyManagers(ref manager, savedPropertyManagers, level + 1, 1, reverseOperations);
		}

		protected override void ResetDirty() {
			// Clears the base first, then the child list's manager.
			base.ResetDirty();
			this.GetChildrenPropertyManagers().ResetDirty(ref manager);
		}

		protected override void MakeSetDirty() {
			// Marks the base first, then the child list's manager.
			base.MakeSetDirty();
			this.GetChildrenPropertyManagers().MakeSetDirty(ref manager);
		}
		#endregion

		#region Persist
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer) {
			base.Save(writer);
			manager.Save(writer);
			// The list is written only when the manager reports that the List slot should be
			// serialized.
			if (manager.ShouldSerialize(writer, DefaultValues.Zero))
				writer.WriteCollection("List", Selection, typeof(SelectionList), null);
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader) {
			base.Load(reader);
			manager.Load(reader);
			// Without KeepOldValues, a list missing from the reader resets Selection to its
			// default; with it, the existing list stays.
			bool resetList = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;

			if (manager.ShouldSerialize(reader, DefaultValues.Zero)) {
				SelectionList loaded = (SelectionList)reader.ReadCollection("List", Selection, typeof(SelectionList), null, out found);
				// Reassigned through manager.Set so the field and the managed value remain one
				// object.
				if (found)
					Selection = manager.Set<SelectionList>(loaded, DefaultValues.Zero);
			}
			if (resetList && !found)
				Selection = manager.Reset<SelectionList>(DefaultValues.Zero, null);
		}
		#endregion

		static AnnotationGroup() {
			// The static constructor runs before any instance exists, so the manager field
			// initializer sees these names; "List" sits at index 0, matching DefaultValues.Zero.
			propertyNamesArray = new string[] { "List" };
		}
	}
}

#pragma warning restore 1591
