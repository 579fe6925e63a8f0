using System;
using System.Runtime.Remoting;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>
    /// ServiceEngine publishes the web interface at Constants.CoreWebRemoteURI while it runs. (Only
    /// calls without DataSets go over the channel here: once System.Web has taken over this
    /// process's configuration, outside a web application it can't read a DataSet's schema.)
    /// </summary>
    public class PublishTests : IClassFixture<Rows>
    {
        public PublishTests(Rows rows)
        {
        }

        [Fact]
        public void ServiceEnginePublishesTheWebInterfaceWhileItRuns()
        {
            CoreGlobals.CollectionService_DefaultTcpPort = Farm.FreePort();
            string url = string.Format("tcp://localhost:{0}/{1}", CoreGlobals.CollectionService_DefaultTcpPort, Constants.CoreWebRemoteURI);
            string status, error;
            Assert.Equal(9, new CoreWebService().GetSchedulerState(out status, out error, ""));

            ServiceEngine.Instance.Start();
            try
            {
                var web = (ICoreWebInterface)Activator.GetObject(typeof(ICoreWebInterface), url);
                Assert.Equal(6, web.GetSchedulerState(out status, out error, ""));
                Assert.Equal("Running", status);
                string version, dbVersion;
                web.GetManagementServiceInfo(out version, out dbVersion, "");
                Assert.Equal("1.0", dbVersion);
            }
            finally
            {
                ServiceEngine.Instance.Stop();
            }
            Assert.Equal(9, new CoreWebService().GetSchedulerState(out status, out error, ""));
            Assert.Equal("Stopped", status);
        }
    }
}
