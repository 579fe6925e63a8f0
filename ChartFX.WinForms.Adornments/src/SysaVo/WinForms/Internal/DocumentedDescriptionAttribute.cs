/*
 * Turns a description given as a short member name into the summary text from an XML file named
 * after the executing assembly and stored beside it. The first read of Description on an instance
 * looks the name up once and stores the result. The lookup table is static and shared by all
 * instances. It is filled only while empty, from each child of the "members" element, keyed by the
 * trimmed name and holding the text of that child's first node. Names not found fall back to the
 * short name itself.
 */
using System;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.IO;

namespace SysaVo.WinForms.Internal {

  [ComVisible(false)]
  [AttributeUsage(AttributeTargets.All)]
  sealed class DocumentedDescriptionAttribute : DescriptionAttribute {

    /// <summary>
    /// Per instance: the lookup runs once, even when it finds nothing.
    /// </summary>
    private bool mbIsLoaded = false;
    /// <summary>
    /// Shared table; stays empty if the file is missing or has no named members, so every new
    /// instance tries loading again.
    /// </summary>
    private static StringDictionary s_descriptions;

    public DocumentedDescriptionAttribute() {
    }

    public DocumentedDescriptionAttribute(string description) : base(description) { }

    private void LoadDescriptions() {
      string exefile, xmlFile;

      exefile = Assembly.GetExecutingAssembly().Location;
      xmlFile = Path.GetFileNameWithoutExtension( exefile ) + ".xml";
      xmlFile = Path.Combine( Path.GetDirectoryName( exefile ), xmlFile );

      if ( File.Exists( xmlFile ) ) {

        XmlDocument document = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while loading.
        document.XmlResolver = null;

        document.Load( xmlFile );

        foreach ( XmlNode xmlNode in document.DocumentElement.ChildNodes ) {
          if ( xmlNode.Name == "members" ) {
            foreach ( XmlNode childNode in xmlNode.ChildNodes ) {
              XmlAttribute nameAttribute = childNode.Attributes[ "name" ];
              if ( nameAttribute != null ) {
                string name = nameAttribute.Value;
                if ( name != null ) {
                  // remove namespace qualification of property name,
                  // because description comment only quotes the short name.
                  int dot = name.IndexOf( '.' );
                  // Cuts everything up to the second dot, e.g. "P:A.B.C" has dots at 3 and 5,
                  // leaving "C". With one dot, or none, the second search gives -1 and the whole
                  // name is kept.
                  dot = name.IndexOf( '.', dot + 1 );
                  name = name.Substring( dot + 1 );
                  try {
                    // short names can collide; the first one is kept
                    Descriptions.Add( name, childNode.ChildNodes[ 0 ].InnerText );
                  } catch ( ArgumentException ) {
                  }
                }
              }
            }
          }
        }
      }
    }

    public override string Description {
      get {
        if ( !mbIsLoaded ) {
          // Set before the lookup, so a failing load is not retried by this instance.
          this.mbIsLoaded = true;
          this.DescriptionValue = this.GetDescription( base.Description );
        }
        return base.Description;
      }
    }

    private string GetDescription( string shortName ) {
      string description;

      if ( Descriptions == null )
        Descriptions = new StringDictionary();

      if ( Descriptions.Count == 0 ) {
        // A malformed XML file is ignored, and descriptions fall back to short names; file access
        // errors are not caught here.
        try {
          LoadDescriptions();
        } catch ( XmlException ) {
        }
      }

      description = Descriptions[ shortName ];

      if ( description == null ) {
        description = shortName;
      }

      return description;
    }

    static StringDictionary Descriptions { get { return s_descriptions; } set { s_descriptions = value; } }
  }
}
