/*
 * DockArea and DockBorder are valued from 0 in order and feed IAdornment.GetInternalOffset,
 * AdornmentInfo and host background painting.
 */
namespace ChartFX.WinForms
{
    public enum DockArea
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public enum DockBorder
    {
        None,
        External,
        Internal,
        Frame
    }
}
