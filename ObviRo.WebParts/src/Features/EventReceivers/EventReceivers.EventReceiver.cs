/*
 * A feature receiver that adds chart image handler entries to the web application's web.config
 * when the feature is activated, and removes them when it is deactivated. The changes array gives
 * each entry's parent XPath, identifying XPath name, XML value and owner. FeatureActivated turns
 * each entry into an EnsureChildNode modification, stores the collection and applies it.
 * FeatureDeactivating finds stored modifications by owner and name, removes them, then stores and
 * applies again. Both need the feature's parent to be a web application.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web.Script.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
namespace ObviRo.WebParts.Features.EventReceivers
{
  /// <summary>
  /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
  /// </summary>
  /// <remarks>
  /// The GUID attached to this class may be used during packaging and should not be modified.
  /// </remarks>

  [Guid("36e252d9-4030-423b-bfa6-23228cd1046e")]
  public class EventReceiversEventReceiver : SPFeatureReceiver
  {

    const string modPath = "configuration/system.web/httpHandlers";
			const string modName = "add[@path='ChartImage.axd']";
			const string modValue = "<add path='ChartImage.axd' verb='*' type='Telerik.Web.UI.ChartHttpHandler, Telerik.Web.UI, Version=2011.3.1115.35, Culture=neutral, PublicKeyToken=121fae78165ba3d4' validate='false' />";
			const string modOwner = "BW HelpDesk Controls";

    /// <summary>
    /// Holder for one web.config entry: the parent XPath, an XPath that identifies the node, the
    /// XML to insert and the owner tag.
    /// </summary>
    public class modChange
    {
        public string modPath;
        public string modName;
        public string modValue;
        public string modOwner;
    }

    /// <summary>
    /// The four entries are a SafeControl for the charting assembly, the ChartImg.axd handler for
    /// the classic and the integrated pipeline, and an appSettings key for the handler's image
    /// storage. All four share one owner, which deactivation matches on.
    /// </summary>
    modChange[] changes = new modChange[] { 
        new modChange { 
            modPath = "configuration/SharePoint/SafeControls", 
            modName = "SafeControl[@Assembly=\"System.Web.DataVisualization, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35\"]", 
            modValue = "<SafeControl Assembly=\"System.Web.DataVisualization, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35\" Namespace=\"System.Web.UI.DataVisualization.Charting\" TypeName=\"*\" Safe=\"True\" AllowRemoteDesigner=\"True\" />", 
            modOwner = "BW HelpDesk Controls" }, 
        new modChange { 
             modPath = "configuration/system.web/httpHandlers", 
            modName = "add[@path=\"ChartImg.axd\"]", 
            modValue = "<add path=\"ChartImg.axd\" verb=\"*\" type=\"System.Web.UI.DataVisualization.Charting.ChartHttpHandler, System.Web.DataVisualization, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35\" validate=\"false\" />", 
            modOwner = "BW HelpDesk Controls" },
        new modChange { 
            modPath = "configuration/system.webServer/handlers", 
            modName = "add[@name=\"ChartImageHandler\"]", 
            modValue = "<add name=\"ChartImageHandler\" preCondition=\"integratedMode\" verb=\"GET,HEAD,POST\" path=\"ChartImg.axd\" type=\"System.Web.UI.DataVisualization.Charting.ChartHttpHandler, System.Web.DataVisualization, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35\" />", 
            modOwner = "BW HelpDesk Controls" },
        new modChange { 
            modPath = "configuration/appSettings", 
            modName = "add[@key=\"ChartImageHandler\"]", 
            modValue = "<add key=\"ChartImageHandler\" value=\"storage=memory;timeout=20;\" />", 
            modOwner = "BW HelpDesk Controls" },
        };

    public override void FeatureActivated(Microsoft.SharePoint.SPFeatureReceiverProperties properties)
        {
            // The as cast yields null unless the feature is scoped to a web application.
            SPWebApplication app = properties.Feature.Parent as SPWebApplication;

            foreach (modChange mod in changes)
            {
                var modification = new SPWebConfigModification();
                modification.Path = mod.modPath;
                modification.Name = mod.modName;
                modification.Value = mod.modValue;
                modification.Owner = mod.modOwner;
                // EnsureChildNode adds the Value node under Path only when no node matches Name.
                modification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;
                app.WebConfigModifications.Add(modification);
            }
            // Update stores the changed collection first, and ApplyWebConfigModifications then
            // writes the stored collection into web.config.
            app.Update();
            app.WebService.ApplyWebConfigModifications();
        }
        public override void FeatureDeactivating(Microsoft.SharePoint.SPFeatureReceiverProperties properties)
        {
            // Any exception while finding or removing entries is caught and discarded, so
            // deactivation itself does not fail.
            try
            {
                SPWebApplication app = properties.Feature.Parent as SPWebApplication;
                SPWebConfigModification mod = null;

                foreach (modChange change in changes)
                {
                    foreach (var modification in app.WebConfigModifications)
                    {
                        // A stored modification matches only when both its owner and its Name are
                        // equal to the change's, so entries with other owners stay.
                        if (modification.Owner == change.modOwner && modification.Name == change.modName)
                        {
                            mod = modification;
                            break;
                        }
                    }
                    if (mod != null)
                    {
                        app.WebConfigModifications.Remove(mod);
                    }

                }
                // Storing and reapplying the collection takes the removed nodes out of web.config.
                app.Update();
                app.WebService.ApplyWebConfigModifications();
            }
            catch { }
        }
    }
}
