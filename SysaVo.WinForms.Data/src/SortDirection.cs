namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Sort order, Ascending being the zero default value.
    /// </summary>
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,
    }
}
