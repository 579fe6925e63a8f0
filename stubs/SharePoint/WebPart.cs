// Stand-in for Microsoft.SharePoint.WebPartPages.WebPart (Microsoft.SharePoint.dll is not served
// here): SharePoint's web part base, an ASP.NET web part.
namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
    }
}
