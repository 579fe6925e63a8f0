/*
 * Declares an abstract base that requires every derived provider to supply a read-only name.
 */
namespace Brabefen.DiagnosticManager.Providers
{
    public abstract class BaseProvider
    {
        public abstract string Name { get; }
    }
}
