/*
 * Zips a single file into an archive beside it and uploads it, or downloads an inbox payload,
 * through AsynchRequestResponse using proxy settings held in fields. The constructor configures
 * log4net from log4net.xml and then fills the proxy fields from the registry; the Proxy properties
 * can overwrite them afterwards. Each transfer builds a fresh AsynchRequestResponse from the
 * current proxy fields and SizeToDownload/SizeToUpload, so changing a property affects only later
 * calls. InboxURL and UploadURL start null and are read at call time. Both ReturnFileFromPC
 * overloads delete the zip after a successful upload and also on failure, before rethrowing.
 */
namespace IxveliaMaximHttpController

{
	using System;
	using System.IO;
	using System.Collections.Specialized;
	using ICSharpCode.SharpZipLib.Zip;
    using log4net;
    using Microsoft.Win32;
    using DorroTo;


    /// <summary>
    /// Zips, uploads and downloads files for the ixvelia.
    /// </summary>
    public class FileUtility
    {
        #region Variable Declaration
        /// <summary>
        /// Proxy settings start empty and are replaced by registry values in the constructor; each
        /// transfer passes them on to AsynchRequestResponse.
        /// </summary>
        private string port = "";
        private string username = "";
        private string password = "";
        private string host = "";
        private string uploadURL;
        private string inboxURL = null;
        /// <summary>
        /// Limits handed unchanged to every AsynchRequestResponse; they stay zero unless a caller
        /// sets SizeToDownload or SizeToUpload.
        /// </summary>
        private int sizeToDownload = 0;
        private int sizeToUpload = 0;
        #endregion

        #region Properties
        public string ProxyHost
        {
            get { return host; }
            set { host = value; }
        }

        public string ProxyPort
        {
            get { return port; }
            set { port = value; }
        }

        public string ProxyUsername
        {
            get { return username; }
            set { username = value; }
        }

        public string ProxyPassword
        {
            get { return password; }
            set { password = value; }
        }
        public string InboxURL
        {
            get { return inboxURL; }
            set { inboxURL = value; }
        }

        public string UploadURL
        {
            get { return uploadURL; }
            set { uploadURL = value; }
        }

        public int SizeToDownload
        {
            get { return sizeToDownload; }
            set { sizeToDownload = value; }
        }

        public int SizeToUpload
        {
            get { return sizeToUpload; }
            set { sizeToUpload = value; }
        }
        #endregion

        /// <summary>
        /// Used to create a zip file
        /// </summary>
        /// <param name="ZipFileNameWithPath"></param>
        /// <param name="SourceDirName"></param>
        /// <param name="FileNametoZip"></param>
        public void CreateZip(string ZipFileNameWithPath, string SourceDirName, string FileNametoZip)
        {
            try
            {
                // The archive is written at ZipFileNameWithPath; recurse is false, so only
                // SourceDirName itself is searched, and FileNametoZip is passed as FastZip's file
                // filter to pick which of its files go in.
                FastZip fz = new FastZip();
                fz.CreateZip(ZipFileNameWithPath, SourceDirName, false, FileNametoZip);
            }
            catch (Exception e)
            {
                // Logs and rethrows, so ReturnFileFromPC sees the failure and runs its cleanup.
                log.Error("Exception in CreateZip", e);
                throw e;
            }
        }

        /// <summary>
        /// Used to extracts the Zip File
        /// </summary>
        /// <param name="ZipFileNameWithPath"></param>
        /// <param name="TragetDirName"></param>
        public void UnZip(string ZipFileNameWithPath, string TragetDirName)
        {
            try
            {
                FastZip fz = new FastZip();
                fz.ExtractZip(ZipFileNameWithPath, TragetDirName, "");
            }
            catch (Exception e)
            {
                // Logs and rethrows, as CreateZip does.
                log.Error("Exception in UnZip", e);
                throw e;
            }
        }

        public FileUtility()
        {
            // Logging is configured first so that a failed registry read below can be logged.
            LogXMLConfiguration();
            try
            {
                // Registry.GetValue yields the "" default when a value name is absent and null
                // when the key itself is absent; a non-string value makes the cast throw, and the
                // catch then leaves that field and the later ones at their previous values.
                host = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Velrolin", "ProxyIP_TORVORIX5.0", "");
                port = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Velrolin", "ProxyPort_TORVORIX5.0", "");
                username = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Velrolin", "ProxyUsername_TORVORIX5.0", "");
                password = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Velrolin", "ProxyPassword_TORVORIX5.0", "");
            }
            catch (Exception e)
            {
                log.Error("ProxyIP_TORVORIX5.0/ProxyPort_TORVORIX5.0 /ProxyUsername_TORVORIX5.0/ProxyPassword_TORVORIX5.0 not define in registry.,Message=" + e.Message);
            }

        }

        /// <summary>
        /// Used to perform HTTP request to the ixvelia server
        /// and get the inbox string net links generates for the
        /// Desktop. The format of the inbox string will be as below:
        /// xml string containing all details of the request's on the
        /// ixvelia server
        /// </summary>
        /// <param name="dealerID">Desktop ID assigned for the DMS System</param>
        /// <param name="mContents"> byte contents of the inbox file </param>
        /// <returns>returns the total number of bytes in the requests file
        /// to process </returns>
        public long GetInboxString(string dealerID, ref byte[] mContents)
        {
            byte[] mResult = null;
            try
            {
                // The dealer ID is the only parameter sent with the inbox request.
                NameValueCollection nvc = new NameValueCollection();
                nvc["dealerID"] = dealerID;

                // A new requester per call picks up the proxy and size values current at this
                // moment.
                AsynchRequestResponse ReqResponse = new AsynchRequestResponse(host, port, username, password, SizeToDownload, SizeToUpload);
                mResult = ReqResponse.downloadData(inboxURL, nvc);

                // The caller receives the same array through mContents, and the return value is
                // its length, e.g. 2048 for a 2048-byte inbox.
                mContents = mResult;

            }
            catch (Exception e)
            {
                log.Error("Exception in GetInboxString", e);
                throw e;
            }
            return mResult.LongLength;

        }

        /// <summary>
        /// One logger shared by all instances and used by every method here.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(FileUtility));

        /// <summary>
        /// Used to return upload a file to the ixvelia
        /// </summary>
        /// <param name="dealerID"></param>
        /// <param name="querystring"></param>
        /// <param name="fileHastobeZipped"></param>
        /// <returns></returns>
        public bool ReturnFileFromPC(string dealerID, NameValueCollection querystring, string fileHastobeZipped)
        {
            // Derives the archive name from the file name: for C:\data\orders.part1.csv,
            // GetFileNameWithoutExtension gives orders.part1, the cut at the first dot gives
            // orders, and the zip becomes C:\data\orders.zip.
            string zipFileWithPath = Path.GetFileNameWithoutExtension(fileHastobeZipped);
            try
            {
                // IndexOf > 0 leaves a name that starts with a dot, such as .hidden, whole.
                if (zipFileWithPath.IndexOf('.') > 0)
                {
                    zipFileWithPath = zipFileWithPath.Substring(0, zipFileWithPath.IndexOf('.'));
                }

                // The trailing backslash is needed because the zip path is then built by plain
                // concatenation.
                string SourceDriName = Path.GetDirectoryName(fileHastobeZipped) + "\\";

                zipFileWithPath = SourceDriName + zipFileWithPath + ".zip";
                // From here the variable holds only the bare file name, which CreateZip uses as
                // its filter inside SourceDriName.
                fileHastobeZipped = Path.GetFileName(fileHastobeZipped);

                CreateZip(zipFileWithPath, SourceDriName, fileHastobeZipped);

                if (zipFileWithPath != null && zipFileWithPath.Length > 0)
                {
                    AsynchRequestResponse ReqResponse = new AsynchRequestResponse(host, port, username, password, SizeToDownload, SizeToUpload);
                    // "-1" is uploadData's answer for a failed upload.
                    if (ReqResponse.uploadData(uploadURL, querystring, zipFileWithPath) == "-1")
                        throw new System.Net.WebException("Upload of " + zipFileWithPath + " to " + uploadURL + " failed.");

                    // The zip is removed only after uploadData did not report -1; an exception
                    // from any earlier step lands in the catch, which deletes it there instead.
                    File.Delete(zipFileWithPath);
                }

            }
            catch (Exception e)
            {
                log.Error("Exception in ReturnFileFromPC", e);
                // File.Delete does not throw for a missing file, so this cleanup also works when
                // CreateZip failed before writing the archive.
                File.Delete(zipFileWithPath);
                throw e;

            }
            return true;

        }

        /// <summary>
        /// Used to return a file to the ixvelia with file size check
        /// </summary>
        /// <param name="dealerID"></param>
        /// <param name="querystring"></param>
        /// <param name="fileHastobeZipped"></param>
        /// <param name="maximumSizeInMB"></param>
        /// <returns></returns>
        public bool ReturnFileFromPC(string dealerID, NameValueCollection querystring, string fileHastobeZipped, int maximumSizeInMB)
        {
            // Builds the zip name and archive exactly as the other overload does, then refuses to
            // upload when the zip is too large.
            string zipFileWithPath = Path.GetFileNameWithoutExtension(fileHastobeZipped);

            try
            {
                if (zipFileWithPath.IndexOf('.') > 0)
                {
                    zipFileWithPath = zipFileWithPath.Substring(0, zipFileWithPath.IndexOf('.'));
                }

                string SourceDriName = Path.GetDirectoryName(fileHastobeZipped) + "\\";

                zipFileWithPath = SourceDriName + zipFileWithPath + ".zip";
                fileHastobeZipped = Path.GetFileName(fileHastobeZipped);
                CreateZip(zipFileWithPath, SourceDriName, fileHastobeZipped);

                if (zipFileWithPath != null && zipFileWithPath.Length > 0)
                {
                    FileInfo fInfo = new FileInfo(zipFileWithPath);
                    // If the zip is missing, the size check is skipped and the upload is still
                    // attempted.
                    if (fInfo.Exists)
                    {
                        // Integer division truncates to whole megabytes: 5,767,168 bytes gives 5,
                        // so with maximumSizeInMB 5 the check throws, while 5,242,879 bytes gives
                        // 4 and passes.
                        long size = fInfo.Length / 1024 / 1024;
                        if (size >= maximumSizeInMB)
                        {
                            string msg = "Extracted Data Reached to the maximum size of " + maximumSizeInMB + " MB.";
                            // The text goes into ErrorMessage, not Message, since this constructor
                            // does not pass it to the base.
                            throw new FileSizeException(msg);
                        }
                    }

                    AsynchRequestResponse ReqResponse = new AsynchRequestResponse(host, port, username, password, SizeToDownload, SizeToUpload);
                    if (ReqResponse.uploadData(uploadURL, querystring, zipFileWithPath) == "-1")
                        throw new System.Net.WebException("Upload of " + zipFileWithPath + " to " + uploadURL + " failed.");

                    File.Delete(zipFileWithPath);
                }

            }
            catch (FileSizeException fse)
            {
                // The size limit is logged at debug level rather than as an error; the zip is
                // deleted and the same exception rethrown to the caller.
                log.Debug("Extracted Data Reached to the maximum size of " + maximumSizeInMB + " MB.");
                File.Delete(zipFileWithPath);
                throw fse;
            }
            catch (Exception e)
            {
                // Any other failure, including a failed upload, is logged as an error, the zip
                // deleted and the exception rethrown.
                log.Error("Exception in ReturnFileFromPC", e);
                File.Delete(zipFileWithPath);
                throw e;

            }
            // true is returned only when no exception escaped; failures never return false.
            return true;

        }

        /// <summary>
        /// Loads log4net settings from log4net.xml in the application's startup folder; each
        /// FileUtility constructor calls it again, reapplying the file every time.
        /// </summary>
        public static void LogXMLConfiguration()
        {
            string configFileName = "log4net.xml";
            string configFilePath = System.Windows.Forms.Application.StartupPath + "\\" + configFileName;
            log4net.Config.XmlConfigurator.Configure(new FileInfo(configFilePath));
        }

    }
}
