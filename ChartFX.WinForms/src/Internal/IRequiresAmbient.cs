/*
 * Setter interfaces, each taking one object through a single call: an ambient, a display ambient,
 * a frame ambient or an index. DataGrid implements the first.
 */
namespace ChartFX.WinForms.Internal
{
    public interface IRequiresAmbient
    {
        void SetAmbient(IAmbient ambient);
    }

    public interface IRequiresDisplayAmbient
    {
        void SetAmbient(IDisplayAmbient ambient);
    }

    public interface IRequiresFrameAmbient
    {
        void SetAmbient(IFrameAmbient ambient);
    }

    public interface IRequiresIndex
    {
        void SetIndex(int index);
    }
}
