using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Settings of the sample data a chart shows while it has no data of its own: the number of
	/// series and points and what the generated data holds (x values, from values, negative
	/// values, labels).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class RandomData : IPersistable, IPropertyManagerContainer
	{
		private static readonly string[] PropertyNames = new string[] { "Series", "Points", "Style" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private DataValues data;
		private int series;
		private int points;
		private RandomDataStyles style = RandomDataStyles.None;

		public RandomData()
		{
		}

		internal RandomData(DataValues data)
		{
			this.data = data;
		}

		internal void SetDataValues(DataValues data)
		{
			this.data = data;
		}

		/// <summary>
		/// Number of series generated (0 keeps the current count).
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(0)]
		public int Series
		{
			get { return series; }
			set
			{
				series = propertyManager.Set(value, 0);
				Update();
			}
		}

		/// <summary>
		/// Number of points generated (0 keeps the current count).
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(0)]
		public int Points
		{
			get { return points; }
			set
			{
				points = propertyManager.Set(value, 1);
				Update();
			}
		}

		[NotifyParentProperty(true), DefaultValue(RandomDataStyles.None)]
		public RandomDataStyles Style
		{
			get { return style; }
			set
			{
				style = propertyManager.Set(value, 2);
				Update();
			}
		}

		/// <summary>
		/// Generates the sample data again with the current settings (only while the chart has no
		/// real data).
		/// </summary>
		public void Update()
		{
			if (data == null)
				return;
			data.SetCounts(series, points, false);
			((IDataEx)data).RandomIfNeeded(true);
		}

		/// <summary>
		/// Puts the settings back to their defaults and generates the data again.
		/// </summary>
		public void Reset()
		{
			series = propertyManager.Reset(0, 0);
			points = propertyManager.Reset(1, 0);
			style = propertyManager.Reset(2, RandomDataStyles.None);
			Update();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0)) writer.Write("Series", series);
			if (propertyManager.ShouldSerialize(writer, 1)) writer.Write("Points", points);
			if (propertyManager.ShouldSerialize(writer, 2)) writer.WriteEnum("Style", (ulong)style, typeof(RandomDataStyles));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			int value = 0;
			series = propertyManager.ShouldSerialize(reader, 0) && reader.Read("Series", ref value) ? propertyManager.Set(value, 0) : propertyManager.Reset(0, 0);
			value = 0;
			points = propertyManager.ShouldSerialize(reader, 1) && reader.Read("Points", ref value) ? propertyManager.Set(value, 1) : propertyManager.Reset(1, 0);
			bool found = false;
			ulong s = 0;
			if (propertyManager.ShouldSerialize(reader, 2))
				s = reader.ReadEnum("Style", typeof(RandomDataStyles), out found);
			style = found ? propertyManager.Set((RandomDataStyles)s, 2) : propertyManager.Reset(2, RandomDataStyles.None);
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
