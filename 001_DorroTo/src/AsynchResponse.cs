/*
 * Uploads one local file as a multipart/form-data POST and returns the server's reply as text,
 * through an HTTP proxy when one is configured. uploadData builds the query string, the part
 * header and the trailing boundary, stores them in a RequestState, and starts an asynchronous
 * request-stream write. WriteCallback writes header, file bytes and boundary, then sets the
 * allDone event that uploadData blocks on before it reads the response synchronously. RespCallback
 * and ReadCallBack chain asynchronous reads into the RequestState's MemoryStream and also set
 * allDone when they end or fail. allDone is an instance field, so every call on one instance
 * shares that single event.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading;
using log4net;
using System.Text;

namespace DorroTo
{
    /// <summary>
    /// Keeps the proxy settings and the two buffer sizes given to the constructor; each uploadData
    /// call on the instance reads them.
    /// </summary>
    internal class AsynchResponse
    {
        #region private variables
        /// <summary>
        /// host= ProxyIP.
        /// </summary>
        private string host;

        /// <summary>
        /// port = ProxyPort.
        /// </summary>
        private string port;

        /// <summary>
        /// username = ProxyUsername.
        /// </summary>
        private string username;

        /// <summary>
        /// password = ProxyPassword.
        /// </summary>
        private string password;

        /// <summary>
        /// BUFFER_SIZE_UPLOAD.
        /// </summary>
        private int iBUFFER_SIZE_UPLOAD;

        /// <summary>
        /// BUFFER_SIZE_DOWNLOAD.
        /// </summary>
        private int iBUFFER_SIZE_DOWNLOAD;

        #endregion

        #region public Properties

        /// <summary>
        /// BUFFER_SIZE_UPLOAD.
        /// </summary>
        public int BUFFER_SIZE_UPLOAD
        {
            get
            {
                return this.iBUFFER_SIZE_UPLOAD;
            }

            set
            {
                this.iBUFFER_SIZE_UPLOAD = value;
            }
        }

        /// <summary>
        /// BUFFER_SIZE_DOWNLOAD.
        /// </summary>
        public int BUFFER_SIZE_DOWNLOAD
        {
            get
            {
                return this.iBUFFER_SIZE_DOWNLOAD;
            }

            set
            {
                this.iBUFFER_SIZE_DOWNLOAD = value;
            }
        }
        #endregion

        #region Public Variables
        /// <summary>
        /// string for put File raw data.
        /// </summary>
        public string _responceData = "";

        /// <summary>
        /// ManualResetEvent variable.
        /// </summary>
        public ManualResetEvent allDone = new ManualResetEvent(false);


        #endregion

        #region Private Variables.
        /// <summary>
        /// Logging Variable.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(AsynchResponse));
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the AsynchResponse class.
        /// </summary>
        /// <param name="host">Proxy Server Ip.</param>
        /// <param name="port">Proxy Port.</param>
        /// <param name="username">Proxy Server Username.</param> 
        /// <param name="password">Proxy Server Password.</param>
        public AsynchResponse(string host, string port, string username, string password,int sizeToDownload, int sizeToUpload)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
            // The constructor takes the download size before the upload size, the reverse of the
            // order they are assigned here. The upload size caps the chunk WriteCallback reads
            // from the file, and the download size sets the RequestState read buffer.
            this.BUFFER_SIZE_UPLOAD = sizeToUpload;
            this.BUFFER_SIZE_DOWNLOAD = sizeToDownload;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Uploads file to the specified URL asynchronous.
        /// </summary>
        /// <param name="url">URL for uploading file.</param>
        /// <param name="querystring">NameValueCollection.</param>
        /// <param name="upLoadFile">String upLoadFile.</param>
        /// <returns>String from the httpresponse</returns>
        public string uploadData(string url, NameValueCollection querystring, string upLoadFile)
        {
            log.Debug("start uploadData FileName=" + upLoadFile);
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            Stream streamResponse = null;
            StreamReader streamRead = null;
            
            
            RequestState rs = null;
            // Starts as "?" and each key adds name=value&. For example, keys a=1 and b=2 give
            // "?a=1&b=2&". A null or empty collection leaves just "?", which is still appended to
            // the URL.
            string querystring1 = "?";
            if (querystring != null)
            {
                foreach (string name in querystring.Keys)
                {
                    querystring1 = querystring1 + name + "=" + querystring.Get(name) + "&";
                }
            }

            try
            {
                // A malformed URL makes the Uri constructor throw; the general catch below logs it
                // and the method returns "-1".
                Uri target = new Uri(url + querystring1);

                request = (HttpWebRequest)WebRequest.Create(target);
                // Asks for the connection to be closed after this request instead of kept for
                // reuse.
                request.KeepAlive = false;
               
                // A proxy is set only when host has non-blank text and port is not null; otherwise
                // the request keeps its default proxy settings.
                if (host != null && host.Trim() != "" && port != null)
                {
                    WebProxy proxy = new WebProxy("http://" + host + ":" + port, false);
                    request.Proxy = proxy;
                    // A non-blank username sends explicit credentials, and the password may be
                    // null. Otherwise the proxy gets the default credentials of the running
                    // process.
                    if (username != null && username.Trim() != "")
                    {
                        request.Proxy.Credentials = new NetworkCredential(username, password);
                    }
                    else
                    {
                        request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                }

                // The callback receives only this object, so it carries the download-size read
                // buffer and everything WriteCallback needs.
                rs = new RequestState(this.iBUFFER_SIZE_DOWNLOAD);
                rs.request = request;

                // The boundary is ten dashes plus the current tick count in hex; ticks of 255
                // would give "----------ff". The same string goes into the Content-Type header and
                // into both body delimiters.
                rs.boundary = "----------" + DateTime.Now.Ticks.ToString("x");

                request.ContentType = "multipart/form-data; boundary=" + rs.boundary;
                request.Method = "POST";

                string boundary = rs.boundary;

                var strPostHeader = new StringBuilder();

                // The part header is: "--" and the boundary, CRLF, a Content-Disposition line for
                // the field uploadfile, a Content-Type line, then an empty line that ends the part
                // headers.
                strPostHeader.Append("--");
                strPostHeader.Append(boundary);
                strPostHeader.Append("\r\n");

                // Path.GetFileName drops the directory, so C:\in\a.xml is sent as filename
                // "a.xml".
                string strFormItemContentDisposition =
                    "Content-Disposition: form-data; name=\"" + "uploadfile" + "\"; filename=\"" +
                    Path.GetFileName(upLoadFile) + "\"";
                strPostHeader.Append(strFormItemContentDisposition);
                strPostHeader.Append("\r\n");

                string strFormItemContentType = "Content-Type: " + "application/octet-stream";
                strPostHeader.Append(strFormItemContentType);
                strPostHeader.Append("\r\n");
                strPostHeader.Append("\r\n");

                string strFormItem = strPostHeader.ToString();

                rs.uploadFile = upLoadFile;
                // The header is UTF-8 so a non-ASCII file name becomes multibyte. The boundary
                // only holds dashes and hex digits, so ASCII suffices for it.
                rs.postHeaderBytes = Encoding.UTF8.GetBytes(strFormItem);

                rs.boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                // Get File Size.
                FileInfo objFileInfo = new FileInfo(upLoadFile);

                // ContentLength must equal exactly what WriteCallback writes. With a 25-character
                // boundary the trailer is 4 + 25 + 2 = 31 bytes; a 120-byte header and a 1000-byte
                // file then give 1151. The file must not change size before WriteCallback
                // finishes. A missing file makes FileInfo.Length throw, which ends in the "-1"
                // return.
                long length = rs.postHeaderBytes.Length + objFileInfo.Length + rs.boundaryBytes.Length;

                request.ContentLength = length;

                // WriteCallback runs on a thread-pool thread with rs as its state; this thread
                // goes on to block on allDone.
                request.BeginGetRequestStream(new AsyncCallback(WriteCallback), rs);
                      
                // Blocks the current thread until receives a signal
                this.allDone.WaitOne();

                // WriteCallback sets allDone in its finally block, so this point is reached after
                // a failed write too. In that case any exception from GetResponse also leads to
                // the "-1" return.
                response = (HttpWebResponse)request.GetResponse();
                streamResponse = response.GetResponseStream();
                
                streamRead = new StreamReader(streamResponse);
                // StreamReader decodes as UTF-8 unless a byte-order mark in the response names
                // another encoding.
                string responseString = streamRead.ReadToEnd();

                strPostHeader = null;                                            
                return responseString;
            }
            catch (WebException ex)
            {
                // Errors are logged and not rethrown; the finally block cleans up and control
                // falls through to the "-1" return.
                log.Error("Error In Upload Data Webexception", ex);
            }
            catch (Exception e)
            {
                log.Error("Error In Upload Data exception",e);
            }
            finally
            {
                // allDone is reset, not closed, so a second uploadData call on this instance waits
                // for its own body again.
                allDone.Reset();
                if (rs != null)
                {
                    rs.requestData = null;
                    rs.boundaryBytes = null;
                    rs.postHeaderBytes = null;
                    rs.bufferRead = null;
                }

                // Each close has its own try, so one failure does not stop the later ones. The
                // order is reader, stream, response, then request.
                try
                {
                    if (streamRead != null)
                    {
                        streamRead.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Error in uploadData streamRead.close  Method ,Message", e1);
                }
             
                try
                {
                    if (streamResponse != null)
                    {
                        streamResponse.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Error in uploadData streamResponse.close  Method ,Message", e1);
                }                
               
                try
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Error in uploadData response.close  Method ,Message", e1);
                }

                try
                {
                    if (request != null)
                    {
                        // Abort cancels any asynchronous operation still pending on the request.
                        request.Abort();
                    } 
                }
                catch (Exception e1)
                {
                    log.Error("Error in uploadData   request.Abort();  Method ,Message", e1);
                }
            }
            // Reached only after an exception, because the success path returns from inside the
            // try block.
            return "-1";
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Response call back.
        /// </summary>
        /// <param name="asynchronousResult">IAsyncResult variable.</param>
        private void RespCallback(IAsyncResult asynchronousResult)
        {
            // try to get the response.
            try
            {
                // response stream.
                RequestState rs = (RequestState)asynchronousResult.AsyncState;

                // creating a request.
                HttpWebRequest response = (HttpWebRequest)rs.request;

                // WebRequest webRequest response
                rs.response = response.EndGetResponse(asynchronousResult);
                // The wait handle of the finished operation is closed at once; waiting is done on
                // allDone, not on this handle.
                if (asynchronousResult != null)
                {
                    asynchronousResult.AsyncWaitHandle.Close();
                }

                // read the responce string.
                Stream responseStream = rs.response.GetResponseStream();

                // sets the response stream.
                rs.responseStream = responseStream;

                // it reads the responce stream.
                responseStream.BeginRead(rs.bufferRead, 0, rs.BUFFER_SIZE_DOWNLOAD, new AsyncCallback(ReadCallBack), rs);
            }
            catch (WebException e)
            {
                log.Error("WebException Raised in RespCallback ",e);
                try
                {
                    if (asynchronousResult != null)
                    {
                        asynchronousResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Exception Raised in RespCallback inside webexception e1", e1);
                }
                // allDone is set even on failure, so a thread waiting on it is not left blocked.
                this.allDone.Set();
                return;
            }
            catch (Exception e)
            {
                log.Error("Exception Raised in RespCallback e ",e);
                try
                {
                    if (asynchronousResult != null)
                    {
                        asynchronousResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Exception Raised in RespCallback inside exception e1", e1);
                }
                this.allDone.Set();
                return;
            }
        }

        /// <summary>
        /// Write call back
        /// </summary>
        /// <param name="asyncResult">IAsyncResult variable</param>       
        private void WriteCallback(IAsyncResult asyncResult)
        {
            FileStream fileStream = null;
            Stream postStream = null;
            try
            {
                var rs = (RequestState) asyncResult.AsyncState;
                var req = (HttpWebRequest)rs.request;

                // Completes the call started in uploadData. If the request stream cannot be
                // obtained it throws, and the catch below still ends with allDone being set.
                postStream = req.EndGetRequestStream(asyncResult);
                postStream.Write(rs.postHeaderBytes, 0, rs.postHeaderBytes.Length);

                fileStream = new FileStream(rs.uploadFile, FileMode.Open, FileAccess.Read);
                // The buffer is the smaller of the upload size and the file length. With 4096 and
                // a 1000-byte file it holds 1000 bytes and one read takes the whole file. An empty
                // file gives a zero-length buffer, so the first Read returns 0 and only header and
                // boundary are sent.
                var buffer = new byte[Convert.ToUInt32(Math.Min(this.BUFFER_SIZE_UPLOAD, fileStream.Length))];
                int bytesRead;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    postStream.Write(buffer, 0, bytesRead);
                }

                // The trailer completes the byte count promised in ContentLength.
                postStream.Write(rs.boundaryBytes, 0, rs.boundaryBytes.Length);

                // Closing the request stream marks the body as complete.
                postStream.Close();
            }
            catch (ThreadAbortException e)
            {
                // ThreadAbortException is logged and rethrown; the finally block still runs on the
                // way out, so allDone is set.
                log.Error("Found ThreadAbortException in WriteCallback..", e);
                throw e;

            }
            catch (Exception e)
            {
                // Other errors are only logged. uploadData sees the failure only through its later
                // GetResponse call.
                log.Error("Exception Raised in WriteCallback ", e);
            }
            finally
            {
                try
                {
                    if (asyncResult != null)
                    {
                        asyncResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Exception Raised in WriteCallback inside Finally e1", e1);
                }

                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
                catch (Exception e3)
                {
                    log.Error("Exception Raised in WriteCallback While executing  fileStream.Close() e2 ", e3);
                }

                try
                {
                    if (postStream != null)
                    {
                        postStream.Close();
                    }
                }
                catch (Exception e2)
                {
                    log.Error("Exception Raised in WriteCallback While executing  postStream.Close() ", e2);
                }
                // Set last, after the file and request streams are closed, so GetResponse in
                // uploadData starts only once the body is finished.
                this.allDone.Set();
            }
        }

        /// <summary>
        /// Read Response call back.
        /// </summary>
        /// <param name="asyncResult">IAsyncResult variable.</param>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState rs = null;
            Stream responseStream = null;

            try
            {
                rs = (RequestState)asyncResult.AsyncState;
                responseStream = rs.responseStream;
                // EndRead returns the byte count of this read, and 0 means the end of the response
                // stream.
                int read = responseStream.EndRead(asyncResult);

                try
                {
                    if (asyncResult != null)
                    {
                        asyncResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception e1)
                {
                    log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close ", e1);
                }

                // something was read.
                if (read > 0)
                {
                    // task can be performed by continuously giving new values.
                    rs.requestData.Write(rs.bufferRead, 0, read);
                    // Each completed read schedules the next one into the same buffer. bufferRead
                    // is reused, so only requestData accumulates the bytes.
                    responseStream.BeginRead(rs.bufferRead, 0, rs.BUFFER_SIZE_DOWNLOAD, new AsyncCallback(ReadCallBack), rs);
                }
                else
                {
                    // End of stream: requestData now holds the whole response, and the waiter on
                    // allDone is released.
                    responseStream.Close();
                    this.allDone.Set();
                }
            }
            catch (ThreadAbortException e)
            {
                log.Error("Found ThreadAbortException in ReadCallBack..", e);
                throw e;


            }
            catch (WebException e)
            {
                // Cleanup here mirrors the general handler below: close the stream and the handle,
                // each in its own try, then set allDone.
                try
                {
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                }
                catch (Exception)
                {
                    log.Error("WebException Raised in ReadCallBack While executing responseStream.Close e ", e);
                }

                try
                {
                    if (asyncResult != null)
                    {
                        asyncResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception)
                {
                    log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close e1 ", e);
                }
                this.allDone.Set();
            }
            catch (Exception e)
            {
                log.Error("Exception Raised in ReadCallBack ", e);
                try
                {
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                }
                catch (Exception e2)
                {
                    log.Error("Exception Raised in ReadCallBack While executing responseStream.Close() e2 ", e2);
                }

                try
                {
                    if (asyncResult != null)
                    {
                        asyncResult.AsyncWaitHandle.Close();
                    }
                }
                catch (Exception e3)
                {
                    log.Error("Exception Raised in ReadCallBack While executing AsyncWaitHandle.Close() e4 ", e3);
                }
                this.allDone.Set();
            }
        }
        #endregion

        /// <summary>
        /// State class for requests.
        /// </summary>
        private class RequestState
        {
            /// <summary>
            /// Length of bufferRead, and also the count passed to each BeginRead, so a read never
            /// exceeds the buffer.
            /// </summary>
            public int BUFFER_SIZE_DOWNLOAD;
            /// <summary>
            /// memoryStream for transferring rdata from socket to buffer.
            /// </summary>
            public MemoryStream requestData;

            /// <summary>
            /// buffer for download file.
            /// </summary>
            public byte[] bufferRead;

            /// <summary>
            /// The request for the responce.
            /// </summary>
            public WebRequest request;

            /// <summary>
            /// The responce of the Request.
            /// </summary>
            public WebResponse response;

            /// <summary>
            /// Streamfor getting  the download data.
            /// </summary>
            public Stream responseStream;

            /// <summary>
            /// Form Boundary.
            /// </summary>
            public string boundary;

            /// <summary>
            /// Local upload file.
            /// </summary>
            public string uploadFile;

            /// <summary>
            /// Header bytes.
            /// </summary>
            public byte[] postHeaderBytes;

            /// <summary>
            /// boundaryBytes bytes.
            /// </summary>
            public byte[] boundaryBytes;

            /// <summary>
            /// Initializes a new instance of the RequestState class.
            /// </summary>
            public RequestState(int mBUFFER_SIZE_DOWNLOAD)
            {
                this.BUFFER_SIZE_DOWNLOAD = mBUFFER_SIZE_DOWNLOAD;
                // The array length equals BUFFER_SIZE_DOWNLOAD. A negative size throws
                // OverflowException here, inside uploadData's try block.
                this.bufferRead = new byte[this.BUFFER_SIZE_DOWNLOAD];
                this.requestData = new MemoryStream();
                this.request = null;
                this.responseStream = null;
                this.boundary = "";
                this.uploadFile = "";
            }
        }
    }
}
