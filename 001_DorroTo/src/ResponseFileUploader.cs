/*
 * Uploads a response file to the server named by the UploadURL app setting, using proxy settings
 * read from app settings at construction. UploadToServer packs the dealer and file details into a
 * query collection, and UploadFileEx reads the buffer sizes and hands the file to AsynchResponse.
 * Any error or failing answer comes back as false.
 */
using System;
using System.Net;
using System.IO;
using System.Configuration;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;
using System.Net.Security;
using log4net;
namespace DorroTo
{
	internal class ResponseFileUploader
	{
		private ILog log = LogManager.GetLogger(typeof(ResponseFileUploader));
		string host;
		string port;
		string username;
		string password;
		string logname="";

		/// <summary>
		/// A missing app setting key yields null, not an exception.
		/// </summary>
		public ResponseFileUploader()
		{
			try
			{
				host=ConfigurationManager.AppSettings["Host"];
				port=ConfigurationManager.AppSettings["Port"];
				username=ConfigurationManager.AppSettings["Username"];
				password=ConfigurationManager.AppSettings["password"];
			}
			catch(Exception e)
			{
				log.Error("ProxyIP/ProxyPort/ProxyPassword/ProxyUser not define in registry.,Message="+e.Message);
			}
		}
		
		public bool UploadToServer(string isCompressed,string zipFileName,string dealerID,string saveToFileName,string innerZipFileName,string timeString,bool IsEncrypt)
		{
			try
			{
				CookieContainer webCookie=new CookieContainer();
				NameValueCollection querystring = new NameValueCollection();
				querystring["dealerID"]=dealerID;
				querystring["isCompressed"]=isCompressed;
				querystring["zipFileName"]=Path.GetFileName(zipFileName);
				querystring["inboxFileToDelete"]=saveToFileName;
				querystring["innerZipFileName"]=innerZipFileName;
				// The caller's time string gets "|" and the current UTC time appended, formatted
				// by the current culture.
				querystring["timeString"]=timeString+"|"+System.DateTime.UtcNow.ToString();
				// bool.ToString sends "True" or "False".
				querystring["encrypt"]=IsEncrypt.ToString();
				
				string responce=this.UploadFileEx(zipFileName,ConfigurationManager.AppSettings["UploadURL"],"uploadfile","",querystring,webCookie);
				
				log.Debug("ReturnFileFromPC Return response from web site ="+responce);

				// Only a non-empty answer other than "-1" counts as success; null, "" and "-1" all
				// return false.
				if(responce!=null && responce.Length>0 && responce!="-1")
				{
					return true;
				}
			}
			catch(Exception e)
			{
				log.Error("Error in UploadToServer",e);

			}
			return false;
		}


		/// <summary>
		/// Both buffer sizes must be integer app settings; a missing or non-numeric one throws
		/// here, is logged and rethrown, and UploadToServer turns it into false.
		/// </summary>
		private string UploadFileEx(string uploadfile,string url,string fileFormName, string contenttype,NameValueCollection querystring,CookieContainer cookies)
		{
			try
			{
				int sizetoDownload=int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_DOWNLOAD"]);
				int sizeToUpload=int.Parse(ConfigurationManager.AppSettings["BUFFER_SIZE_UPLOAD"]);
				AsynchResponse asynch=new AsynchResponse(host,port,username,password,sizetoDownload,sizeToUpload);
				return asynch.uploadData(url,querystring,uploadfile);
			}
			catch(Exception e)
			{
				log.Error("Error Found In UploadFileEx",e);
				throw e;
			}
		}

	}
}
