using System.Drawing;
using System.Diagnostics;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data;

namespace ChartFX.WinForms.Internal
{
    //-----------------------------------------------------------------------------
    //[ Class                                                                      ]
    //[                                                                            ]
    //[ Description:                                                               ]
    //[  This class is used as a base for all paint mark objects.  It contains a   ]
    //[  bunch of data fields and nothing more.  Operations on the data resides in ]
    //[  the derived classes.  It was created to reduce code duplication between   ]
    //[  PaintMark and PaintMarkLegend.                                            ]
    //[                                                                            ]
    //[ Design:                                                                    ]
    //[ This class relies heavily on the PaintMark and PaintMarkLegend classes but] 
    //[ is also somewhat depedent on GalleryProp, ScaleInfo and Series.            ]
    //[                                                                            ]
    //-----------------------------------------------------------------------------

    public abstract class PaintMarkBase
    {
        #region Public Data

        /// <summary>
        /// Scale state captured for this paint; ShouldCompressEqualXPixels reads points per page,
        /// chart area width and the rotated flag from it, so it must be set before that call.
        /// </summary>
        public ScaleInfoBase m_scaleInfo;   // Saved scale info

        // Highlighting (see also m_gallery)
        public IHighlightManager m_highlightManager;	// highlight execution object
        /// <summary>
        /// Highlight mode and state are read together by ApplyHighlight and DimOrHighlight to
        /// decide whether the element being painted is dimmed.
        /// </summary>
        public HighlightModes m_modeHighlight;	        // highlight execution mode (points, chars...)
        public HighlightState m_highlightState;	        // current highlight state on what is being painted ((series,)point or char)
        /// <summary>
        /// Only meaningful while the highlight state refers to a series or a point; for other
        /// states the value is left over and must not be read.
        /// </summary>
        public int m_highlightedSeries;			// highlighted series (if series or point, else undefined)

        // axies related 
        public bool m_hasAxes;

        // indicates whether we can make adornments (like bar labels)
        public PaintBar m_paintBarFlags;
        
        // holds the bounds for the area where series are painted
        public Rectangle m_plotAreaBounds;

        // drawing surfaces information
		public IGraphicsEx m_gx;

        /// <summary>
        /// When true, painting runs to locate m_hitTestPoint rather than to draw, and
        /// ShouldCompressEqualXPixels always returns false so every point stays individually
        /// hittable.
        /// </summary>
        public bool m_hitTesting;  // Are we doing hit testing now?
        public Brush m_brushClipped;      // A brush to be used when GDI+ bugs are found.

        /// <summary>
        /// Series painting runs from m_firstSeries to m_lastSeries stepping by m_seriesSign, so the
        /// sign must agree with the order of the two bounds or the loop never reaches the last
        /// series.
        /// </summary>
        public int m_firstSeries;       // first series to paint
        public int m_lastSeries;        // last series to paint 
        public int m_seriesSign;        // series painting direction (1 - ascending, -1 - descending)

        /// <summary>
        /// Point painting follows the same rule as series: step by m_pointSign from m_firstPoint
        /// toward m_lastPoint.
        /// </summary>
        public int m_firstPoint;        // first point to paint.
        public int m_lastPoint;         // last point to paint
        public int m_pointSign;         // point painting direction

        public IEngine3D m_engine3D;          // 3d engine

        /// <summary>
        /// Set when a pass only measures layout and should not draw.
        /// </summary>
        public bool m_measureOnly;

        /// <summary>
        /// Choices that stay fixed for the whole paint pass.
        /// </summary>
        public PaintMarkFlags m_flags;      // specifies what choices are active
                                            // during a paint.
        public AttributesBase m_attributesGlobal;   // saved global attributes (wraps GlobalAttributes class)
        /// <summary>
        /// Copied from the gallery so the style stays fixed for the whole paint pass.
        /// </summary>
        public AxesStyle m_axesStyle;           // saved copy of the gallery's AxesStyle enum
        
        // stored here for hit testing
        public Point m_hitTestPoint;    // Point we're hit testing.

        /// <summary>
        /// Bit set tested by IsStyle; any bit in common counts as a match.
        /// </summary>
        public ChartStyles m_dwTypeExVal;       // Value from Gallery.m_dwTypeExVal
        #endregion


        #region Public Methods
        //-----------------------------------------------------------------------------
        //[ HitTestCheck                                                               ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     This is the main function for starting the hit testing for a drawing.  ]
        //[     This function ultimately returns whether a hit was found.              ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     If we're not currently hit testing, this function does nothing and     ]
        //[     returns false.  Otherwise it clears the hit testing variables and      ]
        //[     calls the hit tester.                                                  ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract bool HitTestCheck();

        //-----------------------------------------------------------------------------
        //[ ResetHitTest                                                               ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     This function assigns the state of variables to before a hit point     ]
        //[     was located in the drawing (if one does not exist yet).                ]
        //[                                                                            ]
        //[ Note: use this function for clearing the hit test variables after, e.g.,   ]
        //[       drawing axes, if you don't want the variables from axis drawing to   ]
        //[       override the variables set by drawing a series.                      ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract void ResetHitTest();
        
        //-----------------------------------------------------------------------------
        //[ InitPercentageLabel                                                        ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     This function sets a percentage label according to series attributes.  ]
        //[     This function can be called before calling GetPercentageLabel.        ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract void InitPercentageLabel(AttributesBase attributes, out PercLabelInfo percLabel);

        //-----------------------------------------------------------------------------
        //[ GetPercentageLabel                                                         ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     This function parses the percentage format specified for a chart       ]
        //[     gallery.  It combines any percentage characters with the value         ]
        //[     specified relative to the sum of all values in a stack.                ]
        //[                                                                            ]
        //[ Parameters:                                                                ]
        //[     relativeValue    [in]  Value to use in calculating percentage          ]
        //[                      (e.g.,  number of a stacked pie piece)                ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract string GetPercentageLabel(AttributesBase attributes, PercLabelInfo percLabel, double relativeValue, int pointIndex);

        /// <summary>
        /// Colors exposed to derived painters; each derived class decides where they come from.
        /// </summary>
        public abstract Color BackColor { get; }
        public abstract Color InsideColor { get; }

        //-----------------------------------------------------------------------------
        //[ GetPointLabelFromEvent                                                     ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     If a <LabelAttributes::AxesLabelTextDraw> was called, this function    ]
        //[     retrieves whatever string was given to that event for the specified    ]
        //[     point on the axis.  Iif one does not exist, the return parameter is    ]
        //[     unchanged.                                                             ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     Whenever an AxesLabelTextDraw event is called, it sets the value       ]
        //[     in a temporary table of labels.  This function reads that              ]
        //[     table for the specified point.                                         ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract string GetPointLabelFromEvent(Axis axis, string label, int series, int point);
        /// <summary>
        /// Axis-level counterpart of GetPointLabelFromEvent, with no series or point index.
        /// </summary>
        public abstract string GetAxisLabelFromEvent(Axis axis, string label);

        //-----------------------------------------------------------------------------
        //[ SelectSeriesUIObject                                                       ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     This function is called before building each series to specify the     ]
        //[     UIObject index for that series.                                        ]
        //[                                                                            ]
        //[ Parameters:                                                                ]
        //[     nSeries      [in]  Series object index                                 ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     We pass the uiobject along to the User32 class.                        ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        [Conditional("SERVER")]
        public abstract void SelectSeriesUIObject(int nSeries);

        //-----------------------------------------------------------------------------
        //[ SelectPointUIObject                                                        ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     This function is called before building each point to specify the      ]
        //[     UIObject index for that point.                                         ]
        //[                                                                            ]
        //[ Parameters:                                                                ]
        //[     nPoint      [in]  Point object index                                  ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     We pass the uiobject along to the User32 class.                        ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        [Conditional("SERVER")]
        public abstract void SelectPointUIObject(int nPoint);

        //-----------------------------------------------------------------------------
        //[ SelectSeriesPointUIObject                                                  ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     Call this after you've painted a specific series/point combination     ]
        //[     you want to hit test these specific points.                            ]
        //[                                                                            ]
        //[ Parameters:                                                                ]
        //[     nSeries                                                                ]
        //[     nPoint                                                                 ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     We pass the uiobject along to the User32 class.                        ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        [Conditional("SERVER")]
        public abstract void SelectSeriesPointUIObject(int series, int point);
        /// <summary>
        /// Like the other Select methods, [Conditional("SERVER")] removes every call site unless
        /// the SERVER symbol is defined, so callers must not rely on a side effect from these.
        /// </summary>
        [Conditional("SERVER")]
        public abstract void SelectSeriesPointUIObject(int series, int point, bool inBetween);

        /// <summary>
        /// Records the series and point as the current hit; inPoint separates a hit on the point
        /// itself from one between points.
        /// </summary>
        public abstract IHitTestElement SetHitPoint(
			int seriesIndex, int pointIndex, bool inPoint, GalleryProp galleryProperties);
        public abstract bool HitTestPoint(int seriesIndex, int pointIndex);
        public abstract bool HitTestPointSegment(int seriesIndex, int pointIndex, bool hasMarkers);

        /// <summary>
        /// Point attributes are resolved from the series attributes passed in, so fetch the series
        /// attributes first.
        /// </summary>
        public abstract AttributesBase GetSeriesAttributes(int seriesIndex);
        public abstract AttributesBase GetPointAttributes(AttributesBase seriesAttributes, int pointIndex);

        // there are many places where GetXXXBrush or GetXXXPen are called from
        // either from attributes, or global attributes. that's why I am 
        // passing global attributes as a parameter - they just get the correct
        // AttributesBase and then call the next level - int GetXXX(AttributesBase...). 
        // hit testing is also performed from those levels - therefore, if you need
        // some special hit testing handling, something should be changed in these
        // functions
        public abstract Brush GetFillBrush(AttributesBase attributes);
        /// <summary>
        /// Brush and pen getters work like GetFillBrush: pick the attributes, then call the next
        /// level, where hit testing also takes place.
        /// </summary>
        public abstract Brush GetMarkerBrush(AttributesBase attributes);
        public abstract Pen GetBorderPen(AttributesBase attributes);
        public abstract Pen GetMarkerPen(AttributesBase attributes);
        /// <summary>
        /// The comparer decides where one segment ends and the next begins; the enumerator paints
        /// each resulting run of logical items.
        /// </summary>
        public abstract void EnumerateSegments(LogicalItem[] logicalItems, AttributesBase seriesAttributes, 
			SegmentPainterDelegate enumerator, SegmentBreakTestDelegate comparer);
        public abstract void EnumerateLogicalItems(LogicalItem[] logicalItems, AttributesBase seriesAttributes,
			LogicalItemPainterDelegate enumerator);

        //-----------------------------------------------------------------------------
        //[ GetXValue                                                                  ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     Retrieves the x-value of the specified point.  It handles retrieving   ]
        //[     the datasource value based on the current scale type.  Sometimes       ]
        //[     the x-value is not set by the user and we need to use the actual       ]
        //[     stored value.                                                          ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public abstract double GetXValue(int seriesIndex, int pointIndex, AxisX axisX, GalleryProp galleryProperties);

		/// <summary>
		/// Highlight application and dimming; inBetween marks a segment between two points rather
		/// than the point itself.
		/// </summary>
		public abstract void ApplyHighlight(HighlightState highlightState, AttributesBase attributes);
		public abstract bool DimOrHighlight(AttributesBase attributes, int seriesIndex, int pointIndex, bool inBetween);
		public abstract Pen CreatePenWithDimming(Line line, HighlightState highlightState);

        /// <summary>
        /// Draws a label at a point already computed in pixels; both alignments are taken relative
        /// to that location.
        /// </summary>
        public abstract void PaintPointLabelAtLocation
            (AttributesBase attributes, StringAlignment alignment, StringAlignment lineAlignment, string label, Point location);
        public abstract void PaintPointMarkerAtLocation(AttributesBase attributes, Point location);


        /// <summary>
        /// True when any bit of the mask is set in the global attributes; m_attributesGlobal must
        /// be assigned first or this throws.
        /// </summary>
        public bool IsMulti(MultiFlag dwMultiMask)
        {
            for(;;)
            {
                return((m_attributesGlobal.multiMask & dwMultiMask) != 0);
            }
        }

        /// <summary>
        /// Tests the ChartStyles bits copied into m_dwTypeExVal, not the gallery itself.
        /// </summary>
        public bool IsStyle(ChartStyles style)
        {
            for(;;)
            {
                return((m_dwTypeExVal & style) != 0);
            }
        }

        /// <summary>
        /// Same any-bit rule as IsMulti, applied to the global attribute flags.
        /// </summary>
        public bool IsFlag(AttributesFlags flags)
        {
            for(;;)
            {
                return((m_attributesGlobal.flags & flags) != 0);
            }
        }

        //-----------------------------------------------------------------------------
        //[ ShouldCompressEqualXPixels                                                 ]
        //[                                                                            ]
        //[ Description:                                                               ]
        //[     As our name implies ("ShouldXXX"), this function determines           ]
        //[     whether the various style parameters require that we "compress        ]
        //[     equal X pixels"; that is, if the chart type is one that can deal       ]
        //[     with multiple y-values for a single x-value we can compress these      ]
        //[     into a single "object" (line, bar, etc.) depending on whether the      ]
        //[     user set this style.                                                   ]
        //[                                                                            ]
        //[ Design:                                                                    ]
        //[     We return false if the user did not set this style, and we return      ]
        //[     false if there are no more points per page than pixels in the chart    ]
        //[     area.  Hit testing mode does not care about this style, so we return   ]
        //[     false in this mode.  We also return false for a rotated view.          ]
        //[     Otherwise, we can compress.                                            ]
        //[                                                                            ]
        //-----------------------------------------------------------------------------
        public bool ShouldCompressEqualXPixels()
        {
            if (!IsStyle(ChartStyles.CompressEqualX))
                return false;

            // Compressing only helps when there are more points per page than pixels across the
            // chart area; with 300 points over 400 pixels, each point already gets its own column.
            if (m_scaleInfo.m_pointsPerPage <= m_scaleInfo.m_chartAreaBounds.Width)
                return false;

            if (m_hitTesting)
                return false;

            // A rotated view swaps the axes, so equal X no longer means an equal horizontal pixel.
            return !m_scaleInfo.m_rotatedView;
        }

        #endregion
    }
}
