/*
 * Holds one number parsed from the text content given to AddChild and returns it boxed from
 * GetValue.
 */
namespace SysaVo.WinForms.Internal.Vector
{
  internal class DoubleValueElement : ValueElement
  {
    private double value;

    public override bool AddChild(object child)
    {
      this.value = double.Parse(child.ToString());
      return true;
    }

    public override object GetValue()
    {
      return (object) this.value;
    }
  }
}
