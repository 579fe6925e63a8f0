/*
 * Turns the text content given to AddChild into a member of the enum type supplied at
 * construction, by name through Enum.Parse; GetValue returns that member, or null before any text
 * arrives.
 */
using System;
using System.Drawing.Drawing2D;
namespace SysaVo.WinForms.Internal.Vector
{
  internal class EnumValueElement : ValueElement
  {
    private object value;
    private Type enumType;

    public EnumValueElement(Type enumType)
    {
      this.enumType = enumType;
    }

    public override bool AddChild(object child)
    {
      this.value = Enum.Parse(this.enumType, child.ToString());
      return true;
    }

    public override object GetValue()
    {
      return this.value;
    }
  }
}
