/*
 * Checks that the feature receiver adds its web.config modifications to the web application when
 * activated, and that deactivation removes only the modifications it owns. xUnit builds a new
 * instance for each test, so the constructor gives every test a freshly loaded farm and a request
 * as the test user. Farm.NewFarm must run before Farm.Request, and both before SPContext is read,
 * because the web application comes from the current request's site. Dispose clears the request so
 * the next test does not inherit its user.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ObviRo.WebParts.Features.EventReceivers;
using System.Web;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>The feature receiver's web.config modifications on the stand-in's web application.</summary>
    public class FeatureReceiverTests : IDisposable
    {
        private readonly SPWebApplication app;
        private readonly SPFeatureReceiverProperties properties;
        private readonly EventReceiversEventReceiver receiver = new EventReceiversEventReceiver();

        public FeatureReceiverTests()
        {
            Farm.NewFarm();
            Farm.Request(@"CONTOSO\alice");
            app = SPContext.Current.Site.WebApplication;
            // The properties wrap a feature built on app, so the assertions read the same
            // modification collection that the receiver changes.
            properties = new SPFeatureReceiverProperties(new SPFeature(app));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void ActivationAddsTheModificationsAndDeactivationRemovesThem()
        {
            receiver.FeatureActivated(properties);
            // Activation must add exactly four entries, all under one owner name; the next
            // assertion then proves that deactivation removes by that owner.
            Assert.Equal(4, app.WebConfigModifications.Count);
            Assert.All(app.WebConfigModifications, m => Assert.Equal("BW HelpDesk Controls", m.Owner));

            receiver.FeatureDeactivating(properties);
            Assert.Empty(app.WebConfigModifications);
        }

        [Fact]
        public void DeactivationLeavesOtherOwnersModifications()
        {
            // This entry has a different owner and is added before activation, so it must survive
            // both calls as the only remaining entry.
            var other = new SPWebConfigModification { Path = "configuration/appSettings", Name = "add[@key='Other']", Value = "<add key='Other' value='1' />", Owner = "Other" };
            app.WebConfigModifications.Add(other);
            receiver.FeatureActivated(properties);
            receiver.FeatureDeactivating(properties);
            Assert.Equal(new[] { other }, app.WebConfigModifications);
        }
    }
}
