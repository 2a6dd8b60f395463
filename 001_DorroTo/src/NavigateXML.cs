/*
 * Handles one queued request for each doNavigate call. It downloads the request XML for the queue,
 * or in testing mode replays the saved request file, then classifies it by its root element,
 * parses it and runs its commands through XmlTaskProcessor. The resulting output dictionary is
 * written by OutPutXmlWriter as a response, a report or an error document, and the dealer's log
 * history is then appended, returned or deleted. logName, dealerCode, requestTagString and the
 * four UTC timestamps are shared state set during doNavigate and read by the helpers.
 * getRequestType must run before getResponseTag, because it sets requestTagString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using System.Configuration;
using DorroTo.XML.Exception;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DorroTo.SqlProcessor.Common;
using System.Diagnostics;

namespace DorroTo
{
    public class NavigateXML
    {
        /// <summary>
        /// Kinds of request returned by getRequestType. A return of -1 means the request XML could
        /// not be loaded.
        /// </summary>
        public const int REQUEST_DATA_EXTRACTION = 1;
        public const int REQUEST_DEFAULT = 2;
        public const int REQUEST_MODIFY_APPT = 3;
        public const int REQUEST_CANCEL_APPT = 4;
        
        Logger log;
        /// <summary>
        /// Root element name of the current request. getRequestType sets it, and it is later handed
        /// to XMLReader.parse, appended to the response tag and appended to the invalid-request
        /// message.
        /// </summary>
        private string requestTagString = "";
        /// <summary>
        /// Root names for cancel and modify requests, compared without regard to case. If either
        /// setting is absent, ToLower on null throws inside getRequestType, and the request is
        /// treated as unparsable (-1).
        /// </summary>
        string cancelApptTag = ConfigurationManager.AppSettings["CancelApptRequestTAG"];
        string modifyApptRequestTag = ConfigurationManager.AppSettings["ModifyApptRequestTAG"];
       
        public string saveToFileName = "";
        private string agent = "";
        private string dealerCode = "";
        private string logName = "";
        private string queueName = "";
        private int requestType = -1;
        private string fileName = "";
        private bool testingMode = false;
        string xmlRequest = "";
        public bool isReportGenPCAgent = false;
        public string sendLogHistryFile = "";
        public bool sendLogHistry = false;
        /// <summary>
        /// Phase timestamps are stored as UTC strings with milliseconds. They start at construction
        /// time, are overwritten as each phase begins and ends, and are passed to FileUtility and
        /// OutPutXmlWriter.
        /// </summary>
        string startDownLoadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
        string endDownLoadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
        string startPCAgentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
        string endPCAgentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff"); 
        string prefix = "";

       string  mutexName = "";

        /// <summary>
        /// The mutexName argument becomes logName, which names the logger and the request file.
        /// Testing mode is on only for an exact "Y": null, "y" or "N" leave it off.
        /// </summary>
        public NavigateXML(string mutexName,string queueNM, string dealerId, string testMode ,string _prefix)
        {
            queueName = queueNM;
            dealerCode = dealerId;
            logName = mutexName;
            prefix = _prefix;
            testingMode = (testMode != null && testMode.Equals("Y"));
            log = new Logger(logName);
        }
      
        /// <summary>
        /// Fetches, runs and answers a single request. Every failure becomes an error response
        /// through reportApplicationError, and the finally clause clears Manager.busySession
        /// however the method exits.
        /// </summary>
        public void doNavigate()
        {
            try
            {
                // The do-while(false) runs once. The break after a handled request leaves the
                // block.
                do
                {
                    // The CheckUnlock setting must exist, because ToUpper on a null value throws,
                    // and the outer catch then reports that as error -1.
                    String checkUnlock = ConfigurationSettings.AppSettings["CheckUnlock"].ToUpper();
                    Boolean checkUnlock1 = Convert.ToBoolean(checkUnlock.Equals("Y"));

                    bool workStationLocked = true;

                        log.Debug("START doNavigate METHOD");
                        String xmlFile = "";
                        // For example, logName "ABC" gives StartupPath\Request\ABC_Request.xml.
                        string newRequestNm = Application.StartupPath + "\\Request\\" + logName + "_Request.xml";
                        FileUtility fileUtility = new FileUtility(logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                        string logLocation = Application.StartupPath + "\\Log";
                        if (!testingMode)
                        {
                            if (workStationLocked)
                            {
                                startDownLoadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                // An empty result means nothing is waiting. Only a non-empty
                                // request is saved to disk and sets xmlFile.
                                xmlRequest = fileUtility.GetInboxString(queueName, prefix);
                                endDownLoadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

                                if ((xmlRequest.Length > 0))
                                {
                                    File.WriteAllText(newRequestNm, xmlRequest);

                                    xmlFile = newRequestNm;
                                    endDownLoadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                }
                            }
                        }
                        else
                        {
                            // Testing mode skips the download and re-reads the file that an
                            // earlier run saved under the same name.
                            xmlFile = newRequestNm;
                            xmlRequest = File.ReadAllText( newRequestNm);
                        }

                        // xmlFile stays empty when nothing was downloaded, and that case is only
                        // logged as "File Not Found".
                        if (xmlFile.Trim().Length > 0)
                        {
                            // getRequestType also sets requestTagString, which the parse call
                            // below needs.
                            requestType = getRequestType(xmlRequest);
                            if (requestType != -1)
                            {
                                if (requestType.Equals(REQUEST_DATA_EXTRACTION))
                                {
                                    // Only data-extraction requests take the report branch when
                                    // the output is written.
                                    isReportGenPCAgent = true;
                                }
                                XMLReader reader = new XMLReader(logName);
                                reader.parse(xmlRequest, requestTagString);
                                XMLData xmlData = reader.Data;

                                log.Debug("Old MutexName =" + mutexName);
                                log.Debug("Old dealerCode ="+ dealerCode);
                                log.Debug("Old queueNM =" + queueName);
                                log.Debug("Old logName =" + logName);

                                string ping = ConfigurationSettings.AppSettings["GroupPing"];
                                log.Debug("GroupPing =" + ping);
                                // With GroupPing "Y" (any case), the request is taken over by the
                                // DealerID inside it. logName and the logger switch to prefix +
                                // DealerID, so later logs and files use that name.
                                if (!String.IsNullOrEmpty(ping) && ping.ToUpper().Equals("Y"))
                                {
                                    // Both paths are resolved to full paths before the check. A
                                    // DealerID such as "..\X" that resolves outside Request
                                    // therefore throws, and the outer catch answers with error -1.
                                    string requestFolder = Path.GetFullPath(Application.StartupPath + "\\Request");
                                    string groupRequestNm = Path.GetFullPath(Application.StartupPath + "\\Request\\" + prefix + xmlData.DealerID + "_Request.xml");
                                    if (!isPathInFolder(requestFolder, groupRequestNm))
                                    {
                                        throw new Exception("Invalid DealerID in request: " + xmlData.DealerID);
                                    }
                                    dealerCode = xmlData.DealerID;
                                    logName = prefix + dealerCode;
                                    log = new Logger(logName);
                                    // Because logName is now prefix + dealerCode, this is the same
                                    // file as groupRequestNm, only without normalisation.
                                    newRequestNm = Application.StartupPath + "\\Request\\" + logName + "_Request.xml";
                                    log.Debug("XML Request re-write with name=" + newRequestNm);
                                    File.WriteAllText(newRequestNm, xmlRequest);
                                }

                                log.Debug("New MutexName =" + mutexName);
                                log.Debug("New dealerCode =" + dealerCode);
                                log.Debug("New queueNM =" + queueName);
                                log.Debug("New logName =" + logName);

                                saveToFileName = xmlData.SaveToFileName;
                                string encrypt = xmlData.Encrypt.ToString();

                                log.Debug("SaveToFileName =" + saveToFileName);
                                log.Debug("Encrypt =" + encrypt);

                                // A null or blank Agent falls back to the dealer code.
                                if (xmlData.Agent != null && !(xmlData.Agent.Trim().Equals("")))
                                {
                                    agent = xmlData.Agent;
                                }
                                else
                                {
                                    agent = dealerCode;
                                }
                                XmlTaskProcessor xmlTaskProcessor = new XmlTaskProcessor(logName);

                                // Exceptions from ProcessCommands are logged and not rethrown. The
                                // finally block therefore always writes a response from whatever
                                // output was gathered.
                                try
                               {
                                    startPCAgentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                    xmlTaskProcessor.SetSaveToFileName(saveToFileName);
                                    xmlTaskProcessor.ProcessCommands(xmlData.Commands);
                               } catch (TerminateException ex1)
                               {
                                   log.Debug("Call Terminate.A." + ex1.Message);
                               }
                               catch (Exception ej4)
                               {
                                   log.Debug("Call Terminate.." + ej4.Message);
                               }
                                finally
                               {
                                   endPCAgentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

                                   // Output keys read below include "reportcompleted",
                                   // "SendMessage" and "ErrorType".
                                   Dictionary<string, string> outPut = xmlTaskProcessor.getOutPut();
                                       OutPutXmlWriter writer = new OutPutXmlWriter(getResponseTag(), requestType, logName,
                                            startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                                    
                                            // Report requests whose "reportcompleted" is "Y" and
                                            // that have report files go to writeReport. Other
                                            // report requests call writeOutPutXML with true, and
                                            // non-report requests call it with false.
                                            if (isReportGenPCAgent)
                                            {
                                                // A missing "reportcompleted" key counts as not
                                                // completed.
                                                String status = outPut.ContainsKey("reportcompleted") == true ? outPut["reportcompleted"] : "";
                                                
                                                if (status.Equals("Y"))
                                                {
                                                    if (xmlTaskProcessor.GetReportList().Count > 0)
                                                {
                                                    // Only this branch leaves sendLogHistry unchanged,
                                                    // because it is the only one that passes no ref to
                                                    // the writer.
                                                    writer.writeReport(xmlTaskProcessor.GetReportList(), dealerCode, saveToFileName, xmlData.BulkUpload, xmlData.Encrypt);
                                                }
                                                else
                                                {
                                                    log.Debug("Error found Report File not saved.");
                                                    writer.writeOutPutXML(outPut, xmlData, agent, dealerCode, true, saveToFileName, ref sendLogHistry);
                                                }
                                                }
                                                else
                                                {
                                                    //code to delete files from result folder.
                                                    if (xmlTaskProcessor.GetReportList().Count > 0)
                                                    {
                                                        // An incomplete report has its partial files deleted
                                                        // and the list emptied before the output XML is
                                                        // written. A failure to clear the list is ignored.
                                                        foreach (String dirF in xmlTaskProcessor.GetReportList())
                                                        {
                                                            delFile(dirF);
                                                        }
                                                        try
                                                        {
                                                            xmlTaskProcessor.GetReportList().Clear();
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }

                                                    writer.writeOutPutXML(outPut, xmlData, agent, dealerCode,true, saveToFileName, ref sendLogHistry);
                                                }
                                                
                                            }
                                            else
                                            {
                                                writer.writeOutPutXML(outPut, xmlData, agent, dealerCode, false, saveToFileName, ref sendLogHistry);
                                            }

                                            try
                                            {
                                                // isErrorInNavigation can throw KeyNotFoundException
                                                // when "ErrorType" is absent. The catch below logs
                                                // it, so the log-history steps still run.
                                                if (isErrorInNavigation(outPut))
                                                {
                                                    saveHistoryFile();
                                                }
                                                endPCAgentTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                            }
                                            catch (Exception hi9)
                                            {
                                                log.Error("Error found in finally of donavigate ,", hi9);
                                            }
                                            log.Debug("sendLogHistry=" + sendLogHistry);
                                            // The writer sets sendLogHistry through ref. When it
                                            // is true, the history log is returned from the PC;
                                            // otherwise Response\<saveToFileName>.log is deleted.
                                            if (sendLogHistry)
                                            {
                                                // A new FileUtility is built so it gets the current
                                                // logName and the timestamps written since the first
                                                // one was made.
                                                fileUtility = new FileUtility(logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                                                fileUtility.ReturnHistryLogResponseFileFromPC(dealerCode, saveToFileName);
                                            }
                                            else
                                            {
                                                String fnn = Application.StartupPath + "\\Response\\" + saveToFileName + ".log";
                                                delFile(fnn);
                                            }
                                       
                                 }
                                break;
                            }
                            else
                            {
                                log.Debug("Invalid Request Found.");
                                // A failed parse sets requestTagString to "InvalidRequestXML", so
                                // the message ends with that text. The ConfigurationError catch
                                // below turns it into an error response.
                                throw new XML.Exception.ConfigurationError(ConfigurationSettings.AppSettings["InvalidRequestCode"],
                                    ConfigurationSettings.AppSettings["InvalidRequestMsg"] + requestTagString);
                            }
                        }
                        else
                        {
                            log.Debug("File Not Found");
                        }
                    }
                while (false);
            }
            catch (XML.Exception.ConfigurationError ex3)
            {
                log.Debug("Call TtwinConfigurationError..");
                // The error code and message come from the configured InvalidRequestCode and
                // InvalidRequestMsg values.
                reportApplicationError(ex3.ErrorCode, ex3.ErrorMessage);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Any other exception, including the DealerID path check, is reported with code
                // "-1" and the exception message.
                reportApplicationError("-1", ex.Message);
            }
            finally
            {
                Manager.busySession.Clear();
            }
        }

        /// <summary>
        /// A separator is appended before the prefix test so that a sibling folder does not match.
        /// For folder C:\App\Request the base is "C:\App\Request\", so "C:\App\RequestX\a.xml"
        /// fails. The test uses ordinal comparison and ignores case.
        /// </summary>
        private static bool isPathInFolder(string folder, string path)
        {
            string baseDir = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing file is skipped. Delete errors are logged and not rethrown, so cleanup never
        /// interrupts the caller.
        /// </summary>
        private void delFile(String fileNM)
        {
            try
            {
                if (File.Exists(fileNM))
                {
                    File.Delete(fileNM);
                }
            }
            catch (Exception ss)
            {
                log.Error("Error found in deletion of file" + fileNM, ss);
            }
        }

        /// <summary>
        /// Writes an error document with an empty response tag and request type -1, using whatever
        /// dealerCode and saveToFileName were set before the failure.
        /// </summary>
        private void reportApplicationError(string code, string message)
        {
            OutPutXmlWriter writer = new OutPutXmlWriter("",-1,logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
            // With an empty message the map has no entries, and it is passed on as is.
            Dictionary<string, string> outPut = handleConfigurationError(code, message);
            writer.writeErrorXML(outPut, dealerCode, saveToFileName);
            delFile(fileName);
        }

        /// <summary>
        /// The checks run in order: the configured cancel tag, then the modify tag, then names
        /// ending in "gen", then names containing "request", and anything else is the default. So
        /// "ReportGen" gives 1, "ServiceRequest" gives 1 unless it matches a configured tag, and
        /// "Ping" gives 2. XML that fails to load gives -1.
        /// </summary>
        private int getRequestType(string xmlRequest)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(xmlRequest);
                XmlElement xe = xd.DocumentElement;
                requestTagString = xe.Name;
                if (requestTagString.ToLower().Equals(cancelApptTag.ToLower()))
                {
                    return REQUEST_CANCEL_APPT;
                }
                else if (requestTagString.ToLower().Equals(modifyApptRequestTag.ToLower()))
                {
                    return REQUEST_MODIFY_APPT;
                }
                else if (requestTagString.ToLower().EndsWith("gen"))
                {
                    return REQUEST_DATA_EXTRACTION;
                }
                else if(requestTagString.ToLower().Contains("request"))
                {
                    return REQUEST_DATA_EXTRACTION;
                }
                else
                {
                    return REQUEST_DEFAULT;
                }

            }catch(Exception fg5)
            {
                requestTagString = "InvalidRequestXML";
                log.Debug("Error in getRequestType Method ,Message" + fg5.Message);
            }
            return -1;
        }

        /// <summary>
        /// Appends "Response" to the request tag. For example "ReportGen" becomes
        /// "ReportGenResponse", and after a load failure the tag is "InvalidRequestXMLResponse".
        /// </summary>
        private string getResponseTag()
        {
            string responseTag = "Response";
            string gg = requestTagString + responseTag;
            return gg;
        }
    
        /// <summary>
        /// Runs only when SaveHistory is "Y" (any case). It appends the whole current log file to
        /// Response\&lt;saveToFileName&gt;.log. Only IOException is caught here; other errors reach
        /// the catch in doNavigate.
        /// </summary>
        private void saveHistoryFile()
        {
            string saveH = ConfigurationManager.AppSettings["SaveHistory"];
            log.Debug("SaveHistory allowed =" + saveH);

            if (saveH != null && saveH.ToUpper().Equals("Y"))
            {
                
                    string msgFileNM = Application.StartupPath + "\\Response\\" + saveToFileName + ".log";
                       
                            
                             log.Debug("finally in LogHistry Operation!!");
                             try
                             {
                                 File.AppendAllText(msgFileNM, File.ReadAllText(log.LogName));
                                 log.Debug("Log History Saved. Name=" + msgFileNM);
                             }
                             catch (IOException e)
                             {
                                 log.Error("Error During Log History Saved,file not saved properly", e);
                             }
                        
                
            }
        }

        /// <summary>
        /// Builds a new map with SendCode and SendMessage when the message is not empty. A null or
        /// empty message gives an empty map.
        /// </summary>
        private Dictionary<string, string> handleConfigurationError(String sendCode, String sendMessage)
        {
            log.Debug("handleConfigurationError ::");
            Dictionary<string, string> tagMap = new Dictionary<String, string>();
            if (sendMessage != null && sendMessage.Length > 0)
            {
                if (tagMap.ContainsKey("SendCode"))
                {
                    tagMap.Remove("SendCode");
                }
                if (tagMap.ContainsKey("SendMessage"))
                {
                    tagMap.Remove("SendMessage");
                }
                if (!tagMap.ContainsKey("SendCode"))
                {
                    tagMap.Add("SendCode", sendCode);
                    log.Debug("Dictionary Key=SendCode, Value=" + sendCode);
                }
                if (!tagMap.ContainsKey("SendMessage"))
                {
                    tagMap.Add("SendMessage", sendMessage);
                    log.Debug("Dictionary Key=SendMessage, Value=" + sendMessage);
                }
            }
            return tagMap;
        }

        /// <summary>
        /// Returns true when "SendMessage" is absent, or when it is non-empty and "ErrorType" is
        /// "Y" or "y". An empty message returns false. A non-empty message without an "ErrorType"
        /// key throws KeyNotFoundException.
        /// </summary>
        private bool isErrorInNavigation(Dictionary<string, string> data)
        {
            if (data.ContainsKey("SendMessage"))
            {
                String message = data["SendMessage"];
                if (message.Length > 0)
                {
                    String yyy = data["ErrorType"];
                    if (yyy.Equals("Y") || yyy.Equals("y"))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the first status element contains "Unlocked" and false otherwise. Any
        /// exception, including a result that is not an object array, also returns true.
        /// </summary>
        public bool CheckSystemLockedStatus()
        {
            bool returnValue = false;

            try
            {
                log.Debug("In CheckSystemLocked");

                WinCommands.WorkStationReader WinCommand = new DorroTo.WinCommands.WorkStationReader(logName);
                object isUnlockStatus = WinCommand.WorkStationISLocked();

                object[] status = (object[])isUnlockStatus;
                if (status[0].ToString().Contains("Unlocked"))
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }

            }
            catch (Exception aa)
            {
                log.Error("Error In CheckSystemLocked", aa);
                return true;
            }
            return returnValue;
        }
    }
}
