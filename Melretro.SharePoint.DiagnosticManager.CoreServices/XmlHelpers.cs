using System.Collections.Generic;
using System.Xml;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public static class XmlHelpers
    {
        /// <summary>The direct child elements of parent with the given name, in document order.</summary>
        public static List<XmlElement> FindChildrenWithName(XmlElement parent, string name)
        {
            var result = new List<XmlElement>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child is XmlElement && child.Name == name)
                    result.Add((XmlElement)child);
            }
            return result;
        }
    }
}
