namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A link attached to a hot spot.
	/// </summary>
	public interface ILink
	{
		string Url { get; set; }
	}
}
