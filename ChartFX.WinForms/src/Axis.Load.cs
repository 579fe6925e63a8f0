/*
 * Restores an axis's saved settings from an IPersistReader. Load passes the reader to base.Load
 * and propertyManager.Load first, then reads two bits of the reader's Style and its FileContents
 * mask. For each property it asks propertyManager.ShouldSerialize with the property's slot number,
 * reads the named value, and stores it through propertyManager.Set with that same slot. When
 * nothing was read and reset mode is on, the property goes back to its default. Whole groups
 * (scales, labels, font, scroll/zoom, title, sections, custom gridlines, data range) are skipped
 * unless their FileContents bit is set, and LoadState runs last.
 */
using System;
using System.Collections;
using System.Drawing;

using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;


namespace ChartFX.WinForms
{
  public abstract partial class Axis
	{		
		#region Load/Save

    /// <summary>
    /// Reads properties in a fixed order, using slots 1 to 31 plus Index and the data range. Each
    /// slot number must match between its ShouldSerialize call and its Set or Reset call.
    /// </summary>
    [CLSCompliant(false)]
    protected override void Load( IPersistReader reader )
    {			
			base.Load( reader );
			// This runs before any ShouldSerialize call below, and each of those calls queries
			// this same propertyManager.
			propertyManager.Load( reader );

			// Style bit 2 selects the per-flag format: Index is skipped, and Notify, Visible,
			// ForceZero, Staggered and Inverted are read as separate booleans after Style. Tracing
			// Style = 3: readStyleFlags is true and resetMissing is false. With Style = 0,
			// readStyleFlags is false and resetMissing is true.
			bool readStyleFlags = ( (int)((IPersistBase)reader).Style & 2 ) != 0;
			// When Style bit 1 is clear, every property not found in the reader is reset to its
			// default. When it is set, current values are kept.
			bool resetMissing = ( (int)((IPersistBase)reader).Style & 1 ) == 0;
			FileContents contents = (FileContents)((IPersistBase)reader).FileContents;

			// flag is cleared again before every property. If ShouldSerialize returns false, the
			// property therefore counts as missing and may be reset.
			bool flag = false;

			#region Index

			// Index is assigned directly rather than through propertyManager, and its default is
			// 0.
			if ( !readStyleFlags )
			{
				if ( propertyManager.ShouldSerialize( reader, 0 ) )
				{
					int indexValue = 0;
					flag = reader.Read( "Index", ref indexValue );
					if( flag ) index = indexValue;
				}
				if( resetMissing && !flag ) index = 0;
			}

			#endregion

			#region Styles

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 1 ) )
			{
				// Style is read as the whole AxisStyles enum. The single-flag reads below then
				// adjust bits of this result.
				AxisStyles style = (AxisStyles)reader.ReadEnum( "Style", typeof(AxisStyles), out flag );
				if( flag ) styles = propertyManager.Set<AxisStyles>( style, 1 );
			}
			if( resetMissing && !flag ) ResetStyle();

			// Each flag below starts from the current styles value, so it overrides only its own
			// bit of whatever Style or ResetStyle produced.
			if ( readStyleFlags )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 2 ) )
				{
					bool notify = false;
					flag = reader.Read( "Notify", ref notify );
					// newStyles is computed even when nothing was read, but it is assigned only if
					// flag is true. Example: styles = Notify|Hide with notify false gives Hide.
					AxisStyles newStyles = notify ? ( styles | AxisStyles.Notify ) : ( styles & ~AxisStyles.Notify );
					if( flag ) styles = propertyManager.Set<AxisStyles>( newStyles, 2 );
				}
				if( resetMissing && !flag ) ResetNotify();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 3 ) )
				{
					bool visible = false;
					flag = reader.Read( "Visible", ref visible );
					// Visible is the inverse of the Hide bit: true clears Hide and false sets it.
					AxisStyles newStyles = visible ? ( styles & ~AxisStyles.Hide ) : ( styles | AxisStyles.Hide );
					if( flag ) styles = propertyManager.Set<AxisStyles>( newStyles, 3 );
				}
				if( resetMissing && !flag ) ResetVisible();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 4 ) )
				{
					bool forceZero = false;
					flag = reader.Read( "ForceZero", ref forceZero );
					AxisStyles newStyles = forceZero ? ( styles | AxisStyles.ForceZero ) : ( styles & ~AxisStyles.ForceZero );
					if( flag ) styles = propertyManager.Set<AxisStyles>( newStyles, 4 );
				}
				if( resetMissing && !flag ) ResetForceZero();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 5 ) )
				{
					bool staggered = false;
					flag = reader.Read( "Staggered", ref staggered );
					AxisStyles newStyles = staggered ? ( styles | AxisStyles.Staggered ) : ( styles & ~AxisStyles.Staggered );
					if( flag ) styles = propertyManager.Set<AxisStyles>( newStyles, 5 );
				}
				if( resetMissing && !flag ) ResetStaggered();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 6 ) )
				{
					bool inverted = false;
					flag = reader.Read( "Inverted", ref inverted );
					AxisStyles newStyles = inverted ? ( styles | AxisStyles.Inverted ) : ( styles & ~AxisStyles.Inverted );
					if( flag ) styles = propertyManager.Set<AxisStyles>( newStyles, 6 );
				}
				if( resetMissing && !flag ) ResetInverted();
			}

			#endregion

      #region Others

			// Scales are read or reset only when FileContents.Scale is set. Otherwise they are
			// left untouched even in reset mode.
			if ( ( contents & FileContents.Scale ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 7 ) )
				{
					// The current scales collection is passed to ReadCollection with the
					// collection type and a null item type. Whatever is returned replaces the
					// field.
					AxisScaleCollection scaleCollection = (AxisScaleCollection)reader.ReadCollection( "Scales",
						(ICollection)scales, typeof(AxisScaleCollection), null, out flag );
					if( flag ) scales = propertyManager.Set<AxisScaleCollection>( scaleCollection, 7 );
				}
				// The field takes the value returned by Reset for slot 7.
				if( resetMissing && !flag ) scales = propertyManager.Reset<AxisScaleCollection>( 7, null );
			}

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 8 ) )
			{
				// LabelsFormat and DataFormat are both ValueFormat objects, kept in separate
				// slots, 8 and 9.
				ValueFormat format = (ValueFormat)reader.ReadObject( "LabelsFormat",
					valueFormat, typeof(ValueFormat), out flag );
				if( flag ) valueFormat = propertyManager.Set<ValueFormat>( format, 8 );
			}
			if( resetMissing && !flag ) valueFormat = propertyManager.Reset<ValueFormat>( 8, null );

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 9 ) )
			{
				ValueFormat format = (ValueFormat)reader.ReadObject( "DataFormat",
					dataFormat, typeof(ValueFormat), out flag );
				if( flag ) dataFormat = propertyManager.Set<ValueFormat>( format, 9 );
			}
			if( resetMissing && !flag ) dataFormat = propertyManager.Reset<ValueFormat>( 9, null );

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 10 ) )
			{
				short angle = 0;
				// LabelAngle is read as a short, and the reader's short overload is used because
				// angle is declared short.
				flag = reader.Read( "LabelAngle", ref angle );
				if( flag ) labelAngle = propertyManager.Set<short>( angle, 10 );
			}
			if( resetMissing && !flag ) ResetLabelAngle();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 11 ) )
			{
				// The axis line follows the same ReadObject pattern as the formats, with the
				// current axisLine passed in.
				Line line = (Line)reader.ReadObject( "Line", axisLine, typeof(Line), out flag );
				if( flag ) axisLine = propertyManager.Set<Line>( line, 11 );
			}
			if( resetMissing && !flag ) axisLine = propertyManager.Reset<Line>( 11, null );

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 12 ) )
			{
				AxisPosition axisPosition = (AxisPosition)reader.ReadEnum( "Position", typeof(AxisPosition), out flag );
				if( flag ) position = propertyManager.Set<AxisPosition>( axisPosition, 12 );
			}
			if( resetMissing && !flag ) ResetPosition();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 13 ) )
			{
				int separationValue = 0;
				flag = reader.Read( "Separation", ref separationValue );
				if( flag ) separation = propertyManager.Set<int>( separationValue, 13 );
			}
			if( resetMissing && !flag ) ResetSeparation();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 14 ) )
			{
				double size = 0d;
				flag = reader.Read( "LineSpacing", ref size );
				if( flag ) lineSpacing = propertyManager.Set<double>( size, 14 );
			}
			if( resetMissing && !flag ) ResetLineSpacing();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 15 ) )
			{
				int percentage = 0;
				flag = reader.Read( "MaxSizePercentage", ref percentage );
				if( flag ) maxSizePercentage = propertyManager.Set<int>( percentage, 15 );
			}
			if( resetMissing && !flag ) ResetMaxSizePercentage();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 16 ) )
			{
				StringTrimming trimming = (StringTrimming)reader.ReadEnum( "LabelTrimming", typeof(StringTrimming), out flag );
				if( flag ) labelTrimming = propertyManager.Set<StringTrimming>( trimming, 16 );
			}
			if( resetMissing && !flag ) ResetLabelTrimming();

			// Labels and KeyLabels are read only when FileContents.Data is set, with string as the
			// item type.
			if ( ( contents & FileContents.Data ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 17 ) )
				{
					LabelCollection labelCollection = (LabelCollection)reader.ReadCollection( "Labels",
						(ICollection)labels, typeof(LabelCollection), typeof(string), out flag );
					if( flag ) labels = propertyManager.Set<LabelCollection>( labelCollection, 17 );
				}
				if( resetMissing && !flag ) labels = propertyManager.Reset<LabelCollection>( 17, null );

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 18 ) )
				{
					LabelCollection keyLabelCollection = (LabelCollection)reader.ReadCollection( "KeyLabels",
						(ICollection)keyLabels, typeof(LabelCollection), typeof(string), out flag );
					if( flag ) keyLabels = propertyManager.Set<LabelCollection>( keyLabelCollection, 18 );
				}
				if( resetMissing && !flag ) keyLabels = propertyManager.Reset<LabelCollection>( 18, null );
			}

			// The font is read only when FileContents.Fonts is set, and it is stored in
			// customFont.
			if ( ( contents & FileContents.Fonts ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 19 ) )
				{
					Font font = null;
					flag = reader.Read( "Font", ref font );
					if( flag ) customFont = propertyManager.Set<Font>( font, 19 );
				}
				if( resetMissing && !flag ) ResetFont();
			}

			// Zoomed, ScrollPositionPixel, PixelsPerUnit and TotalSizeInPixels are read only when
			// FileContents.ScrollZoomInfo is set.
			if ( ( contents & FileContents.ScrollZoomInfo ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 20 ) )
				{
					bool zoomedValue = false;
					flag = reader.Read( "Zoomed", ref zoomedValue );
					if( flag ) zoomed = propertyManager.Set<bool>( zoomedValue, 20 );
				}
				if( resetMissing && !flag ) ResetZoomed();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 21 ) )
				{
					int positions = 0;
					flag = reader.Read( "ScrollPositionPixel", ref positions );
					// The value saved as ScrollPositionPixel is stored in the marginOffset field.
					if( flag ) marginOffset = propertyManager.Set<int>( positions, 21 );
				}
				if( resetMissing && !flag ) ResetScrollPositionPixel();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 22 ) )
				{
					double unitPixels = 0d;
					flag = reader.Read( "PixelsPerUnit", ref unitPixels );
					if( flag ) pixelsPerUnit = propertyManager.Set<double>( unitPixels, 22 );
				}
				if( resetMissing && !flag ) ResetPixelsPerUnit();

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 23 ) )
				{
					int pixelsTotal = 0;
					flag = reader.Read( "TotalSizeInPixels", ref pixelsTotal );
					if( flag ) totalSizeInPixels = propertyManager.Set<int>( pixelsTotal, 23 );
				}
				if( resetMissing && !flag ) ResetTotalSizeInPixels();
			}

			// The title is read only when FileContents.Titles is set. In reset mode it is replaced
			// by the value that Reset returns for slot 24.
			if ( ( contents & FileContents.Titles ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 24 ) )
				{
					Title axisTitle = (Title)reader.ReadObject( "Title", title, typeof(Title), out flag );
					if( flag ) title = propertyManager.Set<Title>( axisTitle, 24 );
				}
				if( resetMissing && !flag ) title = propertyManager.Reset<Title>( 24, null );
			}

			// Sections use AxisSection as the collection's item type.
			if ( ( contents & FileContents.AxisSections ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 25 ) )
				{
					AxisSectionCollection sectionCollection = (AxisSectionCollection)reader.ReadCollection( "Sections",
						(ICollection)sections, typeof(AxisSectionCollection), typeof(AxisSection), out flag );
					if( flag ) sections = propertyManager.Set<AxisSectionCollection>( sectionCollection, 25 );
				}
				if( resetMissing && !flag ) sections = propertyManager.Reset<AxisSectionCollection>( 25, null );
			}

			if ( ( contents & FileContents.CustomGridlines ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 26 ) )
				{
					// Custom gridlines use CustomGridLine as the item type, gated by
					// FileContents.CustomGridlines.
					CustomGridLineCollection gridLineCollection = (CustomGridLineCollection)reader.ReadCollection( "CustomGridLines",
						(ICollection)customGridLines, typeof(CustomGridLineCollection), typeof(CustomGridLine), out flag );
					if( flag ) customGridLines = propertyManager.Set<CustomGridLineCollection>( gridLineCollection, 26 );
				}
				if( resetMissing && !flag ) customGridLines = propertyManager.Reset<CustomGridLineCollection>( 26, null );
			}

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 27 ) )
			{
				int deltaMin = 0;
				// MarginFromMin and MarginFromMax are not gated by FileContents and are read for
				// every file.
				flag = reader.Read( "MarginFromMin", ref deltaMin );
				if( flag ) marginFromMin = propertyManager.Set<int>( deltaMin, 27 );
			}
			if( resetMissing && !flag ) ResetMarginFromMin();

			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 28 ) )
			{
				int deltaMax = 0;
				flag = reader.Read( "MarginFromMax", ref deltaMax );
				if( flag ) marginFromMax = propertyManager.Set<int>( deltaMax, 28 );
			}
			if( resetMissing && !flag ) ResetMarginFromMax();

			// This is a second Data-gated block, separate from the labels block. DataMin and
			// DataMax bypass propertyManager like Index and fall back to 0 in reset mode.
			if ( ( contents & FileContents.Data ) != 0 )
			{
				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 29 ) )
				{
					double vmin = 0d;
					flag = reader.Read( "DataMin", ref vmin );
					if( flag ) dataMin = vmin;
				}
				if( resetMissing && !flag ) dataMin = 0d;

				flag = false;
				if ( propertyManager.ShouldSerialize( reader, 30 ) )
				{
					double vmax = 0d;
					flag = reader.Read( "DataMax", ref vmax );
					if( flag ) dataMax = vmax;
				}
				if( resetMissing && !flag ) dataMax = 0d;
			}

			// Baseline is read regardless of FileContents.
			flag = false;
			if ( propertyManager.ShouldSerialize( reader, 31 ) )
			{
				double basevalue = 0d;
				flag = reader.Read( "Baseline", ref basevalue );
				if( flag ) baselineValue = propertyManager.Set<double>( basevalue, 31 );
			}
			if( resetMissing && !flag ) ResetBaseline();

			#endregion

			// LoadState runs only after every field above has been assigned or reset.
			LoadState( reader );
		}

		#endregion
	}
}
