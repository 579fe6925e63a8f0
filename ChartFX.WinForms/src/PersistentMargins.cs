/*
 * Extends Margins so its four sides can be written to a persistence writer under the names Left,
 * Right, Top and Bottom, and read back from a reader.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ChartFX.WinForms
{
  using StringAlignment=System.Drawing.StringAlignment;
  internal class PersistentMargins : Margins, SysaVo.WinForms.Internal.IPersistable
  {

    public PersistentMargins(int left, int top, int right, int bottom) : base (left, top, right, bottom)
    {
    }

    /// <summary>
    /// Copies the four sides of an existing Margins.
    /// </summary>
    public PersistentMargins(Margins original) : base (original.Left, original.Top, original.Right, original.Bottom)
    {
    }

    #region Persistence Code
    void SysaVo.WinForms.Internal.IPersistable.Save(SysaVo.WinForms.Internal.IPersistWriter writer)
    {
      writer.Write("Left", Left);
      writer.Write("Right", Right);
      writer.Write("Top", Top);
      writer.Write("Bottom", Bottom);
    }

    void SysaVo.WinForms.Internal.IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader)
    {
      // Each side is assigned only when Read returns true, so a side with no stored entry keeps
      // its current value.
      int v = Left;
      if (reader.Read("Left", ref v))
        Left = v;
      if (reader.Read("Right", ref v))
        Right = v;
      if (reader.Read("Top", ref v))
        Top = v;
      if (reader.Read("Bottom", ref v))
        Bottom = v;
    }
    #endregion
  }  
}
