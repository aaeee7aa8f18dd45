/*
 * Gives the web application one data-access layer over both SQL Server and SQL Server Compact,
 * picking the provider on every call from a boolean stored in application state under
 * Ls1.IsSqlServer. The factory methods at the top build commands, connections, parameters and
 * adapters for that provider, and every execute method is built from them. The connection string
 * comes from application state under Ls1.Connection, so both entries must be set before any call,
 * and every call needs a live HttpContext.Current. Named statements are read from an "objects"
 * table and kept in a shared Hashtable in application state under "objects", keyed by lowercase
 * name. When a caller passes no parameters, several methods take them from query-string keys that
 * start with "@".
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web;


namespace GARTATRO
{
    /// <summary>
    /// Static with no fields of its own; all shared state lives in HttpContext.Current.Application,
    /// so two requests see the same statement cache and the same CachedValue entries.
    /// </summary>
    public static class DB
    {
        #region ProviderSpecific

        /// <summary>
        /// Create a new IDbCommand object
        /// </summary>
        /// <returns></returns>
        public static IDbCommand NewDbCommand()
        {
            // The flag is unboxed with a direct bool cast, so a missing entry throws instead of
            // defaulting to one provider; the same check repeats in every factory below.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlCommand();
            else
                return new SqlCeCommand();
        }

        /// <summary>
        /// Create a new IDbCommand object
        /// </summary>
        /// <param name="strCommandText"></param>
        /// <param name="theConnection"></param>
        /// <returns></returns>
        public static IDbCommand NewDbCommand(string strCommandText, IDbConnection theConnection)
        {

            // The connection is cast to the concrete type of the chosen provider, so it must have
            // come from NewDbConnection while the flag held the same value; mixing providers
            // throws InvalidCastException.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlCommand sqlcm = default(SqlCommand);
                sqlcm = new SqlCommand(strCommandText, (SqlConnection)theConnection);
                // SQL Server commands get a 6000-second (100-minute) timeout in every overload
                // here, while Compact commands are given 0.
                sqlcm.CommandTimeout = 6000;
                return sqlcm;
            }
            else
            {
                SqlCeCommand sqlcm = default(SqlCeCommand);
                sqlcm = new SqlCeCommand(strCommandText, (SqlCeConnection)theConnection);
                sqlcm.CommandTimeout = 0;
                return sqlcm;
            }

        }

        /// <summary>
        /// Create a new IDbCommand object
        /// </summary>
        /// <param name="strCommandText"></param>
        /// <param name="theConnection"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static IDbCommand NewDbCommand(string strCommandText, IDbConnection theConnection, CommandType commandType)
        {
            // Same as the two-argument overload but also sets CommandType, which ExecuteReport
            // uses to run a stored procedure by name on SQL Server.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlCommand sqlcm = default(SqlCommand);
                sqlcm = new SqlCommand(strCommandText, (SqlConnection)theConnection);
                sqlcm.CommandTimeout = 6000;
                sqlcm.CommandType = commandType;
                return sqlcm;
            }
            else
            {
                SqlCeCommand sqlcm = default(SqlCeCommand);
                sqlcm = new SqlCeCommand(strCommandText, (SqlCeConnection)theConnection);
                sqlcm.CommandTimeout = 0;
                sqlcm.CommandType = commandType;
                return sqlcm;
            }
        }

        /// <summary>
        /// Create a new IDbCommand object
        /// </summary>
        /// <param name="strCommandText"></param>
        /// <returns></returns>
        public static IDbCommand NewDbCommand(string strCommandText)
        {
            // Returns a command with no connection, so the caller must assign Connection before
            // executing it.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlCommand sqlcm = default(SqlCommand);
                sqlcm = new SqlCommand(strCommandText);
                sqlcm.CommandTimeout = 6000;
                return sqlcm;
            }
            else
            {
                SqlCeCommand sqlcm = default(SqlCeCommand);
                sqlcm = new SqlCeCommand(strCommandText);
                sqlcm.CommandTimeout = 0;
                return sqlcm;
            }
        }

        /// <summary>
        /// Create a new IDbConnection object
        /// </summary>
        /// <param name="strConnection"></param>
        /// <returns></returns>
        public static IDbConnection NewDbConnection(string strConnection)
        {
            // Builds an unopened connection; the execute methods below open it themselves, apart
            // from the overloads that take a connection from the caller.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlConnection(strConnection);
            else
                return new SqlCeConnection(strConnection);
        }

        /// <summary>
        /// Create a new IDataParamter object
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IDbDataParameter NewDBParameter(string name, string value)
        {
            // The string, int and object overloads differ only in which provider constructor
            // overload is chosen; each result can be passed as an element of the params object[]
            // arguments below, since both parameter types derive from DbParameter.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlParameter(name, value);
            else
                return new SqlCeParameter(name, value);
        }

        /// <summary>
        /// Create a new IDataParamter object
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IDbDataParameter NewDBParameter(string name, int value)
        {
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlParameter(name, value);
            else
                return new SqlCeParameter(name, value);
        }

        /// <summary>
        /// Create a new IDataParamter object
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IDbDataParameter NewDBParameter(string name, object value)
        {
            // Object values pass through unchanged, so a null or DBNull reaches the provider
            // parameter constructor as given.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlParameter(name, value);
            else
                return new SqlCeParameter(name, value);
        }

        /// <summary>
        /// Create a new IDbConnection object
        /// </summary>
        /// <returns></returns>
        public static IDbConnection NewDbConnection()
        {
            // Parameterless variant; the caller must set ConnectionString before Open.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlConnection();
            else
                return new SqlCeConnection();
        }

        /// <summary>
        /// Create a new IDbDataAdapter object
        /// </summary>
        /// <returns></returns>
        public static DbDataAdapter NewDbDataAdapter()
        {
            // Returned as DbDataAdapter rather than IDbDataAdapter so that callers can use the
            // Fill overloads with start and length and assign a DbCommand to SelectCommand.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                return new SqlDataAdapter();
            else
                return new SqlCeDataAdapter();
        }

        /// <summary>
        /// Add a parameter to an IDbCommand
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        public static void AddParameterWithValue(DbCommand command, string parameterName, object parameterValue)
        {
            // Builds a fresh provider parameter from the name and value instead of adding the
            // caller's parameter object, so a DbParameter passed in can be reused across calls;
            // the command must match the flag or the cast throws.
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlParameter sqlparam = default(SqlParameter);
                sqlparam = new SqlParameter(parameterName, parameterValue);
                ((SqlCommand)command).Parameters.Add(sqlparam);
            }
            else
            {
                SqlCeParameter sqlparam = default(SqlCeParameter);
                sqlparam = new SqlCeParameter(parameterName, parameterValue);
                ((SqlCeCommand)command).Parameters.Add(sqlparam);
            }
        }

        /// <summary>
        /// Runs a named statement and returns its first column of the first row. The text is taken
        /// from the shared cache or, on a miss, from the objects table on the same open connection;
        /// then parameters are bound and ExecuteScalar runs.
        /// </summary>
        public static object ExecuteScalarObject(string objName, params object[] parameterValues)
        {
            object x;
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            sqlConn.Open();

            string commandText;

            // The cache key is the lowercase name, so "Sales" and "sales" share one entry, while
            // the database lookup below uses objName exactly as given.
            if (((Hashtable)HttpContext.Current.Application["objects"]).ContainsKey(objName.ToLowerInvariant()))
            {
                commandText = ((Hashtable)HttpContext.Current.Application["objects"])[objName.ToLowerInvariant()].ToString();
            }
            else
            {
                // The lookup reuses sqlConn, which is already open, so the adapter inside
                // ExecuteDataset leaves it open for the command that follows.
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));
                commandText = dt.Rows[0]["sqlstatement"].ToString();
                try
                {
                    ((Hashtable)HttpContext.Current.Application["objects"]).Add(objName.ToLowerInvariant(), commandText);
                }
                catch
                {
                    //Add one at a time causes error with high number of concurrent users, only add when it does not already exist
                }
                dt = null;
            }

            DbCommand sqlcm = (DbCommand)NewDbCommand(commandText, sqlConn);
            // Explicit parameters take priority: if even one is passed, the query string is
            // ignored entirely. Example: with no arguments and a URL ending ?@id=5&page=2, only
            // @id is bound, with value "5" read through Request.Params.
            if (parameterValues.Length > 0)
            {
                foreach (DbParameter p in parameterValues)
                {
                    AddParameterWithValue(sqlcm, p.ParameterName, p.Value);
                }
            }
            else
            {
                //Take from query string if not provided
                foreach (string qs in HttpContext.Current.Request.QueryString)
                {
                    if (Strings.Left(qs, 1) == "@")
                    {
                        AddParameterWithValue(sqlcm, qs, HttpContext.Current.Request.Params[qs]);
                    }
                }
            }
            // ExecuteScalar yields null when the statement returns no rows and DBNull when the
            // first column is NULL; both are handed back unchanged.
            x = sqlcm.ExecuteScalar();

            // Close and Dispose are reached only when every step above succeeded.
            sqlConn.Close();
            sqlConn.Dispose();
            sqlConn = null;

            return x;
        }

        /// <summary>
        /// Execute a DataSet object against the Connection
        /// </summary>
        /// <param name="sqlConn"></param>
        /// <param name="commandText"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteDataset(IDbConnection sqlConn, string commandText, params object[] parameterValues)
        {
            // Fills a table on a connection the caller owns; the connection is neither opened nor
            // closed here, and the adapter's Fill handles either state.
            DataTable dt = new DataTable();
            DbDataAdapter sqlda = NewDbDataAdapter();

            // Each element of parameterValues is cast to DbParameter by the foreach, so passing a
            // plain value instead of a parameter object throws InvalidCastException.
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);
            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
            }

            try
            {
                sqlda.Fill(dt);
            }
            catch (Exception e)
            {
                // Only the message is carried over, prefixed with the statement text; callers
                // catching SqlException will get a plain Exception here instead.
                Exception e1 = new Exception(commandText + " " + e.Message);
                throw e1;
            }

            sqlda.Dispose();
            sqlda = null;

            return dt;
        }

        /// <summary>
        /// Returns the Data Source part of the configured connection string for SQL Server and an
        /// empty string for Compact, where no builder is used.
        /// </summary>
        public static string GetDataSource()
        {
            string db = string.Empty;
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlConnectionStringBuilder cString = new SqlConnectionStringBuilder(HttpContext.Current.Application[Ls1.Connection].ToString());
                db = cString.DataSource;
            }
            return db;
        }


        /// <summary>
        /// Self-contained variant: opens its own connection from application state, fills a table
        /// and disposes the connection and adapter once the fill has succeeded.
        /// </summary>
        public static DataTable ExecuteDataset(string commandText, params object[] parameterValues)
        {
            DataTable dt = new DataTable();
            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            sqlConn.Open();
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);
            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
            }

            try
            {
                sqlda.Fill(dt);
            }
            catch (Exception e)
            {
                Exception e1 = new Exception(commandText + " " + e.Message);
                throw e1;
            }
            sqlConn.Close();
            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return dt;

        }

        /// <summary>
        /// Execute a DataSet against the default 
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteDataset(string commandText, int start, int length, params object[] parameterValues)
        {
            // Paged variant: Fill with start and length skips start rows and keeps at most length,
            // under the table name "records". Example: start 20, length 10 returns result rows 20
            // to 29 counting from zero.
            DataSet ds = new DataSet();
            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            sqlConn.Open();
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);
            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
            }

            try
            {
                // The paging happens in the adapter while reading, so the database still produces
                // every row up to start plus length.
                sqlda.Fill(ds, start, length, "records");
            }
            catch (Exception e)
            {
                Exception e1 = new Exception(commandText + " " + e.Message);
                throw e1;
            }
            sqlConn.Close();
            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return ds.Tables["records"];

        }

        /// <summary>
        /// Execute a command against the default Connection
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="parameterValues"></param>
        public static void ExecuteNonQuery(string commandText, params object[] parameterValues)
        {
            // Opens the connection inside the try so that the finally block disposes both
            // connection and command whether the open, the execution or neither fails.
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            IDbCommand sqlCmd = NewDbCommand(commandText, sqlConn);

            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue((DbCommand)sqlCmd, p.ParameterName, p.Value);
            }
            try
            {
                sqlConn.Open();
                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Dispose();
                sqlConn = null;

                sqlCmd.Dispose();
                sqlCmd = null;
            }
        }

        /// <summary>
        /// Runs an insert and reports the identity value it generated through id. Both commands
        /// share one connection so that the second one sees the session of the first.
        /// </summary>
        public static void ExecuteInsert(string commandText, out int id, params object[] parameterValues)
        {
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            IDbCommand sqlCmd = NewDbCommand(commandText, sqlConn);

            // SELECT @@IDENTITY returns the last identity value produced on this connection, which
            // is why it must run after the insert and before the connection is disposed.
            IDbCommand sqlCmd1 = NewDbCommand("SELECT @@IDENTITY", sqlConn);

            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue((DbCommand)sqlCmd, p.ParameterName, p.Value);
            }
            try
            {
                sqlConn.Open();
                sqlCmd.ExecuteNonQuery();
                // The scalar is parsed through its string form; if the insert produced no identity
                // the result is DBNull, its string is empty, and Int32.Parse throws
                // FormatException.
                id = Int32.Parse(sqlCmd1.ExecuteScalar().ToString());
            }
            finally
            {
                sqlConn.Dispose();
                sqlConn = null;

                sqlCmd.Dispose();
                sqlCmd = null;
            }
        }

        /// <summary>
        /// Returns the SQL text behind a report and sets title to the name stored for it in
        /// newreports. SQL Server reads the definition of the database object named by reportname;
        /// Compact reads a sqlstatement column from newreports.
        /// </summary>
        public static string GetReportSQL(string reportname, out string title)
        {
            String sqlstatement = string.Empty;
            // This ExecuteScalar overload returns null on a SqlException or when no row matches,
            // so title can be null.
            title = (string)DB.ExecuteScalar("SELECT name FROM newreports WHERE id=@name", DB.NewDBParameter("@name", reportname));
            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                try
                {
                    // syscomments can hold a long definition over several rows, so every row's
                    // text is appended in turn to rebuild it.
                    DataTable dt = DB.ExecuteDataset("SELECT text FROM syscomments WHERE id = (SELECT object_id FROM  sys.all_objects WHERE [name]=@name)", DB.NewDBParameter("@name", reportname));
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (sqlstatement == null)
                        {
                            sqlstatement = string.Empty;
                        }
                        sqlstatement += dr["text"].ToString();
                    }
                    // Everything before the first "SELECT", matched without regard to case, is
                    // dropped so that only the query body is kept. If no "SELECT" is found,
                    // IndexOf gives -1, Remove throws, and the catch below returns an empty
                    // string.
                    var index = sqlstatement.IndexOf("SELECT", StringComparison.InvariantCultureIgnoreCase);
                    sqlstatement = sqlstatement.Remove(0, index);
                }
                catch (Exception)
                {
                    sqlstatement = string.Empty;
                }
            }
            else
            {
                // On Compact a missing report row makes Rows[0] throw; that exception is not
                // caught here.
                DataTable dt1 = DB.ExecuteDataset("select sqlstatement from newreports where id=@name", DB.NewDBParameter("@name", reportname));
                sqlstatement = dt1.Rows[0]["sqlstatement"].ToString();
                dt1 = null;
            }

            return sqlstatement;
        }
        /// <summary>
        /// Execute a DataSet against the default connection
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteObject(string objName, int start, int length, params object[] parameterValues)
        {
            // Paged run of a named statement. Name resolution and parameter binding follow
            // ExecuteScalarObject, and the fill is the one used by the paged ExecuteDataset.
            DataSet ds = new DataSet();
            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            sqlConn.Open();

            string commandText;

            // A cache hit skips the database lookup entirely, so a statement edited in the objects
            // table is picked up only by a process whose cache does not yet hold that name.
            if (((Hashtable)HttpContext.Current.Application["objects"]).ContainsKey(objName.ToLowerInvariant()))
            {
                commandText = ((Hashtable)HttpContext.Current.Application["objects"])[objName.ToLowerInvariant()].ToString();
            }
            else
            {
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));
                if (dt.Rows.Count > 0)
                {
                    commandText = dt.Rows[0]["sqlstatement"].ToString();
                }
                else
                {
                    // An unknown name throws before anything is cached, so each later call with
                    // that name queries the objects table again.
                    Exception e = new Exception("Could not execute this statement because the object " + objName);
                    throw e;
                }
                try
                {
                    ((Hashtable)HttpContext.Current.Application["objects"]).Add(objName.ToLowerInvariant(), commandText);
                }
                catch
                {
                    //Add one at a time causes error with high number of concurrent users, only add when it does not already exist
                }
                dt = null;
            }
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);

            // Same precedence as ExecuteScalarObject: any explicit argument turns off query-string
            // binding.
            if (parameterValues.Length > 0)
            {
                foreach (DbParameter p in parameterValues)
                {
                    AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
                }
            }
            else
            {
                //Take from query string if not provided
                foreach (string qs in HttpContext.Current.Request.QueryString)
                {
                    if (Strings.Left(qs, 1) == "@")
                    {
                        AddParameterWithValue(sqlda.SelectCommand, qs, HttpContext.Current.Request.Params[qs]);
                    }
                }
            }

            try
            {
                // The wrapped message is prefixed with the object name, not the statement text as
                // in ExecuteDataset.
                sqlda.Fill(ds, start, length, "records");
            }
            catch (Exception e)
            {
                Exception e1 = new Exception(objName + " " + e.Message);
                throw e1;
            }

            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return ds.Tables["records"];

        }
        /// <summary>
        ///     Execute a DataSet against the default connection
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteObjectTotal(string objName, params object[] parameterValues)
        {
            // Unpaged version of the named-statement run: same lookup and binding as
            // ExecuteObject, but Fill returns every row.
            DataTable myDataTable = new DataTable();
            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            sqlConn.Open();

            string commandText;

            if (((Hashtable)HttpContext.Current.Application["objects"]).ContainsKey(objName.ToLowerInvariant()))
            {
                commandText = ((Hashtable)HttpContext.Current.Application["objects"])[objName.ToLowerInvariant()].ToString();
            }
            else
            {
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));
                if (dt.Rows.Count > 0)
                {
                    commandText = dt.Rows[0]["sqlstatement"].ToString();
                }
                else
                {
                    Exception e = new Exception("Could not execute this statement because the object " + objName);
                    throw e;
                }
                try
                {
                    ((Hashtable)HttpContext.Current.Application["objects"]).Add(objName.ToLowerInvariant(), commandText);
                }
                catch
                {
                    //Add one at a time causes error with high number of concurrent users, only add when it does not already exist
                }
                dt = null;
            }
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);

            if (parameterValues.Length > 0)
            {
                foreach (DbParameter p in parameterValues)
                {
                    AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
                }
            }
            else
            {
                //Take from query string if not provided
                foreach (string qs in HttpContext.Current.Request.QueryString)
                {
                    if (Strings.Left(qs, 1) == "@")
                    {
                        AddParameterWithValue(sqlda.SelectCommand, qs, HttpContext.Current.Request.Params[qs]);
                    }
                }
            }

            try
            {
                sqlda.Fill(myDataTable);
            }
            catch (Exception e)
            {
                Exception e1 = new Exception(objName + " " + e.Message);
                throw e1;
            }

            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return myDataTable;

        }
        /// <summary>
        /// Execute a DataSet against the default connection
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteObject(string objName, params object[] parameterValues)
        {

            // Runs a named statement and returns all rows. An unknown name, a failed lookup and a
            // failed fill all throw; the overload that takes errorText reports these instead.
            DataTable myDataTable = new DataTable();

            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            sqlConn.Open();

            string commandText;

            if (((Hashtable)HttpContext.Current.Application["objects"]).ContainsKey(objName.ToLowerInvariant()))
            {
                commandText = ((Hashtable)HttpContext.Current.Application["objects"])[objName.ToLowerInvariant()].ToString();
            }
            else
            {
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));
                if (dt.Rows.Count > 0)
                {
                    commandText = dt.Rows[0]["sqlstatement"].ToString();
                }
                else
                {
                    Exception e = new Exception("Could not execute this statement because the object " + objName);
                    throw e;
                }
                try
                {
                    ((Hashtable)HttpContext.Current.Application["objects"]).Add(objName.ToLowerInvariant(), commandText);
                }
                catch
                {
                    //Add one at a time causes error with high number of concurrent users, only add when it does not already exist
                }
                dt = null;
            }
            sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);

            if (parameterValues.Length > 0)
            {
                foreach (DbParameter p in parameterValues)
                {
                    AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
                }
            }
            else
            {
                //Take from query string if not provided
                foreach (string qs in HttpContext.Current.Request.QueryString)
                {
                    if (Strings.Left(qs, 1) == "@")
                    {
                        AddParameterWithValue(sqlda.SelectCommand, qs, HttpContext.Current.Request.Params[qs]);
                    }
                }
            }

            try
            {
                sqlda.Fill(myDataTable);
            }
            catch (Exception e)
            {
                Exception e1 = new Exception(objName + " " + e.Message);
                throw e1;
            }

            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return myDataTable;

        }

        /// <summary>
        /// Checks that a statement compiles by asking for its schema only; no rows are read. A
        /// failure surfaces as the provider's own exception, and the finally disposes connection
        /// and command in either case.
        /// </summary>
        public static void TestCommand(string commandText)
        {

            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {
                SqlConnection sqlConn = new SqlConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
                SqlCommand sqlCmd = new SqlCommand(commandText, sqlConn);
                try
                {
                    sqlConn.Open();
                    // CommandBehavior.SchemaOnly returns column information without reading any
                    // result rows; the reader is not read here.
                    sqlCmd.ExecuteReader(System.Data.CommandBehavior.SchemaOnly);
                }
                finally
                {
                    sqlConn.Dispose();
                    sqlConn = null;

                    sqlCmd.Dispose();
                    sqlCmd = null;
                }
            }
            else
            {
                {
                    SqlCeConnection sqlConn = new SqlCeConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
                    SqlCeCommand sqlCmd = new SqlCeCommand(commandText, sqlConn);
                    
                    try
                    {
                        sqlConn.Open();
                        sqlCmd.ExecuteReader(System.Data.CommandBehavior.SchemaOnly);
                    }
                    finally
                    {
                        sqlConn.Dispose();
                        sqlConn = null;

                        sqlCmd.Dispose();
                        sqlCmd = null;
                    }
                }
            }

        }
        /// <summary>
        /// Execute a DataSet against the default connection
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static DataTable ExecuteObject(string objName, out string errorText, params object[] parameterValues)
        {
            // Strips every character that is not a word character, dot, @ or hyphen before any
            // lookup. Example: "sales report(1)" becomes "salesreport1", and the cache and objects
            // table are searched with that form.
            objName = Regex.Replace(objName, @"[^\w\.@-]", string.Empty);

            DataTable myDataTable = new DataTable();

            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());

            errorText = string.Empty;
            sqlConn.Open();

            string commandText;

            if (((Hashtable)HttpContext.Current.Application["objects"]).ContainsKey(objName.ToLowerInvariant()))
            {
                commandText = ((Hashtable)HttpContext.Current.Application["objects"])[objName.ToLowerInvariant()].ToString();
            }
            else
            {
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));
                if (dt.Rows.Count > 0)
                {
                    commandText = dt.Rows[0]["sqlstatement"].ToString();
                }
                else
                {
                    // The message is left ending after the name and is returned through errorText;
                    // no command is built and the result is an empty table.
                    errorText = "Could not execute this statement because the object " + objName;
                    commandText = string.Empty;
                }
                if (commandText != string.Empty)
                {
                    try
                    {
                        ((Hashtable)HttpContext.Current.Application["objects"]).Add(objName.ToLowerInvariant(), commandText);
                    }
                    catch
                    {
                        //Add one at a time causes error with high number of concurrent users, only add when it does not already exist
                    }
                }
                dt = null;
            }
            // Every failure path of this overload ends here with a message in errorText instead of
            // an exception; a successful run leaves errorText empty.
            if (errorText == string.Empty)
            {
                sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn);

                if (parameterValues.Length > 0)
                {
                    foreach (DbParameter p in parameterValues)
                    {
                        AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
                    }
                }
                else
                {
                    //Take from query string if not provided
                    foreach (string qs in HttpContext.Current.Request.QueryString)
                    {
                        if (Strings.Left(qs, 1) == "@")
                        {
                            AddParameterWithValue(sqlda.SelectCommand, qs, HttpContext.Current.Request.Params[qs]);
                        }
                    }
                }

                try
                {
                    sqlda.Fill(myDataTable);
                }
                catch (Exception e)
                {
                    // Fill errors are reported as the provider message alone, without the object
                    // name that the throwing overloads add.
                    errorText = e.Message;
                }
            }

            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return myDataTable;

        }

        /// <summary>
        /// Runs a report by sanitized name. On SQL Server the name is executed as a stored
        /// procedure; on Compact the statement text is read from the objects table on every call,
        /// without the shared cache, and run as text. Errors come back in errorText along with an
        /// empty table.
        /// </summary>
        public static DataTable ExecuteReport(string objName, out string errorText, params object[] parameterValues)
        {
            errorText = string.Empty;
            objName = Regex.Replace(objName, @"[^\w\.@-]", string.Empty);
            DataTable myDataTable = new DataTable();
            DbDataAdapter sqlda = NewDbDataAdapter();
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            string commandText = string.Empty;

            sqlConn.Open();

            if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
            {

                // On SQL Server the sanitized name itself becomes the command text; together with
                // CommandType.StoredProcedure below, the provider calls that procedure.
                commandText = objName;

            }
            else
            {
                // A missing row sets errorText to "Plug-in not available." and leaves commandText
                // empty, so the fetch below is skipped.
                DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", objName));

                if (dt.Rows.Count == 0)
                {
                    errorText = "Plug-in not available.";
                }
                else
                {
                    commandText = dt.Rows[0]["sqlstatement"].ToString();
                }
                dt = null;
            }

            //Now get the data
            if (errorText == string.Empty)
            {

                // Only the explicit parameters are bound here; unlike ExecuteObject, the query
                // string is never consulted.
                sqlda.SelectCommand = (DbCommand)NewDbCommand(commandText, sqlConn, (bool)(HttpContext.Current.Application[Ls1.IsSqlServer]) ? CommandType.StoredProcedure : CommandType.Text);

                foreach (DbParameter p in parameterValues)
                {
                    AddParameterWithValue(sqlda.SelectCommand, p.ParameterName, p.Value);
                }
                try
                {
                    sqlda.Fill(myDataTable);
                }
                catch (Exception e)
                {
                    errorText = e.Message;
                }
            }
            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return myDataTable;
        }


        /// <summary>
        /// Stores a row count for the query id in newqueries through the self-contained
        /// ExecuteNonQuery, which opens its own connection.
        /// </summary>
        public static void UpdateReportTotal(string reportquery, int total)
        {
            DB.ExecuteNonQuery("UPDATE newqueries SET total=@total WHERE id=@query",
                DB.NewDBParameter("@total", total)
                , DB.NewDBParameter("@query", reportquery)
                );
        }

        /// <summary>
        /// Returns the row count of a report query, reusing a stored count while it is recent. The
        /// freshness window in minutes comes from the session user's refreshreporttotal; 0 or less
        /// always recounts. A recount goes through the same SQL Server or Compact split as
        /// ExecuteReport, and its result is written back with UpdateReportTotal.
        /// </summary>
        public static int GetReportTotal(string reportquery, out string errorText)
        {
            // The session entry is cast directly, so a request without a logged-in user entry
            // throws here.
            int refreshtotal = ((WebUser)HttpContext.Current.Session[Ls1.User]).refreshreporttotal;

            errorText = string.Empty;

            DbDataAdapter sqlda = NewDbDataAdapter();

            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            string commandText = string.Empty;

            sqlConn.Open();

            Int32 total = -1;
            Boolean loadfromsource = false;

            // Example: with refreshtotal 15 and a newqueries row modified 10 minutes ago, DATEDIFF
            // in minutes gives 10, which is below 15, so the stored total is returned and the
            // report is not run.
            if (refreshtotal > 0)
            {
                // The window is joined into the SQL text as a number from an int, while the query
                // id is bound as a parameter.
                DataTable dtnewqey = ExecuteDataset(sqlConn, "SELECT total FROM newqueries WHERE DATEDIFF(n,modified,GETDATE())<"+refreshtotal.ToString()+" AND id=@query", DB.NewDBParameter("@query", reportquery));

                if (dtnewqey.Rows.Count == 0)
                {
                    loadfromsource = true;
                }
                else
                {
                    total = System.Convert.ToInt32(dtnewqey.Rows[0]["total"]);
                }
            }
            else 
            {
                loadfromsource = true;
            }

            if (loadfromsource)
            {
                if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                {
                    // The name is passed through the same character filter as ExecuteReport and
                    // run with exec, so counting executes the whole procedure and counts the rows
                    // it returns.
                    commandText = "exec " + Regex.Replace(reportquery, @"[^\w\.@-]", string.Empty);
                }
                else
                {
                    DataTable dt = ExecuteDataset(sqlConn, "select sqlstatement from objects where name=@name", NewDBParameter("@name", reportquery));

                    if (dt.Rows.Count == 0)
                    {
                        errorText = "Plug-in not available.";
                    }
                    else
                    {
                        commandText = dt.Rows[0]["sqlstatement"].ToString();
                    }
                    dt = null;
                }

                if (errorText == string.Empty)
                {
                    try
                    {
                        if ((bool)(HttpContext.Current.Application[Ls1.IsSqlServer]))
                        {
                            // SQL Server counts by loading every row into a table and reading
                            // Rows.Count, since a procedure result cannot be wrapped in a
                            // subquery.
                            total = ExecuteDataset(sqlConn, commandText).Rows.Count;
                        }
                        else
                        {
                            // Compact wraps the stored statement as a derived table aliased c so
                            // that the database returns only the count. Example: "select * from
                            // orders" becomes "SELECT COUNT(*) FROM (select * from orders) c".
                            commandText = "SELECT COUNT(*) FROM " + "(" + commandText + ") c";
                            total = ExecuteScalar(sqlConn, commandText);
                        }
                    }
                    catch (Exception e)
                    {
                        errorText = e.Message;
                    }

                    // Runs after the try whether the count succeeded or not, so when counting
                    // failed the value -1 is written.
                    UpdateReportTotal(reportquery,total);

                }
            }
            sqlConn.Dispose();
            sqlConn = null;
            sqlda.Dispose();
            sqlda = null;

            return total;

        }

        /// <summary>
        /// Runs a non-query on a connection the caller has already opened and owns; only the
        /// command is disposed.
        /// </summary>
        public static void ExecuteNonQuery(IDbConnection sqlConn, string commandText, params object[] parameterValues)
        {
            DbCommand sqlCmd = (DbCommand)NewDbCommand(commandText, sqlConn);

            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlCmd, p.ParameterName, p.Value);
            }
            try
            {
                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                sqlCmd.Dispose();
                sqlCmd = null;
            }
        }

        /// <summary>
        /// On a SqlException the error code is copied into errorcode and null is returned.
        /// Exceptions of other types, including those of the Compact provider, propagate to the
        /// caller.
        /// </summary>
        public static object ExecuteScalar(IDbConnection sqlConn, string commandText, ref int errorcode, params object[] parameterValues)
        {
            DbCommand sqlCmd = (DbCommand)NewDbCommand(commandText, sqlConn);

            object result = null;


            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlCmd, p.ParameterName, p.Value);
            }

            try
            {
                result = sqlCmd.ExecuteScalar();
            }
            catch (SqlException e)
            {
                // errorcode is passed by ref, so it keeps the caller's value unless a SqlException
                // occurs.
                errorcode = e.ErrorCode;
            }
            sqlCmd.Dispose();
            sqlCmd = null;

            return result;
        }

        /// <summary>
        /// Self-contained scalar query: it opens its own connection, and a SqlException is caught
        /// and swallowed, so null can mean no row, a NULL-free failure or a failed query alike.
        /// </summary>
        public static object ExecuteScalar(string commandText, params object[] parameterValues)
        {
            IDbConnection sqlConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
            sqlConn.Open();
            DbCommand sqlCmd = (DbCommand)NewDbCommand(commandText, sqlConn);

            object result = null;


            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlCmd, p.ParameterName, p.Value);
            }

            try
            {
                result = sqlCmd.ExecuteScalar();
            }
            catch (SqlException)
            {
             }
            sqlConn.Dispose();
            sqlConn = null;
            sqlCmd.Dispose();
            sqlCmd = null;

            return result;
        }

        /// <summary>
        /// Scalar query on a caller-owned connection that converts the result to int.
        /// Convert.ToInt32 turns a null result, when there are no rows, into 0 and throws on
        /// DBNull; exceptions propagate after the command is disposed.
        /// </summary>
        public static int ExecuteScalar(IDbConnection sqlConn, string commandText, params object[] parameterValues)
        {
            DbCommand sqlCmd = (DbCommand)NewDbCommand(commandText, sqlConn);

            int result = -1;

            foreach (DbParameter p in parameterValues)
            {
                AddParameterWithValue(sqlCmd, p.ParameterName, p.Value);
            }

            try
            {
                result = System.Convert.ToInt32(sqlCmd.ExecuteScalar());
            }
            finally
            {
                sqlCmd.Dispose();
            }
            return result;
        }
		
		/// <summary>
		/// Returns a table cached in application state under uniqueName, reloading it once it is
		/// older than waitSeconds. isObject chooses between running objName as a named statement
		/// through ExecuteObject and running it as SQL text through ExecuteDataset.
		/// </summary>
		public static DataTable GetDataFromCache(bool isObject, int waitSeconds, string uniqueName,string objName, params object[] parameterValues)
		{
			if(HttpContext.Current.Application[uniqueName]==null)
            {
				HttpContext.Current.Application[uniqueName] = new CachedValue();
            }
			CachedValue cv = (CachedValue)HttpContext.Current.Application[uniqueName];
			// Example: with waitSeconds 60 and a load at 10:00:00, a call at 10:00:45 compares
			// against 09:59:45 and returns the cached table, while a call at 10:01:30 compares
			// against 10:00:30 and reloads.
			if(cv.cacheDate >= DateTime.Now.AddSeconds(-1*waitSeconds))
			{
				return cv.myDataTable;
			}
			else
			{
				// The CachedValue is updated in place and then stored again under the same key; a
				// load that throws leaves the old table and date as they were.
				if(isObject)
				{
					cv.myDataTable = DB.ExecuteObject(objName,parameterValues);
					cv.cacheDate=DateTime.Now;
					HttpContext.Current.Application[uniqueName] = cv;
				}
				else
				{
					cv.myDataTable = DB.ExecuteDataset(objName,parameterValues);
					cv.cacheDate=DateTime.Now;
					HttpContext.Current.Application[uniqueName] = cv;
				}
				return cv.myDataTable;
			}

		}

        /// <summary>
        /// Holds one cached table and the time it was loaded; nested and private, so only
        /// GetDataFromCache creates or reads it.
        /// </summary>
        private sealed class CachedValue
        {
            public DataTable myDataTable;
            /// <summary>
            /// Starts a day in the past so that a newly created entry counts as stale for any
            /// waitSeconds below a day and is loaded on its first use.
            /// </summary>
            public DateTime cacheDate = DateTime.Now.AddDays(-1);
        }
		
		/// <summary>
		/// Reports whether the configured connection string can be opened, returning false with the
		/// provider's message instead of throwing.
		/// </summary>
		public static bool Connectionsuccess(out string errormessage)
        {
            errormessage = string.Empty;

            // The placeholder SqlConnection keeps testConn non-null in the catch block when
            // NewDbConnection itself throws, for example on a malformed connection string, so
            // Close and Dispose there have an object to act on.
            IDbConnection testConn = new SqlConnection();
            try
            {
                testConn = NewDbConnection(HttpContext.Current.Application[Ls1.Connection].ToString());
             
                 testConn.Open();
                 testConn.Close();
                 testConn.Dispose();
                 testConn = null;
            }
            catch (Exception e)
            {
                errormessage = e.Message;
                testConn.Close();
                testConn.Dispose();
                testConn = null;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Returns true only when the highest dbversion among dbstruct rows of type 3 is at least
        /// 20.
        /// </summary>
        public static bool IsVersion50()
        {
            // MAX returns one row even when nothing matches, holding NULL, so with no matching
            // rows the DBNull branch returns false; a maximum of 19 also returns false.
            DataTable dt = DB.ExecuteDataset("SELECT VER=MAX(dbversion) FROM dbstruct WHERE type=3", new object[0]);

            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["VER"] != DBNull.Value)
                {
                    if (System.Convert.ToInt32(dt.Rows[0]["VER"]) >= 20)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    
        #endregion
    }
}
