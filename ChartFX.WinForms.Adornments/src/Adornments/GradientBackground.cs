using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.XPath;
using System.Xml.Schema;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;
namespace ChartFX.WinForms.Adornments
{
	/// <summary>
	/// Encapsulates the attributes and properties required to draw a Gradient Background.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class GradientBackground : MarshalByRefObject, IPropertyManagerContainer, IAdornment, IBackgroundAdornmentPainter, IPersistable
	{
		#region Constants
		/// <summary>
		/// Default blend area is 20 percent; ResetEffectArea and DefaultValue use it.
		/// </summary>
		const int eEffectArea = 20;
		/// <summary>
		/// Default angle is 45 degrees; it applies only to Angled gradients.
		/// </summary>
		const float eAngle = 45.0f;
		#endregion Constants

		#region Fields
		private static readonly string[] propertyNames;
		private ColorCollection colorCollection;
		private TraceableCollection<float> positionCollection;
		private TraceableCollection<float> factorCollection;
		private Rectangle layoutRect;
		private IAdornmentHost host;
		private GradientType type;
		private float angle;
		private int effectArea;
		private PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);
		#endregion Fields

		#region Construction Methods
		/// <summary>
		/// The default gradient is vertical, with a 45 degree angle and a 20 percent effect area.
		/// </summary>
		public GradientBackground()
			: this(GradientType.Vertical)
		{ }

		/// <summary>
		/// Creates a new instance of the <see cref="GradientBackground"/> class
		/// </summary>
		/// <param name="type">Specifies the background type.</param>
		public GradientBackground(GradientType type)
		{
			this.colorCollection = new ColorCollection();
			this.type = type;
			this.angle = eAngle;
			this.effectArea = eEffectArea;
		}
		#endregion Construction Methods

		#region Overridden Methods
		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			return "Gradient";
		}
		#endregion Overridden Methods

		#region Public Methods
		/// <summary>
		/// Draws the gradient background.
		/// </summary>
		/// <param name="gx">The resource the object is drawn to.</param>
		/// <param name="r">The rect in which to draw the object.</param>
		/// <param name="clrExternal">The color used as a colors base or for gradient end.</param>
		public void Draw(IGraphicsEx gx, Rectangle r, Color clrExternal)
		{
			// Draw wraps the public call in the adornment path, painting the whole rectangle as a
			// background item.
			ChartFX.WinForms.Adornments.Internal.AdornmentInfo info = new ChartFX.WinForms.Adornments.Internal.AdornmentInfo();
			info.clrExternal = clrExternal;

			ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo = new ChartFX.WinForms.Adornments.Internal.PaintInfo();
			paintInfo.adornment = this;
			paintInfo.gx = gx;
			((IAdornment)this).Draw(ChartFX.WinForms.Adornments.Internal.AdornmentItem.Background, gx, ref r, ref info, ref paintInfo);
		}
		#endregion Public Methods

		#region Public Properties
		/// <summary>
		/// Gets or sets the starting color of the gradient.
		/// </summary>
		/// <value>When no color is set, the alternate background color of the host is used.</value>
		[DocumentedDescription("GradientBackground.ColorFrom")]
		[NotifyParentProperty(true)]
		public Color ColorFrom
		{
			get
			{
				Color color = this.colorCollection.ColorFrom;
				// An empty color with a host attached falls back to the host's alternate
				// background; without a host, Color.Empty is returned.
				if (!color.IsEmpty || this.host == null)
					return color;

				return this.host.GetElementColor(AdornmentElementColor.AlternateBackground);
			}
			set
			{
				this.colorCollection.ColorFrom = value;

				if (this.host != null)
					this.host.OnAdornmentDirty(false, false);
			}
		}

		/// <summary>
		/// Gets or sets the ending color of the gradient.
		/// </summary>
		/// <value>When no color is set, the background color of the host is used.</value>
		[DocumentedDescription("GradientBackground.ColorTo")]
		[NotifyParentProperty(true)]
		public Color ColorTo
		{
			get
			{
				Color color = this.colorCollection.ColorTo;
				if (!color.IsEmpty || this.host == null)
					return color;

				return this.host.GetElementColor(AdornmentElementColor.Background);
			}
			set
			{
				this.colorCollection.ColorTo = value;

				if (this.host != null)
				{
					this.host.OnAdornmentDirty(false, false);
					// ColorTo also becomes the host's back color, so the element keeps a matching
					// solid color.
					this.host.SetBackColor(value);
				}
			}
		}

        /// <summary>
        /// Gets the Collection of <see cref="Color"/>s stored in the adornment.
        /// </summary>
        /// <value>Specifies the color array used for drawing a background.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Collection<Color> Colors
        {
            get { return colorCollection; }
        }

        /// <summary>
        /// Gets the Collection of positions for the color in the <see cref="Colors"/> collection.
        /// </summary>
        /// <value>This property contains position information of the <see cref="Colors"/> property members. If the collection is empty or
        /// the number of its items is not equal to the number of items in the <see cref="Colors"/> collection, colors will be distributed equally.
        /// The value of a collection item specifies the normalized position of a color within a gradient and varies from 0.0f to 1.0f. 
        /// </value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Collection<float> Position
        {
            get 
            { 
                if (this.positionCollection == null)
                    this.positionCollection = new TraceableCollection<float>();

                return this.positionCollection; 
            }
        }

        /// <summary>
        /// Gets the collection of factors for the gradient.
        /// </summary>
        /// <value>This property contains the values of the relative intensity of a color at the position in a gradient pattern. It applies when no more than
        /// two colors are used and the number of its items is equal to the number of positions.
        /// The value of each item varies from 0 to 1.
        /// </value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Collection<float> Factor
        {
            get
            {
                if (this.factorCollection == null)
                    this.factorCollection = new TraceableCollection<float>();

                return this.factorCollection;
            }
        }
        
		/// <summary>
		/// Gets or sets the angle for the LinearGradientBrush property.
		/// </summary>
		/// <value>Specifies the angle of the gradient. It applies when the type is <see cref="GradientType.Angled"/>.
		/// The angle is measured in degrees clockwise from the x-axis.</value> <see cref="ShouldSerializeAngle"/>
		/// <seealso cref="EffectArea"/>
		[NotifyParentProperty(true)]
		[DefaultValue(eAngle)]
		[DocumentedDescription("GradientBackground.Angle")]		
		public float Angle
		{
			get { return this.angle; }
			set
			{
				// The property manager records the property as set, so Save writes it and
				// ShouldSerializeAngle reports it.
				this.angle = this.propertyManager.Set(value, PropertyIndex.AngleIndex);

				if (this.host != null)
					this.host.OnAdornmentDirty(false, false);
			}
		}

		/// <summary>
		/// Gets or sets the type of the gradient.
		/// </summary>
		/// <value>Specifies the gradient type. Set to <see cref="GradientType.Horizontal"/> to draw a gradient horizontally, 
		/// <see cref="GradientType.Vertical"/> to draw it vertically, 
		/// <see cref="GradientType.BackwardDiagonal"/>, <see cref="GradientType.ForwardDiagonal"/>, <see cref="GradientType.Angled"/> and <see cref="GradientType.Radial"/> 
		/// as the name implies. For more information see the <see cref="LinearGradientBrush"/> class.
		/// </value> <see cref="ShouldSerializeType"/>
		/// <seealso cref="LinearGradientBrush"/>
		[NotifyParentProperty(true)]
		[DefaultValue(GradientType.Vertical)]
		[DocumentedDescription("GradientBackground.Type")]		
		public GradientType Type
		{
			get { return this.type; }
			set
			{
				this.type = this.propertyManager.Set(value, PropertyIndex.TypeIndex);

				if (this.host != null)
					this.host.OnAdornmentDirty(false, false);
			}
		}
		
		/// <summary>
		/// Gets or sets the value determining the area of the adornment over which the gradient colors blend. 
		/// </summary>
		/// <value> Specifies the percentage of the gradient, from 0 to 100, over which the colors blend when no more than two colors are used.
		/// By default, the value of this property is 20.
		/// </value>
		[DocumentedDescription("GradientBackground.Type")]		
		[DefaultValue(eEffectArea)]
		[NotifyParentProperty(true)]
		public int EffectArea
		{
			get { return this.effectArea; }
			set
			{
				// Values are clamped to 0..100: 150 stores 100 and -5 stores 0. Values from Load
				// are not clamped.
				this.effectArea = this.propertyManager.Set(Math.Max(Math.Min(value, 100), 0), PropertyIndex.EffectAreaIndex);

				if (this.host != null)
					this.host.OnAdornmentDirty(false, false);
			}
		}

		#region ColorFrom Support
		/// <summary>Determines whether the <see cref="ColorFrom"/> property should be serialized at runtime.</summary>
		/// <returns>True false depending on whether the property has been modified or not.</returns>
		/// <seealso cref="ColorFrom"/><seealso cref="ResetColorFrom"/>
		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public bool ShouldSerializeColorFrom()
		{
			// ColorFrom is the first color, so it is serialized only when one exists and is not
			// empty.
			if (this.colorCollection.Count == 0)
				return false;

			return !this.colorCollection[0].IsEmpty;
		}

		/// <summary>Resets the <see cref="ColorFrom"/> property back to its default value.</summary>
		/// <seealso cref="ColorFrom"/><seealso cref="ShouldSerializeColorFrom"/>
		internal void ResetColorFrom()
		{
			if (this.colorCollection.Count > 0)
				this.colorCollection[0] = Color.Empty;
		}
		#endregion ColorFrom Support

		#region ColorTo Support
		/// <summary>Determines whether the <see cref="ColorTo"/> property should be serialized at runtime.</summary>
		/// <returns>True false depending on whether the property has been modified or not.</returns>
		/// <seealso cref="ColorTo"/><seealso cref="ResetColorTo"/>
		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public bool ShouldSerializeColorTo()
		{
			int nCount = this.colorCollection.Count;
			// ColorTo is the last color and must be a second entry; a single color is only
			// ColorFrom.
			if (nCount <= 1)
				return false;
			return !this.colorCollection[nCount - 1].IsEmpty;
		}

		/// <summary>Resets the <see cref="ColorTo"/> property back to its default value.</summary>
		/// <seealso cref="ColorTo"/><seealso cref="ShouldSerializeColorTo"/>
		internal void ResetColorTo()
		{
			int nCount = this.colorCollection.Count;
			if (nCount > 1)
				this.colorCollection[nCount - 1] = Color.Empty;
		}
		#endregion ColorTo Support
		#endregion Public Properties

		#region Private Members
        #region Static Methods
        static GradientBackground()
        {
            // Names here are ordered by the PropertyIndex constants; adding or reordering one must
            // change both.
            propertyNames = new string[] { "Type", "Angle", "EffectArea", "Colors", "Position", "Factor" };
        }

        /// <summary>
        /// Containers are listed in the Colors, Position and Factor index order used by
        /// PropertyIndex. Position and Factor may still be null when they are created lazily.
        /// </summary>
        private PropertyManager.ContainerCollection GetContainers()
        {
            PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(3);
            containers.Add((IPropertyManagerContainer)this.colorCollection, PropertyIndex.ColorsIndex);
            containers.Add((IPropertyManagerContainer)this.positionCollection, PropertyIndex.PositionIndex);
            containers.Add((IPropertyManagerContainer)this.factorCollection, PropertyIndex.FactorIndex);
            return containers;
        }

        /// <summary>
        /// Method used in specialized serialization by the SysaVo Bar serialization engine.
        /// </summary>
        [System.CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // State is saved at this level before nested collections at level + 1;
            // RestorePropertyManagers must read them in the same order.
            propertyManager.SaveState(savedPropertyManagers, level, index);
            isAnyPropertySet = isAnyPropertyDirty = false;
            GetContainers().ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }

        /// <summary>
        /// Method used in specialized serialization by the SysaVo Bar serialization engine.
        /// </summary>
        [System.CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            propertyManager.RestoreFromState(savedPropertyManagers, level, index);
            GetContainers().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
          RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
        }

        /// <summary>
        /// Method used in specialized serialization by the SysaVo Bar serialization engine.
        /// </summary>
        protected virtual void ResetDirty()
        {
            GetContainers().ResetDirty(ref propertyManager);
        }

        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        /// <summary>
        /// Method used in specialized serialization by the SysaVo Bar serialization engine.
        /// </summary>
        protected virtual void MakeSetDirty()
        {
            GetContainers().MakeSetDirty(ref propertyManager);
        }

        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }
        #endregion Static Methods

        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }

        /// <summary>
        /// Method used in serialization by the SysaVo Bar serialization engine.
        /// </summary>
        [System.CLSCompliant(false)]
        protected virtual void Save(IPersistWriter writer)
        {
            this.propertyManager.Save(writer);

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.TypeIndex))
                writer.WriteEnum("Type", (ulong)(int)this.type, typeof(GradientType));

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.AngleIndex))
                writer.Write("Angle", this.angle);

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.EffectAreaIndex))
                writer.Write("EffectArea", this.effectArea);

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.ColorsIndex))
                writer.WriteCollection("Colors", this.colorCollection, typeof(ColorCollection), typeof(Color));

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.PositionIndex))
                writer.WriteCollection("Position", this.positionCollection, typeof(TraceableCollection<float>), typeof(float));

            if (this.propertyManager.ShouldSerialize(writer, PropertyIndex.FactorIndex))
                writer.WriteCollection("Factor", this.factorCollection, typeof(TraceableCollection<float>), typeof(float));
        }

        void IPersistable.Load(IPersistReader reader)
        {
            Load(reader);
        }

        /// <summary>
        /// Method used in deserialization by the SysaVo Bar serialization engine.
        /// </summary>
        [System.CLSCompliant(false)]
        protected virtual void Load(IPersistReader reader)
        {
            this.propertyManager.Load(reader);
            // Unless the reader ignores defaults, each setting missing from the stream is reset to
            // its default rather than keeping its current value.
            bool resetMissing = (((IPersistBase)reader).Style & PersistableStyle.KeepOldValues) == 0;

            // read is cleared before every property so a value read for one cannot hide a missing
            // value for the next.
            bool read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.TypeIndex))
            {
                GradientType readType = (GradientType)(int)reader.ReadEnum("Type", typeof(GradientType), out read);
                if (read)
                    this.type = this.propertyManager.Set(readType, PropertyIndex.TypeIndex);
            }
            if (resetMissing && !read)
                ResetType();

            read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.AngleIndex))
            {
                float readAngle = 0f;
                read = reader.Read("Angle", ref readAngle);
                if (read)
                    this.angle = this.propertyManager.Set(readAngle, PropertyIndex.AngleIndex);
            }
            if (resetMissing && !read)
                ResetAngle();

            read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.EffectAreaIndex))
            {
                int readEffectArea = 0;
                read = reader.Read("EffectArea", ref readEffectArea);
                if (read)
                    this.effectArea = this.propertyManager.Set(readEffectArea, PropertyIndex.EffectAreaIndex);
            }
            if (resetMissing && !read)
                ResetEffectArea();

            read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.ColorsIndex))
            {
                ColorCollection readColors = (ColorCollection)reader.ReadCollection("Colors", this.colorCollection, typeof(ColorCollection), typeof(Color), out read);
                if (read)
                    this.colorCollection = this.propertyManager.Set(readColors, PropertyIndex.ColorsIndex);
            }
            // Position and Factor reset through the property manager with a null default, so after a load
            // with missing entries Position or Factor can be null again, as for a new instance.
            if (resetMissing && !read)
            {
                this.colorCollection = this.propertyManager.Reset<ColorCollection>(PropertyIndex.ColorsIndex, new ColorCollection());
                this.colorCollection.Host = this.host;
            }

            read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.PositionIndex))
            {
                TraceableCollection<float> readPositions = (TraceableCollection<float>)reader.ReadCollection("Position", this.positionCollection, typeof(TraceableCollection<float>), typeof(float), out read);
                if (read)
                    this.positionCollection = this.propertyManager.Set(readPositions, PropertyIndex.PositionIndex);
            }
            if (resetMissing && !read)
                this.positionCollection = this.propertyManager.Reset<TraceableCollection<float>>(PropertyIndex.PositionIndex, null);

            read = false;
            if (this.propertyManager.ShouldSerialize(reader, PropertyIndex.FactorIndex))
            {
                TraceableCollection<float> readFactors = (TraceableCollection<float>)reader.ReadCollection("Factor", this.factorCollection, typeof(TraceableCollection<float>), typeof(float), out read);
                if (read)
                    this.factorCollection = this.propertyManager.Set(readFactors, PropertyIndex.FactorIndex);
            }
            if (resetMissing && !read)
                this.factorCollection = this.propertyManager.Reset<TraceableCollection<float>>(PropertyIndex.FactorIndex, null);
        }
        #endregion Private Members

        #region Private Properties
        private bool ShouldSerializeType()
        {
            return this.propertyManager.IsSet(PropertyIndex.TypeIndex);
        }

		/// <summary>
		/// Resets the property as specified in <see cref="ShouldSerializeType"/>
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetType()
		{
			this.type = this.propertyManager.Reset(PropertyIndex.TypeIndex, GradientType.Vertical);
		}

		private bool ShouldSerializeAngle()
		{
			return this.propertyManager.IsSet(PropertyIndex.AngleIndex);
		}

		/// <summary>
		/// Resets the property as specified in <see cref="ShouldSerializeAngle"/>
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetAngle()
		{
			this.angle = this.propertyManager.Reset(PropertyIndex.AngleIndex, eAngle);
		}

		private bool ShouldSerializeEffectArea()
		{
			return this.propertyManager.IsSet(PropertyIndex.EffectAreaIndex);
		}

		/// <summary>
		/// Resets the property as specified in <see cref="ShouldSerializeEffectArea"/>
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetEffectArea()
		{
			this.effectArea = this.propertyManager.Reset(PropertyIndex.EffectAreaIndex, eEffectArea);
		}

		#endregion Private Properties

		#region IAdornment Members
		/// <exclude/>
		ChartFX.WinForms.Adornments.Internal.IAdornmentHost ChartFX.WinForms.Adornments.Internal.IAdornment.Host
		{
			get { return this.host; }
			set
			{
				// The color collection gets the same host as the adornment.
				this.host = value;
				this.colorCollection.Host = value;
			}
		}

		/// <exclude/>
		ChartFX.WinForms.Adornments.Internal.AdornmentFlags ChartFX.WinForms.Adornments.Internal.IAdornment.Flags
		{
			get { return default(ChartFX.WinForms.Adornments.Internal.AdornmentFlags); }
		}
		#endregion IAdornment Members

		#region IBackgroundAdornmentPainter Members

		/// <exclude/>
		System.Drawing.Color ChartFX.WinForms.Adornments.Internal.IAdornment.Color
		{
			get { return this.colorCollection.ColorFrom; }
			// The getter reads ColorFrom, but the setter writes ColorTo.
			set { this.colorCollection.ColorTo = value; }
		}

		System.Drawing.Brush IBackgroundAdornmentPainter.BuildBrush(System.Drawing.Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo, out System.Drawing.Brush fakeBrush)
		{
			return this.BuildBrush(r, ref info, ref paintInfo, out fakeBrush);
		}
		
		System.Drawing.Brush BuildBrush(System.Drawing.Rectangle r, ref ChartFX.WinForms.Adornments.Internal.AdornmentInfo info, ref ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo, out System.Drawing.Brush fakeBrush)
		{
			fakeBrush = null;
			bool isPathGradientBrush = false;
			Rectangle rect;

			// A layout rectangle from RecalcLayout lets one gradient span the whole bar instead of
			// restarting in each drawn piece.
			if (!this.layoutRect.IsEmpty)
			{
				rect = this.layoutRect;

				// Outside frame painting the layout rectangle is shifted by the drawn rectangle
				// and info.ptOffset, so the gradient stays aligned with the bar.
				if ((paintInfo.paintBar & ChartFX.WinForms.Adornments.Internal.PaintBar.PaintingFrame) == 0)
				{
					rect.X = this.layoutRect.X - (r.X + info.ptOffset.X);
					rect.Y = this.layoutRect.Y - (r.Y + info.ptOffset.Y);
				}
				else if ((paintInfo.paintBar & ChartFX.WinForms.Adornments.Internal.PaintBar.Dispatch) == 0)
					rect = r;
			}
			else
				rect = r;

			// A zero-width or zero-height rectangle cannot form a gradient brush; null makes Draw
			// paint nothing.
			if (rect.Width == 0 || rect.Height == 0)
				return null;

			Blend blend = null;
			ColorBlend colorBlend = null;

			// More than two colors build a ColorBlend (InterpolationColors); two or fewer build a
			// Blend of intensity factors between ColorFrom and ColorTo.
			if (this.colorCollection.Count > 2)
			{
				Color[] colors = new Color[this.colorCollection.Count];
				this.colorCollection.CopyTo(colors, 0);

				float[] positions;

				// Positions are used only when their count equals the color count; any other count
				// falls back to even spacing.
				if (this.positionCollection != null && this.positionCollection.Count == colors.Length)
				{
					positions = new float[this.positionCollection.Count];
					this.positionCollection.CopyTo(positions, 0);
				}
				else
				{
					positions = new float[colors.Length];

					// With n colors and no matching positions, stops are spread evenly: 4 colors
					// give del = 1/3 and positions 0, 0.333, 0.667, 1. This branch only runs for
					// more than two colors, so the divisor is never zero.
					float del = 1f / (positions.Length - 1);
					int i = 0;
					
					while (i < positions.Length)
					{
						positions[i] = i * del;
						i++;
					}
					
					// Float rounding of i * del can leave the last stop a little below 1;
					// ColorBlend needs it at exactly 1, so it is forced.
					positions[positions.Length - 1] = 1f;
				}

				colorBlend = new ColorBlend(colors.Length);
				colorBlend.Colors = colors;
				colorBlend.Positions = positions;
			}
			else
			{
				float[] positions = null;
				float[] factors = null;

				// A non-empty user position collection is used; without matching factors no
				// Blend is built.
				if (this.positionCollection != null && this.positionCollection.Count > 0)
				{
					positions = new float[this.positionCollection.Count];
					this.positionCollection.CopyTo(positions, 0);
				}
				else if (this.effectArea != 100)
				{
					positions = new float[3];
					positions[1] = this.effectArea / 100.0f;
					positions[2] = 1.0f;
				}

				if (this.factorCollection != null && this.factorCollection.Count > 0)
				{
					factors = new float[this.factorCollection.Count];
					this.factorCollection.CopyTo(factors, 0);
				}
				else if (this.effectArea != 100)
				{
					// Factors 0, 1, 1 pair with the positions above: the color moves fully from
					// ColorFrom to ColorTo over the first EffectArea percent, then stays at
					// ColorTo.
					factors = new float[3];
					factors[1] = 1.0f;
					factors[2] = 1.0f;
				}

				// A Blend is applied only when both arrays exist and have equal length; otherwise
				// the brush keeps its plain two-color gradient. EffectArea 100 with no collections
				// falls here.
				if (factors != null && positions != null && factors.Length == positions.Length)
				{
					blend = new Blend(positions.Length);
					blend.Factors = factors;
					blend.Positions = positions;
				}
			}

			Brush brush = null;
			Color color1 = this.ColorFrom;
			Color color2 = this.ColorTo;

			// Angled and Radial are not in this switch, so mode keeps Horizontal, but those cases
			// do not use it.
			LinearGradientMode mode = LinearGradientMode.Horizontal;

			switch (this.type)
			{
				case ChartFX.WinForms.Adornments.GradientType.Horizontal:
					mode = LinearGradientMode.Horizontal;
					break;

				case ChartFX.WinForms.Adornments.GradientType.Vertical:
					mode = LinearGradientMode.Vertical;
					break;

				case ChartFX.WinForms.Adornments.GradientType.BackwardDiagonal:
					mode = LinearGradientMode.BackwardDiagonal;
					break;

				case ChartFX.WinForms.Adornments.GradientType.ForwardDiagonal:
					mode = LinearGradientMode.ForwardDiagonal;
					break;
			}

			switch (this.type)
			{
				case ChartFX.WinForms.Adornments.GradientType.Horizontal:
				case ChartFX.WinForms.Adornments.GradientType.Vertical:
				case ChartFX.WinForms.Adornments.GradientType.BackwardDiagonal:
				case ChartFX.WinForms.Adornments.GradientType.ForwardDiagonal:
					LinearGradientBrush lgb0 = new LinearGradientBrush(rect, color1, color2, mode);
					if (blend != null)
						lgb0.Blend = blend;
					else if (colorBlend != null)
						lgb0.InterpolationColors = colorBlend;
					brush = lgb0;
					break;

				case ChartFX.WinForms.Adornments.GradientType.Angled:
					// The final true makes the angle scale with the rectangle's aspect ratio.
					LinearGradientBrush lgb = new LinearGradientBrush(rect, color1, color2, this.angle, true);
					if (blend != null)
						lgb.Blend = blend;
					else if (colorBlend != null)
						lgb.InterpolationColors = colorBlend;
					brush = lgb;
					break;

				case ChartFX.WinForms.Adornments.GradientType.Radial:
					GraphicsPath gp = new GraphicsPath();
					gp.AddEllipse(rect);

					PathGradientBrush pgb = new PathGradientBrush(gp);
					if (blend != null)
						pgb.Blend = blend;
					else if (colorBlend != null)
						pgb.InterpolationColors = colorBlend;

					brush = pgb;
					// In the radial brush ColorFrom is at the ellipse edge and ColorTo at the
					// center.
					pgb.SurroundColors = new Color[]{color1};
					pgb.CenterColor = color2;
					// The brush has already taken the path's points, so the path can be released
					// here.
					gp.Dispose();

					isPathGradientBrush = true;
					break;
			}

			// A path gradient paints only inside its ellipse, so a solid ColorFrom brush is
			// returned as well to fill the corners first.
			if (isPathGradientBrush)
				fakeBrush = new SolidBrush(this.ColorFrom);

			return brush;
		}
		#endregion IBackgroundAdornmentPainter Members

		#region IAdornment Members
		ChartFX.WinForms.Adornments.Internal.AdornmentFlags ChartFX.WinForms.Adornments.Internal.IAdornment.Draw(ChartFX.WinForms.Adornments.Internal.AdornmentItem item, SysaVo.WinForms.Internal.IGraphicsEx gx, ref System.Drawing.Rectangle r, ref ChartFX.WinForms.Adornments.Internal.AdornmentInfo info, ref ChartFX.WinForms.Adornments.Internal.PaintInfo paintInfo)
		{
			Brush fakeBrush;
			
			Brush brush = this.BuildBrush(r, ref info, ref paintInfo, out fakeBrush);
			
			if (brush == null)
				return ChartFX.WinForms.Adornments.Internal.AdornmentFlags.Paint;

			// The solid brush goes down before the gradient so the ellipse lands on top of it;
			// both brushes are disposed here because BuildBrush hands them to this caller.
			if (fakeBrush != null)
			{
				if (paintInfo.clippingPath != null)
					gx.PaintPath(fakeBrush, null, paintInfo.clippingPath);
				else
					gx.PaintRectangle(fakeBrush, null, r);

				fakeBrush.Dispose();
			}

			if (paintInfo.clippingPath != null)
				gx.PaintPath(brush, null, paintInfo.clippingPath);
			else
				gx.PaintRectangle(brush, null, r);

			brush.Dispose();

			return ChartFX.WinForms.Adornments.Internal.AdornmentFlags.Paint;
		}

		void ChartFX.WinForms.Adornments.Internal.IAdornment.RecalcLayout(ChartFX.WinForms.Adornments.Internal.AdornmentItem item, ref System.Drawing.Rectangle r, ref System.Drawing.Rectangle barRect, int hotZoneCount)
		{
			// The bar rectangle is kept so BuildBrush can stretch the gradient across the whole
			// bar.
			this.layoutRect = barRect;
		}

		void ChartFX.WinForms.Adornments.Internal.IAdornment.GetInternalOffset(ChartFX.WinForms.Adornments.Internal.IAdornment adornment, DockArea dockArea, out int offsetX, out int offsetY)
		{
			offsetX = offsetY = 0;
		}

		void IDisposable.Dispose()
		{
		}
#endregion IAdornment Members

		#region Nested Types
		/// <summary>
		/// Collection of the colors used by the gradient.
		/// </summary>
		public class ColorCollection : TraceableCollection<Color>
		{
			internal IAdornmentHost Host;

			public ColorCollection()
			{
			}

			/// <summary>
			/// ColorFrom is the first item; setting it on an empty collection adds it.
			/// </summary>
			internal Color ColorFrom
			{
				get
				{
					if (this.Count > 0)
						return base.Items[0];

					return Color.Empty;
				}
				set
				{
					if (this.Count > 0)
						base.Items[0] = value;
					else
						this.Add(value);
				}
			}

			internal Color ColorTo
			{
				get
				{
					if (this.Count > 1)
						return base.Items[this.Count - 1];

					return Color.Empty;
				}
				// If there is no color yet, an empty ColorFrom is added first, so the value lands
				// at index 1 as ColorTo rather than becoming ColorFrom.
				set
				{
					if (this.Count > 1)
					{
						base.Items[this.Count - 1] = value;
						return;
					}

					if (this.Count == 0)
						this.Add(Color.Empty);

					this.Add(value);
				}
			}
		}

		/// <summary>
		/// Indexes into the property manager; they must match the order of propertyNames.
		/// </summary>
		private static class PropertyIndex
		{
			public const int TypeIndex = 0;
			public const int AngleIndex = 1;
			public const int EffectAreaIndex = 2;
			public const int ColorsIndex = 3;
			public const int PositionIndex = 4;
			public const int FactorIndex = 5;
		}
		#endregion Nested Types
	}
}
