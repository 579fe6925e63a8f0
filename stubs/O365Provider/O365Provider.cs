// Stand-in for the SharePoint Online (Office 365) page provider: SharePoint Online sign-in cannot be had
// here, so asking it for a token says so and nothing is loaded.
using System;

namespace Brabefen.Cloud.Monitor.Pages.Provider.O365
{
    public class O365Provider : BrabefenMonitorPageBase
    {
        public override Boolean RequiresToken
        {
            get { return true; }
        }

        public override String GetAccessToken()
        {
            isTokenFetched = true;
            throw new NotSupportedException("SharePoint Online sign-in is not available here (stand-in provider).");
        }
    }
}
