/*
 * Round-trips objects through the binary and XML persistence writers and readers, and runs
 * PersistInit over a filled object. Each test calls Start, then WriteObject into a MemoryStream.
 * It then rewinds the stream and calls Start and ReadObject on a fresh target with the same
 * signature and object name. Other tests cover shared instances and arrays, writing only set
 * properties, restoring a list under KeepOldValues, and null strings inside index-path
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartBase.Tests
{
	public class PersistenceTests
	{
		/// <summary>
		/// Passed to every Start call. BinaryReaderRefusesAnotherSignature shows that a reader
		/// given a different one returns false.
		/// </summary>
		const string Signature = "CFX";

		/// <summary>
		/// Gives each member that AssertSame checks a distinctive value, so any member the round
		/// trip drops makes the test fail.
		/// </summary>
		static Sample Changed()
		{
			Sample s = new Sample();
			s.Count = 7;
			s.Name = "hello";
			s.On = false;
			s.Back = Color.FromArgb(10, 20, 30, 40);
			// Kind Local lets AssertSame check that the DateTimeKind survives, not just the ticks.
			s.When = new DateTime(2021, 5, 6, 7, 8, 9, DateTimeKind.Local);
			s.Shade = Shade.Dark;
			s.Font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Italic);
			// GetCultureInfo returns a read-only culture, so it is cloned before the currency
			// symbol is changed.
			CultureInfo culture = (CultureInfo)CultureInfo.GetCultureInfo("de-DE").Clone();
			culture.NumberFormat.CurrencySymbol = "DM";
			s.Culture = culture;
			s.Part.Label = "p2";
			s.Part.Weight = 2.25;
			// AssertSame reads Extra back with Assert.IsType, so the stream must record its
			// runtime type.
			s.Extra = new Part { Label = "extra" };
			s.Values.Add(4);
			s.Values.Add(5);
			s.Numbers = new[] { 9, 8, 7 };
			return s;
		}

		static void AssertSame(Sample expected, Sample actual)
		{
			Assert.Equal(expected.Count, actual.Count);
			Assert.Equal(expected.Name, actual.Name);
			Assert.Equal(expected.On, actual.On);
			// Compared as ARGB, because Color equality also looks at whether a colour is named.
			Assert.Equal(expected.Back.ToArgb(), actual.Back.ToArgb());
			Assert.Equal(expected.When, actual.When);
			Assert.Equal(expected.When.Kind, actual.When.Kind);
			Assert.Equal(expected.Shade, actual.Shade);
			Assert.Equal(expected.Font.Name, actual.Font.Name);
			Assert.Equal(expected.Font.Size, actual.Font.Size);
			Assert.Equal(expected.Font.Style, actual.Font.Style);
			Assert.Equal(expected.Culture.Name, actual.Culture.Name);
			// Checks a customised field, not just the name, so the whole number format has to
			// persist.
			Assert.Equal("DM", actual.Culture.NumberFormat.CurrencySymbol);
			Assert.Equal(expected.Part.Label, actual.Part.Label);
			Assert.Equal(expected.Part.Weight, actual.Part.Weight);
			Assert.Equal("extra", Assert.IsType<Part>(actual.Extra).Label);
			Assert.Equal(expected.Values, actual.Values);
			Assert.Equal(expected.Numbers, actual.Numbers);
		}

		[Fact]
		public void BinaryWriterAndReaderRoundTripAnObject()
		{
			Sample saved = Changed();
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(saved, Signature);
				writer.WriteObject("Main", saved, typeof(Sample));
			}

			stream.Position = 0;
			Sample loaded = new Sample();
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				Assert.True(reader.Start(loaded, Signature));
				bool read;
				// Reading in place returns the same target instance that was passed in.
				Assert.Same(loaded, reader.ReadObject("Main", loaded, typeof(Sample), out read));
			}
			AssertSame(saved, loaded);
		}

		[Fact]
		public void XmlWriterAndReaderRoundTripAnObject()
		{
			Sample saved = Changed();
			MemoryStream stream = new MemoryStream();
			PersistXmlWrite writer = new PersistXmlWrite(stream, CultureInfo.InvariantCulture);
			writer.Start(saved, Signature);
			writer.WriteObject("Main", saved, typeof(Sample));
			// Disposed before the bytes are taken from the stream.
			writer.Dispose();

			// Changed's colour (10,20,30,40) gives the hex pairs 0a, 14, 1e and 28.
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			// A colour without a name is written as eight hex digits, alpha first.
			Assert.Contains("<back>#0a141e28</back>", xml);
			// An object written without a declared type carries its type.
			Assert.Contains("type=\"ChartBase.Tests.Part\"", xml);

			stream.Position = 0;
			Sample loaded = new Sample();
			using (PersistXmlRead reader = new PersistXmlRead(stream, CultureInfo.InvariantCulture))
			{
				reader.Start(loaded, Signature);
				bool read;
				reader.ReadObject("Main", loaded, typeof(Sample), out read);
			}
			AssertSame(saved, loaded);
		}

		[Fact]
		public void XmlSiblingsFromAnotherAssemblyEachNameIt()
		{
			MemoryStream stream = new MemoryStream();
			PersistXmlWrite writer = new PersistXmlWrite(stream, CultureInfo.InvariantCulture);
			// The main object's assembly is mscorlib, so Part comes from another one.
			writer.Start("main", Signature);
			writer.WriteObject("First", new Part { Label = "a" }, null);
			writer.WriteObject("Second", new Part { Label = "b" }, null);
			writer.Dispose();

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// The decoded string can start with a byte-order mark, which XmlDocument.LoadXml would
			// reject, so it is trimmed. The element names are the object names with a lower-case
			// first letter.
			doc.LoadXml(Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
			// Both siblings carry the assembly attribute, not just the first.
			Assert.Equal("ChartBase.Tests", doc.DocumentElement["first"].GetAttribute("assembly"));
			Assert.Equal("ChartBase.Tests", doc.DocumentElement["second"].GetAttribute("assembly"));
		}

		[Fact]
		public void PersistInitEmptiesTheCollectionsItReaches()
		{
			Sample sample = Changed();
			using (PersistInit reader = new PersistInit())
			{
				bool read;
				// PersistInit reads without any stream, and Values ends up empty even though
				// Changed added 4 and 5.
				reader.ReadObject("Main", sample, typeof(Sample), out read);
			}
			Assert.Empty(sample.Values);
		}

		[Fact]
		public void BinaryReaderRefusesAnotherSignature()
		{
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
				writer.Start(new Sample(), Signature);
			stream.Position = 0;
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
				Assert.False(reader.Start(new Sample(), "XYZ"));
		}

		[Fact]
		public void ObjectWrittenTwiceIsReadBackAsOneObject()
		{
			Sample saved = new Sample();
			// Both members hold the same Part, and the reader must rebuild one shared instance
			// rather than two copies.
			saved.Extra = saved.Part;
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(saved, Signature);
				writer.WriteObject("Main", saved, typeof(Sample));
			}
			stream.Position = 0;
			Sample loaded = new Sample();
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				reader.Start(loaded, Signature);
				bool read;
				reader.ReadObject("Main", loaded, typeof(Sample), out read);
			}
			Assert.Same(loaded.Part, loaded.Extra);
		}

		class ArrayPair : IPersistable
		{
			/// <summary>
			/// Both fields are written and read with int as the element type, so the same array can
			/// be referenced twice.
			/// </summary>
			public int[] First, Second;

			void IPersistable.Save(IPersistWriter writer)
			{
				writer.WriteArray("First", First, typeof(int[]), typeof(int));
				writer.WriteArray("Second", Second, typeof(int[]), typeof(int));
			}

			void IPersistable.Load(IPersistReader reader)
			{
				bool read;
				First = (int[])reader.ReadArray("First", First, typeof(int[]), typeof(int), out read);
				Second = (int[])reader.ReadArray("Second", Second, typeof(int[]), typeof(int), out read);
			}
		}

		[Fact]
		public void ArrayWrittenTwiceIsReadBackBothTimes()
		{
			int[] shared = { 3, 4 };
			ArrayPair saved = new ArrayPair { First = shared, Second = shared };
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(saved, Signature);
				writer.WriteObject("Main", saved, typeof(ArrayPair));
			}
			stream.Position = 0;
			ArrayPair loaded = new ArrayPair();
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				reader.Start(loaded, Signature);
				bool read;
				reader.ReadObject("Main", loaded, typeof(ArrayPair), out read);
			}
			Assert.Equal(shared, loaded.First);
			// The second entry is restored as a reference to the first array, which already has
			// the values 3 and 4.
			Assert.Same(loaded.First, loaded.Second);
		}

		[Fact]
		public void OnlySetPropertiesAreWrittenAndReadBack()
		{
			Part saved = new Part { Weight = 4 };
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				// Only properties whose set flag is on are written. The initializer assigned
				// Weight but never Label.
				writer.SerializationType = SerializationType.SerializeSetProperties;
				writer.Start(saved, Signature);
				writer.WriteObject("Part", saved, typeof(Part));
			}
			stream.Position = 0;
			Part loaded = new Part { Label = "old" };
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				reader.Start(loaded, Signature);
				bool read;
				reader.ReadObject("Part", loaded, typeof(Part), out read);
				// Label was not set, so the stream marks only Weight as written.
				Assert.False(loaded.Properties.ShouldSerialize(reader, 0));
				Assert.True(loaded.Properties.ShouldSerialize(reader, 1));
			}
			Assert.Equal(4, loaded.Weight);
		}

		[Fact]
		public void KeepingOldValuesUndoesListOperationsBeforeOverlayingTheStream()
		{
			Sample saved = new Sample();
			saved.Values.Add(10);
			saved.Values.Add(20);
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(saved, Signature);
				writer.WriteObject("Main", saved, typeof(Sample));
			}

			Sample target = new Sample();
			target.Values.Add(1);
			target.Values.Add(2);
			target.Values.Add(3);
			// ClearOperations makes 1, 2, 3 the baseline. The two steps below then leave 2, 3, 99.
			target.Values.ClearOperations();
			// Changed since its contents last matched a stream.
			target.Values.RemoveAt(0);
			target.Values.Add(99);

			stream.Position = 0;
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				// KeepOldValues undoes the logged remove and add, returning to 1, 2, 3. The stream
				// then writes 10 and 20 over indexes 0 and 1, leaving 3 in place.
				reader.Style = PersistableStyle.KeepOldValues;
				reader.Start(target, Signature);
				bool read;
				reader.ReadObject("Main", target, typeof(Sample), out read);
			}
			// Back to 1, 2, 3, then the two stored values over the first two.
			Assert.Equal(new[] { 10, 20, 3 }, target.Values);
		}

		/// <summary>An index list that leaves items marked "skip" without an index path.</summary>
		class Slots : List<string>, IListPersist
		{
			/// <summary>
			/// One index dimension, named "index".
			/// </summary>
			int IListPersist.GetIndexes(out string[] indexedPropertyNames)
			{
				indexedPropertyNames = new[] { "index" };
				return 1;
			}

			void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item)
			{
				item = enumeratedItem;
				// A "skip" item gets no index path. Any other item gets its position, with
				// IndexOf's -1 for a missing item raised to 0.
				index = "skip".Equals(enumeratedItem) ? null : new[] { Math.Max(0, IndexOf((string)enumeratedItem)) };
			}

			object IListPersist.ItemFromIndex(int[] index) { return this[index[0]]; }

			void IListPersist.SetItem(int[] index, object item)
			{
				// Pads with nulls until the index exists. Setting index 2 on an empty list adds
				// three slots, and slot 1 stays null unless another item fills it.
				while (Count <= index[0])
					Add(null);
				this[index[0]] = (string)item;
			}
		}

		class Holder : IPersistable
		{
			public string[] Texts;
			public Slots Slots = new Slots();

			void IPersistable.Save(IPersistWriter writer)
			{
				writer.WriteArray("Texts", Texts, typeof(string[]), typeof(string));
				writer.WriteCollection("Slots", Slots, typeof(Slots), typeof(string));
			}

			void IPersistable.Load(IPersistReader reader)
			{
				bool read;
				Texts = (string[])reader.ReadArray("Texts", Texts, typeof(string[]), typeof(string), out read);
				reader.ReadCollection("Slots", Slots, typeof(Slots), typeof(string), out read);
			}
		}

		[Fact]
		public void NullStringsAndItemsWithoutAnIndexPathRoundTripInBinary()
		{
			// Null and empty strings must come back as different values.
			Holder saved = new Holder { Texts = new[] { "x", null, "" } };
			saved.Slots.AddRange(new[] { "a", "skip", "c" });
			MemoryStream stream = new MemoryStream();
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(saved, Signature);
				writer.WriteObject("Main", saved, typeof(Holder));
			}
			stream.Position = 0;
			Holder loaded = new Holder();
			using (PersistBinaryRead reader = new PersistBinaryRead(stream))
			{
				reader.Start(loaded, Signature);
				bool read;
				reader.ReadObject("Main", loaded, typeof(Holder), out read);
			}
			Assert.Equal(new[] { "x", null, "" }, loaded.Texts);
			// "skip" had no index path, so nothing is written for it, and the slot that SetItem
			// padded stays null.
			Assert.Equal(new[] { "a", null, "c" }, loaded.Slots);
		}
	}
}
