using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using ChartFX.WinForms.Internal;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// Base of the annotation shapes: a rectangle in chart pixels the shape is painted in, its
	/// fill, border and pattern, and how it follows the data (AttachMode). The shape rectangle keeps
	/// its orientation (a flip makes width or height negative); bounds is the same rectangle
	/// normalized.
	/// </summary>
	public abstract class AnnotationObject : IPropertyManagerContainer, IPersistable, IDisposable {
		// Pixels around an edge that count as a hit on that edge.
		internal const int EdgeTolerance = 3;

		private static class PropertyIndex {
			public const int Bounds = 0, Color = 1, Border = 2, Pattern = 3, Visible = 4, Flags = 5, Attach = 6;
		}

		private static readonly string[] propertyNames = new string[] { "Bounds", "Color", "Border", "Pattern", "Visible", "Flags", "Attach" };

		/// <summary>
		/// The handlers attached to one annotation.
		/// </summary>
		internal sealed class EventSet {
			internal EventHandler click;

			internal bool HasEvent {
				get { return click != null; }
			}
		}

		internal Rectangle rectangle;
		internal Rectangle bounds;
		internal bool visible = true;
		internal bool selected;
		private Color color = Color.White;
		private Line border;
		private HatchStyle pattern;
		private AnnotationFlags flags = AnnotationFlags.Movable | AnnotationFlags.Editable;
		private AnnotationProperties attach = new AnnotationProperties();
		private Link link;
		private IHitTestElement externalUIObject;
		private Annotations annotations;
		private EventSet events;
		// Bounds, Border and Attach are untraced: an annotation's place, border and attachment are
		// always written (they change through their own objects, which the chart's save does not
		// trace back to here).
		private PropertyManager propertyManager = new PropertyManager(propertyNames, PropertyIndex.Bounds, PropertyIndex.Border, PropertyIndex.Attach);

		protected AnnotationObject() {
			border = new Line();
			border.Color = Color.Black;
		}

		// ~ Public properties -----------------------------------------------------------------------

		/// <summary>
		/// The rectangle the annotation takes, in chart pixels.
		/// </summary>
		public Rectangle Bounds {
			get { return bounds; }
			set {
				RefreshAll();
				ResizeToBounds(value, false);
				RefreshAll();
			}
		}

		public virtual Color Color {
			get { return color; }
			set {
				color = propertyManager.Set(value, PropertyIndex.Color);
				RefreshAll();
			}
		}

		public virtual Line Border {
			get { return border; }
			set {
				border = propertyManager.Set(value, PropertyIndex.Border);
				RefreshAll();
			}
		}

		/// <summary>
		/// The hatch the inside is filled with; until set the fill is solid.
		/// </summary>
		public virtual HatchStyle Pattern {
			get { return pattern; }
			set {
				pattern = propertyManager.Set(value, PropertyIndex.Pattern);
				RefreshAll();
			}
		}

		public virtual Link Link {
			get {
				if (link == null)
					link = new Link();
				return link;
			}
		}

		public bool Visible {
			get { return visible; }
			set {
				visible = propertyManager.Set(value, PropertyIndex.Visible);
				RefreshAll();
			}
		}

		public bool IsAttached {
			get { return attach.get_AttachMode() != AttachMode.None; }
		}

		public AttachMode AttachMode {
			get { return attach.get_AttachMode(); }
		}

		/// <summary>
		/// Where an anchored annotation lies beside its data point: Near puts its left edge there,
		/// Center its middle, Far its right edge.
		/// </summary>
		public StringAlignment HorizontalAlignment {
			get { return attach.get_HorizontalAlignment(); }
			set {
				attach.set_HorizontalAlignment(value);
				UpdateAttached();
			}
		}

		public StringAlignment VerticalAlignment {
			get { return attach.get_VerticalAlignment(); }
			set {
				attach.set_VerticalAlignment(value);
				UpdateAttached();
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IHitTestElement ExternalUIObject {
			get { return externalUIObject; }
			set { externalUIObject = value; }
		}

		/// <summary>
		/// Raised when the user clicks the annotation without moving it.
		/// </summary>
		public event EventHandler Click {
			add { Events.click += value; }
			remove { Events.click -= value; }
		}

		// ~ Public methods --------------------------------------------------------------------------

		/// <summary>
		/// Anchors the annotation at a data point (x on the X axis, y on the Y axis); it keeps its
		/// size in pixels and is placed beside the point by its alignments.
		/// </summary>
		public void Attach(double x, double y) {
			attach.set_Values(new double[] { x, y });
			attach.set_AttachMode(AttachMode.Anchored);
			UpdateAttached();
		}

		/// <summary>
		/// Attaches both corners to data values, so the annotation stretches with the axes.
		/// </summary>
		public void Attach(double x1, double y1, double x2, double y2) {
			attach.set_Values(new double[] { x1, y1, x2, y2 });
			attach.set_AttachMode(AttachMode.Elastic);
			UpdateAttached();
		}

		public void Detach() {
			attach.set_Values(null);
			attach.ResetAttachMode();
		}

		public virtual void Dispose() {
		}

		// ~ Geometry --------------------------------------------------------------------------------

		internal Rectangle Rectangle {
			get { return rectangle; }
		}

		internal Rectangle BoundsNormalized {
			get { return bounds; }
			set { bounds = value; }
		}

		internal Point Position {
			get { return Normalize(rectangle).Location; }
		}

		internal Size Size {
			get { return Normalize(rectangle).Size; }
		}

		internal static Rectangle Normalize(Rectangle r) {
			return Rectangle.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
		}

		/// <summary>
		/// The rectangle a shape paints in: r with positive width and height.
		/// </summary>
		protected Rectangle ResolveBounds(Rectangle r) {
			return Normalize(r);
		}

		/// <summary>
		/// Gives the shape rectangle the extent of bounds, keeping its orientation.
		/// </summary>
		internal void RecalcExtent() {
			Rectangle r = bounds;
			if (rectangle.Width < 0) {
				r.X = bounds.Right;
				r.Width = -bounds.Width;
			}
			if (rectangle.Height < 0) {
				r.Y = bounds.Bottom;
				r.Height = -bounds.Height;
			}
			rectangle = r;
		}

		internal virtual bool IsContainer() {
			return false;
		}

		/// <summary>
		/// Moves by dx, dy; snap puts an attached annotation's data values at the new place.
		/// </summary>
		internal virtual void MoveBy(int dx, int dy, bool snap, bool refresh) {
			if (refresh)
				RefreshAll();
			rectangle.Offset(dx, dy);
			bounds.Offset(dx, dy);
			if (snap)
				AttachFromBounds();
			if (refresh)
				RefreshAll();
		}

		/// <summary>
		/// Moves the edges flag names by dx or dy. A container only tracks the new bounds here and
		/// takes them over in ResizeToBounds; other shapes take them at once.
		/// </summary>
		internal virtual void ResizeBy(int dx, int dy, bool draw, HitFlag flag, bool refresh) {
			if (refresh)
				RefreshAll();
			int x1 = rectangle.Left, x2 = rectangle.Right, y1 = rectangle.Top, y2 = rectangle.Bottom;
			bool reversedX = x1 > x2, reversedY = y1 > y2;
			if ((flag & HitFlag.Left) != 0) {
				if (reversedX) x2 += dx; else x1 += dx;
			}
			if ((flag & HitFlag.Right) != 0) {
				if (reversedX) x1 += dx; else x2 += dx;
			}
			if ((flag & HitFlag.Top) != 0) {
				if (reversedY) y2 += dy; else y1 += dy;
			}
			if ((flag & HitFlag.Bottom) != 0) {
				if (reversedY) y1 += dy; else y2 += dy;
			}
			Rectangle r = new Rectangle(x1, y1, x2 - x1, y2 - y1);
			bounds = Normalize(r);
			if (!IsContainer()) {
				rectangle = r;
				if (!draw)
					AttachFromBounds();
			}
			if (refresh)
				RefreshAll();
		}

		/// <summary>
		/// Takes r as the new bounds; draw leaves the data values of an attached annotation as
		/// they are.
		/// </summary>
		internal virtual void ResizeToBounds(Rectangle r, bool draw) {
			bounds = Normalize(r);
			RecalcExtent();
			if (!draw)
				AttachFromBounds();
		}

		/// <summary>
		/// Mirrors the annotation about the line at sum / 2 (vertically when down is set); -1 uses
		/// its own middle.
		/// </summary>
		internal virtual void AlignEdge(bool down, int sum) {
			RefreshAll();
			if (sum == -1)
				sum = down ? bounds.Top + bounds.Bottom : bounds.Left + bounds.Right;
			if (down) {
				rectangle.Y = sum - rectangle.Y;
				rectangle.Height = -rectangle.Height;
			} else {
				rectangle.X = sum - rectangle.X;
				rectangle.Width = -rectangle.Width;
			}
			bounds = Normalize(rectangle);
			AttachFromBounds();
			RefreshAll();
		}

		/// <summary>
		/// Turns the annotation a quarter turn (clockwise when cw is set) about center; an empty
		/// center uses its own middle.
		/// </summary>
		internal virtual void SetCenter(bool cw, Point center) {
			RefreshAll();
			if (center.IsEmpty)
				center = new Point((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2);
			Point p1 = Turn(rectangle.Location, center, cw);
			Point p2 = Turn(new Point(rectangle.Right, rectangle.Bottom), center, cw);
			rectangle = new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
			bounds = Normalize(rectangle);
			AttachFromBounds();
			RefreshAll();
		}

		private static Point Turn(Point p, Point center, bool cw) {
			int dx = p.X - center.X, dy = p.Y - center.Y;
			return cw ? new Point(center.X - dy, center.Y + dx) : new Point(center.X + dy, center.Y - dx);
		}

		// ~ Hit testing -----------------------------------------------------------------------------

		/// <summary>
		/// Inside, or (selected and editable) the edges within EdgeTolerance of the point, or
		/// NoHit.
		/// </summary>
		internal virtual HitFlag GetHitFlag(Point point) {
			if (!visible)
				return HitFlag.NoHit;
			Rectangle outer = bounds;
			outer.Inflate(EdgeTolerance, EdgeTolerance);
			if (!outer.Contains(point))
				return HitFlag.NoHit;
			HitFlag flag = HitFlag.NoHit;
			if (selected && (flags & AnnotationFlags.Editable) != 0) {
				if (Math.Abs(point.X - bounds.Left) <= EdgeTolerance)
					flag |= HitFlag.Left;
				else if (Math.Abs(point.X - bounds.Right) <= EdgeTolerance)
					flag |= HitFlag.Right;
				if (Math.Abs(point.Y - bounds.Top) <= EdgeTolerance)
					flag |= HitFlag.Top;
				else if (Math.Abs(point.Y - bounds.Bottom) <= EdgeTolerance)
					flag |= HitFlag.Bottom;
			}
			if (flag == HitFlag.NoHit && bounds.Contains(point))
				flag = HitFlag.Inside;
			return flag;
		}

		internal int HitUpdate(Point point) {
			return (int)GetHitFlag(point);
		}

		/// <summary>
		/// Whether the annotation lies in the area the two points span.
		/// </summary>
		internal virtual bool HitTestArea(Point startMove, Point endMove) {
			Rectangle area = Normalize(new Rectangle(startMove.X, startMove.Y, endMove.X - startMove.X, endMove.Y - startMove.Y));
			return visible && area.Contains(bounds);
		}

		// ~ Painting --------------------------------------------------------------------------------

		protected abstract void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r);

		internal virtual void Draw(IGraphicsEx gx) {
			if (!visible)
				return;
			object prevObject = null;
			bool reset = false;
			if (ExternalUIObject != null || Events.HasEvent) {
				prevObject = gx.CurrentObject;
				gx.CurrentObject = this;
				reset = true;
			}
			Brush brush = propertyManager.IsSet(PropertyIndex.Pattern) ? (Brush)new HatchBrush(pattern, Border.Color, Color) : new SolidBrush(Color);
			Pen pen = Border.CreatePen(Color.Empty);
			IntPaint(gx, brush, pen, false, rectangle);
			pen.Dispose();
			brush.Dispose();
			if (reset)
				gx.CurrentObject = prevObject;
		}

		/// <summary>
		/// Paints what the annotation holds besides its own shape; a plain shape holds nothing.
		/// </summary>
		internal virtual void PaintChildren(IGraphicsEx gx) {
		}

		internal virtual void RefreshAll() {
			if (annotations == null)
				return;
			Rectangle r = bounds;
			r.Inflate(EdgeTolerance + border.Width, EdgeTolerance + border.Width);
			annotations.Invalidate(r);
		}

		// ~ Selection and owner ---------------------------------------------------------------------

		internal void ResetSelected(bool refresh) {
			selected = false;
			if (refresh)
				RefreshAll();
		}

		internal void SetAnnotationOwner(Annotations owner) {
			if (owner != null)
				SetAnnotations(owner);
		}

		internal virtual void SetAnnotations(Annotations an) {
			annotations = an;
		}

		internal Annotations Annotations {
			get { return annotations; }
		}

		internal EventSet Events {
			get {
				if (events == null)
					events = new EventSet();
				return events;
			}
		}

		internal void OnClick() {
			if (events != null && events.click != null)
				events.click(this, new AnnotationEventArgs(this));
		}

		// ~ Attributes ------------------------------------------------------------------------------

		internal virtual object GetAttribute(StdAttr attr, int child) {
			switch (attr) {
				case StdAttr.Enable:
					return flags;
				case StdAttr.Border:
					return Border;
				case StdAttr.Color:
					return Color;
				case StdAttr.Pattern:
					return Pattern;
				default:
					return Link;
			}
		}

		internal virtual void SetAttribute(StdAttr attr, int child, object value) {
			switch (attr) {
				case StdAttr.Enable:
					flags = propertyManager.Set((AnnotationFlags)value, PropertyIndex.Flags);
					break;
				case StdAttr.Border:
					Border = (Line)value;
					break;
				case StdAttr.Color:
					Color = (Color)value;
					break;
				case StdAttr.Pattern:
					Pattern = (HatchStyle)value;
					break;
				case StdAttr.Link:
					link = (Link)value;
					break;
			}
		}

		/// <summary>
		/// Sets the attach mode from the current place: None detaches, the others take the data
		/// values under the annotation now.
		/// </summary>
		internal void Attach(AttachMode mode) {
			if (mode == AttachMode.None) {
				Detach();
				return;
			}
			attach.set_AttachMode(mode);
			AttachFromBounds();
		}

		// ~ Attach ----------------------------------------------------------------------------------

		private IContainerX Container {
			get { return annotations == null ? null : annotations.Container; }
		}

		/// <summary>
		/// Stores the data values under the annotation's place (nothing while it is not attached or
		/// not on a chart).
		/// </summary>
		internal void AttachFromBounds() {
			AttachMode mode = attach.get_AttachMode();
			IContainerX container = Container;
			if (mode == AttachMode.None || container == null)
				return;
			if (mode == AttachMode.Elastic) {
				double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
				int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;
				if (container.SolveAttach(AttachOperation.PhysicalToLogical, ref left, ref top, ref x1, ref y1, attach.get_AxisX(), attach.get_AxisY()) &&
					container.SolveAttach(AttachOperation.PhysicalToLogical, ref right, ref bottom, ref x2, ref y2, attach.get_AxisX(), attach.get_AxisY()))
					attach.set_Values(new double[] { x1, y1, x2, y2 });
			} else {
				Point anchor = GetAnchor(bounds);
				double x = 0, y = 0;
				int px = anchor.X, py = anchor.Y;
				if (container.SolveAttach(AttachOperation.PhysicalToLogical, ref px, ref py, ref x, ref y, attach.get_AxisX(), attach.get_AxisY()))
					attach.set_Values(new double[] { x, y });
			}
		}

		/// <summary>
		/// Places an attached annotation at its data values.
		/// </summary>
		internal virtual void UpdateAttached() {
			AttachMode mode = attach.get_AttachMode();
			double[] values = attach.get_Values();
			IContainerX container = Container;
			if (mode == AttachMode.None || values == null || container == null)
				return;
			if (mode == AttachMode.Elastic && values.Length >= 4) {
				int left = 0, top = 0, right = 0, bottom = 0;
				double x1 = values[0], y1 = values[1], x2 = values[2], y2 = values[3];
				if (!container.SolveAttach(AttachOperation.LogicalToPhysical, ref left, ref top, ref x1, ref y1, attach.get_AxisX(), attach.get_AxisY()) ||
					!container.SolveAttach(AttachOperation.LogicalToPhysical, ref right, ref bottom, ref x2, ref y2, attach.get_AxisX(), attach.get_AxisY()))
					return;
				rectangle = new Rectangle(left, top, right - left, bottom - top);
			} else if (mode == AttachMode.Anchored && values.Length >= 2) {
				int px = 0, py = 0;
				double x = values[0], y = values[1];
				if (!container.SolveAttach(AttachOperation.LogicalToPhysical, ref px, ref py, ref x, ref y, attach.get_AxisX(), attach.get_AxisY()))
					return;
				Point anchor = GetAnchor(bounds);
				rectangle.Offset(px - anchor.X, py - anchor.Y);
			}
			bounds = Normalize(rectangle);
		}

		private Point GetAnchor(Rectangle r) {
			return new Point(AlignedPosition(r.Left, r.Width, attach.get_HorizontalAlignment()), AlignedPosition(r.Top, r.Height, attach.get_VerticalAlignment()));
		}

		private static int AlignedPosition(int start, int length, StringAlignment alignment) {
			if (alignment == StringAlignment.Center)
				return start + length / 2;
			return alignment == StringAlignment.Far ? start + length : start;
		}

		// ~ IPropertyManagerContainer ---------------------------------------------------------------

		private PropertyManager.ContainerCollection GetContainers() {
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(2);
			containers.Add(border, PropertyIndex.Border);
			containers.Add(attach, PropertyIndex.Attach);
			return containers;
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetContainers().ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			GetContainers().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		protected virtual void ResetDirty() {
			GetContainers().ResetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.ResetDirty() {
			ResetDirty();
		}

		protected virtual void MakeSetDirty() {
			GetContainers().MakeSetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty() {
			MakeSetDirty();
		}

		// ~ IPersistable ----------------------------------------------------------------------------

		void IPersistable.Save(IPersistWriter writer) {
			Save(writer);
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer) {
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Bounds)) {
				writer.Write("X", rectangle.X);
				writer.Write("Y", rectangle.Y);
				writer.Write("Width", rectangle.Width);
				writer.Write("Height", rectangle.Height);
			}
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Color))
				writer.Write("Color", color);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Border))
				writer.WriteObject("Border", border, typeof(Line));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Pattern))
				writer.WriteEnum("Pattern", (ulong)pattern, typeof(HatchStyle));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Visible))
				writer.Write("Visible", visible);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Flags))
				writer.WriteEnum("Flags", (ulong)flags, typeof(AnnotationFlags));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Attach))
				writer.WriteObject("Attach", attach, typeof(AnnotationProperties));
		}

		void IPersistable.Load(IPersistReader reader) {
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader) {
			propertyManager.Load(reader);
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Bounds)) {
				Rectangle r = rectangle;
				int x = r.X, y = r.Y, width = r.Width, height = r.Height;
				found = reader.Read("X", ref x) & reader.Read("Y", ref y) & reader.Read("Width", ref width) & reader.Read("Height", ref height);
				if (found) {
					rectangle = new Rectangle(x, y, width, height);
					bounds = Normalize(rectangle);
				}
			}
			if (resetMissing && !found)
				rectangle = bounds = Rectangle.Empty;

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Color)) {
				Color c = color;
				found = reader.Read("Color", ref c);
				if (found)
					color = propertyManager.Set(c, PropertyIndex.Color);
			}
			if (resetMissing && !found)
				color = propertyManager.Reset(PropertyIndex.Color, Color.White);

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Border)) {
				Line line = (Line)reader.ReadObject("Border", border, typeof(Line), out found);
				if (found)
					border = propertyManager.Set(line, PropertyIndex.Border);
			}

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Pattern)) {
				HatchStyle style = (HatchStyle)reader.ReadEnum("Pattern", typeof(HatchStyle), out found);
				if (found)
					pattern = propertyManager.Set(style, PropertyIndex.Pattern);
			}
			if (resetMissing && !found)
				pattern = propertyManager.Reset(PropertyIndex.Pattern, default(HatchStyle));

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Visible)) {
				bool v = visible;
				found = reader.Read("Visible", ref v);
				if (found)
					visible = propertyManager.Set(v, PropertyIndex.Visible);
			}
			if (resetMissing && !found)
				visible = propertyManager.Reset(PropertyIndex.Visible, true);

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Flags)) {
				AnnotationFlags f = (AnnotationFlags)reader.ReadEnum("Flags", typeof(AnnotationFlags), out found);
				if (found)
					flags = propertyManager.Set(f, PropertyIndex.Flags);
			}
			if (resetMissing && !found)
				flags = propertyManager.Reset(PropertyIndex.Flags, AnnotationFlags.Movable | AnnotationFlags.Editable);

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Attach)) {
				AnnotationProperties properties = (AnnotationProperties)reader.ReadObject("Attach", attach, typeof(AnnotationProperties), out found);
				if (found)
					attach = propertyManager.Set(properties, PropertyIndex.Attach);
			}
		}
	}
}
