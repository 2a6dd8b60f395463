/*
 * Holds the settings of one data request as an XML-serializable object: file names, client and
 * dealer codes, data source credentials, output format, SQL text, timeout and SQL Server
 * connection. Each property reads and writes its own backing field with no checks, and
 * XmlSerializer writes each one as a child element named after the property.
 */
using System;
using System.Xml.Serialization;

namespace DorroTo.RequestInfo
{
	/// <summary>
	/// XmlSerializer relies on the implicit public parameterless constructor and the public
	/// read-write properties; [Serializable] serves the runtime's other serializers.
	/// </summary>
	[Serializable()]
	public class Request
	{
		/// <summary>
		/// String fields start empty rather than null, so an element missing from the XML leaves ""
		/// and serializing a fresh object writes empty elements.
		/// </summary>
		private string _requestFileName="";
		private string _savetofilename=""; 
		private string _clientCode=""; 
		private string _dealerCode="";  
		private string _dataSourceName="";  
		private string _dataSourceUserName="";  
		private string _dataSourcePassword="";
		private string _delimeter="";  
		private string _outPutFileType=""; 
		private string _connectionString="";  
		private string _sqlStatement="";  
		private string _dataWrapper="";	
		private string _includeHeader="";
		/// <summary>
		/// The defaults false and -1 remain whenever the XML lacks these elements.
		/// </summary>
		private bool _fetchLargeData=false;
        private int _requestTimeOut = -1;
        private string _SQLServer = "";
		private string _SQLServerConnectionString="";
		
		[XmlElement]
		public string RequestFileName
		{
			get{return _requestFileName;}
			set{_requestFileName = value;}
		}
		[XmlElement]
		public string SaveToFileName
		{
			get{return _savetofilename;}
			set{_savetofilename = value;}
		}
		[XmlElement]
		public string ClientCode
		{
			get{return _clientCode;}
			set{_clientCode = value;}
		}
		[XmlElement]
		public string DealerCode
		{
			get{return _dealerCode;}
			set{_dealerCode = value;}
		}
		[XmlElement]
		public string DataSourceName
		{
			get{return _dataSourceName;}
			set{_dataSourceName = value;}
		}
		[XmlElement]
		public string DataSourceUserName
		{
			get{return _dataSourceUserName;}
			set{_dataSourceUserName = value;}
		}
		[XmlElement]
		public string DataSourcePassword
		{
			get{return _dataSourcePassword;}
			set{_dataSourcePassword = value;}
		}
		[XmlElement]
		public string Delimeter
		{
			get{return _delimeter;}
			set{_delimeter = value;}
		}
		[XmlElement]
		public string OutPutFileType
		{
			get{return _outPutFileType;}
			set{_outPutFileType = value;}
		}
		[XmlElement]
		public string DataWrapper
		{
			get{return _dataWrapper;}
			set{_dataWrapper = value;}
		}
		[XmlElement]
		public string IncludeHeader
		{
			get{return _includeHeader;}
			set{_includeHeader = value;}
		}

		[XmlElement]
		public string ConnectionString
		{
			get{return _connectionString;}
			set{_connectionString = value;}
		}
		[XmlElement]
		public string SQLStatement
		{
			get{return _sqlStatement;}
			set{_sqlStatement = value;}
		}
		[XmlElement]
		public bool FetchLargeData
		{
			get{return _fetchLargeData;}
			set{_fetchLargeData = value;}
		}
		[XmlElement]
		public int RequestTimeOut
		{
			get{return _requestTimeOut;}
			set{_requestTimeOut = value;}
        }
		[XmlElement]
		public string SQLServer
		{
			get{return _SQLServer;}
			set{_SQLServer = value;}
		}
		[XmlElement]
		public string SQLServerConnectionString
		{
			get{return _SQLServerConnectionString;}
			set{_SQLServerConnectionString = value;}
		}
	}
}
