/*
 * Registers the collection service with the Windows installer: the service process runs as
 * LocalSystem and the service starts automatically, with its display and service name built from
 * the product name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
    /// <summary>Windows Service installer; handles installing/uninstalling the service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        #region Designer generated code

        #region Declarations
        internal System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller1;
        internal System.ServiceProcess.ServiceInstaller ServiceInstaller1;
        /// <summary>
        /// Given the service name but not added to Installers, so only the process and service
        /// installers take part in installing and uninstalling.
        /// </summary>
        internal System.ServiceProcess.ServiceController ServiceController1;
        #endregion

        private System.ComponentModel.Container components = null;

        public ProjectInstaller()
            : base()
        {

            //This call is required by the Designer.
            InitializeComponent();

        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base installer
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName is set equal to DisplayName, so the service is registered as "Brabefen
        /// Diagnostic Manager Collection Service", the name SetRecoveryOptions passes to sc. It
        /// runs as LocalSystem and starts automatically.
        /// </summary>
        private void InitializeComponent()
        {
            #region Declarations
            this.ServiceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.ServiceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.ServiceController1 = new System.ServiceProcess.ServiceController();
            #endregion

            // 
            // ServiceProcessInstaller1
            // 
            this.ServiceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.ServiceProcessInstaller1.Password = null;
            this.ServiceProcessInstaller1.Username = null;
            // 
            // ServiceInstaller1
            // 
            this.ServiceInstaller1.Description = string.Format("This service handles the scheduled collection for {0}.", "Brabefen Diagnostic Manager");
            this.ServiceInstaller1.DisplayName = string.Format("{0} Collection Service", "Brabefen Diagnostic Manager");
            this.ServiceInstaller1.ServiceName = this.ServiceInstaller1.DisplayName;
            this.ServiceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ServiceController1
            // 
            this.ServiceController1.ServiceName = string.Format("{0} Collection Service", "Brabefen Diagnostic Manager");
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                                                                                      this.ServiceProcessInstaller1,
                                                                                      this.ServiceInstaller1});
        }

        #endregion
    }
}
