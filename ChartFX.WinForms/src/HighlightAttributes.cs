using System;
using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Highlighting of the chart: when enabled, the item under the mouse (a series, a point, a
	/// legend item, a data grid cell, an axis section, ...) is highlighted in the chart and in
	/// every part showing it, and, with Dimmed, everything else fades. The object is the chart's
	/// highlight manager: the chart parts report the mouse to it through IHighlightSource, and the
	/// painters ask it the state of each item.
	/// </summary>
	public class HighlightAttributes : PersistableSettings, IHighlightManager
	{
		private const int EnabledIndex = 0;
		private const int DimmedIndex = 1;
		private const int SpeedIndex = 2;
		private const int IgnorePointAttributesIndex = 3;
		private const int AttributesIndex = 4;

		private IHighlightResolver resolver;
		private IHighlightSource currentSource;
		private IHighlightSource ignoredSource;
		private int lockCount;
		private HighlightEventHandler highlighted;

		internal HighlightAttributes(IAmbient ambient)
			: base(new string[] { "Enabled", "Dimmed", "Speed", "IgnorePointAttributes", "PointAttributes" },
				new Type[] { typeof(bool), typeof(bool), typeof(HighlightSpeed), typeof(bool), typeof(PointAttributes) },
				new object[] { true, true, HighlightSpeed.Fast, false, null })
		{
			SetAmbient(ambient);
		}

		/// <summary>Gets or sets whether items under the mouse are highlighted.</summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get { return GetValue<bool>(EnabledIndex); }
			set
			{
				SetValue(EnabledIndex, value, RepaintFlags.None);
				if (!value)
					ClearHighlight(this);
			}
		}

		/// <summary>Gets or sets whether the items not highlighted are dimmed.</summary>
		[DefaultValue(true)]
		public bool Dimmed
		{
			get { return GetValue<bool>(DimmedIndex); }
			set { SetValue(DimmedIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets how soon the highlight follows the mouse.</summary>
		[DefaultValue(HighlightSpeed.Fast)]
		public HighlightSpeed Speed
		{
			get { return GetValue<HighlightSpeed>(SpeedIndex); }
			set { SetValue(SpeedIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets whether the per-point attributes are ignored while an item is
		/// highlighted.</summary>
		[DefaultValue(false)]
		public bool IgnorePointAttributes
		{
			get { return GetValue<bool>(IgnorePointAttributesIndex); }
			set { SetValue(IgnorePointAttributesIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets the attributes a highlighted item is drawn with (colour, border, ...).</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PointAttributes PointAttributes
		{
			get
			{
				PointAttributes attributes = GetValue<PointAttributes>(AttributesIndex);
				if (attributes == null)
				{
					attributes = new PointAttributes();
					if (Ambient != null)
						((IRequiresAmbient)attributes).SetAmbient(Ambient);
					SetValue(AttributesIndex, attributes, RepaintFlags.None);
				}
				return attributes;
			}
		}

		/// <summary>Highlights what the object describes (for example a series) as if the mouse
		/// were over it; with locked the highlight stays until Clear.</summary>
		internal void Highlight(IHighlightObject highlightObject, bool locked)
		{
			((IHighlightManager)this).ShowHighlightedObject(highlightObject, locked);
		}

		/// <summary>Removes any highlight.</summary>
		public void Clear()
		{
			lockCount = 0;
			ClearHighlight(this);
		}

		/// <summary>The item currently highlighted, as the resolver the parts ask.</summary>
		internal IHighlightResolver Current
		{
			get { return resolver; }
		}

		private Chart Chart
		{
			get { return Ambient as Chart; }
		}

		private void SetResolver(object sender, IHighlightResolver newResolver, HighlightModes extra)
		{
			if (newResolver == resolver)
				return;
			resolver = newResolver;
			HighlightModes mode = Mode | extra;
			if (highlighted != null)
			{
				HighlightEventArgs args = new HighlightEventArgs(mode);
				args.Resolver = newResolver;
				highlighted(sender, args);
			}
			if (Ambient != null)
				Ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame);
		}

		private void ClearHighlight(object sender)
		{
			currentSource = null;
			SetResolver(sender, null, HighlightModes.None);
		}

		#region IHighlightManager

		bool IHighlightManager.Enabled
		{
			get { return Enabled; }
		}

		/// <summary>
		/// None while nothing is highlighted; On (plus Dimmed when dimming) while an item is.
		/// </summary>
		public HighlightModes Mode
		{
			get
			{
				if (resolver == null || !Enabled)
					return HighlightModes.None;
				return Dimmed ? HighlightModes.On | HighlightModes.Dimmed : HighlightModes.On;
			}
		}

		void IHighlightManager.OnMouseMove(Point location, IHighlightSource source)
		{
			if (!Enabled || lockCount > 0 || source == null || source == ignoredSource || Chart == null)
				return;
			HighlightEventArgs args = new HighlightEventArgs(HighlightModes.On);
			if (source.IsHighlight(Chart, location, args) && args.Resolver != null)
			{
				currentSource = source;
				if (!SameItem(args.Resolver))
					SetResolver(source, args.Resolver, HighlightModes.None);
			}
			else if (currentSource == source || currentSource == null)
			{
				ClearHighlight(source);
			}
		}

		/// <summary>
		/// Two resolvers describe the same item when they answer alike for the series and points
		/// of the chart (so moving within one item does not repaint).
		/// </summary>
		private bool SameItem(IHighlightResolver other)
		{
			if (resolver == null || other == null || resolver.GetType() != other.GetType())
				return false;
			return resolver.Equals(other);
		}

		void IHighlightManager.OnMouseLeave(IHighlightSource source)
		{
			if (ignoredSource == source)
				ignoredSource = null;
			if (lockCount > 0)
				return;
			if (currentSource == source || currentSource == null)
				ClearHighlight(source);
		}

		void IHighlightManager.OnMouseEnter(IHighlightSource source)
		{
		}

		void IHighlightManager.HighlightItem(object sender, HighlightEventArgs args)
		{
			if (!Enabled)
				return;
			if (args.Locked)
				lockCount++;
			SetResolver(sender, args.Resolver, HighlightModes.None);
		}

		void IHighlightManager.Ignore(IHighlightSource source)
		{
			ignoredSource = source;
			if (currentSource == source)
				ClearHighlight(source);
		}

		void IHighlightManager.ClearHighlight(object sender)
		{
			ClearHighlight(sender);
		}

		int IHighlightManager.Lock(int increment)
		{
			lockCount = Math.Max(0, lockCount + increment);
			return lockCount;
		}

		void IHighlightManager.ApplyHighlight(AttributesBase result)
		{
			PointAttributes attributes = GetValue<PointAttributes>(AttributesIndex);
			if (attributes != null)
				attributes.Apply(result);
		}

		IHitTestElement IHighlightManager.GetHitTestElement(HighlightEventArgs args)
		{
			return null;
		}

		void IHighlightManager.GenerateEvent(HighlightEvent highlightEvent, IHitTestElement uiObject)
		{
			// URL status events need a browser host; the WinForms chart shows none.
		}

		event HighlightEventHandler IHighlightManager.Highlighted
		{
			add { highlighted += value; }
			remove { highlighted -= value; }
		}

		HighlightState IHighlightManager.GetState(HighlightType itemType, object item)
		{
			if (resolver == null)
				return HighlightState.Normal;
			return resolver.GetState(itemType, item);
		}

		Highlightable IHighlightManager.CanHighlight(HighlightType itemType, object item)
		{
			if (resolver == null)
				return Highlightable.No;
			return resolver.CanHighlight(itemType, item);
		}

		IHighlightResolver IHighlightManager.Resolver
		{
			get { return resolver; }
		}

		void IHighlightManager.ShowHighlightedObject(IHighlightObject highlightObject, bool locked)
		{
			if (highlightObject == null || Chart == null)
			{
				lockCount = 0;
				ClearHighlight(this);
				return;
			}
			HighlightEventArgs args = new HighlightEventArgs(HighlightModes.On);
			args.Locked = locked;
			if (highlightObject.IsHighlight(Chart, null, args) && args.Resolver != null)
			{
				if (locked)
					lockCount++;
				SetResolver(this, args.Resolver, HighlightModes.None);
			}
		}

		#endregion
	}
}
