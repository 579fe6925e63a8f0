/*
 * Builds a bitmap frame adornment on demand and keeps it cached in `state`, guarded by its mutex,
 * until Type differs from the kind it was built for. Draw, RecalcLayout and FillOutsideMargin each
 * take a fresh painter snapshot from that adornment and dispose it afterwards. Type and Color are
 * tracked by a PropertyManager at indices 0 and 1, and those indices drive reset, dirty tracking
 * and persistence.
 */
namespace ChartFX.WinForms.Adornments
{
	using SysaVo.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using ChartFX.WinForms.Adornments.Internal;

	/// <summary>
	/// A frame cut from bitmap strips: the named ImageBorderType is loaded from the "Res.ImageBorders"
	/// resources (section "Type.txt" with the images beside it) into a StockBorderAdornment and
	/// painted through its ImagePainter.
	/// </summary>
	[TypeConverter(typeof(ImageBorderConverter))]
	public class ImageBorder : IPropertyManagerContainer, IAdornment, IBorderAdornmentPainter, IPersistable
	{
		internal const string ResourcePart = "ImageBorders";

		/// <summary>
		/// Index order matters: 0 is Type and 1 is Color, matching every literal index passed to
		/// propertyManager below.
		/// </summary>
		static readonly string[] propertyNames = new string[2] { "Type", "Color" };

		IAdornmentHost host;
		ImageBorderType type;
		Color borderColor;
		/// <summary>
		/// Holds the cached adornment, the ImageBorderType it was built for and the mutex;
		/// GetAdornment and Dispose share it.
		/// </summary>
		RenderState state;
		PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);

		public ImageBorder()
		  : this(ImageBorderType.Embed)
		{ }

		public ImageBorder(ImageBorderType type)
		{
			this.type = type;
			// Prepares the state before any GetAdornment call, which waits on state.SyncLock.
			state.Initialize(null);
		}

		public override string ToString()
		{
			return "Image";
		}

		[NotifyParentProperty(true)]
		public ImageBorderType Type
		{
			get { return type; }
			set
			{
				// A new type can shrink the content rectangle differently, so the host
				// recalculates layout rather than only repainting as the Color setter does.
				type = propertyManager.Set(value, 0);
				if (host != null)
					host.RecalcLayout(true);
			}
		}

		[NotifyParentProperty(true)]
		public Color Color
		{
			// Empty means unset: the host's Border element color is used, and with no host
			// Color.Empty is returned.
			get { return borderColor.IsEmpty && host != null ? host.GetElementColor(AdornmentElementColor.Border) : borderColor; }
			set
			{
				borderColor = propertyManager.Set(value, 1);
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		bool ShouldSerializeType()
		{ return propertyManager.IsSet(0); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetType()
		{ type = propertyManager.Reset(0, ImageBorderType.Embed); }

		bool ShouldSerializeColor()
		{ return propertyManager.IsSet(1); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetColor()
		{ borderColor = propertyManager.Reset(1, Color.Empty); }

		/// <summary>
		/// The adornment of the current type, loaded on first use and again after Type changed.
		/// </summary>
		internal Adornment GetAdornment()
		{
			state.SyncLock.WaitOne();
			try
			{
				// Rebuilds when nothing is cached or Type changed since the last build, for
				// example Embed to another kind; the old adornment is disposed first.
				if (state.Target == null || state.BorderKind != type)
				{
					if (state.Target != null)
						state.Target.Dispose();
					IBorderStyleSource source = new ResourceStore(ResourceStore.ResourcePrefix, ResourcePart);
					state.Target = new StockBorderAdornment(source, source, source, type.ToString(), null, null);
					state.BorderKind = type;
					source.Dispose();
				}
				return state.Target;
			}
			finally
			{
				// Released in finally so a failure while loading resources does not leave the
				// mutex held.
				state.SyncLock.ReleaseMutex();
			}
		}

		// IAdornment
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			// Only the outer border and the internal rectangle are painted; any other item returns
			// None.
			if (item != AdornmentItem.Border && item != AdornmentItem.InternalRectBorder)
				return AdornmentFlags.None;
			Adornment adornment = GetAdornment();
			AdornmentPainter painter = adornment.CreateSnapshot();
			try
			{
				// The internal rectangle reports Paint only when the painter actually drew, and r
				// is left unshrunk.
				if (item == AdornmentItem.InternalRectBorder)
					return painter.PaintInternalRect(gx, ref r, Color) ? AdornmentFlags.Paint : AdornmentFlags.None;
				painter.Paint(ref paintInfo, r, Color);
				// Shrinks r to the area inside the frame, the same shrink RecalcLayout applies, so
				// layout and painting agree.
				painter.ShrinkContentRect(ref r, true, adornment);
			}
			finally
			{
				// Runs on the early InternalRectBorder return too, so the snapshot is always
				// released.
				painter.Dispose();
			}
			return AdornmentFlags.Paint;
		}

		void IAdornment.Draw(IGraphicsEx gx, Rectangle r, Color clrExternal)
		{
			// Builds a minimal PaintInfo and routes through the Border branch; r is a local copy,
			// so the shrunk rectangle is discarded.
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.gx = gx;
			paintInfo.adornment = this;
			paintInfo.adornmentInfo.clrExternal = clrExternal;
			paintInfo.adornmentInfo.host = host;
			((IAdornment)this).Draw(AdornmentItem.Border, gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r, ref Rectangle rBack, int nParam)
		{
			// Only the outer border reserves space; other items leave r unchanged.
			if (item != AdornmentItem.Border)
				return;
			Adornment adornment = GetAdornment();
			AdornmentPainter painter = adornment.CreateSnapshot();
			painter.ShrinkContentRect(ref r, true, adornment);
			painter.Dispose();
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int offsetX, out int offsetY)
		{ offsetX = 0; offsetY = 0; }

		AdornmentFlags IAdornment.Flags
		{ get { return AdornmentFlags.FullBorder | AdornmentFlags.Printable; } }

		IAdornmentHost IAdornment.Host
		{ get { return host; } set { host = value; } }

		// IBorderAdornmentPainter
		void IBorderAdornmentPainter.FillOutsideMargin(IGraphicsEx gx, PaintInfo paintInfo, Rectangle r)
		{
			Adornment adornment = GetAdornment();
			// Corners are painted outside the margin only when the loaded adornment declares
			// ExternalCorners.
			if ((adornment.Flags & PainterFlags.ExternalCorners) == 0)
				return;
			AdornmentPainter painter = adornment.CreateSnapshot();
			paintInfo.gx = gx;
			painter.DrawCorners(ref paintInfo, ref r);
			painter.Dispose();
		}

		void IBorderAdornmentPainter.GetClippingPath(IGraphicsEx gx, AdornmentItem item, ref PaintInfo paintInfo, Rectangle r)
		{
			paintInfo.clippingPath = null;
		}

		public void Dispose()
		{
			// Drops the cached adornment; a later GetAdornment loads it again from resources.
			if (state.Target != null)
			{
				state.Target.Dispose();
				state.Target = null;
			}
		}

		// Property manager
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
		  bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
		  bool reverseOperations)
		{ propertyManager.RestoreFromState(savedPropertyManagers, level, index); }

		void IPropertyManagerContainer.ResetDirty()
		{ propertyManager.ResetDirty(); }

		void IPropertyManagerContainer.MakeSetDirty()
		{ propertyManager.MakeSetDirty(); }

		// Persistence
		void IPersistable.Save(IPersistWriter writer)
		{
			// Manager state is written first, then each property only when ShouldSerialize allows
			// its index.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.WriteEnum("Type", (ulong)type, typeof(ImageBorderType));
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.Write("Color", borderColor);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// Without KeepOldValues, a property missing from the reader is reset to its default
			// (Embed or Color.Empty); with it, the current value stays.
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 0))
			{
				ImageBorderType loadedType = (ImageBorderType)reader.ReadEnum("Type", typeof(ImageBorderType), out found);
				if (found)
					type = propertyManager.Set(loadedType, 0);
			}
			if (resetMissing && !found)
				ResetType();

			// Cleared so Type's lookup result does not decide whether Color is reset.
			found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				Color loadedColor = new Color();
				found = reader.Read("Color", ref loadedColor);
				if (found)
					borderColor = propertyManager.Set(loadedColor, 1);
			}
			if (resetMissing && !found)
				ResetColor();
		}
	}
}
