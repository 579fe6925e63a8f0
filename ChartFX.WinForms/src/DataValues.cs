/*
 * Holds a chart's series-by-point data in three parallel arrays (Y, X and YFrom) and keeps their
 * counts, allocation and pending-change state in one flag word. Edits made through the Series and
 * Points setters, the indexer or an array's AdjustSize only set flags and request repaints.
 * CommitChanges later resizes the arrays, notifies the ambient, trims spare space and recalculates
 * axis scales. Compaction builds a second DataValues whose points each merge a group of this one's
 * points; the two are linked through sourceData and compactedData, and the ambient's SetData
 * installs the result. The class also persists counts and arrays, exports tab-separated text, sums
 * totals for scaling, and loads random or file data while no real data is set.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal;


namespace ChartFX.WinForms
{
	/// <summary>
	/// Provides values and allows manipulation of them
	/// </summary>
	/// <remarks>
	/// <para>In Chart FX individual data points are represented by three types of data: Y values, X values and YFrom values.</para>
	/// <para>Y values represent the individual values of the points in each series, while X values can be used to map Y values at specific X axis values.</para>
	/// <para>You can access the Y values through the <see cref="DataValues.Y"/> property and the <see cref="DataValues.this"/> indexer. X values are accessed through the <see cref="DataValues.X"/> property.</para>
	/// <para>HLOC series use an additional data array called 'YFrom'. This array is typically used to store the lower value of a range, while Y normally stores the higher value. Other series may also access this array.</para>
	/// <para>Operations on <see cref="DataValues"/> may fail with an exception if you specify invalid arguments or modify the value arrays directly. Avoid such operations as they may put the chart into a state where
	/// the data values will not be correctly rendered or accessed.</para>
	/// </remarks>
	public sealed class DataValues : IPropertyManagerContainer, IPersistable, IDataEx
	{
		/// <summary>
		/// Running positive and negative sums for one Y axis at one point, used by RecalculateScale
		/// when series are stacked.
		/// </summary>
		private class StackedTotals
		{
			public double NegativeSum;
			public double PositiveSum;

			public StackedTotals()
			{
			}
		}

		/// <summary>
		/// Series count that GenerateRandomData falls back to when neither the caller nor the
		/// current data gives one.
		/// </summary>
		internal const int MinSeriesCount = 3;

		/// <summary>
		/// Point count that GenerateRandomData falls back to when neither the caller nor the
		/// current data gives one.
		/// </summary>
		internal const int DefaultBufferSize = 10;

		/// <summary>
		/// Property indices for propertyManager; each one is the position of its name in
		/// propertyNames.
		/// </summary>
		private const int FlagsProperty = 0;
		private const int PointsProperty = 1;
		private const int SeriesProperty = 2;
		private const int PointsAllocatedProperty = 3;
		private const int SeriesAllocatedProperty = 4;
		private const int XProperty = 5;
		private const int YProperty = 6;
		private const int YFromProperty = 7;
		private const int RealTimeProperty = 8;
		private const int CompactedByProperty = 9;

		private static readonly string[] propertyNames = new string[]{"Flags", "Points", "Series", "PointsAllocated", "SeriesAllocated", "X", "Y", "YFrom", "RealTime", "CompactedBy"};

		/// <summary>
		/// Tracks which properties are set or dirty, so Load, Save and the nested-container calls
		/// can decide what to read or write.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(propertyNames, new int[]{0, 1, 2, 3, 4, 5, 6, 7});

		private ChartFX.WinForms.Internal.IDataAmbient ambient;

		private PaintFlags flags;

		private int pointCount;

		private int seriesCount;

		private int pointsAllocated;

		private int seriesAllocated;

		/// <summary>
		/// Unit of point allocation for GrowAllocation and TrimAllocation, fixed at 128 by the
		/// constructor.
		/// </summary>
		private int allocationBlock;

		private string randomDataFile;

		private ChartFX.WinForms.Internal.DataArray yValues;

		private ChartFX.WinForms.Internal.DataArray yFromValues;

		private ChartFX.WinForms.Internal.DataArray xValues;

		private RealTimeSettings realTime;

		/// <summary>
		/// Step of the last compaction; zero means not compacted, and the value only counts once
		/// propertyManager marks CompactedByProperty as set.
		/// </summary>
		private double compactedBy;

		/// <summary>
		/// Set when CompactedBy changes or a compacted source is edited; CommitChanges then runs
		/// Compact instead of a normal commit.
		/// </summary>
		private bool compactPending;

		/// <summary>
		/// On a compacted copy, the original data it was built from; null on the original itself.
		/// </summary>
		private DataValues sourceData;

		/// <summary>
		/// On the original, the compacted copy that is currently installed in the ambient.
		/// </summary>
		private DataValues compactedData;

		/// <summary>
		/// Nesting depth of SuspendUpdate calls; while it is above zero, Repaint3 and ScaleChanged
		/// do nothing.
		/// </summary>
		private int suspendCount;


		internal DataValues(ChartFX.WinForms.Internal.IDataAmbient ambient)
		{
			this.ambient = ambient;
			allocationBlock = 128;
			// Only the X array is built with true as its second argument; Y and YFrom get false.
			yValues = new DataArray(this, false);
			xValues = new DataArray(this, true);
			yFromValues = new DataArray(this, false);
			realTime = new RealTimeSettings(this);
			flags = PaintFlags.Flag13;
		}

		/// <summary>
		/// Registers realTime as the one nested container, at index RealTimeProperty, so that save,
		/// restore, reset and dirty marking pass through to it.
		/// </summary>
		private PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection col = new PropertyManager.ContainerCollection(1);
			col.Add(realTime, RealTimeProperty);
			return col;
		}


		/// <summary>
		/// Writes this object's property state at the given level, then has the nested containers
		/// write theirs one level deeper, starting at index 0.
		/// </summary>
		private void ResolveNestedPropertiesCore(BinaryWriter writer, int level, int index, bool all, out bool dirty, out bool nestedDirty)
		{
			propertyManager.SaveState(writer, level, index);

			dirty = nestedDirty = false;

			this.GetContainers().ResolveNestedProperties(ref propertyManager, writer, level + 1, 0, all, ref dirty, ref nestedDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int level, int index, bool all, out bool dirty, out bool nestedDirty)
		{
			this.ResolveNestedPropertiesCore(writer, level, index, all, out dirty, out nestedDirty);
		}

		/// <summary>
		/// Reads state back in the same order ResolveNestedPropertiesCore wrote it: first this
		/// level, then the nested containers at level + 1.
		/// </summary>
		private void RestorePropertyManagersCore(BinaryReader reader, int level, int index, bool all)
		{
			propertyManager.RestoreFromState(reader, level, index);

			// call RestorePropertyManagers on all containers
			this.GetContainers().RestorePropertyManagers(ref propertyManager, reader, level + 1, 0, all);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int level, int index, bool all)
		{
			this.RestorePropertyManagersCore(reader, level, index, all);
		}

		private void ResetDirtyCore()
		{
			this.GetContainers().ResetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			this.ResetDirtyCore();
		}

		private void MakeSetDirtyCore()
		{
			this.GetContainers().MakeSetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			this.MakeSetDirtyCore();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			this.SaveCore(writer);
		}

		/// <summary>
		/// Writes counts and allocation sizes every time. Flags and the three arrays are written
		/// only when the writer style lacks the None bit, and the arrays also need real data.
		/// RealTime and CompactedBy are written only when propertyManager says they should be
		/// serialized.
		/// </summary>
		private void SaveCore(IPersistWriter writer)
		{
			bool gallery;

			propertyManager.Save(writer);

			gallery = (writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;

			if (!gallery)
				writer.WriteEnum("Flags", (ulong)(int)flags, typeof(PaintFlags));

			writer.Write("Points", pointCount);
			writer.Write("Series", seriesCount);
			writer.Write("PointsAllocated", pointsAllocated);
			writer.Write("SeriesAllocated", seriesAllocated);

			if (!gallery && HasRealData)
			{
				writer.WriteObject("X", xValues, typeof(DataArray));
				writer.WriteObject("Y", yValues, typeof(DataArray));
				writer.WriteObject("YFrom", yFromValues, typeof(DataArray));
			}

			if (propertyManager.ShouldSerialize(writer, RealTimeProperty))
				writer.WriteObject("RealTime", realTime, typeof(RealTimeSettings));

			if (propertyManager.ShouldSerialize(writer, CompactedByProperty))
				writer.Write("CompactedBy", compactedBy);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			this.LoadCore(reader);
		}

		/// <summary>
		/// Each property is read only if propertyManager says it was serialized. When it is missing
		/// and the reader style lacks KeepOldValues, it is reset to its default instead of keeping
		/// the old value. An array that ends up reset becomes null here, and CompleteLoad recreates
		/// it.
		/// </summary>
		private void LoadCore(IPersistReader reader)
		{
			bool gallery;
			bool resetMissing;
			bool read;

			propertyManager.Load(reader);

			gallery = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			resetMissing = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;

			if (!gallery)
			{
				read = false;
				if (propertyManager.ShouldSerialize(reader, FlagsProperty))
				{
					PaintFlags loadedFlags = (PaintFlags)(int)reader.ReadEnum("Flags", typeof(PaintFlags), out read);
					if (read)
						flags = loadedFlags;
				}
				if (resetMissing && !read)
					this.ResetFlags();
			}

			read = false;
			if (propertyManager.ShouldSerialize(reader, PointsProperty))
			{
				int loadedPoints = 0;
				read = reader.Read("Points", ref loadedPoints);
				if (read)
					pointCount = loadedPoints;
			}
			if (resetMissing && !read)
				pointCount = 0;

			read = false;
			if (propertyManager.ShouldSerialize(reader, SeriesProperty))
			{
				int loadedSeries = 0;
				read = reader.Read("Series", ref loadedSeries);
				if (read)
					seriesCount = loadedSeries;
			}
			if (resetMissing && !read)
				seriesCount = 0;

			read = false;
			if (propertyManager.ShouldSerialize(reader, PointsAllocatedProperty))
			{
				int loadedPointsAllocated = 0;
				read = reader.Read("PointsAllocated", ref loadedPointsAllocated);
				if (read)
					pointsAllocated = loadedPointsAllocated;
			}
			if (resetMissing && !read)
				pointsAllocated = 0;

			read = false;
			if (propertyManager.ShouldSerialize(reader, SeriesAllocatedProperty))
			{
				int loadedSeriesAllocated = 0;
				read = reader.Read("SeriesAllocated", ref loadedSeriesAllocated);
				if (read)
					seriesAllocated = loadedSeriesAllocated;
			}
			if (resetMissing && !read)
				seriesAllocated = 0;

			if (!gallery)
			{
				read = false;
				// HasRealData reflects the flags already loaded above, so arrays are read only if
				// the saved flags marked the data as real.
				if (propertyManager.ShouldSerialize(reader, XProperty) && HasRealData)
				{
					DataArray loadedX = (DataArray)reader.ReadObject("X", xValues, typeof(DataArray), out read);
					if (read)
						xValues = loadedX;
				}
				if (resetMissing && !read)
					xValues = null;

				read = false;
				if (propertyManager.ShouldSerialize(reader, YProperty) && HasRealData)
				{
					DataArray loadedY = (DataArray)reader.ReadObject("Y", yValues, typeof(DataArray), out read);
					if (read)
						yValues = loadedY;
				}
				if (resetMissing && !read)
					yValues = null;

				read = false;
				if (propertyManager.ShouldSerialize(reader, YFromProperty) && HasRealData)
				{
					DataArray loadedYFrom = (DataArray)reader.ReadObject("YFrom", yFromValues, typeof(DataArray), out read);
					if (read)
						yFromValues = loadedYFrom;
				}
				if (resetMissing && !read)
					yFromValues = null;
			}

			read = false;
			if (propertyManager.ShouldSerialize(reader, RealTimeProperty))
			{
				RealTimeSettings loadedRealTime = (RealTimeSettings)reader.ReadObject("RealTime", realTime, typeof(RealTimeSettings), out read);
				if (read)
					realTime = propertyManager.Set<RealTimeSettings>(loadedRealTime, RealTimeProperty);
			}
			if (resetMissing && !read)
				realTime = propertyManager.Reset<RealTimeSettings>(RealTimeProperty, null);

			read = false;
			if (propertyManager.ShouldSerialize(reader, CompactedByProperty))
			{
				double loadedCompactedBy = 0d;
				read = reader.Read("CompactedBy", ref loadedCompactedBy);
				if (read)
					compactedBy = propertyManager.Set<double>(loadedCompactedBy, CompactedByProperty);
			}
			if (resetMissing && !read)
				this.ResetCompactedBy();

			this.CompleteLoad(reader);
		}

		/// <summary>
		/// Without real data, Flag1 is cleared so that RandomIfNeeded can fill the chart again. Any
		/// array or settings object left null by LoadCore is recreated empty, so later code can use
		/// them without null checks.
		/// </summary>
		private void CompleteLoad(IPersistReader reader)
		{
			if (!HasRealData)
				flags &= ~PaintFlags.Flag1;

			flags &= ~PaintFlags.Flag6;

			if (yValues == null)
				yValues = new DataArray(this, false);
			if (xValues == null)
				xValues = new DataArray(this, true);
			if (yFromValues == null)
				yFromValues = new DataArray(this, false);
			if (realTime == null)
				realTime = new RealTimeSettings(this);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFlags()
		{
			flags = PaintFlags.None;
		}

		internal bool ShouldSerializeCompactedBy()
		{
			return propertyManager.IsSet(CompactedByProperty);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetCompactedBy()
		{
			compactedBy = propertyManager.Reset<double>(CompactedByProperty, 0d);
		}

		/// <summary>
		/// The copy shares only the ambient and masked flag bits; its arrays are new and empty.
		/// Flag1 and Flag2 are set so it counts as real data and RandomIfNeeded will not overwrite
		/// it.
		/// </summary>
		internal DataValues Clone()
		{
			DataValues clone = new DataValues(ambient);
			clone.flags = PaintFlags.Flag1 | PaintFlags.Flag2 | (flags & PaintFlags.AllMask);
			return clone;
		}

		/// <summary>
		/// Repaints are dropped, not queued, while updates are suspended.
		/// </summary>
		internal void Repaint3(RepaintFlags repaintFlags)
		{
			if (suspendCount == 0)
				((IAmbient)ambient).Repaint(repaintFlags);
		}

		internal ChartFX.WinForms.Internal.IDataAmbient Ambient
		{
			get { return ambient; }
		}

		internal string RandomDataFile
		{
			get { return randomDataFile; }
			// In design mode, clearing Flag1 and Flag2 makes the data no longer real, so
			// RandomIfNeeded can load from the new file when Flag5 is not set.
			set
			{
				randomDataFile = value;
				if (Ambient.DesignMode)
				{
					flags &= ~(PaintFlags.Flag1 | PaintFlags.Flag2);
					this.Repaint3(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll);
				}
			}
		}

		/// <summary>
		/// Flag2 marks data set by the application (Series/Points setters or AdjustSize) rather
		/// than random or file data.
		/// </summary>
		internal bool HasRealData
		{
			get { return (flags & PaintFlags.Flag2) != 0; }
		}

		private PaintFlags Flags
		{
			get { return flags; }
		}

		/// <summary>
		/// Unless forced, does nothing once real data is present. The Series and Points setters set
		/// Flag2, so it is cleared again afterward: counts set this way do not make the data real.
		/// Zero or negative counts leave the current value unchanged.
		/// </summary>
		internal void SetCounts(int newSeries, int newPoints, bool force)
		{
			if (!force && (flags & PaintFlags.Flag2) != 0)
				return;

			// Flag6 lets RandomIfNeeded generate data for these counts even when not forced.
			flags |= PaintFlags.Flag6;

			if (newSeries > 0)
				Series = newSeries;

			if (newPoints > 0)
				Points = newPoints;

			flags &= ~PaintFlags.Flag2;
			ambient.ScaleInfo.m_pendingUpdates &= ~(RepaintFlags)0x4000;
			this.Repaint3(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll);
		}

		internal RealTimeSettings RealTime
		{
			get { return realTime; }
		}

		/// <summary>
		/// Writes tab-separated text: an optional header row of series names, then one row per
		/// point. Each row holds an optional label, then for each series an optional formatted X
		/// and the formatted Y. Hidden values leave an empty cell but keep their tab. Numbers use
		/// each series' own axis format. The writer is flushed but not disposed, so the stream
		/// stays open for the caller.
		/// </summary>
		internal void ExportToStream(Stream stream, Encoding encoding, bool includeX)
		{
			TextWriter writer = new StreamWriter(stream, encoding);
			ILabelCollection seriesLegend = ambient.GetSeriesLegend(this);
			ILabelCollection valuesLegend = ambient.GetValuesLegend(this, false);

			bool hasSeriesNames = seriesLegend != null && seriesLegend.Count != 0;
			bool hasLabels = valuesLegend != null && valuesLegend.Count != 0;
			bool exportX = includeX && xValues.HasData;

			if (hasSeriesNames)
			{
				// The label column gets a header cell, either the X axis label binding's display
				// name or left empty, so the series names line up over their columns.
				if (hasLabels)
				{
					AxisX chartAxisX = ((Chart)ambient).AxisX;
					if (chartAxisX.Bindings.Label != null)
						writer.Write(chartAxisX.Bindings.Label.DisplayName);
					writer.Write('\t');
				}

				for (int i = 0; i < seriesCount; i++)
				{
					string seriesName = GetExportSeriesName(seriesLegend, i);
					if (exportX)
					{
						writer.Write(seriesName + " X");
						writer.Write('\t');
					}
					writer.Write(seriesName);
					if (i + 1 < seriesCount)
						writer.Write('\t');
				}
				writer.WriteLine();
			}

			for (int point = 0; point < pointCount; point++)
			{
				if (hasLabels)
				{
					writer.Write(valuesLegend[point]);
					writer.Write('\t');
				}

				for (int s = 0; s < seriesCount; s++)
				{
					AxisX axisX;
					AxisY axisY;
					ambient.GetSeriesAxes(s, out axisX, out axisY);

					if (exportX)
					{
						double x = (double)xValues[s, point];
						if (!DataUnit.IsValueHidden(x))
							writer.Write(axisX.GetEffectiveFormat().FormatNumber(x));
						writer.Write('\t');
					}

					double y = (double)yValues[s, point];
					if (!DataUnit.IsValueHidden(y))
						writer.Write(axisY.GetEffectiveFormat().FormatNumber(y));

					if (s + 1 < seriesCount)
						writer.Write('\t');
				}
				writer.WriteLine();
			}

			writer.Flush();
		}

		/// <summary>
		/// The header name of a series: its text, or the legend's "Series n" when it has none (an
		/// empty name would make the header row read back as a label column).
		/// </summary>
		private string GetExportSeriesName(ILabelCollection seriesLegend, int index)
		{
			// For example, the unnamed third series (index 2) exports as "Series 3" when the
			// string table has no mask.
			string name = seriesLegend[index];
			if (!string.IsNullOrEmpty(name))
				return name;
			IStringAmbient strings = ambient as IStringAmbient;
			string mask = strings != null ? strings.GetStringFromTable("LegMask.Series") : null;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, mask ?? "Series {0}", index + 1);
		}

		/// <summary>
		/// Grows counts and allocation to at least the given sizes; it never shrinks. Series are
		/// allocated exactly. Points round up to blocks: without aggressive allocation, 130 points
		/// give (130/128 + 1) * 128 = 256, and 128 points also give 256. With aggressive
		/// allocation, 100 points give 128, and 300 points double from 128 to 256 to 512. Arrays
		/// are resized only if the allocation changed.
		/// </summary>
		private void GrowAllocation(int newSeries, int newPoints)
		{
			bool resize = false;

			if (newSeries > seriesCount)
			{
				seriesCount = seriesAllocated = newSeries;
				flags |= PaintFlags.Flag9;
				resize = true;
			}

			if (newPoints > pointCount)
			{
				if (newPoints > pointsAllocated)
				{
					if (AggressiveAllocation)
					{
						if (newPoints <= allocationBlock)
							pointsAllocated = allocationBlock;
						else
						{
							pointsAllocated = Math.Max(pointsAllocated, allocationBlock);
							while (pointsAllocated < newPoints)
								pointsAllocated *= 2;
						}
					}
					else
						pointsAllocated = (newPoints / allocationBlock + 1) * allocationBlock;

					resize = true;
				}

				pointCount = newPoints;
				flags |= PaintFlags.Flag9;
			}

			if (resize)
				this.ResizeArrays();
		}

		/// <summary>
		/// Shrinks the allocation to the exact counts once at least one block (128 points) is
		/// unused. Real-time buffers keep their size.
		/// </summary>
		private void TrimAllocation()
		{
			if (HasRealTimeBuffer)
				return;

			if (pointsAllocated - pointCount < allocationBlock)
				return;

			pointsAllocated = pointCount;
			seriesAllocated = seriesCount;
			this.ResizeArrays();
		}

		/// <summary>
		/// Only arrays that already hold data are resized, so an unused X or YFrom array stays
		/// empty. InitializeHidden decides how new slots start. Buffered real-time data is shifted
		/// afterward to match the new layout.
		/// </summary>
		private void ResizeArrays()
		{
			bool initializeHidden = InitializeHidden;

			if (yValues.HasData)
				yValues.SetSize(seriesAllocated, pointsAllocated, initializeHidden);

			if (xValues.HasData)
				xValues.SetSize(seriesAllocated, pointsAllocated, initializeHidden);

			if (yFromValues.HasData)
				yFromValues.SetSize(seriesAllocated, pointsAllocated, initializeHidden);

			realTime.ShiftBufferedData();
		}

		private bool HasRealTimeBuffer
		{
			get { return realTime.BufferSize != 0; }
		}

		private bool HasRealTimeLoop
		{
			get { return realTime.Mode == RealTimeMode.Loop; }
		}

		/// <summary>
		/// With a real-time buffer, maps a logical point to its slot in the ring buffer; otherwise
		/// the point is its own index.
		/// </summary>
		private int GetBufferIndex(int point, bool loop)
		{
			if (HasRealTimeBuffer)
				return realTime.GetBufferIndex(point, loop);
			return point;
		}

		private int PointsAllocated
		{
			get { return pointsAllocated; }
		}

		private int SeriesAllocated
		{
			get { return seriesAllocated; }
		}

		/// <summary>
		/// A count of zero or less falls back to the current count, or else to MinSeriesCount or
		/// DefaultBufferSize. With no file set, random values are generated; otherwise the file is
		/// read as text.
		/// </summary>
		private void GenerateRandomData(int newSeries, int newPoints)
		{
			IDataProvider provider;

			if (newSeries <= 0)
				newSeries = seriesCount > 0 ? seriesCount : MinSeriesCount;

			if (newPoints <= 0)
				newPoints = pointCount > 0 ? pointCount : DefaultBufferSize;

			if (string.IsNullOrEmpty(randomDataFile))
				provider = new RandomDataProvider(ambient, newSeries, newPoints, ambient.DataProvider);
			else
				provider = new TextProvider(randomDataFile);

			try
			{
				ambient.ReadFromDataProvider(provider);
			}
			catch (DirectoryNotFoundException)
			{
			}
			catch (FileNotFoundException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (System.Security.SecurityException)
			{
			}

			// Generated data is never marked as real, so a later SetCounts or RandomIfNeeded can
			// replace it.
			flags &= ~PaintFlags.Flag2;
		}

		ILabelCollection IData.GetSeriesLegend()
		{
			return ambient.GetSeriesLegend(this);
		}

		ILabelCollection IData.GetValuesLegend(bool all)
		{
			return ambient.GetValuesLegend(this, all);
		}

		int IData.GetPointIndex(int point)
		{
			return this.GetBufferIndex(point, HasRealTimeLoop);
		}

		int IData.GetPointIndexFromOffset(int offset)
		{
			if (realTime.AddingValues || HasRealTimeBuffer)
				return realTime.MapPointIndex(offset);
			return offset;
		}

		int IData.GetIndexFromPoint(int point)
		{
			if (HasRealTimeBuffer)
				return realTime.GetLogicalIndex(point, HasRealTimeLoop);
			return point;
		}

		/// <summary>
		/// Hidden values count as zero via ValueOrZero. Returns the sum of magnitudes: values 5, -3
		/// and 2 give positive 7, negative -3 and a result of 10.
		/// </summary>
		double IData.GetPointTotal(int point, out double positive, out double negative)
		{
			positive = negative = 0d;

			for (int s = 0; s < seriesCount; s++)
			{
				double value = DataUnit.ValueOrZero((double)yValues[s, point]);
				if (value > 0d)
					positive += value;
				else
					negative += value;
			}

			return positive - negative;
		}

		/// <summary>
		/// Index -1 covers every series. Each series' points are summed into positive and negative
		/// parts. max is the largest positive part, min the smallest negative part, and the result
		/// the widest positive-minus-negative span. Series sums 6/-1 and 2/-4 give max 6, min -4
		/// and result 7.
		/// </summary>
		double IData.GetSeriesTotal(int seriesIndex, out double max, out double min)
		{
			int first;
			int last;

			if (seriesIndex == -1)
			{
				first = 0;
				last = seriesCount - 1;
			}
			else
				first = last = seriesIndex;

			double maxTotal = 0d;
			max = min = 0d;

			for (int s = first; s <= last; s++)
			{
				double positive = 0d;
				double negative = 0d;

				for (int point = 0; point < pointCount; point++)
				{
					double value = DataUnit.ValueOrZero((double)yValues[s, point]);
					if (value > 0d)
						positive += value;
					else
						negative += value;
				}

				max = Math.Max(max, positive);
				min = Math.Min(min, negative);
				maxTotal = Math.Max(maxTotal, positive - negative);
			}

			return maxTotal;
		}

		/// <summary>
		/// A point is hidden if its Y is hidden, or its X when the X array holds data.
		/// </summary>
		bool IData.IsHidden(int series, int point)
		{
			if (DataUnit.IsValueHidden((double)yValues[series, point]))
				return true;

			if (!xValues.HasData)
				return false;

			return DataUnit.IsValueHidden((double)xValues[series, point]);
		}

		void IData.SuspendUpdate()
		{
			suspendCount++;
		}

		void IData.ResumeUpdate()
		{
			suspendCount--;
		}

		/// <summary>
		/// Entered when an element is written at a series/point index. The data becomes real
		/// (Flag1, Flag2) with a commit pending (Flag8). Flag5 and Flag6 are cleared so random data
		/// is not generated over it.
		/// </summary>
		void IDataEx.AdjustSize(IDataElementEx element, int series, int point)
		{
			flags |= PaintFlags.Flag1 | PaintFlags.Flag2 | PaintFlags.Flag8;
			flags &= ~(PaintFlags.Flag5 | PaintFlags.Flag6);
			this.AdjustElementSize(element, series, point);
		}

		/// <summary>
		/// If the Series or Points setter changed a count (Flag3/Flag4), the allocation first snaps
		/// to the exact counts or the real-time buffer size. An index past the current counts grows
		/// the allocation, unless a buffer is in use. The written element is always sized before
		/// any other array, and a compacted copy is marked for rebuild.
		/// </summary>
		private void AdjustElementSize(IDataElementEx element, int series, int point)
		{
			bool resizeAll = false;
			bool sizeChanged = false;

			if ((flags & (PaintFlags.Flag3 | PaintFlags.Flag4)) != 0)
			{
				if (HasRealTimeBuffer)
					pointsAllocated = realTime.BufferSize;
				else
					pointsAllocated = pointCount;

				seriesAllocated = seriesCount;
				flags |= PaintFlags.Flag9;
				flags &= ~(PaintFlags.Flag3 | PaintFlags.Flag4);
				resizeAll = true;
				sizeChanged = true;
			}

			if (!HasRealTimeBuffer && (series >= seriesCount || point >= pointCount))
			{
				this.GrowAllocation(series + 1, point + 1);
				// GrowAllocation resizes the other arrays itself when the allocation changed, so
				// the broader resize is skipped.
				resizeAll = false;
				sizeChanged = true;
			}

			element.SetSize(seriesAllocated, pointsAllocated, InitializeHidden);

			if (resizeAll)
				this.ResizeArrays();

			if (sizeChanged)
				this.Repaint3(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.DataGrid);
			else
				this.Repaint3(RepaintFlags.Invalidate | RepaintFlags.DataGrid);

			if (Compacted)
				compactPending = true;
		}

		void IDataEx.ScaleChanged()
		{
			if (suspendCount != 0)
				return;

			flags |= PaintFlags.Flag7;
			// The commit that recalculates the scale runs with the next layout, so one is asked
			// for (the chart lays out again before it next paints or measures).
			this.Repaint3(RepaintFlags.RecalcLayout);
		}

		int IData.RealTimeDataOffset
		{
			get { return realTime.DataOffset; }
		}

		int IData.RealTimeLabelOffset
		{
			get { return realTime.LabelOffset; }
		}

		int IData.RealTimeHeadPosition
		{
			get { return realTime.BufferHead; }
		}

		/// <summary>
		/// Generates when Flag1 and Flag5 are both clear. It also generates when no real data
		/// exists (Flag2 clear) and either SetCounts asked for data (Flag6) or the caller forces
		/// it. Returns whether data was generated.
		/// </summary>
		bool IDataEx.RandomIfNeeded(bool force)
		{
			bool generate = (flags & (PaintFlags.Flag1 | PaintFlags.Flag5)) == 0
				|| ((flags & PaintFlags.Flag2) == 0 && ((flags & PaintFlags.Flag6) != 0 || force));

			if (!generate)
				return false;

			flags &= ~PaintFlags.Flag6;
			flags |= PaintFlags.Flag1;
			this.GenerateRandomData(seriesCount, pointCount);
			return true;
		}

		void IDataEx.ReorderSeries(int[] order)
		{
			yValues.ReorderSeries(order);
			xValues.ReorderSeries(order);
			yFromValues.ReorderSeries(order);
		}

		void IDataEx.ShiftData(int count)
		{
			yValues.ShiftData(count);
			xValues.ShiftData(count);
			yFromValues.ShiftData(count);
		}

		IDataEx IDataEx.CompactedData
		{
			get { return compactedData; }
		}

		IDataElement IData.Y
		{
			get { return yValues; }
		}

		IDataElement IData.X
		{
			get { return xValues; }
		}

		IDataElement IData.YFrom
		{
			get { return yFromValues; }
		}

		/// <summary>
		/// Changing the count only sets Flag3 and Flag8; arrays are resized at CommitChanges. Flag2
		/// is set even when the value is unchanged, so any assignment marks the data as real.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Series
		{
			get { return seriesCount; }
			set
			{
				if (seriesCount != value)
				{
					seriesCount = value;
					flags |= PaintFlags.Flag3 | PaintFlags.Flag8;
					this.Repaint3(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout);
				}
				flags |= PaintFlags.Flag2;
			}
		}

		/// <summary>
		/// Same pattern as Series: Flag4 defers the resize to CommitChanges, and any assignment
		/// marks the data as real.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Points
		{
			get { return pointCount; }
			set
			{
				if (pointCount != value)
				{
					pointCount = value;
					flags |= PaintFlags.Flag4 | PaintFlags.Flag8;
					this.Repaint3(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout);
				}
				flags |= PaintFlags.Flag2;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray Y
		{
			get { return yValues; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IDataArray X
		{
			get { return xValues; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray YFrom
		{
			get { return yFromValues; }
		}

		/// <summary>
		/// The indexer reads and writes only the Y array.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DataUnit this[int series, int point]
		{
			get { return yValues[series, point]; }
			set { yValues[series, point] = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IList<string> Labels
		{
			get { return (IList<string>)ambient.GetValuesLegend(this, false); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool InitializeHidden
		{
			get { return (flags & PaintFlags.Flag10) != 0; }
			set
			{
				if (value)
					flags |= PaintFlags.Flag10;
				else
					flags &= ~PaintFlags.Flag10;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InterpolateHidden
		{
			get { return (flags & PaintFlags.Flag12) != 0; }
			set
			{
				if (value)
					flags |= PaintFlags.Flag12;
				else
					flags &= ~PaintFlags.Flag12;

				this.Repaint3(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Chooses the doubling growth in GrowAllocation over the fixed-block rounding.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool AggressiveAllocation
		{
			get { return (flags & PaintFlags.Flag11) != 0; }
			set
			{
				if (value)
					flags |= PaintFlags.Flag11;
				else
					flags &= ~PaintFlags.Flag11;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Compacted
		{
			// True only when CompactedBy has been set through propertyManager and its step is
			// nonzero.
			get
			{
				if (propertyManager.IsSet(CompactedByProperty))
					return compactedBy != 0d;
				return false;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DataUnit CompactedBy
		{
			get { return (DataUnit)compactedBy; }
			// Compaction is deferred: the pending flags make the next CommitChanges call Compact.
			set
			{
				compactedBy = propertyManager.Set<double>((double)value, CompactedByProperty);
				compactPending = true;
				flags |= PaintFlags.Flag8;
				this.Repaint3(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Returns false when no change is pending (Flag8 clear). A pending compaction takes the
		/// place of the whole commit. Otherwise counts set through the setters are applied, a size
		/// change is reported and spare space trimmed, the scale is recalculated if requested, and
		/// DataChanged is always raised.
		/// </summary>
		public bool CommitChanges()
		{
			if ((flags & PaintFlags.Flag8) == 0)
				return false;

			if (compactPending)
			{
				Compact((DataUnit)compactedBy);
				return true;
			}

			bool structureChanged = (flags & (PaintFlags.Flag3 | PaintFlags.Flag4 | PaintFlags.Flag9)) != 0;

			// Sizing the Y array at the last valid index applies the counts from the setters to
			// every array.
			if ((flags & (PaintFlags.Flag3 | PaintFlags.Flag4)) != 0)
				this.AdjustElementSize(yValues, seriesCount - 1, pointCount - 1);

			flags &= ~PaintFlags.Flag8;

			if (structureChanged)
			{
				flags &= ~PaintFlags.Flag9;
				ambient.DataSizeChanged(this);
				this.TrimAllocation();
			}

			if ((flags & PaintFlags.Flag7) != 0)
				RecalculateScale();

			ambient.DataChanged(this);
			return true;
		}

		/// <summary>
		/// Called on the original (sourceData null), it clones itself, links the clone back,
		/// compacts the clone and installs it as the chart's data. Called on the clone, it rebuilds
		/// its points from the source in groups whose widths come from the X axis scale calculator
		/// for the given step. A step of zero undoes compaction.
		/// </summary>
		public void Compact(DataUnit step)
		{
			if (step == (DataUnit)0d)
			{
				UndoCompact();
				return;
			}

			compactedBy = propertyManager.Set<double>((double)step, CompactedByProperty);
			compactPending = false;

			if (sourceData == null)
			{
				ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				compactedData = this.Clone();
				compactedData.sourceData = this;
				compactedData.Compact(step);
				ambient.SetData(compactedData);
				ambient.DataChanged(this);
				return;
			}

			int sourcePoints = sourceData.Points;
			DataArray sourceX = sourceData.xValues;
			AxisX axisX = ambient.GlobalAttributes.axisX;

			// Groups start at the first X value when X data exists, else at the X axis minimum; a
			// start of double.MaxValue is replaced by 0.
			double start = sourceX.HasData ? ((IDataElement)sourceX)[0, 0] : (double)axisX.Min;
			if (start == double.MaxValue)
				start = 0d;

			double end = start + sourcePoints;
			bool labelFlag = false;
			double tickState = 0d;
			IScaleCalculator calculator = axisX.CreateScale(Ambient.ScaleInfo, (IData)sourceData);
			double labelState = -1d;
			double stepSize = calculator.GetLabelOffset(start, start, (double)step, axisX.Scale, ref labelFlag, ref labelState);
			bool major;
			bool minor;

			int count = 0;
			double position = start;
			int covered = 0;
			// First pass only counts groups. With 10 source points and a step of 3 each time,
			// covered goes 3, 6, 9 and count is 3. A step of zero or less advances nothing but
			// still asks for the next tick.
			while (covered < sourcePoints - 1)
			{
				if (stepSize > 0d)
				{
					covered += (int)stepSize;
					position += stepSize;
					count++;
				}
				stepSize = calculator.ComputeTicks(position, end, out major, out minor, ref tickState);
			}

			// Second pass restarts the calculator from the same state, so it yields the same steps
			// as the counting pass.
			position = start;
			labelFlag = false;
			tickState = 0d;
			labelState = -1d;
			int first = 0;
			int pointIndex = 0;
			stepSize = calculator.GetLabelOffset(start, start, (double)step, axisX.Scale, ref labelFlag, ref labelState);
			// These setters size the copy to the source's series count and the counted groups
			// before values are written.
			Series = sourceData.Series;
			Points = count;
			bool hasX = sourceData.X.HasData;

			if (hasX && !calculator.IsDataAvailable)
				axisX.Scale.MinStep = (double)step;

			CompactFormulaHandler xFormula = sourceData.X.CompactFormula;
			CompactFormulaHandler yFormula = sourceData.Y.CompactFormula;

			while (pointIndex < count)
			{
				if (stepSize > 0d)
				{
					int groupStart = first;
					position += stepSize;

					for (int s = 0; s < seriesCount; s++)
					{
						// Every series reads the same source range, so first is reset to the group
						// start for each series.
						first = groupStart;
						int width = (int)stepSize;
						// Ranges are inclusive. With a step of 3 and no X, groups cover 0..2, 3..5
						// and 6..8. With X, they cover 0..3, 4..6 and 7..9, each later group
						// starting one past the previous end. Ends are clipped to the last source
						// point.
						int from = first;
						if (hasX && from > 0)
							from++;

						int to = first + width;
						if (!hasX)
							to--;

						to = Math.Min(to, sourcePoints - 1);
						yValues[s, pointIndex] = (DataUnit)yFormula(sourceData.Y, s, from, to);

						// With shared X values, only series 0 gets an X value.
						if (hasX && (s == 0 || !xValues.Shared))
							xValues[s, pointIndex] = (DataUnit)xFormula(sourceData.X, s, from, to);

						first += width;
					}

					pointIndex++;
				}

				stepSize = calculator.ComputeTicks(position, end, out major, out minor, ref tickState);
			}

			this.Repaint3(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.CommandsAxis | RepaintFlags.ApplyToAll);
		}

		/// <summary>
		/// Reinstalls this object as the chart's data and drops the compaction step and the X axis
		/// minimum step that Compact may have set.
		/// </summary>
		public void UndoCompact()
		{
			ambient.SetData(this);
			compactPending = false;
			compactedBy = 0d;
			ambient.GlobalAttributes.axisX.Scale.MinStep = 0d;
			ambient.DataChanged(this);
			this.Repaint3(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.CommandsAxis | RepaintFlags.ApplyToAll);
		}

		/// <summary>
		/// Clears the rescale request, then fits axes in one of three ways. With an accumulated
		/// scale, the Y axis spans the series totals. With 100% stacking, each axis spans 0 to 100,
		/// or 1 for a percentage format. Otherwise each axis is reset and fitted to the values of
		/// visible series. Axes with both min and max fixed are skipped in the first two modes.
		/// </summary>
		public void RecalculateScale()
		{
			flags &= ~PaintFlags.Flag7;

			if (!yValues.HasData)
				return;

			if ((ambient.GlobalAttributes.typeProp & GalleryProp.AcumScale) != 0)
			{
				Axis totalAxis = ambient.GlobalAttributes.axisY;
				if (totalAxis.HasFixedMin && totalAxis.HasFixedMax)
					return;

				double maxTotal;
				double minTotal;
				((IData)this).GetSeriesTotal(-1, out maxTotal, out minTotal);
				totalAxis.ResetScale(true);
				totalAxis.FitNewValue(maxTotal);
				totalAxis.FitNewValue(minTotal);
				totalAxis.AdjustScale();
				return;
			}

			Stacked stacked = (ambient.GlobalAttributes.typeProp & GalleryProp.Stacked) != 0 ? ambient.GlobalAttributes.stacked : default(Stacked);

			if (stacked == Stacked.Stacked100)
			{
				for (int s = 0; s < seriesCount; s++)
				{
					AxisX axisX;
					AxisY axisY;
					ambient.GetSeriesAxes(s, out axisX, out axisY);

					if (axisY.HasFixedMin && axisY.HasFixedMax)
						continue;

					double max = axisY.LabelsFormat.Format == AxisFormat.Percentage ? 1 : 100;
					axisY.ResetScale(true);
					// The range reaches down to the negative maximum only when the axis minimum is
					// below zero after the reset.
					axisY.FitNewValue((double)axisY.Min < 0d ? -max : 0d);
					axisY.FitNewValue(max);
					axisY.AdjustScale();
				}
				return;
			}

			ambient.ResetAxesScale();

			if (stacked != default(Stacked) || (ambient.GlobalAttributes.multiMask & MultiFlag.Stacked) != 0)
			{
				// Sums are kept per point and per Y axis, so series on different axes stack
				// separately.
				Dictionary<AxisY, StackedTotals> totals = new Dictionary<AxisY, StackedTotals>();

				for (int point = 0; point < pointCount; point++)
				{
					totals.Clear();

					for (int s = 0; s < seriesCount; s++)
					{
						if (!ambient.IsSeriesVisible(s))
							continue;

						AxisX axisX;
						AxisY axisY;
						ambient.GetSeriesAxes(s, out axisX, out axisY);
						double value = (double)yValues[s, point];

						if (!DataUnit.IsValueHidden(value))
						{
							StackedTotals total;

							// Stacked series fit the running sum on their side of zero. Values 4,
							// 3 and -2 on one axis fit 4, then 7, then -2.
							if (ambient.ScaleInfo.IsSeriesStacked(s))
							{
								if (!totals.TryGetValue(axisY, out total))
								{
									total = new StackedTotals();
									totals[axisY] = total;
								}

								if (value >= 0d)
								{
									total.PositiveSum += value;
									axisY.FitNewValue(total.PositiveSum);
								}
								else
								{
									total.NegativeSum += value;
									axisY.FitNewValue(total.NegativeSum);
								}
							}
							else
							{
								// An unstacked series restarts its axis's sums at its own value.
								// So a stacked 3 after an unstacked 5 on the same axis fits 8.
								totals[axisY] = total = new StackedTotals();

								if (value >= 0d)
									total.PositiveSum = value;
								else
									total.NegativeSum = value;

								axisY.FitNewValue(value);

								if (yFromValues.HasData)
									axisY.FitNewValue((double)yFromValues[s, point]);
							}
						}

						if (xValues.HasData)
							axisX.FitNewValue((double)xValues[s, point]);
					}
				}
			}
			else
			{
				// Without stacking, only each series' maximum and minimum entries are fitted; the
				// arrays' GetMaxIndex and GetMinIndex find them.
				for (int s = 0; s < seriesCount; s++)
				{
					if (!ambient.IsSeriesVisible(s))
						continue;

					AxisX axisX;
					AxisY axisY;
					ambient.GetSeriesAxes(s, out axisX, out axisY);
					axisY.FitNewValue((double)yValues[s, yValues.GetMaxIndex(s)]);
					axisY.FitNewValue((double)yValues[s, yValues.GetMinIndex(s)]);

					if (yFromValues.HasData)
					{
						axisY.FitNewValue((double)yFromValues[s, yFromValues.GetMaxIndex(s)]);
						axisY.FitNewValue((double)yFromValues[s, yFromValues.GetMinIndex(s)]);
					}

					if (xValues.HasData)
					{
						axisX.FitNewValue((double)xValues[s, xValues.GetMaxIndex(s)]);
						axisX.FitNewValue((double)xValues[s, xValues.GetMinIndex(s)]);
					}
				}
			}

			ambient.AdjustAxesScale();
		}

		/// <summary>
		/// Flag5 keeps RandomIfNeeded from filling the emptied chart unless it is forced or
		/// SetCounts asks. The repaint goes straight to the ambient, so it happens even while
		/// updates are suspended.
		/// </summary>
		public void Clear()
		{
			flags |= PaintFlags.Flag5;
			yValues.Clear();
			xValues.Clear();
			yFromValues.Clear();
			realTime.ShiftBufferedData();
			seriesCount = pointCount = 0;
			flags &= ~(PaintFlags.Flag1 | PaintFlags.Flag2);
			ambient.ResetAxesScale();
			((IAmbient)ambient).Repaint(RepaintFlags.RecalcLayout);
		}

		/// <summary>
		/// An index at or past the count throws. The series is removed from all three arrays and
		/// the ambient's series attributes, and later series shift down one. The repaint bypasses
		/// the suspend count.
		/// </summary>
		public void RemoveSeries(int seriesIndex)
		{
			if (seriesIndex >= seriesCount)
				throw new ArgumentOutOfRangeException("seriesIndex");

			seriesCount--;
			yValues.RemoveSeries(seriesIndex);
			xValues.RemoveSeries(seriesIndex);
			yFromValues.RemoveSeries(seriesIndex);
			ambient.RemoveSeriesAttributes(seriesIndex);
			((IAmbient)ambient).Repaint(RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll);
		}
	}
}
