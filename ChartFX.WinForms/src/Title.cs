/*
 * Holds a title's text, font, colour, alignment, separation and dock side, recording each change
 * in a PropertyManager so that Save and Load write or restore only what was set. The font and
 * colour getters fall back to the ambient given through SetAmbient, and the setters ask that
 * ambient either to recalculate layout or only to repaint. Painting has two steps: a measuring
 * pass (in TitleDockable) fixes DockOffset, then Paint picks the strip on the dock side and draws
 * the text, turned for Left and Right docks. The painted rectangle is kept so that BeginEdit can
 * place a TextBox over it for in-place editing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A title: text with its font, colour and alignment, painted along one side (Dock) of the
	/// area it belongs to (chart, pane, axis or custom grid line). Titles docked left or right are
	/// painted turned a quarter.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Title : IPropertyManagerContainer, IRequiresAmbient, IRequiresFrameAmbient, IPersistable, IVisualHitTestElement, IDisposable
	{
		/// <summary>
		/// Slot numbers into the PropertyManager; each must match the position of its name in
		/// PropertyNames.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Text = 0;
			public const int Font = 1;
			public const int TextColor = 2;
			public const int Alignment = 3;
			public const int LineAlignment = 4;
			public const int Separation = 5;
			public const int Dock = 6;
			public const int RichText = 7;
		}

		private static readonly string[] PropertyNames = new string[] { "Text", "Font", "TextColor", "Alignment", "LineAlignment", "Separation", "Dock", "RichText" };

		/// <summary>
		/// Records for each property whether it was set or is dirty; this decides what Save writes
		/// and what ResolveNestedProperties snapshots.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private IFrameAmbient ambient;
		private string text;
		private Font font;
		/// <summary>
		/// Cache of the enlarged bold ambient font built by the Font getter while
		/// additionalFontSize is non-zero; the AdditionalFontSize setter clears it and Dispose
		/// disposes it.
		/// </summary>
		private Font scaledFont;
		private Color textColor = Color.Empty;
		private StringAlignment alignment = StringAlignment.Center;
		private StringAlignment lineAlignment = StringAlignment.Center;
		/// <summary>
		/// The values ResetAlignment and Load fall back to; owners change them through
		/// AlignmentDefault and LineAlignmentDefault.
		/// </summary>
		private StringAlignment alignmentDefault = StringAlignment.Center;
		private StringAlignment lineAlignmentDefault = StringAlignment.Center;
		/// <summary>
		/// -1 means unset, and EffectiveSeparation then uses defaultSeparation (2 here, 4 in
		/// TitleDockable).
		/// </summary>
		private int separation = -1;
		private int defaultSeparation = 2;
		private float additionalFontSize;
		private DockArea dock = DockArea.Top;
		private bool richText;
		/// <summary>
		/// While Option4 is set, a Dock change triggers a full layout repaint; see the Dock setter.
		/// </summary>
		private DisplayFlags flags = DisplayFlags.Option4;
		private object owner;
		/// <summary>
		/// The last rectangle Paint used; BeginEdit places its TextBox there, or at the top of the
		/// control while it is still empty.
		/// </summary>
		private Rectangle paintedBounds;
		/// <summary>
		/// The open in-place editor, non-null only between BeginEdit and EndEdit; while it is
		/// non-null, a second BeginEdit returns without opening another.
		/// </summary>
		private System.Windows.Forms.TextBox editor;

		public Title()
		{
		}

		public Title(string text)
		{
			// Recorded as set, so the title is saved with its text.
			this.text = propertyManager.Set(text, PropertyIndex.Text);
		}

		internal IFrameAmbient Ambient
		{
			get { return ambient; }
		}

		[NotifyParentProperty(true), DefaultValue(null), Localizable(true)]
		public string Text
		{
			get { return text; }
			set
			{
				// Text can change the title's size, so the whole layout is recalculated; colour
				// and alignment changes only invalidate.
				text = propertyManager.Set(value, PropertyIndex.Text);
				Repaint(RepaintFlags.RecalcLayoutFull);
			}
		}

		[NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				// An assigned font is used only if it was set and is not null; otherwise the
				// ambient font is used, or Control.DefaultFont while no ambient is attached.
				if (propertyManager.IsSet(PropertyIndex.Font) && font != null)
					return font;
				Font ambientFont = ambient == null ? System.Windows.Forms.Control.DefaultFont : ambient.AmbientFont;
				if (additionalFontSize == 0f || ambientFont == null)
					return ambientFont;
				// The cache is rebuilt only when the ambient family name differs, so a change of
				// ambient size or style alone reuses it; for example, an 8pt ambient with
				// additionalFontSize 4 gives a 12pt bold font.
				if (scaledFont == null || scaledFont.FontFamily.Name != ambientFont.FontFamily.Name)
					scaledFont = new Font(ambientFont.FontFamily, ambientFont.Size + additionalFontSize, ambientFont.Style | FontStyle.Bold);
				return scaledFont;
			}
			set
			{
				font = propertyManager.Set(value, PropertyIndex.Font);
				Repaint(RepaintFlags.RecalcLayoutFull);
			}
		}

		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, textColor, PropertyIndex.TextColor, ElementColor.TitlesFore); }
			set
			{
				textColor = propertyManager.Set(value, PropertyIndex.TextColor);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		[NotifyParentProperty(true)]
		public StringAlignment Alignment
		{
			get { return alignment; }
			set
			{
				alignment = propertyManager.Set(value, PropertyIndex.Alignment);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get { return lineAlignment; }
			set
			{
				lineAlignment = propertyManager.Set(value, PropertyIndex.LineAlignment);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Space around the text in pixels; -1 takes the owner's default.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(-1)]
		public int Separation
		{
			get { return separation; }
			set
			{
				separation = propertyManager.Set(value, PropertyIndex.Separation);
				Repaint(RepaintFlags.RecalcLayoutFull);
			}
		}

		[NotifyParentProperty(true), DefaultValue(DockArea.Top)]
		public DockArea Dock
		{
			get { return dock; }
			set
			{
				dock = propertyManager.Set(value, PropertyIndex.Dock);
				// An axis clears Option4 while it docks its title at layout (Axis.DockTitle): no repaint then.
				if ((flags & DisplayFlags.Option4) != 0)
					Repaint(RepaintFlags.RecalcLayoutFull);
			}
		}

		/// <summary>
		/// The text holds rich text markup; such titles are not edited in place.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool RichText
		{
			get { return richText; }
			set
			{
				richText = propertyManager.Set(value, PropertyIndex.RichText);
				Repaint(RepaintFlags.Invalidate);
			}
		}

		internal StringAlignment AlignmentDefault
		{
			get { return alignmentDefault; }
			set { alignmentDefault = value; }
		}

		internal StringAlignment LineAlignmentDefault
		{
			get { return lineAlignmentDefault; }
			set { lineAlignmentDefault = value; }
		}

		/// <summary>
		/// Points added to the ambient font size (and bold) while no font is set.
		/// </summary>
		internal float AdditionalFontSize
		{
			get { return additionalFontSize; }
			set
			{
				additionalFontSize = value;
				scaledFont = null;
			}
		}

		internal int DefaultSeparation
		{
			get { return defaultSeparation; }
			set { defaultSeparation = value; }
		}

		internal DisplayFlags Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		/// <summary>
		/// The axis, pane or grid line the title belongs to (null for chart titles).
		/// </summary>
		internal object Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Example: separation -1 with defaultSeparation 4 gives 4, while an explicit 0 stays 0.
		/// </summary>
		private int EffectiveSeparation
		{
			get { return separation >= 0 ? separation : defaultSeparation; }
		}

		private bool IsVertical
		{
			get { return dock == DockArea.Left || dock == DockArea.Right; }
		}

		public void ResetAlignment()
		{
			// Goes back to the owner's defaults, which may differ from Center, and clears the set
			// mark.
			alignment = propertyManager.Reset(PropertyIndex.Alignment, alignmentDefault);
			lineAlignment = propertyManager.Reset(PropertyIndex.LineAlignment, lineAlignmentDefault);
		}

		public void ResetSeparation()
		{
			separation = propertyManager.Reset(PropertyIndex.Separation, -1);
		}

		public override string ToString()
		{
			return text ?? string.Empty;
		}

		protected void Repaint(RepaintFlags repaintFlags)
		{
			// A full IAmbient receives the repaint flags; a frame-only ambient recalculates layout
			// whatever flags are given; without an ambient nothing happens.
			IAmbient full = ambient as IAmbient;
			if (full != null)
				full.Repaint(repaintFlags);
			else if (ambient != null)
				ambient.RecalcLayout();
		}

		/// <summary>
		/// Size of the text as laid out along the title (width along the dock side).
		/// </summary>
		internal Size GetSize(IGraphicsEx graphics, bool rotated)
		{
			if (string.IsNullOrEmpty(text) || graphics == null)
				return Size.Empty;
			// Rounded up to whole pixels; rotated swaps width and height, for titles docked Left
			// or Right.
			Size size = Size.Ceiling(graphics.MeasureString(text, Font, 0, false));
			return rotated ? new Size(size.Height, size.Width) : size;
		}

		/// <summary>
		/// Size of the first line of the text.
		/// </summary>
		internal Size GetSingleLineBounds(IGraphicsEx graphics, bool rotated)
		{
			if (string.IsNullOrEmpty(text) || graphics == null)
				return Size.Empty;
			string line = text;
			// Only the text before the first line feed is measured, and a trailing carriage return
			// is removed so that CRLF text measures like LF text.
			int newLine = line.IndexOf('\n');
			if (newLine >= 0)
				line = line.Substring(0, newLine).TrimEnd('\r');
			Size size = Size.Ceiling(graphics.MeasureString(line, Font, 0, false));
			return rotated ? new Size(size.Height, size.Width) : size;
		}

		/// <summary>
		/// The thickness the title takes across its dock side: text height plus separation on both
		/// sides; 0 without text.
		/// </summary>
		internal int GetThickness(IGraphicsEx graphics)
		{
			Size size = GetSize(graphics, false);
			if (size.IsEmpty)
				return 0;
			// Example: text 14 pixels high with an effective separation of 4 gives 14 + 2 * 4 =
			// 22.
			return size.Height + 2 * EffectiveSeparation;
		}

		/// <summary>
		/// Paints the title. With margin rectangles the title goes into the strip of its dock side
		/// (at the offset found while measuring); without them into bounds. fillBounds uses bounds
		/// whole instead of the strip a text of this height needs.
		/// </summary>
		internal void Paint(SeriesPainter painter, Rectangle[] margins, ref Rectangle bounds, bool fillBounds, HighlightState state)
		{
			if (string.IsNullOrEmpty(text))
				return;
			// The thickness sizes the strip both for margin docking and for AlignStrip; with
			// fillBounds and no margins it is not used.
			int thickness = GetThickness(painter.m_gx);
			Rectangle r = bounds;
			if (margins != null)
				r = GetDockedBounds(margins, thickness);
			else if (!fillBounds)
				r = AlignStrip(bounds, thickness);
			// The rectangle is written back through bounds, so the caller learns where the title
			// went.
			bounds = r;
			paintedBounds = r;
			// During hit testing the whole strip is drawn as a solid rectangle in place of the
			// text, so any point inside it belongs to the title, not only the glyphs.
			if (painter.m_hitTesting)
			{
				painter.m_gx.PaintRectangle(Brushes.Black, null, r);
				return;
			}
			// Left turns the text 270 degrees and Right 90; the value is in tenths of a degree,
			// and PaintText divides it by 10.
			int rotation = dock == DockArea.Left ? 2700 : (dock == DockArea.Right ? 900 : 0);
			PaintText(painter.m_gx, r, rotation, state);
		}

		/// <summary>
		/// Paints the text inside bounds turned by rotation (tenths of a degree).
		/// </summary>
		internal void Paint(SeriesPainter painter, ref Rectangle bounds, int rotation, HighlightState state)
		{
			if (string.IsNullOrEmpty(text))
				return;
			paintedBounds = bounds;
			if (painter.m_hitTesting)
			{
				painter.m_gx.PaintRectangle(Brushes.Black, null, bounds);
				return;
			}
			PaintText(painter.m_gx, bounds, rotation, state);
		}

		private void PaintText(IGraphicsEx graphics, Rectangle r, int rotation, HighlightState state)
		{
			Color color = TextColor;
			// Dimmed keeps the colour but cuts its alpha to a third with integer division, so 255
			// becomes 85.
			if (state == HighlightState.Dimmed)
				color = Color.FromArgb(color.A / 3, color);
			using (Brush brush = new SolidBrush(color))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = alignment;
				format.LineAlignment = lineAlignment;
				if (rotation == 0)
				{
					graphics.DrawString(text, Font, brush, r, format);
				}
				else
				{
					// Lays the text out in a rectangle with width and height swapped and centred
					// on r, so that once turned it covers r; r = (0,0,20,100) gives
					// (-40,40,100,20), and both are centred on (10,50).
					RectangleF turned = new RectangleF(r.X + (r.Width - r.Height) / 2f, r.Y + (r.Height - r.Width) / 2f, r.Height, r.Width);
					graphics.DrawStringAngle(text, Font, brush, turned, format, rotation / 10f);
				}
			}
		}

		/// <summary>
		/// The strip beside the inner (plot) area on the dock side that this title takes, as far
		/// out from the inner area as the margin measured before it.
		/// </summary>
		private Rectangle GetDockedBounds(Rectangle[] margins, int thickness)
		{
			// The strip lies outside the inner area, and its offset is the margin that titles
			// measured earlier had already taken on the same side.
			Rectangle inner = margins[ChartRectangles.InnerArea];
			int offset = DockOffset;
			switch (dock)
			{
				case DockArea.Left:
					// Example: inner left 100, offset 10 and thickness 22 give a strip from x 68
					// to 90.
					return new Rectangle(inner.Left - offset - thickness, inner.Top, thickness, inner.Height);
				case DockArea.Right:
					return new Rectangle(inner.Right + offset, inner.Top, thickness, inner.Height);
				case DockArea.Bottom:
					return new Rectangle(inner.Left, inner.Bottom + offset, inner.Width, thickness);
				default:
					// Top, and any other dock value, fall through to here.
					return new Rectangle(inner.Left, inner.Top - offset - thickness, inner.Width, thickness);
			}
		}

		/// <summary>
		/// A strip of the given thickness along the dock side of bounds.
		/// </summary>
		private Rectangle AlignStrip(Rectangle bounds, int thickness)
		{
			switch (dock)
			{
				case DockArea.Left:
					// The thickness is capped by the size of bounds, so the strip never extends
					// beyond the rectangle it was given.
					return new Rectangle(bounds.Left, bounds.Top, Math.Min(thickness, bounds.Width), bounds.Height);
				case DockArea.Right:
					return new Rectangle(bounds.Right - Math.Min(thickness, bounds.Width), bounds.Top, Math.Min(thickness, bounds.Width), bounds.Height);
				case DockArea.Bottom:
					return new Rectangle(bounds.Left, bounds.Bottom - Math.Min(thickness, bounds.Height), bounds.Width, Math.Min(thickness, bounds.Height));
				default:
					return new Rectangle(bounds.Left, bounds.Top, bounds.Width, Math.Min(thickness, bounds.Height));
			}
		}

		/// <summary>
		/// Space between the inner area and this title on its dock side, found while measuring.
		/// </summary>
		internal int DockOffset { get; set; }

		/// <summary>
		/// Edits the text in place over the title, in the chart it belongs to; Enter or leaving the
		/// box keeps the new text, Escape drops it.
		/// </summary>
		public void BeginEdit()
		{
			// Editing needs a WinForms control from the ambient; rich text titles and an edit that
			// is already open are refused.
			System.Windows.Forms.Control control = ambient == null ? null : ambient.Control as System.Windows.Forms.Control;
			if (control == null || richText || editor != null)
				return;
			// Before the first paint, the box spans the control's width at the top and is one font
			// height plus 4 pixels tall.
			Rectangle r = paintedBounds.IsEmpty ? new Rectangle(0, 0, control.Width, Font.Height + 4) : paintedBounds;
			editor = new System.Windows.Forms.TextBox();
			editor.Text = text ?? string.Empty;
			editor.Font = Font;
			editor.TextAlign = alignment == StringAlignment.Near ? System.Windows.Forms.HorizontalAlignment.Left : (alignment == StringAlignment.Far ? System.Windows.Forms.HorizontalAlignment.Right : System.Windows.Forms.HorizontalAlignment.Center);
			// At least 40 pixels wide and at least as tall as the TextBox needs.
			editor.Bounds = new Rectangle(r.X, r.Y, Math.Max(r.Width, 40), Math.Max(r.Height, editor.PreferredHeight));
			editor.KeyDown += delegate(object sender, System.Windows.Forms.KeyEventArgs e)
			{
				if (e.KeyCode == System.Windows.Forms.Keys.Enter)
					EndEdit(true);
				else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
					EndEdit(false);
			};
			// Leaving the box keeps the text, just as Enter does.
			editor.Leave += delegate { EndEdit(true); };
			control.Controls.Add(editor);
			editor.Focus();
			editor.SelectAll();
		}

		private void EndEdit(bool keep)
		{
			System.Windows.Forms.TextBox box = editor;
			if (box == null)
				return;
			// Cleared first so that any later call, such as a Leave raised while the box is being
			// removed, returns at once.
			editor = null;
			// Goes through the Text setter, so the new text is marked as set and the layout is
			// recalculated.
			if (keep)
				Text = box.Text;
			if (box.Parent != null)
				box.Parent.Controls.Remove(box);
			box.Dispose();
		}

		public void Dispose()
		{
			// Closes an open editor without keeping its text; only the cached scaled font is
			// disposed, and a font assigned through Font is left alone.
			EndEdit(false);
			if (scaledFont != null)
			{
				scaledFont.Dispose();
				scaledFont = null;
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			// Both kinds of ambient share one field; Repaint checks at run time which kind it
			// holds.
			this.ambient = ambient;
		}

		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
		{
			this.ambient = ambient;
		}

		#region IVisualHitTestElement

		HitType IHitTestElement.HitType
		{
			get { return HitType.Title; }
		}

		object IHitTestElement.Context
		{
			// Hits report the owning axis, pane or grid line when there is one, otherwise the
			// title itself.
			get { return owner ?? this; }
		}

		string IHotSpot.ID
		{
			get { return "T"; }
		}

		string IHotSpot.Title
		{
			get { return text; }
		}

		ILink IHotSpot.Link
		{
			get { return null; }
		}

		Color IVisualHitTestElement.BackColor
		{
			get { return Color.Empty; }
		}

		Color IVisualHitTestElement.ForeColor
		{
			get { return TextColor; }
		}

		Font IVisualHitTestElement.Font
		{
			get { return Font; }
		}

		#endregion

		#region Persistence

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			// Font and colour are written only when the writer's contents include them; the other
			// properties depend only on ShouldSerialize.
			FileContents contents = (FileContents)writer.FileContents;
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Text)) writer.Write("Text", text);
			if ((contents & FileContents.Fonts) != 0 && propertyManager.ShouldSerialize(writer, PropertyIndex.Font)) writer.Write("Font", font);
			if ((contents & FileContents.ColorsAndStyles) != 0 && propertyManager.ShouldSerialize(writer, PropertyIndex.TextColor)) writer.Write("TextColor", textColor);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Alignment)) writer.WriteEnum("Alignment", (ulong)alignment, typeof(StringAlignment));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.LineAlignment)) writer.WriteEnum("LineAlignment", (ulong)lineAlignment, typeof(StringAlignment));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Separation)) writer.Write("Separation", separation);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Dock)) writer.WriteEnum("Dock", (ulong)dock, typeof(DockArea));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.RichText)) writer.Write("RichText", richText);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			FileContents contents = (FileContents)reader.FileContents;
			// When bit 0 of the reader's style is clear, a property missing from the stream is
			// reset to its default; when it is set, the current value is kept.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			string s = text;
			// Read fills s and reports whether the entry was found; the text is replaced only in
			// that case.
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Text) && reader.Read("Text", ref s))
				text = propertyManager.Set(s, PropertyIndex.Text);
			else if (resetMissing)
				text = propertyManager.Reset<string>(PropertyIndex.Text, null);
			if ((contents & FileContents.Fonts) != 0)
			{
				Font f = font;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.Font) && reader.Read("Font", ref f))
					font = propertyManager.Set(f, PropertyIndex.Font);
				else if (resetMissing)
					font = propertyManager.Reset<Font>(PropertyIndex.Font, null);
			}
			if ((contents & FileContents.ColorsAndStyles) != 0)
			{
				Color c = textColor;
				if (propertyManager.ShouldSerialize(reader, PropertyIndex.TextColor) && reader.Read("TextColor", ref c))
					textColor = propertyManager.Set(c, PropertyIndex.TextColor);
				else if (resetMissing)
					textColor = propertyManager.Reset(PropertyIndex.TextColor, Color.Empty);
			}
			// Alignments fall back to the owner's defaults and Dock falls back to Top when they
			// are reset.
			alignment = (StringAlignment)ReadEnum(reader, "Alignment", PropertyIndex.Alignment, typeof(StringAlignment), (ulong)alignment, (ulong)alignmentDefault, resetMissing);
			lineAlignment = (StringAlignment)ReadEnum(reader, "LineAlignment", PropertyIndex.LineAlignment, typeof(StringAlignment), (ulong)lineAlignment, (ulong)lineAlignmentDefault, resetMissing);
			int sep = separation;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Separation) && reader.Read("Separation", ref sep))
				separation = propertyManager.Set(sep, PropertyIndex.Separation);
			else if (resetMissing)
				ResetSeparation();
			dock = (DockArea)ReadEnum(reader, "Dock", PropertyIndex.Dock, typeof(DockArea), (ulong)dock, (ulong)DockArea.Top, resetMissing);
			bool rich = richText;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.RichText) && reader.Read("RichText", ref rich))
				richText = propertyManager.Set(rich, PropertyIndex.RichText);
			else if (resetMissing)
				richText = propertyManager.Reset(PropertyIndex.RichText, false);
		}

		/// <summary>
		/// Returns the value read and marks it as set when it is found; when it is missing and
		/// resetMissing is true, clears the mark and returns the default; otherwise returns current
		/// unchanged.
		/// </summary>
		private ulong ReadEnum(IPersistReader reader, string name, int index, Type type, ulong current, ulong defaultValue, bool resetMissing)
		{
			bool found = false;
			ulong value = current;
			if (propertyManager.ShouldSerialize(reader, index))
				value = reader.ReadEnum(name, type, out found);
			if (found)
			{
				propertyManager.Set(index);
				return value;
			}
			if (resetMissing)
			{
				propertyManager.Reset(index);
				return defaultValue;
			}
			return current;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Writes the set and dirty state at the given level and index; RestorePropertyManagers
			// reads it back from the same position.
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

		#endregion
	}
}
