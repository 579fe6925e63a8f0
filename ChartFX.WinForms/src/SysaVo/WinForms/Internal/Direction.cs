/*
 * Four internal direction values, numbered 0 to 3 in order.
 */
namespace SysaVo.WinForms.Internal {
	internal enum Direction {
		First = 0,
		Second = 1,
		Third = 2,
		Fourth = 3
	}
}
