using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SysaVo.WinForms.Internal.Vector
{
	/// <summary>
	/// A Fill or Stroke value: gives the GDI+ brush (thickness -1) or pen (any other thickness)
	/// to paint a shape with.
	/// </summary>
	public abstract class VectorBrush : XamlObject
	{
		/// <summary>
		/// Builds the brush or pen; shouldDispose tells whether the caller owns the result.
		/// </summary>
		public abstract object CreateObject(IGraphicsEx gx, Shape shape, float alpha, ref RectangleF bounds, float thickness, StrokeAttributes strokeAttr, ref bool changedItem, ref bool shouldDispose);

		/// <summary>
		/// Frees what the brush caches.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// One colour of a gradient at an offset from 0 to 1.
	/// </summary>
	internal sealed class GradientStop : XamlObject
	{
		public Color Color;
		public float Offset;

		public override bool ParseValue(string name, string value)
		{
			switch (name)
			{
			case "C":
			case "Color":
				Color = VectorUtils.ParseColor(value);
				return true;
			case "O":
			case "Offset":
				Offset = VectorUtils.ParseFloat(value);
				return true;
			}
			return false;
		}

		public override bool SetValue(string name, object value)
		{
			switch (name)
			{
			case "C":
			case "Color":
				Color = (Color)value;
				return true;
			case "O":
			case "Offset":
				Offset = Convert.ToSingle(value);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Where and in which colours a gradient brush is built for one shape. Start and End are the
	/// points the brush uses, LayoutStart and LayoutEnd the points laid out from the bounds,
	/// StartColor and EndColor the first and last colours.
	/// </summary>
	internal class GradientInfo
	{
		public PointF Start;
		public PointF End;
		public PointF LayoutStart;
		public PointF LayoutEnd;
		public Color StartColor;
		public Color EndColor;
		public float FirstRadius;
		public float LastRadius;
		public float RadiusSpan;
		/// <summary>The brush is built as a GraphicsEx.FixedLinearBrush.</summary>
		public bool FixedLinear;
		/// <summary>The gradient is linear.</summary>
		public bool Linear;

		public GradientInfo(GradientBrushBase owner)
		{
		}

		public GradientInfo(GradientBrushBase owner, PointF start, PointF end)
		{
			LayoutStart = Start = start;
			LayoutEnd = End = end;
		}
	}

	/// <summary>
	/// Base of the linear and radial gradient brushes: holds the gradient stops (children),
	/// Opacity and Transform, and turns them into a ColorBlend.
	/// </summary>
	internal abstract class GradientBrushBase : VectorBrush
	{
		/// <summary>Start and end points of a linear gradient.</summary>
		protected PointF startPoint;
		protected PointF endPoint;
		/// <summary>The stops run from the centre outwards, the opposite of a GDI+ path gradient blend.</summary>
		protected bool stopsFromCenter;

		private List<GradientStop> stops = new List<GradientStop>();
		private float opacity = 1f;
		private Transform transform;

		public abstract Brush CreateBrush(IGraphicsEx graphics, ColorBlend blend, GradientInfo info, Matrix transform, float opacity);

		protected abstract GradientInfo GetGradientInfo(IGraphicsEx graphics, Shape shape, ref RectangleF bounds);

		public override bool ParseValue(string name, string value)
		{
			if (name == "Opacity")
			{
				opacity = VectorUtils.ParseFloat(value);
				return true;
			}
			return false;
		}

		public override bool SetValue(string name, object value)
		{
			switch (name)
			{
			case "Opacity":
				opacity = Convert.ToSingle(value);
				return true;
			case "Transform":
			case "RelativeTransform":
				transform = (Transform)value;
				return true;
			}
			return false;
		}

		public override bool AddChild(object child)
		{
			stops.Add((GradientStop)child);
			return true;
		}

		public override object CreateObject(IGraphicsEx gx, Shape shape, float alpha, ref RectangleF bounds, float thickness, StrokeAttributes strokeAttr, ref bool changedItem, ref bool shouldDispose)
		{
			float brushAlpha = alpha * opacity;
			GradientInfo info = GetGradientInfo(gx, shape, ref bounds);
			ColorBlend blend = CreateBlend(brushAlpha);
			if (blend.Colors.Length != 0)
			{
				info.StartColor = blend.Colors[0];
				info.EndColor = blend.Colors[blend.Colors.Length - 1];
			}
			Brush brush = CreateBrush(gx, blend, info, Transform.GetMatrix(transform, bounds, PointF.Empty), brushAlpha);
			shouldDispose = true;
			if (brush == null || thickness == -1f)
				return brush;

			Pen pen = new Pen(brush, thickness);
			if (strokeAttr != null)
				VectorUtils.ApplyStrokeAttributes(pen, strokeAttr);
			brush.Dispose();
			return pen;
		}

		/// <summary>
		/// The stops sorted by offset with alpha applied; from two stops on, the blend is widened
		/// to start at 0 and end at 1, as GDI+ requires.
		/// </summary>
		private ColorBlend CreateBlend(float alpha)
		{
			List<GradientStop> sorted = new List<GradientStop>(stops);
			sorted.Sort(delegate(GradientStop x, GradientStop y) { return x.Offset.CompareTo(y.Offset); });

			List<Color> colors = new List<Color>();
			List<float> positions = new List<float>();
			foreach (GradientStop stop in sorted)
			{
				colors.Add(Color.FromArgb((int)(alpha * stop.Color.A), stop.Color));
				positions.Add(Math.Min(1f, Math.Max(0f, stop.Offset)));
			}
			if (colors.Count > 1)
			{
				if (positions[0] > 0f)
				{
					colors.Insert(0, colors[0]);
					positions.Insert(0, 0f);
				}
				if (positions[positions.Count - 1] < 1f)
				{
					colors.Add(colors[colors.Count - 1]);
					positions.Add(1f);
				}
			}
			if (stopsFromCenter)
			{
				colors.Reverse();
				positions.Reverse();
				for (int n = 0; n < positions.Count; n++)
					positions[n] = 1f - positions[n];
			}

			ColorBlend blend = new ColorBlend(colors.Count);
			blend.Colors = colors.ToArray();
			blend.Positions = positions.ToArray();
			return blend;
		}
	}
}
