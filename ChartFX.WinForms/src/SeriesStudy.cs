/*
 * Holds a series' study settings: the study type and a reference to the series it is calculated
 * from. A PropertyManager with two indices decides per property whether Save and Load write or
 * read it, and it supplies the state snapshot for the IPropertyManagerContainer members. Changing
 * the study type asks the owning series to recalculate scales and repaint. TargetSeries is created
 * lazily on first read, using the owner's ambient.
 */
using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Makes a series a study of another series (its trend, rate of change or moving average):
	/// the kind of study, the series it is calculated from and the gallery it is shown in.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class SeriesStudy : IPersistable, IPropertyManagerContainer
	{
		/// <summary>
		/// The order fixes the property indices used below: 0 is the study type and 1 is the target
		/// series.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] { "SeriesStudyType", "TargetSeries" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		/// <summary>
		/// Null when the object is built by the public constructor. Until OwnerSeries is set, no
		/// repaint is requested and a lazily created TargetSeries gets a null ambient.
		/// </summary>
		private SeriesAttributes ownerSeries;
		private SeriesStudyType seriesStudyType = SeriesStudyType.None;
		private SeriesReference targetSeries;
		private IGalleryType galleryType;
		private IGalleryTypeEx galleryTypeEx;

		public SeriesStudy()
		{
		}

		internal SeriesStudy(SeriesAttributes ownerSeries)
		{
			this.ownerSeries = ownerSeries;
		}

		internal SeriesAttributes OwnerSeries
		{
			get { return ownerSeries; }
			// SeriesAttributes.Reassign sets this when the series is placed in a collection again,
			// so repaint requests reach the current owner.
			set { ownerSeries = value; }
		}

		[NotifyParentProperty(true), DefaultValue(SeriesStudyType.None)]
		public SeriesStudyType SeriesStudyType
		{
			get { return seriesStudyType; }
			set
			{
				seriesStudyType = propertyManager.Set(value, 0);
				// A different study type changes the study's values, so the scale is recalculated
				// as well as repainted.
				if (ownerSeries != null)
					ownerSeries.RequestRepaint(RepaintFlags.RecalcScale | RepaintFlags.InvalidateAll);
			}
		}

		/// <summary>
		/// The series the study is calculated from.
		/// </summary>
		[NotifyParentProperty(true)]
		public SeriesReference TargetSeries
		{
			get
			{
				// The reference is passed through propertyManager.Set with index 1, so a first
				// read takes the same path as an assignment. Its ambient is taken from the owner
				// at that moment.
				if (targetSeries == null)
					targetSeries = propertyManager.Set(new SeriesReference(ownerSeries == null ? null : ownerSeries.Ambient), 1);
				return targetSeries;
			}
		}

		/// <summary>
		/// The gallery a study is shown in when none is set: lines.
		/// </summary>
		public Gallery DefaultGallery
		{
			get { return Gallery.Lines; }
		}

		/// <summary>
		/// Save and Load do not touch GalleryType or GalleryTypeEx; they are plain storage for
		/// other code.
		/// </summary>
		internal IGalleryType GalleryType
		{
			get { return galleryType; }
			set { galleryType = value; }
		}

		internal IGalleryTypeEx GalleryTypeEx
		{
			get { return galleryTypeEx; }
			set { galleryTypeEx = value; }
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.WriteEnum("SeriesStudyType", (ulong)(long)seriesStudyType, typeof(SeriesStudyType));
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.WriteObject("TargetSeries", targetSeries, typeof(SeriesReference));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 0))
			{
				ulong value = reader.ReadEnum("SeriesStudyType", typeof(SeriesStudyType), out found);
				if (found)
					seriesStudyType = propertyManager.Set((SeriesStudyType)(long)value, 0);
			}
			// found stays false when index 0 is not serialized or the entry is missing, and in
			// both cases the type falls back to None.
			if (!found)
				seriesStudyType = propertyManager.Reset(0, SeriesStudyType.None);
			// Cleared so that the study-type result cannot count as a find for the target series.
			found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				// Reading TargetSeries here creates the reference if it does not exist yet and
				// hands it to ReadObject. When nothing is found, targetSeries is left as it was
				// rather than reset like the study type.
				SeriesReference reference = (SeriesReference)reader.ReadObject("TargetSeries", TargetSeries, typeof(SeriesReference), out found);
				if (found)
					targetSeries = propertyManager.Set(reference, 1);
			}
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Writes this object's set and dirty state at the level and index the caller gives;
			// RestorePropertyManagers reads it back from the same place.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}
	}
}
