/*
 * Writes an object graph as XML, one lower-cased element per property, with each value formatted
 * under Culture. Opening an element only pushes a pending frame. _Flush writes all pending frames,
 * outermost first, as soon as a value or child must go out, so an element closed before it gains
 * content can be dropped without trace. Elements that record a type get a type attribute, plus an
 * assembly attribute when that type's assembly differs from the top of the assembly stack, which
 * Start seeds with the main assembly. Start must come before any write, and Dispose ends the root
 * element and flushes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using SFX = SysaVo.WinForms;

namespace SysaVo.WinForms.Internal
{
	[System.CLSCompliant(false)]
	public sealed class PersistXmlWrite : SerializerBase, IPersistWriter
	{
		XmlWriter _iw;
		/// <summary>
		/// Frames opened but not yet written, innermost on top; when empty, every open element is
		/// already in the output.
		/// </summary>
		Stack<ElementFrame> _stack;
		/// <summary>
		/// Assemblies declared by open elements, with the main assembly at the bottom; an element's
		/// type is compared against the top entry.
		/// </summary>
		Stack<Assembly> _assemblyStack;
		// One entry per written, still open element: whether it pushed an assembly.
		Stack<bool> _writtenFrames;
		CultureInfo _culture;
		public CultureInfo Culture
		{
			get
			{
				return _culture;
			}
			set
			{
				_culture = value;
			}
		}

		public PersistXmlWrite(Stream stream, CultureInfo culture)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// With character checking off, values holding characters outside the XML character
			// range do not make the writer throw.
			settings.CheckCharacters = false;
			_iw = XmlWriter.Create(stream, settings);
			Style = PersistableStyle.HumanReadable;
			_stack = new Stack<ElementFrame>();
			_assemblyStack = new Stack<Assembly>();
			_writtenFrames = new Stack<bool>();
			Culture = culture == null ? CultureInfo.CurrentCulture : culture;
		}

		public bool Start(object mainObject, string signature)
		{
			Start(mainObject);
			_iw.WriteStartDocument();
			// The root element is written directly, not as a pending frame, so only Dispose closes
			// it; a Culture changed after this point is not reflected in its attribute.
			_iw.WriteStartElement(signature);
			_iw.WriteAttributeString("Culture", this.Culture.Name);

			_stack.Clear();
			_assemblyStack.Clear();
			_writtenFrames.Clear();
			_assemblyStack.Push(MainAssembly); 

			return true;
		}

		public bool OpenElement(string name)
		{
			_OpenElement(name, false, null);
			return true;
		}

		void _OpenElement(string name, bool isEmpty, List<KeyValuePair<string,string>> attributes)
		{
			ElementFrame frame = new ElementFrame();
			// Names are lower-cased with Culture here and in _WriteElement, so written element
			// names carry no upper-case letters.
			frame.name = name.ToLower(Culture);
			frame.isEmpty = isEmpty;
			if (attributes != null)
				frame.attributes = attributes.ToArray();
			_stack.Push(frame);
		}

		public void CloseElement()
		{
			_CloseElement(true);
		}

		bool _CloseElement(bool dropPending)
		{
			// nothing pending: the element has already been written
			if (_stack.Count <= 0)
			{
				_iw.WriteEndElement();
				// The flag was pushed by _Flush when the element was written; true means the
				// element declared an assembly, whose scope ends here.
				if (_writtenFrames.Pop())
					_assemblyStack.Pop();
				return true;
			}

			if (!dropPending)
			{
				_Flush();
				// A full end tag: the reader takes an empty element's next sibling of the same name
				// (the next array item) as already read.
				_iw.WriteFullEndElement();
				if (_writtenFrames.Pop())
					_assemblyStack.Pop();
				return true;
			}

			// the pending element got no content, so it is dropped without output
			ElementFrame frame = _stack.Pop();
			// A dropped frame never reached _Flush, so the assembly it pushed in _OpenElement is
			// popped using the frame's own flag instead.
			if (frame.isEmpty)
				_assemblyStack.Pop();
			return false;
		}

		void _WriteElement(string name, object value)
		{
			if (name == null)
				return;

			_Flush();
			_iw.WriteElementString(name.ToLower(Culture), Convert.ToString(value, Culture));
		}

		void _Flush()
		{
			if (_stack.Count <= 0)
				return;

			ElementFrame[] nodes = _stack.ToArray();
			// ToArray lists the innermost frame first, so the loop runs backwards to emit start
			// tags from the outermost pending frame inward.
			for(int i = nodes.Length-1; i >= 0; i--)
			{
				_iw.WriteStartElement(nodes[i].name);
				_writtenFrames.Push(nodes[i].isEmpty);
				if (nodes[i].attributes != null)
				{
					KeyValuePair<string, string>[] attributes = nodes[i].attributes;
					for(int j = 0; j < attributes.Length; j++)
					{
						KeyValuePair<string, string> keyValuePair = attributes[j];
						_iw.WriteAttributeString(keyValuePair.Key, keyValuePair.Value);
					}
				}
			}
			_stack.Clear();
		}

		public void Write(string propertyName, bool b)
		{
			_WriteElement(propertyName, b);
		}

		public void Write(string propertyName, Byte n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, Int16 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, UInt16 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, Int32 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, UInt32 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, Int64 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, UInt64 n)
		{
			_WriteElement(propertyName, n);
		}

		public void Write(string propertyName, Double d)
		{
			_WriteElement(propertyName, d);
		}

		public void Write(string propertyName, Single f)
		{
			_WriteElement(propertyName, f);
		}

		public void Write(string propertyName, string s)
		{
			_WriteElement(propertyName, s);
		}

		public void Write(string propertyName, CultureInfo culture)
		{
			string name = null;
			if (culture != null)
			{
				name = culture.Name;
			}
			_WriteElement(propertyName, name);
			// The number format details follow as four more elements with the same tag, right
			// after the culture name; a null culture writes only an empty element.
			if (name!=null)
			{
				Write(propertyName, culture.NumberFormat.NumberGroupSeparator);
				Write(propertyName, culture.NumberFormat.NumberNegativePattern);
				Write(propertyName, culture.NumberFormat.CurrencySymbol);
				Write(propertyName, culture.NumberFormat.CurrencyNegativePattern);
			}
		}

		public void Write(string propertyName, Type type)
		{
			_OpenElement(propertyName, type, null);
			// Passing false keeps the element even though it has no content, since its type and
			// assembly attributes carry the value.
			_CloseElement(false);
		}

		public void Write(string propertyName, DateTime value)
		{
			// The round-trip format does not depend on Culture.
			_WriteElement(propertyName, value.ToString("o"));
		}

		public void Write(string propertyName, Color color)
		{
			if (color.IsEmpty)
				return;
			// Unnamed colors are written as # plus eight lower-case hex ARGB digits; e.g. alpha
			// 255, red 16, green 32, blue 48 gives #ff102030.
			if (color.IsNamedColor)
				_WriteElement(propertyName, color.Name);
			else
				_WriteElement(propertyName, "#"+color.ToArgb().ToString("x8"));
		}

		public void Write(string propertyName, Font font)
		{
			if (font != null)
			{
				_OpenElement(propertyName.ToUpper(Culture), false, null);

				string name = font.Name;
				float size = font.Size;
				bool bold = font.Bold;
				bool italic = font.Italic;
				bool underline = font.Underline;
				bool strikeout = font.Strikeout;

				// only values that differ from the defaults are written
				if (name != DefaultFontName)
					Write("Name", name);
				if (size != 8f)
					Write("Size", (Double)size);
				if (bold)
					Write("Bold", bold);
				if (italic)
					Write("Italic", italic);
				if (underline)
					Write("Underline", underline);
				if (strikeout)
					Write("Strikeout", strikeout);

				// When every property equals its default, the frame is still pending and this
				// close drops it, so such a font leaves no element.
				CloseElement();
			}
		}

		public void Write(string propertyName, Image image)
		{
		}

		public void WriteObject(string propertyName, object obj, Type type)
		{
			_WriteObject(propertyName, obj, type, null);
		}

		public void WriteEnum(string propertyName, ulong n, Type enumType)
		{
			// Convert.ToString gives the enum's text, such as a member name or a comma-separated
			// flag list, rather than its number where names exist.
			_WriteElement(propertyName, Enum.ToObject(enumType, n));
		}

		public void WriteCollection(string propertyName, ICollection collection, Type collectionType, Type itemType)
		{
			_WriteObject(propertyName, collection, collectionType, itemType, false);
		}

		public void WriteArray(string propertyName, Array array, Type arrayType, Type itemType)
		{
			_WriteObject(propertyName, array, arrayType, itemType, true);
		}

		void _WriteObject(string propertyName, object objectInstance, Type objectType, Type itemType, bool isArray)
		{
			if (objectInstance == null)
				return;

			// Once the element is opened, objectType is never null, so the close below drops the
			// element when no item produced output.
			bool opened = _WriteObject(propertyName, objectInstance, ref objectType, null);
			_WriteObject(objectInstance, itemType, isArray);
			if (opened)
				_CloseElement(objectType != null);
		}

		bool _WriteObject(string propertyName, object objectInstance, ref Type objectType, List<KeyValuePair<string, string>> attributes)
		{
			// elements without a name are not written
			if (propertyName == null)
				return false;

			// without a known type the element carries its type information
			if (objectType == null)
			{
				objectType = objectInstance.GetType();
				_OpenElement(propertyName, objectType, attributes);
			}
			else
			{
				_OpenElement(propertyName, false, attributes);
			}

			return true;
		}

		void _OpenElement(string name, Type type, List<KeyValuePair<string, string>> attributes)
		{
			string typename = type.FullName;

			if (attributes == null)
				attributes = new List<KeyValuePair<string, string>>();

			attributes.Add(new KeyValuePair<string, string>("type", typename));

			bool newasm = false;
			Assembly assembly = type.Assembly;
			// The assembly is compared by reference with the nearest declared one. A child whose
			// type shares its parent's assembly gets no assembly attribute, and a new assembly
			// stays pushed until this element closes or is dropped.
			if (!ReferenceEquals(assembly, _assemblyStack.Peek()))
			{
				attributes.Add(new KeyValuePair<string, string>("assembly", assembly.GetName().Name));
				_assemblyStack.Push(assembly);
				newasm = true;
			}

			_OpenElement(name, newasm, attributes);
		}

		/// <summary>
		/// Ends the root element opened in Start and flushes the writer, so every other element
		/// must be closed first.
		/// </summary>
		public void Dispose()
		{
			_iw.WriteEndElement();
			_iw.Flush();
		}

		object _WriteObject(string name, object objectInstance, Type objectRefType, List<KeyValuePair<string, string>> attributes)
		{
			if (objectInstance == null)
				return null;

			bool opened = _WriteObject(name, objectInstance, ref objectRefType, attributes);
			IPersistable p = objectInstance as IPersistable;
			if (p != null)
				p.Save(this);

			if (opened)
			{
				bool dropPending;
				// An element is kept even when empty if its type comes from another assembly, or
				// if the attribute list passed in ends up non-empty, as with item indexes;
				// otherwise an empty element is dropped.
				if (!ReferenceEquals(objectRefType.Assembly, MainAssembly))
					dropPending = false;
				else
					dropPending = attributes == null ? true : attributes.Count == 0;
				_CloseElement(dropPending);
			}

			return objectInstance;
		}

		void _WriteObject(object objectInstance, Type itemType, bool isArray)
		{
			string[] indexNames = null;
			int indexCount = 0;
			IEnumerable items = objectInstance as IEnumerable;
			IListPersist serializableIndexedItems = objectInstance as IListPersist;
			if (items == null)
				return;

			// Index names are fetched once per collection, and their count sets how many index
			// attributes each item gets.
			if (serializableIndexedItems != null)
				indexCount = serializableIndexedItems.GetIndexes(out indexNames);

			int position = 0;
			foreach(object item in items)
			{
				if (item == null)
				{
					// Null items write nothing but still advance the position, so later array
					// indexes keep their place.
					position++;
					continue;
				}

				object useObject = item;
				List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
				if (serializableIndexedItems!=null)
				{
					int[] indexes;

					// sets the useObject
					serializableIndexedItems.EnumeratedItemToIndex(item, out indexes, out useObject);
					for(int i = 0; i < indexCount; i++)
					{
						// Without explicit indexes, the running position fills every index; e.g.
						// the third item, with index names row and col, gets row="2" col="2".
						int value = indexes != null ? indexes[i] : position;
						string indexName = indexNames[i];
						attributes.Add(new KeyValuePair<string, string>(indexName, value.ToString(Culture)));
					}

					_WriteObject("item", useObject, itemType, attributes);
				}
				else
				{
					if (isArray)
						attributes.Add(new KeyValuePair<string, string>("index", position.ToString(Culture)));

					// Built-in item types become the text of an item element through their
					// TypeConverter under Culture. The close with false keeps the element even for
					// an empty string.
					if (itemType != null && SerializerBase.IsBuiltInType(itemType))
					{
						TypeConverter tc = TypeDescriptor.GetConverter(itemType);
						_OpenElement("item", false, attributes);
						_Flush();
						_iw.WriteString((String)tc.ConvertTo(null, Culture, useObject, typeof(String)));
						_CloseElement(false);
					}
					else
					{
						_WriteObject("item", useObject, itemType, attributes);
					}
				}

				position++;
			}
		}

		private struct ElementFrame
		{
			public string name;
			public KeyValuePair<string, string>[] attributes;
			public bool isEmpty;
		}
	}
}
