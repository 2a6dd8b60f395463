/*
 * Writes query results to a delimited text file or an XML file. The source is either the first
 * table of a DataSet or a forward-only DbDataReader, depending on which constructor was used.
 * doFormatAndSaveToFile reads the DataSet and names the file from info.SaveToFileName under
 * Response. doFormatAndSaveToFileUsingDataReader reads the reader and builds a time-stamped name.
 * Output collects in a StringBuilder that is flushed once it passes 1 MB of UTF-8 and again at the
 * end, which keeps memory bounded.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Windows.Forms;
using DorroTo.SqlProcessor.Common;
using System.Data.Common;
using System.Security;
using System.Xml;

namespace DorroTo.SqlProcessor
{
    class DataFormatter
    {
        Logger log ;
        /// <summary>
        /// Only one of reader and odbcReader is set, depending on the constructor. Each doFormat
        /// method reads only its own source.
        /// </summary>
        DataSet reader;
        DbDataReader odbcReader;
        DorroTo.RequestInfo.Request info;
        /// <summary>
        /// Starts as the base name or built path, is replaced by the full path in the DataSet
        /// writers, and is the value the doFormat methods return.
        /// </summary>
        private string fileName = "";
        private string logName = "";

        public DataFormatter(DbDataReader _reader, DorroTo.RequestInfo.Request _info, string _logName)
        {
            info = _info;
            odbcReader = _reader;
            logName = _logName;
            log = new Logger(logName);
        }

       public DataFormatter(DataSet _reader, DorroTo.RequestInfo.Request _info,string _logName)
        {
            info = _info;
            reader = _reader;
            logName = _logName;
            log = new Logger(logName);
        }

        /// <summary>
        /// Picks the extension from OutPutFileType, ignoring case: XML gives xml, CSV gives csv and
        /// anything else gives txt. The name is
        /// StartupPath\&lt;ClientCode&gt;_RO_MMddyyyy_HHmmss.&lt;ext&gt; in local time, directly
        /// under StartupPath and not under Response. Runs within the same second produce the same
        /// name.
        /// </summary>
        private string getReturnFileName()
        {
            string res = "txt";

            if (info.OutPutFileType.ToUpper().Equals("XML"))
            {
                res = "xml";
            }
            else if (info.OutPutFileType.ToUpper().Equals("CSV"))
            {
                res = "csv";
            }

            StringBuilder str = new StringBuilder();
            str.Append(Application.StartupPath);
            str.Append("\\");
            str.Append(info.ClientCode);
            str.Append("_");
            str.Append("RO");
            str.Append("_");
            str.Append(DateTime.Now.Month.ToString("00"));            
            str.Append(DateTime.Now.Day.ToString("00"));
            str.Append(DateTime.Now.Year);
            str.Append("_");
            str.Append(DateTime.Now.Hour.ToString("00"));
            str.Append(DateTime.Now.Minute.ToString("00"));
            str.Append(DateTime.Now.Second.ToString("00"));
            str.Append(".");
            str.Append(res);

            return str.ToString();
        }

        /// <summary>
        /// Only OutPutFileType "XML" (any case) takes the XML writer. Every other value, including
        /// "TXT", goes through the CSV writer. Errors are logged and rethrown.
        /// </summary>
        public string doFormatAndSaveToFile()
        {

            fileName = info.SaveToFileName;
            try
            {
                if (info.OutPutFileType.ToUpper().Equals("XML"))
                {
                    convertDataAsXML();
                }
                else
                {
                    convertDataAsCSV();
                }
            }
            catch (Exception ex1)
            {
                log.Error("Error found in doFormatAndSaveToFile of Dataforamtter.", ex1);
                throw ex1;
            }
            return fileName;
        }

        /// <summary>
        /// Uses the same XML-or-delimited split as doFormatAndSaveToFile, but the time-stamped path
        /// is fixed before writing and is returned unchanged.
        /// </summary>
        public string doFormatAndSaveToFileUsingDataReader()
        {
        
            fileName = getReturnFileName();
            try
            {
                if (info.OutPutFileType.ToUpper().Equals("XML"))
                {
                    convertDataAsXMLUsingDataReader();
                }
                else
                {
                    convertDataAsCSVUsingDataReader();
                }
            }
            catch (Exception ex1)
            {
                log.Error("Error found in doFormatAndSaveToFileUsingDataReader of Dataforamtter.", ex1);
                throw ex1;
            }
            return fileName;
        }

        private void convertDataAsCSV()
        {
            try
            {
                log.Debug("Start convertDataAsCSV 04March2010");
                log.Debug("In convertDataAsCSV");
                StringBuilder str = new StringBuilder();

                // An XML type never reaches this writer, so in practice the extension is .csv or
                // .txt.
                string extn = ".txt";
                if (info.OutPutFileType.ToUpper().Equals("XML"))
                {
                    extn = ".xml";
                }
                else if (info.OutPutFileType.ToUpper().Equals("CSV"))
                {
                    extn = ".csv";
                }

                // For example, SaveToFileName "R1" with type CSV gives
                // StartupPath\Response\R1.csv.
                fileName = Application.StartupPath + "\\Response\\" + fileName + extn;
                log.Debug("FileName Is" + fileName);
                // Rows are appended below, so a file left by an earlier run is removed first.
                File.Delete(fileName);
                if (reader != null && reader.Tables.Count > 0)
                {
                    DataTable data = reader.Tables[0];
                    int colCount = data.Columns.Count;
                    // Each header name is wrapped and followed by the delimiter, so every line
                    // ends with a delimiter. With wrapper " and delimiter , columns A and B give
                    // "A","B",. WriteAllText starts the file with this line.
                    if (info.IncludeHeader.ToUpper() == "Y")
                    {
                        for (int i = 0; i < colCount; i++)
                        {
                            string name = data.Columns[i].ColumnName;
                            str.Append(getWrappedHeader(name));
                            str.Append(info.Delimeter);
                        }
                        str.AppendLine("");
                        File.WriteAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                    }

                    if (data.Rows.Count > 0)
                    {
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            for (int j = 0; j < colCount; j++)
                            {
                                string columnName = data.Columns[j].ColumnName;
                                object val = data.Rows[i][j];
                                str.Append(getWrappedValue(columnName, val));
                                str.Append(info.Delimeter);
                            }
                            str.AppendLine("");
                            // The last row stays in the buffer, so the check below sees the records.
                            if (IsFileSizeGreater(str) && i < data.Rows.Count - 1)
                            {

                                // Intermediate flushes append; the header, if any, is already on
                                // disk.
                                File.AppendAllText(fileName, str.ToString());
                                str.Remove(0, str.Length);
                            }
                        }
                    }
                    else
                    {
                        log.Debug("No Data Found In Inner Condition Is" + fileName);
                    }
                }
                else
                {
                    log.Debug("No Data Found In Outer Condition Is" + fileName);
                }

                // An empty buffer means no table or no rows, and that is treated as a failure.
                // Even a file holding only a header line ends in the "No Records Found" exception,
                // because the header was flushed before the row loop.
                if (str.Length > 0)
                {
                    File.AppendAllText(fileName, str.ToString());
                    str.Remove(0, str.Length);
                }
                else
                {
                    throw new Exception("No Records Found from Given Criteria");
                }
                log.Debug("End convertDataAsCSV 04March2010");
            }
            catch (Exception aa)
            {
                log.Error("No Records Found from Given Criteria", aa);
                throw aa;
            }
        }

        /// <summary>
        /// Writes straight to the time-stamped path. The header is emitted on the first Read, using
        /// the reader's field names. When there are no rows nothing is written and no exception is
        /// raised. When IncludeHeader is not "Y", nothing truncates the file, so rows are appended
        /// to any file already at that path.
        /// </summary>
        private void convertDataAsCSVUsingDataReader()
        {
            log.Debug("Start convertDataAsCSVUsingDataReader 04March2010");
            log.Debug("In convertDataAsCSVUsingDataReader");
            StringBuilder str = new StringBuilder();

            log.Debug("FileName Is" + fileName);
            if (odbcReader != null && odbcReader.HasRows)
            {
                bool includedHeader = false;
                while (odbcReader.Read())
                {
                    if (!includedHeader && info.IncludeHeader.ToUpper() == "Y")
                    {
                        for (int i = 0; i < odbcReader.FieldCount; i++)
                        {
                            string name = odbcReader.GetName(i);
                            str.Append(getWrappedHeader(name));
                            str.Append(info.Delimeter);
                        }
                        str.AppendLine("");
                        File.WriteAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                        includedHeader = true;
                    }
                    for (int j = 0; j < odbcReader.FieldCount; j++)
                    {
                        string columnName = odbcReader.GetName(j);
                        object val = odbcReader.GetValue(j);
                        str.Append(getWrappedValue(columnName, val));
                        str.Append(info.Delimeter);
                    }
                    str.AppendLine("");
                    // Unlike the DataSet version, the buffer may be flushed right after the last
                    // row, so the end check below can find it empty.
                    if (IsFileSizeGreater(str))
                    {
                        File.AppendAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                    }
                }

                if (str.Length > 0)
                {
                    File.AppendAllText(fileName, str.ToString());
                    str.Remove(0, str.Length);
                }
            }
            log.Debug("End convertDataAsCSVUsingDataReader 04March2010");
        }

        /// <summary>
        /// Builds a document with root Data, an optional Header of Col elements escaped with
        /// SecurityElement.Escape, and one Row for each record with a CDATA value in each field.
        /// With no rows, nothing is written. Without a header, the prolog stays in the buffer and
        /// goes out with the first flush.
        /// </summary>
        private void convertDataAsXMLUsingDataReader()
        {
            log.Debug("In convertDataAsXMLUsingDataReader");
            StringBuilder str = new StringBuilder();
            if (odbcReader != null && odbcReader.HasRows)
            {
                str.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                str.Append("<");
                str.Append("Data");
                str.Append(">");
                bool includedHeader = false;
                while (odbcReader.Read())
                {

                    if (!includedHeader && info.IncludeHeader.ToUpper() == "Y")
                    {
                        str.Append("<");
                        str.Append("Header");
                        str.Append(">");
                       
                        for (int i = 0; i < odbcReader.FieldCount; i++)
                        {
                            string name = odbcReader.GetName(i);
                            str.Append("<");
                            str.Append("Col");
                            str.Append(">");
                            str.Append(SecurityElement.Escape(getWrappedHeader(name)));
                            str.Append("</");
                            str.Append("Col");
                            str.Append(">");
                        }
                        str.Append("</");
                        str.Append("Header");
                        str.AppendLine(">");
                        // WriteAllText replaces any existing file with the prolog, the opening
                        // Data tag and the Header.
                        File.WriteAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                        includedHeader = true;
                    }
                   
                    str.Append("<");
                    str.Append("Row");
                    str.AppendLine(">");
                    for (int j = 0; j < odbcReader.FieldCount; j++)
                    {
                        // An alias that is no XML name, such as "ro number", is encoded as one.
                        string columnName = XmlConvert.EncodeLocalName(odbcReader.GetName(j));
                        object val = odbcReader.GetValue(j);

                        str.Append("<");
                        str.Append(columnName);
                        str.Append(">");
                        str.Append("<![CDATA[");
                        str.Append(getWrappedValue(columnName, val));
                        str.Append("]]>");
                        str.Append("</");
                        str.Append(columnName);
                        str.AppendLine(">");

                    }
                    str.Append("</");
                    str.Append("Row");
                    str.AppendLine(">");
                    if (IsFileSizeGreater(str))
                    {
                        File.AppendAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                    }

                }
                // The closing tag is added before the final check, so the buffer is never empty
                // here and the last append always runs.
                str.Append("</");
                str.Append("Data");
                str.AppendLine(">");
                if (str.Length > 0)
                {
                    File.AppendAllText(fileName, str.ToString());
                    str.Remove(0, str.Length);
                }
            }
        }

        /// <summary>
        /// Reads Tables[0] without a count check, so the DataSet needs at least one table. Unlike
        /// the CSV writer, zero rows still produce a valid document, and no exception is raised for
        /// an empty result.
        /// </summary>
        private void convertDataAsXML()
        {
            log.Debug("In convertDataAsXML");
            StringBuilder str = new StringBuilder();
            // For example, SaveToFileName "R1" gives StartupPath\Response\R1.xml.
            fileName = Application.StartupPath + "\\Response\\" + fileName + ".xml";
            // The document is appended below, so a file left by an earlier run is removed first.
            File.Delete(fileName);
            DataTable data = reader.Tables[0];
            int colCount = data.Columns.Count;
            str.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            str.Append("<");
            str.Append("Data");
            str.Append(">");
            if (info.IncludeHeader.ToUpper() == "Y")
            {
                str.Append("<");
                str.Append("Header");
                str.Append(">");
                for (int i = 0; i < colCount; i++)
                {
                    string name = data.Columns[i].ColumnName;
                    str.Append("<");
                    str.Append("Col");
                    str.Append(">");
                    str.Append(SecurityElement.Escape(getWrappedHeader(name)));
                    str.Append("</");
                    str.Append("Col");
                    str.Append(">");
                }
                str.Append("</");
                str.Append("Header");
                str.AppendLine(">");
            }
            if (data.Rows.Count > 0)
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    str.Append("<");
                    str.Append("Row");
                    str.AppendLine(">");
                    for (int j = 0; j < colCount; j++)
                    {
                        // Column names are encoded as they are in the reader version, so every
                        // field element has a legal XML name.
                        string columnName = XmlConvert.EncodeLocalName(data.Columns[j].ColumnName);
                        object val = data.Rows[i][j];
                        str.Append("<");
                        str.Append(columnName);
                        str.Append(">");
                        str.Append("<![CDATA[");
                        str.Append(getWrappedValue(columnName, val));
                        str.Append("]]>");
                        str.Append("</");
                        str.Append(columnName);
                        str.AppendLine(">");
                    }
                    str.Append("</");
                    str.Append("Row");
                    str.AppendLine(">");
                    if (IsFileSizeGreater(str))
                    {
                        File.AppendAllText(fileName, str.ToString());
                        str.Remove(0, str.Length);
                    }
                }
            }
            str.Append("</");
            str.Append("Data");
            str.AppendLine(">");
            if (str.Length > 0)
            {
                File.AppendAllText(fileName, str.ToString());
                str.Remove(0, str.Length);
            }
        }

        /// <summary>
        /// Counts the buffer's UTF-8 bytes and returns true only above 1,048,576. Each call
        /// converts the whole buffer to a string, so the cost per row grows with the buffer until
        /// the next flush.
        /// </summary>
        private bool IsFileSizeGreater(StringBuilder sb)
        {
            int byteCount = System.Text.Encoding.UTF8.GetByteCount(sb.ToString());
            bool returnValue = false;
            int maxFileSize = 1048576;//Memory Size 1 MB
            if (byteCount > maxFileSize)
            {
                returnValue = true;
            }
            return returnValue;
        }

        private string getWrappedValue(string fieldName, object sourceText)
        {
            // The value is joined into a string, so null becomes empty and DBNull gives an empty
            // string. With wrapper " the value 42 becomes "42".
            string result = info.DataWrapper + sourceText + info.DataWrapper;
            return result;
        }

        private string getWrappedHeader(string fieldName)
        {
            string result = info.DataWrapper + fieldName + info.DataWrapper;
            return result;
        }
    }
}
