using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	using System;

	#region Enum UsedMargins
	/// <summary>
	/// <para>Used internally.</para>
	/// <para>
	/// Indicates the used margins (left, top, right, bottom).
	/// </para>
	/// </summary>
    [
    Flags
    ]
    public enum UsedMargins
    {
        Left=0x00000001,
        Top=0x00000002,
        Right=0x00000004,
        Bottom=0x00000008,
    }
	#endregion 

}
