/*
 * Builds an ordered list of mappings, each pairing one property descriptor of a data field with a
 * chart role (label, Y value, X value, key label or from value) and a binding slot. Mappings come
 * from a field schema, where each field's role is read from its chart settings or guessed from its
 * type, or from the bindings set on a chart's series and X axes. Every entry passes through
 * AppendField, where BindField gives it the next slot for its role in the shared _counts tally and
 * notes whether a label or X field holds dates. Callers may then overwrite that slot, and
 * enumeration walks the list in its current order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;

namespace ChartFX.WinForms.Internal
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped")]
  public sealed class DataFieldMappingCollection : IEnumerable<DataFieldMapping>
  {
    public DataFieldMappingCollection()
    {
      //already initialized!
    }

    /// <summary>
    /// Set in FillFromBindings to the number of series with a Y binding; Fill steps this far
    /// between the slots of one field's descriptors.
    /// </summary>
    int SeriesCount
    {
      get { return _seriesCount; }
      set { _seriesCount = value; }
    }

    public void FillFromSchema(DataFieldCollection dataFields, DataSourceStyles style)
    {
      // ReadXValues is tested first below, so it wins when both flags are set.
      bool readXValue = (style & DataSourceStyles.ReadXValues) != 0;
      bool readYFromValues = (style & DataSourceStyles.ReadYFromValues) != 0;

      _list.Clear();
      // Counts Y-candidate descriptors across all fields, so the even/odd pairing carries on from
      // one field to the next.
      int processed = 0;
      foreach (DataField dataField in dataFields)
      {
        if (!dataField.Visible)
        {
          continue;
        }
        IDataFieldEx schema = dataField;
        if (schema.PropertyDescriptors == null)
        {
          continue;
        }
        // An explicit usage from the chart settings wins; only the default value falls back to a
        // guess from the field's type.
        DataFieldUsage usage = DataFieldChartExtensions.GetChartExtendedSettings(dataField).Usage;
        if (usage == default(DataFieldUsage))
        {
          // guess the unspecified fields
          usage = FieldUsageFromType(dataField, style);
        }
        DataFieldUsage fieldUsage = usage;
        PropertyDescriptor[] pds = schema.PropertyDescriptors;
        for (int pdIndex = 0; pdIndex < pds.Length; ++pdIndex)
        {
          PropertyDescriptor pd = pds[pdIndex];
          // Reset for each descriptor because the Y pairing below may have changed usage for the
          // previous one.
          usage = fieldUsage;
          if (usage == DataFieldUsage.XValue)
          {
            // Only the first X field is kept, and Y descriptors turned into X below also raise
            // this count.
            if (_counts.xValues > 0)
            {
              continue;
            }
          }
          else if (usage == DataFieldUsage.Label)
          {
            if (_counts.labels > 0)
            {
              continue;
            }
          }
          else if (usage == DataFieldUsage.YValue)
          {
            if (readXValue)
            {
              // Example: with ReadXValues and four Y descriptors, processed 0 to 3 gives X, Y, X,
              // Y, so each Y takes the X just before it.
              if ((processed & 1) == 0)
              {
                usage = DataFieldUsage.XValue;
              }
            }
            else if (readYFromValues)
            {
              if ((processed & 1) == 0)
              {
                usage = DataFieldUsage.FromValue;
              }
            }
            ++processed;
          }
          AppendField(dataField, pd, usage);
        }
      }

      // With no Y values nothing can be plotted. Labels or X values alone are dropped by clearing
      // the list; otherwise any other entries are left as they are.
      if (_counts.yValues == 0)
      {
        if (_counts.labels > 0 || _counts.xValues > 0)
        {
          _list.Clear();
        }
        return;
      }

      // When both are present, X values win: labels stay in the list but are marked NotUsed, and
      // their counts are not lowered.
      if (_counts.labels > 0 && _counts.xValues > 0)
      {
        foreach (DataFieldMapping current in this)
        {
          switch(current.Usage)
          {
            case DataFieldUsage.Label:
              current.Usage = DataFieldUsage.NotUsed;
              break;
          }
        }
      }
    }

    /// <summary>
    /// The shared series settings are filled first, with slots from zero, and then each series'
    /// attributes, again from zero. Each series takes its position as its series number, and the
    /// list is sorted by slot. X axes are added after the sort, so their entries follow the series
    /// entries. The shared fill uses whatever SeriesCount held before this call.
    /// </summary>
    public void FillFromBindings(Chart chart, DataFieldCollection fields)
    {
      int order = 0;
      int fieldIndex = 0;
      
      Fill(chart.AllSeries, fields, ref fieldIndex);
      fieldIndex = 0;
      SeriesAttributesCollection attributes = chart.RawSeriesAttributes;
      if (attributes != null)
      {
        // Counted before any series is filled because Fill needs the final stride. Example: with
        // three Y-bound series, a Y field with two descriptors starting at slot 1 gets slots 1 and
        // 4.
        SeriesCount = 0;
        foreach (SeriesAttributes series in attributes)
        {
          if (series.HasBindings && series.Bindings.Y != null)
          {
            SeriesCount++;
          }
        }
        foreach (SeriesAttributes current in attributes)
        {
          Fill(current, fields, ref fieldIndex);
          current.Series = order++;
        }
        // List.Sort is not stable, so entries with equal slots may change order.
        _list.Sort(SortMethod);
      }
      fieldIndex = 0;
      foreach (AxisX axis in chart.AxesX)
      {
        AxisX.AxisBindings bindings = axis.Bindings;
        bindings.ResolveReferences(fields);
        if (bindings.Label != null && bindings.Label.Visible)
        {
          FillFirst(bindings.Label, DataFieldUsage.Label, fieldIndex);
        }
        if (bindings.KeyLabel != null && bindings.KeyLabel.Visible)
        {
          FillFirst(bindings.KeyLabel, DataFieldUsage.KeyLabel, fieldIndex);
        }
        // Advances for every axis, bound or not, so the slot matches the axis position.
        ++fieldIndex;
      }
    }

    /// <summary>
    /// Y, YFrom and X all start at the same slot, and fieldIndex moves on by one only if at least
    /// one of them is visible. A visible series without bindings but with a study type gets a Y
    /// entry with no field or descriptor, named after the series, which takes one slot.
    /// </summary>
    void Fill(SeriesAttributes series, DataFieldCollection availableFields, ref int fieldIndex)
    {
      int localIndex;
      if (series.HasBindings)
      {
        localIndex = fieldIndex;
        SeriesAttributes.SeriesBindings bindings = series.Bindings;
        bindings.ResolveReferences(availableFields);
        if (bindings.Y != null && bindings.Y.Visible)
        {
          Fill(bindings.Y, DataFieldUsage.YValue, localIndex);
          fieldIndex = localIndex + 1;
        }
        if (bindings.YFrom != null && bindings.YFrom.Visible)
        {
          Fill(bindings.YFrom, DataFieldUsage.FromValue, localIndex);
          fieldIndex = localIndex + 1;
        }
        if (bindings.X != null && bindings.X.Visible)
        {
          Fill(bindings.X, DataFieldUsage.XValue, localIndex);
          fieldIndex = localIndex + 1;
        }
      }
      else if (series.Visible && series.Study.SeriesStudyType != default(SeriesStudyType))
      {
        DataFieldMapping newField = AppendField(null, null, DataFieldUsage.YValue);
        newField.Text = series.Text;
        newField.BindingIndex = fieldIndex;
        ++fieldIndex;
      }
    }

    // used to guess the types
    public static DataFieldUsage FieldUsageFromType(DataField dataField, DataSourceStyles style)
    {
      // Numeric types are checked before date types, so a type both accept is treated as numeric:
      // a Y value if it is a measure, otherwise not used.
      Type type = dataField.Type;
      if (NumericDataField.SupportsDataType(type))
      {
        if (dataField.IsMeasure)
        {
          return DataFieldUsage.YValue;
        }
        return DataFieldUsage.NotUsed;
      }
      if (DateTimeDataField.SupportsDataType(type))
      {
        if ((style & DataSourceStyles.DatesAsLabels) != 0)
        {
          return DataFieldUsage.Label;
        }
        else
        {
          return DataFieldUsage.XValue;
        }
      }
      if (StringDataField.SupportsDataType(type))
      {
        return DataFieldUsage.Label;
      }
      // default, do nothing
      else
      {
        return DataFieldUsage.NotUsed;
      }
    }

    // For internal use
    void Fill(DataField dataField, DataFieldUsage usage, int bindingIndex)
    {
      IDataFieldEx schema = dataField;
      int index = bindingIndex;
      PropertyDescriptor[] pds = schema.PropertyDescriptors;
      if (pds != null)
      {
        for (int pdIndex = 0; pdIndex < pds.Length; ++pdIndex)
        {
          PropertyDescriptor pd = pds[pdIndex];
          DataFieldMapping newField = AppendField(dataField, pd, usage); // appends and binds it
          if (usage != DataFieldUsage.NotUsed)
          {
            newField.BindingIndex = index;
            index += SeriesCount;
          }
        }
      }
    }

    /// <summary>
    /// Uses only the first descriptor and forces its slot to bindingIndex.
    /// </summary>
    void FillFirst(DataField dataField, DataFieldUsage usage, int bindingIndex)
    {
      IDataFieldEx schema = dataField;
      if (schema.PropertyDescriptors != null)
      {
        DataFieldMapping field = AppendField(dataField, schema.PropertyDescriptors[0], usage); // appends and binds it
        field.BindingIndex = bindingIndex;
      }
    }

    /// <summary>
    /// The entry is bound before it is added, so the usage counters always include it.
    /// </summary>
    DataFieldMapping AppendField(DataField dataField, PropertyDescriptor descriptor, DataFieldUsage usage)
    {
      DataFieldMapping field = new DataFieldMapping(dataField, descriptor, usage);
      BindField(field);
      _list.Add(field);
      return field;
    }

    /// <summary>
    /// Labels and X values are the only roles that can set dateLabels. The flag stays set once
    /// true. Roles without a case here, such as NotUsed, get no slot from the counters.
    /// </summary>
    void BindField(DataFieldMapping mapping)
    {
      bool countable = false;
      DataFieldUsage usage = mapping.Usage;
      switch(usage)
      {
        case DataFieldUsage.Label:
          mapping.BindingIndex = _counts.labels++;
          countable = true;
          break;
        case DataFieldUsage.YValue:
          mapping.BindingIndex = _counts.yValues++;
          break;
        case DataFieldUsage.XValue:
          mapping.BindingIndex = _counts.xValues++;
          countable = true;
          break;
        case DataFieldUsage.KeyLabel:
          mapping.BindingIndex = _counts.keyLabels++;
          break;
        case DataFieldUsage.FromValue:
          mapping.BindingIndex = _counts.fromValues++;
          break;
      }
      if (countable && !_counts.dateLabels && mapping.PropertyDescriptor != null && DateTimeDataField.SupportsDataType(mapping.PropertyDescriptor.PropertyType))
      {
        _counts.dateLabels = true;
      }
    }

    public static bool IsNullOrEmpty(DataFieldMappingCollection fields)
    {
      // Treats a null collection, a missing list and an empty list alike.
      return fields == null || fields._list == null || fields._list.Count == 0;
    }

    /// <summary>
    /// Exposes the per-role tallies that BindField builds; the internal setter lets code in the
    /// same assembly replace them.
    /// </summary>
    public FieldUsageCount UsageCount
    {
      get { return _counts; }
      internal set { _counts = value; }
    }
    
    #region IEnumerable<DataFieldMapping> Members
    IEnumerator<DataFieldMapping> IEnumerable<DataFieldMapping>.GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    #endregion
    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    #endregion
    #region private data

    List<DataFieldMapping> _list = new List<DataFieldMapping>();
    FieldUsageCount _counts;
    int _seriesCount;

    #endregion
    #region OBSOLETE FillFromFieldMaps

    [Obsolete]
    public void FillFromFieldMaps(DataFieldCollection fields, FieldMapCollection fieldMaps)
    {
      FieldUsage usage;
      FieldMap current;
      DataField field;
      int xCount = 0, yCount = 0; // used for multiple columns

      foreach (object obj in fieldMaps)
      {
        current = (FieldMap)obj;
        field = fields.Find(current.Name);
        if (field != null)
        {
          usage = current.Usage;
          if (usage == default(FieldUsage))
          {
            usage = fieldMaps.GetFieldUsage(Type.GetTypeCode(field.Type));
          }
          switch (usage)
          {
            case FieldUsage.Label:
              FillFirst(field, DataFieldUsage.Label, 0);
              ++xCount;
              break;
            case FieldUsage.Value:
              Fill(field, DataFieldUsage.YValue, yCount++);
              break;
            case FieldUsage.XValue:
              Fill(field, DataFieldUsage.XValue, xCount++);
              break;
            case FieldUsage.KeyLabel:
              FillFirst(field, DataFieldUsage.KeyLabel, 0);
              ++xCount;
              break;
            case FieldUsage.FromValue:
              Fill(field, DataFieldUsage.XValue, yCount);
              break;
          }
        }
      }
    }
    #endregion
    /// <summary>
    /// Orders mappings by ascending binding slot for the sort in FillFromBindings.
    /// </summary>
    static int SortMethod(DataFieldMapping m0, DataFieldMapping m1)
    {
      return m0.BindingIndex.CompareTo(m1.BindingIndex);
    }
  }
}
