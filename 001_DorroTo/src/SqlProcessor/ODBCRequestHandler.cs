/*
 * Runs SQL statements over ODBC for one request and returns the result either as a filled DataSet
 * or as a file written by DataFormatter. The constructor copies the DSN, user, password and
 * connection string from the Request and logs them with secrets masked. Both query methods build
 * the connection string the same way, open a new connection per call and apply the request
 * timeout. They then close the command and connection in finally blocks. A non-blank connection
 * string from the request takes precedence over the DSN, user and password.
 */
using System;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using System.Data;
using DorroTo.RequestInfo;

namespace DorroTo.SqlProcessor
{
    class ODBCRequestHandler
    {
        /// <summary>
        /// Kept for its RequestTimeOut and handed whole to DataFormatter when saving to a file.
        /// </summary>
        Request requestInfoObject;
        String dataSourceName="", dataSourceUserName="",dataSourcePassword="", conString="";
        Logger log;
        string logName = "";
        public ODBCRequestHandler(Request requestInfo, string _logName)
        {
            logName = _logName;
            log = new Logger(logName);
            requestInfoObject = requestInfo;
            dataSourceName = requestInfo.DataSourceName;
            dataSourceUserName = requestInfo.DataSourceUserName;
            dataSourcePassword = requestInfo.DataSourcePassword;
            conString = requestInfo.ConnectionString;
            log.Debug("DataSourceName =" + dataSourceName);
            log.Debug("DataSource User=" + dataSourceUserName);
            log.Debug("DataSource Password=****");
            log.Debug("DB ConString =" + MaskSecrets(conString));
        }

        private static string MaskSecrets(string connectionString)
        {
            if (connectionString == null)
                return null;
            // Case-insensitive match of pwd or password, an equals sign and everything up to the
            // next semicolon, replaced keeping the key's spelling through $1; for example
            // "DSN=x;PWD=abc;UID=u" becomes "DSN=x;PWD=****;UID=u".
            return Regex.Replace(connectionString, @"(?i)\b(pwd|password)\s*=\s*[^;]*", "$1=****");
        }

        /// <summary>
        /// Executes the statement and loads its result sets into a new DataSet. Connection failures
        /// are wrapped with the DSN name; every failure is logged and rethrown, so a DataSet is
        /// returned only after Fill succeeds.
        /// </summary>
        public DataSet getSQLData(String statement)
        {
            OdbcConnection dbConnection = null;
            OdbcCommand odbcCmd = null;
            OdbcDataAdapter odbcDataAdapter;
            DataSet dataSet;

            try {
                dataSet = new DataSet();
                String sqlConnectionString;
                try {
                    // The DSN form, for example dsn=Sales;uid=u;pwd=p;, is always built first and
                    // replaced only when the request's connection string has non-whitespace
                    // content.
                    sqlConnectionString = "dsn=" + dataSourceName + ";" + "uid=" + dataSourceUserName + ";" + "pwd=" + dataSourcePassword + ";";
                    if (conString.Trim().Length > 0) {
                        sqlConnectionString = conString;
                        log.Debug("Connect using ConnectionString from Navigation XML.");
                    }
                    else
                        log.Debug("Connect using DSN from Navigation XML.");
                    log.Debug("Connection String=" + MaskSecrets(sqlConnectionString));
                    dbConnection = new OdbcConnection(sqlConnectionString);
                    dbConnection.Open();
                    log.Debug("Connection Open");
                }
                catch (OdbcException odbcEx){
                    log.Error("DATABASE_CONNECTION_ERROR in getSQLData Method of ODBCRequestHandler", odbcEx);
                    // Wrapping adds the DSN name to the message and keeps the OdbcException as
                    // InnerException; the outer catch then logs it a second time as a SQL error
                    // before rethrowing.
                    throw new Exception(odbcEx.Message +" DSN Name:"+dataSourceName,odbcEx);
                }

                odbcCmd = dbConnection.CreateCommand();
                odbcCmd.CommandText = statement;
                // A timeout of zero or less leaves the driver's default CommandTimeout in place.
                if (requestInfoObject.RequestTimeOut > 0) {
                    log.Debug("RequestTimeOut " + requestInfoObject.RequestTimeOut);
                    odbcCmd.CommandTimeout = requestInfoObject.RequestTimeOut;
                }

                odbcDataAdapter = new OdbcDataAdapter();
                odbcDataAdapter.SelectCommand = odbcCmd;

                log.Debug("Before Fill");
                // The connection is already open, so Fill leaves it open afterwards, and the
                // finally block is what closes it.
                odbcDataAdapter.Fill(dataSet);
                log.Debug("After ExecuteReader");
            }
            catch (Exception ee){
                log.Error("DATABASE_SQL_ERROR in getSQLData Method of ODBCRequestHandler", ee);
                dataSet = null;
                throw ee;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the exception or result
                // already on its way out.
                try { if (odbcCmd != null) odbcCmd.Dispose(); }
                catch { }
                try { if (dbConnection != null) dbConnection.Close(); }
                catch { }
            }
            return dataSet;
        }

        /// <summary>
        /// Streams the query result through an OdbcDataReader into DataFormatter, which writes the
        /// file and supplies the returned file name. Only an OdbcException is caught and logged by
        /// the outer handler here, so the wrapped connection error propagates without a second log
        /// entry.
        /// </summary>
        public String SaveSQLDataToFile(String statement)
        {
            String fileName = "";
            OdbcConnection dbConnection = null;
            OdbcCommand odbcCmd = null;
            OdbcDataReader oraReader = null;

            try
            {
                string sqlConnectionString;
                try
                {
                    sqlConnectionString = "dsn=" + dataSourceName + ";" + "uid=" + dataSourceUserName + ";" + "pwd=" + dataSourcePassword + ";";
                    if (conString.Trim().Length > 0)
                    {
                        sqlConnectionString = conString;
                        log.Debug("Connect using ConnectionString from Navigation XML.");
                    }
                    else
                        log.Debug("Connect using DSN from Navigation XML.");
                    log.Debug("Connection String=" + MaskSecrets(sqlConnectionString));
                    dbConnection = new OdbcConnection(sqlConnectionString);
                    dbConnection.Open();
                    log.Debug("Connection Open");
                }
                catch (OdbcException odbcEx)
                {
                    log.Error("DATABASE_CONNECTION_ERROR in SaveSQLDataToFile Method of ODBCRequestHandler", odbcEx);
                    throw new Exception(odbcEx.Message + " DSN Name:" + dataSourceName, odbcEx);
                }

                odbcCmd = dbConnection.CreateCommand();
                odbcCmd.CommandText = statement;
                if (requestInfoObject.RequestTimeOut > 0)
                {
                    log.Debug("RequestTimeOut " + requestInfoObject.RequestTimeOut);
                    odbcCmd.CommandTimeout = requestInfoObject.RequestTimeOut;
                }
                log.Debug("Before ExecuteReader");
                oraReader = odbcCmd.ExecuteReader();
                log.Debug("After ExecuteReader");

                // The reader must stay open while DataFormatter consumes it, which is why it is
                // closed only in finally, after the file has been written.
                DataFormatter df = new DataFormatter(oraReader, requestInfoObject, logName);
                fileName = df.doFormatAndSaveToFileUsingDataReader();
            }
            catch (OdbcException odbcEx)
            {
                log.Error("DATABASE_SQL_ERROR in SaveSQLDataToFile Method of ODBCRequestHandler", odbcEx);
                throw odbcEx;
            }
            finally
            {
                // The reader is closed first, because an open reader keeps its connection busy
                // until it is closed.
                try { if (oraReader != null) { oraReader.Close(); oraReader.Dispose(); } }
                catch { }
                try { if (odbcCmd != null) odbcCmd.Dispose(); }
                catch { }
                try { if (dbConnection != null) dbConnection.Close(); }
                catch { }
            }
            return fileName;
        }

    }
}
