/*
 * Polls the Upload folder under the application's startup path on a timer and hands each file to
 * UploadInstructionXMLParsar for sending. StartWatch creates the timer, with its interval taken
 * from the UploadWait app setting or 500 ms. Each tick stops the timer, processes the folder and
 * restarts the timer in finally, so later ticks wait for the current pass. Each file is read as
 * XML text, sent and then deleted; a file that fails is logged and left in place for a later tick.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using EvraFen;
using log4net;
using System.Diagnostics;
using System.Configuration;
using System.ServiceModel;           // contains contract class
using System.ServiceModel.Channels;  // contains binding class
using System.Threading;
using System.IO.Compression;
using Amib.Threading;
using ICSharpCode.SharpZipLib.Zip;
using DorroTo;

namespace DorroTo
{
    public class UploadInstructionWatcher
    {
        private ILog log = LogManager.GetLogger(typeof(UploadInstructionWatcher));

        public void StartWatch()
        {
            try
            {
                InitializeFileSystemWatcher();
            }
            catch (Exception x)
            {
                log.Error("Error in function  StartWatch:", x);
            }
        }


        private System.Timers.Timer _timer;

        public UploadInstructionWatcher()
        {
        }

        public void StopWatch()
        {
            try
            {
                // Detaching the handler stops uploads but leaves the timer enabled; calling this
                // before StartWatch hits a null _timer, which is caught and logged.
                _timer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimer);
            }
            catch (Exception x)
            {
                log.Error("Error in function  StopWatch:", x);
            }
        }

        string pathToWatch;
        ThreadPoolConfiguration smartThreadPool;

        private int GetMutexWaitInterval()
        {
            // Example: UploadWait "2000" gives a 2000 ms interval, while a missing or non-numeric
            // value makes int.Parse throw and the 500 fallback is used.
            string interval = ConfigurationManager.AppSettings["UploadWait"];
            int intervalVal = 0;
            try { intervalVal = int.Parse(interval); }
            catch (Exception x)
            {
                intervalVal = 500;
            }

            return intervalVal;

        }

        private void InitializeFileSystemWatcher()
        {
            try
            {
                log.Debug("Initilizing Upload Timer");

                _timer = new System.Timers.Timer();
                _timer.Interval = GetMutexWaitInterval();
                _timer.Enabled = true;
                _timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);

            }
            catch (Exception x)
            {
                log.Error("Error in function  InitializeFileSystemWatcher:", x);
            }
        }

        private void OnTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                // Stopping first keeps the timer from raising another Elapsed while this pass is
                // still uploading.
                _timer.Stop();
                Upload();
            }
            catch (Exception x)
            {
                log.Error("Error Found In OnTimer", x);
            }
            finally
            {
                _timer.Start();
            }
        }

        private void Upload()
        {
            try
            {
                string dirPath = Application.StartupPath + "\\Upload";

                DirectoryInfo dir = new DirectoryInfo(dirPath);
                FileInfo[] fileInfo = dir.GetFiles();

                foreach (FileInfo info in fileInfo)
                {
                    try
                    {
                        string xmlFile = File.ReadAllText(info.FullName);
                        UploadInstructionXMLParsar up = new UploadInstructionXMLParsar(xmlFile, info.FullName, info.Name);
                        // sendFile is called directly, so the delete below runs only after it
                        // returns without throwing.
                        up.sendFile(new object());

                        log.Debug("File " + info.Name + " Placed In Thread Pool Queue For Processing");
                        // Any exception before this point skips the delete, leaving the file to be
                        // picked up again on the next tick.
                        if (info.Exists)
                        {
                            info.Delete();
                        }
                    }
                    catch (Exception x)
                    {
                        log.Error("Error Found In Upload", x);
                    }
                }
            }
            catch (Exception xx)
            {
                log.Error("Error Found In Upload", xx);
            }
        }

    }
}
