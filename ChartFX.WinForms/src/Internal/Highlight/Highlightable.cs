/*
 * Answer type of CanHighlight, with No, Yes and Unknown each on its own bit.
 */
using System;

namespace ChartFX.WinForms.Internal.Highlight
{
    [
    Flags
    ]
    public enum Highlightable
    {
        No= 1,
        Yes= 2,
        Unknown=4
    }
}
