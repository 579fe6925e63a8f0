using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Collects the point labels of a paint pass and paints them at its end; with AutoArrange a
	/// label that would overlap one painted before it is moved up (or down) until it is free.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointLabelOrganizer : IPersistable, IPropertyManagerContainer, IRequiresAmbient
	{
		private struct PendingLabel
		{
			public string Text;
			public Point Location;
			public AttributesBase Attributes;
			public StringAlignment Alignment;
			public StringAlignment LineAlignment;
		}

		private static readonly string[] PropertyNames = new string[] { "Enabled" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private IAmbient ambient;
		private bool enabled;
		private int suspended;
		private readonly List<PendingLabel> pending = new List<PendingLabel>();

		/// <summary>
		/// Labels are collected and arranged so that they do not overlap.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = propertyManager.Set(value, 0);
				if (ambient != null)
					ambient.Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Labels are being moved apart (enabled and not suspended while the user drags a point).
		/// </summary>
		internal bool AutoArrange
		{
			get { return enabled && suspended == 0; }
			set
			{
				Enabled = value;
				if (value)
					suspended = 0;
			}
		}

		/// <summary>
		/// Starts collecting the labels of a paint pass.
		/// </summary>
		internal void BeginPass()
		{
			pending.Clear();
		}

		/// <summary>
		/// Ends the paint pass, dropping what was not painted.
		/// </summary>
		internal void EndPass()
		{
			pending.Clear();
		}

		/// <summary>
		/// Stops arranging while the user drags a point.
		/// </summary>
		internal void Suspend()
		{
			suspended++;
		}

		/// <summary>
		/// Arranges again after a drag.
		/// </summary>
		internal void Resume()
		{
			if (suspended > 0)
				suspended--;
		}

		/// <summary>
		/// Keeps a label to paint at the end of the pass.
		/// </summary>
		internal void AddLabel(string text, Point location, AttributesBase attributes, StringAlignment alignment, StringAlignment lineAlignment)
		{
			PendingLabel label;
			label.Text = text;
			label.Location = location;
			label.Attributes = attributes.Clone();
			label.Alignment = alignment;
			label.LineAlignment = lineAlignment;
			pending.Add(label);
		}

		/// <summary>
		/// Paints the labels kept so far, moving each one clear of those painted before it.
		/// </summary>
		internal void PaintLabels(SeriesPainter painter, bool connected)
		{
			IGraphicsEx graphics = painter.m_gx;
			List<Rectangle> placed = new List<Rectangle>();
			foreach (PendingLabel label in pending)
			{
				Font font = label.Attributes.pointLabels.font ?? ((IDisplayAmbient)painter.m_lo).AmbientFont;
				using (DrawText drawText = new DrawText(label.Attributes.pointLabels.textColor, label.Alignment, label.LineAlignment))
				{
					Point location = label.Location;
					Rectangle bounds;
					drawText.GetTextBounds(graphics, font, label.Text, location, out bounds);
					if (AutoArrange)
					{
						int step = bounds.Height + 1;
						for (int tries = 0; tries < 20 && Overlaps(bounds, placed); tries++)
						{
							int offset = (tries / 2 + 1) * step * ((tries & 1) == 0 ? -1 : 1);
							Rectangle moved = bounds;
							moved.Offset(0, offset);
							if (!Overlaps(moved, placed))
							{
								location.Y += offset;
								bounds = moved;
								break;
							}
						}
					}
					placed.Add(bounds);
					drawText.DrawString(graphics, font, label.Text, location);
				}
			}
			pending.Clear();
		}

		private static bool Overlaps(Rectangle bounds, List<Rectangle> placed)
		{
			foreach (Rectangle r in placed)
			{
				if (r.IntersectsWith(bounds))
					return true;
			}
			return false;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Enabled", enabled);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool value = false;
			if (propertyManager.ShouldSerialize(reader, 0) && reader.Read("Enabled", ref value))
				enabled = propertyManager.Set(value, 0);
			else
				enabled = propertyManager.Reset(0, false);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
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
