/*
 * Base for elements whose text content becomes a single value that GetValue returns.
 */
namespace SysaVo.WinForms.Internal.Vector
{
  internal abstract class ValueElement : XamlObject
  {
    public abstract override bool AddChild(object child);

    public abstract object GetValue();
  }
}
