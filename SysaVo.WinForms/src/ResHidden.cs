/*
 * Declares three attributes: an option bag for properties, a marker with remarks for hidden API
 * members, and a description attribute whose text is swapped for documentation read from an XML
 * file beside the assembly. XmlDocDescriptionAttribute treats its constructor text as a key. On
 * the first read of Description it looks that key up in a static table shared by all instances,
 * which is filled once from the assembly's .xml file the first time any instance needs it. A
 * missing key, a missing file or unreadable XML all leave the original text in place.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace SysaVo.WinForms.Internal 
{
    // ------------------------------------------------------------

    [AttributeUsage(AttributeTargets.Property),
    Conditional("NEVER")]
    internal sealed class PropertyOptionsAttribute : Attribute 
    {
        // Fields

        private bool required;
        private bool visible;
        private string label;
        private string hint;
        private bool readOnly;
        private bool browsable;
        private bool searchable;
        private string category;
        private string defaultValue;
        private bool serializable;
        private string format;
        private string editor;
        private string converter;
        private bool localizable;
        private bool alwaysExpanded;
        private bool designOnly;
        private bool allowNull;
        private bool sorted;
        private int order;
        private bool trackChanges;
        private bool refresh;
        private bool multiline;

        /// <summary>
        /// Visible and Serializable start as true; every other option keeps its default of false,
        /// null or zero until a setter changes it. Because the class carries Conditional("NEVER"),
        /// uses of this attribute reach compiled metadata only when the symbol NEVER is defined.
        /// </summary>
        public PropertyOptionsAttribute()
        {
            this.SetVisible(true);
            SetSerializable(true);
        }

        public bool GetRequired() 
        {
            return this.required;
        }

        public void SetRequired(bool value) 
        {
            this.required = value;
        }

        public bool GetVisible() 
        {
            return this.visible;
        }

        public void SetVisible(bool value) 
        {
            this.visible = value;
        }

        public string GetLabel() 
        {
            return this.label;
        }

        public void SetLabel(string value) 
        {
            this.label = value;
        }

        public string GetHint() 
        {
            return this.hint;
        }

        public void SetHint(string value) 
        {
            this.hint = value;
        }

        public bool GetReadOnly() 
        {
            return this.readOnly;
        }

        public void SetReadOnly(bool value) 
        {
            this.readOnly = value;
        }

        public bool GetBrowsable() 
        {
            return this.browsable;
        }

        public void SetBrowsable(bool value) 
        {
            this.browsable = value;
        }

        public bool GetSearchable() 
        {
            return this.searchable;
        }

        public void SetSearchable(bool value) 
        {
            this.searchable = value;
        }

        public string GetCategory() 
        {
            return this.category;
        }

        public void SetCategory(string value) 
        {
            this.category = value;
        }

        public string GetDefaultValue() 
        {
            return this.defaultValue;
        }

        public void SetDefaultValue(string value) 
        {
            this.defaultValue = value;
        }

        public bool GetSerializable() 
        {
            return this.serializable;
        }

        public void SetSerializable(bool value) 
        {
            this.serializable = value;
        }

        public string GetFormat() 
        {
            return this.format;
        }

        public void SetFormat(string value) 
        {
            this.format = value;
        }

        public string GetEditor() 
        {
            return this.editor;
        }

        public void SetEditor(string value) 
        {
            this.editor = value;
        }

        public string GetConverter() 
        {
            return this.converter;
        }

        public void SetConverter(string value) 
        {
            this.converter = value;
        }

        public bool GetLocalizable() 
        {
            return this.localizable;
        }

        public void SetLocalizable(bool value) 
        {
            this.localizable = value;
        }

        public bool GetAlwaysExpanded() 
        {
            return this.alwaysExpanded;
        }

        public void SetAlwaysExpanded(bool value) 
        {
            this.alwaysExpanded = value;
        }

        public bool GetDesignOnly() 
        {
            return this.designOnly;
        }

        public void SetDesignOnly(bool value) 
        {
            this.designOnly = value;
        }

        public bool GetAllowNull() 
        {
            return this.allowNull;
        }

        public void SetAllowNull(bool value) 
        {
            this.allowNull = value;
        }

        public bool GetSorted() 
        {
            return this.sorted;
        }

        public void SetSorted(bool value) 
        {
            this.sorted = value;
        }

        public int GetOrder() 
        {
            return this.order;
        }

        public void SetOrder(int value) 
        {
            this.order = value;
        }

        public bool GetTrackChanges() 
        {
            return this.trackChanges;
        }

        public void SetTrackChanges(bool value) 
        {
            this.trackChanges = value;
        }

        public bool GetRefresh() 
        {
            return this.refresh;
        }

        public void SetRefresh(bool value) 
        {
            this.refresh = value;
        }

        public bool GetMultiline() 
        {
            return this.multiline;
        }

        public void SetMultiline(bool value) 
        {
            this.multiline = value;
        }
    }

    // ------------------------------------------------------------

    /// <summary>
    /// Defines that a member is hidden in the API.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HiddenAPIAttribute : Attribute
    {
        /// <summary>
        /// Set only by the one-argument constructor; the parameterless constructor leaves it null.
        /// </summary>
        private string remarks;

        public HiddenAPIAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of <c>HiddenAPIAttribute</c>.
        /// </summary>
        /// <param name="remarks">Some remarks in here.</param>
        public HiddenAPIAttribute(string remarks)
        {
            this.Remarks = remarks;
        }

        /// <summary>
        /// Gets the hidden API remarks.
        /// </summary>
        public string Remarks 
        {
            get { return this.remarks; }
            private set { this.remarks = value; }
        }
    }

    // ------------------------------------------------------------

    /// <devdoc>
    ///    <para>
    ///       Specifies a description for a property or event.
    ///    </para>
    /// </devdoc>
    [AttributeUsage(AttributeTargets.All)]
    [System.Runtime.InteropServices.ComVisible(false)]
    internal sealed class XmlDocDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Per-instance flag so the lookup runs at most once for each attribute object; after it,
        /// DescriptionValue holds the result.
        /// </summary>
        private bool descriptionConverted;
        /// <summary>
        /// Shared by every instance; null until the first lookup, then an empty or filled table.
        /// StringDictionary stores keys in lower case, so lookups ignore case.
        /// </summary>
        private static StringDictionary whatsThis;

        public XmlDocDescriptionAttribute()
        {
        }

        public XmlDocDescriptionAttribute(string description) : base(description)
        {
        }

        private void LoadResFile()
        {
            // Example: an assembly loaded from Foo.dll gives Foo.xml in the same folder; when that
            // file does not exist the method returns and the table stays empty.
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string resFile = System.IO.Path.GetFileNameWithoutExtension(assemblyPath) + ".xml";
            string resPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assemblyPath), resFile);
            if (!System.IO.File.Exists(resPath))
                return;

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs or external
            // entities.
            doc.XmlResolver = null;
            doc.Load(resPath);

            // Only children of elements named members are read; each member's name attribute gives
            // the key and the inner text of its first child node gives the value.
            foreach (XmlNode xnMembers in doc.DocumentElement.ChildNodes)
                if (xnMembers.Name == "members")
                    foreach (XmlNode member in xnMembers.ChildNodes)
                    {
                        XmlAttribute memberName = member.Attributes["name"];
                        String name = null;
                        if (memberName != null)
                        {
                            name = memberName.Value;
                            if (name != null)
                            {
                                // The key is everything after the second dot. Example:
                                // "P:SysaVo.WinForms.Foo" has its first dot after "P:SysaVo" and
                                // its second after "WinForms", so the key is "Foo", and
                                // "P:SysaVo.WinForms.Foo.Bar" gives "Foo.Bar". With fewer than two
                                // dots the second IndexOf returns -1 and Substring(0) keeps the
                                // whole name.
                                int idx = name.IndexOf('.');
                                idx = name.IndexOf('.',idx+1);
                                name = name.Substring(idx+1);

                                // StringDictionary.Add throws ArgumentException for a key already
                                // present, so the first entry for a name is kept and later
                                // duplicates are dropped.
                                try
                                {
                                    WhatsThisTable.Add(name, member.ChildNodes[0].InnerText);
                                }
                                catch (ArgumentException)
                                {
                                }
                            }
                        }
                    }
        }

        /// <devdoc>
        ///    <para> Gets the description stored in this attribute.</para>
        /// </devdoc>
        public override string Description 
        {
            get 
            { 
                // The flag is set before the lookup, so a lookup that throws is not retried for
                // this instance and later reads return the original text.
                if (!this.descriptionConverted) 
                {
                    this.descriptionConverted = true; 
                    // The raw constructor text is the lookup key; the result replaces the stored
                    // description, so later reads return it directly.
                    this.DescriptionValue = GetWhatsThis(base.Description);
                }

                return base.Description; 
            }
        }

        private string GetWhatsThis(string originalDescription)
        {
            // The table is created before loading, so a missing file or bad XML still leaves a
            // non-null table and the file is not read again.
            if (WhatsThisTable == null) 
            {
                WhatsThisTable = new StringDictionary();
                // An XmlException stops loading; entries added before it stay in the table.
                try
                {
                    LoadResFile();
                }
                catch (XmlException)
                {
                }                
            }
            
            string description = WhatsThisTable[originalDescription];

            // No entry for the key: the original text is returned unchanged, so a plain
            // description still works.
            if (description == null) 
            {
                return originalDescription;
            }

            return description;
        }

        /// <summary>
        /// Static wrapper over whatsThis, shared by all instances.
        /// </summary>
        private static StringDictionary WhatsThisTable
        {
            get { return XmlDocDescriptionAttribute.whatsThis; }
            set { XmlDocDescriptionAttribute.whatsThis = value; }
        }
    }
}
