/*
 * Holds the settings shared by axis sections: a text color, a Grids object and a Link that is
 * created on first use. A PropertyManager tracks all three by slot: 0 is Grids, 1 is Link and 2 is
 * TextColor, following the order of the static name array. Save and Load write and read these
 * slots through the persist writer and reader, while the ResolveNestedProperties,
 * RestorePropertyManagers and dirty methods walk the same slots plus the nested Grids and Link
 * managers. The ambient supplies the fallback color, palette lookups and repaints, and SetAmbient
 * passes a new ambient on to the grids and to the link. Each explicit interface member forwards to
 * a protected virtual method, so subclasses extend behavior by overriding those.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	public abstract class AxisSectionBase : MarshalByRefObject, IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// These values match the literal indexes passed to the property manager: 0 for Grids, 1
		/// for Link and 2 for TextColor.
		/// </summary>
		private static class IndexSlots
		{
			public const int First = 0;

			public const int Second = 1;

			public const int Third = 2;
		}

		private static readonly string[] m_serializableProperties;

		/// <summary>
		/// The static constructor runs before any instance initializer, so the name array is
		/// already filled when this manager is built.
		/// </summary>
		private PropertyManager m_pm = new PropertyManager(m_serializableProperties, new int[0]);

		private IAmbient m_ambient;

		private Color m_textColor;

		private Grids m_grids;

		private Link m_link;

		internal IAmbient Ambient => m_ambient;

		[NotifyParentProperty(true)]
		[XmlDescription("AxisSectionBase.TextColor")]
		public Color TextColor
		{
			get
			{
				// When slot 2 has not been set, the stored value is Color.Empty, and
				// AmbientUtils.GetColor resolves the color from the ambient using the AxisLabels
				// element.
				return AmbientUtils.GetColor(m_pm, m_ambient, m_textColor, 2, ElementColor.AxisLabels);
			}
			set
			{
				m_textColor = m_pm.Set(value, 2);
				InvalidateCommandButtons();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[XmlDescription("AxisSectionBase.Grid")]
		public Grids Grids => m_grids;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Link Link
		{
			get
			{
				// Before an ambient is set, the cast of a null ambient gives a null link host;
				// SetAmbient later calls Init on a link that already exists.
				if (m_link == null)
				{
					m_link = new Link(this as IHotSpot, (ILinkHost)m_ambient);
				}
				return m_link;
			}
		}

		private PropertyManager.ContainerCollection NestedPropertyManagers
		{
			get
			{
				// A new collection is built on every access, with Grids at position 0 and Link at
				// 1; m_link is still null here if Link was never read.
				PropertyManager.ContainerCollection containerCollection = new PropertyManager.ContainerCollection(2);
				containerCollection.Add(m_grids, 0);
				containerCollection.Add(m_link, 1);
				return containerCollection;
			}
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This manager's state is written first, and the nested managers follow at level + 1
			// starting from index 0; RestorePropertyManagers reads them back in the same order.
			m_pm.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = (isAnyPropertyDirty = false);
			NestedPropertyManagers.ResolveNestedProperties(ref m_pm, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			m_pm.RestoreFromState(savedPropertyManagers, level, index);
			NestedPropertyManagers.RestorePropertyManagers(ref m_pm, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		protected virtual void ResetDirty()
		{
			NestedPropertyManagers.ResetDirty(ref m_pm);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			NestedPropertyManagers.MakeSetDirty(ref m_pm);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			m_pm.Save(writer);
			FileContents fileContents = (FileContents)writer.FileContents;
			// Grids and Link are written only when the manager reports their slot as needing
			// serialization.
			if (m_pm.ShouldSerialize(writer, 0))
			{
				writer.WriteObject("Grids", m_grids, typeof(Grids));
			}
			if (m_pm.ShouldSerialize(writer, 1))
			{
				writer.WriteObject("Link", m_link, typeof(Link));
			}
			// TextColor also needs the ColorsAndStyles flag in the writer's file contents.
			if ((fileContents & FileContents.ColorsAndStyles) != 0 && m_pm.ShouldSerialize(writer, 2))
			{
				writer.Write("TextColor", m_textColor);
			}
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			m_pm.Load(reader);
			// Unless the reader style asks to keep old values, any property that is not found in
			// the stream is reset to its default.
			bool flag = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			FileContents fileContents = (FileContents)reader.FileContents;
			// This flag records whether the current property was read, and it is set back to false
			// before each property so an earlier hit cannot block a later reset.
			bool flag2 = false;
			if (m_pm.ShouldSerialize(reader, 0))
			{
				Grids grids = (Grids)reader.ReadObject("Grids", m_grids, typeof(Grids), out flag2);
				if (flag2)
				{
					m_grids = m_pm.Set(grids, 0);
				}
			}
			if (flag && !flag2)
			{
				m_grids = m_pm.Reset<Grids>(0, null);
			}
			flag2 = false;
			if (m_pm.ShouldSerialize(reader, 1))
			{
				Link link = (Link)reader.ReadObject("Link", m_link, typeof(Link), out flag2);
				if (flag2)
				{
					m_link = m_pm.Set(link, 1);
				}
			}
			if (flag && !flag2)
			{
				m_link = m_pm.Reset<Link>(1, null);
			}
			// Without ColorsAndStyles, TextColor is neither read nor reset, even when old values
			// are not kept.
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				flag2 = false;
				if (m_pm.ShouldSerialize(reader, 2))
				{
					Color color = default(Color);
					flag2 = reader.Read("TextColor", ref color);
					if (flag2)
					{
						m_textColor = m_pm.Set(color, 2);
					}
				}
				if (flag && !flag2)
				{
					ResetTextColor();
				}
			}
			// Resetting slot 0 can leave m_grids null, and EnsureGrids then replaces it with a
			// Grids built without an ambient.
			EnsureGrids(reader);
		}

		private bool ShouldSerializeTextColor()
		{
			return m_pm.IsSet(2);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetTextColor()
		{
			// Resetting to Color.Empty sends the getter back to the ambient's AxisLabels color.
			m_textColor = m_pm.Reset(2, Color.Empty);
			InvalidateCommandButtons();
		}

		internal AxisSectionBase()
			: this(null)
		{
		}

		internal AxisSectionBase(IAmbient ambient)
		{
			m_ambient = ambient;
			m_grids = new Grids(ambient);
			m_textColor = Color.Empty;
		}

		protected virtual void SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
			AmbientUtils.SetAmbient(m_grids, Ambient);
			if (m_link != null)
			{
				m_link.Init(this as IHotSpot, (ILinkHost)m_ambient);
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		private void InvalidateCommandButtons()
		{
			// The ambient must implement IDisplayAmbient, or this cast throws.
			if (m_ambient != null)
			{
				((IDisplayAmbient)m_ambient).Repaint();
			}
		}

		protected void Repaint(RepaintFlags flags)
		{
			if (m_ambient != null)
			{
				m_ambient.Repaint(flags);
			}
		}

		private void EnsureGrids(IPersistReader reader)
		{
			if (m_grids == null)
			{
				m_grids = new Grids();
			}
		}

		protected void OnCommandEvent(object sender, CommandsEventArgs command)
		{
			// The current alpha is kept and the RGB comes from the palette entry nID2, so a color
			// with alpha 128 stays at 128 after the change.
			if ((CommandId)command.nID == CommandId.TextColor)
			{
				Color textColor = TextColor;
				TextColor = Color.FromArgb(textColor.A, Ambient.GetPaletteColor(command.nID2));
				return;
			}
			// Any command other than TextColor or AxisGrid sets bContinue and returns without
			// changing anything.
			if ((CommandId)command.nID != CommandId.AxisGrid)
			{
				command.bContinue = true;
				return;
			}
			Grids.Major.Visible = !Grids.Major.Visible;
		}

		static AxisSectionBase()
		{
			// The order of these names sets the slot indexes that the rest of the class uses.
			m_serializableProperties = new string[3] { "Grids", "Link", "TextColor" };
		}
	}
}
