using System.Data.SqlClient;

namespace DorroTo.SqlProcessor
{
    /// <summary>
    /// DataFormatter over a SQL Server data reader.
    /// </summary>
    class SQLDataFormatter : DataFormatter
    {
        public SQLDataFormatter(SqlDataReader _reader, DorroTo.RequestInfo.Request _info, string _logName)
            : base(_reader, _info, _logName)
        {
        }
    }
}
