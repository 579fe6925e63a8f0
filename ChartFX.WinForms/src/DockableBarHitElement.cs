/*
 * Wraps a hit on a dockable bar (such as a legend box or data grid) together with an inner command
 * context, so that hit testing, command menus, command events and highlighting consult both. One
 * constructor builds a PointHitElement from a button number for the context, and the other takes
 * any context. Commands go to the bar first and reach the inner context only if the bar leaves
 * bContinue set. IsHighlight turns a series/point target into a resolver that covers either a
 * whole series or a single point, depending on the chart's gallery, panes and flags.
 */
using System;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms
{
    class DockableBarHitElement : IHitTestElement, IHighlightObject
    {
        DockableBar bar;
        ICommandContext  commandContext;
        ILink link;
        string titleText;

        public DockableBar GetBar()
        {
            return bar;
        }
        //-----------------
        private void
        SetBar( DockableBar _bar )
        {
            bar = _bar;
        }
        public ICommandContext GetCommandContext()
        {
            return commandContext;
        }
        //-----------------
        private void
        SetCommandContext( ICommandContext context )
        {
            commandContext = context;
        }
        //------------------------------------------
        public ILink
        GetLink()
        {
            return link;
        }
        //------------------------------------------
        public void
        SetLink( ILink value )
        {
            link = value;
        }
        //------------------------------------------
        public string
        GetTitle()
        {
            return titleText;
        }
        //------------
        public void
        SetTitle( string value )
        {
            titleText = value;
        }
        //------------
        public DockableBarHitElement( IAmbient _cfx, DockableBar _bar, int _nButton )
        {
            SetBar( _bar );
            // The _cfx argument must actually be a Chart, otherwise this cast throws
            // InvalidCastException.
            this.SetCommandContext( new PointHitElement( (Chart)_cfx, _nButton, -1, false, false ) );
        }
        //-------------
        // реализация индентификаторов
        string IHotSpot.ID
        {
            get
            {
                // The ID joins 'd', the bar's ZOrder and either the series index or the inner
                // context's own ID; for example, ZOrder 2 and series 3 give "d,2,3". The else
                // branch requires the context to implement IHotSpot or the cast throws.
                if( GetCommandContext() is PointHitElement )
                    return string.Format( "{0},{1},{2}", 'd', GetBar().ZOrder, ((PointHitElement)GetCommandContext()).GetSeriesIndex() );
                else
                    return string.Format( "{0},{1},{2}", 'd', GetBar().ZOrder, ((IHotSpot)GetCommandContext()).ID );
            }
        }

        //------
        public DockableBarHitElement( IAmbient _cfx, DockableBar _bar, ICommandContext _context )
        {
            SetBar( _bar );
            SetCommandContext( _context );
        }
        //-------------
        // реализация ссылки
        ILink IHotSpot.Link
        {
            get
            {
                return GetLink();
            }
        }

        //-------------
        // реализация названия
        string IHotSpot.Title
        {
            get
            {
                return GetTitle();
            }
        }
        //-----------------
        public int GetCommandMenu( out string title )
        {
            // The title is preset from GetTitle, and the legend box and data grid branches
            // overwrite it through their own out parameter.
            title = GetTitle();
            if( GetBar() is LegendBox )
                return ((LegendBox)GetBar()).ResolveCommandMenu( GetCommandContext(), out title );
            else if( GetBar() is DataGrid && GetCommandContext() is PointHitElement )
                return ((DataGrid)GetBar()).BuildSeriesCommandMenu(((PointHitElement)GetCommandContext()).GetSeriesIndex(), out title );
            else
                return 29586;
        }
        //--------------
        public void
        OnCommandEvent( object sender, CommandsEventArgs command, ref bool changed )
        {
            ((ICommandContext)GetBar()).OnCommandEvent(sender, command, ref changed);
            // The bar handles the command first, and the inner context runs only if the bar left
            // bContinue true.
            if( command.bContinue )
                GetCommandContext().OnCommandEvent(sender, command, ref changed);
        }
        //-----------------
        HitType IHitTestElement.HitType
        {
            get { return HitType.Other; }
        }
        //-----------------
        object IHitTestElement.Context
        {
            get
            {
                if( GetCommandContext() is PointHitElement )
                {
                    // For a point context this exposes a SeriesPointIndex, which is the target
                    // type IsHighlight interprets below; any other context is returned as it is.
                    return new SeriesPointIndex( ((PointHitElement)GetCommandContext()).GetSeriesIndex(), ((PointHitElement)GetCommandContext()).GetPointIndex() );
                }
                else
                    return GetCommandContext();
            }
        }

        //----------------
        // проверка на подсветку
        bool
        IHighlightObject.IsHighlight( Chart chart, object target, HighlightEventArgs args )
        {
            // A null target, or a legend box or data grid whose Highlight is disabled, is never
            // highlighted.
            if( target == null) return false;

            LegendBox _legend = this.GetBar() as LegendBox;
            if( _legend != null && !_legend.Highlight.Enabled )
                return false;

            DataGrid _dg = this.GetBar() as DataGrid;
            if( _dg != null && !_dg.Highlight.Enabled )
                return false;

            if( !(target is SeriesPointIndex) )
            {
                // A target that is not a series/point pair decides for itself if it implements
                // IHighlightObject; any other such target is always highlighted.
                if( target is IHighlightObject )
                    return ((IHighlightObject)target).IsHighlight( chart, target, args );
                return true;
            }

            SeriesPointIndex _point2 = (SeriesPointIndex)target;
            int _series = _point2.series;
            int _point = _point2.point;

            // Per-point attributes win. If the chart serializes points and the highlight does not
            // ignore them, a point's own attributes become the resolver and the method returns
            // early.
            if( chart.ShouldSerializePoint() && !chart.Highlight.IgnorePointAttributes )
            {
                PointAttributes _pointAttr = chart.Points.GetAttributes( _series, _point );
                if( _pointAttr != null )
                    args.Resolver = new PointAttributesResolver( chart, _pointAttr );
            }

            if( args.Resolver != null )
                return true;

            Pane _pane = null;
            ScaleInfoBase _scales = ((IAmbient)chart).ScaleInfo;

            // A one-series gallery, a scale series count not above the resolved count, or a
            // negative series index switches to immediate mode and clears the series to -1.
            if( ((_scales.m_dwTypeProp & GalleryProp.OneSeries) != 0) ||
                (_scales.m_seriesCount <= chart.AllSeries.ResolveSeriesCount()) ||
                (_series < 0) )
            {
                args.Mode = HighlightModes.Immediate;
                _series = -1;
            }
            else if( _scales.m_paneInfo != null )
            {
                SeriesAttributes _attribute = chart.Series[_series];
                _pane = _attribute.Pane;
                int _nPaneIndex = _pane.Index;
                // Galleries without the Axis property are looked up in pane entry 0 rather than in
                // their own pane's index.
                if( (_attribute.GalleryType.GetProperties( (int)_attribute.Gallery ) & GalleryProp.Axis) == 0 )
                    _nPaneIndex = 0;

                // If the pane holds one series, or EachBar is set, the series is cleared;
                // otherwise the point is cleared.
                if( _scales.m_paneInfo[_nPaneIndex].seriesCount == 1 )
                    _series = -1;
                else if( _scales.IsFlag( AttributesFlags.EachBar ) )
                    _series = -1;
                else
                    _point = -1;
            }
            else if( _scales.IsFlag( AttributesFlags.EachBar ) )
                _series = -1;
            else
                _point = -1;

            // The resolver is built with whichever index was cleared to -1 above, plus the pane
            // only when the pane branch ran.
            args.Resolver = 
                 new SeriesPointResolver(chart, _series, _point, _pane, false, false);
            return true;
        }

        //----------
    }
}
