/*
 * Event data for owner-drawn command items. DrawItemCmdEventArgs carries the graphics, font,
 * bounds, index, sub-index, state and an extra parameter, and all of them stay writable.
 * MeasureItemCmdEventArgs fixes graphics, index and sub-index at construction, and a handler
 * reports the size through ItemWidth and ItemHeight, which start at 0. RenderItemCmdEventArgs
 * holds only an index and a sub-index, and both are 0 until set.
 */
using System;
using System.Drawing;

namespace SysaVo.WinForms.Internal
{
  /// <exclude />
  public class DrawItemCmdEventArgs : EventArgs
  {
    private Graphics graphics;
    private int index;
    private Rectangle bounds;
    private DrawItemCmdState state;
    private int subIndex;
    private int param;
    private Font font;

    public Graphics Graphics
    {
      get { return graphics; }
      set { graphics = value; }
    }

    public int Index
    {
      get { return index; }
      set { index = value; }
    }

    public Rectangle Bounds
    {
      get { return bounds; }
      set { bounds = value; }
    }

    public DrawItemCmdState State
    {
      get { return state; }
      set { state = value; }
    }

    public int SubIndex
    {
      get { return subIndex; }
      set { subIndex = value; }
    }

    public int Param
    {
      get { return param; }
      set { param = value; }
    }

    public Font Font
    {
      get { return font; }
      set { font = value; }
    }

    /// <summary>
    /// Assigns through the public setters; note that font comes second and nParam last, not in
    /// property order.
    /// </summary>
    public DrawItemCmdEventArgs(Graphics g, Font font, Rectangle r, int nIndex, DrawItemCmdState nState, int nSubIndex, int nParam)
    {
      this.Graphics = g;
      this.Index = nIndex;
      this.Bounds = r;
      this.State = nState;
      this.SubIndex = nSubIndex;
      this.Param = nParam;
      this.Font = font;
    }
  }

  /// <exclude />
  public sealed class MeasureItemCmdEventArgs : EventArgs
  {
    /// <summary>
    /// Leaves ItemWidth and ItemHeight at 0, so a handler that does not set them reports an empty
    /// size.
    /// </summary>
    public MeasureItemCmdEventArgs(Graphics g, Font font, int nIndex, int nSubIndex)
    {
      Graphics = g;
      Index = nIndex;
      Font = font;
      SubIndex = nSubIndex;
    }

    public Graphics Graphics { get; private set; }

    public int Index { get; private set; }

    public int ItemWidth { get; set; }

    public int ItemHeight { get; set; }

    /// <summary>
    /// Unlike Graphics, Index and SubIndex, Font can still be changed after construction.
    /// </summary>
    public Font Font { get; set; }

    public int SubIndex { get; private set; }
  }

  /// <exclude />
  public sealed class RenderItemCmdEventArgs : EventArgs
  {
    private int index;
    private int subIndex;

    /// <summary>
    /// Index and SubIndex start at 0, so a caller has to set them before raising the event.
    /// </summary>
    public RenderItemCmdEventArgs()
    {
    }

    public int Index
    {
      get { return index; }
      set { index = value; }
    }

    public int SubIndex
    {
      get { return subIndex; }
      set { subIndex = value; }
    }

  }
}
