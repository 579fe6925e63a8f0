using System;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// The X values of the data formatted by an axis, as a read-only label collection (the data
	/// grid's column headers when X values are shown as headers).
	/// </summary>
	internal sealed class AxisLabelCollection : ILabelCollection
	{
		private readonly Axis axis;
		private readonly IData data;

		internal AxisLabelCollection(Axis axis, IData data)
		{
			this.axis = axis;
			this.data = data;
		}

		public string this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					return string.Empty;
				return axis.GetEffectiveFormat().FormatNumber(data.X[index]);
			}
			set { throw new NotSupportedException(); }
		}

		public Size GetTextExtent(IGraphicsEx gx, Font font, bool setFont, out bool fresh)
		{
			fresh = true;
			Size size = Size.Empty;
			for (int i = 0; i < Count; i++)
			{
				Size s = gx.MeasureString(this[i], font, 0, false).ToSize();
				size.Width = Math.Max(size.Width, s.Width);
				size.Height = Math.Max(size.Height, s.Height);
			}
			return size;
		}

		public int Count
		{
			get { return data == null ? 0 : data.Points; }
		}

		public int CountNotEmpty
		{
			get { return Count; }
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		public void Clear()
		{
		}
	}
}
