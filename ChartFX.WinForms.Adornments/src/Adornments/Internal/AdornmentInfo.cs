/*
 * Mutable struct bundling what an adornment draw call needs: host, outside and back adornments,
 * colors, back rectangle, suppression switches, offset and dock border. IAdornment.Draw takes it
 * by ref, so changes reach the caller.
 */
using System.Runtime.CompilerServices;
using System.Drawing;

namespace ChartFX.WinForms.Adornments.Internal
{
    public struct AdornmentInfo
    {
        public IAdornmentHost host;
        public IAdornment adornmentOutside;
        public IAdornment adornmentBack;
        public int nParam;
        public Color clrBack;
        public Color clrExternal;
        public Rectangle rBack;
        public bool bNoBack;
        public bool bNoAdornment;
        public Point ptOffset;
        public DockBorder dockBorder;
    }
}
