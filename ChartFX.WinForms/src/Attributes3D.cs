/*
 * Keeps the chart's 3D view settings. Each setter stores its value through the property manager,
 * which tracks which properties were set and which changed, and then asks the ambient to repaint
 * with flags that fit that property. Save writes only the values the manager says to serialize.
 * Load reads each value back, and when the reader's style bit 1 is clear it resets missing ones to
 * their defaults. Rendering code uses RotatePoint to turn points by the two angles, and uses
 * CloneWithoutShadow for a detached copy.
 */
using System;
using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The 3D view of the chart: whether it is on, whether it is rotated (and by which angles),
	/// perspective, depth, wall thickness, clustering and shadow.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// These are positions in PropertyNames and in the property manager, so the numbers must
		/// match that array's order.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Enabled = 0;
			public const int Rotated = 1;
			public const int AngleX = 2;
			public const int AngleY = 3;
			public const int Perspective = 4;
			public const int Depth = 5;
			public const int BoxThickness = 6;
			public const int Cluster = 7;
			public const int Shadow = 8;
		}

		private static readonly string[] PropertyNames = new string[] { "Enabled", "Rotated", "AngleX", "AngleY", "Perspective", "Depth", "BoxThickness", "Cluster", "Shadow" };

		/// <summary>
		/// The same constants feed the DefaultValue attributes, the field initialisers and the
		/// resets in Load, so all three agree.
		/// </summary>
		private const int DefaultAngleX = 30;
		private const int DefaultAngleY = 45;
		private const int DefaultDepth = 10;
		private const int DefaultBoxThickness = 8;

		/// <summary>
		/// No index is passed here, unlike the annotation extension's manager, which lists the
		/// properties it always writes.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		/// <summary>
		/// This can be null, for example in copies made by CloneWithoutShadow, and Repaint checks
		/// for that.
		/// </summary>
		private IAmbient ambient;
		private bool enabled;
		private bool rotated;
		private int angleX = DefaultAngleX;
		private int angleY = DefaultAngleY;
		private int perspective;
		private int depth = DefaultDepth;
		private int boxThickness = DefaultBoxThickness;
		private bool cluster;
		private Shadow shadow = Shadow.Realistic;

		public Attributes3D(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// Set returns the value it recorded, which keeps the field and the manager in
				// step.
				enabled = propertyManager.Set(value, PropertyIndex.Enabled);
				// Enabled, Rotated and Cluster also request CommandsAll; the angle, size and
				// perspective setters leave it out.
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull | RepaintFlags.CommandsAll);
			}
		}

		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Rotated
		{
			get { return rotated; }
			set
			{
				rotated = propertyManager.Set(value, PropertyIndex.Rotated);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull | RepaintFlags.CommandsAll);
			}
		}

		/// <summary>
		/// Rotation around the horizontal axis, kept in 0..359.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(DefaultAngleX)]
		public int AngleX
		{
			get { return angleX; }
			set
			{
				// The angle is normalised before it is stored, so -30 is kept as 330 and 400 as
				// 40.
				angleX = propertyManager.Set(NormalizeAngle(value), PropertyIndex.AngleX);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// Rotation around the vertical axis, kept in 0..359.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(DefaultAngleY)]
		public int AngleY
		{
			get { return angleY; }
			set
			{
				angleY = propertyManager.Set(NormalizeAngle(value), PropertyIndex.AngleY);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// 0 (none) to 100.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(0)]
		public int Perspective
		{
			get { return perspective; }
			set
			{
				perspective = propertyManager.Set(value, PropertyIndex.Perspective);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// Depth of the 3D view as a percentage of the plot area width.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(DefaultDepth)]
		public int Depth
		{
			get { return depth; }
			set
			{
				depth = propertyManager.Set(value, PropertyIndex.Depth);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// Thickness of the walls of the 3D box, in pixels.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(DefaultBoxThickness)]
		public int BoxThickness
		{
			get { return boxThickness; }
			set
			{
				boxThickness = propertyManager.Set(value, PropertyIndex.BoxThickness);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// In 3D, puts every series in its own row along the depth.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Cluster
		{
			get { return cluster; }
			set
			{
				cluster = propertyManager.Set(value, PropertyIndex.Cluster);
				Repaint(RepaintFlags.Update3D | RepaintFlags.RecalcLayoutFull | RepaintFlags.CommandsAll);
			}
		}

		[NotifyParentProperty(true), DefaultValue(Shadow.Realistic)]
		public Shadow Shadow
		{
			get { return shadow; }
			set
			{
				shadow = propertyManager.Set(value, PropertyIndex.Shadow);
				// A shadow change only invalidates the chart, with no 3D update or layout
				// recalculation.
				Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// The angle a horizontal chart's round solids are seen at: a quarter turn past AngleY.
		/// </summary>
		internal double CombinedAngle
		{
			// AngleY is already in 0..359, so this ranges over 90..449; for example, 45 gives 135.
			get { return 90 + angleY; }
		}

		public void ResetRotated()
		{
			// Unlike the setter, resetting requests no repaint.
			rotated = propertyManager.Reset(PropertyIndex.Rotated, false);
		}

		public void ResetEnabled()
		{
			enabled = propertyManager.Reset(PropertyIndex.Enabled, false);
		}

		private static int NormalizeAngle(int angle)
		{
			// In C#, % keeps the sign of the dividend, so -30 % 360 is -30 and the next line turns
			// it into 330; -720 becomes 0.
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		private void Repaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// Rotates a point given relative to the view centre (y up) by AngleY around the vertical
		/// axis and then by AngleX around the horizontal one.
		/// </summary>
		internal void RotatePoint(ref Point3D point)
		{
			// The stored angles are in degrees, and Math.Sin and Math.Cos need radians.
			double ay = GeometryHelper.ToRadians(angleY);
			double ax = GeometryHelper.ToRadians(angleX);
			double cosY = Math.Cos(ay), sinY = Math.Sin(ay);
			double cosX = Math.Cos(ax), sinX = Math.Sin(ax);
			// The first turn, about the vertical axis, mixes x and z and leaves y alone. With
			// AngleY 90, (10, 0, 0) becomes x = 0, z = 10.
			double x = point.x * cosY - point.z * sinY;
			double z = point.x * sinY + point.z * cosY;
			// The second turn, about the horizontal axis, mixes y with the z from the first turn.
			double y = point.y * cosX - z * sinX;
			z = point.y * sinX + z * cosX;
			// Each coordinate is rounded to an integer, so rotating a point again builds up
			// rounding error.
			point.x = (int)Math.Round(x);
			point.y = (int)Math.Round(y);
			point.z = (int)Math.Round(z);
		}

		/// <summary>
		/// A detached copy of the view that casts no shadow.
		/// </summary>
		internal Attributes3D CloneWithoutShadow()
		{
			// MemberwiseClone copies the reference fields, so the copy and the original share one
			// property manager.
			Attributes3D copy = (Attributes3D)MemberwiseClone();
			// Without an ambient, changing the copy's properties asks for no repaint.
			copy.ambient = null;
			copy.shadow = Shadow.None;
			return copy;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			// The manager's state is written first, because Load reads it before any value so that
			// ShouldSerialize can answer.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Enabled)) writer.Write("Enabled", enabled);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Rotated)) writer.Write("Rotated", rotated);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.AngleX)) writer.Write("AngleX", angleX);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.AngleY)) writer.Write("AngleY", angleY);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Perspective)) writer.Write("Perspective", perspective);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Depth)) writer.Write("Depth", depth);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.BoxThickness)) writer.Write("BoxThickness", boxThickness);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Cluster)) writer.Write("Cluster", cluster);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Shadow)) writer.WriteEnum("Shadow", (ulong)shadow, typeof(Shadow));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// If this bit is set, values missing from the stream keep their current settings
			// instead of being reset.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			enabled = ReadBool(reader, "Enabled", PropertyIndex.Enabled, enabled, false, resetMissing);
			rotated = ReadBool(reader, "Rotated", PropertyIndex.Rotated, rotated, false, resetMissing);
			angleX = ReadInt(reader, "AngleX", PropertyIndex.AngleX, angleX, DefaultAngleX, resetMissing);
			angleY = ReadInt(reader, "AngleY", PropertyIndex.AngleY, angleY, DefaultAngleY, resetMissing);
			perspective = ReadInt(reader, "Perspective", PropertyIndex.Perspective, perspective, 0, resetMissing);
			depth = ReadInt(reader, "Depth", PropertyIndex.Depth, depth, DefaultDepth, resetMissing);
			boxThickness = ReadInt(reader, "BoxThickness", PropertyIndex.BoxThickness, boxThickness, DefaultBoxThickness, resetMissing);
			cluster = ReadBool(reader, "Cluster", PropertyIndex.Cluster, cluster, false, resetMissing);
			// Shadow is read inline because it goes through ReadEnum, and neither helper covers
			// enums.
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Shadow))
			{
				ulong value = reader.ReadEnum("Shadow", typeof(Shadow), out found);
				if (found)
					shadow = propertyManager.Set((Shadow)value, PropertyIndex.Shadow);
			}
			// found also stays false when ShouldSerialize skips Shadow, so a skipped Shadow resets
			// just like a missing one.
			if (!found && resetMissing)
				shadow = propertyManager.Reset(PropertyIndex.Shadow, Shadow.Realistic);
		}

		private bool ReadBool(IPersistReader reader, string name, int index, bool current, bool defaultValue, bool resetMissing)
		{
			// The value starts as current, and the helper returns either what Set recorded or,
			// when nothing was read, the default or current.
			bool value = current;
			if (propertyManager.ShouldSerialize(reader, index) && reader.Read(name, ref value))
				return propertyManager.Set(value, index);
			// When nothing was read, resetting restores defaultValue; otherwise the current value
			// is kept unchanged.
			return resetMissing ? propertyManager.Reset(index, defaultValue) : current;
		}

		private int ReadInt(IPersistReader reader, string name, int index, int current, int defaultValue, bool resetMissing)
		{
			int value = current;
			if (propertyManager.ShouldSerialize(reader, index) && reader.Read(name, ref value))
				return propertyManager.Set(value, index);
			return resetMissing ? propertyManager.Reset(index, defaultValue) : current;
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			// This object has no nested containers, so its own manager alone decides both flags.
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Both level and index go straight to the manager; reverseOperations is not used, as
			// no child containers follow.
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}
	}
}
