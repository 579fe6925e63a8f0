/*
 * Manages the axis's embedded scroll bar, its context-menu commands, its range bookkeeping and
 * several explicit interface members used for hit testing, hot spots and command menus. The scroll
 * bar is created lazily by ConfigureScrollBar and drawn by PaintScrollBar. When the bar moves, it
 * reports back through UpdateScrollPosition, which stores the new percentage and raises the
 * chart's user-scroll event. Menu commands arrive at OnCommandEvent, which either toggles
 * properties directly or hands off to the private handlers. SetRange stores baseOffset and
 * rangeEnd, which GetRange and Origin read back, then rebuilds scale info and repaints.
 */
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
namespace ChartFX.WinForms
{
  /// <summary>Base class for all axis types.</summary>
  /// <remarks>
  /// <para>
  /// Use the <see cref="T:ChartFX.WinForms.AxisX" /> and <see cref="T:ChartFX.WinForms.AxisY" /> members of the <see cref="P:ChartFX.WinForms.Chart.AxisX" /> class and <see cref="F:ChartFX.WinForms.Chart.AxisY" /> property to display and manipulate axes. The <see cref="T:ChartFX.WinForms.AxisX" />and <see cref="T:ChartFX.WinForms.AxisY" /> members derive directly from the <see cref="T:ChartFX.WinForms.Axis" /> class and inherit all axis properties and methods.</para>
  /// <para>
  /// Additionally, the <see cref="P:ChartFX.WinForms.Series.AxisY" /> property is defined for each series - specifying which <see cref="T:ChartFX.WinForms.AxisY" /> object will display this series.</para>
  /// <para>
  /// Each <see cref="T:ChartFX.WinForms.Pane" /> has its own <see cref="T:ChartFX.WinForms.AxisX" /> object displaying the <see cref="T:ChartFX.WinForms.Series" /> it holds.</para>
  /// <para>
  /// Each <see cref="T:ChartFX.WinForms.Pane" /> can also have any number of <see cref="T:ChartFX.WinForms.AxisY" /> (vertical) axes - which are displayed on the left side of each <see cref="T:ChartFX.WinForms.Pane" />.</para>
  /// <para>
  /// Note that when you move a <see cref="T:ChartFX.WinForms.AxisY" /> from one <see cref="T:ChartFX.WinForms.Pane" />to another, the <see cref="T:ChartFX.WinForms.AxisY" /> object will continue rendering the <see cref="T:ChartFX.WinForms.Series" />assigned to it.</para>
  /// </remarks>
  public abstract partial class Axis : 
    AxisSectionBase,
    IDisposable,
    IRequiresIndex,
    IPersistable,
    ILegendItemCollection,
    IVisualHitTestElement,
    IScrollBarContainer,
    IHighlightObject,
    IChartCommandContext,
    ITrackableHitTestElement,
    IUIObjPaint,
    IPropertyManagerContainer
  {
    /// <summary>
    /// Returns false when printing or when HasScroll is false. With the ScrollBars style set, only
    /// the main axis gets a bar, even if IndependentScrollBars is also set. Without ScrollBars, the
    /// IndependentScrollBars style alone decides.
    /// </summary>
    private bool IsScrollBarVisible(ChartFX.WinForms.Internal.ScaleInfoBase scaleInfo)
    {
      if (!scaleInfo.IsPrinting && this.HasScroll)
      {
        if (!scaleInfo.IsStyle(ChartStyles.ScrollBars))
          return scaleInfo.IsStyle(ChartStyles.IndependentScrollBars);
        if (this.IsMainAxis)
          return true;
      }
      return false;
    }
    /// <summary>
    /// The bar is built only on the first call, so total, page size, step and flags are fixed at
    /// creation and later calls only resync Position. With IndependentScrollBars the axis itself is
    /// the container, so bar moves come back to this axis's UpdateScrollPosition; otherwise the
    /// given container receives them.
    /// </summary>
    private void ConfigureScrollBar(ChartFX.WinForms.Internal.ScaleInfoBase scaleInfo, int total, ChartFX.WinForms.Internal.IScrollBarContainer container)
    {
      if (this.scrollBar == null)
      {
        this.scrollBar = new ChartFX.WinForms.Internal.EmbeddedScrollBar(scaleInfo.IsStyle(ChartStyles.IndependentScrollBars) ? (ChartFX.WinForms.Internal.IScrollBarContainer) this : container);
        ChartFX.WinForms.Internal.EmbeddedScrollBar.Flags flags = ChartFX.WinForms.Internal.EmbeddedScrollBar.Flags.DrawBox;
        if (this.IsOrientationMatch(scaleInfo))
          flags |= ChartFX.WinForms.Internal.EmbeddedScrollBar.Flags.Horz;
        if (this.Inverted)
          flags |= ChartFX.WinForms.Internal.EmbeddedScrollBar.Flags.Inverted;
        this.scrollBar.Position = this.ScrollPositionPercentage;
        this.scrollBar.Initialize(total, this.ScrollPageSize, this.ScrollStep, flags);
      }
      else
        this.scrollBar.Position = this.ScrollPositionPercentage;
    }
    /// <summary>
    /// Trims the rectangle by bottomPadding and endInset along the axis direction. It then builds
    /// an 8-pixel band placed 1 pixel away from a cross-axis position and lets the scroll bar paint
    /// into it.
    /// </summary>
    private void PaintScrollBar(SeriesPainter painter, System.Drawing.Rectangle rect, Axis.AxisLayout layout)
    {
      ChartFX.WinForms.Internal.ScaleInfoBase scaleInfo = painter.m_scaleInfo;
      if (scaleInfo.m_horizontalChart)
      {
        rect.X += this.bottomPadding;
        rect.Width -= this.bottomPadding + this.endInset;
      }
      else
      {
        rect.Y += this.endInset;
        rect.Height -= this.bottomPadding + this.endInset;
      }
      // The position starts at layout.PointCount; for inverted layouts ValueIndex is added when
      // IsVisible and subtracted otherwise.
      int position = layout.PointCount;
      if (layout.IsInverted)
        position += layout.IsVisible ? layout.ValueIndex : -layout.ValueIndex;
      // Staggered layouts shift the rectangle right and up by the 3D projection waste, and the
      // position moves by the same amount in the matching direction.
      if (layout.IsStaggered)
      {
        rect.Offset(scaleInfo.m_3DProyectionWaste, -scaleInfo.m_3DProyectionWaste);
        if (layout.IsVisible)
          position -= scaleInfo.m_3DProyectionWaste;
        else
          position += scaleInfo.m_3DProyectionWaste;
      }
      System.Drawing.Rectangle scrollRect;
      // When IsVisible, the band is horizontal and spans the full width; otherwise it is vertical
      // and spans the full height. For example, a non-staggered horizontal band with position 200
      // gets Y = 191 and height 8, ending one pixel before 200, while a staggered one starts at
      // 201.
      if (layout.IsVisible)
      {
        if (layout.IsStaggered)
          scrollRect = new System.Drawing.Rectangle(rect.X, position + 1, rect.Width, 8);
        else
          scrollRect = new System.Drawing.Rectangle(rect.X, position - 8 - 1, rect.Width, 8);
      }
      else if (layout.IsStaggered)
        scrollRect = new System.Drawing.Rectangle(position - 8 - 1, rect.Y, 8, rect.Height);
      else
        scrollRect = new System.Drawing.Rectangle(position + 1, rect.Y, 8, rect.Height);
      ChartFX.WinForms.Internal.IAmbient ambient = this.Ambient;
      ChartFX.WinForms.Internal.IDisplayAmbient displayAmbient = (ChartFX.WinForms.Internal.IDisplayAmbient) ambient;
      System.Drawing.Color backColor;
      // The ScrollBar element color is used in 2D and the axes-and-gridlines color in 3D. A fully
      // transparent result (alpha 0) falls back to the background color.
      if (!ambient.GlobalAttributes.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D))
        backColor = displayAmbient.GetElementColor(ChartFX.WinForms.Internal.ElementColor.ScrollBar);
      else
        backColor = displayAmbient.GetElementColor(ChartFX.WinForms.Internal.ElementColor.AxesAndGridlines);
      if (backColor.A == 0)
        backColor = ((ChartFX.WinForms.Internal.IDisplayAmbient) this.Ambient).GetElementColor(ChartFX.WinForms.Internal.ElementColor.Background);
      // The foreground uses the axis line color when axisLine exists, and the axes-and-gridlines
      // element color otherwise.
      System.Drawing.Color color = this.axisLine == null ? ((ChartFX.WinForms.Internal.IDisplayAmbient) this.Ambient).GetElementColor(ChartFX.WinForms.Internal.ElementColor.AxesAndGridlines) : this.axisLine.Color;
      this.scrollBar.Paint(painter.m_gx, backColor, color, ref scrollRect);
    }
    private LabelCollection CreateLabelCollection()
    {
      return new LabelCollection(this.Ambient) { UseData = true };
    }
    /// <summary>
    /// In design mode this first asks for design-time data to be reloaded; a repaint is requested
    /// in every case.
    /// </summary>
    private void RefreshDesignData(bool reload)
    {
      if (this.Ambient != null && this.Ambient.DesignMode)
        this.Repaint(ChartFX.WinForms.Internal.RepaintFlags.ReloadDesignTimeData);
      this.RequestRepaint();
    }
    /// <summary>
    /// Adds an adjustable custom grid line where the menu was opened. It clears bContinue and
    /// forces a size update first, so PixelToValue works on the current layout. With no drop-down
    /// location, the value falls back to maxValue.
    /// </summary>
    private void AddGridLine(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e)
    {
      e.bContinue = false;
      ((Chart) (object) this.Ambient).UpdateSizeNow();
      System.Drawing.Point point = this.GetDropDownLocation(sender, e);
      DataUnit value;
      if (!point.IsEmpty)
      {
        int pixel = this.Horizontal ? point.X : point.Y;
        value = this.PixelToValue(pixel);
      }
      else
        value = (DataUnit) this.maxValue;
      // When labels come from data, the value is truncated toward zero, so 3.7 becomes 3;
      // otherwise the exact value is kept.
      double a = this.ShouldDrawLabels(this.Ambient.ScaleInfo.m_useXData) ? (double) (int) (double) value : (double) value;
      this.CustomGridLines.Add(new CustomGridLine() { Value = (CustomGridLineValue) a, Adjustable = true });
    }
    /// <summary>
    /// Adds an adjustable section centered on the clicked value. OffsetToValue also reports which
    /// scale lies under the point, while the fallback path uses maxValue with the first scale.
    /// </summary>
    private void AddAxisSection(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e)
    {
      e.bContinue = false;
      ((Chart) (object) this.Ambient).UpdateSizeNow();
      System.Drawing.Point point = this.GetDropDownLocation(sender, e);
      DataUnit value;
      AxisScale axisScale;
      if (!point.IsEmpty)
        value = (DataUnit) (double) this.OffsetToValue(this.Ambient.ScaleInfo, this.Horizontal ? point.X : point.Y, out axisScale);
      else
      {
        value = (DataUnit) this.maxValue;
        axisScale = this.Scales[0];
      }
      bool isDataXAxis = this.ShouldDrawLabels(this.Ambient.ScaleInfo.m_useXData);
      if (isDataXAxis)
        value = (DataUnit) (double) (int) (double) value;
      // The half-width is 1 on data-label axes and otherwise the minor step, but never less than
      // 1. For example, value 50 with minor step 5 gives 45 to 55, and minor step 0.2 gives 49 to
      // 51.
      double num = isDataXAxis ? 1.0 : System.Math.Max(1.0, (double) axisScale.CurrentMinorStep);
      this.Sections.Add(new AxisSection() { From = (AxisSectionValue) ((double) value - num), To = (AxisSectionValue) ((double) value + num), Adjustable = true });
    }
    /// <summary>
    /// Removes the axis from its current pane, if it has one, then places it first in a new pane
    /// that is appended to the chart's panes.
    /// </summary>
    private void MoveToNewPane(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e)
    {
      Pane pane = new Pane(this.Ambient);
      Pane paneIfPossible = this.GetPaneIfPossible();
      if (paneIfPossible != null)
        paneIfPossible.AxisCollection.Remove((this as AxisY));
      pane.AxisCollection.Insert(0, (this as AxisY));
      ((Chart) (object) this.Ambient).Panes.Add(pane);
    }
    /// <summary>
    /// Converts the drop-down form's screen location into chart-client coordinates. Point.Empty
    /// means there is no location, and a form exactly at the client origin is treated the same way.
    /// </summary>
    private System.Drawing.Point GetDropDownLocation(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e)
    {
      SysaVo.WinForms.Internal.DropDownForm dropDownForm = sender as SysaVo.WinForms.Internal.DropDownForm;
      if (dropDownForm == null)
        return System.Drawing.Point.Empty;
      return ((System.Windows.Forms.Control) ((ChartFX.WinForms.Internal.IFrameAmbient) this.Ambient).Control).PointToClient(dropDownForm.Location);
    }
    internal void GetRange(out double min, out double max)
    {
      min = this.baseOffset;
      max = this.rangeEnd;
    }
    /// <summary>
    /// Bounds given in reverse order are swapped, so (10, 2) is stored as 2 to 10. Scale info is
    /// recomputed with no graphics and an empty rectangle before repainting. The data grid and
    /// legend box are repainted as well when this is the main X axis shown in the legend.
    /// </summary>
    internal void SetRange(double min, double max)
    {
      this.ResetPixelsPerUnit();
      if (min > max)
        BorderColors.Swap(ref min, ref max);
      this.baseOffset = min;
      this.rangeEnd = max;
      this.freezeView = true;
      this.Ambient.UpdateScaleInfo((SysaVo.WinForms.Internal.IGraphicsEx) null, false, System.Drawing.Rectangle.Empty);
      ChartFX.WinForms.Internal.RepaintFlags flags = ChartFX.WinForms.Internal.RepaintFlags.SizeChanged | ChartFX.WinForms.Internal.RepaintFlags.Invalidate;
      if (this.IsMainXAxis && ((ChartFX.WinForms.Internal.ILegendItemCollection) this).ShowInLegend)
        flags |= ChartFX.WinForms.Internal.RepaintFlags.DataGrid | ChartFX.WinForms.Internal.RepaintFlags.LegendBox;
      this.Repaint(flags);
    }
    /// <summary>
    /// Without BreakZero this is just the range minimum. With BreakZero, baselineValue is clamped
    /// into the range: with baseline 0, range 5..20 gives 5, range -20..-5 gives -5, and range
    /// -5..20 gives 0.
    /// </summary>
    internal double Origin
    {
      get
      {
        double min;
        double max;
        this.GetRange(out min, out max);
        if ((this.styles & AxisStyles.BreakZero) == AxisStyles.None)
          return min;
        if (min <= this.baselineValue && max >= this.baselineValue)
          return this.baselineValue;
        if (max < this.baselineValue)
          return max;
        return min;
      }
    }
    /// <summary>
    /// Hidden values are ignored and return false. Otherwise the value widens dataMin and dataMax,
    /// then widens a copy of the span from the first scale's minimum to the last scale's maximum.
    /// Only ends that are not fixed are written back, and the result is what ExtendRange reported
    /// for that scale span.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [HiddenAPI]
    public bool FitNewValue(double newValue)
    {
      if (DataUnit.IsValueHidden(newValue))
        return false;
      Axis.ExtendRange(newValue, ref this.dataMin, ref this.dataMax);
      double scaleMin = this.FirstScale.MinValue;
      double scaleMax = this.LastScale.MaxValue;
      bool result = Axis.ExtendRange(newValue, ref scaleMin, ref scaleMax);
      if (!this.HasFixedMin)
      {
        this.FirstScale.MinValue = scaleMin;
      }
      if (!this.HasFixedMax)
      {
        this.LastScale.MaxValue = scaleMax;
      }
      return result;
    }
    void ChartFX.WinForms.Internal.IScrollBarContainer.UpdateScrollPosition(ChartFX.WinForms.Internal.EmbeddedScrollBar source)
    {
      // The stored percentage is updated before OnUserScroll fires, so handlers see the new
      // position.
      this.ScrollPositionPercentage = source.Position;
      ((Chart) (object) this.Ambient).OnUserScroll(new AxisEventArgs(this));
    }
    HitType ChartFX.WinForms.Internal.IHitTestElement.HitType
    {
      get
      {
        return this.hitIsAxis ? HitType.Scroll : HitType.Axis;
      }
    }
    System.Drawing.Rectangle ChartFX.WinForms.Internal.IUIObjPaint.Bounds
    {
      get
      {
        return this.bounds;
      }
    }
    object ChartFX.WinForms.Internal.IHitTestElement.Context
    {
      get
      {
        // A NaN hitValue means there is no value context, so null is returned; otherwise the value
        // is returned boxed.
        return double.IsNaN(this.hitValue) ? (object) null : (object) this.hitValue;
      }
    }
    /// <summary>
    /// Syncs the checked, enabled and visible states of the shared commands with this axis before
    /// the menu is shown, and uses ToString for the menu text.
    /// </summary>
    int SysaVo.WinForms.Internal.ICommandContext.GetCommandMenu(out string text)
    {
      text = this.ToString();
      this.Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
      this.Ambient.GetCommand(CommandId.Axis2Levels).Checked = this.HasStyle(AxisStyles.Show2Levels);
      // The angle is truncated before comparing, so 90.4 also counts as vertical.
      this.Ambient.GetCommand(CommandId.AxisVertical).Checked = (int) this.LabelAngle == 90;
      this.Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;
      ICommand command2 = this.Ambient.GetCommand(CommandId.EditTitle);
      // Title editing is disabled only for rich-text titles.
      command2.Enabled = this.title == null || !this.title.RichText;
      SysaVo.WinForms.Internal.ICommand command = this.Ambient.GetCommand(CommandId.ContextMenuAxis);
      // The submenu entry with this id is kept only for a main X axis with date formatting. It is
      // removed when present otherwise, and inserted two places from the end when absent.
      int num = command.SubCommands.IndexOf(29535);
      bool IsDate = this.IsMainXAxis && this.valueFormat.IsDate;
      // The submenu is edited with IgnoreDirty set to true, and the previous setting is restored
      // afterwards.
      bool ignoreDirty = command.Commands.IgnoreDirty;
      command.Commands.IgnoreDirty = true;
      if (num >= 0)
      {
        if (!IsDate)
          command.SubCommands.RemoveAt(num);
      }
      else if (IsDate)
        command.SubCommands.Insert(command.SubCommands.Count - 2, 29535);
      command.Commands.IgnoreDirty = ignoreDirty;
      this.Ambient.GetCommand(CommandId.ShowHideGridLines).Checked = this.Grids.Major.Visible;
      this.Ambient.GetCommand(CommandId.MoveToRightLeft).Checked = this.Position == AxisPosition.Far;
      this.Ambient.GetCommand(CommandId.MoveAxisToNewPane).Visible = this.SentToNewPaneVisible;
      return this.GetCommandsInternal()[0];
    }
    void SysaVo.WinForms.Internal.ICommandContext.OnCommandEvent(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e, ref bool handled)
    {
      switch ((CommandId) e.nID)
      {
        case CommandId.AxisVisible:
          this.Visible = !this.Visible;
          return;
        case CommandId.AxisShowLabels:
          if ((this.Style & AxisStyles.HideText) != AxisStyles.None)
            this.Style &= ~AxisStyles.HideText;
          else
            this.Style |= AxisStyles.HideText;
          return;
        case CommandId.MoveToRightLeft:
        case CommandId.MoveUpDown:
          this.Position = this.Position == AxisPosition.Near ? AxisPosition.Far : AxisPosition.Near;
          return;
        case CommandId.MoveAxisToNewPane:
          this.MoveToNewPane(sender, e);
          return;
        case CommandId.AddGridLine:
          this.AddGridLine(sender, e);
          return;
        case CommandId.AddAxisSection:
          this.AddAxisSection(sender, e);
          return;
        case CommandId.ShowHideGridLines:
          this.Grids.Major.Visible = !this.Grids.Major.Visible;
          return;
        // The compact date commands only set bContinue for a main X axis with date formatting; on
        // other axes they do nothing here.
        case CommandId.CompactDay:
        case CommandId.CompactMonth:
        case CommandId.CompactQuarter:
        case CommandId.CompactYear:
          if (this.IsMainXAxis && this.valueFormat.IsDate)
            e.bContinue = true;
          return;
        // Every other command id is passed to the OnCommandEvent overload.
        default:
          this.OnCommandEvent(sender, e);
          return;
      }
    }
    /// <summary>
    /// Builds an identifier with invariant culture so the digits don't vary by locale. A Y axis
    /// gives "Y,pane,index", for example "Y,1,0", and any other axis gives "X,index".
    /// </summary>
    string SysaVo.WinForms.Internal.IHotSpot.ID
    {
      get
      {
        AxisY axisY = this as AxisY;
        if (axisY != null)
          return string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0},{1},{2}", new object[3]
          {
            (object) 'Y',
            (object) axisY.Pane.Index,
            (object) this.index
          });
        return string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0},{1}", new object[2]
        {
          (object) 'X',
          (object) this.index
        });
      }
    }
  }
}
