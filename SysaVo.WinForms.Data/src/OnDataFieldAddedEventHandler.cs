namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Delegate type taking one DataField and returning nothing.
    /// </summary>
    public delegate void OnDataFieldAddedEventHandler (DataField dataField);
}
