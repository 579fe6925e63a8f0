/*
 * Two ends, Right being the zero default value.
 */
namespace SysaVo.WinForms.Data
{
    public enum EndPoint
    {
        Right = 0,
        Left = 1,
    }
}
