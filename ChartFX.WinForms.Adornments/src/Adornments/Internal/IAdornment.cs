/*
 * Disposable contract for a pluggable painter that draws a whole rectangle or one AdornmentItem,
 * recalculates layout and reports internal offsets per dock area.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    using System;
    using System.Drawing;
    using SysaVo.WinForms.Internal;

    public interface IAdornment : IDisposable
    {
        void Draw(IGraphicsEx gx, Rectangle r, Color clrExternal);
        /// <summary>
        /// Returns the flags in effect, and the ref parameters let it change the rectangle and both
        /// info structs.
        /// </summary>
        AdornmentFlags Draw(AdornmentItem adornment, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo);
        void RecalcLayout(AdornmentItem adornment, ref Rectangle r, ref Rectangle rBack, int nParam);

        void GetInternalOffset(IAdornment adornment, DockArea dockArea, out int nFrom, out int nTo);

        AdornmentFlags Flags { get; }
        Color Color { get; set; }
        IAdornmentHost Host { get; set; }
    }

    
}
