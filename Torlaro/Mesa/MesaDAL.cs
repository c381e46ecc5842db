namespace Mesa
{
    using Mesa.DbTableTypes;
    using MesaUtilities;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Base class for the MesaDAL library.  This library contains all the base calls to the database.
    /// </summary>
    [Serializable]
    public class MesaDAL : IDisposable
    {
        /// <summary>
        /// Manages the connection to the database.
        /// </summary>
        private SqlConnection con;

        #region AllowableProperties

        /// <summary>
        /// Stores the connection string used to connect to the database.
        /// </summary>
        private string connText = string.Empty;

        /// <summary>
        /// Lock this to ensure thread safety for this object.
        /// </summary>
        private object lockThis = new object();

        /// <summary>
        /// Gets or sets a value indicating the connection string used to connect to the database.
        /// </summary>
        /// <value>Connection string to get or set.</value>
        public string ConnectionString
        {
            get
            {
                lock (lockThis)
                {
                    if (connText == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return connText;
                    }
                }
            }

            set
            {
                lock (lockThis)
                {
                    if (value != connText)
                    {
                        this.Close();
                        con = null;
                        connText = value;
                    }
                }
            }
        }

        #endregion AllowableProperties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MesaDAL class.
        /// </summary>
        public MesaDAL() : this (string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the MesaDAL class.
        /// </summary>
        /// <param name="connectionString">Connection string for the database.</param>
        public MesaDAL(string connectionString)
        {
            connText = connectionString;
        }

        #endregion Constructors

        #region IDisposable Implementation

        private bool IsDisposed { get; set; }

        protected virtual void Dispose(bool isDisposing)
        {
            if (!this.IsDisposed)
            {
                try
                {
                    if (isDisposing)
                    {
                        if (this.con != null)
                        {
                            this.con.Close();
                            this.con = null;
                        }
                    }
                }
                finally
                {
                    this.IsDisposed = true;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Implementation

        #region Allowable Functions

        #region Make Parameters

        /// <summary>
        /// Creates an In Parameter for the Procedure to use. The value will be stored using the DBNull if the value is default
        /// for the object type passed in.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParamGuid(string paramName, Guid value)
        {
            object objVal = DBNull.Value;
            if (value != Guid.Empty)
            {
                objVal = value;
            }

            return MakeInParam(paramName, SqlDbType.UniqueIdentifier, 0, objVal);
        }

        /// <summary>
        /// Same rule as MakeInParamGuid: Guid.Empty becomes DBNull.
        /// </summary>
        public static SqlParameter MakeInParam(string paramName, Guid value)
        {
            object objVal = DBNull.Value;
            if (value != Guid.Empty)
            {
                objVal = value;
            }

            return MakeInParam(paramName, SqlDbType.UniqueIdentifier, 0, objVal);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure with an int value represented as a SQL INT.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParam(string paramName, int value)
        {
            return MakeInParam(paramName, SqlDbType.Int, 0, value);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure. The date will be stored as DBNull if the date is the minimum value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="date">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParam(string paramName, DateTime date)
        {
            object objVal = DBNull.Value;
            if (date != DateTime.MinValue)
            {
                objVal = date;
            }

            return MakeInParam(paramName, SqlDbType.DateTime, 0, objVal);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure with a Bit of the given value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParam(string paramName, bool value)
        {
            object objVal = 0;
            if (value)
            {
                objVal = 1;
            }

            return MakeInParam(paramName, SqlDbType.Bit, 0, objVal);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure with a string of the given value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="size">Size the string is in the database.  nvarchar(50) use 50.</param>
        /// <param name="value">Value to store with the parameter.</param>
        /// <param name="isUnicode">True if the varchar is unicode otherwise false.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParam(string paramName, int size, string value, bool isUnicode = true)
        {
            var dbType = isUnicode ? SqlDbType.NVarChar : SqlDbType.VarChar;
            return MakeInParam(paramName, dbType, size, value);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="dbType">Type that the data should be with in the database.</param>
        /// <param name="size">Size the column is in the database.</param>
        /// <param name="objValue">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInParam(string paramName, SqlDbType dbType, int size, object objValue)
        {
            return MakeParam(paramName, dbType, size, ParameterDirection.Input, objValue);
        }

        /// <summary>
        /// Sends the table as Structured with no TypeName set on the parameter, so it relies on the
        /// procedure's declared table type. A null tableSqlParameter throws before any parameter is
        /// built.
        /// </summary>
        public static SqlParameter MakeInParam(string paramName, ITableSqlParameter tableSqlParameter)
        {
            return MakeParam(paramName, SqlDbType.Structured, 0, ParameterDirection.Input, tableSqlParameter.ToDataTable());
        }

        /// <summary>
        /// Creates an Out Parameter for the Procedure.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="dbType">Type that the data should be with in the database.</param>
        /// <param name="size">Size the column is in the database.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeOutParam(string paramName, SqlDbType dbType, int size = 0)
        {
            return MakeParam(paramName, dbType, size, ParameterDirection.Output, null);
        }

        /// <summary>
        /// Creates an InOut Parameter for the Procedure.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="dbType">Type that the data should be with in the database.</param>
        /// <param name="size">Size the column is in the database.</param>
        /// <param name="objValue">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeInOutParam(string paramName, SqlDbType dbType, int size, object objValue)
        {
            return MakeParam(paramName, dbType, size, ParameterDirection.InputOutput, objValue);
        }

        /// <summary>
        /// Creates an In Parameter for the Procedure.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="dbType">Type that the data should be with in the database.</param>
        /// <param name="size">Size the column is in the database.</param>
        /// <param name="direction">Tells the Procedure how to use the value stored by the command.  Input is standard.</param>
        /// <param name="objValue">Value to store with the parameter.</param>
        /// <returns>A new parameter.  Is a parameter that is the Type defined in the function.</returns>
        public static SqlParameter MakeParam(string paramName, SqlDbType dbType, int size, ParameterDirection direction, object objValue)
        {
            SqlParameter oParm;
            if (size > 0)
            {
                oParm = new SqlParameter(paramName, dbType, size);
            }
            else
            {
                oParm = new SqlParameter(paramName, dbType);
            }

            oParm.Direction = direction;

            // A Bit parameter may also be handed a bool through MakeInOutParam or MakeParam
            // directly, so it is normalised to 1 or 0 here as well.
            if (dbType == SqlDbType.Bit)
            {
                if (objValue is bool)
                {
                    objValue = (bool)objValue ? 1 : 0;
                }
            }

            // Output parameters get no value; every other direction maps null to DBNull so the
            // provider sends SQL NULL and does not drop the parameter.
            if (direction != ParameterDirection.Output)
            {
                if (objValue == null)
                {
                    oParm.Value = DBNull.Value;
                }
                else
                {
                    oParm.Value = objValue;
                }
            }

            return oParm;
        }

        #endregion Make Parameters

        #region Manage Connection

        /// <summary>
        /// Verifies that the connection is open.
        /// </summary>
        /// <returns>True if the connection is open.</returns>
        public bool VerifyConnection()
        {
            lock (lockThis)
            {
                if (this.con == null || this.con.State != ConnectionState.Open)
                {
                    this.Open();
                }

                return this.con != null && this.con.State == ConnectionState.Open;
            }
        }

        /// <summary>
        /// Opens the connection to the database if it is not already open.
        /// </summary>
        private void Open()
        {
            lock (lockThis)
            {
                string connectionString = ConnectionString;
                if (connectionString.Length > 0)
                {
                    if (this.con == null)
                    {
                        this.con = new SqlConnection(connectionString);
                    }

                    if (this.con != null)
                    {
                        if (!MesaUtilsBase.StringsAreEqual(this.con.ConnectionString, connectionString))
                        {
                            this.con.ConnectionString = connectionString;
                        }

                        this.con.Open();
                    }
                }
                else
                {
                    throw new Exception("Empty connection string.");
                }
            }
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public void Close()
        {
            this.CloseNow();
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public void CloseNow()
        {
            lock (lockThis)
            {
                if (this.con != null)
                {
                    this.con.Close();
                }
            }
        }

        /// <summary>
        /// Clears the connection pool. (SQL Only)
        /// </summary>
        public void ClearPool()
        {
            lock (lockThis)
            {
                if (this.con != null)
                {
                    SqlConnection.ClearPool(this.con);
                }
            }
        }

        #endregion Manage Connection

        #region Create Commands

        /// <summary>
        /// Creates a SQL command using the specified stored procedure and array of parameters.
        /// </summary>
        /// <param name="procName">Name of the procedure.</param>
        /// <param name="prams">Parameters organized into array.</param>
        /// <returns>Command that was created using the parameters provided.</returns>
        private SqlCommand CreateCommand(string procName, SqlParameter[] prams)
        {
            lock (lockThis)
            {
                SqlCommand oCommand = null;
                if (VerifyConnection())
                {
                    oCommand = new SqlCommand(procName, con);
                    oCommand.CommandType = System.Data.CommandType.StoredProcedure;
                    oCommand.CommandTimeout = 0;
                    this.SetCommandParameters(prams, ref oCommand);
                }

                return oCommand;
            }
        }

        /// <summary>
        /// Attaches the supplied parameters as well as the return value to the command object.
        /// </summary>
        /// <param name="prams">Parameters organized into an array.</param>
        /// <param name="cmd">Reference to the command the parameters will be set to.</param>
        private void SetCommandParameters(SqlParameter[] prams, ref SqlCommand cmd)
        {
            cmd.Parameters.Clear();

            if (prams != null)
            {
                foreach (SqlParameter p in prams)
                {
                    cmd.Parameters.Add(p);
                }
            }

            // Passed parameters are attached, not copied; a SqlParameter already in another
            // command's collection makes Add throw, so an array cannot be reused while that
            // command still holds it.
            cmd.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));
        }

        #endregion Create Commands

        #region Database Copy

        /// <summary>
        /// Creates a copy of the current instance, but operations performed on the copy will
        /// take place in the database that the current instance is connected to.
        /// </summary>
        public MesaDAL Copy()
        {
            return this.Copy(null);
        }

        /// <summary>
        /// Creates a copy of the current instance, but operations performed on the copy
        /// will take place in the database with the supplied name.
        /// </summary>
        /// <param name="databaseName">The name of the database that the copy will connect to.</param>
        public MesaDAL Copy(string databaseName)
        {
            if (!string.IsNullOrEmpty(this.ConnectionString))
            {
                var connStringBuilder = new SqlConnectionStringBuilder(this.ConnectionString);

                // A null or empty name keeps the current Initial Catalog, so the copy targets the
                // same database.
                if (!string.IsNullOrEmpty(databaseName))
                {
                    connStringBuilder.InitialCatalog = databaseName;
                }

                return new MesaDAL(connStringBuilder.ToString());
            }

            return null;
        }
        #endregion Database Copy

        #region Run Stored Procedure Commands

        /// <summary>
        /// Runs a stored procedure that takes no parameters.
        /// </summary>
        /// <param name="procName">Name of the stored procedure to run.</param>
        public void RunProc(string procName)
        {
            this.RunProc(procName, null, -1);
        }

        /// <summary>
        /// Opens a connection and executes a stored procedure that takes no parameters; the connection closes with the reader.
        /// </summary>
        /// <param name="procName">Name of the stored procedure to use.</param>
        public SqlDataReader RunProcReader(string procName)
        {
            return this.RunProcReader(procName, null);
        }

        /// <summary>
        /// Runs a stored procedure with the given parameters.
        /// </summary>
        /// <param name="procName">Name of the stored procedure to run.</param>
        /// <param name="prams">Parameters that the stored procedure will use to store data and run.</param>
        public void RunProc(string procName, SqlParameter[] prams)
        {
            this.RunProc(procName, prams, -1);
        }

        /// <summary>
        /// Runs a stored procedure with the given parameters.
        /// </summary>
        /// <param name="procName">Name of the stored procedure to run.</param>
        /// <param name="prams">Parameters that the stored procedure will use to store data and run.</param>
        /// <param name="timeOutTime">Time out time for the procedure.</param>
        public void RunProc(string procName, SqlParameter[] prams, int timeOutTime)
        {
            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    SqlCommand cmd = CreateCommand(procName, prams);

                    // Only a value of 0 or more replaces the timeout; 0 also means no timeout.
                    if (timeOutTime >= 0)
                    {
                        cmd.CommandTimeout = timeOutTime;
                    }

                    cmd.ExecuteNonQuery();
                    // The connection is closed after each call, so every call reopens it; an
                    // exception skips this close.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Opens a connection and executes a stored procedure.  Closes connection on reader close to avoid double connections.
        /// </summary>
        /// <param name="procName">Name of the stored procedure to use.</param>
        /// <param name="parms">Parameter list to pass to the stored procedure.</param>
        /// <returns>A SQL Data Reader.  This way you will never need to cast it. Use commandBehavior.CloseConnection to ensure readers are closed.</returns>
        public SqlDataReader RunProcReader(string procName, SqlParameter[] parms)
        {
            lock (lockThis)
            {
                SqlCommand cmd = CreateCommand(procName, parms);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
        }

        /// <summary>
        /// Runs an SQL procedure.  Since no SQL parameters are given all valid types should be uses as utilities using a ? and executing a void method.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <param name="dataset">DataSet to fill with the SQL data.</param>
        public void RunProc(string procName, ref DataSet dataset)
        {
            this.RunProc(procName, null, ref dataset, string.Empty);
        }

        /// <summary>
        /// Runs an SQL procedure.  Since no SQL parameters are given all valid types should be uses as utilities using a ? and executing a void method.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <param name="prams">Parameters that the stored procedure will use to store data and run.</param>
        /// <param name="dataset">DataSet to fill with the SQL data.</param>
        public void RunProc(string procName, SqlParameter[] prams, ref DataSet dataset)
        {
            this.RunProc(procName, prams, ref dataset, string.Empty);
        }

        /// <summary>
        /// Runs an SQL procedure.  Since no SQL parameters are given all valid types should be uses as utilities using a ? and executing a void method.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <param name="dataset">DataSet to fill with the SQL data.</param>
        /// <param name="srcTable">Table to fill with the given data.  Sets table name.</param>
        public void RunProc(string procName, ref DataSet dataset, string srcTable)
        {
            this.RunProc(procName, null, ref dataset, srcTable);
        }

        /// <summary>
        /// Runs an SQL procedure.  Since no SQL parameters are given all valid types should be uses as utilities using a ? and executing a void method.  Will not return a SQL Reader.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <param name="prams">SqlParameters to give to the procedure being run.</param>
        /// <param name="dataset">DataSet to fill with the SQL data.</param>
        /// <param name="srcTable">Table to fill with the given data.</param>
        public void RunProc(string procName, SqlParameter[] prams, ref DataSet dataset, string srcTable)
        {
            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    // A null dataset is replaced by a new one, which reaches the caller through
                    // ref.
                    if (dataset == null)
                    {
                        dataset = new DataSet();
                    }

                    var sqlDa = new SqlDataAdapter(this.CreateCommand(procName, prams));

                    // Without a table name, Fill uses its default names, such as Table, Table1 and
                    // so on.
                    if (!string.IsNullOrEmpty(srcTable))
                    {
                        sqlDa.Fill(dataset, srcTable);
                    }
                    else
                    {
                        sqlDa.Fill(dataset);
                    }

                    this.Close();
                }
            }
        }

        /// <summary>
        /// Runs an existing procedure to see if a SQL Procedure exists.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <returns>True if procedure exists on SQL Database.</returns>
        public bool ProcExists(string procName)
        {
            string sQuery = "IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].' + QUOTENAME(@procName)) AND OBJECTPROPERTY(id,N'IsProcedure') = 1) SELECT 1 ELSE SELECT 0";
            SqlParameter[] prams = new SqlParameter[] { MakeInParam("@procName", SqlDbType.NVarChar, 0, procName) };
            return MesaUtilsBase.ParseBoolean(this.ExecuteScalar(sQuery, prams), false);
        }

        /// <summary>
        /// Returns a value using an SQL SELECT.
        /// </summary>
        /// <param name="sqlCommand">SQL command to run.  Can just be the name of a function as well.</param>
        /// <returns>Object from database.</returns>
        public object ExecuteScalar(string sqlCommand)
        {
            return this.ExecuteScalar(sqlCommand, null);
        }

        /// <summary>
        /// Returns a value using an SQL SELECT.
        /// </summary>
        /// <param name="sqlCommand">SQL Command to run.  Can be a function.</param>
        /// <param name="prams">SqlParameters to give to the procedure being run.</param>
        /// <returns>Object from database.</returns>
        public object ExecuteScalar(string sqlCommand, SqlParameter[] prams)
        {
            object oResult = DBNull.Value;

            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    SqlCommand oCmd = CreateCommand(sqlCommand, prams);
                    oCmd.CommandType = System.Data.CommandType.Text;
                    oResult = oCmd.ExecuteScalar();

                    this.Close();
                }
            }

            return oResult;
        }

        /// <summary>
        /// Returns a value using an SQL procedure that takes no parameters.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <returns>Object from database.</returns>
        public object ExecuteScalarProc(string procName)
        {
            return this.ExecuteScalarProc(procName, null);
        }

        /// <summary>
        /// Returns a value using an SQL procedure.
        /// </summary>
        /// <param name="procName">Name of the procedure to run.</param>
        /// <param name="prams">SqlParameters to give to the procedure being run.</param>
        /// <returns>Object from database.</returns>
        public object ExecuteScalarProc(string procName, SqlParameter[] prams)
        {
            object oResult = null;

            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    if (this.ConnectionString.Length > 0)
                    {
                        SqlCommand cmd = this.CreateCommand(procName, prams);
                        oResult = cmd.ExecuteScalar();
                    }

                    this.Close();
                }
            }

            return oResult;
        }

        /// <summary>
        /// Updates the given data adapter to a dataset and table specified using the stored SQL connection in the object.
        /// </summary>
        /// <param name="oDA">Data adapter that was being used to store values to update.</param>
        /// <param name="dsUpdate">Dataset that will update the data adapter with a new connection.</param>
        /// <param name="tableToUpdate">Name of the table that will be updated with the adapter.</param>
        public void UpdateData(ref SqlDataAdapter oDA, DataSet dsUpdate, string tableToUpdate)
        {
            lock (lockThis)
            {
                if (oDA != null)
                {
                    if (dsUpdate != null)
                    {
                        if (tableToUpdate.Length > 0)
                        {
                            if (this.VerifyConnection())
                            {
                                oDA.UpdateCommand.Connection = this.con;
                                oDA.Update(dsUpdate, tableToUpdate);
                                this.Close();
                            }
                        }
                    }
                }
            }
        }

        #endregion Run Stored Procedure Commands

        #region Run SQL Queries

        /// <summary>
        /// Runs simple SQL.
        /// </summary>
        /// <param name="workScript">Name of the SQL query to run.</param>
        public void RunWork(string workScript)
        {
            this.RunWork(workScript, 90);
        }

        /// <summary>
        /// Runs simple SQL.
        /// </summary>
        /// <param name="workScript">Name of the SQL query to run.</param>
        /// <param name="timeOutTime">Custom time for a query timeout.</param>
        public void RunWork(string workScript, int timeOutTime)
        {
            this.RunWork(workScript, timeOutTime, null);
        }

        /// <summary>
        /// Runs simple SQL.
        /// </summary>
        /// <param name="workScript">SQL query to run.</param>
        /// <param name="parameters">SQL parameters to apply when running the script.</param>
        public void RunWork(string workScript, SqlParameter[] parameters)
        {
            // -1 falls through to the no-timeout branch below.
            this.RunWork(workScript, -1, parameters);
        }

        /// <summary>
        /// Runs simple SQL.
        /// </summary>
        /// <param name="workScript">Name of the SQL query to run.</param>
        /// <param name="timeOutTime">Custom time for a query timeout.</param>
        /// <param name="parameters">SQL parameters to apply when running the script.</param>
        public void RunWork(string workScript, int timeOutTime, params SqlParameter[] parameters)
        {
            lock (lockThis)
            {
                if (workScript.Length > 0)
                {
                    if (this.VerifyConnection())
                    {
                        SqlCommand cmd = new SqlCommand(workScript, this.con);
                        SetCommandParameters(parameters, ref cmd);

                        // Zero or a negative number both mean no timeout.
                        if (timeOutTime > 0)
                        {
                            cmd.CommandTimeout = timeOutTime;
                        }
                        else
                        {
                            cmd.CommandTimeout = 0;
                        }

                        cmd.ExecuteNonQuery();
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs simple SQL and gives results as a reader.
        /// </summary>
        /// <param name="sqlQuery">Name of the SQL query to run.</param>
        /// <returns>A SQL Data Reader. Caller must close the reader.</returns>
        public SqlDataReader RunSqlQueryReader(string sqlQuery)
        {
            return this.RunSqlQueryReader(sqlQuery, null);
        }

        /// <summary>
        /// Runs simple SQL and gives results as a reader.
        /// </summary>
        /// <param name="sqlQuery">Name of the SQL query to run.</param>
        /// <param name="parms">Paramater list to give as SQL Parameters.</param>
        /// <returns>A SQL Data Reader. Caller must close the reader.</returns>
        public SqlDataReader RunSqlQueryReader(string sqlQuery, SqlParameter[] parms)
        {
            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    SqlCommand cmd = new SqlCommand(sqlQuery, this.con);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandTimeout = 0;
                    this.SetCommandParameters(parms, ref cmd);
                    // Closing the reader closes this instance's shared connection.
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }

                return null;
            }
        }

        /// <summary>
        /// Fills a dataset using an SQL select statement.
        /// </summary>
        /// <param name="sqlQuery">SQL query to run to fill the dataset.</param>
        /// <param name="dataset">Dataset to fill with query data.</param>
        /// <param name="srcTable">Name of the Table to assign the returned information.</param>
        public void RunSqlQuery(string sqlQuery, ref DataSet dataset, string srcTable)
        {
            this.RunSqlQuery(sqlQuery, ref dataset, srcTable, null);
        }

        /// <summary>
        /// Fills a dataset using an SQL select statement.
        /// </summary>
        /// <param name="sqlQuery">SQL query to run to fill the dataset.</param>
        /// <param name="dsResults">Dataset to fill with query data.</param>
        /// <param name="srcTable">Name of the Table to assign the returned information.</param>
        /// <param name="prams">Parameters for the SQL query.</param>
        public void RunSqlQuery(string sqlQuery, ref DataSet dsResults, string srcTable, SqlParameter[] prams)
        {
            this.RunSqlQuery(sqlQuery, ref dsResults, srcTable, prams, true);
        }

        /// <summary>
        /// Fills a dataset using an SQL select statement.
        /// </summary>
        /// <param name="sqlQuery">SQL query to run to fill the dataset.</param>
        /// <param name="dsResults">Dataset to fill with query data.</param>
        /// <param name="srcTable">Name of the Table to assign the returned information.</param>
        /// <param name="prams">Parameters for the SQL query.</param>
        /// <param name="acceptChangesDuringFill">The value to pass for SqlDataAdapter.AcceptChangesDuringFill</param>
        public void RunSqlQuery(string sqlQuery, ref DataSet dsResults, string srcTable, SqlParameter[] prams, bool acceptChangesDuringFill)
        {
            lock (lockThis)
            {
                if (this.VerifyConnection())
                {
                    string connectionString = this.ConnectionString;
                    if (connectionString.Length > 0)
                    {
                        if (dsResults == null)
                        {
                            dsResults = new DataSet();
                        }

                        SqlCommand cmd = new SqlCommand(sqlQuery, this.con);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandTimeout = 0;
                        this.SetCommandParameters(prams, ref cmd);

                        var sqlDa = new SqlDataAdapter(sqlQuery, connectionString);
                        sqlDa.SelectCommand = cmd;
                        sqlDa.AcceptChangesDuringFill = acceptChangesDuringFill;
                        // A null srcTable throws from Fill, unlike the procedure overload, which
                        // falls back to default names.
                        sqlDa.Fill(dsResults, srcTable);

                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs a script file using the connection provided.
        /// </summary>
        /// <param name="filePath"> Script File complete path.</param>
        public void RunScriptFile(string filePath)
        {
            this.RunScriptFile(filePath, string.Empty);
        }

        /// <summary>
        /// Runs a script file using the connection provided.
        /// </summary>
        /// <param name="filePath"> Script File complete path.</param>
        /// <param name="databaseName">The name of the database.</param>
        public void RunScriptFile(string filePath, string databaseName)
        {
            lock (lockThis)
            {
                string stringContent = MesaUtilsBase.ReadTextFile(filePath);

                if (!string.IsNullOrEmpty(stringContent))
                {
                    stringContent = stringContent.Trim();

                    using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
                    {
                        sqlConnection.Open();

                        // Batches are split on lines holding only GO, as SQL Server tools do; GO
                        // is not T-SQL and would fail if sent. A GO with a count or a comment on
                        // the same line does not split.
                        string[] allSqlScripts = Regex.Split(stringContent, @"^\s*GO\s*$", RegexOptions.Multiline);

                        SqlCommand sqlCMD = new SqlCommand();
                        sqlCMD.Connection = sqlConnection;

                        if (!string.IsNullOrEmpty(databaseName))
                        {
                            // Brackets in the name are doubled so the name cannot close the quoted
                            // identifier early.
                            sqlCMD.CommandText = $"USE [{databaseName.Replace("]", "]]")}]";
                            sqlCMD.ExecuteNonQuery();
                        }

                        // Kept outside the loop so the failing batch text can go into the
                        // exception.
                        var script = string.Empty;
                        try
                        {
                            for (int i = 0; i < allSqlScripts.Length; i++)
                            {
                                script = allSqlScripts[i];

                                // Empty pieces come from leading or consecutive GO lines. A piece
                                // of only whitespace is skipped as well.
                                if (!string.IsNullOrWhiteSpace(script))
                                {
                                    sqlCMD.CommandText = script.Trim();
                                    sqlCMD.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Exception sqlScriptException = new Exception($"Error executing script file.  Statement being executed:{Environment.NewLine}{script}", ex);
                            throw sqlScriptException;
                        }
                    }
                }
            }
        }

        #endregion Run SQL Queries

        #endregion Allowable Functions
    }
}
