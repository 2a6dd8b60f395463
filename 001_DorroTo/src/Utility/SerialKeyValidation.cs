/*
 * Checks an installation token against a web service and writes proxy, serial key and Windows
 * logon values into installed config and batch files. validate sends the URL-encoded token through
 * DownloadFile, which turns any failure into an empty string, and maps the reply to an
 * InstallException or a pass. The update methods swap placeholder tokens in each file's text when
 * the file exists, and log errors instead of throwing.
 */
using System;
using DorroTo;
using System.Net;
using System.IO;
using System.Management;
using log4net;
using System.Diagnostics;
using System.Configuration.Install;
using System.Web;


namespace DorroTo.Utility
{
    public class SerialKeyValidation
    {
        private ILog log = LogManager.GetLogger(typeof(SerialKeyValidation));

        private const string URL = "https://tokens.service.example/TokenCheck.aspx?Token=";
        private const string MESSAGE_1 = "Token number should not blank.";
        private const string MESSAGE_2 = "Serial number did not match.Please enter correct serial number.";
        private const string MESSAGE_3 = "Some problem occurs in installation.Check your network connection.";
        private const string MESSAGE_4 = "Serial number already in use.Please enter another serial number. ";

        /// <summary>
        /// A null token throws NullReferenceException from Trim instead of an InstallException.
        /// </summary>
        public void validate(string strTokenNo)
        {
            if (strTokenNo.Trim().Length == 0)
            {
                throw (new InstallException(MESSAGE_1));
            }

            string tokenURL = URL + HttpUtility.UrlEncode(strTokenNo);
            string tokenFileContent = DownloadFile(tokenURL);

            // Any request or read failure arrives here as "", so it is reported as a network
            // problem.
            if (tokenFileContent == "")
            {
                throw (new InstallException(MESSAGE_3));
            }

            // The reply must match exactly: "0" passes, "1" and "2" throw, and any other text,
            // including "0" with a trailing newline, falls through with no exception.
            switch (tokenFileContent)
            {
                case "0":
                    break;
                case "1":
                    throw (new InstallException(MESSAGE_4));
                case "2":
                    throw (new InstallException(MESSAGE_2));
            }
        }

        /// <summary>
        /// Each file is edited in its own try block, so a failure on the config file still lets the
        /// batch file be updated. Once a file is written, its placeholders are gone and a second
        /// call finds nothing to replace; a null value removes its placeholder.
        /// </summary>
        public void UpdateTORVORIXProxySetting(string host, string port, string Username, string Password, string SerialKey, string winuser, string winpass, string windomain)
        {
            try
            {
                //Update config file for TORVORIX
                string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string fullPath = sPath + @"\IxveLia\TALSAVEXServiceLink\TorvorixSessionManager\TALSAVEX4.0\TALSAVEXServiceLink.exe.config";
                FileInfo fInfo = new FileInfo(fullPath);

                if (fInfo.Exists)
                {
                    String sContents = File.ReadAllText(fullPath);
                    sContents = sContents.Replace("-PROXYHOST-", host).Replace("-PROXYPORT-", port).Replace("-PROXYUSERNAME-", Username).Replace("-PROXYPASSWORD-", Password).Replace("-SERIALKEY-", SerialKey).Replace("-WINUSER-", winuser).Replace("-WINPASS-", winpass).Replace("-WINDOMAIN-", windomain);
                    File.WriteAllText(fullPath, sContents);
                }
            }
            catch(Exception ex)
            {
                log.Error("Error found in method UpdateTORVORIXProxySetting", ex);
            }
            try
            {
                //Udate batch file for TORVORIX
                string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string fullPath = sPath + @"\IxveLia\TALSAVEXServiceLink\TorvorixSessionManager\TALSAVEX4.0\Logon.bat";
                FileInfo fInfo = new FileInfo(fullPath);

                if (fInfo.Exists)
                {
                    String sContents = File.ReadAllText(fullPath);
                    // The batch file takes only the three Windows logon placeholders.
                    sContents = sContents.Replace("-WINUSER-", winuser).Replace("-WINPASS-", winpass).Replace("-WINDOMAIN-", windomain);
                    File.WriteAllText(fullPath, sContents);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error found in method UpdateTORVORIXProxySetting while Updating Logon.bat file", ex);
            }
        }

        /// <summary>
        /// Applies the same substitution as the config part of UpdateTORVORIXProxySetting, to a
        /// single file.
        /// </summary>
        public void UpdateAutoupdaterProxySetting(string host, string port, string Username, string Password, string SerialKey, string winuser, string winpass, string windomain)
        {
            try
            {
                //Update config file for the auto updater
                string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string fullPath = sPath + @"\IxveLia\TALSAVEXServiceLink\TorvorixAutoupdater\AutoUpdater.exe.config";
                FileInfo fInfo = new FileInfo(fullPath);

                if (fInfo.Exists)
                {
                    String sContents = File.ReadAllText(fullPath);
                    sContents = sContents.Replace("-PROXYHOST-", host).Replace("-PROXYPORT-", port).Replace("-PROXYUSERNAME-", Username).Replace("-PROXYPASSWORD-", Password).Replace("-SERIALKEY-", SerialKey).Replace("-WINUSER-", winuser).Replace("-WINPASS-", winpass).Replace("-WINDOMAIN-", windomain);
                    File.WriteAllText(fullPath, sContents);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error found in method UpdateAutoupdaterProxySetting", ex);
            }
        }

        /// <summary>
        /// Performs a blocking GET and reads the whole body as text; an HTTP error status makes
        /// GetResponse throw, so that case also returns "".
        /// </summary>
        private string DownloadFile(string strURL)
        {
            var strResult = "";
            try
            {
                StreamReader srResponse = null;
                System.Net.HttpWebRequest httpRequest = (HttpWebRequest)System.Net.WebRequest.Create(strURL);
                httpRequest.Method = "GET";
                System.Net.HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                System.IO.Stream responseStream = httpResponse.GetResponseStream();
                srResponse = new StreamReader(responseStream);
                strResult = srResponse.ReadToEnd();
            }
            catch (Exception ex)
            {
                log.Error("Error on downloadFile function:" + ex.Message + ex.StackTrace);
            }
            return strResult;
        }
    }
}
