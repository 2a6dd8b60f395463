/*
 * Fetches inbox XML over HTTP and hands files to an upload agent through XML instruction files.
 * The Return…FromPC methods write or gather a data file, then call a SerializeUploadInformationXML
 * overload. That overload fills an UploadInstructionInfo whose TimeString joins the four time
 * fields and a UTC stamp. SaveInstructionFile then writes the XML into Upload\TempFldr and moves
 * it into the Upload folder. waitForUploadData can then block until that instruction file is gone.
 * DownloadFileEx and ReturnQuestionFileFromPC copy the proxy settings from Manager.configObj into
 * shared fields before each request.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using EvraFen;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Collections.Generic;
using System.Configuration;
using EnCryptDecrypt;

namespace DorroTo
{

    /// <summary>
    /// One instance owns one Logger. logName also names the staging folder that BulkFileZip creates
    /// beside the report files.
    /// </summary>
    class FileUtility
    {
        Logger log;
        /// <summary>
        /// Proxy settings are copied from Manager.configObj at the start of each DownloadFileEx or
        /// ReturnQuestionFileFromPC call. If that read throws, the fields keep the previous call's
        /// values, or null on the first call.
        /// </summary>
        string host;
        string port;
        string username;
        string password;
        string logName;

        /// <summary>
        /// These four values go unchanged into every instruction's TimeString. With the
        /// single-argument constructor they stay empty, so the string holds four empty fields
        /// before the UTC stamp.
        /// </summary>
        string startDownLoadTime = "";
        string endDownLoadTime = "";
        string startPCAgentTime = "";
        string endPCAgentTime = "";
        /// <summary>
        /// Use this constructor when instructions must carry download and agent timings.
        /// </summary>
        public FileUtility(string fName, string downLoadStartTime, string downLoadEndTime, string _stPcAgentTime, string _endPcAgentTime)
        {
            logName = fName;
            log = new Logger(fName);
            startDownLoadTime = downLoadStartTime;
            endDownLoadTime = downLoadEndTime;
            startPCAgentTime = _stPcAgentTime;
            endPCAgentTime = _endPcAgentTime;
        }

        /// <summary>
        /// Leaves the four time fields empty; everything else behaves the same as with the timed
        /// constructor.
        /// </summary>
        public FileUtility(string FilelogName)
        {
            logName = FilelogName;
            log = new Logger(FilelogName);
        }
        #region   /* The function is used to download XML file from Elvania server */
            /// <summary>
            /// Builds the dealerID query value and returns the body fetched from the InboxURL app
            /// setting. When GroupPing is "Y" in any case, the dealerID argument is discarded and
            /// every configured dealer is sent instead. Otherwise the argument is sent with every
            /// "RG_" removed, so "RG_55" becomes "55".
            /// </summary>
            public string GetInboxString(string dealerID, string prefix)
        {
            log.Debug("GetInboxString old dealerID=" + dealerID);
            log.Debug("GetInboxString prefix=" + prefix);
            NameValueCollection querystring = new NameValueCollection();
            
            string isGroupPing = ConfigurationManager.AppSettings["GroupPing"];
            log.Debug("GetInboxString GroupPing =" + isGroupPing);
            if (!string.IsNullOrEmpty(isGroupPing) &&  isGroupPing.ToUpper().Equals("Y"))
            {
                StringBuilder strDealers = new StringBuilder();
                log.Debug("GetInboxString Before Getting DealerList");
                // Manager.configObj must already be loaded; a null object or list throws here
                // before any request is made.
                List<Dealer> dealerList = Manager.configObj.Dealers;
                log.Debug("GetInboxString  Count DealerList" + dealerList.Count.ToString());
                log.Debug("GetInboxString After Getting DealerList");
                foreach (Dealer dealer in dealerList)
                {
                    // A bar follows each code and is trimmed afterwards. Example: prefix "RG_"
                    // with codes 10 and 20 builds "RG_10|RG_20|", which is sent as "RG_10|RG_20".
                    strDealers.Append(prefix + dealer.DealerCode);
                    strDealers.Append("|");
                }

                dealerID = strDealers.ToString();
                // With an empty dealer list the string is empty, so no bar is found and the
                // request goes out without a dealerID key.
                if (dealerID.EndsWith("|"))
                {
                    dealerID = dealerID.Substring(0, dealerID.Length - 1);
                    querystring["dealerID"] = dealerID;
                }
            }
            else
            {
                dealerID = dealerID.Replace("RG_", "");
                querystring["dealerID"] = dealerID;
            }

            log.Debug("GetInboxString New dealerID=" + dealerID);

            log.Debug("querystring is=" + querystring["dealerID"]);
            // The response is returned as decoded text, and its length is logged for tracing.
            string xmlInformation = DownloadFileEx(ConfigurationManager.AppSettings["InboxURL"], querystring);            
            log.Debug("GetInboxString Length=" + xmlInformation.Length);

            return xmlInformation;
        }
        #endregion

         //Used to send error txt file to PC
        public bool ReturnErrorResponseFileFromPC(string mstrDealerID, string fileContent, string saveToFileName)
        {
            // Writes the text to Response\Error_<name>.txt and then queues it through an
            // instruction file named Upload\Error_<name>. The Response folder must already exist,
            // or WriteAllText throws.
            string fileName = Application.StartupPath + @"\Response\Error_" + saveToFileName + ".txt";
            string serializeFullPath = "";
            try
            {
                File.WriteAllText(fileName, fileContent);
                string innerZipFileName = "Error_" + saveToFileName + ".txt";
                log.Debug("Temp innerZipFileName=" + innerZipFileName);

                // getZIPFileName always returns a non-empty path, so the block below always runs.
                string zipFileName = getZIPFileName(saveToFileName);
                if (zipFileName != null && zipFileName.Length > 0)
                {
                    //Serialize information, so that it can be uploaded to the PC AGent

                    //create new instruction file and delete the old one having same name plus zip too.
                    serializeFullPath = Application.StartupPath + @"\Upload\Error_" + saveToFileName;

                    // Compression flag "1"; this overload sets neither IgnoreZipData nor Encrypt
                    // on the instruction.
                    SerializeUploadInformationXML(mstrDealerID, "1", zipFileName, saveToFileName, innerZipFileName, fileName, serializeFullPath);

                    //Now wait for the data to upload.
                    waitForUploadData(Application.StartupPath + @"\Upload\Error_" + saveToFileName);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Found in ReturnErrorResponseFileFromPC of FileUtility", ex);
                throw ex;
            }
            return true;
        }


        //Used to send the history log file to PC
        public bool ReturnHistryLogResponseFileFromPC(string mstrDealerID, string saveToFileName)
        {            
            try
            {               
                // Unlike the error and response methods, this one writes no data. The instruction
                // only points at Response\<name>.log, which must already be there.
                string fileName = Application.StartupPath + @"\Response\" + saveToFileName+".log";
                string innerZipFileName = @"LogHistry_"+saveToFileName+ ".log";
                string serializeFullPath = "";
                log.Debug("ReturnHistryLogResponseFileFromPC innerZipFileName=" + innerZipFileName);

                string zipFileName = getZIPFileName(saveToFileName);
                if (zipFileName != null && zipFileName.Length > 0)
                {                
                    //create new instruction file and delete the old one having same name plus zip too.
                    serializeFullPath = Application.StartupPath + @"\Upload\LogHistry_" + saveToFileName;

                    // This is the only caller that passes compression flag "2"; every other upload
                    // passes "1".
                    SerializeUploadInformationXML(mstrDealerID, "2", zipFileName, saveToFileName, innerZipFileName, fileName, serializeFullPath);

                    

                    //Now wait for the data to upload.
                    waitForUploadData(Application.StartupPath + @"\Upload\LogHistry_" + saveToFileName);
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error Found in ReturnHistryLogResponseFileFromPC of FileUtility");
                log.Error(ex);
                throw ex;
            }
            return true;
        }

        //Used to send response txt file to PC
        public bool ReturnResponseFileFromPC(string dealerID, string fileContent, string saveToFileName,bool isReportGenPCAgent)
        {
            // Writes the text to Response\<name>.txt, overwriting any earlier copy, and queues it
            // through Upload\<name> with ignoreZIPData false.
            string fileName = Application.StartupPath + @"\Response\" + saveToFileName + ".txt";
            try
            {               
                File.WriteAllText(fileName, fileContent);
                string innerZipFileName =  saveToFileName + ".txt";
                log.Debug("Temp innerZipFileName=" + innerZipFileName);

                if (isReportGenPCAgent)
                {// this is because dw now handling both report generation and agent to communicate
                    // Only the name recorded inside the instruction gains the Error_ prefix; the
                    // file on disk keeps its plain <name>.txt name.
                    innerZipFileName = "Error_" + innerZipFileName;
                    log.Debug("isReportGenPCAgent found error response  innerZipFileName=" + innerZipFileName);
                }
                ReturnFileFromPC(dealerID, fileName, saveToFileName, innerZipFileName, false);
            }           

            catch (Exception ex)
            {
                log.Error("Error Found in ReturnResponseFileFromPC of FileUtility", ex);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// this function upload file to dw and already have Encrypted the file
        /// </summary>
        /// <param name="dealerID"></param>
        /// <param name="fileNameList"></param>
        /// <param name="saveToFileName"></param>
        /// <param name="bulkUpload"></param>
        /// <returns></returns>
        public bool ReturnReportFileFromPC(string dealerID, List<string> fileNameList, string saveToFileName,  bool bulkUpload,bool encrypt)
        {
           
            try
            {                
                // Bulk mode sends one zip containing every file under a single instruction.
                // Otherwise each file gets its own instruction and wait, named after
                // saveToFileName and the file, so that none overwrites another.
                if (bulkUpload)
                {
                    // If BulkFileZip fails it throws, and nothing is passed on.
                    string fileName =BulkFileZip(fileNameList, encrypt);
                    // In bulk mode the name inside the instruction is the zip's own file name, and
                    // ignoreZIPData is true.
                    string innerZipFileName = Path.GetFileName(fileName);
                    log.Debug("ReturnReportFileFromPC innerZipFileName=" + innerZipFileName);
                    //for bulk upload send one file and inner file also the same pass not zip data                    
                    ReturnEncryptFileFromPC(dealerID, fileName, saveToFileName, innerZipFileName, true, encrypt);
                }
                else
                {
                   
                    foreach (string fileName in fileNameList)
                    {
                        string innerZipFileName = Path.GetFileName(fileName);
                        log.Debug("ReturnReportFileFromPC innerZipFileName=" + innerZipFileName);
                        // Every file gets its own instruction, and with waiting on each upload
                        // finishes before the next instruction is written. An empty list queues
                        // nothing and still returns true.
                        ReturnEncryptFileFromPC(dealerID, fileName, saveToFileName, innerZipFileName, false, encrypt);
                    }
                }               
            }
            catch (Exception ex)
            {
                log.Debug("Error Found in ReturnReportFileFromPC of FileUtility");
                log.Error(ex);
                throw ex;
            }
            return true;
        }

        /// <summary>
        ///  this method employ zip on the report folder and encrypt the data data if encrypt is true
        ///  delete report folder 
        /// </summary>
        /// <param name="fileNameList"></param>
        /// <returns></returns>
        private string BulkFileZip(List<string> fileNameList, bool encrypt)
        {
            // Stages every file in a <logName> folder beside the first file, encrypting each in
            // place first when asked. It then zips that folder to <first file's name>.zip in the
            // same directory and returns the zip path. The finally block removes the staging
            // folder and any files moved into it.
            string fileName = "";
            string path = "";
            string zipFileName = "";
            string innerfileName = "";
            try
            {

                // With an empty list, path and fileName stay empty, so the staging folder becomes
                // "\<logName>" and the zip "\.zip", both at the current drive's root.
                if (fileNameList.Count > 0)
                {
                    // Only the first file decides the folder and the zip name. Example: a first
                    // file of C:\R\a.txt gives staging folder C:\R\<logName> and zip C:\R\a.zip.
                    path =Path.GetDirectoryName(fileNameList[0]);
                    fileName = Path.GetFileNameWithoutExtension(fileNameList[0]);
                }
                if (!Directory.Exists(path + "\\" + logName))
                {
                    Directory.CreateDirectory(path + "\\" + logName);
                }
                //creating temporary directory and move files for zip activity want to start from fresh directory

                foreach (string tempFileName in fileNameList)
                {
                    try
                    {
                        innerfileName = Path.GetFileName(tempFileName);
                        log.Debug("Encrypt Moving File start Filename " + innerfileName);
                        if (encrypt)
                        {
                            string fileText = File.ReadAllText(tempFileName);
                            string txtFileText = CryptorEngine.Encrypt(fileText, true);
                            // The source file is overwritten with the encrypted text before it is
                            // moved. If the move then fails, the file stays encrypted where it
                            // was.
                            File.WriteAllText(tempFileName, txtFileText);
                            log.Debug("Encrypt Moving File complete Filename " + innerfileName);
                            // File.Move throws if a file of the same name already sits in the
                            // staging folder, for example two inputs with the same name from
                            // different folders.
                            File.Move(tempFileName, path + "\\" + logName + "\\" + innerfileName);
                        }
                        else
                        {
                            File.Move(tempFileName, path + "\\" + logName + "\\" + innerfileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error in Moving File", ex);
                        // The first failure ends the loop. Files already moved are deleted with
                        // the staging folder in the finally block.
                        throw;
                    }

                }

                zipFileName = path + "\\" + fileName + ".zip";
                FastZip fz = new FastZip();
                // The zip is written in the parent directory, not in the staging folder. It is
                // therefore not swept into itself and survives the folder's deletion.
                fz.CreateZip(zipFileName, path + "\\" + logName, true, "");               
                return zipFileName;
            }
            catch (Exception exp)
            {
                log.Error("Error in BulkFileZip", exp);
                throw;
            }
            finally
            {
                try
                {
                    
                    // The finally block runs after the return value is set. A failure to delete is
                    // only logged, so the zip path is still returned.
                    if (Directory.Exists(path + "\\" + logName))
                    {
                        Directory.Delete(path + "\\" + logName, true);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in BulkFileZip", ex);
                }
            }
            // Not reached: the zip name is returned above, and every failure is rethrown.
            return zipFileName;

        }

        #region /*upload file to pcagent upload folder */
        /// <summary>
        /// The instruction is named Upload\&lt;saveToFileName&gt;. A second call with the same name
        /// replaces an instruction that has not yet been consumed, because SaveInstructionFile
        /// deletes the existing file first.
        /// </summary>
        private bool ReturnFileFromPC(string dealerID, string fileName, string saveToFileName, string innerZipFileName, bool ignoreZIPData)
        {
            string zipFileName = "";
            string serializeFullPath = "";
            try
            {
                zipFileName = getZIPFileName(saveToFileName);

                if (zipFileName != null && zipFileName.Length > 0)
                {
                    //Serialize information, so that it can be uploaded to the PC AGent

                    //create new instruction file and delete the old one having same name plus zip too.
                    serializeFullPath = Application.StartupPath + @"\Upload\" + saveToFileName;

                    SerializeUploadInformationXML(dealerID, "1", zipFileName, saveToFileName, innerZipFileName, fileName, serializeFullPath, ignoreZIPData);


                    //Now wait for the data to upload.
                    waitForUploadData(Application.StartupPath + @"\Upload\" + saveToFileName);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Found in ReturnFileFromPC of FileUtility", ex);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Like ReturnFileFromPC, but adds the Encrypt flag. It also names the instruction
        /// &lt;saveToFileName&gt;_&lt;innerZipFileName&gt;, so files uploaded under one
        /// saveToFileName get distinct instruction files.
        /// </summary>
        private bool ReturnEncryptFileFromPC(string dealerID, string fileName, string saveToFileName, string innerZipFileName, bool ignoreZIPData, bool IsEncrypt)
        {
            string zipFileName = "";
            string serializeFullPath = "";
            try
            {                
                zipFileName = getZIPFileName(saveToFileName);

                if (zipFileName != null && zipFileName.Length > 0)
                {
                    //Serialize information, so that it can be uploaded to the PC AGent

                    //create new instruction file and delete the old one having same name plus zip too.
                    serializeFullPath = Application.StartupPath + @"\Upload\" + saveToFileName + "_" + innerZipFileName;

                    SerializeUploadInformationXML(dealerID, "1", zipFileName, saveToFileName, innerZipFileName, fileName, serializeFullPath, ignoreZIPData, IsEncrypt);


                    //Now wait for the data to upload.
                    waitForUploadData(serializeFullPath);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Found in ReturnFileFromPC of FileUtility", ex);
                throw ex;
            }
            return true;
        }


        //Used to check the upload status.
        private void waitForUploadData(string fileName)
        {
            // Waiting happens only when the setting is "y" in any case. A missing setting means no
            // wait.
            string waitForUploadDataStr = ConfigurationManager.AppSettings["waitForUploadData"];
            if (waitForUploadDataStr != null && waitForUploadDataStr.ToLower().Equals("y"))
            {

                log.Debug("Start waitForUploadData: " + fileName);
                // Polls every 5 seconds with no time limit until the instruction file is gone.
                // Example: a file removed 12 seconds after the first check is noticed on the check
                // at 15 seconds, the fourth check.
                while (true)
                {
                    if (!File.Exists(fileName))
                    {
                        break;
                    }
                    Thread.Sleep(5000);
                }

                log.Debug("End waitForUploadData: " + fileName);
            }
        }
        #endregion

      

        #region *** Downlaod file from elvania
        public string DownloadFileEx(string url, NameValueCollection querystring)
        {
            // Both settings are parsed before any request. A missing or non-numeric value throws
            // here, outside the try below.
            int buffer_download = int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_DOWNLOAD"]);
            int buffer_upload = int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_UPLOAD"]);

            #region ***  drag proxyIP,proxyPort,proxyUserName,proxyPassword from configObj in Manager class ***

            try
            {
                // If configObj is null, the NullReferenceException is caught and only logged. The
                // request then goes ahead with whatever proxy values the fields already hold.
                PCAgentConfiguration PCAgentConfigurationObj = Manager.configObj; //drag configobj from Manager

                host = PCAgentConfigurationObj.ProxyIp;     // drag proxy ipfrom configObj
                port = PCAgentConfigurationObj.ProxyPort;   // drag proxy port from configObj
                username = PCAgentConfigurationObj.ProxyUser;   // drag proxy user name from configObj
                password = PCAgentConfigurationObj.ProxyPassword;  // drag proxy password from configObj

            }
            catch (Exception exp)
            {
                log.Error("ProxyIP_TORVORIX/ProxyPort_TORVORIX /ProxyUsername_TORVORIX/ProxyPassword_TORVORIX not define in registry." + ",Message=" + exp.Message);
            }
            #endregion
            AsynchRequestResponse fileDownload = new AsynchRequestResponse(host, port, username, password, logName, buffer_download, buffer_upload);
            // The response bytes are decoded as UTF-8, the encoding of an XML document that
            // declares none.
            string someXML = System.Text.Encoding.UTF8.GetString(fileDownload.downloadData(url, querystring));
            return someXML;
        }
        #endregion

        #region ***send the file to pc agent by using nameValueCollection ****

        /// <summary>
        /// Zips the single file, posts the zip with the query values to the UploadURL setting,
        /// deletes the zip and returns the response text. Unlike the Return…FromPC methods, this
        /// writes no instruction file.
        /// </summary>
        public string ReturnQuestionFileFromPC(string dealerID, NameValueCollection querystring, string fileHastobeZipped)
        {
            string UploadUrl = "";
            int buffer_download = 0;
            int buffer_upload = 0;

            #region /*Drag proxyip,proxyport,username,proxypassword from PCAgentConfigurationobj in Manager class */

            try
            {

                UploadUrl = ConfigurationManager.AppSettings["UploadURL"];
                // A parse failure here is caught by the handler below, which logs it as a proxy
                // problem. The buffers then stay 0 and UploadUrl may be empty.
                buffer_download = int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_DOWNLOAD"]);
                buffer_upload = int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_UPLOAD"]);

                PCAgentConfiguration PCAgentConfigurationObj = Manager.configObj; //drag configobj from Manager

                host = PCAgentConfigurationObj.ProxyIp;     // drag proxy ipfrom configObj
                port = PCAgentConfigurationObj.ProxyPort;   // drag proxy port from configObj
                username = PCAgentConfigurationObj.ProxyUser;   // drag proxy user name from configObj
                password = PCAgentConfigurationObj.ProxyPassword;  // drag proxy password from configObj
            }
            catch (Exception exp)
            {
                log.Error("ProxyIP_TORVORIX/ProxyPort_TORVORIX /ProxyUsername_TORVORIX/ProxyPassword_TORVORIX not define in registry." + ",Message=" + exp.Message);
            }
            #endregion


            string zipFileName = System.IO.Path.GetFileNameWithoutExtension(fileHastobeZipped);
            try
            {

                // The zip name is cut at the first dot of the name without its extension. Example:
                // "a.b.xml" gives "a.b", then "a", so the zip is "<dir>\a.zip". A name that begins
                // with a dot is left whole.
                if (zipFileName.IndexOf('.') > 0)
                {

                    zipFileName = zipFileName.Substring(0, zipFileName.IndexOf('.'));
                }
                string zipPath = Path.GetDirectoryName(fileHastobeZipped) + "\\";
                zipFileName = zipPath + zipFileName + ".zip";
                // From here on only the bare file name is passed on, as the filter for CreateZip
                // over its own directory.
                fileHastobeZipped = System.IO.Path.GetFileName(fileHastobeZipped);
                //Create zip file from the file to be uploaded
                CreateZip(zipFileName, zipPath, fileHastobeZipped);

                // zipFileName is always a built, non-empty path at this point, so this block
                // always runs and the final return "" is not reached.
                if (zipFileName != null && zipFileName.Length > 0)
                {
                    //do not serialize in upload mode, instead directly upload as it in the form of form data
                    AsynchResponse asynchResponseFile = new AsynchResponse(host, port, username, password, buffer_download, buffer_upload);
                    //Now upload the file and return the response
                    string someXML = asynchResponseFile.uploadData(UploadUrl, querystring, zipFileName);
                    System.IO.File.Delete(zipFileName);
                    return someXML;
                }


            }
            catch (Exception ex)
            {
                log.Error("Exception in ReturnFileFromPC", ex);
                // The zip is removed on failure as well. File.Delete does not throw when CreateZip
                // never produced the file.
                System.IO.File.Delete(zipFileName);
                throw ex;
            }
            return "";
        }
        #endregion
        /// <summary>
        /// Zips the files in SourceDirName that match FileNametoZip, without recursing into
        /// subfolders, into ZipFileNameWithPath.
        /// </summary>
        public void CreateZip(String ZipFileNameWithPath, String SourceDirName, String FileNametoZip)
        {
            try
            {
                FastZip fastZip = new FastZip();
                fastZip.CreateZip(ZipFileNameWithPath, SourceDirName, false, FileNametoZip);


            }
            catch (Exception ex)
            {
                log.Error("Exception in CreateZip", ex);
                throw ex;
            }
        }

        #region /*Used to serialize information in xml format, like FilePath to be used for Upload and the passed Cookie */
        /// <summary>
        /// Gives Upload\ZIP_&lt;name&gt;.zip. Only the file name part goes into the instruction,
        /// and nothing in this class writes to this path.
        /// </summary>
        private string getZIPFileName(string saveToFileName)
        {

            string localTempFile = Application.StartupPath + @"\Upload\ZIP_" + saveToFileName + ".zip";
            return localTempFile;
        }

        /// <summary>
        /// Builds and saves an instruction that carries the IgnoreZipData flag. outPutXML receives
        /// the full path of the data file to upload, which goes into FilePath.
        /// </summary>
        public void SerializeUploadInformationXML(string mstrDealerID, string isCompressed, string zipFileName, string saveToFileName, string innerZipFileName, string outPutXML, string serializeFullPath, bool ignoreZIpData)
        {

            try
            {
                string timeStr;
                // Example: time fields s1, e1, s2 and e2 give "s1|e1|s2|e2|" followed by the UTC
                // time in yyyy-MM-dd HH:mm:ss.fff form.
                timeStr = startDownLoadTime + "|" + endDownLoadTime + "|" + startPCAgentTime + "|" + endPCAgentTime + "|" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                #region /*Creating an object of the UploadInstructionInfo class */
                UploadInstructionInfo UploadInstructionInfo = new UploadInstructionInfo();
                UploadInstructionInfo.DealerID = mstrDealerID;
                try
                {
                    // A value that is not a number, such as "x" or null, falls back to 1.
                    UploadInstructionInfo.IsCompressed = int.Parse(isCompressed);
                }
                catch (Exception)
                {
                    UploadInstructionInfo.IsCompressed = 1;
                }
                UploadInstructionInfo.IgnoreZipData = ignoreZIpData;
                UploadInstructionInfo.ZipFileName = Path.GetFileName(zipFileName);
                UploadInstructionInfo.InboxFileToDelete = saveToFileName;
                UploadInstructionInfo.InnerZipFileName = innerZipFileName;
                UploadInstructionInfo.FilePath = outPutXML;
                //  /*Serializing the object to xml format for sending to the agent to upload to the given URL */
                UploadInstructionInfo.TimeString = timeStr;
                Serialization serialization = new Serialization(typeof(UploadInstructionInfo));
                string xmlStr = serialization.SerializeToXmlString(UploadInstructionInfo, true, true, true, null);
                #endregion

                #region /*Copying the instruction file in Upload folder to be read by PCAgent. */

                // The error is logged and rethrown, so a failed save reaches the caller before it
                // starts waiting for a file that was never written.
                SaveInstructionFile(serializeFullPath, xmlStr);
                #endregion

            }
            catch (Exception ex)
            {
                // Serialization and save errors are logged and rethrown, so callers do not wait
                // for an instruction file that never appears.
                log.Error("Error in SerializeUploadInformationXML", ex);
                throw;
            }
        }

        #region /* serializationxml for encryption && decryption */
        /// <summary>
        /// Same as the IgnoreZipData overload, and also sets the instruction's Encrypt flag. Used
        /// by ReturnEncryptFileFromPC.
        /// </summary>
        public void SerializeUploadInformationXML(string mstrDealerID, string isCompressed, string zipFileName, string saveToFileName, string innerZipFileName, string outPutXML, string serializeFullPath, bool ignoreZIpData,bool IsEncrypt)
        {

            try
            {
                string timeStr;
                timeStr = startDownLoadTime + "|" + endDownLoadTime + "|" + startPCAgentTime + "|" + endPCAgentTime + "|" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                #region /*Creating an object of the UploadInstructionInfo class */
                UploadInstructionInfo UploadInstructionInfo = new UploadInstructionInfo();
                UploadInstructionInfo.DealerID = mstrDealerID;
                try
                {
                    UploadInstructionInfo.IsCompressed = int.Parse(isCompressed);
                }
                catch (Exception exp)
                {
                    UploadInstructionInfo.IsCompressed = 1;
                }
                UploadInstructionInfo.IgnoreZipData = ignoreZIpData;
                UploadInstructionInfo.ZipFileName = Path.GetFileName(zipFileName);
                UploadInstructionInfo.InboxFileToDelete = saveToFileName;
                UploadInstructionInfo.InnerZipFileName = innerZipFileName;
                UploadInstructionInfo.FilePath = outPutXML;
                //  /*Serializing the object to xml format for sending to the agent to upload to the given URL */
                UploadInstructionInfo.TimeString = timeStr;
                UploadInstructionInfo.Encrypt = IsEncrypt;
                Serialization serialization = new Serialization(typeof(UploadInstructionInfo));
                string xmlStr = serialization.SerializeToXmlString(UploadInstructionInfo, true, true, true, null);
                #endregion

                #region /*Copying the instruction file in Upload folder to be read by PCAgent. */

                SaveInstructionFile(serializeFullPath, xmlStr);
                #endregion

            }
            catch (Exception ex)
            {
                log.Error("Error in SerializeUploadInformationXML", ex);
                throw;
            }
        }

        /// <summary>
        /// Overload used by the error, history-log and plain response paths. It leaves
        /// IgnoreZipData and Encrypt at UploadInstructionInfo's own defaults.
        /// </summary>
        public void SerializeUploadInformationXML(string mstrDealerID, string isCompressed, string zipFileName, string saveToFileName, string innerZipFileName, string outPutXML, string serializeFullPath)
        {

            try
            {
                string timeStr;
                timeStr = startDownLoadTime + "|" + endDownLoadTime + "|" + startPCAgentTime + "|" + endPCAgentTime + "|" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
                #region /*Creating an object of the UploadInstructionInfo class */
                UploadInstructionInfo UploadInstructionInfo = new UploadInstructionInfo();
                UploadInstructionInfo.DealerID = mstrDealerID;
                try
                {
                    UploadInstructionInfo.IsCompressed = int.Parse(isCompressed);
                }
                catch (Exception exp)
                {
                    UploadInstructionInfo.IsCompressed = 1;
                }
                UploadInstructionInfo.ZipFileName = Path.GetFileName(zipFileName);
                UploadInstructionInfo.InboxFileToDelete = saveToFileName;
                UploadInstructionInfo.InnerZipFileName = innerZipFileName;
                UploadInstructionInfo.FilePath = outPutXML;
                //  /*Serializing the object to xml format for sending to the agent to upload to the given URL */
                UploadInstructionInfo.TimeString = timeStr;
                Serialization serialization = new Serialization(typeof(UploadInstructionInfo));
                string xmlStr = serialization.SerializeToXmlString(UploadInstructionInfo, true, true, true, null);
                #endregion

                #region /*Copying the instruction file in Upload folder to be read by PCAgent. */

                SaveInstructionFile(serializeFullPath, xmlStr);
                #endregion

            }
            catch (Exception ex)
            {
                log.Error("Error in SerializeUploadInformationXML", ex);
                throw;
            }
        }
        #endregion /* Xml serialization for encryption  && decryption */
        /// <summary>
        /// Writes the XML in full under Upload\TempFldr, then moves it to serializeFullPath. A
        /// reader watching Upload therefore only ever sees a finished file. The temporary name is
        /// the target's file name, so two targets with the same name share one temporary file.
        /// </summary>
        private void SaveInstructionFile(string serializeFullPath, string xmlStr)
        {
            FileInfo destFIle = null;
            try
            {
                string fileName = Path.GetFileName(serializeFullPath);
                //Making temporary Directory to copy the file. once it get copied move it to actual location.
                //Because this copy location will cause the PCAgent to start reading the file
                string tempOutLocation = Application.StartupPath + @"\Upload\TempFldr\";
                System.IO.DirectoryInfo tempDirectory = new System.IO.DirectoryInfo(tempOutLocation);
                if (!tempDirectory.Exists)
                {
                    tempDirectory.Create();
                }
                tempDirectory = null;
                tempOutLocation = Application.StartupPath + @"\Upload\TempFldr\" + fileName;
                FileInfo SourceFile;
                SourceFile = new FileInfo(tempOutLocation);
                //if there is old source file, delete it. if its in upload process we are messing
                if (SourceFile.Exists)
                {
                    // Removes a leftover temporary file with the same name before writing.
                    SourceFile.Delete();
                }
                // FileInfo caches its state, so Refresh is needed for Exists to reflect the delete
                // and the new file.
                SourceFile.Refresh();
                //Creating Textfile
                using (StreamWriter SourceFileStreamWriter = SourceFile.CreateText())
                {
                    SourceFileStreamWriter.Write(xmlStr);
                }
                SourceFile.Refresh();
                // If the file is somehow missing after writing, nothing is moved and no error is
                // raised.
                if (SourceFile.Exists)
                {
                    log.Debug("File Created in TempFldr Location with Name:" + SourceFile.Name);
                    //now move this file to new Upload location which will make PCAgent to read it
                    destFIle = new FileInfo(serializeFullPath);
                    if (destFIle.Exists)
                    {
                        // FileInfo.MoveTo throws when the destination exists, so an older
                        // instruction with the same name is deleted first.
                        destFIle.Delete();

                    }
                    SourceFile.MoveTo(serializeFullPath);
                    log.Debug("File Moved to Location" + serializeFullPath);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error encountered during SaveInstructionFile.", ex);
                throw;
            }
        }
        #endregion /* Serializes the information in xml format, like FilePath to be used for Upload and the passed Cookie */
    }
}
