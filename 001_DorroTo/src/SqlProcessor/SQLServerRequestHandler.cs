/*
 * Runs SQL statements against the connection string taken from a Request. getSQLData fills and
 * returns a DataSet. SaveSQLDataToFile passes an open data reader to SQLDataFormatter and returns
 * the file name it produces. Both methods open a fresh connection per call and apply the Request's
 * timeout when it is positive. Their finally blocks dispose of the command and close the
 * connection (and the reader, in the file path) whether the call succeeds or fails.
 */
using System.Data.SqlClient;
using System;
using log4net;
using System.Data;

namespace DorroTo.SqlProcessor
{
    /// <summary>
    /// Class contains methods to access SQLServer database
    /// </summary>
    class SQLServerRequestHandler
    {
        /// <summary>
        /// Request Info passed from Monitor.
        /// </summary>
        private DorroTo.RequestInfo.Request requestInfoObject;
        /// <summary>
        /// Logging varaibale.
        /// </summary>
        private Logger log;
        /// <summary>
        /// Read once in the constructor; a later change to the Request's connection string is not
        /// seen by this instance.
        /// </summary>
        private string conString ="";
        private string logName="";

        /// <summary>
        /// Initializes a new instance of the SQLServerRequestHandler class.
        /// </summary>
        /// <param name="requestInfo">Request Information .</param>
        /// <param name="_logName">LogName Identified the log instance.</param>
        public SQLServerRequestHandler(DorroTo.RequestInfo.Request requestInfo, string _logName)
        {
            this.logName = _logName;
            this.log = new Logger(logName);
            this.requestInfoObject = requestInfo;
            this.conString = requestInfo.SQLServerConnectionString;
            log.Debug("DB ConString set.");
        }

        /// <summary>
        /// gets and returns a dataset for the Sql query.
        /// </summary>
        /// <param name="statement">string sql query .</param>
        /// <returns>DataSet result.</returns>
        public DataSet getSQLData(string statement) 
        {
            SqlConnection sqlConnection = null;
            SqlCommand sqlCommand = null;
            DataSet ds = new DataSet();
            try
            {
                string ConnectionString;
                try
                {
                    ConnectionString = conString;
                    // Both branches connect with conString; the check only chooses which debug
                    // message is written.
                    if (this.conString.Trim().Length > 0)
                    {
                        ConnectionString = conString;
                        log.Debug("Connect using ConnectionString from Navigation XML.");
                    }
                    else
                    {
                        log.Debug("Connect using DSN from Navigation XML.");   
                    }
                    sqlConnection = new SqlConnection(ConnectionString);
                    sqlConnection.Open();
                    log.Debug("Connection Open");
                }
                catch (SqlException ex)
                {
                    log.Error("DATABASE_CONNECTION_ERROR in getSQLData Method of ODBCRequestHandler", ex);
                    // Only a SqlException from opening the connection is wrapped. The new message
                    // is the SQL message plus " :", and the original becomes InnerException; the
                    // outer catch then logs it again and rethrows.
                    throw new Exception(ex.Message + " :", ex);
                }

                sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = statement;
                // A zero or negative value leaves SqlCommand's default of 30 seconds. A value of
                // 120 lets the statement run two minutes before it fails.
                if (requestInfoObject.RequestTimeOut > 0)
                {

                    log.Debug("RequestTimeOut " + requestInfoObject.RequestTimeOut);
                    sqlCommand.CommandTimeout = requestInfoObject.RequestTimeOut;
                }

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                log.Debug("Before Fill");
                // The connection is already open, so Fill leaves it open, and the finally block
                // closes it. Each result set becomes one table in ds.
                da.Fill(ds);
                log.Debug("After ExecuteReader");
            }
            catch (Exception e)
            {
                // Every exception is logged and rethrown here, so the caller never receives a
                // partly filled DataSet.
                log.Error("DATABASE_SQL_ERROR in getSQLData Method of ODBCRequestHandler", e);
                ds = null;
                throw e;
            }
            finally
            {
                // The empty catches let cleanup pass when a connection failure left sqlCommand or
                // sqlConnection null.
                try { sqlCommand.Dispose(); }
                catch { }
                try { sqlConnection.Close(); }
                catch { }

            }
            return ds;
        }
        /// <summary>
        /// executes the sqlQuery and returns the result file.
        /// </summary>
        /// <param name="statement">string sql statement</param>
        /// <returns>string result file.</returns>        
        public string SaveSQLDataToFile(string statement)
        {
            string fileName = "";
            SqlConnection sqlConnection = null;
            SqlCommand sqlCommand = null;
            SqlDataReader sqlDataReader = null;
            try
            {
                string ConnectionString;
                try
                {
                    ConnectionString = conString;
                    if (this.conString.Trim().Length > 0)
                    {
                        ConnectionString = conString;
                        log.Debug("Connect using ConnectionString from Navigation XML.");
                    }
                    else
                    {
                        log.Debug("Connect using DSN from Navigation XML.");
                    }
                    sqlConnection = new SqlConnection(ConnectionString);
                    sqlConnection.Open();
                    log.Debug("Connection Open");
                }
                catch (SqlException ex)
                {
                    log.Error("DATABASE_CONNECTION_ERROR in SaveSQLDataToFile Method of ODBCRequestHandler", ex);
                    throw new Exception(ex.Message + " :", ex);
                }

                sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = statement;
                if (requestInfoObject.RequestTimeOut > 0)
                {
                    
                    log.Debug("RequestTimeOut " + requestInfoObject.RequestTimeOut);
                    sqlCommand.CommandTimeout = requestInfoObject.RequestTimeOut;
                }
                log.Debug("Before ExecuteReader");
                // The reader stays open while SQLDataFormatter consumes it. The formatter must
                // finish before the finally block closes the reader and then the connection.
                sqlDataReader = sqlCommand.ExecuteReader();
                log.Debug("After ExecuteReader");
                SQLDataFormatter sqlDataFormater = new SQLDataFormatter(sqlDataReader, requestInfoObject, this.logName);
                fileName=sqlDataFormater.doFormatAndSaveToFileUsingDataReader();
            }
            catch (SqlException e)
            {
                // Only SqlException is logged here. Any other exception, such as one from the
                // formatter, propagates after cleanup without this log entry.
                log.Error("DATABASE_SQL_ERROR in SaveSQLDataToFile Method of ODBCRequestHandler", e);
                throw e;
            }
            finally
            {
                // The reader is closed before the connection it reads from. Each step sits in its
                // own try, so a null reader or a failed close does not skip the rest.
                try { sqlDataReader.Close(); sqlDataReader.Dispose(); }
                catch { }
                try { sqlCommand.Dispose(); }
                catch { }
                try { sqlConnection.Close(); }
                catch { }

            }
            // The name comes from SQLDataFormatter; it stays "" only if the formatter returned
            // that.
            return fileName;
        }
    }
}
