/*
 * Four internal integer constants valued 0 to 3 in declaration order.
 */
namespace SysaVo.WinForms.Internal {
	internal static class LayoutConstants {
		internal const int First = 0;

		internal const int Second = 1;

		internal const int Third = 2;

		internal const int Fourth = 3;
	}
}
