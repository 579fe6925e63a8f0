/*
 * Holds the brushes, pens, font, spacing and style used to paint a command, and fills a background
 * through an optional painter. Dispose releases the two separator pens, brushBack and
 * brushTextDisabled and sets them to null; brushText, fontText and painterBack are not disposed
 * here.
 */
using System;
using System.Drawing.Design;
using System.Drawing;

namespace SysaVo.WinForms.Internal
{
  public struct CommandPaint : IDisposable
  {
    public IPainter painterBack;
    public Brush brushBack;
    public Pen penSeparatorDark;
    public Pen penSeparatorLight;
    public Brush brushText;
    public SolidBrush brushTextDisabled;
    public Font fontText;
    public int xGapText;
    public CommandStyles cmdStyle;
    public int imageGap;

    /// <summary>
    /// Draws nothing when painterBack is null; brushBack is not used by this method.
    /// </summary>
    public void DrawBackground(IGraphicsEx gx, Rectangle r)
    {
      if (painterBack != null)
        painterBack.Paint(gx, r);
    }

    public void Dispose()
    {
      // The null checks let Dispose run more than once; because this is a struct, nulling a field
      // affects only the copy Dispose ran on.
      if (penSeparatorDark != null)
      {
        penSeparatorDark.Dispose();
        penSeparatorDark = null;
      }
      if (penSeparatorLight != null)
      {
        penSeparatorLight.Dispose();
        penSeparatorLight = null;
      }
      if (brushBack != null)
      {
        brushBack.Dispose();
        brushBack = null;
      }
      if (brushTextDisabled != null)
      {
        brushTextDisabled.Dispose();
        brushTextDisabled = null;
      }
    }
  }
}
