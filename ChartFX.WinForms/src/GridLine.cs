/*
 * Holds the settings of one axis grid line, its visibility and tick mark, on top of the inherited
 * line style. A PropertyManager records which of the two values was set. The Reset methods
 * recompute the defaults from the Major and ForceHide flags, and changing either flag calls one of
 * them. Save and Load handle these values after the base line's own values. The nested-property
 * methods place this manager's state one level above the base's.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A major or minor grid line of an axis: a line with visibility and tick mark. Major lines
	/// default to visible, solid and outside tick marks; minor ones to hidden, dotted and no tick
	/// marks. ForceHide makes a major line default to hidden (the X axis main grid).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class GridLine : Line
	{
		/// <summary>
		/// Slot 0 is Visible and slot 1 is TickMark; every index passed to propertyManager refers
		/// to this order.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] { "Visible", "TickMark" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private bool major;
		private bool forceHide;
		private bool visible;
		private TickMark tickMark = TickMark.None;

		public GridLine()
			: base(ElementColor.AxesAndGridlines)
		{
			// Dotted is the minor-line default; ResetStyle switches to solid for major lines.
			base.SetDefaultStyle(DashStyle.Dot);
		}

		internal GridLine(IAmbient ambient)
			: base(ambient, ElementColor.AxesAndGridlines)
		{
			base.SetDefaultStyle(DashStyle.Dot);
		}

		internal bool Major
		{
			get { return major; }
			set
			{
				major = value;
				// Changing Major changes the default tick mark, so it is recomputed here: Outside
				// for major lines, None for minor ones.
				ResetTickMark();
			}
		}

		internal bool ForceHide
		{
			get { return forceHide; }
			set
			{
				forceHide = value;
				// ForceHide only enters the default of Visible, so that value is recomputed here.
				ResetVisible();
			}
		}

		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				// The value goes through the manager so that slot 0 is recorded as set.
				visible = propertyManager.Set(value, 0);
				if (Ambient != null)
					Ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.CommandsAxis);
			}
		}

		[NotifyParentProperty(true)]
		public TickMark TickMark
		{
			get { return tickMark; }
			set
			{
				tickMark = propertyManager.Set(value, 1);
				// A tick mark changes the space around the axis, so the full layout is
				// recalculated rather than only repainted.
				if (Ambient != null)
					Ambient.Repaint(RepaintFlags.RecalcLayoutFull);
			}
		}

		public void ResetVisible()
		{
			// Example: a major line with ForceHide defaults to hidden (true && !true), and a minor
			// line defaults to hidden either way.
			visible = propertyManager.Reset(0, major && !forceHide);
		}

		public void ResetTickMark()
		{
			tickMark = propertyManager.Reset(1, major ? TickMark.Outside : TickMark.None);
		}

		public override void ResetStyle()
		{
			SetDefaultStyle(major ? DashStyle.Solid : DashStyle.Dot);
		}

		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);
			propertyManager.Save(writer);
			// Each value is written only when the manager reports that its slot needs saving. The
			// manager's own state is written first, so Load can read it before the values.
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Visible", visible);
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.WriteEnum("TickMark", (ulong)tickMark, typeof(TickMark));
		}

		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);
			propertyManager.Load(reader);
			// When bit 1 of the reader's style is clear, values missing from the stream go back to
			// their defaults; when it is set, they keep their current value.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			// Starting from the current value leaves visible unchanged when the read fails.
			bool value = visible;
			if (propertyManager.ShouldSerialize(reader, 0) && reader.Read("Visible", ref value))
				visible = propertyManager.Set(value, 0);
			else if (resetMissing)
				ResetVisible();
			// found stays false when slot 1 is not serialized, so that case also reaches the reset
			// below.
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				ulong mark = reader.ReadEnum("TickMark", typeof(TickMark), out found);
				if (found)
					tickMark = propertyManager.Set((TickMark)mark, 1);
			}
			if (!found && resetMissing)
				ResetTickMark();
		}

		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This manager's state is stored at level and index, and the base's at the next level
			// with index 0. RestorePropertyManagers must use the same layout to read it back.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			// The flags report whether anything in the base or in this manager was set or changed.
			isAnyPropertySet |= propertyManager.IsAnySet;
			isAnyPropertyDirty |= propertyManager.IsAnyDirty;
		}

		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			propertyManager.ResetDirty();
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			propertyManager.MakeSetDirty();
		}
	}
}
