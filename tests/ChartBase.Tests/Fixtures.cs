using System;
using System.Drawing;
using System.Globalization;
using SysaVo.WinForms.Internal;

namespace ChartBase.Tests
{
	public enum Shade { None, Light, Dark }

	/// <summary>
	/// A persistable part written the way the chart's objects are: a PropertyManager tells which
	/// properties to write, and properties missing from the stream go back to their defaults
	/// unless the reader keeps old values.
	/// </summary>
	public class Part : IPersistable
	{
		/// <summary>
		/// The position in Names is the property index passed to Set, ShouldSerialize and Reset: 0
		/// is Label and 1 is Weight.
		/// </summary>
		static readonly string[] Names = { "Label", "Weight" };
		public PropertyManager Properties = new PropertyManager(Names, new int[0]);
		string label = "part";
		double weight = 1.5;

		/// <summary>
		/// Set records the property as set, which decides what SerializeSetProperties writes.
		/// </summary>
		public string Label { get { return label; } set { label = Properties.Set(value, 0); } }
		public double Weight { get { return weight; } set { weight = Properties.Set(value, 1); } }

		void IPersistable.Save(IPersistWriter writer)
		{
			// The property manager's state is written before the values, and Load reads it in the
			// same order.
			Properties.Save(writer);
			if (Properties.ShouldSerialize(writer, 0)) writer.Write("Label", label);
			if (Properties.ShouldSerialize(writer, 1)) writer.Write("Weight", weight);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Properties.Load(reader);
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			string s = null;
			// A value is taken only if the stream marks it as written and it is found; otherwise
			// it goes back to the default unless KeepOldValues is on, and those defaults must
			// match the field initializers.
			if (Properties.ShouldSerialize(reader, 0) && reader.Read("Label", ref s)) label = Properties.Set(s, 0);
			else if (resetMissing) label = Properties.Reset(0, "part");
			double d = 0;
			if (Properties.ShouldSerialize(reader, 1) && reader.Read("Weight", ref d)) weight = Properties.Set(d, 1);
			else if (resetMissing) weight = Properties.Reset(1, 1.5);
		}
	}

	/// <summary>
	/// An object with a property of each kind the writers and readers handle, written in
	/// compatibility mode (every property, in a fixed order).
	/// </summary>
	public class Sample : IPersistable
	{
		/// <summary>
		/// These initial values are the defaults that the round-trip tests must not see again after
		/// a load.
		/// </summary>
		public int Count = 3;
		public string Name = "x";
		public bool On = true;
		public Color Back = Color.Red;
		public DateTime When = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
		public Shade Shade = Shade.Light;
		public Font Font = new Font(FontFamily.GenericSansSerif, 10f);
		public CultureInfo Culture = CultureInfo.InvariantCulture;
		public Part Part = new Part();
		public object Extra;
		public TraceableCollection<int> Values = new TraceableCollection<int>();
		public int[] Numbers = { 1, 2 };

		/// <summary>
		/// Load reads the same names in the same order as this method writes them.
		/// </summary>
		void IPersistable.Save(IPersistWriter writer)
		{
			writer.Write("Count", Count);
			writer.Write("Name", Name);
			writer.Write("On", On);
			writer.Write("Back", Back);
			writer.Write("When", When);
			writer.WriteEnum("Shade", (ulong)Shade, typeof(Shade));
			writer.Write("Font", Font);
			writer.Write("Culture", Culture);
			writer.WriteObject("Part", Part, typeof(Part));
			// A null declared type makes the writer store the object's own type, which the XML
			// test looks for.
			writer.WriteObject("Extra", Extra, null);
			writer.WriteCollection("Values", Values, typeof(TraceableCollection<int>), typeof(int));
			writer.WriteArray("Numbers", Numbers, typeof(int[]), typeof(int));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			bool read;
			reader.Read("Count", ref Count);
			reader.Read("Name", ref Name);
			reader.Read("On", ref On);
			reader.Read("Back", ref Back);
			reader.Read("When", ref When);
			Shade = (Shade)reader.ReadEnum("Shade", typeof(Shade), out read);
			reader.Read("Font", ref Font);
			reader.Read("Culture", ref Culture);
			// The current value is passed in as the target, and the result is assigned back.
			Part = (Part)reader.ReadObject("Part", Part, typeof(Part), out read);
			Extra = reader.ReadObject("Extra", Extra, null, out read);
			Values = (TraceableCollection<int>)reader.ReadCollection("Values", Values, typeof(TraceableCollection<int>), typeof(int), out read);
			Numbers = (int[])reader.ReadArray("Numbers", Numbers, typeof(int[]), typeof(int), out read);
		}
	}
}
