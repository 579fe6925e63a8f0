/*
 * Draws a border of one or two one-pixel rings through SimpleBorderCore, picking the rings from
 * Type through GetCoreType. It draws them in Color, or in the host's border colour while Color is
 * empty. Type and Color live in a property manager at indexes 0 and 1, which drives
 * ShouldSerialize, Reset, Save, Load and the saved-state methods. Changing Type makes the host
 * recalculate layout, because RecalcLayout measures the edge from the type. Changing Color only
 * marks the adornment dirty.
 */
namespace ChartFX.WinForms.Adornments
{
	using SysaVo.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using ChartFX.WinForms.Adornments.Internal;

	/// <summary>
	/// A frame of one or two one-pixel rings drawn by SimpleBorderCore; each SimpleBorderType
	/// pairs with the BorderCoreType GetCoreType names.
	/// </summary>
	[TypeConverter(typeof(SimpleBorderConverter))]
	public class SimpleBorder : IPropertyManagerContainer, IAdornment, IBorderAdornment, IPersistable
	{
		static readonly string[] propertyNames = new string[2] { "Type", "Color" };

		IAdornmentHost host;
		SimpleBorderType type;
		Color borderColor;
		PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);

		/// <summary>
		/// An empty borderColor makes Color fall back to the host's border colour.
		/// </summary>
		public SimpleBorder()
		  : this(SimpleBorderType.Color)
		{ }

		public SimpleBorder(SimpleBorderType type)
		{
			this.type = type;
		}

		public SimpleBorder(SimpleBorderType type, Color color)
		  : this(type)
		{
			borderColor = color;
		}

		public override string ToString()
		{
			return "Simple";
		}

		/// <summary>
		/// The single types map to one flag. The combined ones OR an outer and an inner flag:
		/// Etched is sunken outside and raised inside. An unmatched type returns 0, which
		/// AdornmentPainter.PaintInternalRect takes as no edge to draw.
		/// </summary>
		internal static BorderCoreType GetCoreType(SimpleBorderType type)
		{
			switch (type)
			{
				case SimpleBorderType.Color:
					return BorderCoreType.Outer;
				case SimpleBorderType.Dark:
					return BorderCoreType.DarkOuter;
				case SimpleBorderType.Light:
					return BorderCoreType.LightOuter;
				case SimpleBorderType.SunkenOuter:
					return BorderCoreType.SunkenOuter;
				case SimpleBorderType.SunkenInner:
					return BorderCoreType.SunkenInner;
				case SimpleBorderType.RaisedOuter:
					return BorderCoreType.RaisedOuter;
				case SimpleBorderType.RaisedInner:
					return BorderCoreType.RaisedInner;
				case SimpleBorderType.Raised:
					return BorderCoreType.RaisedOuter | BorderCoreType.RaisedInner;
				case SimpleBorderType.Etched:
					return BorderCoreType.SunkenOuter | BorderCoreType.RaisedInner;
				case SimpleBorderType.Bump:
					return BorderCoreType.RaisedOuter | BorderCoreType.SunkenInner;
				case SimpleBorderType.Sunken:
					return BorderCoreType.SunkenOuter | BorderCoreType.SunkenInner;
			}
			return 0;
		}

		[NotifyParentProperty(true)]
		public SimpleBorderType Type
		{
			get { return type; }
			set
			{
				type = propertyManager.Set(value, 0);
				// Layout, not just a repaint, is needed here because the core type decides the
				// edge that CalcEdge measures.
				if (host != null)
					host.RecalcLayout(true);
			}
		}

		[NotifyParentProperty(true)]
		public Color Color
		{
			// Reads the host's border colour only while no colour was set and a host is attached;
			// otherwise it returns borderColor, possibly Empty.
			get { return borderColor.IsEmpty && host != null ? host.GetElementColor(AdornmentElementColor.Border) : borderColor; }
			set
			{
				borderColor = propertyManager.Set(value, 1);
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		/// <summary>
		/// ShouldSerializeType and ResetType follow the ShouldSerialize/Reset naming pattern that
		/// the component model finds by reflection; the Color pair below does the same.
		/// </summary>
		bool ShouldSerializeType()
		{ return propertyManager.IsSet(0); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetType()
		{ type = propertyManager.Reset(0, SimpleBorderType.Color); }

		bool ShouldSerializeColor()
		{ return propertyManager.IsSet(1); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetColor()
		{ borderColor = propertyManager.Reset(1, Color.Empty); }

		// IAdornment
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			// Other adornment items leave r untouched and report None.
			if (item != AdornmentItem.Border && item != AdornmentItem.InternalRectBorder)
				return AdornmentFlags.None;
			// Adjust leaves r inside the rings.
			SimpleBorderCore.DrawEdge(gx, ref r, GetCoreType(type), BorderCoreFlag.Rect | BorderCoreFlag.Adjust, Color, false);
			return AdornmentFlags.Paint;
		}

		/// <summary>
		/// Without Adjust the rings are drawn in r, and because r is a by-value copy the caller's
		/// rectangle is unchanged either way.
		/// </summary>
		void IAdornment.Draw(IGraphicsEx gx, Rectangle r, Color clrExternal)
		{
			SimpleBorderCore.DrawEdge(gx, ref r, GetCoreType(type), BorderCoreFlag.Rect, Color, false);
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r, ref Rectangle rBack, int nParam)
		{
			// Uses the same core type as Draw, so the space measured for layout follows the chosen
			// rings.
			if (item == AdornmentItem.Border || item == AdornmentItem.InternalRectBorder)
				SimpleBorderCore.CalcEdge(ref r, GetCoreType(type), BorderCoreFlag.Rect, false);
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int offsetX, out int offsetY)
		{ offsetX = 0; offsetY = 0; }

		/// <summary>
		/// FullBorder and Printable are reported whatever the type.
		/// </summary>
		AdornmentFlags IAdornment.Flags
		{ get { return AdornmentFlags.FullBorder | AdornmentFlags.Printable; } }

		IAdornmentHost IAdornment.Host
		{ get { return host; } set { host = value; } }

		public void Dispose()
		{ }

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
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.WriteEnum("Type", (ulong)type, typeof(SimpleBorderType));
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.Write("Color", borderColor);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// As in Save, each property is read only when the manager says it should be.
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, 0))
			{
				SimpleBorderType loadedType = (SimpleBorderType)reader.ReadEnum("Type", typeof(SimpleBorderType), out found);
				if (found)
					type = propertyManager.Set(loadedType, 0);
			}
			// Resets to SimpleBorderType.Color, the parameterless constructor's type.
			if (resetMissing && !found)
				ResetType();

			found = false;
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				// Read fills this by ref; the empty starting value is used only when found is
				// false.
				Color loadedColor = new Color();
				found = reader.Read("Color", ref loadedColor);
				if (found)
					borderColor = propertyManager.Set(loadedColor, 1);
			}
			// An empty colour leaves the border in the host's border colour.
			if (resetMissing && !found)
				ResetColor();
		}
	}
}
