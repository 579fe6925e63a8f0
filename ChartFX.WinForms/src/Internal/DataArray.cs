/*
 * Stores chart values as a grid of series by points, where each series is a DataSeries struct
 * holding a double array plus the cached indexes of its smallest and largest visible value. A
 * parent IDataEx container converts point positions through GetPointIndex, GetPointIndexFromOffset
 * and GetIndexFromPoint. Whenever a series reports that its bounds moved or were invalidated,
 * ScaleChanged is called on that container. With shared set, the array keeps a single series that
 * every series index reads from. Writes through the indexer are dropped while no series are
 * allocated, and Save and Load handle the shared flag and then the series in the same order,
 * either in a named text layout or in an unnamed positional one.
 */
using System;
using System.Reflection;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    /// <summary>
    /// Summary for the DataArray
    /// </summary>
    public class DataArray : IDataElementEx, IDataArray, IPersistable
    {
        #region Fields

        /// <summary>
        /// The container used for point index conversion and change notification; the public
        /// constructor leaves it null.
        /// </summary>
        private IDataEx      data;
        /// <summary>
        /// One struct per series, held by value; numSeries and numPoints track the array length and
        /// the length of series 0.
        /// </summary>
        private DataSeries[] seriesData;
        private CompactFormulaHandler compactFormula;

        private int     numSeries;
        private int     numPoints;
        /// <summary>
        /// When true, SetSize keeps one series and every read maps the series index to 0.
        /// </summary>
        private bool    shared;

        #endregion

        #region IPersistable Members

        void IPersistable.Save( IPersistWriter writer )
        {
            this.Save( writer );
        }

        /// <summary>
        /// Saves the object using a serialization mechanism.
        /// </summary>
        /// <param name="writer">The serialization writer.</param>
        [System.CLSCompliant( false )]
        protected virtual void Save( IPersistWriter writer )
        {
            // Binary layout written here and in SaveSeries: the shared flag, the series count,
            // then for each series its values, minIndex and maxIndex; Load and LoadSeries read
            // them back in the same order.
            writer.Write( "Shared", this.shared );
            this.SaveSeries( writer );
        }

        void IPersistable.Load( IPersistReader reader )
        {
            this.Load( reader );
        }

        /// <summary>
        /// Loads the object using a serialization mechanism.
        /// </summary>
        /// <param name="reader">The serialization reader.</param>
        [System.CLSCompliant( false )]
        protected virtual void Load( IPersistReader reader )
        {
            // If the lowest bit of reader.Style is clear and Read reports no Shared entry, shared
            // is reset to false; with the bit set, the current flag is kept.
            bool resetShared = ( (int)reader.Style & 1 ) == 0;
            bool isShared = false;

            if( reader.Read( "Shared", ref isShared ) )
            {
                this.shared = isShared;
            }
            else if( resetShared )
            {
                this.shared = false;
            }

            this.LoadSeries( reader );
        }

        #endregion

        /// <summary>
        /// Construct a new DataArray
        /// </summary>
        public DataArray() : this( null, false )
        {
        }

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="data">The associated data container.</param>
        /// <param name="isXValue">Flag</param>
        protected internal DataArray( IDataEx data, bool isXValue )
        {
            this.compactFormula = CompactFormulas.Last;
            this.data = data;
            // The x-value form starts shared, so SetSize will allocate just one series.
            this.shared = isXValue;
        }

        private void SaveSeries( IPersistWriter writer )
        {
            int count;
            int j;

            // A null seriesData is saved as a count of 0, which LoadSeries turns back into null.
            count = ( this.seriesData != null ) ? this.seriesData.Length : 0;

            // The text (XML) writer leaves out values without a name, so there the count and every
            // series' values go under names; the cached min/max indexes are found again on load.
            if( ( writer.Style & PersistableStyle.HumanReadable ) != 0 )
            {
                writer.Write( "Count", count );
                for( j = 0; j < count; j++ )
                    this.seriesData[ j ].SaveNamed( writer, SeriesElementName( j ) );
                return;
            }

            // The binary layout has no names, so LoadSeries must read the count and each series in
            // exactly this position.
            writer.Write( null, count );

            for( j = 0; j < count; j++ )
            {
                // Save2 writes the values followed by the cached min and max indexes, which Load2
                // restores without a rescan.
                this.seriesData[ j ].Save2( writer );
            }
        }

        private static string SeriesElementName( int index )
        {
            // The invariant culture keeps the names as Series0, Series1 and so on, whatever the
            // thread's number format.
            return "Series" + index.ToString( System.Globalization.CultureInfo.InvariantCulture );
        }

        private void LoadSeries( IPersistReader reader )
        {
            int count = 0;
            int j;

            bool named = ( reader.Style & PersistableStyle.HumanReadable ) != 0;
            // count stays 0 if nothing is read, which leaves the array empty.
            reader.Read( named ? "Count" : null, ref count );

            // A zero or negative count gives null, the same state Clear leaves, and the loop below
            // does not run.
            this.seriesData = ( count > 0 ) ? new DataSeries[ count ] : null;

            for( j = 0; j < count; j++ )
            {
                // Each element is loaded in place in the array and gets its change handler, as
                // SetSize gives new series.
                this.seriesData[ j ].AddChangeHandler( new EventHandler( this.OnSeriesChanged ) );
                if( named )
                    this.seriesData[ j ].LoadNamed( reader, SeriesElementName( j ) );
                else
                    this.seriesData[ j ].Load2( reader );
            }

            // numPoints is taken from the first series only; series loaded from a stream are not
            // resized to a common length.
            if( ( this.seriesData != null ) && ( this.seriesData.Length > 0 ) )
            {
                this.numSeries = this.seriesData.Length;
                this.numPoints = this.seriesData[ 0 ].GetLength();
            }
            else
            {
                this.numPoints = this.numSeries = 0;
            }
        }

        /// <summary>
        /// Set the size of the array
        /// </summary>
        /// <param name="seriesCount">The series count.</param>
        /// <param name="pointCount">The point count.</param>
        /// <param name="allocHidden">If true the array will allocate room for hidden points</param>
        public void SetSize( int seriesCount, int pointCount, bool allocHidden )
        {
            // Example: going from 3 series of 10 points to 5 series of 20 keeps series 0 to 2,
            // each resized to 20, and adds series 3 and 4 as fresh 20-point arrays with no cached
            // bounds.
            DataSeries[] oldSeries;
            int    copyCount = 0;
            int    i;

            if( this.shared )
            {
                seriesCount = 1;
            }

            // The same size means nothing to do, so existing values and handlers are left as they
            // are.
            if( ( this.numSeries == seriesCount ) && ( this.numPoints == pointCount ) )
                return;

            oldSeries = this.seriesData;
            // The old structs are copied into the new array, and each copy shares its value array
            // and handler list with the old element.
            this.seriesData = new DataSeries[ seriesCount ];

            if( oldSeries != null )
            {
                copyCount = Math.Min( seriesCount, this.numSeries );

                // When only the series count changes, series carry over unchanged; e.g. 3×10 to
                // 2×10 keeps series 0 and 1 and drops series 2.
                if( pointCount == this.numPoints )
                {
                    for( i = 0; i < copyCount; i++ )
                    {
                        this.seriesData[ i ] = oldSeries[ i ];
                    }
                }
                else
                {
                    for( i = 0; i < copyCount; i++ )
                    {
                        this.seriesData[ i ] = oldSeries[ i ];
                        this.seriesData[ i ].AddChangeHandler( new EventHandler( this.OnSeriesChanged ) );
                        // Resize keeps the first min(old, new) values and invalidates any bound
                        // that falls beyond them.
                        this.seriesData[ i ].Resize( pointCount, allocHidden );
                    }
                }
            }

            // New slots start as default structs with no values; Resize gives them pointCount
            // values, filled with NaN when allocHidden is true and with zero otherwise.
            for( i = copyCount; i < seriesCount; i++ )
            {
                this.seriesData[ i ].AddChangeHandler( new EventHandler( this.OnSeriesChanged ) );
                this.seriesData[ i ].Resize( pointCount, allocHidden );
            }

            this.numSeries = seriesCount;
            this.numPoints = pointCount;
        }

        private void OnSeriesChanged( object sender, EventArgs e )
        {
            // Any series bound change is forwarded to the container as a scale change, so the
            // container must be set by then.
            this.data.ScaleChanged();
        }

        /// <summary>
        /// Reorder the series in the array.
        /// </summary>
        /// <param name="order">The old series index for each new position.</param>
        public void ReorderSeries( int[] order )
        {
            DataSeries[] oldSeries;
            int  i;

            if( this.seriesData == null )
                return;

            // A shared array holds one series, so there is nothing to reorder.
            if( this.shared )
                return;

            oldSeries = this.seriesData;
            this.seriesData = new DataSeries[ this.numSeries ];

            // order must hold at least numSeries entries, each a valid old index; e.g. order {2,
            // 0, 1} makes the new series 0, 1, 2 the old series 2, 0, 1. An index repeated in
            // order puts copies of one struct, and so one value array, in two slots.
            for( i = 0; i < this.numSeries; i++ )
                this.seriesData[ i ] = oldSeries[ order[ i ] ];
        }

        /// <summary>
        /// Removes the datum for all points in the specified series.
        /// </summary>
        /// <param name="seriesIndex">The series index.</param>
        public void RemoveSeries( int seriesIndex )
        {
            DataSeries[] oldSeries;
            int   i;

            // Indexes at or past numSeries are ignored.
            if( seriesIndex >= this.numSeries )
                return;

            // store old array
            oldSeries = this.seriesData;

            // decrease length
            this.seriesData = new DataSeries[ this.numSeries - 1 ];

            // copy data
            for( i = 0; i < seriesIndex; i++)
                this.seriesData[ i ] = oldSeries[ i ];
            // Later series move down one slot; e.g. with 4 series, removing index 1 leaves the old
            // series 0, 2, 3 in that order.
            for( i = seriesIndex + 1; i < this.numSeries; i++)
                this.seriesData[ i - 1 ] = oldSeries[ i ];

            this.numSeries--;
        }

        #region IDataElementEx Members

        IDataEx IDataElementEx.Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Shifts the data in the array.
        /// </summary>
        /// <param name="offset">The value to move the data.</param>
        public void ShiftData( int offset )
        {
            int points;

            if( this.seriesData == null )
                return;

            // Every series is shifted over the container's point count rather than over numPoints.
            points = this.data.Points;

            for( int i = 0; i < this.numSeries; i++ )
            {
                this.seriesData[ i ].Shift( offset, points );
            }
        }

        #endregion

        #region IDataElement Members

        double IDataElement.this [ int series, int point ]
        {
            get
            {
                // Unlike out-of-range indexes, an unallocated array throws instead of returning
                // NaN.
                if( null == this.seriesData )
                    throw new ArgumentOutOfRangeException( "series" );

                if( this.shared )
                    series = 0;

                // Only the upper point bound is checked here; a point that GetPointIndex maps
                // outside the values array still gives NaN from GetValue.
                if( ( series < 0 ) || ( series >= this.numSeries ) || ( point >= this.numPoints ) )
                    return Double.NaN;

                return this.seriesData[ series ].GetValue( this.data.GetPointIndex( point ) );
            }
            set
            {
                // Writing to any series above 0 turns off shared mode, so later reads use the
                // series index as given.
                if( series > 0 )
                    this.shared = false;

                // The incoming point is converted by the container, and AdjustSize is called with
                // this array and the converted coordinates before the value is stored.
                point = this.data.GetPointIndexFromOffset( point );
                this.data.AdjustSize( this, series, point );

                // If no series exist after AdjustSize, the value is dropped.
                if( this.seriesData == null )
                    return;

                this.seriesData[ series ].SetValue( point, (double)value );
            }
        }

        double IDataElement.this [ int point ]
        {
            get
            {
                // The single-index form always addresses series 0.
                return ( (IDataElement)this )[ 0, point ];
            }
            set
            {
                ( (IDataElement)this )[ 0, point ] = (double)value;
            }
        }

        /// <summary>
        /// Gets the index of the minimum value in the specified series.
        /// </summary>
        /// <param name="series">The zero-based series index.</param>
        /// <returns>The index of the point holding the minimum value.</returns>
        public int GetMinIndex( int series )
        {
            // A shared array answers for series 0, whatever index is asked.
            if( this.shared )
            {
                series = 0;
            }

            // FindMinIndex gives a storage index, or -1 when no visible value exists, and that
            // index is passed through the container's GetIndexFromPoint.
            return this.data.GetIndexFromPoint( this.seriesData[ series ].FindMinIndex() );
        }

        /// <summary>
        /// Gets the index of the maximum value in the specified series.
        /// </summary>
        /// <param name="series">The zero-based series index.</param>
        /// <returns>The index of the point holding the maximum value.</returns>
        public int GetMaxIndex( int series )
        {
            if( this.shared )
            {
                series = 0;
            }

            return this.data.GetIndexFromPoint( this.seriesData[ series ].FindMaxIndex() );
        }

        #endregion

        #region IDataArray Members

        /// <summary>
        /// Gets/Sets a data unit at the given index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName( "Item" )]
        public DataUnit this[ int series, int point ]
        {
            get 
            { 
                // Goes through the IDataElement indexer, so its shared mapping, range checks and
                // NaN results apply here too.
                return (DataUnit)( (IDataElement)this )[ series, point ];
            }
            set 
            { 
                ( (IDataElement)this )[ series, point ] = (double)value;
            }
        }

        /// <summary>
        /// Gets/Sets a data unit at the given index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName( "Item" )]
        public DataUnit this[ int point ] 
        {
            get 
            { 
                // Same as the two-index form with series 0.
                return (DataUnit)( (IDataElement)this )[ 0, point ];
            }
            set 
            { 
                ( (IDataElement)this )[ 0, point ] = (double)value;
            }
        }

        /// <summary>
        /// Clears the associated data from this array.
        /// </summary>
        public void Clear()
        {
            // Only the values are dropped; shared and the compact formula setting are kept.
            this.seriesData = null;
            this.numSeries = this.numPoints = 0;
        }

        /// <summary>
        /// Gets whether the underlying array has allocated data.
        /// </summary>
        public bool HasData 
        { 
            get 
            { 
                // True after SetSize or after a load with a positive count, false after Clear.
                return ( this.seriesData != null );
            }
        }

        /// <summary>
        /// Gets/Sets the compact formula state.
        /// </summary>
        public CompactFormulaHandler CompactFormula 
        { 
            get 
            {
                return this.compactFormula;
            }
            set 
            { 
                this.compactFormula = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether this is an x-value data array shared across all series.
        /// </summary>
        public bool Shared
        {
            get
            {
                return this.shared;
            }
            set
            {
                this.shared = value;

                if( value && this.seriesData != null )
                {
                    // Setting the flag resizes to one series while keeping the point count;
                    // clearing it keeps the series there are.
                    this.SetSize( 1, this.numPoints, true );
                }
            }
        }

        #endregion

        /// <summary>
        /// Held by value inside the seriesData array; DataArray changes elements in place through
        /// array indexing, whereas a local copy would change only the copy.
        /// </summary>
        [
        DefaultMember( "Item" )
        ]
        private struct DataSeries
        {
            /// <summary>
            /// Cached positions of the smallest and largest visible value; -1 means unknown, and
            /// the value is recomputed when next asked for.
            /// </summary>
            private int minIndex;
            private int maxIndex;

            private double[] values;

            /// <summary>
            /// The handlers DataArray adds; because the struct is copied by value, each copy
            /// carries the delegate list it had at the moment of copying.
            /// </summary>
            private EventHandler changed;

            public void AddChangeHandler( EventHandler handler )
            {
                this.changed += handler;
            }

            public void RemoveChangeHandler( EventHandler handler )
            {
                this.changed -= handler;
            }

            public int GetLength()
            {
                // A series that was never resized has a null array and counts as empty.
                if( this.values == null )
                    return 0;

                return this.values.Length;
            }

            public int FindMinIndex()
            {
                // Example: if the minimum was overwritten with a larger value, minIndex is -1 and
                // the whole array is rescanned here.
                if( this.minIndex < 0 )
                {
                    this.RecalculateBounds();
                }
                return this.minIndex;
            }

            public int FindMaxIndex()
            {
                if( this.maxIndex < 0 )
                {
                    this.RecalculateBounds();
                }

                return this.maxIndex;
            }

            public double GetValue( int index )
            {
                // Reads outside the array give NaN instead of throwing.
                if( ( index < 0 ) || ( index >= this.GetLength() ) )
                    return double.NaN;

                return this.values[ index ];
            }

            public void SetValue( int index, double value )
            {
                bool notify = false;
                bool hidden = DataUnit.IsValueHidden( value );

                // Bounds are updated incrementally; e.g. with values {3, 1, 5}, minIndex 1 and
                // maxIndex 2, setting index 0 to 0.5 makes minIndex 0, while setting index 1 to 4
                // makes minIndex -1, because the old minimum grew and another point may now be
                // lower.
                if( this.minIndex >= 0 )
                {
                    if( index == this.minIndex )
                    {
                        if( hidden || ( value > this.values[ this.minIndex ] ) )
                        {
                            this.minIndex = -1;
                        }
                        // notify is raised even when the minimum slot is rewritten with the same
                        // value.
                        notify = true;
                    }
                    else if( !hidden && ( value < this.values[ this.minIndex ] ) )
                    {
                        this.minIndex = index;
                        notify = true;
                    }
                }

                // The maximum mirrors the minimum: overwriting it with a hidden or smaller value
                // invalidates it, and a larger visible value elsewhere takes over.
                if( this.maxIndex >= 0 )
                {
                    if( index == this.maxIndex )
                    {
                        if( hidden || ( value < this.values[ this.maxIndex ] ) )
                        {
                            this.maxIndex = -1;
                        }
                        notify = true;
                    }
                    else if( !hidden && ( value > this.values[ this.maxIndex ] ) )
                    {
                        this.maxIndex = index;
                        notify = true;
                    }
                }

                // The comparisons above read the old value at the cached index, so the store must
                // come after them.
                this.values[ index ] = value;
                if( notify )
                {
                    this.OnChanged();
                }
            }

            private void RecalculateBounds()
            {
                double minValue;
                int     i;
                double maxValue;

                // An empty series leaves both bounds at -1 and sends no change.
                if( this.GetLength() == 0 )
                    return;

                if( this.minIndex < 0 )
                {
                    // Strict less-than keeps the first of equal minima, and hidden values are
                    // skipped, so a series whose values are all hidden keeps minIndex at -1.
                    minValue = double.MaxValue;

                    for( i = 0; i < this.values.Length; i++ )
                    {
                        if( DataUnit.IsValueHidden( values[ i ] ) )
                            continue;

                        if( values[ i ] < minValue )
                        {
                            this.minIndex = i;
                            minValue = values[ i ];
                        }
                    }
                }

                if( this.maxIndex < 0 )
                {
                    // As for the minimum, maxIndex stays -1 when every value is hidden.
                    maxValue = double.MinValue;

                    for( i = 0; i < values.Length; i++ )
                    {
                        if( DataUnit.IsValueHidden( values[ i ] ) )
                            continue;

                        if( values[ i ] > maxValue )
                        {
                            this.maxIndex = i;
                            maxValue = values[ i ];
                        }
                    }
                }

                // Raised after every rescan, even when no bound was found.
                this.OnChanged();
            }

            internal void Resize( int length, bool allocHidden )
            {
                // Example: resizing {4, 2, 9} to length 2 copies {4, 2}; a maxIndex of 2 is now
                // past the end and is reset to -1, while a minIndex of 1 stays.
                double[] newValues = new double[ length ];

                int copyCount = Math.Min( length, this.GetLength() );
                int i;

                bool notify = false;

                if( this.GetLength() > 0 )
                {
                    if( this.minIndex >= copyCount )
                    {
                        this.minIndex = -1;
                        notify = true;
                    }

                    if( this.maxIndex >= copyCount )
                    {
                        this.maxIndex = -1;
                        notify = true;
                    }

                    for( i = 0; i < copyCount; i++ )
                        newValues[ i ] = this.values[ i ];
                }
                else
                {
                    // A series that had no values starts with unknown bounds, found on first use.
                    this.maxIndex = this.minIndex = -1;
                    notify = true;
                }

                // Without allocHidden, the added slots keep the default value 0.
                if( allocHidden )
                {
                    for( i = copyCount; i < length; i++ )
                        newValues[ i ] = double.NaN;
                }

                this.values = newValues;

                if( notify )
                {
                    this.OnChanged();
                }
            }

            internal void Shift( int offset, int count )
            {
                int i;

                // A bound moves up with its value; one that is shifted past count has no
                // matching slot after the shift and is invalidated.
                if( this.minIndex >= 0 && this.minIndex + offset < count )
                    this.minIndex += offset;
                else
                    this.minIndex = -1;

                if( this.maxIndex >= 0 && this.maxIndex + offset < count )
                    this.maxIndex += offset;
                else
                    this.maxIndex = -1;

                // Copies from the top down so no source is overwritten before it is read; e.g.
                // with count 5 and offset 2, slots 4, 3, 2 take the values of slots 2, 1, 0, and
                // slots 0 and 1 keep their previous values, while a minIndex of 3 becomes -1
                // because 3 + 2 is not below 5.
                for( i = count - 1; i >= offset; i-- )
                {
                    this.values[ i ] = this.values[ i - offset ];
                }

                // Sent every time, since the bounds may have moved.
                this.OnChanged();
            }

            private void OnChanged()
            {
                if( this.changed != null )
                {
                    // The sender is a boxed copy of this struct, not the array element itself.
                    this.changed( this, EventArgs.Empty );
                }
            }

            internal void Save2( IPersistWriter writer )
            {
                // The cached bounds are saved along with the values, so a binary load needs no
                // rescan.
                writer.WriteArray( null, this.values, typeof( double[] ),
                    typeof( double ) );

                writer.Write( null, this.minIndex );
                writer.Write( null, this.maxIndex );
            }

            internal void SaveNamed( IPersistWriter writer, string name )
            {
                // A series without values is written as an empty array, so its named entry is
                // always present.
                writer.WriteArray( name, this.values ?? new double[ 0 ], typeof( double[] ), typeof( double ) );
            }

            internal void LoadNamed( IPersistReader reader, string name )
            {
                bool found;
                this.values = (double[])reader.ReadArray( name, null, typeof( double[] ), typeof( double ), out found );
                // -1: found again from the values when first asked for.
                this.minIndex = this.maxIndex = -1;
            }

            internal void Load2( IPersistReader reader )
            {
                bool dummy;

                this.values = (double[])reader.ReadArray( null, null, typeof( double[] ),
                    typeof( double ), out dummy );

                // The bounds are restored exactly as saved, next to the values they were computed
                // from.
                reader.Read( null, ref this.minIndex );
                reader.Read( null, ref this.maxIndex );
            }
        };
    }
}
