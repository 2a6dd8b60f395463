/*
 * Runs a polling loop that, on each timer tick, reloads an XML agent configuration from a Serial
 * folder beside the executable and starts a navigation run for each dealer whose schedule is due.
 * Ticks never overlap, because OnTimer stops the timer while manage runs and restarts it
 * afterwards. The static busySession list is the shared gate. OpenInstance proceeds only while the
 * list is empty, and CreateProcess adds the session name before navigation starts, so further
 * dealers and ticks are turned away while it holds an entry. StartService must run first;
 * otherwise StopService hits a null timer and only logs the error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DorroTo.dwwmonitorref;
using log4net;
using EvraFen;

namespace DorroTo
{
    public class Manager
    {
        /// <summary>
        /// Created in StartService; the other members that use it assume StartService has already
        /// run.
        /// </summary>
        private System.Timers.Timer _timer;      
        private string mutexName;
        string prefix;        
        string dealerCode;
        bool created;
        /// <summary>
        /// Process-wide list of the session names (prefix plus dealer code) that are navigating; a
        /// non-empty list blocks OpenInstance and makes CreateProcess wait.
        /// </summary>
        public static List<string> busySession = new List<string>();
        private ILog log = LogManager.GetLogger(typeof(Manager));
        TORVORIXAutomationServiceClient objServiceRef;
        /// <summary>
        /// Public and static, and replaced by manage on every tick, including with null when no
        /// configuration file is found.
        /// </summary>
        public static PCAgentConfiguration configObj = null;

        /// <summary>
        /// Method Calls method which intialises and runs a timer
        /// </summary>
        public void StartService()
        {
            try
            {               
                _timer = new System.Timers.Timer();
                // The MutexWait setting doubles as the polling period in milliseconds, with a
                // fallback of 500.
                _timer.Interval = GetMutexWaitInterval();
                _timer.Enabled = true;
                // Elapsed is raised on a thread-pool thread, so OnTimer and everything it calls
                // run off the thread that called StartService.
                _timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);                
                _timer.Start();
            }
            catch (Exception ex)
            {
                log.Error("Error Found In StartService", ex);
            }
        }

        /// <summary>
        /// Method Gets Called to after every n seconds and calls the manage method to do its default functionality
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnTimer(object source, ElapsedEventArgs e)
        {
            try
            {
                // Stopping first keeps a long navigation inside manage from being re-entered by
                // the next tick, and the restart in finally resumes polling even after an error.
                _timer.Stop();
                manage();
            }
            catch (Exception ex)
            {
                log.Error("Error Found In OnTimer", ex);
            }
            finally
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// Stops the timer
        /// </summary>
        public void StopService()
        {
            try
            {
                // Removing a new delegate instance works because delegates compare by target and
                // method, so this detaches the handler that StartService added.
                _timer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimer);
                _timer.Stop();
            }
            catch (Exception ex)
            {
                log.Error("Error Found In StopService", ex);
            }
        }
                
        /// <summary>
        /// Method Used to load the configuration and open an instance for each dealer that is due
        /// </summary>
        private void manage()
        {
            try
            {                
               // Reloaded on each tick, so changes to the XML file take effect on the next pass
               // without a restart.
               configObj = GetSessionConfiguration();
                // With no configuration file yet, or a read error, there is nothing to schedule on
                // this pass.
                if (Object.ReferenceEquals(configObj, null))
                    return;               

                SessionAllocation sessAlloc = new SessionAllocation();
                foreach (Dealer dealer in configObj.Dealers)
                {
                    
                    // Bidirectional work takes precedence: a dealer due for both gets only the
                    // bidirectional instance, and extraction is considered only when bidirection
                    // is not due.
                    if (sessAlloc.isTimeForBidirection(dealer))
                    {                        
                            OpenInstance(configObj.BidirectionalPrefix, dealer.DealerCode);
                    }
                    else if (sessAlloc.isTimeForReportExtraction(dealer))
                    {                        
                            OpenInstance(configObj.ExtractionPrefix, dealer.DealerCode);
                    }
                }               
            }
            catch (Exception ex)
            {
                log.Error("Error Found In Manage", ex);
            }
        }

        /// <summary>
        /// Method Used to Open the given Instance if no session is busy
        /// </summary>
        /// <param name="prefix">Instance prefix</param>
        /// <param name="dealerCode">Dealer code</param>
        /// <returns>boolean Value incicating the sucess and failur value</returns>
        private bool  OpenInstance(string prefix,string dealerCode)
        {
            bool retVal = false;
            try
            {                
                // The instance name is the prefix followed by the dealer code; prefix "P" and
                // dealer "123" give "P123", which CreateProcess uses as both the mutex name and
                // the session id.
                string strappname = prefix + dealerCode;
                log.Debug("Try to OpenInstance with MutexName" + strappname);
                // Only one session may run at a time, across all dealers.
                if (busySession.Count == 0)
                {
                    // A missing Purge setting converts to false; any other text that is not "true"
                    // or "false" throws, is logged below, and leaves retVal false.
                    bool blPurge = Convert.ToBoolean(ConfigurationManager.AppSettings["Purge"]);
                    Logger objLogger = new Logger(strappname, blPurge);
                    
                    log.Debug("blPurge=" + blPurge);

                    log.Debug("Start Navigation with mutex=" + strappname);
                    retVal = CreateProcess(strappname,dealerCode,prefix);
                    log.Debug("OpenInstance with MutexName" + strappname);
                }
                else
                {
                    log.Debug(busySession.Count.ToString());
                    // Reached only when the list is non-empty, so index 0 exists.
                    log.Debug(busySession[0].ToString());
                    log.Debug("Unable to  OpenInstance with MutexName" + strappname);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Found In OpenInstance",ex);
            }
            return retVal;
        }

        /// <summary>
        /// Method Used to Get The Wait intervel From the App.config
        /// </summary>
        /// <returns>WaitInterval value</returns>
        private int GetMutexWaitInterval()
        {
            // A missing setting makes int.Parse throw ArgumentNullException, so both a missing
            // value and a non-numeric one fall back to 500 ms; for example, "abc" gives 500 and
            // "2000" gives 2000.
            string strWait = ConfigurationManager.AppSettings["MutexWait"];
            
            int iWait = 0;
            try
            {
                iWait = int.Parse(strWait);
            }
            catch (Exception)
            {
                iWait = 500;
            }
            return iWait;
        }

        /// <summary>
        /// Method Used to Read the XML Serial file and Return the Seriakl file object if not Returns Null
        /// </summary>
        /// <returns>SerialFileObeject or Null</returns>
        public PCAgentConfiguration GetSessionConfiguration()
        {
            PCAgentConfiguration serialObject = null;
            string serialNumber = "";
            try
            {
                serialNumber = System.Configuration.ConfigurationSettings.AppSettings["SerialKey"];

                // A blank key, or one still holding the placeholder marker, counts as no key, so
                // the search pattern becomes "*.xml" and matches any XML file.
                if (string.IsNullOrEmpty(serialNumber) || serialNumber.Contains("-SERIALKEY-"))
                {
                    serialNumber = "";
                }

                // Creating the folder first lets the file search run on a fresh install instead of
                // throwing DirectoryNotFoundException.
                DirectoryInfo serialDir = new DirectoryInfo(Application.StartupPath + "\\Serial");
                if (!serialDir.Exists)
                {
                    serialDir.Create();
                }

                // With the key "K1" the pattern is "K1*.xml"; only the first file returned is
                // used, even when several match.
                FileInfo[] serialFiles = serialDir.GetFiles(serialNumber + "*.xml");
                if (serialFiles.Length > 0)
                {
                    string SerialFilePath = serialFiles[0].FullName;
                    Serialization Xmlobject = new Serialization(SerialFilePath, typeof(PCAgentConfiguration));
                    // A deserialisation failure is caught below and yields null, the same result
                    // as when no file exists.
                    serialObject = (PCAgentConfiguration)Xmlobject.DeserializeToObject();

                }
                else
                {
                    log.Debug("Waiting for Configurarion XML File." + serialDir.FullName + "\\" + serialNumber);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in GetSessionConfiguration", ex);
            }
            return serialObject;
        }

        /// <summary>
        /// Method Used to Read the XML Serial file and Return the Seriakl file object if not Returns Null
        /// </summary>
        /// <returns>SerialFileObeject or Null</returns>
        public PCAgentConfiguration LoadSessionConfiguration()
        {
            PCAgentConfiguration serialObject = null;
            try
            {

                DirectoryInfo serialDir = new DirectoryInfo(Application.StartupPath + "\\Serial");
                if (!serialDir.Exists)
                {
                    serialDir.Create();
                }

                // Unlike GetSessionConfiguration, no serial-key filter applies here: any XML file
                // in the folder qualifies.
                FileInfo[] serialFiles = serialDir.GetFiles("*.xml");
                if (serialFiles.Length > 0)
                {
                    string SerialFilePath = serialFiles[0].FullName;
                    Serialization Xmlobject = new Serialization(SerialFilePath, typeof(PCAgentConfiguration));
                    serialObject = (PCAgentConfiguration)Xmlobject.DeserializeToObject();

                }
                else
                {
                    log.Debug("Waiting for LoadSessionConfiguration XML File." + serialDir.FullName);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in LoadSessionConfiguration", ex);
            }
            return serialObject;
        }

        /// <summary>
        /// Method waits until no session is busy, marks the session busy and starts the navigation
        /// </summary>
        /// <param name="strMutexName">Mutex Name</param>
        /// <param name="dealerCode">Dealer code</param>
        /// <param name="prefix">Instance prefix</param>
        /// <returns>Boolean success Value</returns>
        private bool CreateProcess(string strMutexName,string dealerCode,string prefix)
        {            
            try
            {             
                string strsessionId = prefix+dealerCode;
                // Re-checks every 30 seconds until busySession empties; when called from
                // OpenInstance the list is already empty, so the loop body is skipped.
                while (IsFileScanRuning())
                {
                    Thread.Sleep(30000);
                    log.Debug("TorvorixAgent Process is Already Running");
                    if (!IsFileScanRuning())                    
                    {
                        log.Debug("TorvorixAgent : File Scan Process is Now Done");
                        break;
                    }
                }
                NavigateXML objNavigateXML = new NavigateXML(strMutexName, strsessionId,
                              dealerCode, ConfigurationManager.AppSettings["TestingMode"],prefix);

                // Marks the session busy before navigation, so from here on OpenInstance turns
                // other dealers away and IsFileScanRuning reports true.
                busySession.Add(strMutexName);

                // Navigation runs synchronously on the timer thread, and the timer stays stopped
                // until it returns.
                objNavigateXML.doNavigate();
            }
            catch (Exception ex)
            {
                log.Error("Error occured in CreateProcess method:", ex);
            }
            // Returns true even when construction or navigation threw, so the return value cannot
            // reveal a failure.
            return true;
        }
                        
        /// <summary>
        /// Method Cehck The Running Operations
        /// </summary>
        /// <returns></returns>
        private bool IsFileScanRuning()
        {
            try
            {
                // Despite its name, this only checks whether any session is marked busy.
                if (Manager.busySession.Count > 0)
                {
                    log.Debug("IsExtractionRuning=true");
                    return true;
                }
            }
            catch (Exception ex) { log.Error("Error In IsFileScanRuning ", ex); }
           


            return false;
        }
    }
}
