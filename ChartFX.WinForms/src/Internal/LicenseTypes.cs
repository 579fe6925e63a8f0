/*
 * License state flags, with one bit each for invalid, trial, local and expired.
 */
using System;

namespace ChartFX.WinForms.Internal
{
    [
    Flags
    ]
    public enum LicenseTypes
    {
        Invalid = 0x01,
        Trial = 0x02,
        Local = 0x04,
        Expired = 0x08
    }
}
