/*
 * Public enumeration of twenty-five image border styles, valued 0 to 24 in declaration order. The
 * values are implicit, so inserting or reordering members renumbers every member after that point.
 */
namespace ChartFX.WinForms.Adornments
{
    public enum ImageBorderType
    {
        Embed,
        Emboss,
        Arch,
        ArchThick,
        ArchStroke,
        ArchStrokeThick,
        Solid,
        SolidRivet,
        SolidLines,
        SolidLinesRivet,
        Open,
        OpenRivet,
        OpenLines,
        OpenLinesRivet,
        Colonial,
        Slide,
        Rounded,
        RoundedCaption,
        RoundedShadow,
        RoundedCaptionShadow,
        Aqua,
        Butterfly,
        Gel,
        Museum,
        Pulsar
    }
}
