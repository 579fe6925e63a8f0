using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The data analysis views of a chart (saved groupings, pivots and filters of its data) and
	/// the one that is shown now (Current).
	/// </summary>
	public sealed class DataAnalysisViewCollection : Collection<DataAnalysisView>, IListPersist, IRequiresAmbient, IPropertyManagerContainer
	{
		private IAmbient ambient;
		private DataAnalysisView current;

		public DataAnalysisViewCollection()
		{
		}

		internal DataAnalysisViewCollection(Chart chart)
		{
			ambient = chart;
		}

		/// <summary>
		/// The view shown now (null for none).
		/// </summary>
		[Browsable(false)]
		public DataAnalysisView Current
		{
			get { return current; }
			set
			{
				if (ReferenceEquals(current, value))
					return;
				// The view left is unloaded (its IsLoaded going off restores what it changed on
				// the chart); the new one is applied to the chart.
				if (current != null)
					current.IsLoaded = false;
				current = value;
				Chart chart = ambient as Chart;
				if (current != null && chart != null)
					chart.LoadCurrentView();
			}
		}

		protected override void InsertItem(int index, DataAnalysisView item)
		{
			AmbientUtils.SetAmbient(item, ambient);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, DataAnalysisView item)
		{
			AmbientUtils.SetAmbient(item, ambient);
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			if (this[index] == current)
				current = null;
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			current = null;
			base.ClearItems();
		}

		/// <summary>
		/// Adds the views stored in the stream (written by Export).
		/// </summary>
		public void Import(FileFormat format, Stream stream)
		{
			using (IPersistReader reader = DataAnalysisView.CreateReader(format, stream))
			{
				reader.AddAssemblyReference(typeof(SysaVo.WinForms.Data.DataField).Assembly.GetName());
				reader.Start(this, "DataAnalysisViews");
				bool found;
				reader.ReadCollection("Views", this, typeof(DataAnalysisViewCollection), typeof(DataAnalysisView), out found);
			}
		}

		/// <summary>
		/// Writes the views to the stream.
		/// </summary>
		public void Export(FileFormat format, Stream stream)
		{
			// What was set in the views (their fields, grouping, sorting ...) is gathered into the
			// property states first, as the chart does before it saves, and put back afterwards.
			MemoryStream state = new MemoryStream();
			bool isAnySet, isAnyDirty;
			((IPropertyManagerContainer)this).ResolveNestedProperties(new BinaryWriter(state), 0, 0, false, out isAnySet, out isAnyDirty);
			using (IPersistWriter writer = DataAnalysisView.CreateWriter(format, stream))
			{
				writer.Start(this, "DataAnalysisViews");
				writer.FileContents = (int)FileContents.All;
				writer.WriteCollection("Views", this, typeof(DataAnalysisViewCollection), typeof(DataAnalysisView));
			}
			state.Position = 0;
			((IPropertyManagerContainer)this).RestorePropertyManagers(new BinaryReader(state), 0, 0, false);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (DataAnalysisView view in this)
				AmbientUtils.SetAmbient(view, ambient);
		}

		#region IListPersist

		int IListPersist.GetIndexes(out string[] indexedPropertyNames)
		{
			indexedPropertyNames = new string[] { "index" };
			return 1;
		}

		void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item)
		{
			index = new int[] { IndexOf((DataAnalysisView)enumeratedItem) };
			item = enumeratedItem;
		}

		object IListPersist.ItemFromIndex(int[] index)
		{
			while (index[0] >= Count)
				Add(new DataAnalysisView());
			return this[index[0]];
		}

		void IListPersist.SetItem(int[] index, object item)
		{
			while (index[0] >= Count)
				Add(new DataAnalysisView());
			this[index[0]] = (DataAnalysisView)item;
		}

		void IListPersist.Clear()
		{
			Clear();
		}

		#endregion

		#region IPropertyManagerContainer

		private PropertyManager.CollectionContainer<DataAnalysisView> Items2
		{
			get { return new PropertyManager.CollectionContainer<DataAnalysisView>(this); }
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			Items2.ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Items2.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			Items2.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			Items2.MakeSetDirty();
		}

		#endregion
	}
}
