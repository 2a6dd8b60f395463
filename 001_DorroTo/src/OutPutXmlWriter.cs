/*
 * Turns captured automation results into a response XML string and passes it, or a report file
 * list, to FileUtility for delivery to the requester. Each write method creates a new FileUtility
 * from the log name and the four timing strings fixed by the constructor. writeOutPutXML reads
 * status keys from the data dictionary, removes them and writes every remaining entry as an
 * element, while writeErrorXML writes only a status element. Only writeOutPutXML rethrows its
 * exceptions.
 */
using System;
using System.Collections.Generic;

namespace DorroTo
{
    internal class OutPutXmlWriter
    {
        private string logName;
        private Logger log;
        private string responseTag = "";
        private int requestType = -1;
        private string startDownLoadTime = "";
        private string endDownLoadTime = "";
        //string _stPcAgentTime, string _endPcAgentTime added to capture start and end of emulation time
        private string startPCAgentTime = "";
        private string endPCAgentTime = "";

        /// <summary>
        /// fName is both the Logger name and the log name handed to every FileUtility, so all
        /// output from one writer goes to the same log.
        /// </summary>
        public OutPutXmlWriter(string resTag, int requestType, string fName, string downLoadStartTime, string downLoadEndTime, string _stPcAgentTime, string _endPcAgentTime)
        {
            logName = fName;
            log = new Logger(logName);
            this.responseTag = resTag;
            this.requestType = requestType;
            this.startDownLoadTime = downLoadStartTime;
            this.endDownLoadTime = downLoadEndTime;
            this.startPCAgentTime = _stPcAgentTime;
            this.endPCAgentTime = _endPcAgentTime;
        }

        public void writeReport(System.Collections.Generic.List<string> fileNameList, string dealerID,
            string saveToFileName, bool bulkUpload, bool encrypt)
        {
            try
            {
                // A null fileNameList throws here and is only logged, so nothing is sent and the
                // caller is not told.
                this.log.Debug("Report FileNames Count=" + fileNameList.Count);

                FileUtility outputRes = new FileUtility(logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                outputRes.ReturnReportFileFromPC(dealerID, fileNameList, saveToFileName, bulkUpload, encrypt);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Builds the response XML from the captured data and writes it back to the requesting PC;
        /// any exception is logged and rethrown, so the caller can report the error instead.
        /// </summary>
        public void writeOutPutXML(Dictionary<string, string> data, XMLData xData,
            string agent, string dealerStr, bool isReportGenPCAgent, string saveToFileName, ref bool sendLogHistry)
        {
            // isError is set when ErrorType is Y or y, or when no SendMessage key exists; it
            // blocks the raw-data replacement further down.
            bool isError = false;
            string dealerID = xData.DealerID;
            string id = xData.ID;
            string customerID = xData.CustomerID;
            string outPutFileName = xData.OutPutFileName;
            string dmsType = xData.DMSType;
            string oldAppointmentNum = xData.OldAppointmentNum;


            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");

                sb.Append("<");
                sb.Append(this.responseTag);
                sb.Append(" id=\"");
                // Values from xData and agent are attribute-encoded, but the response tag is
                // written as given and must be a valid element name.
                sb.Append(System.Web.HttpUtility.HtmlAttributeEncode(id));
                sb.Append("\" dms=\"");

                dmsType = System.Web.HttpUtility.HtmlAttributeEncode(dmsType);


                sb.Append(dmsType);
                sb.Append("\" agent=\"");
                sb.Append(System.Web.HttpUtility.HtmlAttributeEncode(agent));
                sb.Append("\" ");

                // XMLReader stores null for a blank OutputFileName, so the attribute appears only
                // when the request carried one.
                if (outPutFileName != null && !outPutFileName.Trim().Equals(""))
                {
                    sb.Append(" OutputFileName=\"");
                    sb.Append(System.Web.HttpUtility.HtmlAttributeEncode(outPutFileName));
                    sb.Append("\" ");
                }
                sb.Append(">");

                string value = "";

                // Example: data holds SendCode 100, SendMessage Done, ErrorType N and total 5. The
                // body then becomes a success element with code 100 and value Done, followed by a
                // total element holding 5. If SendMessage exists but is empty, no status element
                // is written and the three keys stay in data, so the loop below writes them as
                // ordinary elements.
                if (data.ContainsKey(Constant.SEND_MESSAGE))
                {
                    value = data[Constant.SEND_MESSAGE];
                    if (value.Length > 0)
                    {
                        // When SendMessage has text, SendCode and ErrorType must also exist;
                        // otherwise a KeyNotFoundException reaches the catch and is rethrown. The
                        // three keys are removed from the caller's dictionary, so the element loop
                        // does not repeat them and they are gone after this call.
                        string code = data[Constant.SEND_CODE];
                        data.Remove(Constant.SEND_CODE);
                        string msg = data[Constant.SEND_MESSAGE];
                        data.Remove(Constant.SEND_MESSAGE);
                        string errorType = data[Constant.ERROR_TYPE];
                        data.Remove(Constant.ERROR_TYPE);

                        if (errorType.Equals("Y") || errorType.Equals("y"))
                        {
                            sendLogHistry = true;
                            isError = true;

                            if (requestType.Equals(3))
                            {
                                sb.Append("<");
                                sb.Append("appointmentnum");
                                sb.Append(">");
                                sb.Append("");
                                sb.Append("</");
                                sb.Append("appointmentnum");
                                sb.Append(">");
                            }

                            sb.Append("<error code=\"");
                        }
                        else
                        {
                            sb.Append("<success code=\"");
                        }

                        // Code and message are inserted without encoding, so they must already be
                        // valid attribute text.
                        sb.Append(code);

                        sb.Append("\" value=\"");
                        sb.Append(msg);
                        sb.Append("\"/>");
                    }
                }
                else
                {
                    // A missing SendMessage key counts as an error. The code and text then come
                    // from the GeneralErrCode and GeneralErrMsg app settings, and a missing
                    // setting leaves its attribute empty.
                    sendLogHistry = true;
                    isError = true;

                    sb.Append("<error code=\"");
                    sb.Append(System.Configuration.ConfigurationManager.AppSettings["GeneralErrCode"]);
                    sb.Append("\" value=\"");
                    sb.Append(System.Configuration.ConfigurationManager.AppSettings["GeneralErrMsg"]);
                    sb.Append("\"/>");
                }

                if (dealerID != null && !dealerID.Equals(""))
                {
                    sb.Append("<");
                    sb.Append("dealercode");
                    sb.Append(">");
                    sb.Append(System.Web.HttpUtility.HtmlEncode(dealerID));
                    sb.Append("</");
                    sb.Append("dealercode");
                    sb.Append(">");
                }

                // The customer number from the request is added only when the captured data has no
                // customernum entry, so the element is never written twice.
                if (customerID != null && !customerID.Trim().Equals("") &&
                        !data.ContainsKey("customernum"))
                {
                    sb.Append("<");
                    sb.Append("customernum");
                    sb.Append(">");
                    sb.Append(System.Web.HttpUtility.HtmlEncode(customerID));
                    sb.Append("</");
                    sb.Append("customernum");
                    sb.Append(">");
                }
                System.Collections.Generic.Dictionary<string, string>.KeyCollection keys = data.Keys;
                // Each remaining entry becomes an element named by its key with its value inside,
                // both unencoded, in the dictionary's enumeration order. A value containing markup
                // is therefore inserted as markup.
                foreach (string label in keys)
                {
                    value = data[label];
                    sb.Append("<");
                    sb.Append(label);
                    sb.Append(">");
                    sb.Append(value);
                    sb.Append("</");
                    sb.Append(label);
                    sb.Append(">");
                }

                // For request type 4, the old appointment number from the request is echoed back
                // after the captured entries.
                if (this.requestType.Equals(4))
                {
                    sb.Append("<");
                    sb.Append("appointmentnum");
                    sb.Append(">");
                    sb.Append(System.Web.HttpUtility.HtmlEncode(oldAppointmentNum));
                    sb.Append("</");
                    sb.Append("appointmentnum");
                    sb.Append(">");
                }

                sb.Append("</");
                sb.Append(this.responseTag);
                sb.Append(">");

                // In raw-data mode, when no error was flagged and SendOnlyRawData is exactly true,
                // the whole XML built above is discarded and only the text of the data entry is
                // sent.
                if (!isError && data.ContainsKey("SendOnlyRawData") &&
                    data.ContainsKey("data") && data["SendOnlyRawData"].Equals("true"))
                {
                    sb = new System.Text.StringBuilder();
                    sb.Append(data["data"]);
                }

                //Created fileUtility class to write out put file to requestor pc
                FileUtility objRes = new FileUtility(logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                objRes.ReturnResponseFileFromPC(dealerStr, sb.ToString(), saveToFileName, isReportGenPCAgent);

                log.Debug("Response xml=" + sb.ToString());
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Writes an ErrorResponse document with one error element. Unlike writeOutPutXML, it
        /// leaves the data dictionary unchanged, ignores ErrorType and all other entries, and
        /// swallows its exceptions after logging them.
        /// </summary>
        public void writeErrorXML(Dictionary<string, string> data, string dealerStr, string saveToFileName)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");

                sb.Append("<");
                sb.Append("ErrorResponse");
                sb.Append(">");

                string value = "";

                if (data.ContainsKey(Constant.SEND_MESSAGE))
                {
                    value = data[Constant.SEND_MESSAGE];
                    // An empty SendMessage yields an ErrorResponse with no error element. A
                    // non-empty one needs SendCode, or the write is abandoned and only logged.
                    if (value.Length > 0)
                    {
                        string code = data[Constant.SEND_CODE];
                        string msg = data[Constant.SEND_MESSAGE];

                        sb.Append("<error code=\"");
                        sb.Append(code);
                        sb.Append("\" value=\"");
                        sb.Append(msg);
                        sb.Append("\"/>");
                    }
                }
                else
                {
                    sb.Append("<error code=\"");
                    sb.Append(System.Configuration.ConfigurationManager.AppSettings["GeneralErrCode"]);
                    sb.Append("\" value=\"");
                    sb.Append(System.Configuration.ConfigurationManager.AppSettings["GeneralErrMsg"]);
                    sb.Append("\"/>");
                }


                sb.Append("</");
                sb.Append("ErrorResponse");
                sb.Append(">");

                //Created fileUtility class to write out put file to requestor pc

                FileUtility objRes = new FileUtility(logName, startDownLoadTime, endDownLoadTime, startPCAgentTime, endPCAgentTime);
                objRes.ReturnErrorResponseFileFromPC(dealerStr, sb.ToString(), saveToFileName);

                log.Debug("Error Response xml=" + sb.ToString());
            }
            catch (Exception e)
            {
                log.Error(e);
            }

        }
    }

}
