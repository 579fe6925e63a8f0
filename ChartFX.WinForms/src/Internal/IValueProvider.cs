/*
 * Internal source of doubles by index that raises ValueChanged.
 */
using System;

namespace ChartFX.WinForms.Internal
{
    internal interface IValueProvider
    {
        double GetStatisticByIndex(int index);

        event EventHandler ValueChanged;
    }
}
