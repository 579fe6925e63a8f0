/*
 * Paints bar, cube and Gantt galleries and keeps the bar settings (overlap, markers, intra-series
 * gap and template) in a property manager that saves, loads and tracks which values were
 * explicitly set. The chart reads gallery flags from GetProperties and then calls Paint with
 * per-series attributes and logical items. For 2D charts or a single series, a painter delegate
 * narrows each slot by the gap and draws a flat rectangle, a template graphic or a 3D shape. 3D
 * charts with several series are walked point by point, and each series gets the cube faces its
 * place in the stack calls for. The resolved template is cached, dropped on every template change
 * and rebuilt on first use. Setters repaint only after SetAmbient has supplied the control.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;

// internals
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Galleries
{
  /// <summary>
  /// Implements the gallery contract for bars, persistence through the property manager, and
  /// template defaults; the class is sealed and holds only per-instance settings plus a cached
  /// template.
  /// </summary>
  [DesignerSerializer("ChartFX.Designer.GalleryObjSerializer,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public sealed class Bar : IPropertyManagerContainer, IGalleryType, IRequiresAmbient, IPersistable, IGalleryDefaults
  {
    #region Constants
    /// <summary>
    /// Default gap, as a percentage of each slot's width, that is cut from both sides of a bar.
    /// </summary>
    const short  c_defaultIntraSeriesGap = 8;
    /// <summary>
    /// Property names in the order the property manager indexes them; each c_ index constant below
    /// must match its name's position here.
    /// </summary>
    static readonly string[]  c_properties = {"Overlap", "ShowMarkers", "IntraSeriesGap", "Template"};
    const int  c_overlap = 0;
    const int  c_showMarkers = 1;
    const int  c_intraSeriesGap = 2;
    const int  c_template = 3;
    #endregion

    #region Fields
    /// <summary>
    /// Tracks which of the four properties were set, so that Save writes only those and Reset
    /// restores defaults; it has no nested managers of its own.
    /// </summary>
    private PropertyManager  m_propertyManager = new PropertyManager(c_properties, new int[0]);
    /// <summary>
    /// Ambient control used to repaint and to refresh gallery flags; it stays null until SetAmbient
    /// is called, and setters then skip repainting.
    /// </summary>
    private IAmbient  m_ctrl;
    /// <summary>
    /// Text handed in through GetAttr and returned by ToString.
    /// </summary>
    private string  m_designString = null;
    private bool  m_overlap;
    private bool  m_showMarkers;
    private short  m_intraSeriesGap = c_defaultIntraSeriesGap;

    /// <summary>
    /// Cached DataTemplate built from m_template; null means the DataTemplate property must rebuild
    /// it on next use.
    /// </summary>
    private SysaVo.WinForms.Internal.Vector.DataTemplate  m_resolvedTemplate;

    private VectorBarValue m_template = (VectorBarValue)VectorBarTemplate.BarDefault;
    #endregion

    #region Constructor
    public Bar()
    {
      // Resolves the default template now, so the cache matches m_template from the start.
      m_resolvedTemplate = new DataTemplate(m_template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));
    }
    public Bar(VectorBarTemplate template)
    {
      // Routes the template through the property manager so it counts as set, and keeps whatever
      // value Set returns.
      m_template = m_propertyManager.Set<VectorBarValue>((VectorBarValue)template, c_template);
      m_resolvedTemplate = new DataTemplate(m_template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));
    }
    #endregion

    #region IPropertyManagerContainer memberimplements
    /// <summary>
    /// Wraps the template value as the only nested container, at the template's property index, so
    /// its own state is saved and restored with this object.
    /// </summary>
    private PropertyManager.ContainerCollection ResolveNestedPropertyManagers() {
      PropertyManager.ContainerCollection coll = new PropertyManager.ContainerCollection(1);
      
      coll.Add(m_template, c_template);
      return coll;
    }
    private void ResolveNestedProperties(BinaryWriter writer, int nBlock, int nIndex, bool bDiff, out bool bExtFlag, 
      out bool bLongFlag) {

      // Writes this object's state first at the given block and index; the nested template follows
      // in block nBlock + 1 at index 0, and RestorePropertyManagers must read in the same order.
      m_propertyManager.SaveState(writer, nBlock, nIndex);

      // Both flags start false, and the nested pass may only raise them through ref.
      bExtFlag = bLongFlag = false;
      ResolveNestedPropertyManagers().ResolveNestedProperties(ref m_propertyManager, writer, nBlock + 1, 0, bDiff, ref bExtFlag, ref bLongFlag);
    }
    void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int nBlock, int nIndex, bool bDiff, out bool bExtFlag, 
      out bool bLongFlag)
    {
      ResolveNestedProperties(writer, nBlock, nIndex, bDiff,out bExtFlag, out bLongFlag);
    }

    private void RestorePropertyManagers(BinaryReader reader, int nBlock, int nIndex, bool bExtFlag) {

      // Reads in the same order ResolveNestedProperties wrote: own state, then the template at the
      // next block.
      m_propertyManager.RestoreFromState(reader, nBlock, nIndex);
      ResolveNestedPropertyManagers().RestorePropertyManagers(ref m_propertyManager, reader, nBlock + 1, 0, bExtFlag);
    }
    void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int nBlock, int nIndex, bool bExtFlag) {
      RestorePropertyManagers(reader, nBlock, nIndex, bExtFlag);
    }

    private void ResetDirty() {
      // Clears dirty tracking on this manager and on the nested template container together.
      ResolveNestedPropertyManagers().ResetDirty(ref m_propertyManager);

    }
    void IPropertyManagerContainer.ResetDirty() {
      ResetDirty();
    }

    private void MakeSetDirty() {
      ResolveNestedPropertyManagers().MakeSetDirty(ref m_propertyManager);
    }
    void IPropertyManagerContainer.MakeSetDirty() {
      MakeSetDirty();
    }

    void IPersistable.Save(IPersistWriter writer) {
      Save(writer);
    }

    /// <summary>
    /// Writes the manager header, then each property only when the manager says it should be
    /// serialized, so unset values stay out of the output.
    /// </summary>
    private void Save(IPersistWriter writer) {
      m_propertyManager.Save(writer);
      if (m_propertyManager.ShouldSerialize(writer, c_overlap))
        writer.Write("Overlap", m_overlap);
      if (m_propertyManager.ShouldSerialize(writer, c_showMarkers))
        writer.Write("ShowMarkers", m_showMarkers);
      if (m_propertyManager.ShouldSerialize(writer, c_intraSeriesGap))
        writer.Write("IntraSeriesGap", m_intraSeriesGap);
      if (m_propertyManager.ShouldSerialize(writer, c_template))
        writer.WriteObject("Template", m_template, typeof(VectorBarValue));
    }

    void IPersistable.Load(IPersistReader reader)
    {
      Load(reader);
    }

    private void Load(IPersistReader reader)
    {
      bool bStyleCompatibility, bsExists;
      VectorBarValue template;
      // The manager is loaded first, because ShouldSerialize below depends on what it read.
      m_propertyManager.Load(reader);
      
      // Compatibility mode is on when bit 0 of the reader style is clear; in that mode a property
      // missing from the input is reset to its default instead of keeping its current value.
      bStyleCompatibility=(((int)reader.Style & 1) == 0);

      bsExists=false;
      if (m_propertyManager.ShouldSerialize(reader, c_overlap))
      {
        bool overlap = false;
        // Read reports whether the key was present, and only a present value is stored, so the
        // field is never overwritten with the local placeholder.
        bsExists = reader.Read("Overlap", ref overlap);
        if (bsExists)
          m_overlap = m_propertyManager.Set<bool>(overlap, c_overlap);
      }
      // When the property was skipped or absent in compatibility mode, it returns to false and its
      // set mark is cleared.
      if (bStyleCompatibility && !bsExists)
        ResetOverlap();

      bsExists=false;
      if (m_propertyManager.ShouldSerialize(reader, c_showMarkers))
      {
        bool showMarkers = false;
        bsExists = reader.Read("ShowMarkers", ref showMarkers);
        if (bsExists)
          m_showMarkers = m_propertyManager.Set<bool>(showMarkers, c_showMarkers);
      }
      if (bStyleCompatibility && !bsExists)
        ResetShowMarkers();

      bsExists=false;
      if (m_propertyManager.ShouldSerialize(reader, c_intraSeriesGap))
      {
        short intraSeriesGap = 0;
        bsExists = reader.Read("IntraSeriesGap", ref intraSeriesGap);
        if (bsExists)
          m_intraSeriesGap = m_propertyManager.Set<short>(intraSeriesGap, c_intraSeriesGap);
      }
      // Reset in compatibility mode restores the default gap of 8, not the placeholder 0.
      if (bStyleCompatibility && !bsExists)
        ResetIntraSeriesGap();

      bsExists=false;
      if (m_propertyManager.ShouldSerialize(reader, c_template))
      {
        // The current template is passed in as the existing object, and bsExists reports whether
        // the key was found.
        template=(VectorBarValue)reader.ReadObject("Template", m_template, typeof(VectorBarValue), out bsExists);
        if (bsExists)
        {
          m_template=m_propertyManager.Set<VectorBarValue>(template, c_template);
          // Drops the cached template so the DataTemplate property rebuilds it from the loaded
          // value.
          m_resolvedTemplate = null;
        }
      }
      if (bStyleCompatibility && !bsExists)
      {
        // Falls back to the default bar template and invalidates the cache, as in the load branch
        // above.
        m_template=m_propertyManager.Reset<VectorBarValue>(c_template, (VectorBarValue)VectorBarTemplate.BarDefault);
        m_resolvedTemplate = null;
      }
    }

    /// <summary>
    /// Serialize only what the user explicitly set.
    /// </summary>
    private bool ShouldSerializeOverlap() {
      return m_propertyManager.IsSet(c_overlap);
    }
    [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
    public void ResetOverlap() {
      // Clears the set mark and returns overlap to false, which makes bars side by side again
      // through GetProperties.
      m_overlap = m_propertyManager.Reset<bool>(c_overlap, false);
    }

    private bool ShouldSerializeShowMarkers() {
      return m_propertyManager.IsSet(c_showMarkers);
    }
    [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
    public void ResetShowMarkers() {
      m_showMarkers = m_propertyManager.Reset<bool>(c_showMarkers, false);
    }

    private bool ShouldSerializeIntraSeriesGap()
    {
      return m_propertyManager.IsSet(c_intraSeriesGap);
    }
    [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
    public void ResetIntraSeriesGap()
    {
      // Resets to c_defaultIntraSeriesGap, the same default the field starts with and DefaultValue
      // declares.
      m_intraSeriesGap = m_propertyManager.Reset<short>(c_intraSeriesGap, c_defaultIntraSeriesGap);
    }

    #endregion

    #region IRequiresAmbient Members
    void IRequiresAmbient.SetAmbient(IAmbient ctrl)
    {
      // Stores the control that setters use to repaint; nothing else reads it until a property
      // changes.
      m_ctrl = ctrl;
    }

    #endregion

    #region IGalleryType Members

    int IGalleryType.GetNumSeries(int nGallery)
    {
      // Every gallery this class handles uses one series per painting pass.
      return 1;
    }

    GalleryProp IGalleryType.GetProperties(int nGallery)
    {
      // Galleries other than Bar, Cube and Gantt start from no flags, but can still get SideBySide
      // and Marker below.
      GalleryProp prop = 0;

      switch (nGallery)
      {
        case (int)Gallery.Bar:
          prop = GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.UseIniValues;
          break;
        case (int)Gallery.Cube:
          prop = GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.NoValueClipping;
          break;
        case (int)Gallery.Gantt:
          // Gantt has the Bar flags plus AlwaysHorz; Cube omits Stacked and UseIniValues and adds
          // NoValueClipping.
          prop = GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.UseIniValues | GalleryProp.AlwaysHorz;
          break;
      }

      // Overlap and ShowMarkers are folded in here, which is why their setters ask for these flags
      // again.
      if (!m_overlap)
        prop |= GalleryProp.SideBySide;

      if (m_showMarkers)
        prop |= GalleryProp.Marker;

      return prop;
    }

    object IGalleryType.GetAttr(int nGallery, GalleryAttribute attr, object value, PaintMarkBase mark)
    {
      switch(attr){
        case GalleryAttribute.DesignString:
          // Keeps the value as the display text when it is a string, otherwise null; every
          // attribute returns null.
          m_designString=value as string;
          return null;
      }
      return null;
    }
    #endregion

    #region IGalleryDefaults Members
    private DataTemplate DataTemplate {
      get {
        // No template is resolved when the value is null, casts to template 0, or has empty
        // template text, so callers fall back to default attributes and plain drawing.
        if (m_template == null || (VectorBarTemplate)m_template == 0 || string.IsNullOrEmpty(m_template.Template))
          return null;
        if (m_resolvedTemplate == null)
        {
          // Lazily rebuilds the cache after any setter or Load cleared it.
          m_resolvedTemplate = new DataTemplate(m_template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));
        }
        return m_resolvedTemplate;
      }
    }

    object IGalleryDefaults.GetAttribute(AttributeCode attributeCode)
    {
      // Defaults come from the resolved template when there is one; otherwise null means no
      // default for this attribute.
      if (DataTemplate != null)
        return DataTemplate.GetDefaultValue(attributeCode);
      return null;
    }

    System.Collections.IEnumerator IGalleryDefaults.GetAttributeKeys()
    {
      if (DataTemplate != null)
        return DataTemplate.GetDefaultValueKeys();
      return null;
    }
    #endregion

    #region Methods
    public override string ToString()
    {
      // The design text set through GetAttr takes priority over the fixed name.
      if (m_designString != null)
        return m_designString;
      return "Bar";
    }
    #endregion
    
    #region Public properties

    [XmlDescription("Bar.Template")]
    [NotifyParentProperty(true), DefaultValue(VectorBarTemplate.BarDefault), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public VectorBarValue Template {
      get {
        return m_template;
      }
      set {
        // The cache is cleared before repainting so the next paint resolves the new template; size
        // flags are raised because templates can change layout.
        m_template = m_propertyManager.Set<VectorBarValue>(value, c_template);
        m_resolvedTemplate = null;
        if (m_ctrl != null)
          m_ctrl.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
      }
    }

    [XmlDescription("Bar.IntraSeriesGap")]
    [NotifyParentProperty(true), DefaultValue(c_defaultIntraSeriesGap)]
    public short IntraSeriesGap
    {
      get
      {
        return m_intraSeriesGap;
      }
      set
      {
        // The gap is stored as given; ApplyIntraSeriesGap ignores values of zero or less and caps
        // larger ones at 100 percent.
        m_intraSeriesGap = m_propertyManager.Set<short>(value, c_intraSeriesGap);
        if (m_ctrl != null)
          m_ctrl.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
      }
    }

    [DefaultValue(false)]
    [XmlDescription("Bar.Overlap")]
    [NotifyParentProperty(true)]
    public bool Overlap {
      get {
        return m_overlap;
      }
      set {
        // Overlap decides the SideBySide flag, so the control's cached typeProp is recomputed from
        // GetProperties before repainting.
        m_overlap = m_propertyManager.Set<bool>(value, c_overlap);
        if(m_ctrl != null){
          AttributesBase _attr = m_ctrl.GlobalAttributes;
          _attr.typeProp = _attr.galleryType.GetProperties((int)_attr.gallery);
          m_ctrl.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
        }
      }
    }

    [DefaultValue(false)]
    [XmlDescription("Bar.ShowMarkers")]
    [NotifyParentProperty(true)]
    public bool ShowMarkers {
      get {
        return m_showMarkers;
      }
      set {
        // Marker display comes from the Marker flag in GetProperties, so typeProp is refreshed
        // here as it is for Overlap.
        m_showMarkers = m_propertyManager.Set<bool>(value, c_showMarkers);
        if (m_ctrl != null) {
          AttributesBase _attr = m_ctrl.GlobalAttributes;
          _attr.typeProp = _attr.galleryType.GetProperties((int)_attr.gallery);
          m_ctrl.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
        }
      }
    }
    #endregion
    
    #region Internal parts of Paint

    void IGalleryType.Paint(PaintMarkBase paintMark, AttributesBase[] attr, LogicalItem[][] items)
    {
      // 2D charts or a single series: paint through the enumerator
      if (!paintMark.IsFlag(AttributesFlags.Show3D) || items.Length == 1)
      {
        // For the 2D path the face set is computed once, from the first attribute's series, and
        // shared by every point.
        Face faces = GetValueFaces(paintMark, attr[0].seriesIndex);
        LogicalItemPainterDelegate painter = ApplySideBySideOffset(paintMark, faces, m_intraSeriesGap);

        // A template is chosen only when actually painting and a template text exists; otherwise
        // attr[0].m_template keeps its existing value.
        if (!paintMark.m_measureOnly && Template != null && !string.IsNullOrEmpty(Template.Template))
        {
          bool bBarGantt = false;

          foreach (LogicalItem item in items[0])
          {
            if (item.IsEndMarker || item.IsHidden)
              continue;

            if (item.slotWidth == 0)
              continue;

            // One visible, non-empty slot of 3 pixels or less turns templates off for the whole
            // series; widths 10 and 2, for example, give a null template.
            bBarGantt |= item.slotWidth <= 3;
          }

          // templates are not used when the bars are too narrow
          attr[0].m_template = bBarGantt ? null : DataTemplate;
        }

        // Each item goes through the painter, which applies the gap and then PaintFlat or
        // PaintGraph.
        paintMark.EnumerateLogicalItems(items[0], attr[0], painter);
        return;
      }

      // Counts points in either direction; first 2 and last 6 give 5 points, indexed 0 to 4 in
      // each series' item array.
      int iPointsSeries = Math.Abs(paintMark.m_lastPoint - paintMark.m_firstPoint) + 1;
      for (int points = 0; points < iPointsSeries; points++)
      {
        // Faces depend on all series' values at this point, so they are recomputed for each point
        // before any series at that point is drawn.
        Face[] faces = CalculateFaces(paintMark, items, points, attr);

        for (int series = 0; series < items.Length; series++)
        {
          // hidden series
          if (items[series] == null) continue;

          // The offset into the item array differs from the point's own index, which is the one
          // used for per-point attributes and hit testing.
          int pointIndex = items[series][points].pointIndex;
          AttributesBase pointAttr = paintMark.GetPointAttributes(attr[series], pointIndex);

          // The gap is applied in place on the shared item array, narrowing it for any later
          // reader of that item.
          ApplyIntraSeriesGap(m_intraSeriesGap, ref items[series][points]);
          PaintGraph(paintMark, pointAttr, ref items[series][points], faces[series]);

          // stop as soon as the hit test finds its point
          if (paintMark.HitTestPoint(attr[series].seriesIndex, pointIndex))
            return;
        }
      }
    }

    /// <summary>
    /// Builds the 2D-path painter, whose context carries the shared faces and the gap percentage;
    /// 3D uses PaintShifted (PaintGraph) and 2D uses PaintCentered (PaintFlat).
    /// </summary>
    internal static LogicalItemPainterDelegate ApplySideBySideOffset(PaintMarkBase paintMark, Face initialFaces, int intraSeriesGap)
    {
      SideBySideContext context = new SideBySideContext();
      context.faces = initialFaces;
      context.sideIndex = intraSeriesGap;

      if (paintMark.IsFlag(AttributesFlags.Show3D))
        return new LogicalItemPainterDelegate(context.PaintShifted);
      return new LogicalItemPainterDelegate(context.PaintCentered);
    }

    private static void ApplyIntraSeriesGap(int intraSeriesGap, ref LogicalItem logicalItem)
    {
      // Zero or negative gaps leave the item untouched.
      if (intraSeriesGap <= 0)
        return;

      int slotWidth = logicalItem.slotWidth;
      // Integer percentage of the slot: slot 40 with gap 8 gives 320 / 100 = 3, so the bar starts
      // 3 pixels later and is 34 wide.
      int gap = (slotWidth * Math.Min(intraSeriesGap, 100)) / 100;

      // Slots wider than 4 lose at least one pixel per side: slot 10 with gap 8 gives 0, raised to
      // 1, so the width becomes 8; a slot of 4 stays unchanged.
      if (slotWidth > 4)
        gap = Math.Max(gap, 1);

      logicalItem.xValuePixel += gap;
      logicalItem.slotWidth -= gap * 2;
    }

    /// <summary>
    /// Painter for stacked bars; unlike ApplySideBySideOffset its context applies no gap.
    /// </summary>
    internal static LogicalItemPainterDelegate CreateStackedPainter(PaintMarkBase paintMark, Face initialFaces)
    {
      StackedContext context = new StackedContext();
      context.faces = initialFaces;

      if (paintMark.IsFlag(AttributesFlags.Show3D))
        return new LogicalItemPainterDelegate(context.Paint3D);
      return new LogicalItemPainterDelegate(context.PaintFlat);
    }

    static Face GetValueFaces(PaintMarkBase paintMark, int series)
    {
      // Series alone on their axis, or any 2D chart, get every face.
      Face facesToPaint = Face.All;
      bool otherSeriesAbove = paintMark.m_scaleInfo.HasSeriesAbove(series);
      bool otherSeriesBelow = paintMark.m_scaleInfo.HasSeriesBelow(series);

      if ((otherSeriesAbove || otherSeriesBelow) && paintMark.IsFlag(AttributesFlags.Show3D))
      {
        // In a 3D stack the four sides are always drawn, and the end caps are added below only
        // where the stack ends.
        facesToPaint = Face.Front | Face.Back | Face.Right | Face.Left;
        // During hit testing the end caps are left off for stacked series.
        if (!paintMark.m_hitTesting)
        {
          // only the ends of the stack get end faces
          if (!otherSeriesAbove)
            facesToPaint |= Face.Top;
          
          if (!otherSeriesBelow) 
            facesToPaint |= Face.Bottom;
        }
      }

      return facesToPaint;
    }

    static Face[] CalculateFaces(PaintMarkBase paintMark, LogicalItem[][] items, int points, AttributesBase[] attr)
    {
      Face[] faces = new Face[items.Length];

      // Stacking counts when several stacks exist on the scale or the global attributes stack at
      // all.
      bool bStacked = paintMark.m_scaleInfo.m_multiStacked || paintMark.m_attributesGlobal.stacked != Stacked.No;

      if (!bStacked)
      {
        for (int i = 0; i < items.Length; i++)
        {
          if (items[i] != null)
            faces[i] = Face.All;
        }
        return faces;
      }

      double maxVal, minVal;
      int maxEnd, minEnd;

      maxVal = minVal = 0;
      maxEnd = minEnd = 0;

      for (int i = 0; i < items.Length; i++)
      {
        // if hidden!
        if (items[i] == null)
          continue;

        // Stacked series always get their four sides; Top and Bottom go only to the lowest and
        // highest values in each stack.
        faces[i] = Face.Front | Face.Back | Face.Right | Face.Left;

        double value = items[i][points].yValue;

        // Series 0, or any series not stacked on its predecessor, starts a new stack.
        bool bStartStack = !paintMark.m_scaleInfo.IsSeriesStacked(attr[i].seriesIndex) || i == 0;

        if (bStartStack)
        {
          // close the previous stack
          if (i > 0)
          {
            // Before starting a new stack, its predecessor's lowest member gets a bottom and its
            // highest a top.
            faces[minEnd] |= Face.Bottom;
            faces[maxEnd] |= Face.Top;
          }
          minVal = maxVal = value;
          minEnd = maxEnd = i;
        }
        else if (value < minVal)
        {
          // Tracks the extremes of the current stack: values 5, 2, 9 give minEnd 1 and maxEnd 2.
          // Because of else-if, a value equal to the current extreme keeps the earlier series.
          minVal = value;
          minEnd = i;
        }
        else if (value > maxVal)
        {
          maxVal = value;
          maxEnd = i;
        }
      }

      // Closes the last stack, which the loop never closes itself.
      faces[minEnd] |= Face.Bottom;
      faces[maxEnd] |= Face.Top;

      return faces;
    }

    static void PaintFlat(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem point, Face initialFaces)
    {
      // Any non-zero bar shape is drawn as a 3D solid, even on this flat path.
      if (attr.barShape != 0)
      {
        PaintGraph(paintMark, attr, ref point, initialFaces);
        return;
      }

      // Templates replace plain drawing only when painting and the series has a resolved template
      // from Paint.
      if (!paintMark.m_measureOnly && attr.m_template != null)
      {
        PaintCustomized(paintMark, attr, ref point, initialFaces);
        return;
      }

      Brush lineBrush = paintMark.GetFillBrush(attr);
      Pen linePen = paintMark.GetBorderPen(attr);
      int lineX, lineWidth, valuePixel, fromValuePixel;
      Rectangle fill;

      lineX = point.xValuePixel;
      lineWidth = point.slotWidth;
      // A negative slot width runs backwards from xValuePixel, so the start is moved back and the
      // width made positive.
      if (lineWidth < 0)
      {
        lineX += lineWidth;
        lineWidth = -lineWidth;
      }

      valuePixel = point.yValuePixel;
      fromValuePixel = ComputeFromValuePixel(paintMark, attr, point, lineWidth, valuePixel);

      if (paintMark.m_scaleInfo.m_horizontalChart)
      {
        // On horizontal charts the value axis is x, so the rectangle spans from the lower of the
        // two value pixels along x, with the slot on y.
        fill = new Rectangle(Math.Min(valuePixel, fromValuePixel), lineX,
          Math.Abs(fromValuePixel - valuePixel), lineWidth);

        // A zero-length bar without borders gets one pixel so it still shows.
        if (fill.Width == 0 && attr.IsFlag(AttributesFlags.NoBorders))
          fill.Width += 1;
      }
      else
      {
        fill = new Rectangle(lineX, Math.Min(valuePixel, fromValuePixel),
          lineWidth, Math.Abs(fromValuePixel - valuePixel));

        if (fill.Height == 0 && attr.IsFlag(AttributesFlags.NoBorders))
          fill.Height += 1;
      }

      // With no pen, or a fully transparent one, only the fill is drawn, and a missing brush draws
      // nothing.
      if (linePen == null || linePen.Color.A == 0)
      {
        if (lineBrush != null)
          paintMark.m_gx.PaintRectangle(lineBrush, null, fill);
        return;
      }

      // A rectangle under one pixel in either dimension is drawn as a line: vertical at the left
      // edge when it has height, otherwise horizontal along the top.
      if (fill.Width < 1 || fill.Height < 1)
      {
        // too thin for a rectangle, draw a line instead
        if (fill.Height >= 1)
          paintMark.m_gx.DrawLine(linePen, fill.Left, fill.Top, fill.Left, fill.Bottom);
        else
          paintMark.m_gx.DrawLine(linePen, fill.Left, fill.Top, fill.Right, fill.Top);
        return;
      }

      paintMark.m_gx.PaintRectangle(lineBrush, linePen, fill);
    }

    static void PaintGraph(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem point, Face initialFaces)
    {
      ScaleInfoBase scaleInfo;
      int depth, left, width, valuePixel, fromValuePixel;
      bool isCube;
      Brush brushClipped;
      Point3D origin = new Point3D();
      Point3D end = new Point3D();
      Flag3D flags;
      Brush brushAnother;
      Pen borderPen;
      int val0, val1;

      // Outside measuring, the border effect is merged into the face mask passed to the 3D engine.
      if (!paintMark.m_measureOnly)
        initialFaces |= (Face)attr.borderEffect;

      scaleInfo = paintMark.m_scaleInfo;

      // Negative depth pixels are clamped to the front plane.
      depth = Math.Max(point.zPixel, 0);
      left = point.xValuePixel;
      width = point.slotWidth;
      if (width < 0)
      {
        left += width;
        width = -width;
      }

      valuePixel = point.yValuePixel;
      // For cubes this returns a value pixel one slot width away, which gives the cube its square
      // front.
      fromValuePixel = ComputeFromValuePixel(paintMark, attr, point, width, valuePixel);
      isCube = attr.gallery == Gallery.Cube;

      // nothing to paint for an empty bar
      if ((isCube || ((ushort)point.flags & 3) != 0) && valuePixel == fromValuePixel)
        return;

      brushClipped = null;
      if (((ushort)point.flags & 3) != 0)
      {
        int transSign = attr.axisY.GetSign(scaleInfo);
        // bPositive compares value and base along the Y axis sign, and bVisible asks whether the
        // positive end of the value axis faces the viewer; these two and bit 0 of the flags decide
        // whether the clipped brush and both caps are used.
        bool bPositive = transSign * valuePixel < transSign * fromValuePixel;
        Point3D visiblePoint;
        bool bVisible;
        if (scaleInfo.m_horizontalChart)
          bVisible = paintMark.m_engine3D.IsVisible(100, 0, 0, out visiblePoint);
        else
          bVisible = paintMark.m_engine3D.IsVisible(0, 100, 0, out visiblePoint);

        if ((bPositive == bVisible) == (((ushort)point.flags & 1) == 0))
        {
          brushClipped = paintMark.m_brushClipped;
          initialFaces |= Face.Top | Face.Bottom;
        }
      }

      // A zero-length 2D bar without borders is stretched by one pixel, as PaintFlat does.
      if (valuePixel == fromValuePixel && !attr.IsFlag(AttributesFlags.Show3D) && attr.IsFlag(AttributesFlags.NoBorders))
        fromValuePixel++;

      // Horizontal charts swap roles: x becomes the value span and y the slot. For left 10, width
      // 20, value 100 and base 40 the result is left 40, width 60, and y from 9 to 28.
      if (scaleInfo.m_horizontalChart)
      {
        int lastOffset = width - 1;
        width = valuePixel - fromValuePixel;
        valuePixel = left + lastOffset;
        BorderColors.Swap(ref left, ref fromValuePixel);
        valuePixel--;
        fromValuePixel--;
        // Keeps valuePixel as the smaller y, so origin is always the upper corner.
        if (valuePixel > fromValuePixel)
          BorderColors.Swap(ref valuePixel, ref fromValuePixel);
      }

      origin.x = left;
      origin.y = valuePixel;
      origin.z = depth;

      // The solid spans the slot on x, value to base on y, and the item's slot depth on z.
      end.x = left + width;
      end.y = fromValuePixel;
      end.z = depth + point.slotDepth;

      flags = Flag3D.None;
      if (scaleInfo.m_horizontalChart)
        flags |= Flag3D.Horizontal;
      if (attr.IsFlag(AttributesFlags.InternalBorder))
        flags |= Flag3D.InternalBorder;

      brushAnother = paintMark.GetFillBrush(attr);
      borderPen = paintMark.GetBorderPen(attr);
      // The fill color is selected on the engine before any shape call, since the shape routines
      // draw with the selected color.
      paintMark.m_engine3D.SelectColor(paintMark.m_gx, brushAnother, attr.color, attr.borderEffect);

      // Shapes other than the four listed draw nothing.
      switch (attr.barShape)
      {
        case BarShape.Rectangle:
          paintMark.m_engine3D.Cuboid(paintMark.m_gx, origin, end, brushAnother, borderPen, brushClipped, initialFaces, flags);
          break;
        case BarShape.Cylinder:
          paintMark.m_engine3D.Cylinder(paintMark.m_gx, origin, end, brushAnother, borderPen, brushClipped, initialFaces, flags);
          break;
        case BarShape.Cone:
        case BarShape.Pyramid:
          val0 = 0;
          val1 = 0;
          // For stacked cones and pyramids, val0 is the pixel length of the stack total and val1
          // that of the bar's base value, both measured from the zero pixel; unstacked shapes pass
          // 0 for both.
          if (attr.stacked != Stacked.No)
          {
            double pointTotal;
            // Stacked100 totals are 1 when the Y labels are percentages and 100 otherwise,
            // matching the scale the values are plotted on.
            if (attr.stacked != Stacked.Stacked100)
              pointTotal = point.pointTotal;
            else if (attr.axisY.LabelsFormat.IsPercentage)
              pointTotal = 1;
            else
              pointTotal = 100;

            int zeroPixel = attr.axisY.ValueToAbsolute(scaleInfo, attr.scaleY, 0d);
            val0 = Math.Abs(attr.axisY.ValueToAbsolute(scaleInfo, attr.scaleY, pointTotal) - zeroPixel);
            val1 = Math.Abs(attr.axisY.ValueToAbsolute(scaleInfo, attr.scaleY, point.yFromValue) - zeroPixel);
          }

          if (attr.barShape == BarShape.Cone)
            paintMark.m_engine3D.Cone(paintMark.m_gx, origin, end, brushAnother, borderPen, brushClipped, initialFaces, flags, val0, val1);
          else
            paintMark.m_engine3D.Pyramid(paintMark.m_gx, origin, end, brushAnother, borderPen, brushClipped, initialFaces, flags, val0, val1, 4);
          break;
      }
    }

    static int ComputeFromValuePixel(PaintMarkBase paintMark, AttributesBase attr, LogicalItem point, int slotWidth, int valuePixel)
    {
      int fromValuePixel;

      // cubes are as tall as they are wide
      if (attr.gallery == Gallery.Cube)
        fromValuePixel = valuePixel + ((point.yFromValuePixel < valuePixel) ? -slotWidth : slotWidth);
      else
        fromValuePixel = point.yFromValuePixel;

      // clip to the plot area
      if (paintMark.m_scaleInfo.m_horizontalChart)
      {
        // Clamping into the series bounds keeps bars whose base lies off the plot from drawing
        // past it.
        fromValuePixel = Math.Min(fromValuePixel, attr.bounds.Right);
        fromValuePixel = Math.Max(fromValuePixel, attr.bounds.Left);
      }
      else
      {
        fromValuePixel = Math.Min(fromValuePixel, attr.bounds.Bottom);
        fromValuePixel = Math.Max(fromValuePixel, attr.bounds.Top);
      }

      return fromValuePixel;
    }

    private static void PaintCustomized(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem point, Face initialFaces) {
      // Bar specific...
      int left, width;
      // Builds the viewport exactly as PaintFlat builds its rectangle, so template and plain bars
      // cover the same pixels.
      left = point.xValuePixel;
      width = point.slotWidth;
      if (width < 0)
      {
        left += width;
        width = -width;
      }

      int valuePixel = point.yValuePixel;
      int fromValuePixel = ComputeFromValuePixel(paintMark, attr, point, width, valuePixel);

      Rectangle viewport;
      if (paintMark.m_scaleInfo.m_horizontalChart)
      {
        viewport = new Rectangle(Math.Min(valuePixel, fromValuePixel), left, Math.Abs(fromValuePixel - valuePixel), width);

        if (viewport.Width == 0 && attr.IsFlag(AttributesFlags.NoBorders))
        {
          viewport.Width += 1;
        }
      }
      else
      {
        viewport = new Rectangle(left, Math.Min(valuePixel, fromValuePixel), width, Math.Abs(fromValuePixel - valuePixel));

        if (viewport.Height == 0 && attr.IsFlag(AttributesFlags.NoBorders))
        {
          viewport.Height += 1;
        }
      }

      // Non-null here, because PaintFlat calls this only when the series has a template.
      DataTemplate dataTemplate = attr.m_template;
      if (attr.stacked != Stacked.No)
      {
        // Stacked series use a variant of the template chosen by which end caps this bar has.
        StackTemplateSet templateSet = new StackTemplateSet(dataTemplate);
        dataTemplate = templateSet.GetStackTemplate(initialFaces);
      }

      foreach (Binding binding in dataTemplate.Bindings)
      {
        // NonLastStack is set true only when the bar has both bottom and top faces; every other
        // binding is filled from the point and its attributes.
        if (binding.Name == "NonLastStack")
          binding.Value = ((initialFaces & Face.Bottom) != 0) && ((initialFaces & Face.Top) != 0);
        else
          ResourceKeys.BindTemplate(dataTemplate, binding, paintMark, attr, point);
      }

      dataTemplate.Paint(paintMark.m_gx, viewport, 1f, (DataTemplatePaintFlags)2);
    }

    #endregion

    /// <summary>
    /// Painter state for the 2D path: the shared face mask and the gap percentage, applied to each
    /// item only when more than one series is side by side.
    /// </summary>
    private sealed class SideBySideContext
    {
      public Face faces;
      public int sideIndex;

      public void PaintShifted(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem item)
      {
        // A single side-by-side series keeps its full slot width.
        if (paintMark.m_scaleInfo.m_sideBySideCount > 1)
          ApplyIntraSeriesGap(sideIndex, ref item);
        PaintGraph(paintMark, attr, ref item, faces);
      }

      public void PaintCentered(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem item)
      {
        if (paintMark.m_scaleInfo.m_sideBySideCount > 1)
          ApplyIntraSeriesGap(sideIndex, ref item);
        PaintFlat(paintMark, attr, ref item, faces);
      }
    }

    /// <summary>
    /// Painter state for stacked bars: the face mask only, with no gap applied.
    /// </summary>
    private sealed class StackedContext
    {
      public Face faces;

      public void Paint3D(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem item)
      {
        PaintGraph(paintMark, attr, ref item, faces);
      }

      public void PaintFlat(PaintMarkBase paintMark, AttributesBase attr, ref LogicalItem item)
      {
        Bar.PaintFlat(paintMark, attr, ref item, faces);
      }
    }
  }
}
