/*
 * Public contract that exposes only a readable and writable Color for a border adornment.
 */
namespace ChartFX.WinForms.Adornments
{
    using ChartFX.WinForms.Adornments.Internal;
    using System.Drawing;
    using SysaVo.WinForms.Internal;

    public interface IBorderAdornment 
    {
        Color Color { get; set; }
    }
}
