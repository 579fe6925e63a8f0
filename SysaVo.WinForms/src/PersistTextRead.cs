using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Base class for persist reader classes.
	/// </summary>
	[CLSCompliant(false)]
	public abstract class PersistTextRead : SerializerBase, IPersistReader
	{
		Stack<Assembly> stackAssembly;

		Stack<ElementEntry> stack;

		CultureInfo culture;

		#region constructors

		/// <summary>
		/// Initializes a new instance of PersistTextRead.
		/// </summary>
		protected PersistTextRead()
		{
			Style = PersistableStyle.KeepOldValues | PersistableStyle.HumanReadable;

			stackAssembly = new Stack<Assembly>();
			stack = new Stack<ElementEntry>();
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the culture info.
		/// </summary>
		/// <remarks>
		/// All readXXX methods are using the current culture info. The current
		/// culture info is the same as system's culture info by default, but it
		/// can be changed freely.
		/// This property is usefull for reading number and date formated data
		/// dependending on a culture info that is different of current
		/// thread's culture info.
		/// So, before reading the object you should write the culture info to the stream.
		/// For example:
		/// writer.Write("InvariantCulture", CultureInfo.InvariantCulture);
		/// After this, when reading the object you should read the culture info and set
		/// it to the reader.
		/// For example:
		/// CultureInfo culture;
		/// reader.Read("InvariantCulture", ref culture);
		/// reader.Culture = culture.
		/// </remarks>
		public CultureInfo Culture
		{
			get
			{
				return culture;
			}
			set
			{
				culture = value;
			}
		}
		#endregion

		#region abstract methods

		/// <summary>
		/// Gets value of element by it's name.
		/// </summary>
		/// <param name="name">Element name.</param>
		/// <returns>Element value, as string. Is nothing if element is not exists.</returns>
		protected abstract string GetElementValue(string name);

		/// <summary>
		/// Expands node.
		/// </summary>
		/// <param name="node">Node to expand.</param>
		/// <returns>User data for expanded node.</returns>
		protected abstract object ExpandNode(object node);

		/// <summary>
		/// Collapses node.
		/// </summary>
		/// <param name="parent">User data of parent node.</param>
		protected abstract void CollapseNode(object parent);

		/// <summary>
		/// Gets the child nodes of opened node.
		/// </summary>
		protected abstract IEnumerable Childs
		{
			get;
		}

		/// <summary>
		/// Gets name of node.
		/// </summary>
		/// <param name="node">Node to gets name.</param>
		/// <returns>Node's name.</returns>
		protected abstract string GetNodeName(object node);

		/// <summary>
		/// Find element (node, tag or something else).
		/// </summary>
		/// <param name="name">Element name to find.</param>
		/// <returns>User data (if found) or null value.</returns>
		protected abstract object FindNode(string name);

		/// <summary>
		/// Closes the value of objeact that derived from System.IDisposable.
		/// </summary>
		/// <param name="oldValue">Value to close.</param>
		protected abstract void CloseValue(object oldValue);

		/// <summary>
		/// Gets attribute's value.
		/// </summary>
		/// <param name="name">Attribute's name.</param>
		/// <returns>Attribute value (or null if attribute does not exists).</returns>
		protected abstract string GetAttributeValue(string name);
		#endregion

		#region private methods

		/// <summary>
		/// Closes the current element when it was opened by name.
		/// </summary>
		/// <param name="name">Element's name.</param>
		void CheckElementName(string name)
		{
			if (name != null)
			{
				CloseElement();
			}
		}

		object DoReadObject(object reference, Type type)
		{
			if (reference != null)
			{
				if ((Style & PersistableStyle.KeepOldValues) != 0)
				{
					return reference;
				}
			}

			if ((type == null) && (reference != null))
			{
				type = reference.GetType();
			}

			if (type == null)
			{
				return null;
			}

			if ((reference == null) || (reference.GetType() != type))
			{
				return GetUninitializedObject(type, CreateObjectDelegate, MainAssembly);
			}

			return reference;
		}

		/// <summary>
		/// Gets the type by two attributes: "assembly" and "type". Both attributes are optional.
		/// </summary>
		/// <returns>The type.</returns>
		Type GetOpenedElementType()
		{
			string typeName;
			string assemblyName;

			typeName = GetAttributeValue("type");
			assemblyName = GetAttributeValue("assembly");

			if ((typeName == null) || (assemblyName == null))
			{
				return GetTypeFromAssembly(stackAssembly.Peek(), typeName);
			}

			Assembly asm;

			asm = ResolveAssembly(assemblyName, true);
			stackAssembly.Push(asm);
			stack.Peek().PushedAssembly = true;

			return GetTypeFromAssembly(stackAssembly.Peek(), typeName);
		}

		void ReadList(IList resultCollection, Type itemType)
		{
			object oldObject;
			string nodeName;
			object oldobj;
			object objCur;
			TypeConverter typeConverter;
			string attrib;
			bool b;

			resultCollection.Clear();

			IEnumerator ee = Childs.GetEnumerator();
			try
			{
				while (ee.MoveNext())
				{
					oldObject = ee.Current;
					nodeName = GetNodeName(oldObject);
					if (String.Compare(nodeName, "item", true, Culture) != 0)
					{
						continue;
					}

					oldobj = ExpandNode(oldObject);
					objCur = null;

					if ((itemType != null) && IsBuiltInType(itemType))
					{
						#region Built-in type

						typeConverter = TypeDescriptor.GetConverter(itemType);
						attrib = GetElementValue(null);
						objCur = typeConverter.ConvertFrom(null, Culture, attrib);
						#endregion
					}
					else
					{
						if (itemType != null)
						{
							objCur = GetUninitializedObject(itemType, CreateObjectDelegate, MainAssembly);
						}
						objCur = ReadObject(null, objCur, itemType, out b);
					}

					if (objCur != null)
					{
						resultCollection.Add(objCur);
					}

					CollapseNode(oldobj);
				}
			}
			finally
			{
				IDisposable disp = ee as IDisposable;
				if (disp != null)
				{
					disp.Dispose();
				}
			}
		}

		void ReadList(IListPersist resultCollection, Type itemType)
		{
			object oldObject;
			string nodeName;
			object oldobj;
			int position;
			string[] names;
			int[] indexes = new int[resultCollection.GetIndexes(out names)];
			string attrib;
			string name;
			object objCur;
			bool b;

			IEnumerator ee = Childs.GetEnumerator();
			try
			{
				while (ee.MoveNext())
				{
					oldObject = ee.Current;
					nodeName = GetNodeName(oldObject);
					if (String.Compare(nodeName, "item", true, Culture) != 0)
					{
						continue;
					}

					oldobj = ExpandNode(oldObject);
					position = 0;

					for (int i = 0; i < names.Length; i++)
					{
						name = names[i];
						attrib = GetAttributeValue(name);
						if (attrib == null)
						{
							break;
						}
						indexes[position++] = Int32.Parse(attrib, Culture);
					}

					if (position == indexes.Length)
					{
						objCur = resultCollection.ItemFromIndex(indexes);

						ReadObject(null, objCur, itemType, out b);
					}

					CollapseNode(oldobj);
				}
			}
			finally
			{
				IDisposable disp = ee as IDisposable;
				if (disp != null)
				{
					disp.Dispose();
				}
			}
		}

		Array ResizeArray(System.Array array, Type arrayType, Type itemType)
		{
			List<object> list;
			List<int> positions;
			int maxpos;
			object oldObject;
			object oldobj;
			IEnumerator ee;
			int pos;
			TypeConverter typeConverter;
			object value;
			bool b;
			Array newarray;

			list = new List<object>();
			positions = new List<int>();

			maxpos = -1;

			ee = Childs.GetEnumerator();
			try
			{
				while (ee.MoveNext())
				{
					oldObject = ee.Current;
					oldobj = ExpandNode(oldObject);

					try
					{
						pos = Int32.Parse(GetAttributeValue("index"), Culture);
					}
					catch (FormatException)
					{
						pos = 0;
					}
					catch (ArgumentNullException)
					{
						pos = 0;
					}

					if (pos > maxpos)
					{
						maxpos = pos;
					}
					positions.Add(pos);

					value = null;

					if ((itemType != null) && IsBuiltInType(itemType))
					{
						typeConverter = TypeDescriptor.GetConverter(itemType);

						string attrib = GetElementValue(null);
						value = typeConverter.ConvertFrom(null, Culture, attrib);
					}
					else
					{
						if ((array != null) && (pos < array.Length))
						{
							value = array.GetValue(pos);
						}
						value = ReadObject(null, value, itemType, out b);
					}

					list.Add(value);
					CollapseNode(oldobj);
				}
			}
			finally
			{
				IDisposable disp = ee as IDisposable;
				if (disp != null)
				{
					disp.Dispose();
				}
			}

			if ((array == null) || (maxpos >= array.Length))
			{
				newarray = Array.CreateInstance(arrayType.GetElementType(), maxpos + 1);
				if (array != null)
				{
					array.CopyTo(newarray, 0);
				}
				array = newarray;
			}

			pos = 0;
			foreach (object element in list)
			{
				array.SetValue(element, positions[pos]);
				pos++;
			}

			return array;
		}

		sealed class ElementEntry
		{
			public object Node;

			public bool PushedAssembly;
		}
		#endregion

		#region IPersistReader Members

		/// <summary>
		/// Used by SerializerDispatcher and must not be called manually.
		/// </summary>
		public virtual bool Start(object mainObject, string signature)
		{
			Start(mainObject);

			stackAssembly.Clear();
			stackAssembly.Push(MainAssembly);

			stack.Clear();

			return true;
		}

		/// <summary>
		/// Closes all the opened elements. Used by SerializerDispatcher and must not be called manually.
		/// </summary>
		public virtual void Close()
		{
			foreach (object val in stack)
			{
				if (val != null)
				{
					CloseValue(val);
				}
			}
		}

		/// <summary>
		/// Calls Close().
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Reader bool
		/// </summary>
		public bool Read(string propertyName, ref bool value)
		{
			string strval;
			bool convSucceeded;
			bool result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Boolean.TryParse(strval, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads byte from stream.
		/// </summary>
		public bool Read(string propertyName, ref byte value)
		{
			string strval;
			bool convSucceeded;
			byte result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Byte.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads short from stream.
		/// </summary>
		public bool Read(string propertyName, ref short value)
		{
			string strval;
			bool convSucceeded;
			short result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Int16.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads ushort from stream.
		/// </summary>
		public bool Read(string propertyName, ref ushort value)
		{
			string strval;
			bool convSucceeded;
			ushort result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = UInt16.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads int from stream.
		/// </summary>
		public bool Read(string propertyName, ref int value)
		{
			string strval;
			bool convSucceeded;
			int result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Int32.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads uint from stream.
		/// </summary>
		public bool Read(string propertyName, ref uint value)
		{
			string strval;
			bool convSucceeded;
			uint result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = UInt32.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads long from stream.
		/// </summary>
		public bool Read(string propertyName, ref long value)
		{
			string strval;
			bool convSucceeded;
			long result;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Int64.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads ulong from stream.
		/// </summary>
		public bool Read(string propertyName, ref ulong value)
		{
			string strval;
			bool convSucceeded;
			ulong result;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = UInt64.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads doubule from stream.
		/// </summary>
		public bool Read(string propertyName, ref double value)
		{
			string strval;
			bool convSucceeded;
			double result;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Double.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads float from stream.
		/// </summary>
		public bool Read(string propertyName, ref float value)
		{
			string strval;
			bool convSucceeded;
			float result;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				convSucceeded = Single.TryParse(strval, NumberStyles.Any, Culture, out result);
				if (convSucceeded)
				{
					value = result;
				}
				return convSucceeded;
			}
		}

		/// <summary>
		/// Reads string from stream.
		/// </summary>
		public bool Read(string propertyName, ref string value)
		{
			string strval;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				value = strval;
				return true;
			}
		}

		/// <summary>
		/// Reads CultureInfo from stream.
		/// </summary>
		public bool Read(string propertyName, ref CultureInfo value)
		{
			string strval;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}

			value = new CultureInfo(strval);

			if (value != null)
			{
				string numberGroupSeparator = null;
				int numberNegativePattern = 0;
				string currencySymbol = null;
				int currencyNegativePattern = 0;

				Read(propertyName, ref numberGroupSeparator);
				Read(propertyName, ref numberNegativePattern);
				Read(propertyName, ref currencySymbol);
				Read(propertyName, ref currencyNegativePattern);
				
				value.NumberFormat.NumberGroupSeparator = numberGroupSeparator;
				value.NumberFormat.NumberNegativePattern = numberNegativePattern;
				value.NumberFormat.CurrencySymbol = currencySymbol;
				value.NumberFormat.CurrencyNegativePattern = currencyNegativePattern;
			}

			return true;
		}

		/// <summary>
		/// Reads Type from stream.
		/// </summary>
		public bool Read(string propertyName, ref Type value)
		{
			if (!OpenElement(propertyName))
			{
				return false;
			}

			value = GetOpenedElementType();
			CheckElementName(propertyName);

			return true;
		}

		/// <summary>
		/// Reads Color from stream.
		/// </summary>
		public bool Read(string propertyName, ref Color value)
		{
			string strval;
			
			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				value = StringToColor(strval);
				return true;
			}
		}

		/// <summary>
		/// Reads Font from stream.
		/// </summary>
		public bool Read(string propertyName, ref Font value)
		{
			bool boldVar, undelineVar, strikeoutVar, italicVar;
			string nameVar;
			float sizeVar;
			string val;
			float sizeVal;
			bool boolVal;
			FontStyle stylevar;

			if (!OpenElement(propertyName))
			{
				return false;
			}

			if (value != null)
			{
				nameVar = value.Name;
				boldVar = value.Bold;
				undelineVar = value.Underline;
				strikeoutVar = value.Strikeout;
				italicVar = value.Italic;
				sizeVar = value.Size;
			}
			else
			{
				nameVar = DefaultFontName;
				boldVar = false;
				undelineVar = false;
				strikeoutVar = false;
				italicVar = false;
				sizeVar = 8f;
			}

			val = null;
			if (Read("Name", ref val))
			{
				nameVar = val;
			}

			sizeVal = 0f;
			if (Read("Size", ref sizeVal))
			{
				sizeVar = sizeVal;
			}

			boolVal = false;
			if (Read("Bold", ref boolVal))
			{
				boldVar = boolVal;
			}

			if (Read("Italic", ref boolVal))
			{
				italicVar = boolVal;
			}

			if (Read("Underline", ref boolVal))
			{
				undelineVar = boolVal;
			}

			if (Read("Strikeout", ref boolVal))
			{
				strikeoutVar = boolVal;
			}

			stylevar = FontStyle.Regular;

			if (boldVar)
			{
				stylevar |= FontStyle.Bold;
			}

			if (italicVar)
			{
				stylevar |= FontStyle.Italic;
			}

			if (undelineVar)
			{
				stylevar |= FontStyle.Underline;
			}

			if (strikeoutVar)
			{
				stylevar |= FontStyle.Strikeout;
			}

			value = new Font(nameVar, sizeVar, stylevar, GraphicsUnit.Point);

			CloseElement();

			return true;
		}

		/// <summary>
		/// Reads Image from stream.
		/// </summary>
		public bool Read(string propertyName, ref Image value)
		{
			string fileName = null;

			if (Read(propertyName, ref fileName))
			{
				value = Image.FromFile(fileName);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reads DateTime from stream.
		/// </summary>
		public bool Read(string propertyName, ref DateTime value)
		{
			string strval;

			strval = GetElementValue(propertyName);

			if (strval == null)
			{
				return false;
			}
			else
			{
				return DateTime.TryParse(strval, Culture, DateTimeStyles.RoundtripKind, out value);
			}
		}

		/// <summary>
		/// Reads enum from stream.
		/// </summary>
		public ulong ReadEnum(string propertyName, Type enumType, out bool wasRead)
		{
			ulong value = 0;
			wasRead = false;

			string strval = GetElementValue(propertyName);
			if (strval == null)
			{
				return 0;
			}

			try
			{
				if (Enum.GetUnderlyingType(enumType) == typeof(Int32))
				{
					value = (ulong)(int)Enum.Parse(enumType, strval, true);
				}
				else if (Enum.GetUnderlyingType(enumType) == typeof(UInt64))
				{
					value = (ulong)Enum.Parse(enumType, strval, true);
				}
				else
				{
					value = (ulong)Convert.ToInt64(Enum.Parse(enumType, strval, true), CultureInfo.InvariantCulture);
				}

				wasRead = true;
				return value;
			}
			catch (ArgumentException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Reads object from stream.
		/// </summary>
		public object ReadObject(string propertyName, object reference, Type type, out bool wasRead)
		{
			IPersistable obj;

			if (propertyName != null)
			{
				if (!OpenElement(propertyName))
				{
					wasRead = false;
					return reference;
				}
			}

			wasRead = true;

			if (type == null)
			{
				type = GetOpenedElementType();
			}

			reference = DoReadObject(reference, type);
			obj = reference as IPersistable;

			if (obj != null)
			{
				obj.Load(this);
			}

			CheckElementName(propertyName);

			return reference;
		}

		/// <summary>
		/// Reads ICollection from stream.
		/// </summary>
		public System.Collections.ICollection ReadCollection(string propertyName,
			System.Collections.ICollection collection, Type collectionType, Type itemType, out bool wasRead)
		{
			IListPersist listPersistVar;
			IPersistable persistVar;

			wasRead = true;

			if (propertyName != null)
			{
				if (!OpenElement(propertyName))
				{
					return collection;
				}
			}

			if (collectionType == null)
			{
				collectionType = GetOpenedElementType();
			}

			collection = (ICollection)DoReadObject(collection, collectionType);

			if (collection != null)
			{
				listPersistVar = collection as IListPersist;

				if (listPersistVar != null)
				{
					ReadList(listPersistVar, itemType);
				}
				else
				{
					ReadList((IList)collection, itemType);
				}
			}

			persistVar = collection as IPersistable;
			if (persistVar != null)
			{
				persistVar.Load(this);
			}

			CheckElementName(propertyName);

			return collection;
		}

		/// <summary>
		/// Reads .NET array from stream.
		/// </summary>
		public Array ReadArray(string propertyName, Array array, Type arrayType, Type itemType, out bool wasRead)
		{
			wasRead = true;

			if (propertyName != null)
			{
				if (!OpenElement(propertyName))
				{
					return array;
				}
			}

			if (arrayType == null)
			{
				arrayType = GetOpenedElementType();
			}

			array = ResizeArray(array, arrayType, itemType);

			CheckElementName(propertyName);

			return array;
		}

		/// <summary>
		/// Opens the element.
		/// </summary>
		/// <param name="name">Element's name.</param>
		/// <returns>True if the element exists.</returns>
		public bool OpenElement(string name)
		{
			object obj;

			obj = FindNode(name);
			object userData = null;
			if (obj != null)
			{
				userData = ExpandNode(obj);
			}

			if (userData != null)
			{
				stack.Push(new ElementEntry { Node = userData });
				return true;
			}

			return false;
		}

		/// <summary>
		/// Closes the element.
		/// </summary>
		public void CloseElement()
		{
			ElementEntry state = stack.Pop();
			if (state.PushedAssembly)
			{
				stackAssembly.Pop();
			}
			CollapseNode(state.Node);
		}
		#endregion
	}
}
