using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;

namespace SysaVo.WinForms.Internal.Vector
{
	/// <summary>
	/// A vector template: the text of a DataTemplate element parsed into one shape tree, its
	/// resources and the bindings the caller sets before painting.
	/// </summary>
	public class DataTemplate : XamlObject, IDrawableContainer
	{
		private string template;
		private ResourceDictionary.ResourceKeyParser parser;
		private Shape root;
		private ResourceDictionary resources;
		private BindingCollection bindings = new BindingCollection();

		public DataTemplate()
		{
		}

		public DataTemplate(string template, ResourceDictionary.ResourceKeyParser parser)
		{
			this.parser = parser;
			Template = template;
		}

		/// <summary>
		/// The template text; setting it parses it again.
		/// </summary>
		public string Template
		{
			get { return template; }
			set
			{
				template = value;
				root = null;
				resources = null;
				bindings = new BindingCollection();
				if (string.IsNullOrEmpty(value))
					return;
				using (XmlReader reader = XmlReader.Create(new StringReader(value)))
					XamlParser.Parse(reader, this, this, null, parser, null);
			}
		}

		public ResourceDictionary Resources
		{
			get { return resources; }
		}

		public BindingCollection Bindings
		{
			get { return bindings; }
		}

		public override bool SetValue(string name, object value)
		{
			if (name == "Resources")
			{
				resources = (ResourceDictionary)value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The template holds a single shape.
		/// </summary>
		public override bool AddChild(object child)
		{
			if (root != null)
				return false;
			root = (Shape)child;
			return true;
		}

		/// <summary>
		/// Lays the shapes out in bounds and paints them with the given opacity. A null graphics
		/// only lays them out, so that BoundsArrange of each shape can be read.
		/// </summary>
		public void Paint(IGraphicsEx graphics, RectangleF bounds, float alpha, DataTemplatePaintFlags flags)
		{
			if (root == null)
				return;
			ShapePaintInfo paintInfo = new ShapePaintInfo();
			paintInfo.PaintFlags = flags;
			RectangleF space = bounds;
			RectangleF arrange = bounds;
			root.Draw(graphics, ref space, ref arrange, alpha, paintInfo);
		}

		public object FindChild(string name)
		{
			if (root == null)
				return null;
			return root.FindChild(name);
		}

		/// <summary>
		/// The outline of the template laid out in rect (the border a vector border clips to).
		/// </summary>
		public GraphicsPath GetBorderShape(IGraphicsEx graphics, Rectangle rect)
		{
			if (root == null)
				return null;
			RectangleF bounds = rect;
			RectangleF arrange = rect;
			return root.GetPath(graphics, ref bounds, ref arrange);
		}

		/// <summary>
		/// The resource whose key the key parser turned into key.
		/// </summary>
		public object GetDefaultValue(object key)
		{
			if (resources == null)
				return null;
			return resources.GetDefaultValue(key);
		}

		public IEnumerator GetDefaultValueKeys()
		{
			if (resources == null)
				return null;
			return resources.GetDefaultValueKeys();
		}
	}

	/// <summary>
	/// The resources of a template, by their x:Key. When a key parser is set, the keys it
	/// recognizes also give the template's default values.
	/// </summary>
	public class ResourceDictionary : XamlObject
	{
		/// <summary>
		/// Returns the key an x:Key text stands for, or null when it stands for none.
		/// </summary>
		public delegate object ResourceKeyParser(string key);

		private Dictionary<string, object> entries = new Dictionary<string, object>();
		private Dictionary<object, object> defaults = new Dictionary<object, object>();
		private ResourceKeyParser keyParser;
		private string pendingKey;

		public ResourceKeyParser KeyParser
		{
			get { return keyParser; }
			set { keyParser = value; }
		}

		public object this[string key]
		{
			get
			{
				object value;
				entries.TryGetValue(key, out value);
				return value;
			}
		}

		public bool TryGetValue(string key, out object value)
		{
			return entries.TryGetValue(key, out value);
		}

		/// <summary>
		/// The x:Key of an entry is read before the entry is added.
		/// </summary>
		public override bool HandleChildValue(object child, string name, object value)
		{
			if (name == "x:Key")
			{
				pendingKey = (string)value;
				return true;
			}
			return false;
		}

		public override bool AddChild(object child)
		{
			if (pendingKey == null)
				throw new FormatException("Resource without x:Key");
			entries[pendingKey] = child;
			if (keyParser != null)
			{
				object key = keyParser(pendingKey);
				if (key != null)
					defaults[key] = child;
			}
			pendingKey = null;
			return true;
		}

		internal object GetDefaultValue(object key)
		{
			object value;
			defaults.TryGetValue(key, out value);
			return value;
		}

		internal IEnumerator GetDefaultValueKeys()
		{
			return defaults.Keys.GetEnumerator();
		}
	}

	/// <summary>
	/// A {Binding Path=...} of a template: setting Value sets the bound property of the target,
	/// through the converter when there is one.
	/// </summary>
	public sealed class Binding
	{
		private string name;
		private object value;
		private IXamlObject target;
		private string propertyName;
		private ValueConverter converter;
		private object parameter;

		public Binding(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (target == null)
					return;
				object targetValue = value;
				if (converter != null)
					targetValue = converter.a(value, parameter);
				target.SetValue(propertyName, targetValue);
			}
		}

		public void SetTarget(IXamlObject target, string propertyName, ValueConverter converter, object parameter)
		{
			this.target = target;
			this.propertyName = propertyName;
			this.converter = converter;
			this.parameter = parameter;
		}
	}

	/// <summary>
	/// The bindings of a template in the order the parser met them.
	/// </summary>
	public sealed class BindingCollection : IEnumerable<Binding>
	{
		private List<Binding> list = new List<Binding>();

		public Binding Add(string path)
		{
			Binding binding = new Binding(path);
			list.Add(binding);
			return binding;
		}

		public IEnumerator<Binding> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	/// <summary>
	/// A template given either as a preset (looked up by the derived class) or as template text.
	/// </summary>
	[CLSCompliant(false)]
	public abstract class TemplateValue<T> : IPersistable, IPropertyManagerContainer where T : struct
	{
		private static class PropertyIndex
		{
			public const int Preset = 0;
			public const int Template = 1;
		}

		private static readonly string[] propertyNames = new string[] { "Preset", "Template" };

		private PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);
		private T preset;
		/// <summary>The template text, null when the value is a preset.</summary>
		protected string m_template;

		public T Preset
		{
			get { return preset; }
			set
			{
				preset = propertyManager.Set(value, PropertyIndex.Preset);
				m_template = propertyManager.Reset(PropertyIndex.Template, (string)null);
			}
		}

		/// <summary>
		/// The template text, or the text of the preset.
		/// </summary>
		public string Template
		{
			get
			{
				if (m_template == null && !preset.Equals(default(T)))
					return GetTemplateFromResources(preset);
				return m_template;
			}
			set
			{
				m_template = propertyManager.Set(value, PropertyIndex.Template);
				preset = propertyManager.Reset(PropertyIndex.Preset, default(T));
			}
		}

		protected abstract string GetTemplateFromResources(T template);

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Preset))
				writer.WriteEnum("Preset", Convert.ToUInt64(preset), typeof(T));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Template))
				writer.Write("Template", m_template);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;

			bool found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Preset))
			{
				ulong value = reader.ReadEnum("Preset", typeof(T), out found);
				if (found)
					preset = propertyManager.Set((T)Enum.ToObject(typeof(T), value), PropertyIndex.Preset);
			}
			if (resetMissing && !found)
				preset = propertyManager.Reset(PropertyIndex.Preset, default(T));

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Template))
			{
				string text = null;
				found = reader.Read("Template", ref text);
				if (found)
					m_template = propertyManager.Set(text, PropertyIndex.Template);
			}
			if (resetMissing && !found)
				m_template = propertyManager.Reset(PropertyIndex.Template, (string)null);
		}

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
	}
}
