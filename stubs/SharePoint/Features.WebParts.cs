// Part of the Microsoft.SharePoint stand-in (Microsoft.SharePoint.dll is not served here): feature
// receivers, layouts pages and the namespaces the web parts import. The host that activates a
// feature hands its receiver the feature and the object (e.g. a web application) it is active on.
namespace Microsoft.SharePoint
{
    public abstract partial class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }
    }

    public partial class SPFeatureReceiverProperties
    {
        public SPFeatureReceiverProperties(SPFeature feature)
        {
            Feature = feature;
        }

        public SPFeature Feature { get; private set; }
    }

    public partial class SPFeature
    {
        public SPFeature(object parent)
        {
            Parent = parent;
        }

        /// <summary>The farm, web application, site or web the feature is active on.</summary>
        public object Parent { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>Base of the pages under _layouts.</summary>
    public partial class LayoutsPageBase : System.Web.UI.Page
    {
    }
}

namespace Microsoft.SharePoint.Utilities
{
    /// <summary>Present so the namespace the web parts import exists; they call none of its members.</summary>
    public static partial class SPUtility
    {
    }
}

namespace Microsoft.SharePoint.Security
{
    /// <summary>Present so the namespace the feature receiver imports exists; it uses none of it.</summary>
    public sealed partial class SharePointPermissionAttribute : System.Attribute
    {
    }
}
