/*
 * Serves rows and typed columns from XML that comes from a loaded document, a supplied
 * XmlNodeList, or a set of ROW and COLUMNS navigators. GetItemProperties builds one XmlDescriptor
 * per column, and enumeration or indexing hands out row objects, either XmlNode or XPathNavigator.
 * XmlDescriptor.GetValue then pulls the named child element or attribute out of a row and parses
 * it. Parsing uses the provider's shared Culture, DateFormat and RowsAsElements, so those should
 * be set before the columns are built and values are read. Error texts are looked up through the
 * ambient passed to SetAmbient.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Globalization;
    using System.Xml;
    using System.Xml.XPath;
    using SysaVo.WinForms.Data.Internal;
    using SysaVo.WinForms.Internal;

    /// <summary>
    /// Reads rows from ROW elements or nodes; column definitions come from Columns, a COLUMNS
    /// element, or a supplied COLUMNS navigator, in that order.
    /// </summary>
    public class XmlDataProvider : IRandomAccessDataProvider, IRequireStringAmbient
    {
        #region Constructor

        public XmlDataProvider ()
        {
            m_xmlDocument = new XmlDocument ();
            // With no resolver, external entities and DTDs are never fetched while loading.
            m_xmlDocument.XmlResolver = null;
            Culture = new CultureInfo("en-US");
            // Left null so that the Culture in effect at the first GetItemProperties call decides
            // the date format; with the en-US default that pattern is M/d/yyyy.
            DateFormat = null;
            m_nodeList = null;
            // Until RowsAsElements is set, each row decides for itself whether values are child
            // elements or attributes.
            RowsAsElementsSetByUser = false;
        }

        /// <summary>
        /// The stored ambient supplies the message text for every exception this provider throws.
        /// </summary>
        void IRequireStringAmbient.SetAmbient (IStringAmbient ambient)
        {
            m_ambient = ambient;
        }

        #endregion

        #region Public Properties

        public string DateFormat { get; set;}

        public CultureInfo Culture { get; set;}

        internal bool RowsAsElementsSetByUser { get; private set;}

        public bool RowsAsElements
        {
            get {return m_rowsAsElements;}
            set
            {
                m_rowsAsElements = value;
                // Once set, the flag makes the chosen value win for every row, so assigning false
                // also forces attributes, even on rows that have child elements.
                RowsAsElementsSetByUser = true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces only the document; a node list or COLUMNS navigator from an earlier Load stays,
        /// and the node list still takes precedence for rows.
        /// </summary>
        public void LoadXml (string xml)
        {
            m_xmlDocument.LoadXml (xml);
        }

        public void Load (string fileName)
        {
            m_xmlDocument.Load (fileName);
        }

        public void Load (Stream stream)
        {
            m_xmlDocument.Load (stream);
        }

        /// <summary>
        /// Rows then come from this list, while columns still come from Columns, a COLUMNS
        /// navigator or the document's COLUMNS element.
        /// </summary>
        public void Load (XmlNodeList nodeList)
        {
            m_nodeList = nodeList;
        }

        /// <summary>
        /// Keeps only COLUMNS and ROW navigators, matched without regard to case; the last COLUMNS
        /// seen wins, and when no rows are found the previous rows stay.
        /// </summary>
        public void Load (IEnumerable enumerable)
        {
            List<XPathNavigator> nodes = new List<XPathNavigator> ();
            // Every item must implement IXPathNavigable, or the foreach cast throws
            // InvalidCastException.
            foreach (IXPathNavigable xnavigable in enumerable)
            {
                XPathNavigator navigator = xnavigable.CreateNavigator ();
                // Name is the qualified name, so a prefixed element such as x:ROW is not
                // recognised.
                if (string.Equals (navigator.Name, "COLUMNS", StringComparison.OrdinalIgnoreCase))
                {
                    m_xPathColumns = navigator;
                    continue;
                }
                if (string.Equals (navigator.Name, "ROW", StringComparison.OrdinalIgnoreCase))
                    nodes.Add (navigator);
            }
            if (nodes.Count > 0)
                m_nodeList = nodes;
        }

        /// <summary>
        /// Created on first access, so reading this property alone leaves an empty collection,
        /// which GetItemProperties ignores because it checks Count.
        /// </summary>
        public XmlColumnCollection Columns
        {
            get 
            {
                if (m_columns == null)
                    m_columns = new XmlColumnCollection ();
                return m_columns;
            }
        }

        #endregion

        #region IDataProvider Members

        ItemProperties IDataProvider.GetItemProperties()
        {
            int pos = 0;
            PropertyDescriptor[] pd = null;
            
            // The default date format is fixed at the first call and taken from Culture's short
            // date pattern.
            if (DateFormat == null)
                DateFormat = Culture.DateTimeFormat.ShortDatePattern;

            // Columns added in code take precedence over any COLUMNS element in the data.
            if (m_columns != null && m_columns.Count > 0)
            {
                pd = new PropertyDescriptor[m_columns.Count];
                foreach (XmlColumn xmlColumn in m_columns)
                {
                    pd[pos++] = new XmlDescriptor (this, xmlColumn.Name, xmlColumn.Type, xmlColumn.Description);
                }
            }
            else
            {
                XPathNodeIterator nl = null;
                if (m_xPathColumns != null)
                {
                    // COLUMN children are matched by exact name and must share the COLUMNS
                    // element's namespace.
                    nl = m_xPathColumns.SelectChildren("COLUMN", m_xPathColumns.NamespaceURI);
                }
                else if (m_xmlDocument.DocumentElement != null)
                {
                    // The XmlElement indexer returns the first child element named exactly
                    // COLUMNS, so a lowercase columns element is not found.
                    XmlElement xn = m_xmlDocument.DocumentElement["COLUMNS"];
                    if (xn != null)
                    {
                        XPathNavigator xPath = xn.CreateNavigator ();
                        nl = xPath.SelectChildren("COLUMN", xPath.NamespaceURI);
                    }
                }
                if (nl != null)
                {
                    // The array is sized from the iterator's Count, so a COLUMNS element with no
                    // COLUMN children leaves it empty and the check below throws.
                    pd = new PropertyDescriptor[nl.Count];
                    foreach (XPathNavigator xn in nl)
                    {
                        string sColumnName = xn.GetAttribute ("NAME", xn.NamespaceURI);
                        string sColumnType = xn.GetAttribute ("TYPE", xn.NamespaceURI);
                        string sColumnDescription = xn.GetAttribute ("DESCRIPTION", xn.NamespaceURI);
                        // Every COLUMN needs both a NAME and a TYPE attribute.
                        if (String.IsNullOrEmpty (sColumnName) || String.IsNullOrEmpty (sColumnType))
                            throw new Exception (m_ambient.GetStringFromTable ("InvalidColumnAttrs"));

                        pd[pos++] = new XmlDescriptor (this, sColumnName, GetTypeFromAttr (sColumnType), sColumnDescription);
                    }
                }
            }
            // Throws when no column definitions were found at all.
            if (pd == null || pd.Length == 0)
                throw new Exception (m_ambient.GetStringFromTable ("InvalidXmlFile"));

            return new ItemProperties(pd);
        }
        #endregion

        #region private functions
        private Type GetTypeFromAttr (string sType)
        {
            // Type names are matched without case under Culture; "date" and "datetime" both map to
            // DateTime.
            switch (sType.ToLower (Culture))
            {
                case "string":   return typeof(string);
                case "integer":  return typeof(int);
                case "double":   return typeof(double);
                case "short":    return typeof(short);
                case "float":    return typeof(float);
                case "boolean":  return typeof(bool);
                case "byte":     return typeof(byte);
                case "date":
                case "datetime": return typeof(DateTime);
                // Any name outside the list, for example decimal, throws rather than falling back
                // to string.
                default: throw new Exception (m_ambient.GetStringFromTable ("InvalidColumnType"));
            }
        }

        /// <summary>
        /// The do-while always moves at least one sibling forward, skipping text, comments and
        /// elements not named exactly ROW; it returns null after the last row.
        /// </summary>
        private static XmlNode NextRow (XmlNode node)
        {
            do
                node = node.NextSibling;
            while (node != null && node.Name != "ROW");
            return node;
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// A node list, when present, replaces the document as the row source; otherwise rows are
        /// the ROW children of the root, in document order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator ()
        {
            if (m_nodeList != null)
            {
                foreach (object xn in m_nodeList)
                    yield return xn;
            }
            else
                for (XmlNode row = m_xmlDocument.DocumentElement["ROW"]; row != null; row = NextRow (row))
                    yield return row;
        }

        #endregion

        #region IIndexableEnumerableMembers

        int IIndexableEnumerable.Count
        {
            get 
            {
                if (m_nodeList != null)
                {
                    // m_nodeList is either an XmlNodeList from Load(XmlNodeList) or a List of
                    // navigators from Load(IEnumerable), so one of these two casts applies.
                    XmlNodeList xmlNodes = m_nodeList as XmlNodeList;
                    if (xmlNodes != null)
                        return xmlNodes.Count;
                    return ((IList<XPathNavigator>)m_nodeList).Count;
                }

                int count = 0;
                // Counts by walking the siblings on every call, so the cost grows with the number
                // of rows.
                for (XmlNode row = m_xmlDocument.DocumentElement["ROW"]; row != null; row = NextRow (row))
                    ++count;
                return count;
            }
        }

        /// <summary>
        /// The node list case uses that list's own indexing; for example, an index of 2 on the
        /// document path skips two ROW siblings and returns the third.
        /// </summary>
        object IIndexableEnumerable.this[int index]
        {
            get 
            {
                if (m_nodeList != null)
                {
                    XmlNodeList xmlNodes = m_nodeList as XmlNodeList;
                    if (xmlNodes != null)
                        return xmlNodes[index];
                    return ((IList<XPathNavigator>)m_nodeList)[index];
                }

                int count = 0;
                // Random access here is a linear walk; an index past the end returns null.
                for (XmlNode row = m_xmlDocument.DocumentElement["ROW"]; row != null; row = NextRow (row))
                {
                    if (count == index)
                        return row;
                    ++count;
                }
                return null;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// The document stays empty until a Load or LoadXml call fills it, and the row and count
        /// paths below read it whenever no node list is set.
        /// </summary>
        private XmlDocument m_xmlDocument;
        private bool m_rowsAsElements;
        private XPathNavigator m_xPathColumns;
        /// <summary>
        /// This holds either an XmlNodeList or a List of XPathNavigator; Count and the indexer cast
        /// to those two types.
        /// </summary>
        private IEnumerable m_nodeList;
        private XmlColumnCollection m_columns;
        private IStringAmbient m_ambient;

        #endregion
    }

    /// <summary>
    /// Describes one column in code. GetValue parses only string, int, double, short, float, bool,
    /// byte and DateTime; other types get the raw text.
    /// </summary>
    public class XmlColumn
    {
        public string Name { get; set; }

        public string Description { get; set;}

        public Type Type { get; set; }

        public XmlColumn (string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public XmlColumn (string name, Type type, string description)
        {
            Name = name;
            Type = type;
            Description = description;
        }

    }

    /// <summary>
    /// Column list that can only be created by the provider; it accepts duplicates and performs no
    /// validation.
    /// </summary>
    public sealed class XmlColumnCollection : ICollection
    {
        #region Constructor

        /// <summary>
        /// The constructor is internal, so callers get an instance only through
        /// XmlDataProvider.Columns.
        /// </summary>
        internal XmlColumnCollection ()
        {
            m_list = new ArrayList ();
        }
        #endregion

        #region ICollectionMembers
        public XmlColumn this [int n]
        {
            get {return (XmlColumn)m_list[n];}
        }
        /// <summary>
        /// Order matters, because GetItemProperties creates descriptors in collection order and
        /// that becomes the column order.
        /// </summary>
        public void Insert (int index, XmlColumn xmlColumn)
        {
            m_list.Insert (index, xmlColumn);
        }
        public void Add (XmlColumn xmlColumn)
        {
            m_list.Add (xmlColumn);
        }
        public bool IsSynchronized
        {
	        get {return m_list.IsSynchronized;}
        }

        public int Count
        {
	        get {return m_list.Count;}
        }

        public void CopyTo(Array array, int index)
        {
            m_list.CopyTo (array, index);
        }

        public object SyncRoot
        {
	        get {return m_list.SyncRoot;}
        }


        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator ()
        {
            return m_list.GetEnumerator ();
        }

        #endregion

        #region Private fields

        ArrayList m_list;
        #endregion
    }

    /// <summary>
    /// Reads one named column from a single row and converts the text to the column's type using
    /// the owning provider's settings.
    /// </summary>
    class XmlDescriptor: TypedPropertyDescriptor
    {
        #region Private fields
        private string m_name;
        private string m_displayName;
        private TypeCode m_typeCode;
        private XmlDataProvider m_xmlProvider;
        #endregion

        public XmlDescriptor (XmlDataProvider xmlProvider, string sName, Type type, string sDescription): base(sName, type)
        {
            m_name = sName;
            m_displayName = sDescription;
            // The type code is cached here so that each GetValue call can switch on it directly.
            m_typeCode = Type.GetTypeCode (type);
            m_xmlProvider = xmlProvider;
        }

        /// <summary>
        /// The description, when present, is shown in place of the column name.
        /// </summary>
        public override string DisplayName
        {
	        get 
            {
                if (!String.IsNullOrEmpty (m_displayName))
                    return m_displayName;
                else
                    return m_name;
            }
        }

        public override object GetValue(object obj)
        {
            string sVal = null;
            // Rows are XPathNavigator objects when loaded from navigators and XmlNode objects when
            // taken from a document or XmlNodeList, so both are reduced to a navigator.
            XPathNavigator xn = obj as XPathNavigator;
            if (xn == null)
            {
                XmlNode node = obj as XmlNode;
                if (node != null)
                    xn = node.CreateNavigator ();
            }
            // Rows that have children are read as elements and the rest as attributes, unless the
            // user set RowsAsElements.
            bool bRowsAsElements = xn.HasChildren;
            if (m_xmlProvider.RowsAsElementsSetByUser)
                bRowsAsElements = m_xmlProvider.RowsAsElements;
            if (bRowsAsElements)
            {
                // Only element children are considered, so text directly inside the row is never a
                // column value.
                XPathNodeIterator nl = xn.SelectChildren(XPathNodeType.Element);
                foreach (XPathNavigator node in nl)
                {
                    // Element names are matched exactly, including case.
                    if (node.Name == m_name)
                    {
                        // Value is the concatenated text of the element and its descendants.
                        sVal = node.Value;
                        break;
                    }
                }
                if (sVal == null)
                    return null;
            }
            else
            {
                // The attribute is looked up in the row's own namespace; GetAttribute returns an
                // empty string when it is absent.
                sVal = xn.GetAttribute (m_name, xn.NamespaceURI);
                // An attribute that is missing or empty reads as null.
                if (String.IsNullOrEmpty (sVal))
                    return null;
            }
            // This affects only the element path: an empty element gives an empty string for a
            // string column but null for any other type, so a numeric column never tries to parse
            // an empty string.
            if (sVal.Length == 0 && m_typeCode != TypeCode.String)
                return null;

            switch (m_typeCode)
            {
                case TypeCode.String:
                    return sVal;
                case TypeCode.Int32:
                    // A malformed value throws from Parse, because nothing here catches the
                    // exception.
                    return int.Parse (sVal, m_xmlProvider.Culture);
                case TypeCode.Double:
                    return double.Parse (sVal, m_xmlProvider.Culture);
                case TypeCode.Int16:
                    return short.Parse (sVal, m_xmlProvider.Culture);
                case TypeCode.Boolean:
                    // Boolean parsing ignores the culture, so only true and false are accepted.
                    return bool.Parse (sVal);
                case TypeCode.Single:
                    return float.Parse (sVal, m_xmlProvider.Culture);
                case TypeCode.Byte:
                    return byte.Parse (sVal, m_xmlProvider.Culture);
                // For example, with the en-US default the text 3/15/2020 parses, but 2020-03-15
                // throws.
                case TypeCode.DateTime:
                    // DateFormat must already be set, which GetItemProperties guarantees.
                    return DateTime.ParseExact (sVal, m_xmlProvider.DateFormat, m_xmlProvider.Culture);
                default:
                    return sVal;
            }
        }

    }
}
