/*
 * Carries paint flags that shape Draw calls receive.
 */
namespace SysaVo.WinForms.Internal.Vector
{
	public class ShapePaintInfo
	{
		public DataTemplatePaintFlags PaintFlags;
		public ShapePaintInfo()
		{
		}
	}
}
