/*
 * Copies data fields and analysis transformers by writing them to an in-memory binary persist
 * stream and reading them back, sorts fields into small integer kinds by type, and attaches a
 * field to a chart's series or X axis according to its usage. Chart settings for each field live
 * in a dynamic property and are created on first request by GetChartExtendedSettings. Cloning,
 * duplicating and binding all read or change those settings. Both clone methods follow the same
 * steps: write, rewind, register the chart assembly, then read.
 */
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using System;
using System.IO;

namespace ChartFX.WinForms
{
	public static class DataFieldChartExtensions
	{
		/// <summary>
		/// The single dynamic-property key used both to look up and to store a field's chart
		/// settings.
		/// </summary>
		private const string ChartExtendedSettingsKey = "ChartDataFieldProperties";
        /// <summary>
        /// Makes a deep copy of the datafield
        /// </summary>
		internal static DataField CloneDataField(this DataField field)
		{
			MemoryStream stream = new MemoryStream();
			using (IPersistWriter writer = new PersistBinaryWrite(stream))
			{
				(writer as IPersistBase).Start(field, string.Empty);
				writer.WriteObject(null, field, null);
			}

			// Rewind so the reader starts at the first written byte rather than at the end of the
			// stream.
			stream.Position = 0;

			DataField clone;
			using (IPersistReader reader = new PersistBinaryRead(stream))
			{
				// Lets the reader resolve chart types recorded in the stream.
				reader.AddAssemblyReference(typeof(Chart).Assembly.GetName());
				(reader as IPersistBase).Start(field, string.Empty);
				clone = (DataField)reader.ReadObject(null, null, null, out bool _);
			}
			stream.Close();
			// The value delegate and property descriptors are assigned directly from the original
			// after the round-trip.
			clone.GetValueDelegate = field.GetValueDelegate;
			(clone as IDataFieldEx).PropertyDescriptors = (field as IDataFieldEx).PropertyDescriptors;
			(clone as IPropertyManagerContainer).MakeSetDirty();
			return clone;
		}

        internal static DataField DuplicateDataField(this DataField field, DataFieldCollection collection)
        {
            // Example: for ID "Sales" the copy tries "Sales Copy 1", then "Sales Copy 2" and so on
            // until Find returns null. Only the ID is checked for uniqueness, and DisplayName
            // takes the same number.
            var copy = CloneDataField(field);
            int i = 1;
            copy.ID = field.ID + " Copy " + i;
            copy.DisplayName = field.DisplayName + " Copy " + i;
            while (collection.Find(copy.ID) != null)
            {
                i++;
                copy.ID = field.ID + " Copy " + i;
                copy.DisplayName = field.DisplayName + " Copy " + i;
            }
			// Resets the preferred colour index in the copy's own chart settings.
			GetChartExtendedSettings(copy).ResetPreferredColorIndex();
            return copy;
        }

		internal static int GetDataFieldKind(this DataField field)
		{
			// Codes 1 to 6 in test order; any other type gives 0. The first matching check wins.
			if (field is NumericDataField)
				return 1;
			else if (field is DateTimeDataField)
				return 2;
			else if (field is TimeSpanDataField)
				return 3;
			else if (field is BooleanDataField)
				return 4;
			else if (field is ReferenceDataField)
				return 5;
			else if (field is ImageDataField)
				return 6;
			else
				return 0;
		}

		internal static void BindDataFieldToChart(this DataField datafield, Chart chart)
		{
			ExtendedDataFieldChartSettings extSettings = datafield.GetChartExtendedSettings();
			DataFieldUsage fieldUsage = extSettings.Usage;
            if (fieldUsage == DataFieldUsage.Default)
				fieldUsage = DataFieldMappingCollection.FieldUsageFromType(datafield, DataSourceStyles.DatesAsLabels);

			switch (fieldUsage)
			{
			case DataFieldUsage.XValue:
				{
					string relatedFieldId = extSettings.RelatedFieldId;
					SeriesAttributes relatedSeries = chart.FindSeriesByBinding(relatedFieldId);
					// The X field goes to the series bound to the related field, or to all series
					// when none is bound.
					if (relatedSeries != null)
						relatedSeries.Bindings.X = datafield;
					else
						chart.AllSeries.Bindings.X = datafield;
					break;
				}
			case DataFieldUsage.Label:
				chart.AxisX.Bindings.SetLabelField(datafield);
				chart.AxisX.Position = AxisPosition.Near;
				break;
			case DataFieldUsage.KeyLabel:
				chart.AxisX.Bindings.SetKeyLabelField(datafield);
				chart.AxisX.Position = AxisPosition.Near;
				break;
			case DataFieldUsage.YValue:
				// A field already bound to a series is skipped. Example: with Data.Series at 2,
				// the count becomes 3, Series is padded to three entries, and index 2 gets this
				// field as Y with YFrom cleared.
				if (chart.FindSeriesByBinding(datafield.ID) == null)
				{
					int seriesIndex = chart.Data.Series;
					chart.Data.Series = seriesIndex + 1;
					for (int i = chart.Series.Count; i < seriesIndex + 1; i++)
						chart.Series.Add(new SeriesAttributes());
					chart.Series[seriesIndex].Bindings.Y = datafield;
					chart.Series[seriesIndex].Bindings.YFrom = null;
					// seriesIndex is passed by ref, and its value is not used after this call.
					datafield.GetChartExtendedSettings().GetNextColorIndex(ref seriesIndex);
				}
				break;
			case DataFieldUsage.FromValue:
				string relatedFieldId2 = extSettings.RelatedFieldId;
				SeriesAttributes relatedSeries2 = chart.FindSeriesByBinding(relatedFieldId2);
				// With no series bound to the related field, the field is not bound anywhere.
				if (relatedSeries2 != null)
					relatedSeries2.Bindings.YFrom = datafield;
				break;
			}
		}

		internal static IDataAnalysisTransformer CloneDataAnalysisTransformer(this IDataAnalysisTransformer source)
		{
			IDataAnalysisTransformer target = null;
			MemoryStream stream = new MemoryStream();
			try
			{
				((IPropertyManagerContainer)source).ResolveNestedProperties(new BinaryWriter(stream), 0, 0, false, out bool bytes, out bool firstProp);
			}
			finally
			{
				stream.Dispose();
			}
			// A fresh stream for the actual write-and-read copy.
			using (stream = new MemoryStream())
			{
				using (IPersistWriter writer = new PersistBinaryWrite(stream))
				{
					(writer as IPersistBase).Start(source, string.Empty);
					writer.WriteObject(null, source, null);
				}
				stream.Position = 0;
				using (IPersistReader reader = new PersistBinaryRead(stream))
				{
					reader.AddAssemblyReference(typeof(Chart).Assembly.GetName());
					(reader as IPersistBase).Start(source, string.Empty);
					target = (IDataAnalysisTransformer)reader.ReadObject(null, null, null, out bool _);
				}
			}
			// Any filter or sorting expression that came back null is taken straight from the
			// source.
			if (source.ItemsFilter != null && target.ItemsFilter == null)
				target.ItemsFilter = source.ItemsFilter;
			if (source.GroupsFilter != null && target.GroupsFilter == null)
				target.GroupsFilter = source.GroupsFilter;
			if (source.ThresholdGroupFilter != null && target.ThresholdGroupFilter == null)
				target.ThresholdGroupFilter = source.ThresholdGroupFilter;
			if (source.SortingExpression != null && target.SortingExpression == null)
				target.SortingExpression = source.SortingExpression;
			return target;
		}

		/// <summary>
		/// Gets the extended chart data field settings. Creates and asigns new instance if none assigned.
		/// </summary>
		/// <param name="dataField">Datafield</param>
		public static ExtendedDataFieldChartSettings GetChartExtendedSettings(this DataField dataField)
		{
			if (dataField == null)
				throw new ArgumentNullException("dataField");
			IDataFieldEx exDataFieldEx = dataField;
			// Whatever object is stored under the key is cast, so any other type throws
			// InvalidCastException.
			ExtendedDataFieldChartSettings exSettings = (ExtendedDataFieldChartSettings)exDataFieldEx.GetDynamicProperty(ChartExtendedSettingsKey);
			if (exSettings == null)
			{
				exSettings = new ExtendedDataFieldChartSettings(dataField);
				exDataFieldEx.SetDynamicProperty(ChartExtendedSettingsKey, exSettings);
			}
			else
				exSettings.AttachOwner(dataField);
			return exSettings;
		}
	}
}
