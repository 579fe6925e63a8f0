using System;
using System.ComponentModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms
{
	/// <summary>
	/// A hyperlink of a chart element (a series, a point, an axis section, a grid line): where
	/// clicking the element leads, in which window, and the tooltip shown for it.
	/// </summary>
	public class Link : PersistableSettings, ILink
	{
		private const int UrlIndex = 0;
		private const int TargetIndex = 1;
		private const int ToolTipIndex = 2;
		private const int TagIndex = 3;

		private IHotSpot hotSpot;
		private ILinkHost host;

		public Link()
			: base(new string[] { "Url", "Target", "ToolTip", "Tag" },
				new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) },
				new object[] { null, null, null, null })
		{
		}

		public Link(IHotSpot hotSpot, ILinkHost host)
			: this()
		{
			Init(hotSpot, host);
		}

		/// <summary>Ties the link to the element it belongs to and the chart holding it.</summary>
		internal void Init(IHotSpot hotSpot, ILinkHost host)
		{
			this.hotSpot = hotSpot;
			this.host = host;
		}

		/// <summary>Gets or sets the address the element links to.</summary>
		[DefaultValue(null)]
		public string Url
		{
			get { return GetValue<string>(UrlIndex); }
			set { SetValue(UrlIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets the window (frame) the address opens in.</summary>
		[DefaultValue(null)]
		public string Target
		{
			get { return GetValue<string>(TargetIndex); }
			set { SetValue(TargetIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets the tooltip of the element.</summary>
		[DefaultValue(null)]
		public string ToolTip
		{
			get { return GetValue<string>(ToolTipIndex); }
			set { SetValue(ToolTipIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets a value kept with the link for the application.</summary>
		[DefaultValue(null)]
		public string Tag
		{
			get { return GetValue<string>(TagIndex); }
			set { SetValue(TagIndex, value, RepaintFlags.None); }
		}

		internal IHotSpot HotSpot
		{
			get { return hotSpot; }
		}

		internal ILinkHost Host
		{
			get { return host; }
		}

		public override string ToString()
		{
			return Url ?? string.Empty;
		}
	}
}
