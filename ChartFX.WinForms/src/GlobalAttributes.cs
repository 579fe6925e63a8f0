/*
 * Holds the chart-wide series attributes: the flags, stacking, opacity, point-label organizer and
 * current gallery that apply to all series, plus a per-gallery cache of gallery-type objects. A
 * PropertyManager records which of these properties were set, so Save and Load write and read only
 * those, and the Reset methods restore defaults through the same manager. A gallery change goes
 * through ApplyGalleryToSeries, which checks series counts, gets a gallery-type object from
 * CreateGalleryType (current, cached or newly allocated), aligns panes and axes of grouped series
 * and requests a repaint. The constructor must call InitializeDefaults before AttachChart, because
 * AttachChart writes into the attribute block that InitializeDefaults creates.
 */
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.UI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Represents the Global attributes used by the <see cref="ChartFX.WinForms.Chart"/> component.
	/// </summary>
	/// <remarks>
	/// The <b>GlobalAttributes</b> class controls how all data points are rendered.</remarks>
	public sealed class GlobalAttributes : SeriesAttributes, IPropertyManagerContainer, IDisposable, IPersistable, IVisualHitTestElement, ICommandContext
	{
		/// <summary>
		/// Passes -1 as the series index, the value this class also uses to mean that a gallery or
		/// attribute applies to the chart as a whole rather than to one series.
		/// </summary>
		internal GlobalAttributes( Chart chart ) : base ( (IAmbient)chart, -1 )
		{
			InitializeDefaults( chart );
			AttachChart( chart );
		}

		/// <summary>
		/// Builds a fresh attribute block whose source is this object, and a fallback
		/// SeriesAttributes, also at index -1, that GetSeriesAttributes re-points to a series on
		/// each call. Opacity starts at 255, the same value as DefaultOpacity.
		/// </summary>
		internal void InitializeDefaults( IAmbient ambient )
		{
			attr_ = new AttributesBase();
			attr_.source = this;
			fallback_ = new SeriesAttributes( ambient, -1 );
			attr_.markerFont = new Font( "Wingdings", 8 );
			attr_.pointLabels.borderWidth = 1;
			attr_.link = new Link( this, Ambient );
			attr_.gallery = default(Gallery);
			opacity = 255;
		}

		/// <summary>
		/// Points the attribute block's axes at the chart's own axes. The calculator is rebound
		/// only if AllCalculators has already created it. pointLabelOrganizer_ may still be null
		/// here, because the PointLabelOrganizer getter creates it only on first use.
		/// </summary>
		internal void AttachChart( Chart chart )
		{
			chart_ = chart;
			attr_.axisX = chart_.AxisX;
			attr_.axisY = chart_.AxisY;
			if (allSerXCalculator_ != null)
				allSerXCalculator_.SetChart( chart );
			AmbientUtils.SetAmbient( pointLabelOrganizer_, chart );
		}

		/// <summary>
		/// Goes through RemoveAttribute, which also installs the Lines gallery in place of the
		/// removed one.
		/// </summary>
		internal void ResetGalleryAttribute()
		{
			RemoveAttribute( AttributeCode.Gallery );
		}

		/// <summary>
		/// Pairs the organizer with its property index so the nested-state walks below include it.
		/// The collection is rebuilt on every call, so it always holds the current organizer
		/// reference, including one replaced by Load.
		/// </summary>
		private PropertyManager.ContainerCollection CreateNestedPropertiesCollection()
		{
			PropertyManager.ContainerCollection list = new PropertyManager.ContainerCollection(1);
			list.Add(pointLabelOrganizer_, (int)PropertyIndex.PointLabelOrganizer2);
			return list;
		}

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties( System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty )
		{
			// Saves this manager at the given level, then the base at level+1 slot 0 and the
			// organizer at level+1 slot 1. RestorePropertyManagers must use the same levels and
			// slots in the same order, or the reader will restore the wrong state.
			propertyManager.SaveState(savedPropertyManagers, level, index );
			
			base.ResolveNestedProperties( savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty );

			CreateNestedPropertiesCollection().ResolveNestedProperties( ref propertyManager, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty );
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers( System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations )
		{
			// Mirrors ResolveNestedProperties exactly: this level first, then the base at slot 0,
			// then the organizer at slot 1.
			propertyManager.RestoreFromState( savedPropertyManagers, level, index );

			base.RestorePropertyManagers( savedPropertyManagers, level+1, 0, reverseOperations );

			CreateNestedPropertiesCollection().RestorePropertyManagers( ref propertyManager, savedPropertyManagers, level + 1, 1, reverseOperations );
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();

			// The organizer's dirty state is cleared after the base's, using this object's
			// manager.
			CreateNestedPropertiesCollection().ResetDirty( ref propertyManager );
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();

			CreateNestedPropertiesCollection().MakeSetDirty( ref propertyManager );
		}

		[CLSCompliant(false)]
		protected override void Save( IPersistWriter writer )
		{
			base.Save( writer );

			// dump raw text poperty value before their localizable siblings
			//
			propertyManager.Save( writer );

			// When the writer's style has the None bits set, Horizontal and MultipleColors are
			// written as two separate booleans. Otherwise the whole flags word is written as one
			// enum. Load checks the same condition to choose which form to read.
			if ((writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0)
			{
				if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.Horizontal2))
					writer.Write( "Horizontal", Horizontal );
				if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.MultipleColors2))
					writer.Write( "MultipleColors", MultipleColors );
			}
			else if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.Flags2))
				writer.WriteEnum( "Flags", (ulong)attr_.flags, typeof(AttributesFlags) );

			if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.Stacked3))
				writer.WriteEnum( "Stacked", (ulong)attr_.stacked, typeof(Stacked) );
			if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.Opacity2))
				writer.Write( "Opacity", opacity );
			if (propertyManager.ShouldSerialize(writer, (int)PropertyIndex.PointLabelOrganizer2))
				writer.WriteObject( "PointLabelOrganizer", pointLabelOrganizer_, typeof(PointLabelOrganizer) );
			// MultiMask is written without a ShouldSerialize check, unlike the properties above
			// it. Load reads it only when ShouldSerialize allows.
			writer.WriteEnum("MultiMask", (ulong)attr_.multiMask, typeof(MultiFlag));
			WriteGallery( writer );
		}

		/// <summary>
		/// Always writes the cached gallery array. Gallery values above 20 come from chart
		/// extensions, so in that case the active gallery-type object is also written, except when
		/// the None style bits are set. ReadGallery mirrors both conditions.
		/// </summary>
		void WriteGallery( IPersistWriter writer )
		{
			writer.WriteArray( "GalleryArray", galleryArray, typeof(IGalleryType[]), null );
			if ((int)attr_.gallery > 20 && (writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) == 0)
				writer.WriteObject("GalleryAttributes", attr_.galleryType, null);
		}

		/// <summary>
		/// Unless the reader asks to keep old values, the attribute block is cleared first, so
		/// anything missing from the stream ends up at its default.
		/// </summary>
		void ResetBeforeLoad( IPersistReader reader )
		{
			if ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0)
				attr_.Reset();
		}

		[CLSCompliant(false)]
		protected override void Load( IPersistReader reader )
		{
			// call base first
			//
			base.Load( reader );
			// Runs after base.Load, so values the base just loaded into attr_ are cleared again
			// unless KeepOldValues is set.
			ResetBeforeLoad( reader );

			// let the manager restore raw text property first
			//
			propertyManager.Load( reader );
			// localize_ picks the same branch Save used. legacy_ holds when KeepOldValues is
			// absent, and in that case each property missing from the stream is reset to its
			// default below.
			bool localize_ = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			bool legacy_ = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			bool found;

			if (localize_)
			{
				found = false;
				if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.Horizontal2))
				{
					bool horz_ = false;
					found = reader.Read("Horizontal", ref horz_ );
					// The new flags word is computed before it is known whether the key was found,
					// and is applied only if it was. Example: the flags have Horizontal set and
					// the stream holds false, so Horizontal is cleared and every other bit is
					// kept.
					AttributesFlags flags_ = horz_ ? attr_.flags | AttributesFlags.Horizontal : attr_.flags & ~AttributesFlags.Horizontal;
					if (found)
						attr_.flags = propertyManager.Set<AttributesFlags>(flags_, (int)PropertyIndex.Horizontal2);
				}
				if (legacy_ && !found)
					ResetHorizontal();

				found = false;
				if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.MultipleColors2))
				{
					bool mult_ = false;
					found = reader.Read("MultipleColors", ref mult_ );
					AttributesFlags flags_ = mult_ ? attr_.flags | AttributesFlags.EachBar : attr_.flags & ~AttributesFlags.EachBar;
					if (found)
						attr_.flags = propertyManager.Set<AttributesFlags>(flags_, (int)PropertyIndex.MultipleColors2);
				}
				if (legacy_ && !found)
					ResetMultipleColors();
			}
			else
			{
				found = false;
				if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.Flags2))
				{
					AttributesFlags flags_;
					flags_ = (AttributesFlags)reader.ReadEnum( "Flags", typeof(AttributesFlags), out found );
					if (found)
						attr_.flags = propertyManager.Set<AttributesFlags>(flags_, (int)PropertyIndex.Flags2);
				}
				if (legacy_ && !found)
					ResetFlags();
			}

			found = false;
			if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.Stacked3))
			{
				Stacked stack_;
				// The enum is read as a boxed value and cast through int before it is converted to
				// Stacked.
				stack_ = (Stacked)(int)reader.ReadEnum( "Stacked", typeof(Stacked), out found );
				if (found)
					attr_.stacked = propertyManager.Set<Stacked>(stack_, (int)PropertyIndex.Stacked3);
			}
			if (legacy_ && !found)
				ResetStacked();

			found = false;
			if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.Opacity2))
			{
				int opacity_ = 0;
				found = reader.Read("Opacity", ref opacity_ );
				if (found)
					opacity = propertyManager.Set<int>(opacity_, (int)PropertyIndex.Opacity2);
			}
			if (legacy_ && !found)
				ResetOpacity();

			found = false;
			if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.PointLabelOrganizer2))
			{
				PointLabelOrganizer plOrg_;
				plOrg_ = (PointLabelOrganizer)reader.ReadObject( "PointLabelOrganizer", pointLabelOrganizer_, typeof(PointLabelOrganizer), out found );
				if (found)
					pointLabelOrganizer_ = propertyManager.Set<PointLabelOrganizer>(plOrg_, (int)PropertyIndex.PointLabelOrganizer2);
			}
			if (legacy_ && !found)
				pointLabelOrganizer_ = propertyManager.Reset<PointLabelOrganizer>((int)PropertyIndex.PointLabelOrganizer2, (PointLabelOrganizer)null);

			found = false;
			if (propertyManager.ShouldSerialize(reader, (int)PropertyIndex.MultiMask2))
			{
				MultiFlag multiMask_ = (MultiFlag)reader.ReadEnum( "MultiMask", typeof(MultiFlag), out found );
				if (found)
					attr_.multiMask = multiMask_;
			}
			if (legacy_ && !found)
				attr_.multiMask = 0;

			// Runs last, so the gallery and its defaults are applied on top of everything loaded
			// above.
			ReadGallery( reader );
		}


		/// <summary>
		/// ShouldSerializeX and ResetX methods follow the WinForms designer naming pattern, which
		/// finds them by name.
		/// </summary>
		bool ShouldSerializeFlags()
		{
			return propertyManager.IsSet((int)PropertyIndex.Flags2);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetFlags()
		{
			attr_.flags = propertyManager.Reset<AttributesFlags>((int)PropertyIndex.Flags2, AttributesFlags.None);
		}


		bool ShouldSerializeHorizontal()
		{
			return propertyManager.IsSet((int)PropertyIndex.Horizontal2);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetHorizontal()
		{
			// The default is the current flags word with only the Horizontal bit cleared, so other
			// bits such as EachBar are kept.
			attr_.flags = propertyManager.Reset<AttributesFlags>((int)PropertyIndex.Horizontal2,  attr_.flags & ~AttributesFlags.Horizontal);
		}


		bool ShouldSerializeMultipleColors()
		{
			return propertyManager.IsSet((int)PropertyIndex.MultipleColors2);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetMultipleColors()
		{
			// Clears only EachBar and keeps the other flag bits, the same way ResetHorizontal
			// clears only Horizontal.
			attr_.flags = propertyManager.Reset<AttributesFlags>((int)PropertyIndex.MultipleColors2,  attr_.flags & ~AttributesFlags.EachBar);
		}


		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public bool ShouldSerializeStacked()
		{
			return propertyManager.IsSet((int)PropertyIndex.Stacked3);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetStacked()
		{
			attr_.stacked = propertyManager.Reset<Stacked>((int)PropertyIndex.Stacked3, Stacked.No);
		}


		bool ShouldSerializeOpacity()
		{
			return propertyManager.IsSet((int)PropertyIndex.Opacity2);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetOpacity()
		{
			opacity = propertyManager.Reset<int>((int)PropertyIndex.Opacity2, DefaultOpacity);
		}

		//---------------------

		PropertyManager propertyManager = new PropertyManager( propNames, new int[] { (int)PropertyIndex.MultiMask2 } );

		const int DefaultOpacity = 255;
		int opacity;
		static readonly string[] propNames = 
		{
			"Flags",
			"Horizontal",
			"MultipleColors",
			"Stacked",
			"Opacity",
			"PointLabelOrganizer",
			"MultiMask"
		};

		static class PropertyIndex
		{
			public const int Flags2					= 0;
			public const int Horizontal2			= 1;
			public const int MultipleColors2		= 2;
			public const int Stacked3				= 3;
			public const int Opacity2				= 4;
			public const int PointLabelOrganizer2	= 5;
			public const int MultiMask2				= 6;
		}

		/// <summary>
		/// attr_ is the backing store for every property of this class. fallback_ is one shared
		/// object reused by GetSeriesAttributes.
		/// </summary>
		AttributesBase attr_;
		SeriesAttributes fallback_;
		Chart chart_;
		PointLabelOrganizer pointLabelOrganizer_;
		/// <summary>
		/// Holds 20 slots indexed by gallery value minus one, so it covers only built-in galleries.
		/// It is created on first store.
		/// </summary>
		IGalleryType[] galleryArray;
		/// <summary>
		/// Nesting counter. While it is above zero, SetAttribute does not ask the chart to remove
		/// attributes, so gallery changes made internally are not propagated.
		/// </summary>
		int galleryChanging;
		/// <summary>
		/// Created only when AllCalculators is first read.
		/// </summary>
		AllSeriesCalculator allSerXCalculator_;


		internal AttributesBase Attributes
		{
			get
			{
				return attr_;
			}
		}

		/// <summary>
		/// Disposes the base, the fallback attributes and both fonts held in the attribute block,
		/// then drops the gallery cache.
		/// </summary>
		void IDisposable.Dispose()
		{
			base.Dispose();
			if (fallback_ != null)
				((IDisposable)fallback_).Dispose();
			BorderColors.DisposeFont( ref attr_.pointLabels.font, false );
			BorderColors.DisposeFont( ref attr_.markerFont, true );
			galleryArray = null;
		}

		void ReadGallery( IPersistReader reader )
		{
			// Passes each attribute of the base, as enumerated by ForEachAttribute, to Set, which
			// copies it straight into attr_.
			ForEachAttribute( new PointAttributes.AttributeHandler( Set ) );
			bool found;
			galleryArray = (IGalleryType[])reader.ReadArray( "GalleryArray", galleryArray, typeof(IGalleryType[]), null, out found );
			IGalleryType galleryType = null;
			if ((int)attr_.gallery > 20 && (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) == 0)
			{
				galleryType = (IGalleryType)reader.ReadObject("GalleryAttributes", null, null, out found);
				attr_.galleryType = galleryType;
			}

			// Moves attr_.gallery one value below the loaded gallery, so it can no longer equal
			// it. That stops CreateGalleryType's shortcut from returning the current GalleryType
			// and forces a cache lookup or a new allocation. The counter keeps SetAttribute from
			// involving the chart meanwhile. Example: a loaded gallery value of 5 becomes 4 during
			// the switch, and SetGallery then installs 5.
			++galleryChanging;
			Gallery gallery_ = attr_.gallery;
			attr_.gallery = (Gallery)((int)Gallery - 1);
			SetGallery( gallery_, galleryType, galleryType as IGalleryTypeEx, true );
			--galleryChanging;

			// The active gallery type already received the ambient through SetGalleryTypes, so
			// only the other cached entries are given it here.
			IGalleryType[] cachedGalleries = this.galleryArray;
			for (int i = 0; cachedGalleries != null && i < cachedGalleries.Length; ++i)
			{
				IGalleryType temp = cachedGalleries[i];
				if ((object)temp != (object)attr_.galleryType)
					AmbientUtils.SetAmbient( temp, Ambient );
			}
		}

		internal MultiFlag MultiMask
		{
			get
			{
				return attr_.multiMask;
			}
			set
			{
				attr_.multiMask = value;
			}
		}

		/// <summary>
		/// Resets the specified attribute to the default value.
		/// </summary>
		/// <param name="attributeCode">Specifies which attribute to reset.</param>
		/// <returns>The result of resetting the attribute in the base attributes.</returns>
		protected internal override bool RemoveAttribute(AttributeCode attributeCode)
		{
			// For the Gallery code, Lines is installed with recalc true, which skips the Activate
			// calls in SetGallery.
			attr_.ResetAttribute(attributeCode);
			switch (attributeCode)
			{
				case AttributeCode.Gallery:
					SetGallery(Gallery.Lines, null, null, true);
					break;
			}
			return base.RemoveAttribute(attributeCode);
		}

		/// <summary>
		/// Sets the specified attribute.
		/// </summary>
		/// <param name="attributeCode">Specifies which attribute to set.</param>
		/// <param name="attributeValue">Specifies the new value of the attribute.</param>
		/// <returns>Always true.</returns>
		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// The base call may change MultiMask, so the previous mask is restored around it. The
			// mask is cleared only when no internal gallery change is running, the chart is not
			// loading designer output and the chart's RemoveAttribute returns true. A null value
			// is not copied into attr_. The method always returns true, so the Gallery setter
			// always goes on.
			MultiFlag previousMask = MultiMask;
			base.SetAttribute(attributeCode, attributeValue);
			MultiMask = previousMask;

			if (galleryChanging == 0 && !chart_.IsInitializingFromDesignerOutput && chart_.RemoveAttribute(attributeCode))
				MultiMask = 0;

			if (attributeValue != null)
				attr_.SetAttribute(attributeCode, attributeValue);
			return true;
		}

		internal override bool ShouldSerializeGallery()
		{
			// Extension galleries (values above 20) are not saved as this property, because
			// WriteGallery stores them as a separate object.
			return base.ShouldSerializeGallery() && (int)attr_.gallery <= 20;
		}

		/// <summary>
		/// When recalc is false, the current extended gallery is deactivated before the switch, and
		/// the new one is activated after ApplyGalleryDefaults. With recalc true, neither Activate
		/// call is made.
		/// </summary>
		internal void SetGallery( Gallery gallery, IGalleryType galleryType, IGalleryTypeEx galleryTypeEx, bool recalc )
		{
			if (!recalc && GalleryTypeEx != null)
				GalleryTypeEx.Activate( false, -1, chart_ );
			SetGalleryTypes( gallery, galleryType, galleryTypeEx );
			ApplyGalleryDefaults();
			if (!recalc && GalleryTypeEx != null)
				GalleryTypeEx.Activate( true, -1, chart_ );
		}

		/// <summary>
		/// Valid only for built-in gallery values 1 to 20. For example, value 3 is stored in slot
		/// 2. With recalc false the object is cached and given the ambient but not made current.
		/// </summary>
		internal void StoreGalleryType( Gallery gallery, IGalleryType galleryType, bool recalc )
		{
			if (galleryArray == null)
				galleryArray = new IGalleryType[20];
			AmbientUtils.SetAmbient( galleryType, Ambient );
			galleryArray[(int)gallery-1] = galleryType;
			if (recalc)
			{
				SetGalleryTypes( gallery, galleryType, galleryType as IGalleryTypeEx );
				ApplyGalleryDefaults();
			}
		}

		/// <summary>
		/// Copies the resolved gallery types into attr_, then passes the previous gallery type to
		/// CopyGalleryDefaults as an IGalleryDefaults. That argument is null when the previous type
		/// does not implement the interface.
		/// </summary>
		internal void ApplyGalleryDefaults()
		{
			IGalleryType oldGalleryType = attr_.galleryType;
			attr_.galleryType = GalleryType;
			attr_.galleryTypeEx = GalleryTypeEx;
			attr_.typeProp = TypeProp;
			CopyGalleryDefaults( attr_, oldGalleryType as IGalleryDefaults );
		}

		/// <summary>
		/// Tries three sources in order: the current gallery type when the requested gallery is
		/// already active, then the cache, then a new instance. Several gallery values share one
		/// class; for example, Step uses Line, CurveArea uses Curve, and Gantt uses Bar with its
		/// Gantt template. Any value not listed falls through to Bar. New instances are cached
		/// without becoming current.
		/// </summary>
		internal void CreateGalleryType( Gallery Gallery, out IGalleryType gallery, out IGalleryTypeEx galleryex )
			//
			// gets the current, allocates the new one
			//
		{
			galleryex = null;
			if (Gallery == attr_.gallery && GalleryType != null)
			{
				gallery = GalleryType;
				galleryex = GalleryTypeEx;
				return;
			}
			if (galleryArray != null)
			{
				gallery = GetGalleryType( Gallery );
				if (gallery != null)
				{
					galleryex = gallery as IGalleryTypeEx;
					return;
				}
			}
			switch (Gallery)
			{
				case Gallery.Lines:
					gallery = new Galleries.Line();
					break;
				case Gallery.Area:
					gallery = new Galleries.Area();
					break;
				case Gallery.Scatter:
					gallery = new Galleries.Scatter();
					break;
				case Gallery.Pie:
				case Gallery.Doughnut:
					gallery = new Galleries.Pie();
					break;
				case Gallery.Curve:
					gallery = new Galleries.Curve();
					break;
				case Gallery.Pareto:
					gallery = new Galleries.Pareto();
					break;
				case Gallery.Step:
					gallery = new Galleries.Line();
					break;
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					gallery = new Galleries.HighLow();
					break;
				case Gallery.Surface:
				case Gallery.Contour:
					gallery = new Galleries.Surface();
					break;
				case Gallery.Radar:
					gallery = new Galleries.Radar();
					break;
				case Gallery.Pyramid:
					gallery = new Galleries.Pyramid();
					break;
				case Gallery.Bubble:
					gallery = new Galleries.Bubble();
					break;
				case Gallery.CurveArea:
					gallery = new Galleries.Curve();
					break;
				case Gallery.Gantt:
					gallery = new Galleries.Bar(Galleries.VectorBarTemplate.GanttDefault);
					break;
				case Gallery.Bar:
				case Gallery.Cube:
				default:
					gallery = new Galleries.Bar();
					break;
			}
			StoreGalleryType( Gallery, gallery, false );
			galleryex = gallery as IGalleryTypeEx;
		}

		internal bool ApplyGalleryToSeries( SeriesAttributes seriesAttributes, Gallery newGallery, bool recalc )
			//
			//   - set new gallery
			//   - scale if required
			//   - reset margins if required
			//   - redraw
			//
		{
			IGalleryType newGal = null;
			IGalleryTypeEx newExGallery = null;
			int numSeries, newGalNumSeries;
			GalleryProp newGalProps, curGalProps;
			int series;
			Gallery oldGallery;
			IGalleryType oldGal;
			RepaintFlags rf;

			// During designer initialization no series-count checks or per-series recalculation
			// are done.
			if (chart_.IsInitializingFromDesignerOutput)
				recalc = false;

			// Extension galleries are looked up on the chart. If none is found there,
			// CreateGalleryType supplies one.
			if ((int)newGallery > 20)
				newGal = chart_.Extensions.GetGalleryType( (int)newGallery );
			numSeries = 1;
			if (newGal != null)
				newExGallery = newGal as IGalleryTypeEx;
			else
				CreateGalleryType( newGallery, out newGal, out newExGallery );

			newGalNumSeries = newGal.GetNumSeries( (int)newGallery );
			newGalProps = newGal.GetProperties( (int)newGallery );

			Collection<SeriesAttributes> seriesList = chart_.SeriesAttributes;
			if ((object)seriesList != null)
			{
				// A gallery without the Axis property works in one pane, so every series is moved
				// to the first pane and all other panes are removed.
				if ((newGalProps & GalleryProp.Axis) == 0)
				{
					Pane mainPane = chart_.Panes[0];
					foreach (SeriesAttributes a in seriesList)
					{
						a.Pane = mainPane;
					}
					while (chart_.Panes.Count > 1)
						chart_.Panes.RemoveAt( 1 );
				}

				// all series sharing the new gallery must share pane and axes
				//
				if (newGalNumSeries > 1)
				{
					// Series are grouped in blocks of newGalNumSeries, and each block takes the
					// pane and axes of its first series. Example: with 3 per group and index 7,
					// start is 6 and limit is 9, so series 7 and 8 follow series 6. When
					// seriesAttributes is not in the list, IndexOf returns -1 and C#'s remainder
					// keeps the sign, so start is 0 and the first block is aligned.
					int index = seriesList.IndexOf( seriesAttributes );
					int start = index - index % newGalNumSeries;
					int limit = start + newGalNumSeries;
					if (start >= 0 && limit <= seriesList.Count)
					{
						SeriesAttributes first = seriesList[start];
						for (int i = start + 1; i < limit; ++i)
						{
							SeriesAttributes curAttr = seriesList[i];
							if (curAttr.Ambient == null)
								((IRequiresAmbient)curAttr).SetAmbient( chart_ );
							if ((object)curAttr.Pane != (object)first.Pane)
								curAttr.Pane = first.Pane;
							if ((object)curAttr.AxisX != (object)first.AxisX)
								curAttr.AxisX = first.AxisX;
							if ((object)curAttr.AxisY != (object)first.AxisY)
								curAttr.AxisY = first.AxisY;
						}
					}
				}
			}

			series = seriesAttributes.Series;
			if (recalc)
			{
				// A series index of -1 is checked against the raw data's series count, and any
				// other index against the data's series count. Example: applying chart-wide a
				// gallery that needs 2 series to 5 series fails, because 5 % 2 is 1.
				if (newExGallery != null && !newExGallery.CanActivate( series ))
					return false;
				if (series != -1)
					numSeries = ((IDualData)chart_).Data.Series;
				else
					numSeries = ((IDualData)chart_).RawData.Series;
				if (newGalNumSeries > numSeries)
					return false;
				if (series == -1 && numSeries % newGalNumSeries != 0)
					return false;
				// Falls back to a chart-wide change when the gallery forbids mixing, when it
				// consumes every series and no extended gallery is active, or when its Multi
				// property differs from the current one.
				if ((newGalProps & GalleryProp.NoMulti) != 0 ||
					(newGalNumSeries == numSeries && GalleryTypeEx == null) ||
					(newGalProps & GalleryProp.Multi) != (TypeProp & GalleryProp.Multi))
					series = -1;
			}

			oldGallery = seriesAttributes.Gallery;
			oldGal = seriesAttributes.GalleryType;
			curGalProps = oldGal.GetProperties( (int)oldGallery );
			rf = RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.CommandsOther |
				RepaintFlags.CommandsGallery | RepaintFlags.Commands3D | RepaintFlags.CommandsAxis | RepaintFlags.ApplyToAll;

			if (series == -1)
			{
				// the gallery applies to the chart as a whole
				//
				recalc = false;
				// Margins and layout are recalculated only when the Multi or MultiPane properties
				// differ between the old and new galleries.
				if ((curGalProps & (GalleryProp.Multi | GalleryProp.MultiPane)) != (newGalProps & (GalleryProp.Multi | GalleryProp.MultiPane)))
					rf |= RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.RecalcLayout;
				SetGallery( newGallery, newGal, newExGallery, false );
			}

			if (recalc)
			{
				// Walks back over preceding series that still use the old gallery to find where
				// the current group starts. Example: the old gallery takes 3 series, series is 5,
				// and series 4 and 3 use it too, so curRow becomes 3.
				int oldGalNumSeries = oldGal.GetNumSeries( (int)oldGallery );
				int curRow = series;
				int i = 1;
				while (i < oldGalNumSeries && i <= series && chart_.GetSeries( series - i ).Gallery == oldGallery)
				{
					--curRow;
					++i;
				}
				if (curRow + newGalNumSeries > numSeries)
					return false;

				// When the new gallery takes fewer series, the old group size is rounded down to a
				// multiple of the new size. Example: old 3 and new 2 give 2, and the one series
				// left over is set to Lines by the second loop. When the new gallery takes more
				// series, each series it would cover must currently use the old gallery.
				if (newGalNumSeries <= oldGalNumSeries)
					newGalNumSeries = oldGalNumSeries - oldGalNumSeries % newGalNumSeries;
				else
				{
					int k = curRow;
					for (i = 0; i < newGalNumSeries; ++i, ++k)
					{
						if (chart_.GetSeries( k ).Gallery != oldGallery)
							return false;
					}
				}

				for (i = 0; i < newGalNumSeries; ++i, ++curRow)
					chart_.GetSeries( curRow ).SetGalleryTypes( newGallery, newGal, newExGallery );
				for (; i < oldGalNumSeries; ++i, ++curRow)
					chart_.GetSeries( curRow ).SetGalleryTypes( Gallery.Lines, null, null );
			}
			else if (series != -1)
				seriesAttributes.SetGalleryTypes( newGallery, newGal, newExGallery );

			// When X data exists and the new gallery is not XY but the chart-wide gallery is, the
			// chart-wide gallery is switched as well. The counter keeps SetAttribute from
			// involving the chart during that switch.
			if (recalc && chart_.Data.X.HasData && (newGalProps & GalleryProp.XY) == 0 && (TypeProp & GalleryProp.XY) != 0)
			{
				++galleryChanging;
				SetGallery( newGallery, newGal, newExGallery, false );
				--galleryChanging;
			}

			bool bch = Ambient.ScaleInfo.m_horizontalChart;
			Ambient.ScaleInfo.m_horizontalChart = IsHorizontalChart();
			if (bch != Ambient.ScaleInfo.m_horizontalChart)
				rf |= RepaintFlags.CommandsAxis;

			if (!recalc)
				rf |= RepaintFlags.GalleryCheck;

			// GalleryType here is read after any chart-wide switch above. The scale is
			// recalculated only when stacking is on and the Radar property changes.
			if (series == -1 && attr_.stacked != Stacked.No &&
				(curGalProps & GalleryProp.Radar) != (GalleryType.GetProperties( (int)newGallery ) & GalleryProp.Radar))
				rf |= RepaintFlags.RecalcScale;

			Ambient.Repaint( rf );
			Ambient.ReloadLegendBox();
			return true;
		}

		override internal void SetGalleryTypes( Gallery newGallery, IGalleryType gallery, IGalleryTypeEx exGallery )
		{
			// A null gallery is resolved through the GlobalAttributes that owns the fallback
			// attributes, so FallBackAttributes.source must be a GlobalAttributes.
			if (gallery == null)
				((GlobalAttributes)FallBackAttributes.source).CreateGalleryType( newGallery, out gallery, out exGallery );
			AmbientUtils.SetAmbient( gallery, Ambient );
			base.SetGalleryTypes( newGallery, gallery, exGallery );
		}

		/// <summary>
		/// galleryArray must be non-null, and the value must be a built-in gallery, because the
		/// slot is read as value minus one. CreateGalleryType checks the array before calling.
		/// </summary>
		internal IGalleryType GetGalleryType(Gallery Gallery)
		{
			return galleryArray[(int)Gallery-1];
		}

		/// <summary>
		/// An explicit Horizontal flag always wins. Otherwise the chart is horizontal only when the
		/// gallery is marked AlwaysHorz and the Gallery bit is not set in MultiMask.
		/// </summary>
		internal bool IsHorizontalChart()
		{
			if (attr_.IsFlag( AttributesFlags.Horizontal ))
				return true;
			if ((attr_.typeProp & GalleryProp.AlwaysHorz) == 0)
				return false;
			return !HasMultiFlag(MultiFlag.Gallery);
		}

		internal bool HasMultiFlag( MultiFlag mask )
		{
			return (MultiMask & mask)!=0;
		}

		/// <summary>
		/// Returns the same shared object on every call, re-pointed to ix, so a second call changes
		/// what an earlier caller still holds.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes( int ix )
		{
			fallback_.Series = ix;
			return fallback_;
		}

		internal void ActivateGalleryTypeEx( bool bActivate )
		{
			if (GalleryTypeEx != null)
				GalleryTypeEx.Activate( bActivate, -1, chart_ );
		}

		//
		// IVisualHitTestElement
		//
		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.BackgroundAllSeries;
			}
		}

		object IHitTestElement.Context
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// EditTitle is enabled only when title changes are allowed and the first title, if any, is
		/// not rich text. The all-series gallery command gets a control type name only when a
		/// container type is found, and it is visible only then and when global gallery changes are
		/// allowed.
		/// </summary>
		int ICommandContext.GetCommandMenu( out string strMenuTitle )
		{
			strMenuTitle = Chart.GetResourceString("MenuTitleAllSeries");

			Ambient.GetCommand( CommandId.EditTitle ).Enabled = chart_.IsChangeAllowed(AllowChanges.Titles) && (chart_.Titles.Count==0 || !chart_.Titles[0].RichText);
			Type t = GalleryMenu.GetContainerType(Ambient.GlobalAttributes);
			if (t!=null)
				Ambient.GetCommand(CommandId.AllSeriesGallery).ControlTypeName = t.AssemblyQualifiedName;
			Ambient.GetCommand(CommandId.AllSeriesGallery).Visible = (t!=null) && chart_.IsChangeAllowed(AllowChanges.GlobalGallery);
			return 29474;
		}

		//
		// IHotSpot
		//
		string IHotSpot.ID
		{
			get
			{
				return "b,0";
			}
		}

		string IHotSpot.Title
		{
			get
			{
				return null;
			}
		}

		ILink IHotSpot.Link
		{
			get
			{
				return null;
			}
		}

		Color IVisualHitTestElement.ForeColor
		{
			get
			{
				return Color.Empty;
			}
		}

		Color IVisualHitTestElement.BackColor
		{
			get
			{
				return Color.Empty;
			}
		}

		Font IVisualHitTestElement.Font
		{
			get
			{
				return null;
			}
		}

		///<summary>
		/// Returns a fixed Chart Attribute string.
		///</summary>
		///<returns>Returns a fixed Chart Attribute string.</returns>
		///<remarks>The result string is: "Global Attributes"</remarks>
		public override string ToString()
		{
			return "Global Attributes";
		}

		/// <summary>
		/// Retrieves or sets a Boolean value that determines whether bar supporting charts are horizontal or vertical.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				return (attr_.flags & AttributesFlags.Horizontal) != 0;
			}
			set
			{
				if (Horizontal != value)
				{
					propertyManager.Set<bool>(value , (int)PropertyIndex.Horizontal2);
					propertyManager.Set<bool>(value , (int)PropertyIndex.Flags2);
					attr_.SetFlag( AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_horizontalChart = IsHorizontalChart();
					RequestRepaint( RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | 
						RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.CommandsOther | RepaintFlags.CommandsGallery | RepaintFlags.Commands3D | RepaintFlags.CommandsAxis | RepaintFlags.ApplyToAll);
				}
			}
		}

		/// <summary>
		/// Controls how the data series is stacked. 
		/// </summary>
		/// <remarks>
		/// <para>This property sets how the series data is grouped together for gallery types such as bars, lines, pyramids, etc.</para>
		/// <para>Stacked can be set to "Percent" to render each series as a part of 100 percent.</para>
		/// </remarks>
		[DefaultValue(Stacked.No), XmlDescription("GlobalAttributes.Stacked"), NotifyParentProperty(true)]
		public Stacked Stacked
		{
			get
			{
				return attr_.stacked;
			}
			set
			{
				if (attr_.stacked!=value)
				{
					attr_.stacked = propertyManager.Set<Stacked>(value, (int)PropertyIndex.Stacked3);
					this.RequestRepaint(RepaintFlags.Invalidate | RepaintFlags.RecalcScale);
				}
			}
		}

		/// <summary>
		/// Returns/sets the Gallery of the Chart
		/// </summary>
		/// <remarks>
		/// <para>Use the Gallery parameter to change the style of the chart in one easy step.</para>
		/// <para>Example - Surface Chart:</para>
		/// <para><code>Chart1.Gallery = Gallery.Surface;</code></para>
		/// </remarks>
		[XmlDescription("GlobalAttributes.Gallery"), NotifyParentProperty(true), RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery
		{
			get
			{
				return attr_.gallery;
			}
			set
			{
				Gallery gal;
				gal = attr_.gallery;
				if (SetAttribute( AttributeCode.Gallery, value ))
				{
					attr_.gallery = gal;
					ApplyGalleryToSeries( this, value, false );
					if (Ambient.DesignMode)
					{
						chart_.RandomData.Update();
					}
				}
			}
		}

		/// <summary>
		/// Determines whether one color will be applied to all the data points in a series or not.
		/// </summary>
		/// <remarks>
		///		<para>Set MultipleColors to false to use the same color for each data point in a series. </para>
		///		<para>Set MultipleColors to true to use a different color for each data point in a series. This property is typically used with bar charts.</para>
		/// </remarks>
		[XmlDescription("GlobalAttributes.MultipleColors"), DefaultValue(false), NotifyParentProperty(true)]
		public bool MultipleColors
		{
			get
			{
				return attr_.IsFlag( AttributesFlags.EachBar );
			}
			set
			{
				attr_.SetFlag( AttributesFlags.EachBar, propertyManager.Set<bool>( value, (int)PropertyIndex.MultipleColors2 ));
				propertyManager.Set<AttributesFlags>( attr_.flags, (int)PropertyIndex.Flags2 );
				Ambient.ReloadLegendBox();
				RequestRepaint( RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.DataGrid | RepaintFlags.LegendBox | RepaintFlags.RecalcLayout );
			}
		}

		/// <summary>
		/// Returns the composite object that contains the optional text, image and arrow components associated with point labels.
		/// </summary>
		/// <remarks>Use this property if you wish to add extra optional marks associated with a given point.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		public PointLabelOrganizer PointLabelOrganizer
		{
			get
			{
				if (pointLabelOrganizer_ == null)
				{
					pointLabelOrganizer_ = new PointLabelOrganizer();
					AmbientUtils.SetAmbient(pointLabelOrganizer_, chart_);
				}
				return pointLabelOrganizer_;
			}
		}

		/// <summary>
		/// Returns/sets the opacity value used to draw the series.
		/// </summary>
		/// <seealso cref="Gallery"/>
		/// <example>GlobalAttributes.Opacity=170;</example>
		[DefaultValue(255), XmlDescription("GlobalAttributes.Opacity"), NotifyParentProperty(true)]
		public int Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity = propertyManager.Set<int>(value, (int)PropertyIndex.Opacity2);
				RequestRepaint( RepaintFlags.Invalidate | RepaintFlags.DataGrid | RepaintFlags.LegendBox );
			}
		}

		[DefaultValue(AttributesFlags.None)]
		AttributesFlags Flags
		{
			get
			{
				return attr_.flags;
			}
		}

		/// <summary>
		/// Created on first read. AttachChart rebinds it to a new chart only if it already exists.
		/// </summary>
		public AllSeriesCalculator AllCalculators
		{
			get
			{
				if (allSerXCalculator_ == null)
					allSerXCalculator_ = new AllSeriesCalculator(chart_);
				return allSerXCalculator_;
			}
		}

		/// <summary>
		/// LabelBindings returns the chart's X-axis bindings, not the base's. This member and the
		/// hidden properties below are hidden from the designer; the others only forward to the
		/// base.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisX.AxisBindings LabelBindings
		{
			get
			{
				return chart_.AxisX.Bindings;
			}
		}

		[Browsable(false), HiddenAPI, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		new public string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color AlternateColor
		{
			get
			{
				return base.AlternateColor;
			}
			set
			{
				base.AlternateColor = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public HatchStyle Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				base.Pattern = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisX AxisX
		{
			get
			{
				return base.AxisX;
			}
			set
			{
				base.AxisX = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisY AxisY
		{
			get
			{
				return base.AxisY;
			}
			set
			{
				base.AxisY = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Pane Pane
		{
			get
			{
				return base.Pane;
			}
			set
			{
				base.Pane = value;
			}
		}
	
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		/// <summary>
		/// Tells the caller to keep processing the command. continueRaisingEvents is left
		/// unchanged.
		/// </summary>
		void ICommandContext.OnCommandEvent(object htVElement, CommandsEventArgs iAutoElement , ref bool continueRaisingEvents )
		{
			iAutoElement.bContinue = true;
		}

		/// <summary>
		/// Matches PointAttributes.AttributeHandler for ReadGallery and writes straight into attr_.
		/// It skips SetAttribute and its MultiMask handling.
		/// </summary>
		void Set( AttributeCode attributeCode, object attributeValue )
		{
			attr_.SetAttribute( attributeCode, attributeValue );
		}
	}
}
