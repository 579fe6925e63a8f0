using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// The product information of the chart library, shared by all its callers.
	/// </summary>
	public sealed class ProductInfo : Singleton<ProductInfo>, IProductInfo
	{
	}
}
