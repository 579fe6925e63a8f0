/*
 * Bit flags for a highlight manager's Mode; DataGrid tests the On bit to decide whether cells get
 * a highlight style.
 */
using System;

namespace ChartFX.WinForms.Internal.Highlight
{
    [
    Flags
    ]
    public enum HighlightModes
    {
        None = 0x00000000,

        On = 0x00000001,
        Dimmed = 0x00000002,

        Url = 0x00000004,

        /// <summary>
        /// StateMask is 0x1 | 0x2 | 0x4 = 0x7, covering On, Dimmed and Url.
        /// </summary>
        StateMask = 0x00000007,

        Transition = 0x00000100,
        GlobalChange = 0x00000200,

        Immediate = 0x00010000,
        UrlCheck = 0x00010000
    }
}
