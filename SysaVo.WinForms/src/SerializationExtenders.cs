using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// This class defines helper methods for read/write operations on the Size and SizeFloat values.
	/// </summary>
	[CLSCompliant(false)]
	public static class SerializationExtenders
	{
		///<summary>Writes the specified Size value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="size">Specified size.</param>
		public static void Write(this IPersistWriter writer, string propertyName, Size size)
		{
			writer.OpenElement(propertyName);
			writer.Write("Width", size.Width);
			writer.Write("Height", size.Height);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a Size value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="size">Value into which the Size value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref Size size)
		{
			// When the element is missing, the size is left as it was and false is returned.
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			int width = 0;
			int height = 0;
			// Width and height are applied separately, so a store holding only one of them updates
			// just that part and keeps the other.
			bool widthRead = reader.Read("Width", ref width);
			if (widthRead)
			{
				size.Width = width;
			}
			bool heightRead = reader.Read("Height", ref height);
			if (heightRead)
			{
				size.Height = height;
			}
			reader.CloseElement();
			// The result is true if either part was read, not only when both were.
			return heightRead || widthRead;
		}

		///<summary>Writes the specified SizeFloat value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="size">Specified size.</param>
		public static void Write(this IPersistWriter writer, string propertyName, SizeF size)
		{
			writer.OpenElement(propertyName);
			writer.Write("Width", size.Width);
			writer.Write("Height", size.Height);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a SizeFloat value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="size">Value into which the SizeFloat value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref SizeF size)
		{
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			float width = 0f;
			float height = 0f;
			bool widthRead = reader.Read("Width", ref width);
			if (widthRead)
			{
				size.Width = width;
			}
			bool heightRead = reader.Read("Height", ref height);
			if (heightRead)
			{
				size.Height = height;
			}
			reader.CloseElement();
			return heightRead || widthRead;
		}

		/// <summary>Writes the specified Point value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="point">Specified point.</param>
		public static void Write(this IPersistWriter writer, string propertyName, Point point)
		{
			writer.OpenElement(propertyName);
			writer.Write("X", point.X);
			writer.Write("Y", point.Y);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a Point value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="point">Value into which the Point value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref Point point)
		{
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			int x = 0;
			int y = 0;
			// Each coordinate is taken only if present, so a missing Y keeps the point's current
			// Y.
			bool xRead = reader.Read("X", ref x);
			if (xRead)
			{
				point.X = x;
			}
			bool yRead = reader.Read("Y", ref y);
			if (yRead)
			{
				point.Y = y;
			}
			reader.CloseElement();
			return yRead || xRead;
		}

		/// <summary>Writes the specified Point value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="point">Specified point.</param>
		public static void Write(this IPersistWriter writer, string propertyName, PointF point)
		{
			writer.OpenElement(propertyName);
			writer.Write("X", point.X);
			writer.Write("Y", point.Y);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a PointFloat value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="point">Value into which the PointFloat value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref PointF point)
		{
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			float x = 0f;
			float y = 0f;
			// Each float coordinate is updated only when its own child element is present.
			bool xRead = reader.Read("X", ref x);
			if (xRead)
			{
				point.X = x;
			}
			bool yRead = reader.Read("Y", ref y);
			if (yRead)
			{
				point.Y = y;
			}
			reader.CloseElement();
			return yRead || xRead;
		}

		/// <summary>Writes the specified Rectangle value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="rect">Rectangle that is to be written.</param>
		public static void Write(this IPersistWriter writer, string propertyName, Rectangle rect)
		{
			writer.OpenElement(propertyName);
			// A rectangle is stored as nested Location and Size elements, reusing the point and
			// size writers, so its layout matches those two.
			Write(writer, "Location", rect.Location);
			Write(writer, "Size", rect.Size);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a Rectangle value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="rect">Value into which the Rectangle value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref Rectangle rect)
		{
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			Point location = default(Point);
			Size size = default(Size);
			// Location and Size are applied independently. A rectangle with only a stored Size
			// keeps its current location.
			bool locationRead = Read(reader, "Location", ref location);
			if (locationRead)
			{
				rect.Location = location;
			}
			bool sizeRead = Read(reader, "Size", ref size);
			if (sizeRead)
			{
				rect.Size = size;
			}
			reader.CloseElement();
			// The result is true if either nested part was read.
			return sizeRead || locationRead;
		}

		/// <summary>Writes the specified RectangleFloat value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="rect">RectangleFloat that is to be written.</param>
		public static void Write(this IPersistWriter writer, string propertyName, RectangleF rect)
		{
			writer.OpenElement(propertyName);
			Write(writer, "Location", rect.Location);
			Write(writer, "Size", rect.Size);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a RectangleFloat value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="rect">Value into which the RectangleFloat value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref RectangleF rect)
		{
			if (!reader.OpenElement(propertyName))
			{
				return false;
			}
			PointF location = default(PointF);
			SizeF size = default(SizeF);
			// The same partial-update rule as the integer rectangle applies to the location and
			// size read here.
			bool locationRead = Read(reader, "Location", ref location);
			if (locationRead)
			{
				rect.Location = location;
			}
			bool sizeRead = Read(reader, "Size", ref size);
			if (sizeRead)
			{
				rect.Size = size;
			}
			reader.CloseElement();
			return sizeRead || locationRead;
		}

		/// <summary>Writes the specified TimeSpan value.</summary>
		/// <param name="writer">Writer instance to use when writting data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="timeSpan">TimeSpan that is to be written</param>
		public static void Write(this IPersistWriter writer, string propertyName, TimeSpan timeSpan)
		{
			writer.OpenElement(propertyName);
			// The span is stored as a raw tick count, for example 1 second as 10,000,000, so
			// reading it back is exact.
			writer.Write("Value", timeSpan.Ticks);
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a TimeSpan value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="timeSpan">Value into which the TimeSpan value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref TimeSpan timeSpan)
		{
			// Unlike the size and point readers, this one counts as read as soon as the element
			// opens. A missing "Value" child then yields a zero TimeSpan rather than keeping the
			// old one.
			bool result = false;
			if (reader.OpenElement(propertyName))
			{
				result = true;
				long value = 0L;
				reader.Read("Value", ref value);
				timeSpan = new TimeSpan(value);
				reader.CloseElement();
			}
			return result;
		}

		/// <summary>Writes the specified array of Points value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="pointArray">The specified array of Points value.</param>
		public static void Write(this IPersistWriter writer, string propertyName, Point[] pointArray)
		{
			writer.OpenElement(propertyName);
			// An "Exists" flag is written first so that a null array and an empty array stay
			// distinguishable: null writes false, and an empty array writes true with a count of
			// 0.
			bool exists = pointArray != null;
			writer.Write("Exists", exists);
			if (exists)
			{
				int count = pointArray.Length;
				// The count is written with a null name, so the reader must read it the same way,
				// right after "Exists".
				writer.Write(null, count);
				for (int i = 0; i < count; i++)
				{
					// Each point is stored under its index as the element name, such as "0" or
					// "1", and the reader looks them up by the same names.
					Write(writer, i.ToString(), pointArray[i]);
				}
			}
			writer.CloseElement();
		}

		/// <summary>
		/// Reads an array of Points into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="pointArray">Value into which the Point value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref Point[] pointArray)
		{
			bool exists = false;
			if (!reader.OpenElement(propertyName))
			{
				return exists;
			}
			// A missing "Exists" entry leaves the flag false, so the array is left as it was and
			// false is returned.
			reader.Read("Exists", ref exists);
			if (exists)
			{
				int count = 0;
				// A count of zero or less leaves the current array untouched while still returning
				// true, so reading a stored empty array does not clear the target.
				if (reader.Read(null, ref count) && count > 0)
				{
					pointArray = new Point[count];
					for (int i = 0; i < count; i++)
					{
						Point point = default(Point);
						// A missing element for an index leaves that slot at the default (0,0)
						// point.
						Read(reader, i.ToString(), ref point);
						pointArray[i] = point;
					}
				}
			}
			reader.CloseElement();
			return exists;
		}

		/// <summary>Writes the specified array of PointsFloat value.</summary>
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="pointArray">The specified array of PointsFloat value.</param>
		public static void Write(this IPersistWriter writer, string propertyName, PointF[] pointArray)
		{
			writer.OpenElement(propertyName);
			bool exists = pointArray != null;
			writer.Write("Exists", exists);
			if (exists)
			{
				int count = pointArray.Length;
				// The count uses the same unnamed slot as the Point[] writer, and the matching
				// reader relies on it.
				writer.Write(null, count);
				for (int i = 0; i < count; i++)
				{
					Write(writer, i.ToString(), pointArray[i]);
				}
			}
			writer.CloseElement();
		}

		/// <summary>
		/// Reads a PointFloats value into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="pointArray">Value into which the PointFloats value will be read (if present).</param>
		/// 
		/// <returns>
		/// true if the specified object was read; otherwise, false.
		/// </returns>
		public static bool Read(this IPersistReader reader, string propertyName, ref PointF[] pointArray)
		{
			bool exists = false;
			if (!reader.OpenElement(propertyName))
			{
				return exists;
			}
			reader.Read("Exists", ref exists);
			if (exists)
			{
				int count = 0;
				// As with Point[], only a positive count replaces the array. A stored empty array
				// leaves the target as it was.
				if (reader.Read(null, ref count) && count > 0)
				{
					pointArray = new PointF[count];
					for (int i = 0; i < count; i++)
					{
						PointF point = default(PointF);
						Read(reader, i.ToString(), ref point);
						pointArray[i] = point;
					}
				}
			}
			reader.CloseElement();
			return exists;
		}

		/// <summary>
		/// Writes the specified object using the specified type and type code.
		/// </summary>
		/// 
		/// <param name="writer">Writer instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="value">The object that is to be written.</param>
		/// <param name="type">TYpe of the object.</param>
		/// <param name="typeCode">TypeCode of the object.</param>
		public static void Write(this IPersistWriter writer, string propertyName, object value, Type type, TypeCode typeCode)
		{
			// Primitive type codes are handled first. Only TypeCode.Object values reach the type
			// checks below, and those checks are tried in order, so Color, Font, CultureInfo,
			// TimeSpan and the points are matched before the general Image, ICollection and object
			// cases.
			switch (typeCode)
			{
			// Empty and DBNull write nothing at all. The matching Read reports these as read, with
			// a null value.
			case TypeCode.Empty:
			case TypeCode.DBNull:
				return;
			case TypeCode.Boolean:
				writer.Write(propertyName, (bool)value);
				return;
			case TypeCode.Char:
				// A char is stored as its 16-bit code, for example 'A' as 65, and Read converts it
				// back with a cast.
				writer.Write(propertyName, (ushort)(char)value);
				return;
			case TypeCode.SByte:
				// An sbyte is stored as its byte bit pattern, so -1 is written as 255.
				writer.Write(propertyName, (byte)(sbyte)value);
				return;
			case TypeCode.Byte:
				writer.Write(propertyName, (byte)value);
				return;
			case TypeCode.Int16:
				writer.Write(propertyName, (short)value);
				return;
			case TypeCode.UInt16:
				writer.Write(propertyName, (ushort)value);
				return;
			case TypeCode.Int32:
				writer.Write(propertyName, (int)value);
				return;
			case TypeCode.UInt32:
				writer.Write(propertyName, (uint)value);
				return;
			case TypeCode.Int64:
				writer.Write(propertyName, (long)value);
				return;
			case TypeCode.UInt64:
				writer.Write(propertyName, (ulong)value);
				return;
			case TypeCode.Single:
				writer.Write(propertyName, (float)value);
				return;
			case TypeCode.Double:
				writer.Write(propertyName, (double)value);
				return;
			case TypeCode.Decimal:
				// Decimal has no writer overload of its own here, so it is stored as a double.
				// Digits beyond double precision are rounded, for example 0.1234567890123456789m
				// does not come back exact.
				writer.Write(propertyName, (double)(decimal)value);
				return;
			case TypeCode.DateTime:
				writer.Write(propertyName, (DateTime)value);
				return;
			case TypeCode.String:
				writer.Write(propertyName, (string)value);
				return;
			}

			if (type.IsEnum)
			{
				writer.WriteEnum(propertyName, (ulong)value, type);
			}
			else if (type.IsArray)
			{
				writer.WriteArray(propertyName, (Array)value, type, (type != null) ? type.GetElementType() : null);
			}
			else if (type == typeof(Color))
			{
				writer.Write(propertyName, (Color)value);
			}
			else if (type == typeof(Font))
			{
				writer.Write(propertyName, (Font)value);
			}
			else if (type == typeof(CultureInfo))
			{
				writer.Write(propertyName, (CultureInfo)value);
			}
			else if (type == typeof(TimeSpan))
			{
				Write(writer, propertyName, (TimeSpan)value);
			}
			else if (type == typeof(Point))
			{
				Write(writer, propertyName, (Point)value);
			}
			else if (type == typeof(PointF))
			{
				Write(writer, propertyName, (PointF)value);
			}
			else if (typeof(Image).IsAssignableFrom(type))
			{
				writer.Write(propertyName, (Image)value);
			}
			else if (typeof(ICollection).IsAssignableFrom(type))
			{
				writer.WriteCollection(propertyName, (ICollection)value, type, type.GetElementType());
			}
			else
			{
				writer.WriteObject(propertyName, value, type);
			}
		}

		///<summary>
		/// Reads the specified object of the specified type and type code into an object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writing data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="value">Object into which the typeCode value will be read.</param>
		/// <param name="type">TYpe of the object.</param>
		/// <param name="typeCode">TypeCode of the object.</param>
		/// <param name="wasRead">if set to <c>true</c> [was read].</param>
		/// 
		/// <returns>
		/// The value that was read; otherwise, the specified value.
		/// </returns>
		public static object Read(this IPersistReader reader, string propertyName, object value, Type type, TypeCode typeCode, out bool wasRead)
		{
			// For every branch below, the incoming value is returned unchanged when nothing was
			// read, so callers can pass the current value as the default.
			wasRead = false;
			switch (typeCode)
			{
			// A null or DBNull type code counts as a successful read of null, even though nothing
			// is read from the store.
			case TypeCode.Empty:
			case TypeCode.DBNull:
				value = null;
				wasRead = true;
				return value;
			case TypeCode.Boolean:
			{
				bool flag = false;
				wasRead = reader.Read(propertyName, ref flag);
				if (wasRead)
				{
					value = flag;
				}
				return value;
			}
			case TypeCode.Char:
			{
				ushort charCode = 0;
				wasRead = reader.Read(propertyName, ref charCode);
				if (wasRead)
				{
					value = (char)charCode;
				}
				return value;
			}
			case TypeCode.SByte:
			{
				byte signedByte = 0;
				wasRead = reader.Read(propertyName, ref signedByte);
				if (wasRead)
				{
					value = (sbyte)signedByte;
				}
				return value;
			}
			case TypeCode.Byte:
			{
				byte b = 0;
				wasRead = reader.Read(propertyName, ref b);
				if (wasRead)
				{
					value = b;
				}
				return value;
			}
			case TypeCode.Int16:
			{
				short shortValue = 0;
				wasRead = reader.Read(propertyName, ref shortValue);
				if (wasRead)
				{
					value = shortValue;
				}
				return value;
			}
			case TypeCode.UInt16:
			{
				ushort ushortValue = 0;
				wasRead = reader.Read(propertyName, ref ushortValue);
				if (wasRead)
				{
					value = ushortValue;
				}
				return value;
			}
			case TypeCode.Int32:
			{
				int intValue = 0;
				wasRead = reader.Read(propertyName, ref intValue);
				if (wasRead)
				{
					value = intValue;
				}
				return value;
			}
			case TypeCode.UInt32:
			{
				uint uintValue = 0u;
				wasRead = reader.Read(propertyName, ref uintValue);
				if (wasRead)
				{
					value = uintValue;
				}
				return value;
			}
			case TypeCode.Int64:
			{
				long longValue = 0L;
				wasRead = reader.Read(propertyName, ref longValue);
				if (wasRead)
				{
					value = longValue;
				}
				return value;
			}
			case TypeCode.UInt64:
			{
				ulong ulongValue = 0uL;
				wasRead = reader.Read(propertyName, ref ulongValue);
				if (wasRead)
				{
					value = ulongValue;
				}
				return value;
			}
			case TypeCode.Single:
			{
				float floatValue = 0f;
				wasRead = reader.Read(propertyName, ref floatValue);
				if (wasRead)
				{
					value = floatValue;
				}
				return value;
			}
			case TypeCode.Double:
			{
				double doubleValue = 0d;
				wasRead = reader.Read(propertyName, ref doubleValue);
				if (wasRead)
				{
					value = doubleValue;
				}
				return value;
			}
			case TypeCode.Decimal:
			{
				// Decimal values are read as the double that Write stored, then converted back to
				// decimal.
				double decimalValue = 0d;
				wasRead = reader.Read(propertyName, ref decimalValue);
				if (wasRead)
				{
					value = (decimal)decimalValue;
				}
				return value;
			}
			case TypeCode.DateTime:
			{
				DateTime dateTime = default(DateTime);
				wasRead = reader.Read(propertyName, ref dateTime);
				if (wasRead)
				{
					value = dateTime;
				}
				return value;
			}
			case TypeCode.String:
			{
				string text = null;
				wasRead = reader.Read(propertyName, ref text);
				if (wasRead)
				{
					value = text;
				}
				return value;
			}
			}

			if (type.IsEnum)
			{
				// The stored enum is an unsigned 64-bit number. Enum.ToObject turns it back into
				// the given enum type.
				ulong enumValue = reader.ReadEnum(propertyName, type, out wasRead);
				if (wasRead)
				{
					value = Enum.ToObject(type, enumValue);
				}
			}
			else if (type.IsArray)
			{
				// The current array is passed along so the reader can reuse or fill it. It is
				// replaced only if the read succeeds.
				Array array = reader.ReadArray(propertyName, (Array)value, type, (type != null) ? type.GetElementType() : null, out wasRead);
				if (wasRead)
				{
					value = array;
				}
			}
			else if (type == typeof(Color))
			{
				Color color = Color.Empty;
				wasRead = reader.Read(propertyName, ref color);
				if (wasRead)
				{
					value = color;
				}
			}
			else if (type == typeof(Font))
			{
				Font font = null;
				wasRead = reader.Read(propertyName, ref font);
				if (wasRead)
				{
					value = font;
				}
			}
			else if (type == typeof(CultureInfo))
			{
				CultureInfo cultureInfo = null;
				wasRead = reader.Read(propertyName, ref cultureInfo);
				if (wasRead)
				{
					value = cultureInfo;
				}
			}
			else if (type == typeof(TimeSpan))
			{
				TimeSpan timeSpan = default(TimeSpan);
				wasRead = Read(reader, propertyName, ref timeSpan);
				if (wasRead)
				{
					value = timeSpan;
				}
			}
			else if (type == typeof(Point))
			{
				Point point = default(Point);
				wasRead = Read(reader, propertyName, ref point);
				if (wasRead)
				{
					value = point;
				}
			}
			else if (type == typeof(PointF))
			{
				PointF pointF = default(PointF);
				wasRead = Read(reader, propertyName, ref pointF);
				if (wasRead)
				{
					value = pointF;
				}
			}
			else if (typeof(Image).IsAssignableFrom(type))
			{
				Image image = null;
				wasRead = reader.Read(propertyName, ref image);
				if (wasRead)
				{
					value = image;
				}
			}
			else if (typeof(ICollection).IsAssignableFrom(type))
			{
				// The current collection is passed in so the reader can fill it. The returned
				// collection is taken only when wasRead is true.
				ICollection collection = reader.ReadCollection(propertyName, (ICollection)value, type, type.GetElementType(), out wasRead);
				if (wasRead)
				{
					value = collection;
				}
			}
			else
			{
				object obj = reader.ReadObject(propertyName, value, type, out wasRead);
				if (wasRead)
				{
					value = obj;
				}
			}
			return value;
		}

		/// <summary>Writes generic value using supplied type information.</summary>
		/// <param name="writer">Writer instance to use when writting data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="value">Generic value that is to be written</param>
		/// <param name="type">Additional type information for the object passed in value parameter.</param>
		public static void WriteGeneric(this IPersistWriter writer, string propertyName, object value, Type type)
		{
			// The runtime type is recorded only when no type is supplied and the value is not
			// null. A null value with no type falls through as TypeCode.Empty and writes nothing.
			bool flag = (type == null) && (value != null);
			if (flag)
			{
				type = value.GetType();
				// The type goes to a sibling element named with a "_Type" suffix, for example
				// "Width_Type" for "Width". ReadGeneric looks for exactly that name.
				writer.Write(propertyName + "_Type", type);
			}
			Write(writer, propertyName, value, type, Type.GetTypeCode(type));
		}

		/// <summary>
		/// Reads a generic value using supplied type information into the supplied object if the specified XML element is present.
		/// </summary>
		/// 
		/// <param name="reader">Reader instance to use when writting data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="type">Additional type information for the object passed in value parameter.</param>
		/// <param name="value">Object(s) into which the generic value will be read (if present).</param>
		/// <param name="wasRead">True if item was read; otherswise, false.</param>
		/// 
		/// <returns>
		/// The value that was read; otherwise, the specified value.
		/// </returns>
		public static object ReadGeneric(this IPersistReader reader, string propertyName, Type type, object value, out bool wasRead)
		{
			// This mirrors WriteGeneric: when the caller gives no type, the one stored under the
			// "_Type" sibling is used. If none was stored, the type stays null and the read is
			// treated as TypeCode.Empty.
			bool flag = (type == null);
			if (flag)
			{
				reader.Read(propertyName + "_Type", ref type);
			}
			return Read(reader, propertyName, value, type, Type.GetTypeCode(type), out wasRead);
		}

		/// <summary>Writes generic dictionary.</summary>
		/// <param name="writer">Writer instance to use when writting data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="dictionary">Dictionary that is to be written.</param>
		/// <param name="keyType">Key type.</param>
		/// <param name="valueType">Value type.</param>
		public static void WriteDictionary(this IPersistWriter writer, string propertyName, IDictionary dictionary, Type keyType, Type valueType)
		{
			writer.OpenElement(propertyName);
			if (dictionary != null)
			{
				writer.Write("Count", dictionary.Count);
				writer.OpenElement("Items");
				int index = 0;
				foreach (object key in dictionary.Keys)
				{
					// Each entry gets its own element named by its position, for example the third
					// key becomes "Item2". The order follows the dictionary's key enumeration.
					writer.OpenElement(string.Format("Item{0}", index));
					object value = dictionary[key];
					// Keys and values go through WriteGeneric, so a null keyType or valueType
					// makes each entry also store its runtime type under "Key_Type" or
					// "Value_Type".
					WriteGeneric(writer, "Key", key, keyType);
					WriteGeneric(writer, "Value", value, valueType);
					writer.CloseElement();
					index++;
				}
				writer.CloseElement();
			}
			else
			{
				// A count of -1 marks a null dictionary, which lets the reader tell it apart from
				// an empty one stored with count 0.
				writer.Write("Count", -1);
			}
			writer.CloseElement();
		}

		///<summary>Reads the dictionary.</summary>
		/// <param name="reader">Reader instance to use when writting data.</param>
		/// <param name="propertyName">Name that will be used as the name of the output XML element.</param>
		/// <param name="dictionary">Dictionary into which the dictionary will be read (if present).</param>
		/// <param name="keyType">Key type.</param>
		/// <param name="valueType">Value type.</param>
		/// <param name="wasRead">if set to <c>true</c> [was read].</param>
		/// 
		/// <returns>
		/// The dictionary that was read, or null if a null dictionary was stored.
		/// </returns>
		public static IDictionary ReadDictionary(this IPersistReader reader, string propertyName, IDictionary dictionary, Type keyType, Type valueType, out bool wasRead)
		{
			// The flag is set before anything is read and is then overwritten by each key and
			// value read in the loop, so after a non-empty read it reflects only the last value
			// read.
			wasRead = true;
			int count = 0;
			// A missing element leaves the dictionary as it was and reports nothing read.
			if (!reader.OpenElement(propertyName))
			{
				wasRead = false;
				return dictionary;
			}
			reader.Read("Count", ref count);
			// A negative count is the marker WriteDictionary stores for a null dictionary, so
			// reading it gives back null rather than an empty dictionary.
			if (count < 0)
			{
				dictionary = null;
			}
			else
			{
				// With no target supplied, a Dictionary<keyType, valueType> is built by
				// reflection. Both type arguments must therefore be non-null here.
				if (dictionary == null)
				{
					Type type = typeof(Dictionary<,>).MakeGenericType(new Type[] { keyType, valueType });
					dictionary = (IDictionary)Activator.CreateInstance(type);
				}
				else if ((reader.Style & PersistableStyle.KeepOldValues) == 0)
				{
					dictionary.Clear();
				}
				reader.OpenElement("Items");
				// Items are looked up by index as "Item0", "Item1" and so on, matching the names
				// WriteDictionary produces. The stored count, not the element contents, decides
				// how many are read.
				for (int i = 0; i < count; i++)
				{
					reader.OpenElement(string.Format("Item{0}", i));
					object key = ReadGeneric(reader, "Key", keyType, null, out wasRead);
					object value = ReadGeneric(reader, "Value", valueType, null, out wasRead);
					// The indexer assigns rather than adds, so a repeated key keeps the later
					// value and does not throw.
					dictionary[key] = value;
					reader.CloseElement();
				}
				reader.CloseElement();
			}
			reader.CloseElement();
			return dictionary;
		}
	}
}
