/*
 * Two null-handling choices, Ignore being the zero default.
 */
namespace SysaVo.WinForms.Data
{
    public enum NullUsage
    {
        Ignore = 0,
        AssumeValue = 1,
    }
}
