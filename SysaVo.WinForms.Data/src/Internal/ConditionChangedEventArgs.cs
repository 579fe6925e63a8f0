/*
 * Supplies one shared, argument-free event-args instance through Empty, created on the first read
 * and returned on every later read.
 */
namespace SysaVo.WinForms.Data.Internal
{
    public sealed class ConditionChangedEventArgs
    {
        private static ConditionChangedEventArgs g_empty;

        public static ConditionChangedEventArgs Empty
        { 
            get
            {
                if (g_empty == null)
                    g_empty = new ConditionChangedEventArgs();
                return g_empty;
            }
        }
    }
}
