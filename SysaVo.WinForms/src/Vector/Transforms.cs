/*
 * Builds GDI+ matrices for shapes from transform objects filled from parsed name/value pairs.
 * GetMatrix starts from an identity Matrix and lets the transform append its operations. A
 * TransformGroup appends each member's operations in list order, so later entries act on the
 * result of earlier ones. Centers and, when relative, offsets and scale factors are fractions of
 * the bounds passed to Apply. The explicit IXamlObject members forward to the XamlObject
 * overrides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;



namespace SysaVo.WinForms.Internal.Vector
{
	abstract public class Transform : XamlObject
	{
		abstract public void Apply(Matrix matrix, RectangleF bounds, PointF center);

		static public Matrix GetMatrix(Transform matrixOperations, RectangleF bounds, PointF center)
		{
			// Returns null rather than an identity matrix when there is no transform, so callers
			// must check for null.
			Matrix matrix = null;
			if (matrixOperations != null)
			{
				matrix = new Matrix();
				matrixOperations.Apply(matrix, bounds, center);
			}
			return matrix;
		}
	}

	class TransformGroup : Transform, IXamlObject
	{
		List<Transform> operations = new List<Transform>();

		public override void Apply(Matrix matrix, RectangleF bounds, PointF center)
		{
			foreach (Transform tr in this.operations)
				tr.Apply(matrix, bounds, center);
		}

		public void Add(Transform t)
		{
			operations.Add(t);
		}

		override public bool AddChild(object child)
		{
			// A child that is not a Transform makes this cast throw InvalidCastException.
			Add((Transform)child);
			return true;
		}

		bool IXamlObject.AddChild(object child)
		{
			return ((XamlObject)this).AddChild(child);
		}
	}

	class TranslateTransform2 : Transform, IXamlObject
	{
		private float x, y;
		private bool relative;

		public TranslateTransform2()
		{
			this.relative = true;
		}

		public TranslateTransform2(float x, float y, bool relative)
		{
			this.x = x;
			this.y = y;
			this.relative = relative;
		}

		override public bool ParseValue(string name, string value)
		{
			switch (name)
			{
				case "X":
					this.x = VectorUtils.ParseFloat(value);
					return true;
				case "Y":
					this.y = VectorUtils.ParseFloat(value);
					return true;
				case "RelativeScale":
					this.relative = Boolean.Parse(value);
					return true;
			}
			// Unrecognized names return false without consulting the base class.
			return false;
		}

		bool IXamlObject.ParseValue(string name, string value)
		{
			return ((XamlObject)this).ParseValue(name, value);
		}

		override public void Apply(Matrix matrix, RectangleF bounds, PointF center)
		{
			// Relative offsets scale with the bounds: X=0.5 with width 200 translates by 100;
			// absolute offsets are used as given.
			if (relative)
				matrix.Translate(x * bounds.Width, y * bounds.Height, MatrixOrder.Append);
			else
				matrix.Translate(x, y, MatrixOrder.Append);
		}

		public override string GetDescription()
		{
			return "Translate " + x.ToString() + "," + y.ToString();
		}
	}

	class ScaleTransform2 : Transform, IXamlObject
	{
		private PointF center;
		private float scaleX, scaleY;
		private bool relative;

		/// <summary>
		/// Centers on the middle of the bounds with unit scale; relative stays false, and
		/// ParseValue has no name that sets it.
		/// </summary>
		public ScaleTransform2()
		{
			this.center = new PointF(0.5f, 0.5f);
			this.scaleX = 1;
			this.scaleY = 1;
		}

		public ScaleTransform2(PointF center, float scaleX, float scaleY, bool relative)
		{
			this.center = center;
			this.scaleX = scaleX;
			this.scaleY = scaleY;
			this.relative = relative;
		}

		override public bool ParseValue(string name, string value)
		{
			switch (name)
			{
				case "CenterX":
					center.X = VectorUtils.ParseFloat(value);
					return true;
				case "CenterY":
					center.Y = VectorUtils.ParseFloat(value);
					return true;
				case "ScaleX":
					this.scaleX = VectorUtils.ParseFloat(value);
					return true;
				case "ScaleY":
					this.scaleY = VectorUtils.ParseFloat(value);
					return true;
			}
			return false;
		}

		bool IXamlObject.ParseValue(string name, string value)
		{
			return ((XamlObject)this).ParseValue(name, value);
		}

		override public bool SetValue(string valueName, object value)
		{
			switch (valueName)
			{
				case "CenterX":
					// Unboxing casts: value must be a boxed float, so a boxed double or int throws
					// InvalidCastException.
					center.X = (float)value;
					return true;
				case "CenterY":
					center.Y = (float)value;
					return true;
				case "ScaleX":
					this.scaleX = (float)value;
					return true;
				case "ScaleY":
					this.scaleY = (float)value;
					return true;
			}
			return base.SetValue(valueName, value);
		}

		bool IXamlObject.SetValue(string valueName, object value)
		{
			return ((XamlObject)this).SetValue(valueName, value);
		}

		public float ScaleX()
		{
			return scaleX;
		}

		public float ScaleY()
		{
			return scaleY;
		}

		override public void Apply(Matrix matrix, RectangleF bounds, PointF center)
		{
			// A NaN center X turns pivoting off, so the scale acts about the matrix origin.
			bool hasCenter = !float.IsNaN(this.center.X);
			float x = 0f, y = 0f;
			if (hasCenter)
			{
				// The pivot adds this transform's center fraction and the passed center fraction,
				// both of the bounds size; bounds (10,20,100,50), center (0.5,0.5) and passed
				// (0,0) give pivot (60,45).
				x = bounds.Left + this.center.X * bounds.Width;
				y = bounds.Top + this.center.Y * bounds.Height;
				x += center.X * bounds.Width;
				y += center.Y * bounds.Height;
				// Moving the pivot to the origin, scaling, then moving it back keeps the pivot
				// point fixed.
				matrix.Translate(-x, -y, MatrixOrder.Append);
			}

			// Relative factors are multiplied by the bounds size: scaleX 0.5 on width 200 gives a
			// factor of 100.
			if (relative)
				matrix.Scale(scaleX * bounds.Width, scaleY * bounds.Height, MatrixOrder.Append);
			else
				matrix.Scale(scaleX, scaleY, MatrixOrder.Append);

			if (hasCenter)
				matrix.Translate(x, y, MatrixOrder.Append);
		}

		public override string GetDescription()
		{
			return "Scale " + scaleX.ToString() + "," + scaleY.ToString() + " Center" + center.ToString();
		}
	}

	class RotateTransform : Transform, IXamlObject
	{
		private PointF center;
		private float angle;

		public RotateTransform()
		{
			this.center = new PointF(0.5f, 0.5f);
		}

		public RotateTransform(PointF center, float angle)
		{
			this.center = center;
			this.angle = angle;
		}

		override public bool ParseValue(string name, string value)
		{
			switch (name)
			{
				case "CenterX":
					center.X = VectorUtils.ParseFloat(value);
					return true;
				case "CenterY":
					center.Y = VectorUtils.ParseFloat(value);
					return true;
				case "Angle":
					this.angle = VectorUtils.ParseFloat(value);
					return true;
			}
			return false;
		}

		bool IXamlObject.ParseValue(string name, string value)
		{
			return ((XamlObject)this).ParseValue(name, value);
		}

		override public void Apply(Matrix matrix, RectangleF bounds, PointF center)
		{
			// RotateAt takes degrees; the pivot is the center fraction of the bounds, so bounds
			// (0,0,100,40) with the default center rotate about (50,20).
			matrix.RotateAt(angle, new PointF(bounds.Left + this.center.X * bounds.Width, bounds.Top + this.center.Y * bounds.Height), MatrixOrder.Append);
		}

		public override string GetDescription()
		{
			return "Rotate " + angle.ToString() + " Center" + center.ToString();
		}
	}

}
