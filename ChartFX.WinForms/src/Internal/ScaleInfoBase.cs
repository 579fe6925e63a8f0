using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms;
namespace ChartFX.WinForms.Internal
{
  using StringAlignment=System.Drawing.StringAlignment;
  public abstract class ScaleInfoBase
  {
    #region Utility Methods

    #region (IsFlag, IsStyle, IsChangeAllowed, ... ) and LogicalToPhysical
    /// <summary>
    /// Determines if a specific flag is active or not.
    /// </summary>
    public bool IsFlag(AttributesFlags flag)
    {
      // True when any bit of the given flag is set, so a combined mask matches if at least one of
      // its bits is active.
      return(this.m_attributesFlags & flag) != 0;
    }

    public bool IsStyle(ChartStyles style)
    {
      return (m_chartStyleMask & style) != 0;
    }

    /// <summary>
    /// Determines if a specific multi-flag combination is active or not.
    /// </summary>
    public bool IsMulti(MultiFlag dwMultiMask)
    {
      return(this.m_multiMask & dwMultiMask) != 0;
    }

    public bool IsChangeAllowed(AllowChanges chartStyle)
    {
      return (m_chartAllowChanges & chartStyle) != 0;
    }

    /// <summary>
    /// Scales a screen-space length to printer units only while printing with a known logical unit;
    /// otherwise returns it unchanged.
    /// </summary>
    public int LogicalToPhysical(int n)
    {
      if ((m_flags & ScaleFlags.Print) != 0 && m_logicalUnitsX != 0)
      {
        // The multiply happens in int before the widening to long, so a large n times the unit
        // count can overflow. With 600 units and 96 dpi, 96 becomes 600.
        long scaled = n * m_logicalUnitsX;
        // Integer division truncates toward zero, so small values can round down to 0.
        return (int) (scaled / SysaVo.WinForms.Internal.GraphicsEx.ScreenDpi);
      }
      return n;
    }

    public double LogicalToPhysical(double d)
    {
      if ((m_flags & ScaleFlags.Print) != 0 && m_logicalUnitsX != 0)
        return d * this.m_logicalUnitsX / SysaVo.WinForms.Internal.GraphicsEx.ScreenDpi;
      return d;
    }

    public bool IsPrinting
    {
      get
      {
        return (this.m_flags & ScaleFlags.Print) != 0;
      }
    }

    public bool HasFloor
    {
      get 
      { 
        return(this.m_flags & ScaleFlags.Floor) != 0; 
      }
    }

    /// <summary>
    /// Returns false when no stacking info exists; otherwise seriesIndex must be within the array.
    /// </summary>
    public bool HasSeriesAbove(int seriesIndex)
    {
      if (m_stackedInfo == null)
        return false;
      return (m_stackedInfo[seriesIndex] & SeriesStackedFlags.SomethingAbove)!= SeriesStackedFlags.None;
    }

    public bool HasSeriesBelow(int seriesIndex)
    {
      if (m_stackedInfo == null)
        return false;
      return (m_stackedInfo[seriesIndex] & SeriesStackedFlags.SomethingBelow)!= SeriesStackedFlags.None;
    }
    #endregion

    /// <summary>
    /// Unlike HasSeriesAbove and HasSeriesBelow, an index past the end returns false instead of
    /// throwing.
    /// </summary>
    public bool IsSeriesStacked(int seriesIndex)
    {
      if (m_stackedInfo == null || seriesIndex >= m_stackedInfo.Length)
        return false;
      return (m_stackedInfo[seriesIndex] & SeriesStackedFlags.Stacked) != SeriesStackedFlags.None;
    }

    #region Scrolling and Layout
    /// <summary>
    /// Gets a value that indicates if the chart should use the x-axis (instead of y-axis) to construct the legend.
    /// </summary>
    public abstract bool UseXData { get; }

    /// <summary>
    /// Gets an array of Rectangle with the six margin regions.
    /// </summary>
    /// <returns>Returns an array of Rectangle with the six margin regions.</returns>
    public abstract Rectangle[] GetMarginsArray();

    public abstract void ScrollDataTo(int position);

    public abstract void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount);
    #endregion

    #region Legend
    public abstract bool LegendBoxVisible { get; }
    #endregion

    #region Axis Instances
    public abstract ILabelCollection GetZAxisLabels();
    #endregion
    #endregion
    #region Public Member Variables
    //visible series on the scene (total count)
    public int m_visibleSeriesCount;
    //number of series on the scene (visible or not)
    public int m_seriesCount;
    public int m_pointCount;
    public bool m_multiStacked;
    public Stacked m_stacked;
    public short m_ySign;
    public short m_xSign;
    public Rectangle m_chartAreaBounds;	//additional space reserved not included in plotting area
    public Rectangle m_plotAreaBounds;
    /// <summary>
    /// With zMax 100 this reserves about 35 pixels.
    /// </summary>
    public int m_3DProyectionWaste;	//space reserved to 3D representation (zMax * tn(35))/2
    public bool m_horizontalChart;					//true if is an horizontal chart
    public bool m_hideYAxes;
    public int m_clusterCount;
    public int m_sideBySideCount;
    public int m_pivotGroupCount;
    public PaneScaleInfo[] m_paneInfo = null;
    public SeriesStackedFlags[] m_stackedInfo = null;

    public int m_scrollPosition = 0;
    public int m_pointsPerPage = 0;
    public bool m_useXData = false;
    public int m_firstSeries;
    public int m_lastSeries;
    public short m_seriesSign;
    public short m_pointSign;
    public short m_x3DSig;
    public short m_zSig;
    public bool m_rotatedView;
    public IEngine3D m_engine3D;
    public int m_depth3D;
    public short m_logicalUnitsX;
    public short m_logicalUnitsY;

    public GalleryProp m_dwTypeProp;

    public IData m_data;
    public IData m_dataRaw;
    public UsedMargins m_usedMargins;

    public ScaleFlags m_flags;
    public RepaintFlags m_pendingUpdates;

    public int m_minYPix;
    public int m_maxYPix;
    public int m_minXPix;
    public int m_maxXPix;
    /// <summary>
    /// Maximum Z in pixel coordinates, shared by the whole chart.
    /// </summary>
    public int m_zMax;	//Maximo Z en coordenadas pixel (global)
    public int m_xWall;
    public int m_zWall;
    public AllowChanges m_chartAllowChanges;
    public AttributesFlags m_attributesFlags;
    public ChartStyles m_chartStyleMask;
    public int m_wallWidth;
    public MultiFlag m_multiMask;
    #endregion
  }
}
