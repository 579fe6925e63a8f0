/*
 * Public enumeration naming which of four parts IAdornment.Draw and RecalcLayout act on.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    public enum AdornmentItem
    {
        Border,
        InternalBorder,
        InternalRectBorder,
        Background
    }
}
