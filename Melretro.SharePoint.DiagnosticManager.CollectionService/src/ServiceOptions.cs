using System;
using System.Management;
using System.ServiceProcess;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
    public class ServiceOptions
    {
        public static string InteractWithDesktop(ServiceController serviceController)
        {
            return InteractWithDesktop(serviceController, false);
        }
        public static string InteractWithDesktop(ServiceController serviceController, bool startService)
        {
            try
            {
                ConnectionOptions conOp = new ConnectionOptions();
                conOp.Impersonation = ImpersonationLevel.Impersonate;
                ManagementScope scope = new ManagementScope(@"root\CIMV2", conOp);
                scope.Connect();

                // Escapes the name for the WMI object path key; backslashes first so the added
                // escapes are not doubled, e.g. O'Neil becomes O\'Neil.
                var serviceName = serviceController.ServiceName.Replace("\\", "\\\\").Replace("'", "\\'");
                var wmiservPath = "Win32_Service.Name='" + serviceName + "'";

                var wmiService = new ManagementObject(wmiservPath);
                // Obtain in-parameters for the method
                var inParams = wmiService.GetMethodParameters("Change");

                //resulting object of GetMethodParameters is beginning of the input parameters for service method Change. All parameters are preset to DontChangeValues( pls refer to WMI documentation)
                //change the input parameter

                inParams["DesktopInteract"] = true;
                //now we set input parameter to object wmiService
                wmiService.InvokeMethod("Change", inParams, null);
                // The service starts only after Change has been invoked without an exception.
                if (startService)
                    serviceController.Start();
            }
            catch (Exception ex)
            {
                // Every failure, whether connecting, finding the service or starting it, surfaces
                // as this exception with the original as its inner exception.
                throw new Exception("Interaction with desktop request failed", ex);
            }

            // On success the result is always an empty string.
            return string.Empty;
        }
    }
}
