using Common;
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;

namespace CommonDP
{
    /// <summary>
    /// Keeps one static ODBC connection, one current command and one transaction shared by all
    /// callers; every call replaces the shared command.
    /// </summary>
    public class clsOLEDB
    {
        private static string msConnectionString = string.Empty;
        /// <summary>
        /// Private constructor; the instance exists only so the shared connection is created once
        /// on first use.
        /// </summary>
        private clsOLEDB()
        {
            if (mDbConnection == null)
            {
                mDbConnection = new OdbcConnection();
            }
        }
        private static clsOLEDB dbInstance;
        private static OdbcConnection mDbConnection;
        public static OdbcConnection Connection
        {
            get
            {
                return mDbConnection;
            }
        }
        private static OdbcCommand mDbCommand;
        private static OdbcTransaction mDbTransaction;
        public static void BeginTransaction()
        {
            try
            {
                // DbConnection creates the shared connection on first use and opens it when
                // closed, so a transaction can begin before any command has run.
                DbConnection();
                mDbTransaction = mDbConnection.BeginTransaction();
                // Only the current command, if any, gets the transaction here; each later call
                // builds a new command and picks the transaction up again from mDbTransaction.
                if (mDbCommand != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public static void Commit()
        {
            try
            {
                if (mDbConnection != null && mDbTransaction != null)
                {
                    // mDbTransaction is not cleared after commit, so later commands still get this
                    // finished transaction attached until BeginTransaction replaces it.
                    mDbTransaction.Commit();
                    // Commit also closes the shared connection, so the next call reopens it
                    // through DbConnection or DbConnectionwithLIB.
                    mDbConnection.Close();
                }
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public static void RollBack()
        {
            try
            {
                if (mDbConnection != null && mDbTransaction != null)
                {
                    // Any failure during rollback or close is swallowed, so callers cannot tell
                    // whether the rollback took effect.
                    mDbTransaction.Rollback();
                    mDbConnection.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void DbConnection()
        {
            try
            {
                if (dbInstance == null)
                {
                    dbInstance = new clsOLEDB();
                }

                // The connection string is rebuilt only while the connection is closed; an open
                // connection keeps whichever settings opened it, with or without default
                // libraries.
                if (mDbConnection.State == System.Data.ConnectionState.Closed)
                {
                    Common.clsConst oConnInfo = new Loadifno().GetConnStr();
                    
                    // Built from GetConnStr settings, for example Driver=X; System=Y;uid=U;pwd=P;
                    // with no DefaultLibraries entry.
                    msConnectionString = ("Driver=" + oConnInfo.DRIVER + "; System=" + oConnInfo.DATASOURCE + ";uid=" + oConnInfo.USERID + ";pwd=" + oConnInfo.PASSWORD + ";");
                    mDbConnection.ConnectionString = msConnectionString;
                    mDbConnection.Open();
                }
            }
            catch (Exception exception)
            {
                // Rethrowing with only the message drops the original exception type and stack
                // trace, so callers see a plain Exception.
                throw new Exception(exception.Message);
            }
        }

        public static void DbConnectionwithLIB()
        {
            try
            {
                if (dbInstance == null)
                {
                    dbInstance = new clsOLEDB();
                }

                // A connection left open without default libraries is reopened with them, unless
                // a transaction is still pending on it.
                if (mDbConnection.State == System.Data.ConnectionState.Open && !msConnectionString.Contains(";DefaultLibraries=") && (mDbTransaction == null || mDbTransaction.Connection == null))
                {
                    mDbConnection.Close();
                }

                if (mDbConnection.State == System.Data.ConnectionState.Closed)
                {
                    Common.clsConst oConnInfo = new Loadifno().GetConnStrwithLIB();
                    
                    // Same layout as DbConnection plus DefaultLibraries taken from CATEGORY, for
                    // example ...;pwd=P;DefaultLibraries=LIB1;.
                    msConnectionString = ("Driver=" + oConnInfo.DRIVER + "; System=" + oConnInfo.DATASOURCE + ";uid=" + oConnInfo.USERID + ";pwd=" + oConnInfo.PASSWORD + ";DefaultLibraries=" + oConnInfo.CATEGORY + ";");
                    mDbConnection.ConnectionString = msConnectionString;
                    mDbConnection.Open();
                }
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public static void DbCommand()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        
        public static DataTable DbExcute(string sSql)
        {
            try
            {
                // Opens the shared connection if it is closed; if it is already open it is reused
                // as is, even when it was opened with default libraries.
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                // Zero removes the command timeout, so a slow query waits without limit.
                mDbCommand.CommandTimeout = 0;

                // Joins the open transaction, if any, so reads see uncommitted changes made
                // through this helper.
                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }


                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(mDbCommand);
                DataTable dtResult = new DataTable();
                oDataAdapter.Fill(dtResult);

                return dtResult;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Each item of arr must be an OdbcParameter; they are added in list order, matching the
        /// positional ? markers in sSql.
        /// </summary>
        public static int ExecuteNonQuery(string sSql, ArrayList arr)
        {
            try
            {
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                for (int n = 0; n < arr.Count; n++)
                {
                    OdbcParameter param = (OdbcParameter)arr[n];
                    mDbCommand.Parameters.Add(param);
                }

                // Returns the row count reported by the driver.
                return mDbCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Any failure, including a bad parameter cast or a lost connection, comes back as
                // -1 rather than an exception, so callers must check the result.
                return -1;
            }
        }

        public static int ExecuteNonQuery(string sSql)
        {
            try
            {
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                return mDbCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static DataTable DbExcute(string sSql, ArrayList arr)
        {
            try
            {
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                for (int n = 0; n < arr.Count; n++)
                {
                    OdbcParameter param = (OdbcParameter)arr[n];
                    mDbCommand.Parameters.Add(param);
                }

                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(mDbCommand);
                DataTable dtResult = new DataTable();
                oDataAdapter.Fill(dtResult);

                return dtResult;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Same as DbExcute with parameters, but sSql is run as a stored procedure call.
        /// </summary>
        public static DataTable DbExcute2(string sSql, ArrayList arr)
        {
            try
            {
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.StoredProcedure;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                for (int n = 0; n < arr.Count; n++)
                {
                    OdbcParameter param = (OdbcParameter)arr[n];
                    mDbCommand.Parameters.Add(param);
                }

                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(mDbCommand);
                DataTable dtResult = new DataTable();
                oDataAdapter.Fill(dtResult);

                return dtResult;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public static void DbExcuteNonCL(string sProgramName)
        {
            try
            {
                DbConnection();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.StoredProcedure;
                mDbCommand.CommandText = "{CALL " + sProgramName + "}";
                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }
                // No timeout override is set, so the command's default timeout applies, unlike the
                // other calls.
                mDbCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Opens through DbConnectionwithLIB; if the shared connection is already open without
        /// libraries while a transaction is pending, it is used unchanged.
        /// </summary>
        public static int ExecuteNonQueryLIB(string sSql, ArrayList arr)
        {
            try
            {
                DbConnectionwithLIB();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                for (int n = 0; n < arr.Count; n++)
                {
                    OdbcParameter param = (OdbcParameter)arr[n];
                    mDbCommand.Parameters.Add(param);
                }

                return mDbCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static DataTable DbExcuteLIB(string sSql, ArrayList arr)
        {
            try
            {
                DbConnectionwithLIB();
                mDbCommand = new OdbcCommand();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.Text;
                mDbCommand.CommandText = sSql;
                mDbCommand.CommandTimeout = 0;

                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }

                for (int n = 0; n < arr.Count; n++)
                {
                    OdbcParameter param = (OdbcParameter)arr[n];
                    mDbCommand.Parameters.Add(param);
                }
                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(mDbCommand);
                DataTable dtResult = new DataTable();
                oDataAdapter.Fill(dtResult);
                return dtResult;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public static DataTable DbExcuteCL(string sProgramName)
        {
            try
            {
                DbConnection();

                mDbCommand = new OdbcCommand();
                // The command is new, so this clear finds no parameters.
                mDbCommand.Parameters.Clear();
                mDbCommand.Connection = mDbConnection;
                mDbCommand.CommandType = CommandType.StoredProcedure;
                mDbCommand.CommandText = "{CALL " + sProgramName + "}";
                if (mDbTransaction != null)
                {
                    mDbCommand.Transaction = mDbTransaction;
                }
                OdbcDataAdapter oDataAdapter = new OdbcDataAdapter(mDbCommand);
                DataTable dtResult = new DataTable();
                oDataAdapter.Fill(dtResult);

                return dtResult;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

    }
}
