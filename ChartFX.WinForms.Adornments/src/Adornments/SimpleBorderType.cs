/*
 * Public enumeration of twelve simple border styles, valued 0 (None) to 11 in order.
 */
namespace ChartFX.WinForms.Adornments
{
    public enum SimpleBorderType
    {
        None,
        Color,
        Dark,
        Light,
        SunkenOuter,
        SunkenInner,
        RaisedOuter,
        RaisedInner,
        Raised,
        Etched,
        Bump,
        Sunken
    }
}
