/*
 * AdornmentBase installs an adornment as the chart frame's background and later puts the previous
 * background back. Attach saves the frame's current background, replaces it with this object, and
 * calls the OnAttaching hook before the swap and OnAttached after it. Detach calls OnDetaching and
 * then restores the saved background through the chart. Through the IAdornment interface, only the
 * full Draw overload does work: it goes to the abstract DrawItem. Layout, offset, flags and color
 * members do nothing or return neutral values, and disposal calls the abstract ReleaseResources.
 */
namespace ChartFX.WinForms {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	using ChartFX.WinForms.Adornments.Internal;
	using ChartFX.WinForms.Internal;

	internal abstract class AdornmentBase : IAdornment {
		#region Methods

		public AdornmentBase(Chart chart) {
			this.chart = chart;
			this.ambient = chart;
			this.frame = this.chart.Frame as DockableFrame;
			this.host = chart;
		}

		/// <summary>
		/// Detach relies on savedBackground captured here, so Attach has to run before Detach.
		/// </summary>
		internal void Attach() {
			this.OnAttaching();
			// The old background is saved before it is overwritten, so Detach can hand it back.
			this.savedBackground = this.frame.Background;
			this.frame.Background = (IAdornment)this;
			this.OnAttached(this.frame);
		}

		protected abstract AdornmentFlags DrawItem(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo);

		protected abstract void ReleaseResources();

		protected virtual void OnAttaching() {
		}

		internal virtual void Detach() {
			this.OnDetaching();
			// The restore goes through the chart rather than writing frame.Background directly.
			this.chart.SetBackground(this.savedBackground);
		}

		protected virtual void OnAttached(DockableFrame frame) {
		}

		protected virtual void OnDetaching() {
		}
		#endregion Methods

		#region IAdornment Members

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle clientBounds, int pass) {
		}

		/// <summary>
		/// Both offsets are always zero, whatever adornment or area is asked about.
		/// </summary>
		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY) {
			offsetX = 0;
			offsetY = 0;
		}

		AdornmentFlags IAdornment.Flags {
			get {
				return AdornmentFlags.None;
			}
		}

		IAdornmentHost IAdornment.Host {
			get {
				return this.host;
			}
			set {
				this.host = value;
			}
		}

		Color IAdornment.Color {
			get {
				return Color.Empty;
			}
			set {
			}
		}

		void IAdornment.Draw(IGraphicsEx graphics, Rectangle bounds, Color color) {
		}

		/// <summary>
		/// The ref parameters are passed straight through, so changes DrawItem makes to bounds,
		/// info or paintInfo reach the caller.
		/// </summary>
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo) {
			return this.DrawItem(item, graphics, ref bounds, ref info, ref paintInfo);
		}

		#endregion IAdornment Members

		#region IDisposable Members

		void IDisposable.Dispose() {
			this.ReleaseResources();
		}

		#endregion IDisposable Members

		#region Fields

		protected Chart chart;
		protected IAmbient ambient;
		protected IAdornmentHost host;
		protected IAdornment savedBackground;
		/// <summary>
		/// A single mutex shared by every instance of every class derived from this one.
		/// </summary>
		protected static Mutex sharedMutex = new Mutex();
		protected DockableFrame frame;

		#endregion Fields
	}
}
