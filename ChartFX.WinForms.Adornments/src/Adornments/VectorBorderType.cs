/*
 * Public vector border styles valued 0 to 4; Browsable(false) hides Custom from property grids.
 */
namespace ChartFX.WinForms.Adornments
{
    using System.ComponentModel;

    public enum VectorBorderType
    {
        [Browsable(false)]
        Custom,
        Default,
        Basic,
        Round,
        RoundShadow
    }
}
