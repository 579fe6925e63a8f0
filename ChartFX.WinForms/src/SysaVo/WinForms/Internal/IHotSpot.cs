namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A chart element that can carry a link: its identifier, its tooltip title and the link.
	/// </summary>
	public interface IHotSpot
	{
		string ID { get; }

		string Title { get; }

		ILink Link { get; }
	}
}
