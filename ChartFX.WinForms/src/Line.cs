/*
 * Holds a line's colour, width and dash style; each value lives in its own field and is also
 * tracked by a PropertyManager under the positions given in PropertyIndex. Setters pass the value
 * through the manager, store what it returns and then ask the ambient, if one is attached, to
 * invalidate. The Color getter goes through AmbientUtils, so an unset colour can come from the
 * ambient for the line's element. CreatePen turns the current values into a GDI+ pen. Save and
 * Load persist the three values through the manager, and the explicit interface members only
 * forward to protected virtual ones that subclasses can override.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The attributes of a line (axis line, grid line, custom grid line, loop marker): colour,
	/// width and dash style. An unset colour comes from the ambient's colour for the element the
	/// line belongs to.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Line : IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// These constants are positions in PropertyNames, so both must keep the same order: Color
		/// 0, Width 1, Style 2.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Color = 0;
			public const int Width = 1;
			public const int Style = 2;
		}

		private static readonly string[] PropertyNames = new string[] { "Color", "Width", "Style" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private IAmbient ambient;
		private readonly ElementColor element;
		/// <summary>
		/// Kept apart from width so ResetWidth returns to the width given at construction, for
		/// example 1 for the public and element-only constructors.
		/// </summary>
		private readonly int defaultWidth;
		private Color color;
		private int width;
		private DashStyle style;

		/// <summary>
		/// A line built this way has no ambient: Repaint does nothing, and the colour has no
		/// ambient fallback until SetAmbient is called.
		/// </summary>
		public Line()
			: this(ElementColor.AxesAndGridlines)
		{
		}

		internal Line(ElementColor element)
			: this(element, 1)
		{
		}

		internal Line(ElementColor element, int width)
		{
			this.element = element;
			this.defaultWidth = width;
			this.width = width;
			// Empty stands for an unset colour and is the same value that ResetColor restores.
			this.color = Color.Empty;
		}

		internal Line(IAmbient ambient, ElementColor element)
			: this(element)
		{
			this.ambient = ambient;
		}

		internal IAmbient Ambient
		{
			get { return ambient; }
		}

		[NotifyParentProperty(true)]
		public Color Color
		{
			// The field is not returned directly; AmbientUtils is given the manager, the ambient,
			// the stored colour and the element to choose the colour reported.
			get { return AmbientUtils.GetColor(propertyManager, ambient, color, PropertyIndex.Color, element); }
			set
			{
				color = propertyManager.Set(value, PropertyIndex.Color);
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		public int Width
		{
			get { return width; }
			set
			{
				width = propertyManager.Set(value, PropertyIndex.Width);
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return style; }
			set
			{
				style = propertyManager.Set(value, PropertyIndex.Style);
				Repaint();
			}
		}

		internal bool ShouldSerializeColor()
		{
			return propertyManager.IsSet(PropertyIndex.Color);
		}

		public void ResetColor()
		{
			color = propertyManager.Reset(PropertyIndex.Color, Color.Empty);
		}

		public void ResetWidth()
		{
			width = propertyManager.Reset(PropertyIndex.Width, defaultWidth);
		}

		/// <summary>
		/// Puts the style back to its default; grid lines have their own defaults.
		/// </summary>
		public virtual void ResetStyle()
		{
			style = propertyManager.Reset(PropertyIndex.Style, DashStyle.Solid);
		}

		/// <summary>
		/// Sets the style without marking it as set by the user.
		/// </summary>
		internal void SetDefaultStyle(DashStyle value)
		{
			// Uses Reset rather than Set, so ShouldSerialize-style checks do not treat the style
			// as user-set, and ResetStyle overrides can call it.
			style = propertyManager.Reset(PropertyIndex.Style, value);
		}

		/// <summary>
		/// A pen of this width and style in the given colour, or in the line's own colour when the
		/// colour given is empty. The caller disposes it.
		/// </summary>
		public Pen CreatePen(Color color)
		{
			// Passing Color.Empty goes through the Color property, so the ambient fallback also
			// applies to pens.
			if (color.IsEmpty)
				color = Color;
			Pen pen = new Pen(color, width);
			pen.DashStyle = style;
			return pen;
		}

		protected void Repaint()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.Invalidate);
		}

		protected virtual void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		[System.CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			// The colour is written only when the writer's contents include ColorsAndStyles,
			// whereas width and style depend only on the manager.
			if ((((FileContents)writer.FileContents) & FileContents.ColorsAndStyles) != 0 && propertyManager.ShouldSerialize(writer, PropertyIndex.Color))
				writer.Write("Color", color);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Width))
				writer.Write("Width", width);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Style))
				writer.WriteEnum("Style", (ulong)style, typeof(DashStyle));
		}

		[System.CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// When bit 1 of the reader style is clear, any property missing from the stream is
			// reset to its default; when it is set, missing properties keep their current values.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			bool found;
			// Uses the same ColorsAndStyles gate as Save, so when colours are excluded the colour
			// is neither read nor reset.
			if ((((FileContents)reader.FileContents) & FileContents.ColorsAndStyles) != 0)
			{
				// Read takes the value by ref, so it starts from the current colour; the field
				// changes only through Set when the value is found.
				Color c = color;
				found = propertyManager.ShouldSerialize(reader, PropertyIndex.Color) && reader.Read("Color", ref c);
				if (found)
					color = propertyManager.Set(c, PropertyIndex.Color);
				else if (resetMissing)
					ResetColor();
			}
			int w = width;
			found = propertyManager.ShouldSerialize(reader, PropertyIndex.Width) && reader.Read("Width", ref w);
			if (found)
				width = propertyManager.Set(w, PropertyIndex.Width);
			else if (resetMissing)
				ResetWidth();
			// Cleared here so that when the manager skips Style, the check below still resets a
			// missing style.
			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Style))
			{
				ulong value = reader.ReadEnum("Style", typeof(DashStyle), out found);
				if (found)
					style = propertyManager.Set((DashStyle)value, PropertyIndex.Style);
			}
			if (!found && resetMissing)
				ResetStyle();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[System.CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Writes this line's manager state at the given level and index, then reports whether
			// any property is set or dirty so the container can decide what to keep.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		[System.CLSCompliant(false)]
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
	}
}
