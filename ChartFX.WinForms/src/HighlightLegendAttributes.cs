using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Highlighting settings of a docked bar that shows chart items (the legend box; the data
	/// grid derives from it): it reports the mouse over the bar to the chart's highlight manager
	/// and passes the manager's highlight changes back to the bar (its Target).
	/// </summary>
	public class HighlightLegendAttributes : PersistableSettings
	{
		private const int EnabledIndex = 0;

		private IHighlightListener target;
		private Control control;
		private IHighlightManager subscribed;
		private bool visible = true;

		internal HighlightLegendAttributes(IHighlightListener target)
			: this(target, new string[] { "Enabled" }, new Type[] { typeof(bool) }, new object[] { true })
		{
		}

		internal HighlightLegendAttributes(IHighlightListener target, string[] names, Type[] types, object[] defaults)
			: base(names, types, defaults)
		{
			this.target = target;
		}

		/// <summary>Gets or sets whether the bar takes part in highlighting.</summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get { return GetValue<bool>(EnabledIndex); }
			set { SetValue(EnabledIndex, value, RepaintFlags.None); }
		}

		/// <summary>The chart's highlight manager.</summary>
		internal IHighlightManager HighlightManager
		{
			get { return Ambient == null ? null : Ambient.HighlightManager; }
		}

		/// <summary>The bar notified of highlight changes.</summary>
		internal IHighlightListener Target
		{
			get { return target; }
			set { target = value; }
		}

		/// <summary>The control the bar paints in.</summary>
		internal Control Control
		{
			get { return control; }
			set { control = value; }
		}

		private bool Active
		{
			get { return Enabled && visible && HighlightManager != null && HighlightManager.Enabled; }
		}

		internal override void SetAmbient(IAmbient ambient)
		{
			Unsubscribe();
			base.SetAmbient(ambient);
			Subscribe();
		}

		private void Subscribe()
		{
			IHighlightManager manager = HighlightManager;
			if (manager == null || manager == subscribed || !visible)
				return;
			Unsubscribe();
			manager.Highlighted += OnHighlighted;
			subscribed = manager;
		}

		private void Unsubscribe()
		{
			if (subscribed != null)
			{
				subscribed.Highlighted -= OnHighlighted;
				subscribed = null;
			}
		}

		private void OnHighlighted(object sender, HighlightEventArgs e)
		{
			if (target != null && Enabled && visible)
				target.OnHighlight(sender, e);
		}

		/// <summary>The bar was shown or hidden: a hidden bar follows no highlight.</summary>
		internal void SetVisible(bool visible)
		{
			this.visible = visible;
			if (visible)
				Subscribe();
			else
				Unsubscribe();
		}

		/// <summary>Repaints the bar after a highlight change that affects everything.</summary>
		internal void InvalidateHighlight(HighlightModes mode)
		{
			if (Ambient != null)
				Ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.InvalidateFrame);
		}

		internal void OnMouseMove(MouseEventArgs e, IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseMove(e.Location, source);
		}

		internal void OnMouseUp(MouseEventArgs e, IHighlightSource source)
		{
		}

		/// <summary>The mouse entered the bar.</summary>
		internal void SetHighlightFigure(IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseEnter(source);
		}

		/// <summary>The mouse left the bar.</summary>
		internal void UpdateHighlightFigure(IHighlightSource source)
		{
			if (HighlightManager != null)
				HighlightManager.OnMouseLeave(source);
		}

		/// <summary>Keeps (positive) or releases (negative) the current highlight.</summary>
		internal int Lock(int increment)
		{
			return HighlightManager == null ? 0 : HighlightManager.Lock(increment);
		}
	}
}
