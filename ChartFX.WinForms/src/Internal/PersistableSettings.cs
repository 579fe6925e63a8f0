/*
 * Subclasses supply parallel arrays of names, types and defaults, and the values live in an object
 * array indexed the same way, starting as a copy of the defaults. Every set, reset or load goes
 * through the PropertyManager, which records which indexes are set and dirty. Save writes only the
 * indexes the manager selects, picking a typed writer call from the declared type, and Load reads
 * them back and may reset missing ones. Repaints are requested only after SetAmbient has attached
 * a chart, and EmptyPropertyState writes and reads an empty state record for objects that track
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Base of the small settings objects of the chart (highlight, personalization, printer,
	/// legend and grid cell settings): a fixed list of named values with defaults, tracked by a
	/// PropertyManager (set / dirty), saved and loaded under their names, with a repaint request
	/// to the chart on each change.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class PersistableSettings : IPropertyManagerContainer, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Save and Load index types and values by every position of names, so all four arrays must
		/// be at least as long as names.
		/// </summary>
		private readonly string[] names;
		private readonly Type[] types;
		private readonly object[] defaults;
		private readonly object[] values;
		// Not readonly: PropertyManager is a struct, changed in place.
		private PropertyManager propertyManager;
		private IAmbient ambient;

		internal PersistableSettings(string[] names, Type[] types, object[] defaults)
		{
			this.names = names;
			this.types = types;
			this.defaults = defaults;
			// The clone keeps defaults intact for ResetValue. Array.Clone is shallow, so reference
			// defaults such as a Font are shared.
			values = (object[])defaults.Clone();
			propertyManager = new PropertyManager(names);
		}

		/// <summary>The chart these settings belong to (null until attached).</summary>
		internal IAmbient Ambient
		{
			get { return ambient; }
		}

		internal T GetValue<T>(int index)
		{
			object value = values[index];
			// A null slot gives default(T); a T that differs from the stored type throws
			// InvalidCastException.
			return value == null ? default(T) : (T)value;
		}

		internal void SetValue<T>(int index, T value, RepaintFlags flags)
		{
			values[index] = propertyManager.Set<T>(value, index);
			// OnValueChanged runs before the repaint request, so a subclass can update derived
			// state before the chart repaints.
			OnValueChanged(index);
			// Before SetAmbient, or with RepaintFlags.None, the value is stored without a repaint.
			if (ambient != null && flags != RepaintFlags.None)
				ambient.Repaint(flags);
		}

		internal bool IsValueSet(int index)
		{
			return propertyManager.IsSet(index);
		}

		internal void ResetValue(int index)
		{
			// Unlike SetValue, a reset requests no repaint.
			values[index] = propertyManager.Reset<object>(index, defaults[index]);
			OnValueChanged(index);
		}

		/// <summary>Called after a value changed (set, reset or loaded).</summary>
		internal virtual void OnValueChanged(int index)
		{
		}

		internal virtual void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		#region Persistence

		internal virtual void Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			for (int i = 0; i < names.Length; i++)
			{
				if (propertyManager.ShouldSerialize(writer, i))
					WriteValue(writer, names[i], types[i], values[i]);
			}
		}

		internal virtual void Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// When bit 1 of the reader style is clear, values absent from the input go back to
			// their defaults; when it is set, they keep their current values.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			for (int i = 0; i < names.Length; i++)
			{
				object value;
				// ReadValue runs only for indexes the manager selects, because && stops at the
				// first false.
				if (propertyManager.ShouldSerialize(reader, i) && ReadValue(reader, names[i], types[i], values[i], out value))
				{
					values[i] = propertyManager.Set<object>(value, i);
					OnValueChanged(i);
				}
				else if (resetMissing)
				{
					ResetValue(i);
				}
			}
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		private static void WriteValue(IPersistWriter writer, string name, Type type, object value)
		{
			if (type.IsEnum)
				writer.WriteEnum(name, value == null ? 0UL : unchecked((ulong)Convert.ToInt64(value, CultureInfo.InvariantCulture)), type);
			else if (type == typeof(bool))
				writer.Write(name, (bool)value);
			else if (type == typeof(int))
				writer.Write(name, (int)value);
			else if (type == typeof(short))
				writer.Write(name, (short)value);
			else if (type == typeof(double))
				writer.Write(name, (double)value);
			else if (type == typeof(float))
				writer.Write(name, (float)value);
			else if (type == typeof(string))
				writer.Write(name, (string)value);
			else if (type == typeof(Color))
				writer.Write(name, (Color)value);
			else if (type == typeof(Font))
				writer.Write(name, (Font)value);
			else if (type == typeof(Size))
				SerializationExtenders.Write(writer, name, (Size)value);
			else
				writer.WriteObject(name, value, type);
		}

		private static bool ReadValue(IPersistReader reader, string name, Type type, object current, out object value)
		{
			bool found;
			// A value that is not found stays as current. Each typed branch seeds the ref argument
			// with current, or with zero or empty when current is null.
			value = current;
			if (type.IsEnum)
			{
				ulong v = reader.ReadEnum(name, type, out found);
				if (found)
					value = Enum.ToObject(type, (long)v);
				return found;
			}
			if (type == typeof(bool)) { bool v = current != null && (bool)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(int)) { int v = current == null ? 0 : (int)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(short)) { short v = current == null ? (short)0 : (short)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(double)) { double v = current == null ? 0 : (double)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(float)) { float v = current == null ? 0 : (float)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(string)) { string v = (string)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(Color)) { Color v = current == null ? Color.Empty : (Color)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(Font)) { Font v = (Font)current; found = reader.Read(name, ref v); value = v; return found; }
			if (type == typeof(Size)) { Size v = current == null ? Size.Empty : (Size)current; found = SerializationExtenders.Read(reader, name, ref v); value = v; return found; }
			// Every other type goes to ReadObject, which receives the current value.
			value = reader.ReadObject(name, current, type, out found);
			return found;
		}

		#endregion

		#region IPropertyManagerContainer

		/// <summary>
		/// The manager saves its state under level and index, and RestorePropertyManagers reads it
		/// back under the same pair.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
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

		#endregion
	}
}

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// The property-manager state of a value object that tracks no properties of its own: an
	/// empty record, so saving and restoring the chart's state stays aligned.
	/// </summary>
	internal static class EmptyPropertyState
	{
		internal static void Resolve(System.IO.BinaryWriter savedPropertyManagers, int level, int index, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// A header with a count of zero stands in for the state this object does not have.
			SysaVo.WinForms.Internal.PropertyManager.SaveStateHeader(savedPropertyManagers, level, index, 0);
			isAnyPropertySet = isAnyPropertyDirty = false;
		}

		internal static void Restore(System.IO.BinaryReader savedPropertyManagers, int level, int index)
		{
			// The header is read only when SynchronizeReader reports one at this level and index,
			// and the level and index read from it are discarded.
			if (SysaVo.WinForms.Internal.PropertyManager.SynchronizeReader(savedPropertyManagers, level, index))
				SysaVo.WinForms.Internal.PropertyManager.LoadStateHeader(savedPropertyManagers, out level, out index);
		}
	}
}
