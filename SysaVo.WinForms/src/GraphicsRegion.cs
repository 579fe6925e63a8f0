/*
 * Abstract base class whose virtual Dispose does nothing unless a subclass overrides it.
 */
namespace SysaVo.WinForms.Internal
{
    public abstract class GraphicsRegion
    {
        public virtual void Dispose()
        {
        }
    }
}
