<%@ Application Language="C#" %>
<script runat="server">
    // The host's part: SharePoint signs each request in with Windows authentication; here every
    // request is the account that runs the web server.
    protected void Application_AuthenticateRequest(object sender, EventArgs e)
    {
        string account = Environment.UserDomainName + "\\" + Environment.UserName;
        Context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(account, "NTLM"), new string[0]);
    }
</script>
