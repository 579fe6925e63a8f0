/*
 * Builds an object tree from XAML-style XML by recursive descent. Parse reads one element: it
 * creates the object by name, applies each attribute as a markup extension or a parsed property,
 * then walks the content, setting properties from Owner.Property elements and passing other
 * elements and text to AddChild. The drawable container is passed down so that bindings and
 * resource lookups can use it, and a DataTemplate replaces it for its own subtree.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Xml;
namespace SysaVo.WinForms.Internal.Vector
{
  public class XamlParser
  {
    /// <summary>
    /// Consumes the element at the reader and all of its content, leaving the reader on the next
    /// content node after it. A non-null obj is filled in instead of creating one, which is how a
    /// Resources dictionary reads its own property element.
    /// </summary>
    public static object Parse(XmlReader xmlReader, IXamlObject obj, IDrawableContainer container, IXamlObject parent, ResourceDictionary.ResourceKeyParser parser, string parentPropertyName)
    {
      xmlReader.MoveToContent();
      int depth = xmlReader.Depth;
      string elementName = xmlReader.Name;
      ValueWrapper wrapper = (ValueWrapper) null;
      if (obj == null)
      {
        // CreateObject may swap container for a new DataTemplate; because container is local here,
        // the swap reaches only this element's subtree.
        object created = XamlParser.CreateObject(elementName, ref container, parent, parentPropertyName);
        IXamlObject xamlObject = created as IXamlObject;
        if (xamlObject != null)
        {
          obj = xamlObject;
        }
        else
        {
          wrapper = created as ValueWrapper;
          if (wrapper != null)
            obj = wrapper.GetElement();
        }
        obj.Parent = parent;
      }
      // The root acts as its own parent, so attributes it can't parse fall back to its own
      // HandleChildValue.
      if (parent == null)
        parent = obj;
      if (xmlReader.MoveToFirstAttribute())
      {
        do
        {
          string name = xmlReader.Name;
          string value = xmlReader.Value;
          // Braced values are markup extensions; other attributes go to ParseValue, then to the
          // parent's HandleChildValue, and xmlns: declarations are skipped.
          if (value.StartsWith("{"))
          {
            if (value.StartsWith("{Binding Path="))
              XamlParser.ApplyBinding(obj, name, value, container);
            else if (value.StartsWith("{StaticResource "))
              XamlParser.ApplyStaticResource(obj, name, value, container, parent);
            else if (value == "{x:Null}")
              obj.SetValue(name, (object) null);
            else
              throw new FormatException("Unsupported value " + value);
          }
          else if (!name.StartsWith("xmlns:") && !obj.ParseValue(name, value) && !parent.HandleChildValue(obj, name, value))
            throw new FormatException(string.Format("Object of type {0} does not support property {1}", (object) obj.GetType().Name, (object) name));
        }
        while (xmlReader.MoveToNextAttribute());
      }
      // Moves past the start tag; for a self-closing element the reader is already at the same or
      // a lower depth, so the loop and the end-tag step below do nothing.
      xmlReader.Read();
      xmlReader.MoveToContent();
      // Children named like Canvas.Fill are property elements that set a property of this object;
      // any other element is a content child.
      string prefix = elementName + ".";
      while (xmlReader.Depth > depth)
      {
        if (xmlReader.NodeType == XmlNodeType.Element)
        {
          if (xmlReader.Name.StartsWith(prefix))
          {
            string propertyName = xmlReader.Name.Substring(prefix.Length);
            object propertyValue = (object) null;
            IXamlObject target = (IXamlObject) null;
            IXamlObject childParent = obj;
            int childDepth = 0;
            // The Resources property element is parsed as the dictionary itself: passing it as
            // target hands the children to the dictionary's AddChild with the dictionary as
            // parent, and that one recursive call also consumes the end tag.
            if (propertyName == "Resources")
            {
              ResourceDictionary resources = new ResourceDictionary();
              if (parser != null)
                resources.KeyParser = parser;
              propertyValue = (object) resources;
              target = (IXamlObject) resources;
              childParent = (IXamlObject) resources;
            }
            else
            {
              // Other properties step into the property element, and childDepth records the depth
              // of its children.
              xmlReader.Read();
              xmlReader.MoveToContent();
              childDepth = xmlReader.Depth;
            }
            // Each child is parsed and set in turn, so several children mean several SetValue
            // calls; the loop stops once the reader climbs above childDepth, at the property
            // element's end tag.
            while (true)
            {
              object parsed = XamlParser.Parse(xmlReader, target, container, childParent, parser, propertyName);
              if (propertyValue == null)
                propertyValue = parsed;
              if (!obj.SetValue(propertyName, propertyValue))
                throw new FormatException(string.Format("Object of type {0} does not support property {1}", (object) obj.GetType().Name, (object) propertyName));
              if (propertyName == "Resources" || xmlReader.Depth < childDepth)
                break;
              propertyValue = (object) null;
            }
            if (propertyName != "Resources")
            {
              // Skips the property element's end tag.
              xmlReader.Read();
              xmlReader.MoveToContent();
            }
          }
          else
          {
            object child = XamlParser.Parse(xmlReader, (IXamlObject) null, container, obj, parser, (string) null);
            if (!obj.AddChild(child))
              throw new FormatException(string.Format("Object of type {0} does not support child", (object) obj.GetType().Name));
          }
        }
        else if (xmlReader.NodeType == XmlNodeType.Text)
        {
          // Text is passed raw, so in <Double>2.5</Double> the DoubleValueElement receives "2.5".
          if (!obj.AddChild(xmlReader.Value))
            throw new FormatException(string.Format("Object of type {0} does not support child", (object) obj.GetType().Name));
          xmlReader.Read();
          xmlReader.MoveToContent();
        }
        else if (xmlReader.NodeType == XmlNodeType.Whitespace)
        {
          xmlReader.Read();
          xmlReader.MoveToContent();
        }
      }
      // Consumes this element's end tag so the caller sees the next sibling.
      if (xmlReader.Depth == depth && xmlReader.NodeType == XmlNodeType.EndElement)
      {
        xmlReader.Read();
        xmlReader.MoveToContent();
      }
      // Value elements return their parsed value, such as a boxed double or enum member, rather
      // than the element.
      if (wrapper != null)
        return wrapper.GetValue();
      return (object) obj;
    }

    /// <summary>
    /// Registers a binding for the path at the start of the markup. A Converter must be a
    /// StaticResource already in container.Resources when the attribute is read; ConverterParameter
    /// is only read when a Converter is given.
    /// </summary>
    private static void ApplyBinding(IXamlObject target, string propertyName, string markup, IDrawableContainer container)
    {
      string path = VectorUtils.ExtractMarkupValue(markup, 0);
      Binding binding = container.Bindings.Add(path);
      ValueConverter converter = (ValueConverter) null;
      object parameter = (object) null;
      int converterIndex = markup.IndexOf("Converter=");
      if (converterIndex != -1)
      {
        string converterMarkup = VectorUtils.ExtractMarkupValue(markup, converterIndex);
        if (!converterMarkup.StartsWith("{StaticResource "))
          throw new FormatException(string.Format("Error handling converter {0}", (object) markup));
        // Strips the 16 characters of "{StaticResource " and the closing brace, so
        // "{StaticResource Mul}" gives "Mul".
        string key = converterMarkup.Substring(16, converterMarkup.Length - 17);
        object resource = container.Resources[key];
        if (resource == null)
          throw new FormatException("Failed to find resource " + key);
        converter = resource as ValueConverter;
        if (converter == null)
          throw new FormatException(string.Format("Class {0} is not a converter", (object) resource.GetType().Name));
        int parameterIndex = markup.IndexOf("ConverterParameter=");
        if (parameterIndex != -1)
          parameter = (object) VectorUtils.ExtractMarkupValue(markup, parameterIndex);
      }
      binding.SetTarget(target, propertyName, converter, parameter);
    }

    /// <summary>
    /// The key runs from the first space to the next closing brace, so "{StaticResource Fill1}"
    /// looks up "Fill1"; it is resolved at once and must already exist.
    /// </summary>
    private static void ApplyStaticResource(IXamlObject target, string propertyName, string markup, IDrawableContainer container, IXamlObject parent)
    {
      int startIndex = markup.IndexOf(' ') + 1;
      int num = markup.IndexOf('}', startIndex);
      string str = markup.Substring(startIndex, num - startIndex);
      object resource = container.Resources[str];
      if (resource == null)
        throw new FormatException("Failed to find resource " + str);
      if (!target.SetValue(propertyName, resource))
        throw new FormatException(string.Format("Object of type {0} does not support property {1}", (object) target.GetType().Name, (object) propertyName));
    }

    /// <summary>
    /// Maps an element name, minus any prefix such as x:, to a new instance; many types also accept
    /// a short alias, and unknown names throw FormatException.
    /// </summary>
    private static object CreateObject(string elementName, ref IDrawableContainer container, IXamlObject parent, string propertyName)
    {
      int num = elementName.IndexOf(':');
      if (num != -1)
        elementName = elementName.Substring(num + 1);
      switch (elementName)
      {
        case "C":
        case "Canvas":
          return (object) new CanvasPanel();
        case "DockPanel":
          return (object) new DockPanel();
        case "g":
        case "Grid":
          return (object) new GridLayout();
        case "RD":
        case "RowDefinition":
          return (object) new RowDefinition();
        case "CD":
        case "ColumnDefinition":
          return (object) new ColumnDefinition();
        case "V":
        case "Viewbox":
          return (object) new ViewportShape();
        case "B":
        case "Border":
          return (object) new RoundedRectangleShape2();
        case "Pl":
        case "Polyline":
          return (object) new PolyShape(true);
        case "E":
        case "Ellipse":
          return (object) new EllipseShape();
        case "P":
        case "Path":
          return (object) new PathShape();
        case "Po":
        case "Polygon":
          return (object) new PolyShape(false);
        case "Line":
          return (object) new LineShape();
        case "Rectangle":
          return (object) new RoundedRectangleShape();
        case "L":
        case "LinearGradientBrush":
          return (object) new VectorLinearGradient();
        case "R":
        case "RadialGradientBrush":
          return (object) new RadialGradient();
        case "G":
        case "GradientStop":
          return (object) new GradientStop();
        case "DrawingBrush":
          return (object) new DrawingBrush();
        case "ImageBrush":
          return (object) new ImageBrush();
        case "TG":
        case "TransformGroup":
          return (object) new TransformGroup();
        case "TS":
        case "ScaleTransform":
          return (object) new ScaleTransform2();
        case "TR":
        case "RotateTransform":
          return (object) new RotateTransform();
        case "TT":
        case "TranslateTransform":
          return (object) new TranslateTransform2();
        case "T":
        case "DataTemplate":
          // The template becomes the container for its own subtree, so bindings and resource
          // lookups inside it go to the template.
          DataTemplate template = new DataTemplate();
          container = (IDrawableContainer) template;
          return (object) template;
        case "BBE":
        case "BlurBitmapEffect":
          return (object) new BlurBitmapEffect();
        case "MultiplyConverter":
          return (object) new MultiplyOperator();
        case "GeometryDrawing":
          return (object) new GeometryShape();
        case "GeometryGroup":
          return (object) new GeometryGroup();
        case "RectangleGeometry":
          return (object) new RectangleGeometry();
        case "Th":
        case "Thickness":
          return (object) new Thickness();
        case "D":
        case "Double":
          // Value elements are wrapped, so Parse fills the inner element but returns its value.
          return (object) new ValueWrapper(new DoubleValueElement());
        case "String":
          return (object) new ValueWrapper(new StringValueElement());
        case "S":
        case "Switch":
          return (object) new ShapeGroup();
        case "DS":
        case "DashStyle":
          return (object) new ValueWrapper(new EnumValueElement(typeof (DashStyle)));
        default:
          throw new FormatException(string.Format("Unsupported type {0}", (object) elementName));
      }
    }
  }
}
