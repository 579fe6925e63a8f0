/*
 * Bit flags for what a repaint must redo, from margins and size to bars, commands, scale and data
 * binding; some members join others.
 */
using System;

namespace ChartFX.WinForms.Internal
{

    [
    Flags
    ]
    public enum RepaintFlags
    {
        None=0x00000000,

        LeftMargin=0x00000001,
        TopMargin=0x00000002,
        RightMargin=0x00000004,
        BottomMargin=0x00000008,
        /// <summary>
        /// Margins is 0xf, the four margin bits together.
        /// </summary>
        Margins=0x0000000f,

        SizeChanged=0x00000010,
        Invalidate=0x00000020,

        Update3D=0x00000040,
        ReorderSeries=0x00000080,
        DataGrid=0x00000100,
        LegendBox=0x00000200,
        ToolBar=0x00000400,
        MenuBar=0x00000800,
        RecalcLayout=0x00001000,
        InvalidateFrame=0x00002000,
        DataBind=0x00004000,
        GalleryCheck=0x00008000,

        CommandsOther=0x00010000,
        CommandsGallery=0x00020000,
        Commands3D=0x00040000,
        CommandsAxis=0x00080000,
        /// <summary>
        /// CommandsAll is 0x000f0000, the four command bits together.
        /// </summary>
        CommandsAll=0x000f0000,
        ApplyToAll=0x00100000,
        RecalcScale=0x00200000,
        NoDirty=0x00400000,
        ReloadDesignTimeData=0x00800000,

        RefreshSpecialObjects=0x01000000,
        AttributesChanged=0x02000000,

        /// <summary>
        /// RecalcLayoutFull is 0x04001000, the RecalcLayout bit 0x1000 plus 0x04000000, so testing
        /// for RecalcLayout matches it too.
        /// </summary>
        RecalcLayoutFull=0x04001000,
        OverlayItems=0x8000000,

        /// <summary>
        /// That makes 0x00100000 | 0x00000020 = 0x00100020.
        /// </summary>
        InvalidateAll=ApplyToAll | Invalidate
    };
}
