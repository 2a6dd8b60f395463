/*
 * Writes timestamped DEBUG and ERROR lines to a log file named by the caller, inside the Log
 * folder under the application's startup directory. Each write opens, appends to and closes the
 * file through File.AppendAllText. Any failure, including a missing Log folder, is printed to the
 * console instead of being thrown, so a failed write does not interrupt the caller.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace DorroTo
{
    public class Logger
    {
        private string logName;
        private static Queue<String> logQueue = new Queue<string>();
        public string LogName
        {
            get
            {
                return logName;
            }
        }

        public Logger(string fileName)
        {
            // For a fileName of job1 the path becomes the startup directory plus \Log\job1.log;
            // nothing is created until the first write.
            logName = Application.StartupPath + "\\" + Constant.LOG_FOLDER + 
                "\\" + fileName + ".log";
        }

        public Logger(string fileName, bool purge)
        {
            logName = Application.StartupPath + "\\" + Constant.LOG_FOLDER + 
                "\\" + fileName + ".log";
            try
            {
                if (null != logName)
                {
                    // With purge set, an existing log of the same name is deleted so this run
                    // starts with an empty file; a failed delete is only printed to the console.
                    if (purge)
                    {
                        if (System.IO.File.Exists(logName))
                        {
                            FileInfo fInfo = new FileInfo(logName);
                            fInfo.Delete();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void Debug(string log1)
        {
            try
            {
                System.IO.File.AppendAllText(logName, "DEBUG:: " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                    + "::" + log1 + Environment.NewLine);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
            }
            
        }

        /// <summary>
        /// An exception passed here is turned into text by its ToString, which includes its type,
        /// message and stack trace.
        /// </summary>
        public void Error(object log1)
        {
            try
            {
                System.IO.File.AppendAllText(logName, "ERROR:: " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                    + "::" + log1 + Environment.NewLine);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
            }

            
        }

        public void Error(object log1, System.Exception e)
        {
            try
            {
                // Builds one block from the exception's stack trace, message, source and target
                // site. Each label is followed by a newline, and a null part adds no text.
                StringBuilder errorMess = new StringBuilder();
                errorMess.Append("Error Stack Trace is : ");
                errorMess.Append(Environment.NewLine);
                errorMess.Append(Convert.ToString(e.StackTrace));
                errorMess.Append("Error Message is : ");
                errorMess.Append(Environment.NewLine);
                errorMess.Append(Convert.ToString(e.Message));
                errorMess.Append("Error Source is : ");
                errorMess.Append(Environment.NewLine);
                errorMess.Append(Convert.ToString(e.Source));
                errorMess.Append("Error TargetSite is : ");
                errorMess.Append(Environment.NewLine);
                errorMess.Append(Convert.ToString(e.TargetSite));
                // The inner-exception part has its own empty catch, so a failure there still lets
                // the outer details be written.
                try
                {
                    if (e.InnerException != null)
                    {
                        errorMess.Append("Inner Exception Stack Trace is : ");
                        errorMess.Append(Environment.NewLine);
                        errorMess.Append(Convert.ToString(e.InnerException.StackTrace));
                        errorMess.Append("Inner Exception Message is : ");
                        errorMess.Append(Environment.NewLine);
                        errorMess.Append(Convert.ToString(e.InnerException.Message));
                    }
                }
                catch
                {
                }
                System.IO.File.AppendAllText(logName, "ERROR:: " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                    + "::" + log1 + errorMess.ToString() + Environment.NewLine);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        
    }
}
