/*
 * Public enumeration of four element colors, used as keys for IAdornmentHost.GetElementColor and
 * SetBackColor.
 */
namespace ChartFX.WinForms.Adornments.Internal
{
    public enum AdornmentElementColor
    {
        Background,
        AlternateBackground,
        Border,
        AlternateBorder
    }
}
