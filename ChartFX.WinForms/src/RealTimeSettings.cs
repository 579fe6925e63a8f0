/*
 * Keeps chart data in a fixed-size circular buffer for real-time display. It tracks where the
 * logical first point sits (BufferHead), the size of the current batch, and the scroll offsets for
 * data and labels. Callers bracket each batch with BeginAddData and EndAddData. Begin marks the
 * batch as an append or an insert, grows the point count up to the buffer size and flags the
 * buffer full on overflow. End rotates the head, scrolls or invalidates the plot, clears the batch
 * flags and repaints. Save and Load persist every property through the PropertyManager, with
 * LoopMarker handled as a nested container.
 */
using System;
using System.IO;
using System.ComponentModel;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using RepaintFlags = ChartFX.WinForms.Internal.RepaintFlags;

namespace ChartFX.WinForms
{
  #region RealTimeSettings class

  /// <summary>Represents the settings used to display data in real time.</summary>
  public class RealTimeSettings : SysaVo.WinForms.Internal.IPropertyManagerContainer, SysaVo.WinForms.Internal.IPersistable
  {
    static readonly string[] _properties_;
    /// <summary>
    /// The static constructor runs before any instance exists, so _properties_ is already filled
    /// when this initializer runs. The five indices passed here are exactly the properties that
    /// Save writes without a ShouldSerialize check.
    /// </summary>
    SysaVo.WinForms.Internal.PropertyManager propertyManager = new SysaVo.WinForms.Internal.PropertyManager(_properties_, new int[] { PropertyIndex.BufferHeadIndex, PropertyIndex.AddedPointsIndex, PropertyIndex.DataOffsetIndex, PropertyIndex.LabelOffsetIndex, PropertyIndex.FlagsIndex });

    static RealTimeSettings()
    {
      // Each name's position must equal its constant in PropertyIndex (BufferSize is 0, LoopMarker
      // is 7), because the manager addresses properties by these indices.
      _properties_ = new string[] {
        "BufferSize", "BufferHead", "AddedPoints",
        "DataOffset", "LabelOffset", "Mode",
        "Flags", "LoopMarker"
      };
    }

    /// <summary>
    /// A new collection is built on every call, so it always holds the current loopMarker
    /// reference. That reference is still null if LoopMarker was never read or was reset during
    /// Load.
    /// </summary>
    private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetContainers()
    {
      var containers = new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(1);
      containers.Add(loopMarker, PropertyIndex.LoopMarkerIndex);
      return containers;
    }

    [CLSCompliant(false)]
    protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
    {
      // This manager's own state is written first, and the nested containers follow at level + 1
      // starting from index 0. RestorePropertyManagers reads in this same order, so the two
      // methods must stay in step.
      this.propertyManager.SaveState(savedPropertyManagers, level, index);
      isAnyPropertySet = isAnyPropertyDirty = false;
      this.GetContainers().ResolveNestedProperties(
        ref this.propertyManager,
        savedPropertyManagers, level + 1, 0, reverseOperations,
        ref isAnyPropertySet, ref isAnyPropertyDirty);
    }

    void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
    {
      this.ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
    }

    [CLSCompliant(false)]
    protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
    {
      // The read order mirrors ResolveNestedProperties: own state first, then nested containers
      // one level deeper.
      this.propertyManager.RestoreFromState(savedPropertyManagers, level, index);
      this.GetContainers().RestorePropertyManagers(ref this.propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
    }

    void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
    {
      this.RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
    }

    protected virtual void ResetDirty()
    {
      this.GetContainers().ResetDirty(ref this.propertyManager);
    }

    void IPropertyManagerContainer.ResetDirty()
    {
      this.ResetDirty();
    }

    protected virtual void MakeSetDirty()
    {
      this.GetContainers().MakeSetDirty(ref this.propertyManager);
    }

    void IPropertyManagerContainer.MakeSetDirty()
    {
      this.MakeSetDirty();
    }

    void IPersistable.Save(IPersistWriter writer)
    {
      this.Save(writer);
    }

    [CLSCompliant(false)]
    protected virtual void Save(IPersistWriter writer)
    {
      propertyManager.Save(writer);
      if (propertyManager.ShouldSerialize(writer, PropertyIndex.BufferSizeIndex)) writer.Write("BufferSize", bufferSize);
      writer.Write("BufferHead", BufferHead);
      writer.Write("AddedPoints", AddedPoints);
      writer.Write("DataOffset", DataOffset);
      writer.Write("LabelOffset", LabelOffset);
      if (propertyManager.ShouldSerialize(writer, PropertyIndex.ModeIndex)) writer.WriteEnum("Mode", (ulong)mode, typeof(RealTimeMode));
      writer.WriteEnum("Flags", (ulong)Flags, typeof(ValueMode));
      if (propertyManager.ShouldSerialize(writer, PropertyIndex.LoopMarkerIndex)) writer.WriteObject("LoopMarker", loopMarker, typeof(Line));
    }

    void IPersistable.Load(IPersistReader reader)
    {
      Load(reader);
    }

    [CLSCompliant(false)]
    protected virtual void Load(IPersistReader reader)
    {
      propertyManager.Load(reader);
      // When bit 0 of the reader style is clear, any property missing from the stream is reset to
      // its default. When the bit is set, missing properties keep their current values.
      bool resetMissing = ((int)((IPersistBase)reader).Style & 1) == 0;

      // hasValue is cleared before each property so that a successful read of an earlier property
      // cannot suppress the reset of a later, missing one.
      bool hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.BufferSizeIndex))
      {
        int bufferSizeValue = 0;
        hasValue = reader.Read("BufferSize", ref bufferSizeValue);
        if (hasValue)
          bufferSize = propertyManager.Set<int>(bufferSizeValue, PropertyIndex.BufferSizeIndex);
      }
      if (resetMissing && !hasValue)
        ResetBufferSize();

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.BufferHeadIndex))
      {
        int bufferHeadValue = 0;
        hasValue = reader.Read("BufferHead", ref bufferHeadValue);
        if (hasValue)
          BufferHead = bufferHeadValue;
      }
      if (resetMissing && !hasValue)
        BufferHead = 0;

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.AddedPointsIndex))
      {
        int addedPointsValue = 0;
        hasValue = reader.Read("AddedPoints", ref addedPointsValue);
        if (hasValue)
          AddedPoints = addedPointsValue;
      }
      if (resetMissing && !hasValue)
        AddedPoints = 0;

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.DataOffsetIndex))
      {
        int dataOffsetValue = 0;
        hasValue = reader.Read("DataOffset", ref dataOffsetValue);
        if (hasValue)
          DataOffset = dataOffsetValue;
      }
      if (resetMissing && !hasValue)
        DataOffset = 0;

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.LabelOffsetIndex))
      {
        int labelOffsetValue = 0;
        hasValue = reader.Read("LabelOffset", ref labelOffsetValue);
        if (hasValue)
          LabelOffset = labelOffsetValue;
      }
      if (resetMissing && !hasValue)
        LabelOffset = 0;

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.ModeIndex))
      {
        RealTimeMode modeValue = (RealTimeMode)(int)reader.ReadEnum("Mode", typeof(RealTimeMode), out hasValue);
        if (hasValue)
          mode = propertyManager.Set<RealTimeMode>(modeValue, PropertyIndex.ModeIndex);
      }
      if (resetMissing && !hasValue)
        ResetMode();

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.FlagsIndex))
      {
        ValueMode flagsValue = (ValueMode)(int)reader.ReadEnum("Flags", typeof(ValueMode), out hasValue);
        if (hasValue)
          Flags = flagsValue;
      }
      if (resetMissing && !hasValue)
        Flags = ValueMode.None;

      hasValue = false;
      if (propertyManager.ShouldSerialize(reader, PropertyIndex.LoopMarkerIndex))
      {
        Line line = (Line)reader.ReadObject("LoopMarker", loopMarker, typeof(Line), out hasValue);
        if (hasValue)
          loopMarker = propertyManager.Set<Line>(line, PropertyIndex.LoopMarkerIndex);
      }
      if (resetMissing && !hasValue)
        loopMarker = propertyManager.Reset<Line>(PropertyIndex.LoopMarkerIndex, null);
    }

    #region Nested Types

    private static class PropertyIndex
    {
      public const int BufferSizeIndex = 0, BufferHeadIndex = 1, AddedPointsIndex = 2, DataOffsetIndex = 3, LabelOffsetIndex = 4, ModeIndex = 5, FlagsIndex = 6, LoopMarkerIndex = 7;
    }

    #endregion

    private bool ShouldSerializeBufferSize()
    {
      return propertyManager.IsSet(PropertyIndex.BufferSizeIndex);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never), HiddenAPIAttribute()]
    public void ResetBufferSize()
    {
      // A size of 0 means no limit: BeginAddData never marks the buffer full, and MapPointIndex
      // skips wrapping altogether.
      bufferSize = propertyManager.Reset<int>(PropertyIndex.BufferSizeIndex, 0);
    }

    private bool ShouldSerializeMode()
    {
      return propertyManager.IsSet(PropertyIndex.ModeIndex);
    }

    [HiddenAPIAttribute(), EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void ResetMode()
    {
      // Scroll is the default mode; EndAddData treats only Loop specially.
      mode = propertyManager.Reset<RealTimeMode>(PropertyIndex.ModeIndex, RealTimeMode.Scroll);
    }

    #region Ctors

    public RealTimeSettings()
    {
    }

    /// <summary>
    /// This is the only constructor that attaches data. With the public constructor, Attach must
    /// run before BufferSize is set, LoopMarker is read or a batch is added, because all of these
    /// dereference dataValues or ambient.
    /// </summary>
    internal RealTimeSettings(DataValues dataValues)
    {
      Attach(dataValues);
    }

    #endregion

    #region Properties

    internal int BufferHead
    {
      get
      {
        return bufferHead;
      }
      private set
      {
        bufferHead = value;
      }
    }

    private int AddedPoints
    {
      get
      {
        return addedPoints;
      }
      set
      {
        addedPoints = value;
      }
    }

    internal int DataOffset
    {
      get
      {
        return this.dataOffset;
      }
      private set
      {
        this.dataOffset = value;
      }
    }

    internal int LabelOffset
    {
      get
      {
        return this.labelOffset;
      }
      private set
      {
        this.labelOffset = value;
      }
    }

    private ValueMode Flags
    {
      get
      {
        return this.flags;
      }
      set
      {
        this.flags = value;
      }
    }

    #endregion

    #region Methods

    internal void Attach(DataValues values)
    {
      dataValues = values;
      // The ambient is captured once at attach time; Repaint quietly does nothing while it is
      // null.
      ambient = values.Ambient;
    }

    /// <summary>
    /// Returns the buffer to its unrotated layout by zeroing the head and both offsets. Stored data
    /// is shifted only while an insert batch is open on a buffer that is not yet full. The full
    /// flag is then cleared.
    /// </summary>
    internal void ShiftBufferedData()
    {
      BufferHead = 0;
      LabelOffset = DataOffset = 0;

      if ((Flags & ValueMode.Flag2) != 0 && (Flags & ValueMode.Flag3) == 0)
        dataValues.ShiftData(AddedPoints);
      Flags &= ~ValueMode.Flag3;
    }

    /// <summary>
    /// Maps a logical position to a storage slot. Example: bufferSize 10 and BufferHead 7 give
    /// logical 5 → (5 + 7) % 10 = 2.
    /// </summary>
    internal int GetBufferIndex(int index, bool raw)
    {
      if (raw) return index;
      else return (index + BufferHead) % bufferSize;
    }

    /// <summary>
    /// This is the inverse of GetBufferIndex. Example: slot 2 with head 7 and size 10 gives (2 - 7
    /// + 10) % 10 = 5.
    /// </summary>
    internal int GetLogicalIndex(int index, bool raw)
    {
      // C# % keeps the sign of the dividend, so bufferSize is added first to keep an index below
      // BufferHead wrapping up into range.
      if (raw) return index;
      else return (index - BufferHead + bufferSize) % bufferSize;
    }

    /// <summary>
    /// Translates a point number into a storage slot. Without a buffer it only offsets the point by
    /// the count that existed before the current batch. Otherwise an append to a non-full buffer
    /// counts back from the last point, and an insert into a full buffer counts back from the
    /// buffer end. Example: insert, full, size 10, point 3 → r = 6, and with head 4 that gives slot
    /// 0.
    /// </summary>
    internal int MapPointIndex(int point)
    {
      if (bufferSize == 0)
        return point + pointsBeforeAdd;

      bool full = (Flags & ValueMode.Flag3) != 0;
      int r = 0;
      point %= bufferSize;
      if ((Flags & ValueMode.Flag1) != 0)
      {
        if (full)
          r = point;
        else
          r = dataValues.Points - point - 1;
      }
      else if ((Flags & ValueMode.Flag2) != 0 && full)
      {
        r = bufferSize - point - 1;
        r += r < 0 ? bufferSize : 0;
      }
      else
        r = point;

      return this.GetBufferIndex(r, false);
    }

    internal bool AddingValues
    {
      get
      {
        // Stays true from BeginAddData until EndAddData clears the batch flags.
        return (Flags & (ValueMode.Flag1 | ValueMode.Flag2)) != 0;
      }
    }

    private void Repaint(RepaintFlags repaintFlags)
    {
      if (ambient != null) ((IAmbient)ambient).Repaint(repaintFlags);
    }

    [Obsolete("Fast Scrolling no longer supported.", false)]
    [Browsable(false), DesignerSerializationVisibility(
     DesignerSerializationVisibility.Hidden),
     EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public bool FastScroll
    {
      get
      {
        return this.fastScroll;
      }
      set
      {
        this.fastScroll = value;
      }
    }

    /// <summary>Gets or sets the size of the buffer to use in RealTime mode.</summary>
    /// <remarks>
    /// <para>
    ///  Use the <see cref="BufferSize"/> property to specify the number of data points to be maintained in the buffer.
    /// </para>
    /// </remarks>
    /// <seealso cref="RealTimeSettings"/>
    public int BufferSize
    {
      get
      {
        return bufferSize;
      }
      set
      {
        // The new size is recorded as explicitly set, and then the data is cleared. The series
        // count is kept and the point count is cut to the new size. Example: 80 points resized to
        // 50 leave 50 points; a size of 0 leaves none.
        bufferSize = propertyManager.Set<int>(value, PropertyIndex.BufferSizeIndex);
        int points = dataValues.Series, len = dataValues.Points;
        dataValues.SuspendUpdate();
        dataValues.Clear();
        dataValues.Series = points; dataValues.Points = Math.Min(len, bufferSize);
        dataValues.ResumeUpdate();
        this.Repaint(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll);
      }
    }

    public RealTimeMode Mode
    {
      get
      {
        return mode;
      }
      set
      {
        mode = propertyManager.Set<ChartFX.WinForms.RealTimeMode>(value, PropertyIndex.ModeIndex);
        this.Repaint(RepaintFlags.Invalidate);
      }
    }

    public Line LoopMarker
    {
      get
      {
        // Created lazily on first read, using the attached ambient.
        if (loopMarker == null)
          loopMarker = new Line((IAmbient)ambient, ElementColor.CustomGridLines);
        return loopMarker;
      }
    }

    public bool IsBufferFull
    {
      get
      {
        return (Flags & ValueMode.Flag3) != 0;
      }
    }

    public void BeginAddData(int points, RealTimeAction action)
    {
      // A batch is already open when either action flag is set, so nested calls are rejected.
      if ((Flags & (ValueMode.Flag1 | ValueMode.Flag2)) != 0)
        throw new System.InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
      else
      {
        Flags = Flags |
          ((action == RealTimeAction.Append) ? ValueMode.Flag1 : ValueMode.Flag2);
        // MapPointIndex uses this count when the buffer size is 0.
        this.pointsBeforeAdd = dataValues.Points;
        AddedPoints = points;
        points += pointsBeforeAdd;
        // Example: size 100 with 95 points plus 10 added gives 105, so the full flag is set and
        // the point count is held at 100.
        if (bufferSize != 0 && points > bufferSize)
        {
          Flags |= ValueMode.Flag3;
          points = BufferSize;
        }
        dataValues.Points = points;
        // Updates stay suspended until EndAddData calls ResumeUpdate.
        dataValues.SuspendUpdate();
      }
    }

    public void EndAddData(bool scrollLabels, bool scrollToEnd)
    {
      this.EndAddData(scrollLabels, scrollToEnd, true);
    }

    public void EndAddData(bool scrollLabels, bool scrollToEnd, bool recalculateScale)
    {
      if ((Flags & (ValueMode.Flag1 | ValueMode.Flag2)) == 0)
        throw new System.InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
      else
      {
        bool full = (Flags & ValueMode.Flag3) != 0;
        bool append = (Flags & ValueMode.Flag1) != 0;
        // The head value from before the rotation is kept because Loop mode starts invalidating an
        // append from there.
        int index = BufferHead;
        if (full)
        {
          // An append moves the head forward and an insert moves it back. Adding bufferSize keeps
          // the sum non-negative while AddedPoints ≤ bufferSize. Example: size 10, head 3, 4 added
          // → append gives 7, insert gives (3 + 10 - 4) % 10 = 9.
          if (!append) BufferHead = (index + bufferSize - AddedPoints) % bufferSize;
          else BufferHead = (index + AddedPoints) % bufferSize;
        }
        // When this stays true, EndAddData always does a full invalidate with a scale
        // recalculation. When it is false, recalculateScale decides.
        bool scrollTo = true;
        Axis axis1 = ambient.GlobalAttributes.axisX;
        // A scrollable X axis or a full buffer means the plot is updated by scrolling or by
        // per-point invalidation instead of a plain redraw.
        if (axis1.HasScroll || full)
        {
          scrollTo = false;
          if (mode == RealTimeMode.Loop)
          {
            int scrollWidth = 0;
            // With marker galleries, each invalidated strip is widened by the marker size plus the
            // loop marker width, or by 1 if no loop marker exists.
            if ((ambient.GlobalAttributes.typeProp & GalleryProp.Marker) != 0)
            {
              scrollWidth = ambient.GlobalAttributes.markerSize;
              if (loopMarker != null) scrollWidth += loopMarker.Width;
              else scrollWidth++;
            }
            // Loop mode redraws only the added points in place. It starts at the old head for an
            // append and at the new head for an insert.
            for (int point = append ? index : BufferHead, i = 0; i < AddedPoints; i++)
            {
              ambient.InvalidatePoint(point, ambient.GlobalAttributes.typeProp, true, scrollLabels, scrollWidth);
              point++;
            }
          }
          else if (full)
          {
            if (append)
            {
              // An append raises DataOffset by the batch size and an insert lowers it, matching
              // the scroll direction: positive for an append, negative for an insert.
              DataOffset += AddedPoints;
              // The plot area scrolls by the batch size, in the same direction as the DataOffset
              // change.
              ambient.ScrollPlotArea(AddedPoints, scrollLabels, false);
            }
            else
            {
              DataOffset -= AddedPoints;
              ambient.ScrollPlotArea(-AddedPoints, scrollLabels, false);
            }

            // Labels follow the data offset only when scrolling labels was requested; otherwise
            // LabelOffset keeps its previous value.
            if (scrollLabels)
              LabelOffset = DataOffset;
            if (scrollToEnd)
            {
              // 1 scrolls to the end for an append and 0 to the start for an insert, which is
              // where the new points were added.
              axis1.ScrollPositionPercentage = append ? 1 : 0;
            }
          }
          else if (scrollToEnd)
          {
            axis1.ScrollPositionPercentage = append ? 1 : 0;
            scrollTo = true;
          }
        }

        // Only the batch flags are cleared here; the full flag persists until ShiftBufferedData.
        Flags &= ~(ValueMode.Flag1 | ValueMode.Flag2);
        AddedPoints = 0;
        dataValues.ResumeUpdate();

        if (!scrollTo)
        {
          // When recalculateScale is false on this path, Repaint still runs, but with
          // RepaintFlags.None.
          if (!recalculateScale)
            this.Repaint(RepaintFlags.None);
          else
            this.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataGrid | RepaintFlags.RecalcScale);
        }
        else
          this.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataGrid | RepaintFlags.RecalcScale);
      }
    }

    #endregion

    #region Private

    private int bufferSize;
    /// <summary>
    /// This field and ambient stay null until Attach runs.
    /// </summary>
    private IDataEx dataValues;
    private IDataAmbient ambient;
    private Line loopMarker;
    private RealTimeMode mode;
    /// <summary>
    /// pointsBeforeAdd and addedPoints describe the open batch; EndAddData resets addedPoints to 0.
    /// </summary>
    private int pointsBeforeAdd, bufferHead, addedPoints;
    private int dataOffset, labelOffset;
    private ValueMode flags;
    private bool fastScroll;

    #endregion
  }
  #endregion
}
