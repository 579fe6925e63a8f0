/*
 * Two interval-origin choices, Fixed being the zero default.
 */
namespace SysaVo.WinForms.Data
{
    public enum IntervalOriginMode
    {
        Fixed = 0,
        FirstRecord = 1,
    }
}
