using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// What every reader and writer has (SerializerBase holds it).
	/// </summary>
	[CLSCompliant(false)]
	public interface IPersistBase : IDisposable
	{
		PersistableStyle Style { get; set; }
		int FileContents { get; set; }
		SerializationType SerializationType { get; set; }
		bool UsingBinaryFormatter { get; }

		bool Start(object mainObject, string signature);
		bool OpenElement(string name);
		void CloseElement();
		void AddAssemblyReference(AssemblyName assemblyName);
		void AddAssemblyReference(string name, Version version);
	}

	/// <summary>
	/// Reads what an IPersistWriter of the same format wrote (PersistBinaryRead, PersistXmlRead,
	/// PersistRegistryRead) or, for PersistInit, resets objects to their defaults.
	/// </summary>
	[CLSCompliant(false)]
	public interface IPersistReader : IPersistBase
	{
		bool Read(string propertyName, ref bool value);
		bool Read(string propertyName, ref byte value);
		bool Read(string propertyName, ref short value);
		bool Read(string propertyName, ref ushort value);
		bool Read(string propertyName, ref int value);
		bool Read(string propertyName, ref uint value);
		bool Read(string propertyName, ref long value);
		bool Read(string propertyName, ref ulong value);
		bool Read(string propertyName, ref double value);
		bool Read(string propertyName, ref float value);
		bool Read(string propertyName, ref string value);
		bool Read(string propertyName, ref Type value);
		bool Read(string propertyName, ref DateTime value);
		bool Read(string propertyName, ref CultureInfo value);
		bool Read(string propertyName, ref Color value);
		bool Read(string propertyName, ref Font value);
		bool Read(string propertyName, ref Image value);

		ulong ReadEnum(string propertyName, Type enumType, out bool wasRead);
		object ReadObject(string propertyName, object reference, Type type, out bool wasRead);
		ICollection ReadCollection(string propertyName, ICollection collection, Type collectionType, Type itemType, out bool wasRead);
		Array ReadArray(string propertyName, Array array, Type arrayType, Type itemType, out bool wasRead);
	}

	/// <summary>
	/// Writes properties in a binary (PersistBinaryWrite) or XML (PersistXmlWrite) format.
	/// </summary>
	[CLSCompliant(false)]
	public interface IPersistWriter : IPersistBase
	{
		void Write(string propertyName, bool value);
		void Write(string propertyName, byte value);
		void Write(string propertyName, short value);
		void Write(string propertyName, ushort value);
		void Write(string propertyName, int value);
		void Write(string propertyName, uint value);
		void Write(string propertyName, long value);
		void Write(string propertyName, ulong value);
		void Write(string propertyName, double value);
		void Write(string propertyName, float value);
		void Write(string propertyName, string value);
		void Write(string propertyName, Type value);
		void Write(string propertyName, DateTime value);
		void Write(string propertyName, CultureInfo value);
		void Write(string propertyName, Color value);
		void Write(string propertyName, Font value);
		void Write(string propertyName, Image value);

		void WriteEnum(string propertyName, ulong value, Type enumType);
		void WriteObject(string propertyName, object obj, Type type);
		void WriteCollection(string propertyName, ICollection collection, Type collectionType, Type itemType);
		void WriteArray(string propertyName, Array array, Type arrayType, Type itemType);
	}

	/// <summary>
	/// An object that saves its properties to a writer and loads them back from a reader.
	/// </summary>
	[CLSCompliant(false)]
	public interface IPersistable
	{
		void Save(IPersistWriter writer);
		void Load(IPersistReader reader);
	}

	/// <summary>
	/// A collection whose items are stored and found by an index path rather than by position.
	/// </summary>
	public interface IListPersist
	{
		int GetIndexes(out string[] indexedPropertyNames);
		void EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item);
		object ItemFromIndex(int[] index);
		void SetItem(int[] index, object item);
		void Clear();
	}

	/// <summary>
	/// How a reader or writer treats the stream.
	/// </summary>
	[Flags]
	public enum PersistableStyle
	{
		None = 0,
		/// <summary>Properties missing from the stream keep their current values.</summary>
		KeepOldValues = 0x1,
		/// <summary>Text formats: no property flag words are stored.</summary>
		HumanReadable = 0x4,
		/// <summary>The stream was written by the Java edition.</summary>
		Java = 0x8,
	}

	/// <summary>
	/// Which properties PropertyManager writes.
	/// </summary>
	public enum SerializationType
	{
		SerializeDirtyProperties,
		SerializeSetProperties,
		/// <summary>Every property is written and read, whatever its flags.</summary>
		CompatibilityMode,
	}
}
