/*
 * Keeps sparse visual attributes for a point, a series or all series in a SortedList keyed by
 * AttributeCode, and tracks with a single PropertyManager property ("Attributes", index 0) whether
 * any are stored. Reads fall back from this list to the ambient's global attributes and then to a
 * shared AttributesBase of defaults. Setters store or remove a value and ask the ambient to
 * repaint. Apply pushes the stored values, border and effects onto a painter's AttributesBase.
 * Save and Load persist only attributes that have a persisted type, as a count followed by code
 * and value pairs, with axes carried as Point positions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The visual attributes of a point, a series or all series. Only the attributes set here are
	/// kept (keyed by AttributeCode); reading one that is not set gives the inherited value from
	/// the chart's global attributes. Apply copies the set attributes (and effects) onto the
	/// attributes a painter works with.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PointAttributes : IPropertyManagerContainer, IRequiresAmbient, IPersistable, IDisposable
	{
		/// <summary>
		/// Receives each attribute set on the object, in ForEachAttribute.
		/// </summary>
		internal delegate void AttributeHandler(AttributeCode attributeCode, object attributeValue);

		private static readonly string[] PropertyNames = new string[] { "Attributes" };

		/// <summary>
		/// Shared by every instance: it is the last fallback when there is no ambient, and it gives
		/// the value type GetPersistedType uses for codes it does not list.
		/// </summary>
		private static readonly AttributesBase Defaults = new AttributesBase();

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private IAmbient ambient;
		/// <summary>
		/// Holds only values set on this object; a missing key means the value is inherited.
		/// SortedList enumerates in AttributeCode order, so Apply, ForEachAttribute and Save all
		/// visit codes in the same order.
		/// </summary>
		private readonly SortedList<AttributeCode, object> attributes = new SortedList<AttributeCode, object>();
		private int series = -1;
		private int point = -1;
		private BorderAttributes border;
		private LineAttributes line;
		private PointLabelAttributes pointLabels;
		/// <summary>
		/// Created on the first read of Effects. Null and empty both count as no effects in
		/// HasAttributes and Apply.
		/// </summary>
		private Collection<IncrementNumericEffect> effects;

		/// <summary>
		/// Without an ambient, reads fall back to the shared defaults and setters request no
		/// repaint.
		/// </summary>
		public PointAttributes()
		{
		}

		internal PointAttributes(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		internal IAmbient Ambient
		{
			get { return ambient; }
		}

		/// <summary>
		/// The attributes everything not set here falls back to: the chart's global attributes.
		/// </summary>
		internal AttributesBase FallBackAttributes
		{
			get { return ambient == null ? null : ambient.GlobalAttributes; }
		}

		/// <summary>
		/// Index of the series these attributes belong to (-1 for none or all).
		/// </summary>
		internal int Series
		{
			get { return series; }
			set { series = value; }
		}

		/// <summary>
		/// Index of the point these attributes belong to (-1 for a series).
		/// </summary>
		internal int Point
		{
			get { return point; }
			set { point = value; }
		}

		internal bool HasAttributes
		{
			// Effects count even when no attribute is stored, so an object that only has an effect
			// still reports attributes.
			get { return attributes.Count > 0 || (effects != null && effects.Count > 0); }
		}

		#region Attribute access

		/// <summary>
		/// The value set here, or (when inherited is set) the value this object falls back to;
		/// null when neither gives one.
		/// </summary>
		internal object GetAttribute(AttributeCode code, bool inherited)
		{
			object value;
			if (attributes.TryGetValue(code, out value))
				return value;
			// With inherited false an unset attribute gives null, which Text relies on to tell
			// unset from set.
			return inherited ? GetAttributeAt(code, series, point, null) : null;
		}

		/// <summary>
		/// The inherited value of an attribute: the global attributes' value, or the default.
		/// </summary>
		internal virtual object GetAttributeAt(AttributeCode code, int seriesIndex, int pointIndex, IHotSpot hotSpot)
		{
			// The indices and hot spot are not used here: the value comes from the ambient's
			// global attributes when there is an ambient, otherwise from the shared defaults.
			AttributesBase fallback = FallBackAttributes;
			if (fallback != null)
				return fallback.GetAttribute(code);
			return Defaults.GetAttribute(code);
		}

		/// <summary>
		/// The value a hot spot (tooltip or link) of the given point shows for an attribute.
		/// </summary>
		internal virtual object GetHotSpotValue(AttributeCode key, int pointIndex, int data, IHotSpot hotSpot)
		{
			object value;
			if (attributes.TryGetValue(key, out value))
				return value;
			// Unlike GetAttribute, the fallback uses the given point index instead of this
			// object's Point.
			return GetAttributeAt(key, series, pointIndex, hotSpot);
		}

		/// <summary>
		/// Sets an attribute (null removes it). Returns whether the stored value changed.
		/// </summary>
		protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// Passing null is how the property setters clear a value, for example Color.Empty in
			// Color.
			if (attributeValue == null)
				return RemoveAttribute(attributeCode);
			object current;
			// An equal value returns false without calling propertyManager.Set, so repeating an
			// assignment changes nothing.
			if (attributes.TryGetValue(attributeCode, out current) && Equals(current, attributeValue))
				return false;
			attributes[attributeCode] = attributeValue;
			// Property 0 stands for the whole list, so any stored attribute marks it.
			propertyManager.Set(0);
			return true;
		}

		/// <summary>
		/// Drops an attribute so that it is inherited again. Returns whether it was set.
		/// </summary>
		protected internal virtual bool RemoveAttribute(AttributeCode attributeCode)
		{
			if (!attributes.Remove(attributeCode))
				return false;
			// Removing the last attribute resets property 0. Removing one of several keeps it set.
			if (attributes.Count == 0)
				propertyManager.Reset(0);
			else
				propertyManager.Set(0);
			return true;
		}

		internal void ForEachAttribute(AttributeHandler handler)
		{
			foreach (KeyValuePair<AttributeCode, object> attribute in attributes)
				handler(attribute.Key, attribute.Value);
		}

		/// <summary>
		/// Copies the attributes set here, and then the effects, onto the painter's attributes.
		/// Returns whether anything was applied.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool Apply(AttributesBase attributes)
		{
			bool applied = false;
			foreach (KeyValuePair<AttributeCode, object> attribute in this.attributes)
			{
				// Axis values that are still Point positions, as ReadValue produces them, are not
				// copied; only axis objects reach the painter's attributes.
				if (attribute.Value is System.Drawing.Point && (attribute.Key == AttributeCode.AxisX || attribute.Key == AttributeCode.AxisY))
					continue;
				attributes.SetAttribute(attribute.Key, attribute.Value);
				applied = true;
			}
			// The border is handed over only when it holds attributes of its own, and this step
			// alone does not make the result true.
			if (border != null && border.HasAttributes)
				attributes.borderAttributes = border;
			// Effects run after every plain attribute has been copied, so they work on the final
			// values. The collection is then attached to the target as well.
			if (effects != null && effects.Count > 0)
			{
				foreach (IncrementNumericEffect effect in effects)
					effect.Apply(attributes);
				attributes.effects = effects;
				applied = true;
			}
			return applied;
		}

		/// <summary>
		/// The global attributes with these applied, as the legend paints this item.
		/// </summary>
		internal AttributesBase GetAttributes(PaintMarkBase mark)
		{
			// A negative series (all series) takes series 0's attributes as the base. Apply writes
			// into the result of Clone rather than into what GetSeriesAttributes returned.
			AttributesBase result = mark.GetSeriesAttributes(series < 0 ? 0 : series).Clone();
			Apply(result);
			return result;
		}

		internal void RequestRepaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}

		protected virtual void SetAmbient(IAmbient ambient)
		{
			// This changes both the global attributes that unset values fall back to and where
			// repaint requests go.
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		#endregion

		#region Properties

		[NotifyParentProperty(true)]
		public virtual Color Color
		{
			get { return (Color)GetAttribute(AttributeCode.Color, true); }
			set
			{
				// Color.Empty removes the attribute, so the color is inherited again; any other
				// color is stored.
				SetAttribute(AttributeCode.Color, value.IsEmpty ? null : (object)value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public Color AlternateColor
		{
			get { return (Color)GetAttribute(AttributeCode.AlternateColor, true); }
			set
			{
				SetAttribute(AttributeCode.AlternateColor, value.IsEmpty ? null : (object)value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public FillMode FillMode
		{
			get { return (FillMode)GetAttribute(AttributeCode.FillMode, true); }
			set
			{
				SetAttribute(AttributeCode.FillMode, value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public HatchStyle Pattern
		{
			get
			{
				// Accepts both the short that this class stores and a HatchStyle that may come
				// from the fallback attributes.
				object value = GetAttribute(AttributeCode.Pattern, true);
				return value is short ? (HatchStyle)(short)value : (HatchStyle)value;
			}
			set
			{
				// The attribute is stored as a short (AttributesBase takes it that way).
				SetAttribute(AttributeCode.Pattern, (short)value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public MarkerShape MarkerShape
		{
			get { return (MarkerShape)GetAttribute(AttributeCode.MarkerShape, true); }
			set
			{
				SetAttribute(AttributeCode.MarkerShape, value);
				// Marker changes also flag a size change, which the color and fill setters do not.
				RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public short MarkerSize
		{
			get { return (short)GetAttribute(AttributeCode.MarkerSize, true); }
			set
			{
				SetAttribute(AttributeCode.MarkerSize, value);
				RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true)]
		public short Volume
		{
			get { return (short)GetAttribute(AttributeCode.Volume, true); }
			set
			{
				SetAttribute(AttributeCode.Volume, value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true), DefaultValue(null)]
		public Image Picture
		{
			get { return (Image)GetAttribute(AttributeCode.Picture, true); }
			set
			{
				SetAttribute(AttributeCode.Picture, value);
				RequestRepaint(RepaintFlags.InvalidateAll);
			}
		}

		[NotifyParentProperty(true), Localizable(true)]
		public string Text
		{
			// Not inherited: returns null unless text was set on this object.
			get { return (string)GetAttribute(AttributeCode.Text, false); }
			set
			{
				SetAttribute(AttributeCode.Text, value);
				RequestRepaint(RepaintFlags.LegendBox | RepaintFlags.Invalidate);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public BorderAttributes Border
		{
			get
			{
				// Created on first access with this object as its owner. Apply uses it only once
				// it holds attributes.
				if (border == null)
					border = new BorderAttributes(this);
				return border;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public LineAttributes Line
		{
			get
			{
				if (line == null)
					line = new LineAttributes(this);
				return line;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public PointLabelAttributes PointLabels
		{
			get
			{
				if (pointLabels == null)
					pointLabels = new PointLabelAttributes(this);
				return pointLabels;
			}
		}

		/// <summary>
		/// Changes applied on top of the attributes (for example, a highlight that widens the
		/// border).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Collection<IncrementNumericEffect> Effects
		{
			get
			{
				if (effects == null)
					effects = new Collection<IncrementNumericEffect>();
				return effects;
			}
		}

		internal virtual bool ShouldSerializeText()
		{
			// Uses the same non-inherited read as Text, so only text set on this object is
			// serialized.
			return GetAttribute(AttributeCode.Text, false) != null;
		}

		#endregion

		#region IDisposable

		protected virtual void Dispose()
		{
			// Only the stored values are cleared. The property manager's state, border, line,
			// point labels and effects are left as they are.
			attributes.Clear();
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		#endregion

		#region Persistence

		/// <summary>
		/// The type an attribute's value is written and read as (null: not persisted).
		/// </summary>
		private static Type GetPersistedType(AttributeCode code)
		{
			// Listed codes have fixed types. Tag, DelayedMultiMask, the nested attribute objects
			// and Effects return null and are skipped by Save.
			switch (code)
			{
				case AttributeCode.Picture:
					return typeof(Image);
				case AttributeCode.Link:
					return typeof(Link);
				case AttributeCode.AxisX:
				case AttributeCode.AxisY:
					return typeof(System.Drawing.Point);
				case AttributeCode.PointLabels_Font:
				case AttributeCode.MarkerFont:
					return typeof(Font);
				case AttributeCode.Text:
				case AttributeCode.PointLabels_Format:
					return typeof(string);
				case AttributeCode.Pattern:
					return typeof(short);
				case AttributeCode.Tag:
				case AttributeCode.DelayedMultiMask:
				case AttributeCode.PointLabelAttributes:
				case AttributeCode.BorderAttributes:
				case AttributeCode.LineAttributes:
				case AttributeCode.Effects:
					return null;
				default:
					// Other codes take the type of their default value, so a code whose default is
					// an int is written as an int. A code with no default value is not persisted.
					object value = Defaults.GetAttribute(code);
					return value == null ? null : value.GetType();
			}
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (!propertyManager.ShouldSerialize(writer, 0))
				return;
			// Filtering before writing keeps Count equal to the number of code and value pairs
			// that follow, and Load reads exactly that many.
			List<KeyValuePair<AttributeCode, object>> persisted = new List<KeyValuePair<AttributeCode, object>>();
			foreach (KeyValuePair<AttributeCode, object> attribute in attributes)
			{
				if (GetPersistedType(attribute.Key) != null)
					persisted.Add(attribute);
			}
			writer.Write("Count", persisted.Count);
			foreach (KeyValuePair<AttributeCode, object> attribute in persisted)
			{
				writer.WriteEnum("Code", (ulong)attribute.Key, typeof(AttributeCode));
				WriteValue(writer, attribute.Key, attribute.Value);
			}
		}

		private static void WriteValue(IPersistWriter writer, AttributeCode code, object value)
		{
			// The type chooses the writer call: axes as two ints, then Color, short, int, bool,
			// string, Font and Image through their own overloads, enums by numeric value, and
			// anything else through WriteObject.
			Type type = GetPersistedType(code);
			if (code == AttributeCode.AxisY || code == AttributeCode.AxisX)
			{
				// Axes are written by position: pane and axis index for Y, the X axis index for X.
				System.Drawing.Point position;
				// A Point is written unchanged, so axis positions that were loaded and never
				// replaced by axis objects survive another Save. A Y axis without a pane is
				// written with pane 0.
				if (value is System.Drawing.Point)
					position = (System.Drawing.Point)value;
				else if (value is AxisY)
					position = new System.Drawing.Point(((AxisY)value).Pane == null ? 0 : ((AxisY)value).Pane.Index, ((AxisY)value).Index);
				else
					position = new System.Drawing.Point(0, ((Axis)value).Index);
				writer.Write("Value", position.X);
				writer.Write("Value2", position.Y);
			}
			else if (type == typeof(Color))
				writer.Write("Value", (Color)value);
			else if (type == typeof(short))
				writer.Write("Value", (short)value);
			else if (type == typeof(int))
				writer.Write("Value", (int)value);
			else if (type == typeof(bool))
				writer.Write("Value", (bool)value);
			else if (type == typeof(string))
				writer.Write("Value", (string)value);
			else if (type == typeof(Font))
				writer.Write("Value", (Font)value);
			else if (type == typeof(Image))
				writer.Write("Value", (Image)value);
			else if (type.IsEnum)
				writer.WriteEnum("Value", Convert.ToUInt64(value), type);
			else
				writer.WriteObject("Value", value, type);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// With bit 0 of the style clear, every stored attribute is dropped first so the stream
			// replaces them. With it set, loaded values are merged over the existing ones.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			if (resetMissing)
				attributes.Clear();
			if (!propertyManager.ShouldSerialize(reader, 0))
				return;
			int count = 0;
			// With no Count entry the list stays as cleared or kept above, and property 0 is not
			// marked.
			if (!reader.Read("Count", ref count))
				return;
			for (int i = 0; i < count; i++)
			{
				bool found;
				AttributeCode code = (AttributeCode)reader.ReadEnum("Code", typeof(AttributeCode), out found);
				// A missing code ends the loop, keeping the attributes already read.
				if (!found)
					break;
				object value = ReadValue(reader, code);
				// A value that could not be read comes back null and is skipped, so that attribute
				// stays inherited or keeps its earlier value.
				if (value != null)
					attributes[code] = value;
			}
			// Property 0 is marked whenever the list is non-empty after loading, including
			// attributes kept from before in merge mode.
			if (attributes.Count > 0)
				propertyManager.Set(0);
		}

		private static object ReadValue(IPersistReader reader, AttributeCode code)
		{
			Type type = GetPersistedType(code);
			bool found;
			if (code == AttributeCode.AxisY || code == AttributeCode.AxisX)
			{
				// Axes always yield a Point: a missing Value or Value2 leaves 0, so a stream with
				// neither gives (0, 0). Apply later skips these Points.
				int x = 0, y = 0;
				reader.Read("Value", ref x);
				reader.Read("Value2", ref y);
				return new System.Drawing.Point(x, y);
			}
			if (type == typeof(Color))
			{
				Color color = Color.Empty;
				// Each typed branch returns null when its entry is missing, and Load drops nulls.
				return reader.Read("Value", ref color) ? (object)color : null;
			}
			if (type == typeof(short))
			{
				short value = 0;
				return reader.Read("Value", ref value) ? (object)value : null;
			}
			if (type == typeof(int))
			{
				int value = 0;
				return reader.Read("Value", ref value) ? (object)value : null;
			}
			if (type == typeof(bool))
			{
				bool value = false;
				return reader.Read("Value", ref value) ? (object)value : null;
			}
			if (type == typeof(string))
			{
				string value = null;
				return reader.Read("Value", ref value) ? value : null;
			}
			if (type == typeof(Font))
			{
				Font value = null;
				return reader.Read("Value", ref value) ? value : null;
			}
			if (type == typeof(Image))
			{
				Image value = null;
				return reader.Read("Value", ref value) ? value : null;
			}
			if (type.IsEnum)
			{
				// The enum is rebuilt from its numeric value with Enum.ToObject, so the stored
				// object has the enum type rather than ulong.
				ulong value = reader.ReadEnum("Value", type, out found);
				return found ? Enum.ToObject(type, value) : null;
			}
			// Remaining types are read through ReadObject with no existing instance passed in.
			object obj = reader.ReadObject("Value", null, type, out found);
			return found ? obj : null;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The manager's state goes to the stream first. Both out values then report on the
			// single Attributes property.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		protected virtual void ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}

		/// <summary>
		/// The explicit members forward to the protected virtual methods so that subclasses can
		/// extend persistence and state handling.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		#endregion
	}
}
