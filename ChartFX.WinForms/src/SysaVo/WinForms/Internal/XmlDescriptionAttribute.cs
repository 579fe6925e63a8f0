using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Xml;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Specifies a description for a property.
	/// Redefined to read the description from the assembly's XML documentation file.
	/// </summary>
	[ComVisible(false)]
	[AttributeUsage(AttributeTargets.All)]
	sealed class XmlDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the XmlDescriptionAttribute class.
		/// </summary>
		public XmlDescriptionAttribute()
		{
		}
		/// <summary>
		/// Initializes a new instance of the XmlDescriptionAttribute class.
		/// </summary>
		public XmlDescriptionAttribute(string description) : base(description)
		{
		}
		bool descriptionValueInitialized = false;
		/// <summary>
		/// Gets the description, looked up in the XML documentation file.
		/// </summary>
		public override string Description
		{
			// The lookup runs once per attribute instance, and afterwards the cached base value is
			// returned.
			get
			{
				if (!descriptionValueInitialized)
				{
					// The flag is set before the lookup, so a failed lookup still counts as done
					// and is never retried.
					descriptionValueInitialized = true;
					// get value from the xml file
					DescriptionValue = ReadString(base.Description);
				}
				return base.Description;
			}
		}

		#region reading text from resources
		//--------
		private static StringDictionary xmlResources = null;
		// Read single line from xml resources
		private string ReadString(string key)
		{
			// The dictionary is shared by all instances and filled on first use; concurrent first
			// calls are not serialized.
			if (xmlResources == null)
			{
				xmlResources = new StringDictionary();
				// A malformed file leaves the dictionary partly filled or empty, and lookups then
				// fall back to the key.
				try
				{
					LoadXmlDocument();
				}
				catch (XmlException)
				{
				}
			}
			string val = xmlResources[key];
			// An unknown key returns itself, so the constructor text serves as the fallback
			// description.
			return (val == null) ? key : val;
		}
		// Load string resources from the co-named xml file
		private void LoadXmlDocument()
		{
			string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().Location;
			string xmlFileName = System.IO.Path.GetFileNameWithoutExtension(assemblyName) +
				".xml";
			// The documentation file is expected next to the assembly with the same base name, for
			// example Charts.dll pairs with Charts.xml.
			string xmlPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assemblyName),
				xmlFileName);
			if (System.IO.File.Exists(xmlPath))
			{
				XmlDocument document = new XmlDocument();
				// A null resolver stops external entities and DTDs in the documentation file from
				// being fetched.
				document.XmlResolver = null;
				document.Load(xmlPath);
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					if (node.Name == "members")
					{
						foreach (XmlNode item in node.ChildNodes)
						{
							XmlAttribute xmlAtt = item.Attributes["name"];
							string name = null;
							if (xmlAtt != null)
							{
								name = xmlAtt.Value;
							}
							if (name != null)
							{
								// These two searches cut off the member-kind prefix and the first
								// namespace segment, for example "P:Ns.Type.Prop" becomes
								// "Type.Prop". With fewer dots, IndexOf returns -1 and the whole
								// name is kept.
								int start = name.IndexOf('.');
								start = name.IndexOf('.', start + 1);
								name = name.Substring(start + 1);
								try
								{
									// Duplicate names throw ArgumentException and are skipped, so
									// the first entry wins. An item with no children is skipped.
									if (item.HasChildNodes)
										xmlResources.Add(name, item.ChildNodes[0].InnerText);
								}
								catch (ArgumentException)
								{
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
