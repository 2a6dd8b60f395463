/*
 * Registers the service with Windows at install time. The RunInstaller attribute lets install
 * tools find this class. Its constructor builds a process installer that runs the service under
 * LocalSystem and a service installer that sets the service's name and automatic start. Both are
 * added to Installers, which the install run executes.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
namespace FenmeVel
{
    /// <summary>
    /// This class performs transactions for serviceInstall ,serviceProcess for TALSAVEX service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller2;
        private ServiceInstaller serviceInstaller2;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler is attached to AfterInstall but has an empty body, so installation adds no
        /// step after the process installer runs.
        /// </summary>
        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Runs under LocalSystem, so the null user name and password are never used. The service
        /// registers as "TALSAVEX4.0" and starts automatically at boot.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller2 = new ServiceProcessInstaller();
            this.serviceInstaller2 = new ServiceInstaller();
            // 
            // serviceProcessInstaller2
            // 
            this.serviceProcessInstaller2.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller2.Password = null;
            this.serviceProcessInstaller2.Username = null;
            this.serviceProcessInstaller2.AfterInstall += new InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
            // 
            // serviceInstaller2
            // 
            this.serviceInstaller2.DisplayName = "TALSAVEX4.0";
            this.serviceInstaller2.ServiceName = "TALSAVEX4.0";
            this.serviceInstaller2.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller2,
            this.serviceInstaller2});

        }
        #endregion
    }
}
