// Part of the Microsoft.SharePoint stand-in (Microsoft.SharePoint.dll is not served here): what the
// web parts' feature receiver and Helper call on the farm's administration objects. A web
// application keeps its web.config modifications in a list; ApplyWebConfigModifications writes them
// into that application's web.config document (held in memory, WebConfig).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Xml;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        public Collection<SPWebConfigModification> WebConfigModifications { get; } = new Collection<SPWebConfigModification>();

        public SPPolicyCollection Policies { get; } = new SPPolicyCollection();

        /// <summary>The web.config as the last ApplyWebConfigModifications left it.</summary>
        public XmlDocument WebConfig { get; private set; }

        public SPWebService WebService
        {
            get { return Farm.Services.GetValue<SPWebService>(string.Empty); }
        }

        /// <summary>The in-memory farm already holds every change: there is no configuration database to write to.</summary>
        public void Update()
        {
        }

        internal void ApplyWebConfig()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<configuration />");
            foreach (SPWebConfigModification modification in WebConfigModifications)
            {
                XmlNode parent = doc;
                foreach (string name in modification.Path.Split('/'))
                    parent = parent.SelectSingleNode(name) ?? parent.AppendChild(doc.CreateElement(name));
                if (parent.SelectSingleNode(modification.Name) == null)
                {
                    XmlDocumentFragment node = doc.CreateDocumentFragment();
                    node.InnerXml = modification.Value;
                    parent.AppendChild(node);
                }
            }
            WebConfig = doc;
        }
    }

    public partial class SPWebService
    {
        /// <summary>Writes each web application's modifications into its web.config.</summary>
        public void ApplyWebConfigModifications()
        {
            foreach (SPWebApplication webApplication in Farm.WebApplications)
                webApplication.ApplyWebConfig();
        }
    }

    public partial class SPWebConfigModification
    {
        public enum SPWebConfigModificationType
        {
            EnsureChildNode = 0
        }

        /// <summary>XPath of the parent node, from the configuration element down.</summary>
        public string Path { get; set; }
        /// <summary>XPath, relative to Path, that finds the node once it is there.</summary>
        public string Name { get; set; }
        /// <summary>The node's XML.</summary>
        public string Value { get; set; }
        public string Owner { get; set; }
        public SPWebConfigModificationType Type { get; set; }
    }

    public partial class SPPolicy
    {
        public string UserName { get; internal set; }
    }

    public partial class SPPolicyCollection : List<SPPolicy>
    {
        public SPPolicy this[string userName]
        {
            get
            {
                SPPolicy policy = Find(p => string.Equals(p.UserName, userName, StringComparison.OrdinalIgnoreCase));
                if (policy == null)
                    throw new ArgumentException("No policy for " + userName + ".");
                return policy;
            }
        }
    }
}

namespace Microsoft.SharePoint.Administration.Claims
{
    public partial class SPClaimProviderManager
    {
        public static SPClaimProviderManager Local { get; } = new SPClaimProviderManager();

        /// <summary>The identity as an encoded claim: i:0#.&lt;w|f&gt;|[provider|]name (Windows or forms sign-in).</summary>
        public string GetUserIdentifierEncodedClaim(IIdentity identity)
        {
            if (identity is WindowsIdentity)
                return "i:0#.w|" + identity.Name;
            return "i:0#.f|" + identity.AuthenticationType.ToLowerInvariant() + "|" + identity.Name;
        }
    }
}
