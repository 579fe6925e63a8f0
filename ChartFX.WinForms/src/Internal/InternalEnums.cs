/*
 * Internal enums. AxisKind counts 0 to 9 and StepKind 0 to 11, each member valued by its position.
 * ItemFlags and ViewFlags are six-bit flag sets, and Phase orders Start, Middle and End as 0, 1
 * and 2.
 */
using System;

namespace ChartFX.WinForms.Internal
{
    internal enum AxisKind
    {
        Unspecified = 0,
        Slot1 = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
        Sixth = 6,
        Seventh = 7,
        Eighth = 8,
        Ninth = 9
    }

    internal enum StepKind
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Step3 = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Ten = 10,
        Eleven = 11
    }

    [
    Flags
    ]
    internal enum ItemFlags
    {
        First = 0x01,
        Second = 0x02,
        Third = 0x04,
        Fourth = 0x08,
        Flag5 = 0x10,
        Sixth = 0x20
    }

    [
    Flags
    ]
    internal enum ViewFlags
    {
        First = 0x01,
        Second = 0x02,
        Third = 0x04,
        Fourth = 0x08,
        Fifth = 0x10,
        Sixth = 0x20
    }

    internal enum Phase
    {
        Start = 0,
        Middle = 1,
        End = 2
    }
}
