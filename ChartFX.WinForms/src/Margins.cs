/*
 * Keeps four integer sides whose setters record each side in a PropertyManager, under the index
 * matching PropertyNames (Left 0 to Bottom 3), and then ask the ambient to repaint that side's
 * margin. Save writes only the sides the manager says to serialize, and Load reads them back
 * through ReadSide. The manager's own state is saved, restored and reset through the
 * IPropertyManagerContainer members. Until an ambient is given, a change only updates the field.
 */
using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Four margins in pixels. For the plot area a zero side means "measured automatically"; a
	/// change repaints the margins of the owning chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// The order fixes the property indices 0 to 3 that the setters, Save and ReadSide pass to
		/// the manager.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] { "Left", "Top", "Right", "Bottom" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);

		private IAmbient ambient;

		private int left;

		private int top;

		private int right;

		private int bottom;

		internal Margins(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// The sides are assigned to the fields directly rather than through propertyManager.Set as
		/// the setters do. No ambient is attached, so later changes request no repaint until
		/// SetAmbient.
		/// </summary>
		public Margins(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		[NotifyParentProperty(true)]
		public int Left
		{
			get { return left; }
			set
			{
				// The field keeps the value Set returns for index 0, not value itself.
				left = propertyManager.Set(value, 0);
				Repaint(RepaintFlags.LeftMargin);
			}
		}

		[NotifyParentProperty(true)]
		public int Top
		{
			get { return top; }
			set
			{
				top = propertyManager.Set(value, 1);
				Repaint(RepaintFlags.TopMargin);
			}
		}

		[NotifyParentProperty(true)]
		public int Right
		{
			get { return right; }
			set
			{
				right = propertyManager.Set(value, 2);
				Repaint(RepaintFlags.RightMargin);
			}
		}

		[NotifyParentProperty(true)]
		public int Bottom
		{
			get { return bottom; }
			set
			{
				bottom = propertyManager.Set(value, 3);
				Repaint(RepaintFlags.BottomMargin);
			}
		}

		private void Repaint(RepaintFlags flags)
		{
			// Without an ambient, for example a Margins built with the public constructor and not
			// yet given one, the side changes but nothing is asked to repaint.
			if (ambient != null)
				ambient.UpdateMargin(flags);
		}

		public override string ToString()
		{
			// For example, sides 10, 0, 5, 0 give "10, 0, 5, 0", with the numbers formatted in the
			// current culture.
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}, {2}, {3}", left, top, right, bottom);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			// The manager's state is written before any side, matching Load, which reads it back
			// before calling ReadSide.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0)) writer.Write("Left", left);
			if (propertyManager.ShouldSerialize(writer, 1)) writer.Write("Top", top);
			if (propertyManager.ShouldSerialize(writer, 2)) writer.Write("Right", right);
			if (propertyManager.ShouldSerialize(writer, 3)) writer.Write("Bottom", bottom);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// Bit 0 of the style clear means a side missing from the stream goes back to 0.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			left = ReadSide(reader, "Left", 0, left, resetMissing);
			top = ReadSide(reader, "Top", 1, top, resetMissing);
			right = ReadSide(reader, "Right", 2, right, resetMissing);
			bottom = ReadSide(reader, "Bottom", 3, bottom, resetMissing);
		}

		/// <summary>
		/// A side found in the stream goes through Set like a setter. A side that is absent, or not
		/// to be serialized, takes Reset(index, 0)'s result when resetMissing and otherwise keeps
		/// current. With Style 0 and no Top entry, top is reset; with Style 1 it keeps its value.
		/// </summary>
		private int ReadSide(IPersistReader reader, string name, int index, int current, bool resetMissing)
		{
			int value = current;
			if (propertyManager.ShouldSerialize(reader, index) && reader.Read(name, ref value))
				return propertyManager.Set(value, index);
			return resetMissing ? propertyManager.Reset(index, 0) : current;
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Both out values come from the manager after its state has been written to the
			// stream.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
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
