/*
 * Carries a highlight mode, the resolver that decides each item's highlight state, and a locked
 * flag as event data. Every member is a plain read-write property with no checks.
 */
using System;

namespace ChartFX.WinForms.Internal.Highlight
{
	public class HighlightEventArgs: EventArgs
	{
		private HighlightModes mode;
		private IHighlightResolver resolver;
		private bool locked;

		public HighlightEventArgs()
		{
		}

		public HighlightEventArgs(HighlightModes mode)
		{
			this.Mode = mode;
		}

		public HighlightModes Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		public IHighlightResolver Resolver
		{
			get { return resolver; }
			set { resolver = value; }
		}

		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}
	}
}
