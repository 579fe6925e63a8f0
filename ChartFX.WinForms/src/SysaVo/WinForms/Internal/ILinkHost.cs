namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// The control that owns the links of its hot spots.
	/// </summary>
	public interface ILinkHost
	{
	}
}
