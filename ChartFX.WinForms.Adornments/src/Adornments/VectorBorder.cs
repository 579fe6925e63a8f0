/*
 * Draws a chart border from a vector template and tells the host how far that border shrinks the
 * area inside it. Setting the Template copies its template text into a DataTemplate, whose
 * Resources supply named margins and the sub-templates for internal borders. Layout
 * (IAdornment.RecalcLayout) and painting (IAdornment.Draw) both read those margins and shrink the
 * caller's rectangle by them. Draw binds a pen and brush to the template's stroke and fill
 * bindings, paints, then disposes them and clears those bindings. Template and Color are tracked
 * and persisted through a PropertyManager under slots 0 and 1, and changes to either notify the
 * host once one is attached.
 */
namespace ChartFX.WinForms.Adornments
{
	using SysaVo.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using ChartFX.WinForms.Adornments.Internal;
	using SysaVo.WinForms.Internal.Vector;

	[TypeConverter(typeof(VectorBorderConverter))]
	public class VectorBorder : IPropertyManagerContainer, Internal.IAdornment, Internal.IBorderAdornmentPainter, IPersistable
	{
		/// <summary>
		/// Slot ids index into propertyNames, so slot 0 is "Template" and slot 1 is "Color".
		/// </summary>
		private static class VectorBorderIds
		{
			public const int PrimaryId = 0;
			public const int SecondaryId = 1;
		}

		static readonly string[] propertyNames = new string[2] { "Template", "Color" };

		// Private Data
		IAdornmentHost host;
		Color borderColor;
		DataTemplate dataTemplate;
		VectorBorderTemplate borderTemplate;
		PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);

		// Construction
		public VectorBorder()
		{
			// borderTemplate stays null here until the Template property, Load or EnsureTemplate
			// assigns it.
			dataTemplate = new DataTemplate();
		}

		public VectorBorder(VectorBorderTemplate template)
		{
			dataTemplate = new DataTemplate();
			// Runs through the property setter, so slot 0 is marked set; host is still null, so no
			// relayout happens.
			Template = template;
		}

		public VectorBorder(VectorBorderType borderType)
		  : this(new VectorBorderTemplate(borderType))
		{ }

		public override string ToString()
		{
			return "Vector";
		}

		// Property containers
		PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection containers =
			new PropertyManager.ContainerCollection(1);

			// The border template is the only nested container, at index 0, and its state is
			// handled one level below this object.
			containers.Add(borderTemplate, 0);
			return containers;
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level,
		  int index, bool reverseOperations,
		  out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This object's own state is written before the nested template's, and
			// RestorePropertyManagers reads it back in the same order: own state at level, then
			// containers at level + 1.
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetContainers().ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref
			  isAnyPropertySet, ref isAnyPropertyDirty);
		}
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
		  bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{ ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty); }

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level,
		  int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			GetContainers().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}
		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index,
		  bool reverseOperations)
		{ RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations); }

		protected virtual void ResetDirty()
		{ GetContainers().ResetDirty(ref propertyManager); }
		void IPropertyManagerContainer.ResetDirty()
		{ ResetDirty(); }

		protected virtual void MakeSetDirty()
		{ GetContainers().MakeSetDirty(ref propertyManager); }
		void IPropertyManagerContainer.MakeSetDirty()
		{ MakeSetDirty(); }

		// Persistence
		void IPersistable.Save(IPersistWriter writer)
		{ Save(writer); }
		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);

			// Each property is written only when the manager says its slot should be serialized
			// for this writer.
			if (propertyManager.ShouldSerialize(writer, VectorBorderIds.PrimaryId))
				writer.WriteObject("Template", borderTemplate, typeof(VectorBorderTemplate));

			if (propertyManager.ShouldSerialize(writer, VectorBorderIds.SecondaryId))
				writer.Write("Color", borderColor);
		}

		void IPersistable.Load(IPersistReader reader)
		{ Load(reader); }
		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// resetMissing is true when the reader lacks the KeepOldValues flag. Properties absent from
			// the stream then go back to their defaults.
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;

			// If slot 0 is not read, found stays false, so when resetMissing is true the template
			// is reset to null.
			if (propertyManager.ShouldSerialize(reader, VectorBorderIds.PrimaryId))
			{
				VectorBorderTemplate template = (VectorBorderTemplate)reader.ReadObject("Template", borderTemplate,
				  typeof(VectorBorderTemplate), out found);
				if (found)
					borderTemplate = propertyManager.Set(template, VectorBorderIds.PrimaryId);
			}
			if (resetMissing && !found)
				borderTemplate = propertyManager.Reset(VectorBorderIds.PrimaryId, (VectorBorderTemplate)null);

			// Cleared so the Color outcome does not depend on whether the template was found.
			found = false;
			if (propertyManager.ShouldSerialize(reader, VectorBorderIds.SecondaryId))
			{
				Color loadedColor = new Color();
				found = reader.Read("Color", ref loadedColor);
				if (found)
					borderColor = propertyManager.Set(loadedColor, VectorBorderIds.SecondaryId);
			}
			if (resetMissing && !found)
				ResetColor();

			// Pushes the loaded template text into dataTemplate and requests relayout.
			OnLoaded(reader);
		}

		/// <summary>
		/// Reports whether slot 1 was explicitly set, following the ShouldSerialize/Reset naming
		/// pattern used by the component model.
		/// </summary>
		bool ShouldSerializeColor()
		{ return propertyManager.IsSet(VectorBorderIds.SecondaryId); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetColor()
		{ borderColor = propertyManager.Reset(VectorBorderIds.SecondaryId, Color.Empty); }

		// Public Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VectorBorderTemplate Template
		{
			get { return borderTemplate; }
			set
			{
				// Margins come from the template's resources, so a new template triggers relayout
				// once a host is attached.
				borderTemplate = propertyManager.Set(value, VectorBorderIds.PrimaryId);
				dataTemplate.Template = borderTemplate.Template;
				if (host != null)
					host.RecalcLayout(true);
			}
		}

		void OnLoaded(IPersistReader reader)
		{
			// With no template or empty text, dataTemplate is left as is; EnsureTemplate later
			// supplies the default.
			if ((object)borderTemplate == null || string.IsNullOrEmpty(borderTemplate.Template))
				return;

			dataTemplate.Template = borderTemplate.Template;
			if (host != null)
				host.RecalcLayout(true);
		}

		// IAdornment implementation
		void Internal.IAdornment.RecalcLayout
		  (AdornmentItem item, ref Rectangle rect, ref Rectangle rectInternal, int param)
		{
			// Guarantees a template is loaded so its resources can be queried for margins.
			EnsureTemplate();

			// Items other than Border and InternalRectBorder keep an empty name; when no margin is
			// found, the rectangle shrinks by one pixel on each side.
			string marginName = string.Empty;
			switch (item)
			{
				case AdornmentItem.Border:
					marginName = "plotMargin";
					break;
				case AdornmentItem.InternalRectBorder:
					marginName = "internalRectMargin";
					break;
			}

			RectangleF rcMargin;
			if (TryGetMargin(marginName, out rcMargin, rect))
			{
				// The margin's Width and Height hold the right and bottom distances. Example: rect
				// (0,0,200,100) with margin Left 5, Top 4, Width 6, Height 3 becomes (5,4,189,93).
				rect.X += (int)rcMargin.Left;
				rect.Y += (int)rcMargin.Top;
				rect.Width -= (int)(rcMargin.Left + rcMargin.Width);
				rect.Height -= (int)(rcMargin.Top + rcMargin.Height);
			}
			else
				rect.Inflate(-1, -1);
		}

		void Internal.IAdornment.GetInternalOffset
		  (Internal.IAdornment adornment, DockArea dock, out int offsetX, out int offsetY)
		{ offsetX = 0; offsetY = 0; }

		Internal.AdornmentFlags Internal.IAdornment.Flags
		{ get { return Internal.AdornmentFlags.FullBorder | Internal.AdornmentFlags.DoubleBuffer; } }

		Internal.IAdornmentHost Internal.IAdornment.Host
		{ get { return host; } set { host = value; } }

		// public Properties
		public Color Color
		{
			// An unset color reads as the host's border color when a host exists; otherwise
			// Color.Empty is returned.
			get
			{ return borderColor.IsEmpty && host != null ? this.host.GetElementColor(AdornmentElementColor.Border) : borderColor; }
			set
			{
				borderColor = propertyManager.Set(value, VectorBorderIds.SecondaryId);
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		// public Methods
		public void Draw(GraphicsEx g, Rectangle r, Color clrExternal)
		{ }

		/// <summary>
		/// Looks the name up in the template resources, which may hold a Thickness, a RectangleF,
		/// or a string naming a child element. For a child, the template is arranged at bounds and
		/// the gap from each bounds edge to the child's arranged bounds becomes the margin.
		/// Example: bounds (0,0,200,100) with the child arranged at (10,8,180,84) gives X 10, Y 8,
		/// Width 10, Height 8.
		/// </summary>
		bool TryGetMargin(string name, out RectangleF margin, RectangleF bounds)
		{
			margin = RectangleF.Empty;
			if (dataTemplate.Resources == null)
				return false;

			object resource = dataTemplate.Resources[name];
			SysaVo.WinForms.Internal.Vector.Thickness rcMargin = resource as SysaVo.WinForms.Internal.Vector.Thickness;
			if ((object)rcMargin != null)
			{
				margin = rcMargin.Rect;
				return true;
			}

			if (resource is RectangleF)
			{
				margin = (RectangleF)resource;
				return true;
			}

			if (!(resource is string))
				return false;

			string bindingName = (string)resource;
			SysaVo.WinForms.Internal.Vector.IXamlObject arrange =
			dataTemplate.FindChild(bindingName) as SysaVo.WinForms.Internal.Vector.IXamlObject;
			if ((object)arrange == null)
				return false;

			// Painted with no graphics object so the child's BoundsArrange reflects these bounds.
			dataTemplate.Paint(null, bounds, 1.0F, DataTemplatePaintFlags.None);
			RectangleF rcArrange = arrange.BoundsArrange;
			// A zero arranged width is treated as no usable margin.
			if (rcArrange.Width == 0)
				return false;

			margin.X = (rcArrange.X - bounds.X);
			margin.Y = (rcArrange.Y - bounds.Y);
			margin.Width = (bounds.Right - rcArrange.Right);
			margin.Height = (bounds.Bottom - rcArrange.Bottom);
			return true;
		}

		/// <summary>
		/// Sets line coordinates from info.nParam; other binding names are left untouched. Traced:
		/// 0 gives X1=X2=Width, Y1=0, Y2=Height (line on the right edge); 2 gives X=0 and Y from 0
		/// to Height (left edge); 1 gives Y1=Y2=Height with X from 0 to Width (bottom edge); 3
		/// gives Y1=Y2=0 (top edge).
		/// </summary>
		void UpdateLineBinding(Binding binding, ref RectangleF rect, ref AdornmentInfo info)
		{
			float nParam = 0;
			bool horizontal = info.nParam == 0 || info.nParam == 2;

			switch (binding.Name)
			{
				case "X1":
					binding.Value = horizontal && info.nParam == 0 ? rect.Width : nParam;
					break;
				case "X2":
					binding.Value = horizontal && info.nParam != 0 ? nParam : rect.Width;
					break;
				case "Y1":
					binding.Value = !horizontal && info.nParam == 1 ? rect.Height : nParam;
					break;
				case "Y2":
					binding.Value = horizontal || info.nParam == 1 ? rect.Height : nParam;
					break;
			}
		}

		void EnsureTemplate()
		{
			if (string.IsNullOrEmpty(dataTemplate.Template))
			{
				// Assigns the field directly, bypassing the property manager, so the default
				// template is not marked as set.
				borderTemplate = (VectorBorderTemplate)VectorBorderType.Default;
				dataTemplate.Template = borderTemplate.Template;
			}
		}

		// IBorderAdornmentPainter implementation
		void IBorderAdornmentPainter.FillOutsideMargin(IGraphicsEx g, PaintInfo paintInfo, Rectangle rect)
		{
			// Paints four strips in the external color, top, left, right and bottom, covering the
			// plotMargin band inside rect; the strips overlap at the corners.
			AdornmentInfo adornmentInfo = paintInfo.adornmentInfo;

			SmoothFlags oldSmooth = g.Smooth;
			g.Smooth = SmoothFlags.Edges;

			RectangleF rcMargin;
			if (this.TryGetMargin("plotMargin", out rcMargin, rect))
			{
				Brush fill = new SolidBrush(adornmentInfo.clrExternal);
				Pen bound = new Pen(adornmentInfo.clrExternal);

				g.PaintRectangle(fill, bound, rect.Left, rect.Top, rect.Width, rcMargin.Top);
				g.PaintRectangle(fill, bound, rect.Left, rect.Top, rcMargin.Left, rect.Height);
				g.PaintRectangle(fill, bound, rect.Right - rcMargin.Width, rect.Top, rcMargin.Width, rect.Height);
				g.PaintRectangle(fill, bound, rect.Left, rect.Bottom - rcMargin.Height, rect.Width, rcMargin.Height);

				// The brush and pen are created per call and disposed right after use; smoothing
				// is restored whether or not a margin was found.
				fill.Dispose(); bound.Dispose();
			}

			g.Smooth = oldSmooth;
		}

		void IBorderAdornmentPainter.GetClippingPath(IGraphicsEx g, AdornmentItem item, ref PaintInfo paintInfo,
		  Rectangle rect)
		{
			// The margin name is not needed here; only the item's template is used to build the
			// clipping shape.
			string stringUnused = string.Empty;
			DataTemplate template = dataTemplate;
			GetItemTemplate(item, ref stringUnused, ref template);
			paintInfo.clippingPath = template.GetBorderShape(g, rect);
		}

		Internal.AdornmentFlags Internal.IAdornment.Draw
		  (AdornmentItem item, IGraphicsEx g, ref Rectangle rect,
		  ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			SmoothFlags oldSmooth = g.Smooth;
			g.Smooth = SmoothFlags.Edges;

			string marginName = string.Empty;
			DataTemplate template = dataTemplate;
			// Border keeps the root template and an empty margin name, InternalRectBorder switches
			// to the "internalRect" resource and its margin, and InternalBorder switches to the
			// "internal" resource with no margin name.
			GetItemTemplate(item, ref marginName, ref template);

			Pen pen = null;
			Brush brush = null;

			RectangleF r = rect;
			// Shrinks by one so the drawn area ends one pixel inside rect's right and bottom
			// edges.
			r.Width -= 1; r.Height -= 1;

			RectangleF rcMargin;
			// For Border, the externalMargin band is filled with the external color. For
			// InternalBorder, the paint rectangle is stretched across the margin: vertically for
			// nParam 0 or 2, horizontally otherwise. Example: r.Y 50, Height 100 with Top 3 and
			// Height 4 becomes Y 47, Height 107.
			if ((item == AdornmentItem.Border || item == AdornmentItem.InternalBorder) &&
			  TryGetMargin("externalMargin", out rcMargin, rect))
			{
				if (item == AdornmentItem.Border)
				{
					Brush fill = new SolidBrush(info.clrExternal);
					Pen bound = new Pen(info.clrExternal);

					g.PaintRectangle(fill, bound, rect.Left, rect.Top, rect.Width, rcMargin.Top);
					g.PaintRectangle(fill, bound, rect.Left, rect.Top, rcMargin.Left, rect.Height);
					g.PaintRectangle(fill, bound, rect.Right - rcMargin.Width, rect.Top, rcMargin.Width, rect.Height);
					g.PaintRectangle(fill, bound, rect.Left, rect.Bottom - rcMargin.Height, rect.Width, rcMargin.Height);

					fill.Dispose(); bound.Dispose();
				}
				else if (info.nParam == 0 || info.nParam == 2)
				{
					r.Y -= rcMargin.Top; r.Height += (rcMargin.Top + rcMargin.Height);
				}
				else
				{
					r.X -= rcMargin.Left; r.Width += (rcMargin.Left + rcMargin.Width);
				}
			}

			// One pen from Color is shared by every stroke binding. Fill bindings get a back-color
			// brush except on the outer Border, where they keep their values. Other bindings
			// receive line coordinates only for internal borders.
			foreach (Binding binding in template.Bindings)
			{
				switch (binding.Name)
				{
					case "S":
					case "Stroke":
						if (pen == null)
							pen = new Pen(Color);
						binding.Value = pen;
						break;
					case "F":
					case "Fill":
						if (item != AdornmentItem.Border)
						{
							if (brush == null)
								brush = new SolidBrush(info.clrBack);
							binding.Value = brush;
						}
						break;
					default:
						if (item == AdornmentItem.InternalBorder)
							UpdateLineBinding(binding, ref r, ref info);
						break;
				}
			}

			template.Paint(g, r, 1.0F, DataTemplatePaintFlags.None);

			// Leaves rect as the interior for the caller; items without a margin name are inset by
			// one pixel.
			if (!string.IsNullOrEmpty(marginName) && TryGetMargin(marginName, out rcMargin, rect))
			{
				rect.X += (int)rcMargin.Left;
				rect.Y += (int)rcMargin.Top;
				rect.Width -= (int)(rcMargin.Left + rcMargin.Width);
				rect.Height -= (int)(rcMargin.Top + rcMargin.Height);
			}
			else
				rect.Inflate(-1, -1);

			if (pen != null)
				pen.Dispose();
			if (brush != null)
				brush.Dispose();
			pen = null; brush = null;

			// The pen and brush were just disposed, so stroke and fill bindings are cleared so the
			// template keeps no reference to them.
			foreach (Binding binding in template.Bindings)
			{
				switch (binding.Name)
				{
					case "Stroke":
					case "S":
					case "Fill":
					case "F":
						binding.Value = null;
						break;
				}
			}

			g.Smooth = oldSmooth;
			return Internal.AdornmentFlags.Paint;
		}

		/// <summary>
		/// Items other than the two internal ones leave both arguments unchanged.
		/// </summary>
		void GetItemTemplate(AdornmentItem item, ref string marginName, ref DataTemplate template)
		{
			switch (item)
			{
				case AdornmentItem.InternalRectBorder:
					marginName = "internalRectMargin";
					template = dataTemplate.Resources["internalRect"] as DataTemplate;
					break;
				case AdornmentItem.InternalBorder:
					template = dataTemplate.Resources["internal"] as DataTemplate;
					break;
			}
		}

		void Internal.IAdornment.Draw
		  (IGraphicsEx g, Rectangle rect, Color clrExternal)
		{ }

		public void Dispose()
		{ }
	}
}
