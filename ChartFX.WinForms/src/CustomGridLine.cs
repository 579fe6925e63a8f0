/*
 * Defines a line drawn across a chart axis at a fixed or calculated value, with an optional title,
 * link, highlight settings and series binding. A value whose calculation is None is copied
 * straight into numericValue; otherwise the line subscribes to a calculator from the ambient and
 * takes numericValue from its statistics on each change. Painting goes through PaintLine, or
 * through IOverlayItem.Paint while the line is dragged, and both end in Paint, which draws the
 * line, the drag icon and the title and records hit-test bounds. The value and style setters
 * record into a shared PropertyManager, so Save, Load and the nested state and dirty methods can
 * tell set values from defaults. A drag runs BeginMouseTrack, then MouseTracking on each move,
 * then EndMouseTrack.
 */
namespace ChartFX.WinForms
{
	#region namespaces
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
	using System.IO;
	using System.Text;

	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	using SysaVo.WinForms.Data;
	using ChartFX.WinForms.Adornments.Internal;
	using ChartFX.WinForms.Internal;
    using ChartFX.WinForms.Internal.Highlight;
    #endregion namespaces

	/// <include file='Doc/GridLine.xml' path='doc/class[@name="CustomGridLine"]/*' />
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class CustomGridLine : ChartFX.WinForms.Line, ITrackableHitTestElement, IPropertyManagerContainer, IRequiresAmbient, IRequiresIndex, ITextOwner, IPersistable, IVisualHitTestElement, IDisposable, IHighlightObject, ILegendItem, IOverlayItem, IChartCommandContext
	{
		#region Constants
		/// <summary>
		/// Names of the persisted properties handed to the PropertyManager. Each name's position
		/// must equal its constant in PropertyIndex, because both address the same slot.
		/// </summary>
		private static readonly string[] propertyManagerNames = new string[]
			{
				"Value",
				"ExtraStyle",
				"ShowText",
				"ShowLine",
				"OutsideText",
				"Link",
				"Highlight",
				"Title",
				"Series"
			};

		/// <summary>
		/// Slot numbers into propertyManager and propertyManagerNames. ShowText, ShowLine and
		/// OutsideText have slots of their own even though their values live as bits of extraStyle,
		/// so each can be tracked as set or default separately.
		/// </summary>
		private static class PropertyIndex
		{
			public const int ValueIndex = 0;
			public const int ExtraStyleIndex = 1;
			public const int ShowTextIndex = 2;
			public const int ShowLineIndex = 3;
			public const int OutsideTextIndex = 4;
			public const int LinkIndex = 5;
			public const int HighlightIndex = 6;
			public const int TitleIndex = 7;
			public const int SeriesIndex = 8;
		}
		#endregion Constants
		#region Variables
		/// <summary>
		/// Label sink handed in through ITextOwner. The obsolete Text setter pushes the title text
		/// to it at this line's index, and the legend returns it as the item collection.
		/// </summary>
		private IIndexedTextSetter labelSetter;
		/// <summary>
		/// Persisted value. Its Calculation decides whether numericValue is copied from it or
		/// filled by a calculator.
		/// </summary>
		private CustomGridLineValue value;
		/// <summary>
		/// Bit flags behind ExtraStyle, ShowText, ShowLine, OutsideText and Adjustable. ShowText
		/// and ShowLine are stored inverted, as HideText and HideLine.
		/// </summary>
		private CustomGridLineStyles extraStyle;
		/// <summary>
		/// Created lazily by the Link getter and may stay null. SetAmbient initialises it only when
		/// it exists.
		/// </summary>
		private Link hotSpot;
		/// <summary>
		/// Position of this line as set through IRequiresIndex. It is used in the hot-spot ID, the
		/// legend index and label updates.
		/// </summary>
		private int index;
		private Axis axis;
		private Title title;
		private SeriesReference series;
		/// <summary>
		/// Hit-test rectangle. It is refreshed only during measure-only paint passes and is
		/// returned by GetBounds.
		/// </summary>
		private Rectangle bounds;
		/// <summary>
		/// The axis value the line is drawn at: either copied from value or the latest calculator
		/// statistic. For calculated values it is 0.0 until the calculator reports.
		/// </summary>
		private double numericValue;
		private LineAdjusterIcon icon;
		private ConditionalHighlightAttributes m_Highlight;
		/// <summary>
		/// Set through IOverlayItem. While true, PaintLine skips this line and the Value setter
		/// repaints only overlay items.
		/// </summary>
		private bool drawingAsOverlay;

		/// <summary>
		/// One manager per instance. Its slots are addressed with the PropertyIndex constants.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(propertyManagerNames, new int[] { 6 });
		#endregion Variables
		#region Constructors
		/// <include file='Doc/GridLine.xml' path='doc/class[@name="CustomGridLine"]/method[@name="M:.ctor"]/*' />
		public CustomGridLine()
			: base(ElementColor.CustomGridLines)
		{
			// The highlight attributes exist from the start, so Save, which writes them without a
			// ShouldSerialize check, and GetAttributes have an instance to read.
			m_Highlight = new ConditionalHighlightAttributes();
			// Runs the full Value setter, so numericValue becomes 0.0 and the ValueIndex slot is
			// marked set. Ambient is not attached yet, so no calculator or repaint is involved.
			this.Value = (CustomGridLineValue)0.0;
		}

		/// <include file='Doc/GridLine.xml' path='doc/class[@name="CustomGridLine"]/method[@name="M:.ctor(System.Double,System.String)"]/*' />
		public CustomGridLine(CustomGridLineValue value, string text)
			: this()
		{
			this.Value = value;
			// Reading Title creates the title, with Near alignments, if it does not exist yet.
			this.Title.Text = text;
		}
		#endregion Constructors
		#region Overidden Members
		/// <include file='Doc/UI.xml' path='Doc/ChildItemHelpers/SetAmbient/*' />
		protected override void SetAmbient(ChartFX.WinForms.Internal.IAmbient ambient)
		{
			// The nested title and series receive the new ambient as well.
			base.SetAmbient(ambient);
			ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(title, ambient);
			ChartFX.WinForms.Internal.AmbientUtils.SetAmbient(series, ambient);

			// A link that already exists is rebound to the new host. One created later by the Link
			// getter gets the ambient in its constructor.
			if (hotSpot != null)
			{
				hotSpot.Init(this, (ILinkHost)ambient);
			}
			if (value != null)
			{
				// Fixed values are recopied here. Calculated values hook the calculator, which is
				// only reachable once Ambient is set, and the hook reads the current statistic at
				// once.
				if (value.Calculation == CustomGridLineCalculation.None)
				{
					this.numericValue = value.Value;
				}
				else
				{
					ConnectToCalculator(true);
				}
			}
		}
		#endregion Overidden Members
		#region IDisposable Members

		/// <summary>
		/// Releases the title through BorderColors.DisposeObject; no other member is disposed here.
		/// </summary>
		void IDisposable.Dispose()
		{
			BorderColors.DisposeObject(title);
		}

		#endregion

		#region ITextOwner / IRequiresIndex Members

		void ITextOwner.ApplyLabel(IIndexedTextSetter setter)
		{
			labelSetter = setter;
		}

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		#endregion

		#region ITrackableHitTestElement Members

		/// <summary>
		/// Dragging is offered only while Adjustable holds, which also requires a non-calculated
		/// value and an unrotated 3D view.
		/// </summary>
		bool ITrackableHitTestElement.MouseTrack(int x, int y)
		{
			return Adjustable;
		}

		UITrackDirection ITrackableHitTestElement.BeginMouseTrack(int x, int y)
		{
			// Registering as an overlay item lets the ambient paint this line separately during
			// the drag; the repaint then shows the chart in that state.
			Ambient.RegisterOverlayItem(this);
			((IDisplayAmbient)Ambient).Repaint();

			// When the ambient supports reversible operations, the drag is bracketed by
			// BeginOperation here and EndOperation in EndMouseTrack. All Value changes made while
			// tracking fall between the two.
			IReversibleOperationProvider operationProvider = Ambient as IReversibleOperationProvider;
			if (operationProvider != null)
				operationProvider.BeginOperation();

			// Tracking runs along the axis, so a horizontal axis gives horizontal tracking.
			if (this.Axis.Horizontal)
				return UITrackDirection.Horizontal;
			return UITrackDirection.Vertical;
		}

		void ITrackableHitTestElement.MouseTracking(int x, int y)
		{
			double newValue = 0.0;
			bool horizontal = this.Axis.Horizontal;
			ScaleInfoBase si = Ambient.ScaleInfo;
			Rectangle plotArea = si.m_plotAreaBounds;
			AxisScale scale;

			if (horizontal)
			{
				// Moves outside the plot area along the drag direction are ignored and leave the
				// value unchanged.
				if (x < plotArea.Left || x > plotArea.Right)
					return;
				// OffsetToValue converts the pixel offset to an axis value and also yields the
				// scale whose minor step is used below.
				newValue = this.Axis.OffsetToValue(si, x, out scale);
			}
			else
			{
				if (y < plotArea.Top || y > plotArea.Bottom)
					return;
				newValue = this.Axis.OffsetToValue(si, y, out scale);
			}

			// Whole-number snapping applies only when m_useXData is false and the X data set
			// reports data.
			bool integralSteps = si.m_useXData ? false : si.m_data.X.HasData;
			// The step is the axis minor step, so axes with a minor step below 1 can still be
			// adjusted in fractional steps.
			double step = integralSteps ? 1.0 : (double)scale.MinorStep;

			// Example: with step 0.5 and current value 3.0, a pointer at 3.7 differs by 0.7, so
			// snapped = (long)(3.7 / 0.5) * 0.5 = 7 * 0.5 = 3.5. At 3.4 the difference of 0.4 is
			// under the step, and nothing changes.
			if (Math.Abs(newValue - NumericValue) >= step)
			{
				// The cast to long truncates toward zero, so in whole-number mode 4.8 becomes 4
				// and -2.7 becomes -2. Assigning Value runs the full setter, including the
				// calculator logic and the repaint.
				double snapped = integralSteps ? (double)(long)newValue : (double)((long)(newValue / step) * step);
				Value = (CustomGridLineValue)snapped;
			}
		}

		void ITrackableHitTestElement.EndMouseTrack(int x, int y)
		{
			// Unregistering returns the line to the normal grid-line pass, and the final repaint
			// draws it there.
			Ambient.UnregisterOverlayItem(this);

			IReversibleOperationProvider operationProvider = Ambient as IReversibleOperationProvider;
			if (operationProvider != null)
				operationProvider.EndOperation(null);

			((IDisplayAmbient)Ambient).Repaint();
		}

		#endregion

		#region Icon class implementation

		/// <summary>
		/// The icon is created on first use and kept for the life of the line.
		/// </summary>
		private LineAdjusterIcon Icon
		{
			get
			{
				if (icon == null)
				{
					icon = new LineAdjusterIcon(this);
				}
				return icon;
			}
		}

		/// <summary>
		/// Draws the drag handle beside the line and, in measure-only passes, the rectangle used
		/// for hit testing.
		/// </summary>
		private sealed class LineAdjusterIcon
		{
			#region Variables
			CustomGridLine owner;
			#endregion Variables

			#region Constructors
			public LineAdjusterIcon(CustomGridLine owner)
			{
				this.owner = owner;
			}
			#endregion Constructors

			#region Rendering Methods

			/// <summary>
			/// pos is the pixel position of the line along the axis, as returned by DrawGridLine in
			/// Paint.
			/// </summary>
			public void PaintIcon(SeriesPainter gx, ScaleInfoBase scaleInfo, HighlightState highlightState, int pos)
			{
				scaleInfo.GetMarginsArray();
				Rectangle rect = scaleInfo.m_plotAreaBounds;

				Point location;
				Image icon;

				const int distFromRight = 2;
				bool horizontal = owner.Axis.Horizontal;
				// offset is 2 logical units converted to physical pixels.
				int offset = scaleInfo.LogicalToPhysical(2);

				if (horizontal)
				{
					// Example: on a horizontal axis at pos 100 with offset 2, the rect spans X 98
					// to 102. Inflate moves the top down 2 and cuts 4 from the height, then Y
					// moves down another 2, so the bottom stays at the plot area's bottom and the
					// top drops by 4.
					rect.X = pos - distFromRight;
					rect.Width = distFromRight * 2;
					rect.Inflate(0, -offset);
					rect.Y += offset;
				}
				else
				{
					// The vertical case mirrors this: the left edge stays at the plot area's left
					// and the right edge is pulled in by twice the offset.
					rect.Y = pos - distFromRight;
					rect.Height = distFromRight * 2;
					rect.Inflate(-offset, 0);
					rect.X -= offset;
				}

				// Uses the bottom-side image for horizontal axes and the left-side image
				// otherwise.
				icon = (Image)Chart.ResolveResource(owner.Axis.Horizontal ? "lineAdjusterBottom.png" : "lineAdjusterLeft.png", true);

				if (horizontal)
				{
					// The icon is centred on the line, one pixel to the right, and hangs below the
					// rect with its top distFromRight above the bottom. Example: rect.Left 98,
					// width 4 and icon width 9 give x = 98 + 2 - 4 + 1 = 97.
					location = new Point(rect.Left + rect.Width / 2 - icon.Width / 2 + 1, rect.Bottom - distFromRight);
				}
				else
				{
					// On vertical axes the icon's right edge lands distFromRight pixels right of
					// rect.Left, outside the plot area on the left, and is centred vertically on
					// the line.
					location = new Point(rect.Left - icon.Width + distFromRight, rect.Top + rect.Height / 2 - icon.Height / 2);
				}

				// The hit-test rectangle is painted only in measure-only passes; the icon image is
				// drawn in every pass.
				if (gx.m_measureOnly)
					gx.m_gx.PaintRectangle(gx.m_hitTestBrush, gx.m_hitTestPen, rect);

				gx.m_gx.DrawImage(icon, location.X, location.Y);
			}

			#endregion Rendering Methods
		}
		#endregion

		#region IPropertyManagerContainer members

		/// <summary>
		/// Lists the nested objects that carry their own property state, each under its slot
		/// number. The capacity of 5 equals the number added. ExtraStyle and the three boolean
		/// slots are plain values, not containers.
		/// </summary>
		private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection CreateContainerCollection()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(5);
			containers.Add(value, PropertyIndex.ValueIndex);
			containers.Add(hotSpot, PropertyIndex.LinkIndex);
			containers.Add(m_Highlight, PropertyIndex.HighlightIndex);
			containers.Add(title, PropertyIndex.TitleIndex);
			containers.Add(series, PropertyIndex.SeriesIndex);
			return containers;
		}

		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
			bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This object's state goes at (level, index), the base class at level + 1 slot 0, and
			// the nested containers at level + 1 from slot 1. RestorePropertyManagers reads in the
			// same order, so changing one requires the same change in the other.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations,
				out isAnyPropertySet, out isAnyPropertyDirty);
			CreateContainerCollection().ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 1,
				reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			CreateContainerCollection().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 1,
				reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			// The base class is handled first, then each nested container, in the same order as in
			// MakeSetDirty.
			CreateContainerCollection().ResetDirty(ref propertyManager);
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			CreateContainerCollection().MakeSetDirty(ref propertyManager);
		}

		#endregion

		#region ISerializable members
		/// <include file='Doc/GridLine.xml' path='doc/class[@name="CustomGridLine"]/method[@name="M:GetObjectData(SysaVo.WinForms.Internal.IPersistWriter)"]/*' />
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			propertyManager.Save(writer);

			// Human-readable output also writes ShowText, ShowLine and OutsideText as separate
			// booleans. Other styles carry them only as bits inside ExtraStyle.
			bool writeLine = (((IPersistBase)writer).Style & SysaVo.WinForms.Internal.PersistableStyle.HumanReadable) != 0;

			if (propertyManager.ShouldSerialize(writer, PropertyIndex.ValueIndex))
			{
				writer.WriteObject("Value", value, typeof(CustomGridLineValue));
			}

			if (propertyManager.ShouldSerialize(writer, PropertyIndex.ExtraStyleIndex))
			{
				writer.WriteEnum("ExtraStyle", (ulong)extraStyle, typeof(CustomGridLineStyles));
			}

			if (writeLine)
			{
				if (propertyManager.ShouldSerialize(writer, PropertyIndex.ShowTextIndex))
				{
					writer.Write("ShowText", ShowText);
				}

				if (propertyManager.ShouldSerialize(writer, PropertyIndex.ShowLineIndex))
				{
					writer.Write("ShowLine", ShowLine);
				}

				if (propertyManager.ShouldSerialize(writer, PropertyIndex.OutsideTextIndex))
				{
					writer.Write("OutsideText", OutsideText);
				}
			}

			if (propertyManager.ShouldSerialize(writer, PropertyIndex.LinkIndex))
			{
				writer.WriteObject("Link", hotSpot, typeof(Link));
			}

			// Highlight is written on every save, without a ShouldSerialize check.
			writer.WriteObject("Highlight", m_Highlight, typeof(ConditionalHighlightAttributes));

			if (propertyManager.ShouldSerialize(writer, PropertyIndex.TitleIndex))
			{
				writer.WriteObject("Title", title, typeof(Title));
			}

			if (propertyManager.ShouldSerialize(writer, PropertyIndex.SeriesIndex))
			{
				writer.WriteObject("Series", series, typeof(SeriesReference));
			}
		}
		/// <include file='Doc/GridLine.xml' path='doc/class[@name="CustomGridLine"]/method[@name="M:SetObjectData(SysaVo.WinForms.Internal.IPersistReader)"]/*' />
		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			// For each property, a value read from the stream is applied through
			// propertyManager.Set. When nothing was read and writeOrResolve holds, the property is
			// reset to its default.
			propertyManager.Load(reader);

			bool writeLine = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.HumanReadable) != 0);
			// writeOrResolve is true unless KeepOldValues is requested; in that case properties
			// missing from the stream keep their current values.
			bool writeOrResolve = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0);
			// isSet is cleared before each property so the result for one property cannot trigger
			// or suppress the reset of the next.
			bool isSet = false;

			if (propertyManager.ShouldSerialize(reader, PropertyIndex.ValueIndex))
			{
				CustomGridLineValue newValue = (CustomGridLineValue)reader.ReadObject("Value", this.value, typeof(CustomGridLineValue), out isSet);
				if (isSet)
					this.value = propertyManager.Set(newValue, PropertyIndex.ValueIndex);
			}
			// The default for Value is null. numericValue is not updated here; SetAmbient
			// recomputes it when a value is present.
			if (writeOrResolve && !isSet)
				this.value = propertyManager.Reset<CustomGridLineValue>(PropertyIndex.ValueIndex, null);

			isSet = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.ExtraStyleIndex))
			{
				CustomGridLineStyles style = (CustomGridLineStyles)reader.ReadEnum("ExtraStyle",
					typeof(CustomGridLineStyles), out isSet);
				if (isSet)
					this.extraStyle = propertyManager.Set(style, PropertyIndex.ExtraStyleIndex);
			}
			if (writeOrResolve && !isSet)
				ResetExtraStyle();

			if (writeLine)
			{
				isSet = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.ShowTextIndex))
				{
					bool showText = false;
					isSet = reader.Read("ShowText", ref showText);
					// Booleans from human-readable files become changes to the already-loaded
					// extraStyle: true clears HideText and false sets it. The result is applied
					// only when the key was present.
					CustomGridLineStyles style = showText ? (extraStyle & ~CustomGridLineStyles.HideText) : (extraStyle | CustomGridLineStyles.HideText);
					if (isSet)
						this.extraStyle = propertyManager.Set(style, PropertyIndex.ShowTextIndex);
				}
				if (writeOrResolve && !isSet)
					ResetShowText();

				isSet = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.ShowLineIndex))
				{
					bool showLine = false;
					isSet = reader.Read("ShowLine", ref showLine);
					CustomGridLineStyles style = showLine ? (extraStyle & ~CustomGridLineStyles.HideLine) : (extraStyle | CustomGridLineStyles.HideLine);
					if (isSet)
						this.extraStyle = propertyManager.Set(style, PropertyIndex.ShowLineIndex);
				}
				if (writeOrResolve && !isSet)
					ResetShowLine();

				isSet = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.OutsideTextIndex))
				{
					bool outsideText = false;
					isSet = reader.Read("OutsideText", ref outsideText);
					// OutsideText is not inverted: true sets the flag.
					CustomGridLineStyles style = outsideText ? (extraStyle | CustomGridLineStyles.OutsideText) : (extraStyle & ~CustomGridLineStyles.OutsideText);
					if (isSet)
						this.extraStyle = propertyManager.Set(style, PropertyIndex.OutsideTextIndex);
				}
				if (writeOrResolve && !isSet)
					ResetOutsideText();
			}

			isSet = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.LinkIndex))
			{
				Link link = (Link)reader.ReadObject("Link", hotSpot, typeof(Link), out isSet);
				if (isSet)
					hotSpot = propertyManager.Set(link, PropertyIndex.LinkIndex);
			}
			if (writeOrResolve && !isSet)
				hotSpot = propertyManager.Reset<Link>(PropertyIndex.LinkIndex, null);

			isSet = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.HighlightIndex))
			{
				// Highlight is assigned directly, without propertyManager.Set, and its default is
				// a fresh instance.
				ConditionalHighlightAttributes highlight = (ConditionalHighlightAttributes)reader.ReadObject("Highlight", m_Highlight, typeof(ConditionalHighlightAttributes), out isSet);
				if (isSet)
					m_Highlight = highlight;
			}
			if (writeOrResolve && !isSet)
				m_Highlight = new ConditionalHighlightAttributes();

			// Title is read only from files of version 20 or later. With older files title keeps
			// its current value even when writeOrResolve holds.
			if (((SerializerBase)reader).FileVersion >= 20)
			{
				isSet = false;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.TitleIndex))
				{
					Title newTitle = (Title)reader.ReadObject("Title", title, typeof(Title), out isSet);
					if (isSet)
						title = propertyManager.Set(newTitle, PropertyIndex.TitleIndex);
				}
				if (writeOrResolve && !isSet)
					title = propertyManager.Reset<Title>(PropertyIndex.TitleIndex, null);
			}

			isSet = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.SeriesIndex))
			{
				SeriesReference newSeries = (SeriesReference)reader.ReadObject("Series", series, typeof(SeriesReference), out isSet);
				if (isSet)
					series = propertyManager.Set(newSeries, PropertyIndex.SeriesIndex);
			}
			if (writeOrResolve && !isSet)
				series = propertyManager.Reset<SeriesReference>(PropertyIndex.SeriesIndex, null);
		}
		#endregion

		#region Resetters / Shouldsserializors
        /// <summary>
        /// The ShouldSerialize and Reset pairs below report whether a slot is set and restore its
        /// default; each reset then repaints.
        /// </summary>
        private bool ShouldSerializeExtraStyle()
        {
            return propertyManager.IsSet(PropertyIndex.ExtraStyleIndex);
        }

        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetExtraStyle()
        {
            // The default style is None: text and line shown, text inside the plot area and the
            // line not adjustable.
            this.extraStyle = (CustomGridLineStyles)propertyManager.Reset(PropertyIndex.ExtraStyleIndex, CustomGridLineStyles.None);
            ReactToValueAndColorChange();
        }

        private bool ShouldSerializeShowText()
        {
            return propertyManager.IsSet(PropertyIndex.ShowTextIndex);
        }

        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetShowText()
        {
            // Only the HideText bit is cleared and the other bits are kept; for example
            // HideText|Adjustable becomes Adjustable.
            this.extraStyle = propertyManager.Reset<CustomGridLineStyles>(PropertyIndex.ShowTextIndex,
                this.extraStyle & ~CustomGridLineStyles.HideText);
            ReactToValueAndColorChange();
        } 
        
        private bool ShouldSerializeShowLine()
        {
            return propertyManager.IsSet(PropertyIndex.ShowLineIndex);
        }

        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetShowLine()
        {
            this.extraStyle = propertyManager.Reset<CustomGridLineStyles>(PropertyIndex.ShowLineIndex,
                this.extraStyle & ~CustomGridLineStyles.HideLine);
            ReactToValueAndColorChange();
        }

        private bool ShouldSerializeOutsideText()
        {
            return propertyManager.IsSet(PropertyIndex.OutsideTextIndex);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetOutsideText()
        {
            this.extraStyle = propertyManager.Reset<CustomGridLineStyles>(PropertyIndex.OutsideTextIndex,
                this.extraStyle & ~CustomGridLineStyles.OutsideText);
            ReactToValueAndColorChange();
        }
		#endregion

		#region Private Members

		/// <summary>
		/// With ShowValue the result is the title, then "=", then the value in the axis format. An
		/// empty title gives just the number, and without an axis only the title appears. Reading
		/// Title here creates the title if needed. Without ShowValue, the existing title's text or
		/// an empty string is returned.
		/// </summary>
		string GetText()
		{
			StringBuilder text;

			if ((extraStyle & CustomGridLineStyles.ShowValue) != 0)
			{
				text = new StringBuilder(this.Title.Text);

				if (axis != null)
				{
					if (text.Length > 0)
					{
						text.Append("=");
					}
					text.Append(axis.GetEffectiveFormat().FormatNumber(numericValue));
				}
			}
			else
			{
				if (title != null)
					return title.Text;
				return string.Empty;
			}
			return (text.ToString());
		}

		/// <summary>
		/// Repaints only when an ambient is attached; a detached line just keeps its new state.
		/// </summary>
		void ReactToValueAndColorChange()
		{
			if (Ambient != null)
			{
				((IDisplayAmbient)Ambient).Repaint();
			}
		}

		/// <include file='Doc/UI.xml' path='Doc/VisualHelpers/Repaint/*' />
		protected void Repaint(RepaintFlags flags)
		{
			if (Ambient != null)
			{
				this.Ambient.Repaint(flags);
			}
		}

		/// <summary>
		/// Called from the grid-line pass. It does nothing when Hide is set or while the line is
		/// painted as an overlay; in that case IOverlayItem.Paint draws it instead.
		/// </summary>
		internal void PaintLine(SeriesPainter gx, Axis axis, bool drawBack)
		{
			if ((extraStyle & CustomGridLineStyles.Hide) != 0 ||
				(this as IOverlayItem).DrawingAsOverlay)
				return;

			SysaVo.WinForms.Internal.IGraphicsEx graph = gx.m_gx;
			ScaleInfoBase si = gx.m_scaleInfo;

			this.Paint(gx, axis, drawBack, graph, si);
		}

		private void Paint(SeriesPainter gx, Axis axis, bool drawBack, SysaVo.WinForms.Internal.IGraphicsEx graph, ScaleInfoBase si)
		{
			// CurrentObject tags everything drawn until the end of the method with this line, and
			// it is cleared at the end.
			graph.CurrentObject = this;

			bool orientationMatch = axis.IsOrientationMatch(si);
			HighlightState highlightState = HighlightState.Normal;

			if (gx.HasHighlight)
				highlightState = gx.m_highlightManager.GetState(HighlightType.CustomGridLine, this);

			// pos stays -1 when the line is not drawn in this pass, and the title is then skipped.
			int pos = -1;
			bool backOnly = (extraStyle & CustomGridLineStyles.BackOnly) != 0;

			// In 2D, a back-only line draws only in the back pass and any other line only in the
			// front pass. In 3D, a line that is not back-only draws in both passes. DrawGridLine
			// strokes the line only while HideLine is clear and returns its pixel position.
			if ((drawBack == backOnly) || (gx.IsFlag(AttributesFlags.Show3D) && !backOnly))
				pos = gx.DrawGridLine(drawBack, numericValue, axis, orientationMatch, this, (extraStyle & CustomGridLineStyles.HideLine) == 0, highlightState);

			if (Adjustable)
				Icon.PaintIcon(gx, si, highlightState, pos);

			// Text requires a title, an unrotated view, HideText clear and a drawn line.
			if (title != null && !gx.m_scaleInfo.m_rotatedView &&
				(extraStyle & CustomGridLineStyles.HideText) == 0 && pos != -1)
				this.PaintText(gx, si, orientationMatch, highlightState, pos);

			if (gx.m_measureOnly)
			{
				// In measure passes a 10-pixel band centred on the line becomes the hit-test
				// bounds. For example, pos 100 gives X 95 to 105 over the full plot height when
				// orientationMatch holds.
				if (orientationMatch)
					bounds = new Rectangle(pos - 5, si.m_plotAreaBounds.Top, 10, si.m_plotAreaBounds.Height);
				else
					bounds = new Rectangle(si.m_plotAreaBounds.Left, pos - 5, si.m_plotAreaBounds.Width, 10);
			}

			graph.CurrentObject = null;
		}

		private void PaintText(SeriesPainter gx, ScaleInfoBase scaleInfo, bool orientationMatch, HighlightState highlightState, int pos)
		{
			Rectangle rect;

			// OutsideText puts the text in one of the margin rectangles, chosen by alignment and
			// orientation. GetRepaintFlags names a margin for the same four cases.
			if ((extraStyle & CustomGridLineStyles.OutsideText) != 0)
			{
				Rectangle[] margins = scaleInfo.GetMarginsArray();
				if (title.Alignment == StringAlignment.Near)
					rect = orientationMatch ? margins[3] : margins[0];
				else
					rect = orientationMatch ? margins[1] : margins[2];
			}
			else
			{
				rect = scaleInfo.m_plotAreaBounds;
			}

			// The band is twice the single-line text height across the line, centred on pos. For
			// orientationMatch with pos 100, height 12 and offset 2, X becomes 86 and width 28,
			// and the band loses 2 pixels at each end along the line.
			Size bounds = title.GetSingleLineBounds(gx.m_gx, false);
			int offset = scaleInfo.LogicalToPhysical(2);

			if (orientationMatch)
			{
				rect.X = pos - bounds.Height;
				rect.Width = bounds.Height * 2;
				rect.Inflate(offset, -offset);
			}
			else
			{
				rect.Y = pos - bounds.Height;
				rect.Height = bounds.Height * 2;
				rect.Inflate(-offset, offset);
			}

			// For rotated text the band is transposed, the text is aligned inside it, and the
			// result is rotated about the band's centre. It is then painted at angle 900 instead
			// of 0.
			if (orientationMatch)
				BorderColors.Transpose(ref rect);

			Rectangle textRect = BorderColors.AlignRectangle(ref rect, ref bounds, title.Alignment, title.LineAlignment, false, false);

			if (orientationMatch)
				BorderColors.RotateRectangle(ref textRect, new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2));

			title.Paint(gx, ref textRect, orientationMatch ? 900 : 0, highlightState);
		}

		/// <summary>
		/// All four margins are repainted as well as the plot, because the title may sit in any
		/// margin.
		/// </summary>
		private void ReactToValueChange()
		{
			Repaint(RepaintFlags.LeftMargin
				| RepaintFlags.TopMargin | RepaintFlags.RightMargin
				| RepaintFlags.BottomMargin | RepaintFlags.Invalidate);
		}

		/// <summary>
		/// Returns the one margin an outside title occupies, or None when the text is inside,
		/// hidden, or there is no title. For example, Near alignment with orientationMatch gives
		/// BottomMargin.
		/// </summary>
		internal RepaintFlags GetRepaintFlags(ScaleInfoBase scaleInfo, Axis axis)
		{
			RepaintFlags repaintFlags = RepaintFlags.None;

			if ((extraStyle & CustomGridLineStyles.OutsideText) == 0)
				return repaintFlags;

			if ((extraStyle & CustomGridLineStyles.HideText) != 0 || title == null)
				return repaintFlags;

			bool orientationMatch = axis.IsOrientationMatch(scaleInfo);

			if (title.Alignment == StringAlignment.Near)
				repaintFlags = orientationMatch ? RepaintFlags.BottomMargin : RepaintFlags.LeftMargin;
			else
				repaintFlags = orientationMatch ? RepaintFlags.TopMargin : RepaintFlags.RightMargin;

			return repaintFlags;
		}

		/// <summary>
		/// Example: set = true with Adjustable on a HideText style gives HideText|Adjustable, and
		/// set = false with HideText then leaves Adjustable. The result is stored under
		/// ExtraStyleIndex, so ExtraStyle also counts as set.
		/// </summary>
		private void SetCustomGridLineStyle(bool set, CustomGridLineStyles style)
		{
			if (set)
				style |= extraStyle;
			else
				style = extraStyle & ~style;

			this.extraStyle = propertyManager.Set(style, PropertyIndex.ExtraStyleIndex);
		}

		private void ConnectToCalculator(bool link)
		{
			// Nothing happens without an ambient or a calculator for Series. Reading Series
			// creates a SeriesReference if needed.
			if (Ambient == null)
				return;

			IValueProvider calculator = Ambient.Calculators.GetCalculator(Series);
			if (calculator == null)
				return;

			if (link)
			{
				// On linking, the handler runs once immediately, so numericValue holds the current
				// statistic before any change event arrives.
				DataCalculatedEventHandler(calculator, System.EventArgs.Empty);
				calculator.ValueChanged += DataCalculatedEventHandler;
			}
			else
			{
				calculator.ValueChanged -= DataCalculatedEventHandler;
			}
		}

		/// <summary>
		/// The statistic index depends on three choices: an all-series or single-series calculator,
		/// Mean or another calculation, and a Y or non-Y axis. The statistic replaces numericValue
		/// and a repaint follows.
		/// </summary>
		private void DataCalculatedEventHandler(object sender, System.EventArgs e)
		{
			bool allSeries = sender is AllSeriesCalculator;
			IValueProvider calc = (IValueProvider)sender;
			int valueIndex;

			if (allSeries)
			{
				if (Value.Calculation == CustomGridLineCalculation.Mean)
					valueIndex = this.Axis.IsY ? 4 : 9;
				else
					valueIndex = this.Axis.IsY ? 3 : 8;
			}
			else
			{
				if (Value.Calculation == CustomGridLineCalculation.Mean)
					valueIndex = this.Axis.IsY ? 1 : 6;
				else
					valueIndex = this.Axis.IsY ? 0 : 5;
			}

			this.numericValue = calc.GetStatisticByIndex(valueIndex);
			ReactToValueAndColorChange();
		}
		#endregion

		#region Public Instance members

		internal double NumericValue
		{
			get { return numericValue; }
		}

		#endregion

		#region ICommand Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.CustomGridLine; }
		}

		object IHitTestElement.Context
		{
			get { return null; }
		}

		#endregion

		#region ICommandContext Members

		int SysaVo.WinForms.Internal.ICommandContext.GetCommandMenu(out string title)
		{
			// The menu title is the line's own title text or, when that is empty, a resource
			// string. The returned menu id is also what CommandIds exposes.
			title = string.IsNullOrEmpty(this.Title.Text) ? Chart.GetResourceString("MenuTitleCustomGridLine") : this.Title.Text;
			return 29563;
		}

		void ICommandContext.OnCommandEvent(object sender, SysaVo.WinForms.Internal.CommandsEventArgs e, ref bool bIgnore)
		{
			CommandId commandId = (CommandId)e.nID;

			switch (commandId)
			{
				case CommandId.Color:
					// Keeps the current alpha and takes the RGB from palette entry e.nID2; for
					// example, alpha 128 stays 128.
					Color colorBack = this.Color;

					this.Color = Color.FromArgb(colorBack.A, Ambient.GetPaletteColor(e.nID2));

					break;
				case CommandId.TextColor:
					Color colorFore = this.Title.TextColor;

					this.Title.TextColor = Color.FromArgb(colorFore.A, Ambient.GetPaletteColor(e.nID2));

					break;
				case CommandId.Remove:
					// First drops the conditional attributes whose condition refers to this line,
					// then removes the line from its axis.
					Chart owner = (Chart)this.Ambient;

					if (owner.ConditionalAttributesCollection != null)
					{
						for (int i = 0; i < owner.ConditionalAttributesCollection.Count; i ++)
						{
							ConditionalAttributes condAttr = owner.ConditionalAttributesCollection[i];
							if (condAttr.Condition is CustomGridLineCondition)
							{
								CustomGridLineCondition cmp = condAttr.Condition as CustomGridLineCondition;
								if (cmp.GridLine == this)
								{
									owner.ConditionalAttributesCollection.Remove(condAttr);
									// Stepping i back after Remove keeps the loop from skipping
									// the element that moves into slot i.
									--i;
								}
							}
						}
					}

					this.Axis.CustomGridLines.Remove(this);

					break;
				case CommandId.ShowText:
					ShowText = !ShowText;
					break;
				default:
					// Commands not handled here set e.bContinue to true.
					e.bContinue = true;
					break;
			}
		}

		#endregion

		#region IHotSpot Members

		string SysaVo.WinForms.Internal.IHotSpot.ID
		{
			get
			{
				// Produces "G,index,axisID"; for example, index 2 on an axis whose ID is X gives
				// "G,2,X". The ID is null while no axis is set.
				return axis == null ? null :
					string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'G', index, ((IHotSpot)axis).ID);
			}
		}

		string SysaVo.WinForms.Internal.IHotSpot.Title
		{
			get { return GetText(); }
		}

		SysaVo.WinForms.Internal.ILink SysaVo.WinForms.Internal.IHotSpot.Link
		{
			get { return hotSpot; }
		}

		#endregion

		#region IVisualHitTestElement Members

		System.Drawing.Color IVisualHitTestElement.ForeColor
		{
			get { return this.Title.TextColor; }
		}

		System.Drawing.Color IVisualHitTestElement.BackColor
		{
			get { return this.Color; }
		}

		System.Drawing.Font IVisualHitTestElement.Font
		{
			get { return this.Title.Font; }
		}

		#endregion

		#region IHighlightObject Members

		/// <summary>
		/// Always reports a highlight and supplies a resolver bound to this chart and this line.
		/// </summary>
		bool ChartFX.WinForms.Internal.Highlight.IHighlightObject.IsHighlight(Chart chart, object context, ChartFX.WinForms.Internal.Highlight.HighlightEventArgs e)
		{
			e.Resolver = new ChartFX.WinForms.Internal.Highlight.CustomGridLineResolver(chart, this);
			return true;
		}

		#endregion

		#region ILegendItem Members

		ChartFX.WinForms.Internal.LegendItemReference ChartFX.WinForms.Internal.ILegendItem.Parent
		{
			get
			{
				// Without a series there is no parent; otherwise the reference comes from the
				// chart's SeriesAttributes.
				if (series == null)
					return null;
				Chart chart = (Chart)Ambient;
				return (series.GetSeriesAttributesReference(chart.SeriesAttributes));
			}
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
			get { return title == null ? null : title.Text; }
		}

		int ILegendItem.Index
		{
			get { return index; }
		}

		ILegendItemCollection ILegendItem.Collection
		{
			get { return (ILegendItemCollection)labelSetter; }
		}

		AttributesBase ILegendItem.GetAttributes(PaintMarkBase pm)
		{
			// Starts from a clone of the painter's global attributes and makes it draw as a line
			// with this line's colour, width and dash style, without a marker.
			AttributesBase curAttr = pm.m_attributesGlobal.Clone();

			curAttr.markerShape = MarkerShape.None;
			curAttr.color = this.Color;
			curAttr.line.width = (short)Width;
			curAttr.line.dashStyle = Style;
			curAttr.typeProp |= GalleryProp.NeedPen | GalleryProp.Marker;

			if (pm.m_modeHighlight != HighlightModes.None)
			{
				ConditionalHighlightAttributes attr = Highlight;
				int seriesIndex;
				// When no series is bound, -2 is passed as the series index.
				if (series != null)
					seriesIndex = series.SeriesIndex;
				else
					seriesIndex = -2;
				pm.DimOrHighlight(curAttr, seriesIndex, attr.Point, false);
			}
			return curAttr;
		}

		bool ILegendItem.ShouldDrawLine(AttributesBase attributes)
		{
			return true;
		}
		#endregion

		#region IOverlayItem Members

		void IOverlayItem.Paint(SysaVo.WinForms.Internal.IGraphicsEx graph)
		{
			// Builds a painter for the GridLines bar on the overlay graphics and runs the front
			// pass only. This bypasses the overlay check in PaintLine.
			SeriesPainter gx = new SeriesPainter((Chart)Ambient, graph, PaintBar.GridLines);
			ScaleInfoBase si = Ambient.ScaleInfo;

			this.Paint(gx, this.Axis, false, graph, si);
		}

		bool IOverlayItem.DrawingAsOverlay
		{
			get { return drawingAsOverlay; }
			set { drawingAsOverlay = value; }
		}
		#endregion

		#region IChartCommandContext Members

		ICommandContext IChartCommandContext.ContextAt(Point point)
		{
			// Every point maps to this line itself.
			return this;
		}

		int[] IChartCommandContext.CommandIds
		{
			get
			{
				string menuTitle;
				// The list holds the single menu id returned by GetCommandMenu.
				return new int[] { ((ICommandContext)this).GetCommandMenu(out menuTitle) };
			}
		}

		DataField IChartCommandContext.GetDataField()
		{
			if (series == null)
				return null;
			return series.DataField;
		}

		Rectangle IChartCommandContext.GetBounds()
		{
			// Rectangle.Empty until a measure-only pass has run.
			return bounds;
		}

		bool IChartCommandContext.IsEnabled
		{
			get { return false; }
		}

		TrackMode IChartCommandContext.GetItemState()
		{
			{
				// Y axes and inverted axes turn tracking off; all other axes give horizontal
				// tracking.
				if (this.Axis.IsY)
					return TrackMode.Off;
				if (this.Axis.Inverted)
					return TrackMode.Off;
				return TrackMode.Horizontal;
			}
		}

		void IChartCommandContext.ApplyTransformer(DataField dataField, IDataAnalysisTransformer transformer)
		{
			// Reading Series creates the SeriesReference if it does not exist yet.
			Series.DataField = dataField;
		}

		void IChartCommandContext.ApplyItems(ICollection items, CollectionState state)
		{
		}

		#endregion

		#region Public Members for VS2005 Designer

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), HiddenAPI]
		public Axis Axis
		{
			get { return axis; }
			// Only code inside the assembly sets the axis.
			internal set { axis = value; }
		}

		[TypeConverter(typeof(InstanceDescriptorConverter))]
		[XmlDescription("CustomGridLine.Value"), NotifyParentProperty(true)]
		public CustomGridLineValue Value
		{
			get { return value; }
			set
			{
				// wasCalculated captures the old state so the right transition follows. Fixed to
				// calculated links the calculator, calculated to fixed unlinks it, and calculated
				// to calculated re-reads the statistic without subscribing again.
				bool wasCalculated = this.value != null && this.value.Calculation != CustomGridLineCalculation.None;

				this.value = propertyManager.Set(value, PropertyIndex.ValueIndex);

				// A fixed value is converted with its explicit double cast. A calculated value
				// starts at 0.0 until the calculator reports.
				if (this.value.Calculation == CustomGridLineCalculation.None)
					this.numericValue = (double)value;
				else
					this.numericValue = 0.0;

				if (this.value.Calculation != CustomGridLineCalculation.None && !wasCalculated)
				{
					ConnectToCalculator(true);
				}
				else if (this.value.Calculation == CustomGridLineCalculation.None && wasCalculated)
				{
					ConnectToCalculator(false);
				}
				else if (this.value.Calculation != CustomGridLineCalculation.None)
				{
					if (Ambient != null)
					{
						IValueProvider calculator = Ambient.Calculators.GetCalculator(Series);
						if (calculator != null)
							DataCalculatedEventHandler(calculator, System.EventArgs.Empty);
					}
				}

				// Conditional attributes are recalculated because their conditions can refer to
				// this line, as the Remove command shows.
				if (Ambient != null)
				{
					if (((Chart)Ambient).ConditionalAttributesCollection != null)
					{
						((Chart)Ambient).ConditionalAttributesCollection.Recalculate();
					}
				}

				// During a drag only overlay items are repainted.
				if (((IOverlayItem)this).DrawingAsOverlay)
					this.Repaint(RepaintFlags.OverlayItems);
				else
					ReactToValueAndColorChange();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomGridLineStyles ExtraStyle
		{
			get { return extraStyle; }
			set
			{
				// The repaint includes all margins, because the new style can move the text in or
				// out of them.
				this.extraStyle = (CustomGridLineStyles)propertyManager.Set(value, PropertyIndex.ExtraStyleIndex);
				ReactToValueChange();
			}
		}

		[XmlDescription("CustomGridline.Title"),
		TypeConverter(typeof(ExpandableObjectConverter)),
		NotifyParentProperty(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Title Title
		{
			get
			{
				// The title is created on first read with Near alignment and line alignment, owned
				// by this line. It gets the ambient and a repaint when the line is already
				// attached.
				if (title == null)
				{
					title = new Title();
					title.Alignment = title.AlignmentDefault = StringAlignment.Near;
					title.LineAlignment = title.LineAlignmentDefault = StringAlignment.Near;
					title.Owner = this;

					if (Ambient != null)
					{
						AmbientUtils.SetAmbient(title, Ambient);
						this.ReactToValueChange();
					}
				}
				return title;
			}
		}

		[DefaultValue(false)]
		public bool Adjustable
		{
			get
			{
				// Requires a calculation of value 0, the Adjustable flag and an unrotated 3D view.
				// It reads Ambient.ScaleInfo, so an ambient must be attached.
				return (((int)this.Value.Calculation == 0) &&
					((ExtraStyle & CustomGridLineStyles.Adjustable) != 0) &&
					(!Ambient.ScaleInfo.m_engine3D.Rotated));
			}
			set
			{
				this.SetCustomGridLineStyle(value, CustomGridLineStyles.Adjustable);
			}
		}

		/// <include file='Doc/Series.xml' path='doc/class[@name="CustomGridLine"]/prop[@name="Highlight"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConditionalHighlightAttributes Highlight
		{
			get { return m_Highlight; }
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowText
		{
			get { return (this.extraStyle & CustomGridLineStyles.HideText) == 0; }
			set
			{
				// Marks the ShowText slot set and then writes the inverse bit; for example, false
				// sets HideText.
				propertyManager.Set(value, PropertyIndex.ShowTextIndex);
				this.SetCustomGridLineStyle(!value, CustomGridLineStyles.HideText);
				ReactToValueChange();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowLine
		{
			get { return (this.extraStyle & CustomGridLineStyles.HideLine) == 0; }
			set
			{
				// As with ShowText, the bit is stored inverted: false sets HideLine.
				propertyManager.Set(value, PropertyIndex.ShowLineIndex);
				this.SetCustomGridLineStyle(!value, CustomGridLineStyles.HideLine);
				ReactToValueAndColorChange();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool OutsideText
		{
			get { return (this.extraStyle & CustomGridLineStyles.OutsideText) != 0; }
			set
			{
				propertyManager.Set(value, PropertyIndex.OutsideTextIndex);
				this.SetCustomGridLineStyle(value, CustomGridLineStyles.OutsideText);
				ReactToValueChange();
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Link Link
		{
			get
			{
				if (hotSpot == null)
				{
					hotSpot = new Link(this, (ILinkHost)Ambient);
				}
				return hotSpot;
			}
		}

		public SeriesReference Series
		{
			get
			{
				// The reference is created on first read and its change events are hooked, so the
				// calculator link follows series changes.
				if (series == null)
				{
					series = new SeriesReference(Ambient);
					series.OnSeriesChanging += new System.EventHandler(Series_OnSeriesChanging);
					series.OnSeriesChanged += new System.EventHandler(Series_OnSeriesChanged);
				}

				return (this.series);
			}
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Title.TextColor")]
		public System.Drawing.Color TextColor
		{
			get { return this.Title.TextColor; }
			set { this.Title.TextColor = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Title.Text")]
		public string Text
		{
			get { return this.Title.Text; }
			set
			{
				this.Title.Text = value;
				if (labelSetter != null)
				{
					labelSetter.SetLabel(index, this.Title.Text);
				}
				ReactToValueChange();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Title.Alignment")]
		public StringAlignment Alignment
		{
			get { return this.Title.Alignment; }
			set { this.Title.Alignment = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Title.LineAlignment")]
		public StringAlignment LineAlignment
		{
			get { return this.Title.LineAlignment; }
			set { this.Title.LineAlignment = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Title.Font")]
		public Font Font
		{
			get { return this.Title.Font; }
			set { this.Title.Font = value; }
		}
		#endregion

		private void Series_OnSeriesChanging(object sender, EventArgs e)
		{
			// Unhooks the calculator of the old series before it changes; Series_OnSeriesChanged
			// then hooks the new one and reads it at once.
			ConnectToCalculator(false);
		}

		private void Series_OnSeriesChanged(object sender, EventArgs e)
		{
			ConnectToCalculator(true);
		}

		public override string ToString()
		{
			// Returns the title text when present; otherwise, for example, numericValue 12.5 gives
			// "Constant 12.5" in the current culture.
			if (title != null && !string.IsNullOrEmpty(title.Text))
				return title.Text;
			return String.Format(CultureInfo.CurrentCulture, "Constant {0}", numericValue);
		}
	}
}
