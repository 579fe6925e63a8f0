/*
 * Mutable description of one series/point item passed to highlight resolvers.
 * SeriesPointResolver.CanHighlight writes its series and point into it, and GetState reads Series,
 * Point and the three flags. When ForcePoint is set, the resolver compares against its realPoint.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
    /// <exclude/>
    public sealed class SeriesPointInfo
    {
        int series, point;
        bool inBetween, connectedMarkers, forcePoint;

        /// <exclude/>
        public SeriesPointInfo()
        {
        }

        /// <exclude/>
        public int Series { get => series; set => series = value; }

        /// <exclude/>
        public int Point { get => point; set => point = value; }

        /// <exclude/>
        public bool InBetween { get => inBetween; set => inBetween = value; }

        /// <exclude/>
        public bool ConnectedMarkers { get => connectedMarkers; set => connectedMarkers = value; }

        /// <exclude/>
        public bool ForcePoint { get => forcePoint; set => forcePoint = value; }
    }
}
