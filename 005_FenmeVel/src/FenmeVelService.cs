/*
 * Runs a Windows service. At construction it configures log4net from an XML file named in the app
 * settings, then creates a Manager and an UploadInstructionWatcher. On start it first makes sure
 * working folders exist, then starts the manager, then the upload watcher. Each stage logs its
 * errors instead of rethrowing them, so OnStart returns normally to the service control manager
 * even when a stage fails.
 */
using System;
using System.IO;
using System.Configuration;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Forms;

using log4net;
using log4net.Config;
using DorroTo;
namespace FenmeVel
{
    /// <summary>
    /// This class starts TALSAVEX service.
    /// </summary>
    public class FenmeVelService : ServiceBase
    {
        #region Global Variables
        /// <summary>
        /// Assigned only after log4net has been configured, and used by every error path in OnStart
        /// and CreateFolderStructure.
        /// </summary>
        private log4net.ILog log;
        /// <summary>
        /// Both workers are built once in the constructor and started in OnStart, the manager
        /// before the watcher.
        /// </summary>
        Manager objManager;
        UploadInstructionWatcher objUploadWatcher;
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components = null;
        #endregion

        #region  Class Constructor For TALSAVEXServer
        /// <summary>
        /// This will be the constructor for TALSAVEX Service.
        /// </summary>
        public FenmeVelService()
        {
            InitializeComponent();
            // This runs before the logger is fetched, so messages from OnStart go to the appenders
            // defined in the XML file.
            LogXMLConfiguration();
            log = log4net.LogManager.GetLogger(typeof(FenmeVelService));
            objManager = new Manager();
            objUploadWatcher = new UploadInstructionWatcher();
        }
        #endregion

        #region OnSation For TALSAVEXService
        /// <summary>
        /// This method will onSation for TALSAVEX Service.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                //Create the necessary folder structure.
                CreateFolderStructure();

                //This is an entry point for the service and this will call the main manager.
                log.Debug("In OnStart !! Starting Service");
                objManager.StartService();
                log.Debug("Service Started Successfully");

                // A watcher failure is caught here, so the manager, which is already started,
                // keeps running and the outer catch is not reached.
                try
                {
                    objUploadWatcher.StartWatch();
                }
                catch (Exception ex)
                {
                    log.Error("Error OnStart :: UploadWatcher", ex);
                }

            }
            catch (Exception ex)
            {
                // This swallows the exception, so the service still counts as running when
                // StartService fails; in that case the watcher is never started.
                log.Error("Error In OnStart", ex);
            }
        }
        #endregion

        #region OnStop For TALSAVEXService
        /// <summary>
        /// This method will onStop  for TALSAVEX Service.
        /// </summary>
        protected override void OnStop()
        {
        }

        #endregion

        #region Parse XML file for  log4net configuration
        /// <summary>
        /// This method configures log4net from the xml file named in the app settings.
        /// </summary>
        private static void LogXMLConfiguration()
        {
            string strKey = "log4netXML";
            // A missing key makes AppSettings return null, so Trim throws; the constructor has no
            // try, so the service object is not created.
            string strLOGxmlFileName = ConfigurationSettings.AppSettings[strKey].Trim();

            // The trimmed name is resolved against the executable's folder, so a setting of "
            // log.xml " becomes StartupPath\log.xml.
            string strlog4netFullPath = Application.StartupPath + "\\" + strLOGxmlFileName;
            XmlConfigurator.Configure(new System.IO.FileInfo(strlog4netFullPath));
        }
        #endregion

        /// <summary>
        /// Each folder is created only when it is absent, so repeated starts leave existing folders
        /// and their files alone. All but one sit beside the executable.
        /// </summary>
        public void CreateFolderStructure()
        {
                try
                {
                    if (!Directory.Exists(Application.StartupPath + "\\Request"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Request");

                    if (!Directory.Exists(Application.StartupPath + "\\Upload"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Upload");

                    if (!Directory.Exists(Application.StartupPath + "\\Response"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Response");

                    if (!Directory.Exists(Application.StartupPath + "\\Log"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Log");

                    if (!Directory.Exists(Application.StartupPath + "\\Upload"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Upload");

                    if (!Directory.Exists(Application.StartupPath + "\\Serial"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Serial");

                    // The Program Files folder that SpecialFolder.ProgramFiles returns depends on
                    // whether the process runs as 32-bit or 64-bit.
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\SelroVex\\Automation"))
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\SelroVex\\Automation");

                    if (!Directory.Exists(Application.StartupPath + "\\Activation"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Activation");
                }
                catch (Exception ex)
                {
                    // The first failing CreateDirectory ends the block, so the folders after it
                    // are skipped, yet OnStart still goes on to start the manager.
                    log.Error("Error in CreateFolderStructure", ex);
                }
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
        /// This sets the ServiceName that ServiceBase uses at run time; the name registered with
        /// Windows comes from ProjectInstaller.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            // 
            // FenmeVelService
            // 
            this.ServiceName = "Service1";

        }
        #endregion

    }//end of Class
}//end of namespace
