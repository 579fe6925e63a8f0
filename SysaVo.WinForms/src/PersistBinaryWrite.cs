/*
 * Writes an object graph to a binary stream as a positional record, dropping every property name,
 * so a reader must consume values in exactly the order they were written. Objects, types and
 * assemblies share one id generator: each reference is written as an id, and only its first
 * occurrence is followed by its body, so repeated and cyclic references end at a back-reference.
 * Start writes the header. WriteObject, WriteCollection and WriteArray route into private
 * overloads that emit ids, type descriptions and element tags.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.Runtime.Serialization;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;


namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Do not use. Internal usage only.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class PersistBinaryWrite: PersistBinaryBase, IPersistWriter
	{
		private BinaryWriter writer;
		/// <summary>
		/// One generator hands out ids for persisted objects, types and assemblies alike; its ids
		/// start at 1, which leaves 0 free to mean null.
		/// </summary>
		private ObjectIDGenerator typeIds;

		public PersistBinaryWrite(Stream stream) : this(new BinaryWriter(stream))
		{
		}

		public PersistBinaryWrite(BinaryWriter writer)
		{
			this.writer = writer;

			typeIds = new ObjectIDGenerator();
		}


		/// <summary>
		/// The property name is dropped in all scalar overloads, and each value is written at its
		/// natural BinaryWriter width, e.g. an int as four bytes.
		/// </summary>
		public void Write(string propertyName, bool b)
		{
			writer.Write(b);
		}

		public void Write(string propertyName, byte n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, short n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, ushort n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, int n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, uint n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, long n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, ulong n)
		{
			writer.Write(n);
		}

		public void Write(string propertyName, double d)
		{
			writer.Write(d);
		}

		public void Write(string propertyName, float f)
		{
			writer.Write(f);
		}

		/// <summary>
		/// A presence byte precedes the string: 1 followed by the length-prefixed text, or a lone 0
		/// for null, so null and empty strings stay distinct.
		/// </summary>
		public void Write(string propertyName, string s)
		{
			if(s != null)
			{
				writer.Write((byte) 1);
				writer.Write(s);
			}
			else
			{
				byte isNull = 0;
				writer.Write(isNull);
			}
		}

		public void Write(string propertyName, Type type)
		{
			Write(type);
		}

		/// <summary>
		/// Kind goes first as a byte, then the ticks as a long, so local, UTC and unspecified times
		/// are kept apart.
		/// </summary>
		public void Write(string propertyName, DateTime value)
		{
			writer.Write((byte) value.Kind);
			writer.Write(value.Ticks);
		}

		/// <summary>
		/// Only the culture name plus four number-format settings are stored: group separator,
		/// negative pattern, currency symbol and currency negative pattern. A null culture writes
		/// just the null string marker.
		/// </summary>
		public void Write(string propertyName, CultureInfo culture)
		{
			string name = (culture == null) ? null : culture.Name;

			Write(propertyName, name);

			if(culture != null)
			{
				Write(propertyName, culture.NumberFormat.NumberGroupSeparator);
				Write(propertyName, culture.NumberFormat.NumberNegativePattern);

				Write(propertyName, culture.NumberFormat.CurrencySymbol);
				Write(propertyName, culture.NumberFormat.CurrencyNegativePattern);
			}
		}

		/// <summary>
		/// A short tag selects the layout. A system color writes its KnownColor value, an empty
		/// color writes -2, and any other color writes -1 followed by A, R, G and B bytes, e.g.
		/// opaque red as -1, 255, 255, 0, 0.
		/// </summary>
		public void Write(string propertyName, Color color)
		{
			if(color.IsSystemColor)
			{
				writer.Write((short) color.ToKnownColor());
			}
			else
			{
				if(color.IsEmpty)
				{
					writer.Write((short) -2);
				}
				else
				{
					writer.Write((short) -1);

					writer.Write(color.A);
					writer.Write(color.R);
					writer.Write(color.G);
					writer.Write(color.B);
				}
			}
		}

		/// <summary>
		/// Fonts go through the shared object id, so a font seen before writes only its id. The
		/// first time, a layout version of 1, the name, the size in points and the style as an
		/// eight-byte enum value follow.
		/// </summary>
		public void Write(string propertyName, Font font)
		{
			if(!IsAlreadyOrNullWritten(font))
			{
				FontStyle style = font.Style;

				string fontName = font.Name;
				int fontVersion = 1;
				float fontSize = font.SizeInPoints;

				Write(propertyName, fontVersion);
				Write(propertyName, fontName);
				Write(propertyName, fontSize);
				WriteEnum(propertyName, (uint) style, typeof(FontStyle));
			}
		}

		/// <summary>
		/// The image is encoded in its own raw format, falling back to PNG if that save throws. The
		/// bytes follow an int length, and null writes length 0.
		/// </summary>
		public void Write(string propertyName, Image image)
		{
			if(image != null)
			{
				MemoryStream ms = new MemoryStream();

				try
				{
					image.Save(ms, image.RawFormat);
				}
				catch (ArgumentException)
				{
					image.Save(ms, ImageFormat.Png);
				}
				catch(System.Runtime.InteropServices.COMException)
				{
					image.Save(ms, ImageFormat.Png);
				}

				byte[] array = ms.ToArray();

				writer.Write(array.Length);
				writer.Write(array);
			}
			else
			{
				writer.Write(0);
			}
		}

		public void WriteEnum(string propertyName, ulong n, Type enumType)
		{
			writer.Write(n);
		}
	
		public void WriteObject(string propertyName, object obj, Type type)
		{
			OpenElement(propertyName);
			Write(obj, type);
			CloseElement();
		}

		public void WriteCollection(string propertyName, ICollection collection, Type collectionType, Type itemType)
		{
			OpenElement(propertyName);

			// Items follow only for the first occurrence of a non-null collection; a repeat or
			// null writes just its id.
			if(Write(collection, collectionType))
				Write(collection, collectionType, itemType);

			CloseElement();
		}

		/// <summary>
		/// A bool flag comes before anything else, so a null array writes false and nothing more.
		/// Otherwise the array's object id follows, then the runtime type when arrayType is null,
		/// and on first occurrence the elements.
		/// </summary>
		public void WriteArray(string propertyName, Array array, Type arrayType, Type itemType)
		{
			OpenElement(propertyName);

			bool notNull = (array != null);

			writer.Write(notNull);

			if(notNull && Write((object) array, arrayType))
				Write(array, itemType);

			CloseElement();
		}

		/// <summary>
		/// Header layout: the signature's characters with no length prefix, a ushort version of 0
		/// and an int of flags 0, then, after the inherited Start, the main assembly name and
		/// namespace.
		/// </summary>
		public bool Start(object mainObject, string signature)
		{
			ushort version = 0;
			int flags = 0;

			writer.Write(signature.ToCharArray());
			writer.Write(version);
			writer.Write(flags);

			Start(mainObject);

			writer.Write(MainAssemblyName);
			writer.Write(MainNamespace);

			return true;
		}

		/// <summary>
		/// Only a flush happens here; neither the writer nor its stream is closed.
		/// </summary>
		public void Dispose()
		{
			writer.Flush();
		}


		public BinaryWriter Writer
		{
			get {return writer;}
		}

		/// <summary>
		/// Returns true only when obj is new and not null, meaning its contents belong right after;
		/// a null or repeated reference writes only its id. The runtime type follows the id only
		/// when no static type is supplied, and IPersistable objects then save their own fields
		/// through this writer.
		/// </summary>
		private bool Write(object obj, Type type)
		{
			if(IsAlreadyOrNullWritten(obj))
				return false;

			if((object) type == null)
				Write(obj.GetType());

			IPersistable serializeble = obj as IPersistable;

			if(serializeble != null)
				serializeble.Save(this);

			return true;
		}

		/// <summary>
		/// Writes 0 for null, otherwise the generator's id, and returns true when nothing more
		/// should follow. For example, an object first given id 3 writes 3 and returns false; a
		/// second call writes 3 again and returns true.
		/// </summary>
		private bool IsAlreadyOrNullWritten(object obj)
		{
			if(obj == null)
			{
				long nullId = 0;

				writer.Write(nullId);

				return true;
			}

			bool firstWrite;

			long typeId = typeIds.GetId(obj, out firstWrite);

			writer.Write(typeId);

			return !(firstWrite);
		}

		/// <summary>
		/// A null type writes id 0, and a repeated type writes only its id. A new type adds its
		/// assembly id, then the assembly's simple name the first time that assembly appears (empty
		/// for the main assembly), then the namespace and the name after it, e.g.
		/// System.Drawing.Color splits into System.Drawing and Color.
		/// </summary>
		private bool Write(Type type)
		{
			bool firstWrite = false;

			long typeId = ((object) type == null) ? 0 : typeIds.GetId(type, out firstWrite);

			writer.Write(typeId);

			if(typeId == 0)
				return true;

			if(firstWrite)
			{
				Assembly assembly = type.Assembly;

				bool firstAssemblyWrite;

				long assemblyId = typeIds.GetId(assembly, out firstAssemblyWrite);

				writer.Write(assemblyId);

				if(firstAssemblyWrite)
				{
					if(assembly != MainAssembly)
						writer.Write(assembly.GetName().Name);
					else
						writer.Write(string.Empty);
				}

				string ns = type.Namespace;
				string tn = type.FullName.Substring(ns.Length + 1);

				writer.Write(ns);
				writer.Write(tn);
			}

			return firstWrite;
		}


		/// <summary>
		/// Writes Count, then each enumerated item through the element writer, which tags items
		/// with their runtime type code when itemType is null. For an IListPersist, each item is
		/// swapped for the holder object that EnumeratedItemToIndex returns, after its index path.
		/// </summary>
		private void Write(ICollection collection, Type collectionType, Type itemType)
		{
			TypeCode elementTypeCode = (itemType == null) ? Type.GetTypeCode(typeof(object)) : Type.GetTypeCode(itemType);

			writer.Write(collection.Count);

			IListPersist iListPersist = collection as IListPersist;

			foreach(object item in collection)
			{
				object element = item;

				if(iListPersist != null)
				{
					int[] indexes;
					object indexHolder;

					iListPersist.EnumeratedItemToIndex(item, out indexes, out indexHolder);

					// Index lists write their index path first; a null path is written as an empty
					// one and ends that item with no element following.
					Write(indexes ?? new int[0], typeof(int));

					if(indexes == null)
						continue;

					element = indexHolder;
				}

				Write(element, itemType, elementTypeCode);
			}
		}

		/// <summary>
		/// Only the first dimension's length is written, then the elements. Primitive and decimal
		/// elements go out as raw values with no per-element tag, and DBNull writes none. DateTime
		/// and string reuse their single-value layouts, and other types go through the tagged
		/// element writer.
		/// </summary>
		private void Write(Array array, Type elementType)
		{
			TypeCode elementTypeCode = (elementType == null) ? Type.GetTypeCode(typeof(object)) : Type.GetTypeCode(elementType);

			writer.Write(array.GetLength(0));

			switch(elementTypeCode)
			{
			case TypeCode.DBNull:
				break;

			case TypeCode.Boolean:
				bool[] boolArray = (bool[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(boolArray[i]);
				break;

			case TypeCode.Char:
				char[] charArray = (char[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(charArray[i]);
				break;

			case TypeCode.SByte:
				sbyte[] sbyteArray = (sbyte[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(sbyteArray[i]);
				break;

			case TypeCode.Byte:
				byte[] byteArray = (byte[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(byteArray[i]);
				break;

			case TypeCode.Int16:
				short[] shortArray = (short[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(shortArray[i]);
				break;

			case TypeCode.UInt16:
				ushort[] ushortArray = (ushort[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(ushortArray[i]);
				break;

			case TypeCode.Int32:
				int[] intArray = (int[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(intArray[i]);
				break;

			case TypeCode.UInt32:
				uint[] uintArray = (uint[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(uintArray[i]);
				break;

			case TypeCode.Int64:
				long[] longArray = (long[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(longArray[i]);
				break;

			case TypeCode.UInt64:
				ulong[] ulongArray = (ulong[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(ulongArray[i]);
				break;

			case TypeCode.Single:
				float[] singleArray = (float[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(singleArray[i]);
				break;

			case TypeCode.Double:
				double[] doubleArray = (double[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(doubleArray[i]);
				break;

			case TypeCode.Decimal:
				decimal[] decimalArray = (decimal[]) array;

				for(int i = 0; i < array.Length; i++)
					writer.Write(decimalArray[i]);
				break;

			case TypeCode.DateTime:
				DateTime[] dateArray = (DateTime[]) array;

				for(int i = 0; i < array.Length; i++)
					Write(null, dateArray[i]);
				break;

			case TypeCode.String:
				string[] stringArray = (string[]) array;

				// Each string takes the null marker of single strings, so null elements are kept.
				for(int i = 0; i < array.Length; i++)
					Write(null, stringArray[i]);
				break;

			default:
				if(elementType == null)
				{
					IEnumerator arrayEnumerator = array.GetEnumerator();

					while(arrayEnumerator.MoveNext())
					{
						object element = arrayEnumerator.Current;

						Write(element, elementType, elementTypeCode);
					}
				}
				else
				{
					foreach(object item in array)
						Write(item, elementType, elementTypeCode);
				}

				break;
			}
		}

		/// <summary>
		/// With no static type, the runtime type code is written as one byte per element,
		/// TypeCode.Empty for null, so mixed lists keep each value's kind. Object-coded elements
		/// then get a kind byte: 0 for an enum type, 1 for Color, 3 for an array, 2 otherwise. Enum
		/// and other types also write their type when it came from the runtime value.
		/// SerializationExtenders then writes the value itself.
		/// </summary>
		private void Write(object element, Type elementType, TypeCode elementTypeCode)
		{
			bool isValue = (elementType == null);

			if(isValue)
			{
				if(element == null)
				{
					elementTypeCode = TypeCode.Empty;
				}
				else
				{
					elementType = element.GetType();
					elementTypeCode = Type.GetTypeCode(elementType);
				}

				writer.Write((byte) elementTypeCode);
			}

			if(elementTypeCode == TypeCode.Object)
			{
				if(elementType.IsEnum)
				{
					writer.Write((byte) 0);

					if(isValue)
						Write(elementType);
				}
				else if(element is Color)
				{
					writer.Write((byte) 1);
				}
				else if(elementType.IsArray)
				{
					writer.Write((byte) 3);
				}
				else
				{
					writer.Write((byte) 2);

					if(isValue)
						Write(elementType);
				}
			}

			SerializationExtenders.Write(this, "item", element, elementType, elementTypeCode);
		}
	}
}
