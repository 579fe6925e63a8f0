using System;
using System.ComponentModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Names the series an element (custom grid line, axis section) refers to, by index or by the
	/// data field the series is bound to; -1 means all series.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class SeriesReference : IPersistable, IRequiresAmbient, IPropertyManagerContainer
	{
		private IAmbient ambient;
		private int seriesIndex = -1;
		private DataField dataField;

		public event EventHandler OnSeriesChanging;

		public event EventHandler OnSeriesChanged;

		internal SeriesReference(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		[NotifyParentProperty(true), DefaultValue(-1)]
		public int SeriesIndex
		{
			get { return seriesIndex; }
			set
			{
				Changing();
				seriesIndex = value;
				Changed();
			}
		}

		[Browsable(false)]
		public DataField DataField
		{
			get { return dataField; }
			set
			{
				Changing();
				dataField = value;
				Changed();
			}
		}

		private void Changing()
		{
			if (OnSeriesChanging != null)
				OnSeriesChanging(this, EventArgs.Empty);
		}

		private void Changed()
		{
			if (OnSeriesChanged != null)
				OnSeriesChanged(this, EventArgs.Empty);
			if (ambient != null)
				ambient.Repaint(RepaintFlags.Invalidate);
		}

		/// <summary>
		/// The series referred to in the collection: the one bound to the data field, else the one
		/// at the index (null when there is none).
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes(SeriesAttributesCollection series)
		{
			if (series == null)
				return null;
			if (dataField != null)
			{
				foreach (SeriesAttributes item in series)
				{
					if (item.HasBindings && item.Bindings.Y == (IDataFieldEx)dataField)
						return item;
				}
				return null;
			}
			if (seriesIndex < 0 || seriesIndex >= series.Count)
				return null;
			return series[seriesIndex];
		}

		/// <summary>
		/// The legend item of the series referred to.
		/// </summary>
		internal LegendItemReference GetSeriesAttributesReference(SeriesAttributesCollection series)
		{
			SeriesAttributes item = GetSeriesAttributes(series);
			if (item == null)
				return null;
			return new LegendItemReference(series, series.IndexOf(item));
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			writer.Write("SeriesIndex", seriesIndex);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			int index = -1;
			seriesIndex = reader.Read("SeriesIndex", ref index) ? index : -1;
		}
	
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Resolve(savedPropertyManagers, level, index, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Restore(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
		}
	}
}
