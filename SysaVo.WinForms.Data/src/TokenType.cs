/*
 * Token kinds use power-of-two flag values, so they can be combined bitwise.
 */
using System;

namespace SysaVo.WinForms.Data
{
  [Flags]
  internal enum TokenType
  {
    Number = 1,
    String = 2,
    Double = 4,
    EndOfLine = 8
  }
}
