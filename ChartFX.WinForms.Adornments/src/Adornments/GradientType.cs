/*
 * Public enumeration of six gradient kinds, valued 0 to 5 in declaration order.
 */
namespace ChartFX.WinForms.Adornments
{
    public enum GradientType
    {
        Horizontal,
        Vertical,
        BackwardDiagonal,
        ForwardDiagonal,
        Radial,
        Angled
    }
}
