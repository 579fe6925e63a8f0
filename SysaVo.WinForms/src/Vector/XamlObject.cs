using System.Drawing;

namespace SysaVo.WinForms.Internal.Vector
{
	/// <summary>
	/// An object XamlParser builds from an element: attributes go to ParseValue (text) or
	/// SetValue (bound and static resource values), child elements to AddChild, and attributes
	/// the object does not know are offered to its parent through HandleChildValue (attached
	/// properties such as Canvas.Left).
	/// </summary>
	public interface IXamlObject
	{
		IXamlObject Parent { get; set; }
		bool ParseValue(string name, string value);
		bool SetValue(string name, object value);
		bool AddChild(object child);
		bool HandleChildValue(object child, string name, object value);
		int GetPropertyType(string name);
		/// <summary>The rectangle the object was last arranged in.</summary>
		RectangleF BoundsArrange { get; }
	}

	/// <summary>
	/// Base of the objects XamlParser builds; by default it supports no property and no child.
	/// </summary>
	public class XamlObject : IXamlObject
	{
		private IXamlObject parent;

		public IXamlObject Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public virtual bool ParseValue(string name, string value)
		{
			return false;
		}

		public virtual bool SetValue(string name, object value)
		{
			return false;
		}

		public virtual bool AddChild(object child)
		{
			return false;
		}

		public virtual bool HandleChildValue(object child, string name, object value)
		{
			return false;
		}

		public virtual int GetPropertyType(string name)
		{
			return 0;
		}

		public virtual string GetDescription()
		{
			return GetType().Name;
		}

		public virtual RectangleF BoundsArrange
		{
			get { return RectangleF.Empty; }
		}
	}

	/// <summary>
	/// Converts a bound value (left) with the binding's ConverterParameter (right).
	/// </summary>
	public interface ValueConverter
	{
		object a(object left, object right);
	}

	/// <summary>
	/// Where XamlParser puts the bindings and looks up the static resources of what it parses.
	/// </summary>
	public interface IDrawableContainer
	{
		ResourceDictionary Resources { get; }
		BindingCollection Bindings { get; }
	}

	/// <summary>
	/// Hands XamlParser the element that parses a plain value and, afterwards, the value itself.
	/// </summary>
	internal sealed class ValueWrapper
	{
		private ValueElement element;

		public ValueWrapper(ValueElement element)
		{
			this.element = element;
		}

		public IXamlObject GetElement()
		{
			return element;
		}

		public object GetValue()
		{
			return element.GetValue();
		}
	}

	internal class StringValueElement : ValueElement
	{
		private string value;

		public override bool AddChild(object child)
		{
			value = child.ToString();
			return true;
		}

		/// <summary>
		/// Stays null until text has been added.
		/// </summary>
		public override object GetValue()
		{
			return value;
		}
	}

	/// <summary>
	/// Marks a shape as drawn through the "BlurBitmapEffect" effect of its IGraphicsEx.
	/// </summary>
	internal sealed class BlurBitmapEffect : XamlObject
	{
		public override bool ParseValue(string name, string value)
		{
			// The radius is accepted; the graphics decides how the effect looks.
			return name == "Radius";
		}
	}

	public enum UnitType
	{
		Pixel,
		Percentage,
		Star,
		Auto,
	}

	/// <summary>Same values as System.Drawing.Drawing2D.LineCap.</summary>
	public enum PenLineCap
	{
		Flat,
		Square,
		Round,
		Triangle,
	}

	/// <summary>Same values as System.Drawing.Drawing2D.LineJoin.</summary>
	public enum PenLineJoin
	{
		Miter,
		Bevel,
		Round,
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right,
		Stretch,
	}

	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom,
		Stretch,
	}

	/// <summary>
	/// How DataTemplate.Paint is asked to paint; the flags reach the shapes in ShapePaintInfo.
	/// </summary>
	[System.Flags]
	public enum DataTemplatePaintFlags
	{
		None = 0,
		NoScale = 0x1,
		Stretch = 0x2,
		UseResources = 0x4,
		AbsolutePosition = 0x8,
		Standard = 0x10,
	}
}
