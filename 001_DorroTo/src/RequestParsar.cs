/*
 * Downloads a dealer's inbox XML and turns it into parsed data. GetDownLoadFile reads proxy
 * settings from Manager.configObj and buffer sizes and the inbox URL from app settings, then
 * fetches the bytes with AsynchRequestResponse. GetInboxString keeps the text in xmlRequest and in
 * a per-log file, and GetParsedData hands it to XMLReader. getRequestType reads xmlRequest, so it
 * returns -1 until GetInboxString has stored non-empty text.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Configuration;

namespace DorroTo
{
    public class RequestParsar
    {
        #region private 
        /// <summary>
        /// Tempfile Name.
        /// </summary>
        private string tempFileName;

        private Logger log ;
        #endregion

        #region public variables
        /// <summary>
        /// XMLRequest.
        /// </summary>
        public string xmlRequest = string.Empty;

        /// <summary>
        /// Logname.
        /// </summary>
        public string logname = "";
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestParsar"/> class.
        /// </summary>
        /// <param name="logName">logname</param>
        public RequestParsar(string logName)
        {
            this.logname = logName;
            // The file is under the program folder: log name "Q1" gives Request\Q1_Request.xml.
            // The Request folder must already exist, because File.WriteAllText does not create
            // directories.
            this.tempFileName = Application.StartupPath + @"\Request\" + logName + "_Request.xml";
            this.log = new Logger(logName);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the Inbox string.
        /// </summary>        
        /// <param name="dealerID">dealer id.</param>
        /// <returns>string returned.</returns>
        public string GetInboxString(string dealerID) 
        {
            string resultStr = null;
            resultStr = GetDownLoadFile(dealerID);
            this.xmlRequest = resultStr;
            // An empty download is kept in xmlRequest as "" but not written to disk, and the
            // caller gets null. A non-empty one overwrites the previous request file.
            if (resultStr.Length > 0)
            {
                File.WriteAllText(this.tempFileName, resultStr);
            }
            else 
            {
                resultStr = null;
            }
            return resultStr;
        }

        public XMLData GetParsedData(string searchText) 
        {

            String strXML = this.GetInboxString(searchText);
            XMLData xxd = null;
            // A null string means the download was empty, so no parse is attempted and null is
            // returned.
            if (strXML != null)
            {
                XMLReader xr = new XMLReader(this.logname);
                xr.parse(strXML, null);
                xxd = xr.Data;
            }
            return xxd;        
        
        }

        /// <summary>
        /// Return Download File.
        /// </summary>
        /// <param name="dealerId">dealer id.</param>
        /// <returns>downloaded response string.</returns>
        public string GetDownLoadFile(string dealerId)
        {
            string host = null;
            string port = null;
            string username = null;
            string password = null;
            string inBoxURL = null;

            int BUFFER_SIZE_DOWNLOAD = 0;
            int BUFFER_SIZE_UPLOAD = 0;

            PCAgentConfiguration regHandler = Manager.configObj;
            try
            {
                host = regHandler.ProxyIp;
                port = regHandler.ProxyPort;
                password = regHandler.ProxyPassword;
                username = regHandler.ProxyUser;
                // Settings are read in order. If one is missing, the error is logged and rethrown,
                // so nothing is downloaded.
                BUFFER_SIZE_DOWNLOAD = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["BUFFER_SIZE_DOWNLOAD"].ToString());
                // A non-numeric value makes Convert.ToInt32 throw FormatException, which takes the
                // same log-and-rethrow path.
                BUFFER_SIZE_UPLOAD = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["BUFFER_SIZE_UPLOAD"].ToString());
                inBoxURL = ConfigurationManager.AppSettings["InboxURL"].ToString();
            }
            catch (Exception e)
            {
                log.Error("ProxyIP/ProxyPort/ProxyPassword/ProxyUsername not define in registry.,Message=" + e.Message);
                throw;
            }
            NameValueCollection qStr = new NameValueCollection();
            // The dealer id is the single query parameter, named dealerID.
            qStr["dealerID"] = dealerId;
            AsynchRequestResponse arr = new AsynchRequestResponse(host, port, username, password, logname, BUFFER_SIZE_DOWNLOAD, BUFFER_SIZE_UPLOAD);

            // The bytes are decoded as UTF-8, the encoding of an XML document that declares none.
            string responseResult = System.Text.Encoding.UTF8.GetString(arr.downloadData(inBoxURL, qStr));

            return responseResult;

        }

        /// <summary>
        /// Returns the request type 1-Genric,2-App
        /// </summary>
        /// <returns>int </returns>
        public int getRequestType()
        {
            try
            {
              // The root name is compared in lower case. A root of InboxGen or GEN gives 1, any
              // other root gives 2, and no stored request gives -1.
              if (this.xmlRequest != string.Empty)
              {
                  XmlDocument xmldoc = new XmlDocument();
                  xmldoc.LoadXml(this.xmlRequest);
                  XmlElement Document_element = xmldoc.DocumentElement;
                  string rootName = Document_element.Name;
                  if (rootName.ToLower().EndsWith("gen"))
                  {
                      return 1;
                  }
                  else { return 2; }
              }
            }
            catch (Exception e)
            {
                // Malformed XML ends here: LoadXml throws, the error is logged, and -1 is
                // returned, the same value as for no stored request.
                log.Error("Error in getRequestType Method ",e);
            }
            return -1;
        }

        #endregion
    }
}
