/*
 * Fetches a URL with an asynchronous HTTP GET, optionally through a proxy, and passes uploads on
 * to AsynchResponse with the same proxy settings and buffer sizes. downloadData starts the request
 * and blocks on the allDone event. RespCallback takes the response and starts the first read, and
 * ReadCallBack keeps reading into the RequestState's MemoryStream until a read returns zero, then
 * signals allDone. A callback that fails stores its exception in downloadError and also signals
 * allDone, so the waiting thread wakes without waiting for the timeout. WriteCallback writes a
 * multipart body (header bytes, file, boundary bytes) to a request stream and signals the same
 * event.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Web;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;

namespace DorroTo
{
	internal class AsynchRequestResponse
	{
		/// <summary>
		/// Signalled by the callbacks when a transfer ends or fails; downloadData waits on it and
		/// closes it before returning.
		/// </summary>
		public ManualResetEvent allDone = new ManualResetEvent(false);
		public string _responceData="";
		// Set by a callback that failed, so downloadData returns no data rather than part of it.
		private Exception downloadError;
		string host;
		string port;
		string username;
		string password;
		
		Logger log;
		/// <summary>
		/// Buffer sizes in bytes: the download size sets each BeginRead chunk, and the upload size
		/// caps each file chunk in WriteCallback.
		/// </summary>
		private int iBUFFER_SIZE_UPLOAD = 0;
		private int iBUFFER_SIZE_DOWNLOAD = 0;
		public int BUFFER_SIZE_UPLOAD
		{
			get { return iBUFFER_SIZE_UPLOAD; }
			set { iBUFFER_SIZE_UPLOAD = value; }
		}
		public int BUFFER_SIZE_DOWNLOAD
		{
			get { return iBUFFER_SIZE_DOWNLOAD; }
			set { iBUFFER_SIZE_DOWNLOAD = value; }
		}

		/// <summary>
		/// Stores the proxy host, port and credentials for later requests; logName names the
		/// Logger.
		/// </summary>
		public AsynchRequestResponse(string host,string port,string username,string password,string logName,int sizeToDownload,int sizeToUpload)
		{
			this.log=new Logger(logName);
			this.host=host;
			this.port=port;
			this.username=username;
			this.password=password;
			this.BUFFER_SIZE_UPLOAD=sizeToUpload;
			this.BUFFER_SIZE_DOWNLOAD=sizeToDownload;
		}

		/// <summary>
		/// Same as the main constructor, with the log name fixed to "AsynchRequestResponse".
		/// </summary>
		public AsynchRequestResponse(string host,string port,string username,string password,int sizeToDownload,int sizeToUpload)
			: this(host,port,username,password,"AsynchRequestResponse",sizeToDownload,sizeToUpload)
		{
		}

		/// <summary>
		/// Posts the file as multipart form data through AsynchResponse with the same proxy and
		/// buffer sizes; returns the server's answer, or "-1" when the upload failed.
		/// </summary>
		public string uploadData(string url, NameValueCollection querystring, string upLoadFile)
		{
			AsynchResponse upload=new AsynchResponse(host,port,username,password,BUFFER_SIZE_DOWNLOAD,BUFFER_SIZE_UPLOAD);
			return upload.uploadData(url,querystring,upLoadFile);
		}

		/// <summary>
		/// Returns the whole response body of a GET to url, or null when the request fails or times
		/// out; a ThreadAbortException is logged and rethrown.
		/// </summary>
		public byte[] downloadData(string url, NameValueCollection querystring)
		{
			log.Debug("Start downloadData ");
			RequestState state = null;
			HttpWebRequest webRequest = null;
			byte[] data = null;

			try
			{
				// The query always starts with "?" and each pair ends with "&": keys a=1 and b="x
				// y" give "?a=1&b=x+y&", and a null collection leaves just "?" on the url.
				string queryString = "?";
		
				if (querystring != null)
				{
					 foreach (string key in querystring.Keys)
					{
						queryString += HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(querystring.Get(key)) + "&";
					}
				}

				Uri uri = new Uri(url+queryString);
				log.Debug("Uri="+uri);
				webRequest = (HttpWebRequest)WebRequest.Create(uri);
				
				webRequest.KeepAlive=false;

				// A proxy is set only when host is non-blank and port is non-null; with a
				// username, its credentials go to the proxy, otherwise the process's default
				// credentials do.
				if(this.host!=null && !this.host.Trim().Equals("") && this.port!=null)
				{
					log.Debug("Checking Host ,Port and Proxy Settings ");
					
					WebProxy myProxy = new WebProxy("http://"+this.host+":"+port,false);
				
					webRequest.Proxy = myProxy;
					
					if(this.username!=null && !this.username.Trim().Equals("")) 
					{
						webRequest.Proxy.Credentials=new NetworkCredential(this.username, this.password);
					}
					else
					{
						webRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
					}
				}
				
				webRequest.ContentType = "text/html";

				webRequest.Method = "GET";
		
				// The state's buffer is sized to the download size, and both callbacks read the
				// response through it.
				state = new RequestState(this.iBUFFER_SIZE_DOWNLOAD);
				state.request = webRequest;
				log.Debug("start webrequest.BeginGetResponse in downloadData ");
				webRequest.BeginGetResponse(new AsyncCallback(RespCallback), state);
				
				// An asynchronous request has no timeout of its own: one that outlasts the
				// request's Timeout is aborted, which ends its callbacks.
				if(!allDone.WaitOne(webRequest.Timeout))
				{
					// The second wait lets the ending callback signal before the finally block
					// closes the event and clears the state.
					webRequest.Abort();
					allDone.WaitOne();
					// Caught by the WebException handler below, so the caller gets null.
					throw new WebException("downloadData timed out", WebExceptionStatus.Timeout);
				}
				// Rethrown into the handlers below, which log it while data stays null.
				if(downloadError != null)
				{
					throw downloadError;
				}
			
				data =state.requestData.ToArray();
				
				return data;

			}
			catch(ThreadAbortException e)
			{
				log.Error("Found ThreadAbortException in downloadData..",e);
				throw e;
			}
			catch(WebException e)
			{
				log.Error(e);
			}
			catch(Exception e)
			{
				log.Error(e);
			}
			finally
			{ 
				// Runs on every path: closes the event, drops the buffers held by the state and
				// aborts the request to release its connection; a failing Abort is only logged.
				allDone.Close();
				if(state != null)
				{
					state.requestData	= null;
					state.boundaryBytes	= null;
					state.postHeaderBytes = null;
					state.bufferRead = null;
				}
				try
				{
					if(webRequest!=null)
					{
						webRequest.Abort();
					}
				}catch(Exception e1)
				{
					log.Error("Error in DownloadData Message=",e1);
				}
			}
		
			// Reached only after a handled exception, when data is still null.
			return data;

		}

		/// <summary>
		/// Carries one request through its callbacks: the request and response, the read buffer and
		/// the MemoryStream that collects the body, plus the header, boundary and file name used
		/// when writing an upload.
		/// </summary>
		private class RequestState
		{
			public int BUFFER_SIZE_DOWNLOAD;
			public MemoryStream requestData;
			public byte[] bufferRead;

			public WebRequest request;

			public WebResponse response;

			public Stream responseStream;
			public string boundary;
		
			public string uploadFile;
			public byte[] postHeaderBytes;
			public byte[] boundaryBytes;
	
			public RequestState(int BUFFER_SIZE_DOWNLOAD)
			{
				this.BUFFER_SIZE_DOWNLOAD=BUFFER_SIZE_DOWNLOAD;
				bufferRead=new byte[this.BUFFER_SIZE_DOWNLOAD];
				requestData = new MemoryStream();
				request = null;
				responseStream			= null;
				boundary = "";
				uploadFile="";
				
			}
		}

		/// <summary>
		/// Completes the GET started in downloadData and starts the read loop; on failure it
		/// records the exception and signals allDone.
		/// </summary>
		private void RespCallback(IAsyncResult asynchronousResult)
		{
			
			try
			{
				RequestState state = (RequestState)asynchronousResult.AsyncState;
				HttpWebRequest request = (HttpWebRequest)state.request;
				
				state.response = request.EndGetResponse(asynchronousResult);
				
				if(asynchronousResult!=null)
				{
					((IAsyncResult)asynchronousResult).AsyncWaitHandle.Close();
				}
				
				Stream responseStream = state.response.GetResponseStream();
				
				state.responseStream = responseStream;
				
				// Reads at most BUFFER_SIZE_DOWNLOAD bytes; ReadCallBack continues from here.
				responseStream.BeginRead(state.bufferRead, 0, state.BUFFER_SIZE_DOWNLOAD, new AsyncCallback(ReadCallBack), state);
			}
			catch(WebException e)
			{
				log.Error("WebException Raised in RespCallback ",e);
				downloadError = e;
				try
				{
					if(asynchronousResult!=null)
					{
						((IAsyncResult)asynchronousResult).AsyncWaitHandle.Close();
					}
				}
				catch(Exception e1)
				{
					log.Error("Exception Raised in RespCallback inside webexception e1",e1);
				}
				allDone.Set();
			}
			catch(Exception e)
			{
				log.Error("Exception Raised in RespCallback e ",e);
				downloadError = e;
				try
				{
					if(asynchronousResult!=null)
					{
						((IAsyncResult)asynchronousResult).AsyncWaitHandle.Close();
					}
				}
				catch(Exception e1)
				{
					log.Error("Exception Raised in RespCallback inside exception e1",e1);
				}
				allDone.Set();
			}
		}

		/// <summary>
		/// Writes a multipart upload: the header bytes, then the file in chunks, then the closing
		/// boundary bytes. In every case it closes both streams and signals allDone; errors other
		/// than a thread abort are only logged.
		/// </summary>
		private void WriteCallback(IAsyncResult asyncResult)
		{
			FileStream fileStream=null;
			Stream postStream=null;
		
			try
			{
				RequestState state = (RequestState)asyncResult.AsyncState;
				HttpWebRequest request = (HttpWebRequest)state.request;
				postStream=request.EndGetRequestStream(asyncResult);
				postStream.Write(state.postHeaderBytes,0,state.postHeaderBytes.Length);
	
				fileStream=new FileStream(state.uploadFile,FileMode.Open,FileAccess.Read);
				// The chunk is the smaller of the upload size and the file length, e.g. 4096 and a
				// 1000-byte file give a 1000-byte buffer filled by one read; a zero-length buffer
				// ends the loop at once.
				byte[] buffer=new Byte[(int)Math.Min(BUFFER_SIZE_UPLOAD,fileStream.Length)];
				int bytesRead=0;
				while((bytesRead=fileStream.Read(buffer,0,buffer.Length))!=0)
				{
					postStream.Write(buffer,0,bytesRead);
				}

				postStream.Write(state.boundaryBytes,0,state.boundaryBytes.Length);
				postStream.Close();
			}
			catch(ThreadAbortException e)
			{
				log.Error("Found ThreadAbortException in WriteCallback..",e);
				throw e;
			}
			catch(Exception e)
			{
				log.Error("Exception Raised in WriteCallback ",e);
			}
			finally
			{
				
				log.Debug("Start  Finally block of WriteCallback ");
				
				
				try
				{
					if(asyncResult!=null)
					{
						((IAsyncResult)asyncResult).AsyncWaitHandle.Close();
					}
				}
				catch(Exception e1)
				{
					log.Error("Exception Raised in WriteCallback inside Finally e1",e1);
				}
				
				
				try
				{
					if(fileStream!=null)
						fileStream.Close();
				}
				catch(Exception e2)
				{
					log.Error("Exception Raised in WriteCallback While executing  fileStream.Close() e2 ",e2);
				}
				
				try
				{
					if(postStream!=null)
					{
						postStream.Close();
					}
				}
				catch(Exception e3)
				{
					log.Error("Exception Raised in WriteCallback While executing  postStream.Close() ",e3);
				}
				
				allDone.Set();
			}

		}

		/// <summary>
		/// Handles one completed read: appends the bytes to requestData and starts the next read on
		/// the same buffer, or, when a read returns 0 at the end of the stream, closes the stream
		/// and signals allDone.
		/// </summary>
		private void ReadCallBack(IAsyncResult asyncResult)
		{
			RequestState state=null;
			Stream responseStream = null;
			
			try
			{
				 state = (RequestState)asyncResult.AsyncState;
				 responseStream = state.responseStream;
				
				int read = responseStream.EndRead(asyncResult);

				try
				{
						if(asyncResult!=null)
						{
							((IAsyncResult)asyncResult).AsyncWaitHandle.Close();
						}
				}
				catch(Exception e1)
				{
					log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close ",e1);
				}


				
				if(read > 0)
				{
					// The bytes are copied out before the next BeginRead, because that read reuses
					// and overwrites the same buffer.
					state.requestData.Write(state.bufferRead, 0, read);
					responseStream.BeginRead(state.bufferRead, 0, state.BUFFER_SIZE_DOWNLOAD, new AsyncCallback(ReadCallBack), state);
					log.Debug("End read > 0 in ReadCallBack ");
				}
				else
				{
					responseStream.Close();
					allDone.Set();
				}
			}
			catch(ThreadAbortException e)
			{
				log.Error("Found ThreadAbortException in ReadCallBack..",e);
				throw e;
			}
			catch(WebException e)
			{
				// Errors close the response stream, record the exception for downloadData and
				// signal allDone.
				log.Error("WebException Raised in ReadCallBack ",e);
				downloadError = e;
				try
				{
					if(responseStream!=null)
						responseStream.Close();
				}
				catch(Exception)
				{
					log.Error("WebException Raised in ReadCallBack While executing responseStream.Close e ",e);
				}
				try
				{
						if(asyncResult!=null)
						{
							((IAsyncResult)asyncResult).AsyncWaitHandle.Close();
						}
				}
				catch(Exception)
				{
					log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close e1 ",e);

				}
				allDone.Set();
			}
			catch(Exception e)
			{
				log.Error("Exception Raised in ReadCallBack ",e);
				downloadError = e;

				try
				{
					if(responseStream!=null)
						responseStream.Close();
				}
				catch(Exception e2)
				{
					log.Error("Exception Raised in ReadCallBack While executing responseStream.Close() e2 ",e2);
				}

				try
				{
						if(asyncResult!=null)
						{
							((IAsyncResult)asyncResult).AsyncWaitHandle.Close();
						}
				}
				catch(Exception e4)
				{
					log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close() e4 ",e4);

				}
				allDone.Set();
			}
			
		}

	
	}
}
