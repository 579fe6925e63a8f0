/*
 * Defines a set of point attributes that apply only to data points accepted by a Condition,
 * optionally narrowed to one series index. The Series and Condition values go through a
 * PropertyManager that tracks whether each is set or dirty. That state is saved and restored below
 * the base attributes' state, with the Condition as a nested container one level further down. The
 * object also acts as a legend item: once an owning collection is attached, Text changes are
 * forwarded to it at the legend index, and Series changes make it recalculate.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.IO;
using System.ComponentModel;

using SysaVo.WinForms.Internal;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using System.Security;

namespace ChartFX.WinForms
	{	// ChartFX.WinForms.ConditionalAttributes
	/// <summary>
	/// The <b>ConditionalAttributes</b> class allows the user to set attributes
	/// which can be applied to a collection of data in the chart. This collection
	/// of data is defined by the <see cref="Condition"/> property.
	/// </summary>
	/// <remarks>
	/// Use the <see cref="ConditionalAttributesCollection"/> property to add conditional attributes
	/// to an instance of <see cref="SeriesAttributes"/> or to an instance of <see cref="ChartFX.WinForms.DataSeries"/>.
	/// </remarks>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class ConditionalAttributes : PointAttributes, IPropertyManagerContainer, IPersistable, IRefreshable
			, ILegendItemWithAttributes
			, IRequiresIndex
			, ITextOwner
			, IRequiresAmbient
		{	// ChartFX.WinForms.ConditionalAttributes
		#region Data

		/// <summary>
		/// The order must match PropertyIndexes: position 0 is Series and position 1 is Condition.
		/// </summary>
		private static readonly string [] propertyNames	= {
			"Series",
			"Condition"
		};

		/// <summary>
		/// Attached through ITextOwner.ApplyLabel. It stays null until then, and the label
		/// forwarding and recalculation below are skipped while it is null.
		/// </summary>
		private IIndexedTextSetter collection;
		private int series;
		private Condition condition;
		/// <summary>
		/// Assigned through IRequiresIndex.SetIndex and used as the label slot when Text is
		/// forwarded to the collection.
		/// </summary>
		private int legendItemIndex;

		private static class PropertyIndexes {
			public const int SeriesKey = 0;
			public const int ConditionKey = 1;
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSeries()
		{
			// Clears the set state and restores -1, which Matches treats as applying to every
			// series.
			series = manager.Reset<int>(PropertyIndexes.SeriesKey, -1);
		}

		PropertyManager manager = new PropertyManager( propertyNames, new int[0] );

		#endregion Data

		#region Private Methods



		/// <summary>
		/// Wraps only the current condition under ConditionKey, so nested state operations reach
		/// the Condition's own properties. The wrapper is rebuilt on each call, so it always holds
		/// whatever condition reference is current.
		/// </summary>
		SysaVo.WinForms.Internal.PropertyManager.ContainerCollection CreateNestedContainers()
		{
			var n = 1;

			var result = new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(n);

			result.Add(condition, PropertyIndexes.ConditionKey);

			return result;
		}

		#endregion Private Methods
		
		#region Protected CLSCompliant Methods

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(
			BinaryWriter savedPropertyManagers,
			int level,
			int index,
			bool reverseOperations,
			out bool isAnyPropertySet,
			out bool isAnyPropertyDirty
			)
		{
			// The write order is this manager at (level, index), then the base at (level + 1, 0),
			// then the condition at (level + 1, ConditionKey). RestorePropertyManagers reads back
			// in the same sequence.
			manager.SaveState( savedPropertyManagers, level, index );

			base.ResolveNestedProperties( savedPropertyManagers, level + 1, 0,
				reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty );

			CreateNestedContainers().ResolveNestedProperties(
				ref manager, savedPropertyManagers, level + 1, PropertyIndexes.ConditionKey,
				reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty );
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers( BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations )
		{
			// Keeps the exact order used by ResolveNestedProperties, so each manager reads the
			// entries that were written for it.
			manager.RestoreFromState( savedPropertyManagers, level, index );

			base.RestorePropertyManagers( savedPropertyManagers, level + 1, 0, reverseOperations );

			CreateNestedContainers().RestorePropertyManagers(
				ref manager, savedPropertyManagers, level + 1, PropertyIndexes.ConditionKey, reverseOperations );
		}

		#endregion Protected CLSCompliant Methods

		#region Protected Methods

		protected override void ResetDirty()
		{
			base.ResetDirty();
			// The base state is cleared first, then the nested condition's.
			CreateNestedContainers().ResetDirty(ref manager);
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			// Marks the base and then the nested condition, so a set state reaches the Condition's
			// own properties as well.
			CreateNestedContainers().MakeSetDirty(ref manager);
		}

		#endregion Protected Methods
		
		#region Persistance

		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			// Manager state is written before the individual values; Load reads it first at the
			// matching step.
			manager.Save( writer );

			if (manager.ShouldSerialize( writer, PropertyIndexes.SeriesKey ))
				writer.Write( "Series", series );

			if (manager.ShouldSerialize( writer, PropertyIndexes.ConditionKey ))
				writer.WriteObject( "Condition", condition, null );
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			manager.Load(reader);

			// When the reader's style includes KeepOldValues, a value missing from the stream is
			// left as it was. Otherwise it is reset; for example, an absent "Series" puts series
			// back to -1.
			bool failed = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) != 0;
			bool read = false;

			if (manager.ShouldSerialize( reader, PropertyIndexes.SeriesKey ))
			{
				int seriesVal = 0;

				read = reader.Read( "Series", ref seriesVal );

				if (read)
					series = manager.Set<int>(seriesVal, PropertyIndexes.SeriesKey);
			}

			if (!failed && !read)
				ResetSeries();

			// Cleared so that the outcome of reading Series cannot stop Condition from being
			// reset.
			read = false;

			if (manager.ShouldSerialize( reader, PropertyIndexes.ConditionKey ))
			{
				// The current condition is passed in as the existing instance for the reader to
				// use.
				Condition conditionVal = (Condition)reader.ReadObject( "Condition", condition, null, out read );

				if (read)
					condition = manager.Set( conditionVal, PropertyIndexes.ConditionKey );
			}

			if (!failed && !read)
				condition = manager.Reset<Condition>( PropertyIndexes.ConditionKey, null );

			// Points the loaded condition's context back at this object.
			ResolveNestedComponents(reader);
		}

		#endregion Persistance

		#region Public Properties
		
		private bool ShouldSerializeSeries()
		{
			return manager.IsSet( PropertyIndexes.SeriesKey );
		}

		/// <summary>
		/// Gets or sets the condition that is used to select
		/// the collection of data for which these attributes apply. This is normally
		/// a <see cref="RangeCondition"/> object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[XmlDescription("ConditionalAttributes.Condition")]
		public Condition Condition
		{
			get
			{
				// Created on first access and bound to this object, so the getter never returns
				// null. This lazy creation does not mark the property as set in the manager.
				if (condition == null)
					condition = new RangeCondition(this);

				return condition;
			}
			set
			{
				condition = manager.Set<Condition>( value, PropertyIndexes.ConditionKey );
				// A newly assigned condition receives the current ambient right away, instead of
				// waiting for the next SetAmbient call.
				AmbientUtils.SetAmbient(condition, Ambient);
			}
		}

		/// <summary>
		/// Gets or sets a value which determines which data series
		/// these conditional attributes apply to. The value of this property
		/// is an index starting at 0 for the first <see cref="ChartFX.WinForms.DataSeries"/>
		/// object and increasing by 1 for every subsequent
		/// <see cref="ChartFX.WinForms.DataSeries"/> object added to the chart.
		/// When this value is the default of -1 the conditional attributes will
		/// apply to all <see cref="ChartFX.WinForms.DataSeries"/> objects in the chart.
		/// When the conditional attributes are applied to an instance of
		/// <see cref="SeriesAttributes"/> then the value of this property will be -1
		/// and it will be ignored.
		/// </summary>
		[TypeConverter(typeof(SeriesIndexConverter))]
		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		[XmlDescription("ConditionalAttributes.Series")]
		public int Series
		{
			get { return series; }
			set
			{
				// The value is recorded in the manager and passed to the base. The owning
				// collection then recalculates, because which points match may have changed.
				series = manager.Set<int>(value, PropertyIndexes.SeriesKey);

				base.Series = value;

				ResumeLayout();
			}
		}
		
		[Obsolete("Use Condition")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RangeCondition RangeCondition
		{
			// Returns null when the condition is some other Condition type.
			get { return Condition as RangeCondition; }
		}

		#endregion Public Properties

		#region Private Methods

		void ResolveNestedComponents(IPersistReader reader)
		{
			ResolveConditionParent();
		}

		void ResolveConditionParent()
		{
			if (condition != null)
			{
				condition.context = this;
			}
		}
		
		#endregion Private Methods

		#region ConditionalAttributes implementation
		
		void ITextOwner.ApplyLabel(IIndexedTextSetter collectionInstance)
		{
			this.collection = collectionInstance;
		}
	
		void IRefreshable.Refresh()
		{
			// Recalculation happens only in design mode; a repaint is requested in every case.
			if (Ambient != null && Ambient.DesignMode)
			{
				ResumeLayout();
			}

			base.RequestRepaint(RepaintFlags.Invalidate);
		}

		#endregion ConditionalAttributes implementation

		#region ILegendItemWithAttributes implementation

		PointAttributes ILegendItemWithAttributes.Attributes
		{
			get { return this; }
		}

		#endregion

		#region IRequiresIndex Members

		void IRequiresIndex.SetIndex(int index)
		{
			legendItemIndex = index;
		}

		#endregion

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient( IAmbient ambient )
		{
			SetAmbient(ambient);
			// The condition gets the same ambient, keeping the two in step.
			AmbientUtils.SetAmbient(condition, ambient);
		}

		#endregion

		#region ILegendItem implementation

		LegendItemReference ILegendItem.Parent
		{
			get { return null; }
		}

		bool ILegendItem.ContinousMarker
		{
			get { return false; }
		}

		string ILegendItem.KeyText
		{
			get { return null; }
		}

		string ILegendItem.LegendText
		{
			get { return Text; }
		}

		int ILegendItem.Index
		{
			get { return legendItemIndex; }
		}

		ILegendItemCollection ILegendItem.Collection
		{
			get { return (ILegendItemCollection)collection; }
		}

		AttributesBase ILegendItem.GetAttributes(PaintMarkBase mark)
		{
			return GetAttributes(mark);
		}

		bool ILegendItem.ShouldDrawLine(AttributesBase attributes)
		{
			// A legend line is drawn only for galleries that need a pen, and never when 3D is
			// shown.
			return (attributes.typeProp & GalleryProp.NeedPen) != 0 && !attributes.IsFlag(AttributesFlags.Show3D);
		}

		#endregion

		#region Collection operations

		/// <summary>
		/// Asks the owning collection to recalculate. This does nothing while no collection is
		/// attached, and it requires the attached collection to be a
		/// ConditionalAttributesCollection.
		/// </summary>
		void ResumeLayout()
		{
			if (collection != null)
			{
				ConditionalAttributesCollection c = (ConditionalAttributesCollection) collection;
				c.Recalculate();
			}
		}

		#endregion Collection operations

		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			if (collection != null)
			{
				switch (attributeCode)
				{
				case AttributeCode.Text:
					// The new text also becomes the label at this item's legend index. The base
					// still stores the attribute below.
					collection.SetLabel(legendItemIndex, (string)attributeValue);
					break;
				}
			}

			return base.SetAttribute(attributeCode, attributeValue);
		}

		internal override object GetHotSpotValue(AttributeCode key, int point, int data, IHotSpot hs)
		{
			// Without fallback attributes, Text yields an empty string. Every other key is
			// delegated only when an ambient exists, and otherwise yields null.
			if (FallBackAttributes == null && key == AttributeCode.Text)
			{
				return string.Empty;
			}

			if (Ambient != null)
			{
				return base.GetHotSpotValue(key, point, data, hs);
			}

			return null;
		}

		/// <summary>
		/// A null condition never matches; this reads the field, not the lazily creating getter.
		/// For example, with this.series = -1 the condition decides for any series. With
		/// this.series = 2 and series 1, the result is false without evaluating the condition.
		/// </summary>
		internal bool Matches( IData source, int series, int point )
		{
			if (condition == null)
			{
				return false;
			}
			else if (this.series == -1)
			{
				return condition.Evaluate(source, series, point);
			}
			else if (this.series != series)
			{
				return false;
			}
			else
			{
				return condition.Evaluate(source, series, point);
			}
		}

		public ConditionalAttributes()
		{
			// -1 means the attributes apply to all series.
			series = -1;
		}

		public ConditionalAttributes(double from, double to, Color color)
			: this()
		{
			// Shortcut that colours values in a range; for example, (0, 10, Color.Red) applies red
			// to points the RangeCondition accepts for 0 to 10.
			this.condition = new RangeCondition(from, to);
			Color = color;
		}

		public override string ToString()
		{
			// Falls back to the condition's text when Text is null or empty.
			if (condition != null && string.IsNullOrEmpty(Text))
			{
				return condition.ToString();
			}

			return Text;
		}
	}
}
