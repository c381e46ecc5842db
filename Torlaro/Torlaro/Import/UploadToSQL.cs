/*
 * Loads an uploaded import file into SQL Server and reports progress and cancellation through the
 * server's process status for that import id. A CSV file is checked, described to the Jet text
 * driver through a schema.ini file, and bulk-copied into a freshly created ImportTable. A dBase or
 * groups file gets a table built from its own column types and is then bulk-copied the same way.
 * An ACT! backup is unzipped and restored as its own database, and the logged-in user's SQL login
 * is added to it as db_owner. Progress percentages come from a step counter that each status call
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using MesaUtilities;

namespace Torlaro.Import
{
	internal class UploadToSql
	{
		/// <summary>
		/// Shared destination table for CSV, dBase and groups loads; each load drops and recreates
		/// it, so only the latest import's rows remain.
		/// </summary>
		public const string CSVIMPORTTABLE = "ImportTable";
		public const string Act7PrepFile = "Act7Prep.sql";
		public const string ActFinalizeFile = "ActFinalize.sql";
		/// <summary>
		/// numSteps is the expected number of status calls for the current path; stepsCompleted
		/// counts the calls made so far, and together they give the reported percentage.
		/// </summary>
		private int numSteps;
		private int stepsCompleted;
		private Torlaro.TorlaroServerData serverData;
		private Torlaro.LoggedInUser loggedInUser;

		internal Torlaro.TorlaroServerData ServerData { get => serverData; set => serverData = value; }
		internal Torlaro.LoggedInUser LoggedInUser { get => loggedInUser; set => loggedInUser = value; }

		#region Constructor
		internal UploadToSql(Torlaro.TorlaroServerData serverData, Torlaro.LoggedInUser loggedInUser)
		{
			this.serverData = serverData;
			this.loggedInUser = loggedInUser;
		}
		#endregion

		/// <summary>
		/// Returns null when a CSV import is cancelled, results carrying ColumnErrors when CSV
		/// validation fails, and results with DatabaseName set for a backup restore (empty if that
		/// restore was cancelled).
		/// </summary>
		public Mesa.ImportUploadResults Upload(Guid importFileId, UploadFileType typeOfImport, string userName, string password)
		{
			var results = new Mesa.ImportUploadResults();
			var filePath = this.serverData.GetUploadFileNameAndPath(importFileId, typeOfImport);
			if (typeOfImport == UploadFileType.Csv)
			{
				// Four steps give 0, 25, 50 and 75 percent for the four stage messages, and the
				// final success call reaches 100.
				this.numSteps = 4;
				var fileName = Path.GetFileName(filePath);
				var directory = Path.GetDirectoryName(filePath);
				if (this.ReportProgress(importFileId, "Validating CSV File"))
				{
					return null;
				}

				List<Mesa.ImportColumnError> colErrors;
				// The validated field list drives both schema.ini and the server table, so their
				// columns line up by position.
				results.FieldList = ImportValidation.ValidateCsvColumns(filePath, out colErrors);
				if (colErrors != null && colErrors.Count > 0)
				{
					results.ColumnErrors = colErrors;
					// A failed validation jumps straight to 100 percent so the status shows as
					// finished with an error message.
					this.ReportProgress(importFileId, 100, "Invalid CSV file provided.");
					return results;
				}

				if (this.ReportProgress(importFileId, "Creating Schema.ini File"))
				{
					return null;
				}

				// schema.ini must exist before Jet opens the CSV, or the driver would guess column
				// names and types itself.
				this.CreateSchemaFile(results.FieldList, directory, fileName, true);

				if (this.ReportProgress(importFileId, "Creating Table on Server"))
				{
					return null;
				}

				this.CreateTableOnServer(results.FieldList, UploadToSql.CSVIMPORTTABLE);

				if (this.ReportProgress(importFileId, "Uploading to SQL"))
				{
					return null;
				}

				//Upload CSV to Server using JET
				this.LoadFromDataReader(directory, fileName, UploadToSql.CSVIMPORTTABLE);
				// This fifth call computes 4/4 and reports 100 percent.
				this.ReportProgress(importFileId, "File Uploaded Successfully");
			}
			else if (typeOfImport == UploadFileType.Backup)
			{
				results.DatabaseName = this.RestoreBackupFile(importFileId, filePath, userName, password);
			}
			else if (typeOfImport == UploadFileType.Dbf || typeOfImport == UploadFileType.Groups)
			{
				// No progress is reported on this path, and missing files or load errors are dealt
				// with inside the loader.
				this.LoadFromDataReaderDbf(filePath, UploadToSql.CSVIMPORTTABLE);
			}

			return results;
		}

		//CONVENTIONS:
		//-true if cancelled, false otherwise (if cancel requested, don't continue)
		#region Status
		bool ReportProgress(Guid importFileId, string msg)
		{
			// Percentage is taken before the counter advances, so the first call of a run reports
			// 0; with 5 steps the calls report 0, 20, 40, 60, 80, 100.
			var total = (double)this.numSteps;
			var complete = (double)this.stepsCompleted;
			this.stepsCompleted++;

			// Extra calls beyond numSteps, such as those on a cancel path, are capped at 100
			// percent.
			if (complete > total)
				complete = total;
			var percentComplete = 0.0;
			if (total > 0)
				percentComplete = (complete / total) * 100;
			// Midpoint values round up, e.g. 62.5 becomes 63.
			var actualCompleted = (int)Math.Round(percentComplete, MidpointRounding.AwayFromZero);

			return this.ReportProgress(importFileId, actualCompleted, msg);
		}

		bool ReportProgress(Guid importFileId, int percentComplete, string msg)
		{
			// Each status write is followed by a cancellation check, so every progress call
			// doubles as a cancel point; true means stop.
			Torlaro.TorlaroServerData.SetProcessStatus(this.loggedInUser, importFileId, percentComplete, msg);
			return this.CheckIfCancelled(importFileId);
		}

		bool CheckIfCancelled(Guid importFileId)
		{
			return this.serverData.ProcessHasBeenCancelled(this.loggedInUser, importFileId);
		}
		#endregion

		/// <summary>
		/// Doubling a closing bracket keeps a field name inside its [ ] delimiters, e.g. a]b
		/// becomes [a]]b].
		/// </summary>
		private static string EscapeSqlIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Doubling single quotes keeps a path inside its quoted literal, e.g. O'Hare becomes
		/// O''Hare.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Reduces field expressions to their names and writes schema.ini through the static
		/// overload.
		/// </summary>
		private void CreateSchemaFile(List<Mesa.FieldExpression> fieldList, string directory, string csvFileName, bool header)
		{
			var list = new List<string>(fieldList.Count);
			for (var i = 0; i < fieldList.Count; i++)
			{
				list.Add(fieldList[i].Field);
			}
			CreateSchemaFile(list, directory, csvFileName, header);
		}

		private void CreateTableOnServer(List<Mesa.FieldExpression> fieldList, string tableName)
		{
			var sb = new StringBuilder();
			// The constraint name is derived from the table name, e.g. PK_ImportTable.
			var pk = string.Format("[PK_{0}]", tableName);
			// Any existing user table of the same name is dropped first, so repeated imports start
			// from an empty table.
			sb.AppendFormat("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[{0}]') ", tableName);
			sb.Append("AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
			sb.AppendFormat("DROP TABLE [{0}] ", tableName);
			sb.AppendFormat("CREATE TABLE [{0}] ( ", tableName);
			for (var i = 0; i < fieldList.Count; i++)
			{
				// Every CSV column is created as nvarchar(max), matching the Memo type declared in
				// schema.ini.
				sb.AppendFormat("[{0}] nvarchar(max), ", EscapeSqlIdentifier(fieldList[i].Field));
			}

			// recordid comes after the data columns, so SqlBulkCopy's default ordinal mapping
			// fills the data columns, and the server generates recordid values.
			sb.Append("recordid INT IDENTITY(1,1) NOT NULL, ");
			sb.AppendFormat("CONSTRAINT {0} PRIMARY KEY CLUSTERED ", pk);
			sb.AppendFormat("( [recordid] ASC ) ON [PRIMARY] ");
			sb.AppendFormat(") ON [PRIMARY] ");

			// The table is created through the logged-in user's own connection, the same one the
			// bulk copy writes to.
			this.loggedInUser.mesaDAL.RunWork(sb.ToString());
		}

		private void LoadFromDataReader(string directory, string csvFileName, string tableName)
		{
			// The Jet data source is the directory; each CSV file in it is addressed as a table by
			// its file name.
			var connectionString = UploadToSql.GetJetConnectionStringCsv(directory, true);

			var query = String.Format("SELECT * from [{0}]", csvFileName);

			using (var csvConnection = new OleDbConnection(connectionString))
			{
				csvConnection.Open();
				OleDbCommand command = new OleDbCommand(query, csvConnection);

				// The reader is good friends with the bulkcopy
				OleDbDataReader reader = command.ExecuteReader();
				// With no column mappings set, source columns map to destination columns by
				// ordinal; the 90-second timeout and 10,000-row batches bound each round trip.
				var bulkCopy = new SqlBulkCopy(this.loggedInUser.mesaDAL.ConnectionString);
				bulkCopy.BulkCopyTimeout = 90;
				bulkCopy.BatchSize = 10000;
				bulkCopy.DestinationTableName = tableName;
				bulkCopy.WriteToServer(reader);
				bulkCopy.Close();
			}
		}

		#region CSV Schema
		/// <summary>
		/// Returns the schema.ini path whether or not a file existed to delete.
		/// </summary>
		public static string DeleteSchemaFile(string directory)
		{
			var schemaFilePath = UploadToSql.GetSchemaFilePath(directory);
			if (File.Exists(schemaFilePath))
			{
				File.Delete(schemaFilePath);
			}
			return schemaFilePath;
		}

		/// <summary>
		/// Any previous schema.ini is removed first, since the driver reads only the one file per
		/// directory and this one should describe just this CSV.
		/// </summary>
		public static string CreateSchemaFile(List<string> fieldList, string directory, string csvFileName, bool hasHeaders)
		{
			var SchemaFilePath = UploadToSql.DeleteSchemaFile(directory);

			string colName;

			using (FileStream file = new FileStream(SchemaFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (StreamWriter sw = new StreamWriter(file))
				{
					// The section header must match the CSV file name exactly, or the driver
					// ignores these settings.
					sw.WriteLine("[" + csvFileName + "]");
					if (hasHeaders)
					{
						sw.WriteLine("ColNameHeader=True");
					}
					else
					{
						sw.WriteLine("ColNameHeader=False");
					}
					sw.WriteLine("Format=CSVDelimited");
					// Every column is declared explicitly as Memo, so values are read as long text
					// rather than typed from sampled rows.
					sw.WriteLine("MaxScanRows=1");
					for (var i = 0; i < fieldList.Count; i++)
					{
						colName = fieldList[i];
						// Column entries are numbered from 1, e.g. the first field Name is written
						// as Col1="Name" Memo.
						sw.WriteLine(String.Format("Col{0}=\"{1}\" Memo", i + 1, colName));
					}
				}
			}
			return SchemaFilePath;
		}

		public static string GetSchemaFilePath(string directory)
		{
			return Path.Combine(directory, "schema.ini");
		}

		#endregion

		/// <summary>
		/// Jet connection strings for .csv file
		/// </summary>
		/// <param name="directory"></param>
		/// <returns></returns>
		public static string GetJetConnectionStringCsv(string directory, bool hasColumnHeader)
		{
			// Maps the header flag to the HDR value Jet expects: Yes or No.
			var hasHeadersFlag = "No";
			if (hasColumnHeader)
			{
				hasHeadersFlag = "Yes";
			}
			return string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"Text;HDR={1};FMT=Delimited\"", directory, hasHeadersFlag);
		}

		#region Restore Backup File

		/// <summary>
		/// Unzip the .act file, restore it, then delete the temporary unzipped .act file
		/// </summary>
		///
		/// <param name="filePath"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		private string RestoreBackupFile(Guid importFileId, string filePath, string userName, string password)
		{
			// Five steps: extracting 0, dropping 20, restoring 40, granting 60, deleting 80, then
			// success 100.
			this.numSteps = 5;

			var directory = Path.GetDirectoryName(filePath);

			// Construct a unique restore DB name from the importFileId
			var restoreDatabaseName = Mesa.MappingObject.GetRestoreDbName(importFileId);

			// Cancelling before extraction returns an empty database name, so no restore is
			// attempted.
			if (this.ReportProgress(importFileId, "Extracting backup file"))
			{
				return string.Empty;
			}

			// Extract just the .act file to the same location (replacing the pre-zipped .act file)
			var fileName = ActExtractor.UnzipActBackupFile(filePath, directory);
			// If extraction yields no file, nothing is restored and the method throws at its end.
			if (File.Exists(fileName))
			{
				try
				{
					// Restore and drop work through a connection to master with the supplied
					// credentials, not through the logged-in user's connection.
					var sysAdminDal = this.serverData.ImportGetSysAdminDal("master", userName, password);
					// Data and log files are placed next to the backup and named after the restore
					// database, e.g. <dbname>.mdf and <dbname>.ldf.
					var mdfPath = Path.Combine(directory, restoreDatabaseName + ".mdf");
					var ldfPath = Path.Combine(directory, restoreDatabaseName + ".ldf");

					// On cancel the temporary file is deleted here and again in the finally block;
					// DeleteFile's existence check makes the second call harmless.
					if (this.ReportProgress(importFileId, "Dropping old database"))
					{
						this.ReportProgress(importFileId, "Deleting temporary backup file");
						this.DeleteFile(fileName);
						return string.Empty;
					}

					// A database left by an earlier import under the same id-based name is dropped
					// before restoring.
					this.serverData.DropDatabase(this.loggedInUser, restoreDatabaseName);

					var sb = new StringBuilder();
					sb.AppendFormat("RESTORE DATABASE [{0}] ", restoreDatabaseName);
					sb.AppendFormat("FROM DISK = '{0}' WITH ", EscapeSqlLiteral(fileName));
					// The backup's logical files ACT_Data and ACT_Log are relocated to the new
					// paths; other logical names would make the restore fail.
					sb.AppendFormat("MOVE 'ACT_Data' TO '{0}' ", EscapeSqlLiteral(mdfPath));
					sb.AppendFormat(", MOVE 'ACT_Log' TO '{0}' ", EscapeSqlLiteral(ldfPath));
					// REPLACE lets the restore overwrite any database that still has the target
					// name.
					sb.Append(",REPLACE ");

					if (this.ReportProgress(importFileId, "Restoring database"))
					{
						this.ReportProgress(importFileId, "Deleting temporary backup file");
						this.DeleteFile(fileName);
						return string.Empty;
					}

					try
					{
						// The restore gets a 600-second command timeout.
						sysAdminDal.RunWork(sb.ToString(), 600);
					}
					catch (Exception e)
					{
						// This error text is treated as a version mismatch between the backup and
						// the server.
						if (e.Message.Contains("Too many backup devices specified"))
						{
							Version sqlVersion = null;
							try
							{
								// Failure to read or parse ProductVersion leaves sqlVersion null,
								// and the message then omits the version.
								var productVersion = MesaUtilsBase.ParseString(serverData.GetServerProperty("ProductVersion"));
								if (String.IsNullOrEmpty(productVersion) == false)
								{
									sqlVersion = new Version(productVersion);
								}
							}
							catch
							{
								// Leave Null and continue
							}

							var backupVersion = String.Empty;
							// Only major versions 8, 9 and 10 get a name in the message; any other
							// version leaves backupVersion empty.
							if (sqlVersion != null)
							{
								////10.50.4000 = 2008 R2
								////10.0.x =2008
								////9.0.x = 2005 
								////8.0.x = 2000

								if (sqlVersion.Major == 10)
								{
									backupVersion = "SQL Server 2008";
								}
								if (sqlVersion.Major == 9)
								{
									backupVersion = "SQL Server 2005";
								}
								if (sqlVersion.Major == 8)
								{
									backupVersion = "SQL Server 2000";
								}
							}

							var originalException = e;
							var eBuilder = new StringBuilder();
							eBuilder.Append("The version of SQL that is installed on the server");
							if (!String.IsNullOrEmpty(backupVersion))
							{
								eBuilder.AppendFormat(" ({0})", backupVersion);
							}
							eBuilder.Append(" is not compatible with the version of ACT! you are trying to import.  You will need to upgrade to a more recent version before importing.");
							// The friendlier message wraps the original exception, so the server's
							// error text is kept as the inner exception.
							e = new Exception(eBuilder.ToString(), originalException);
						}
						else
						{
							var errorInfos = new string[]
							{
								"Insufficient rights to the Torlaro Import directory",
								"The database server is on a different machine from the Torlaro Server"
							};

							var errorMessage = string.Empty;
							// Where the database server runs decides which likely cause is shown:
							// directory rights for a local server, the machine split otherwise.
							if (this.serverData.DatabaseServerIsLocal())
							{
								errorMessage = errorInfos[0];
							}
							else
							{
								errorMessage = errorInfos[1];
							}
							throw new Exception(
								$"The ACT! database cannot be automatically restored to SQL Server.  It will need to be restored manually and the Advanced import option used.{Environment.NewLine}{Environment.NewLine}Details:  {errorMessage}",
								e);
						}
						// Reached only on the version-mismatch branch, since the other branch has
						// already thrown.
						throw e;
					}

					// Granting access also makes a progress call, which advances the step counter
					// to 60 percent.
					this.GrantDatabaseAccess(importFileId, userName, password);
					// A cancel here still runs the finally block, so the extracted file is
					// deleted.
					if (this.CheckIfCancelled(importFileId))
					{
						return string.Empty;
					}

					try
					{
						// Pooled connections are cleared after the restore; any failure here is
						// ignored.
						System.Data.SqlClient.SqlConnection.ClearAllPools();
					}
					catch
					{
						//not a big deal
					}
				}
				finally
				{
					// Runs on success, cancel and error alike, so the extracted .act file is
					// always removed once the restore starts.
					this.ReportProgress(importFileId, "Deleting temporary backup file");
					this.DeleteFile(fileName);
				}

				this.ReportProgress(importFileId, "File Uploaded Successfully");
				return restoreDatabaseName;
			}

			// Reached only when extraction produced no file on disk.
			throw new Exception("Unable to find the ACT! backup file in the ZIP archive");
		}

		// Deletes the unzipped .act file
		/// <summary>
		/// Wont throw if file does not exists
		/// </summary>
		/// <param name="filePath"></param>
		private void DeleteFile(string filePath)
		{
			// Checks existence first, so deleting a missing or already-deleted file is a no-op.
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
		}

		/// <summary>
		/// Add the database user
		/// </summary>
		/// <param name="importFileId"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		private void GrantDatabaseAccess(Guid importFileId, string userName, string password)
		{
			// Access is granted only when this progress call does not report a cancel.
			if (this.ReportProgress(importFileId, "Granting database access") == false)
			{
				var dbName = Mesa.MappingObject.GetRestoreDbName(importFileId);
				// Connects to the restored database itself, so the user is added there and not to
				// master.
				var sysAdminDal = this.serverData.ImportGetSysAdminDal(dbName, userName, password);
				if (sysAdminDal != null)
				{
					StringBuilder builder = new StringBuilder();
					// The existence check makes the grant repeatable without failing on a user
					// already in the database.
					builder.AppendFormat("IF NOT EXISTS (SELECT * from sysusers where name = @sqlLogin) ");
					builder.AppendFormat("BEGIN ");
					builder.AppendFormat("EXEC sp_grantdbaccess @sqlLogin ");
					builder.AppendFormat("EXEC sp_addrolemember N'db_owner', @sqlLogin ");
					builder.AppendFormat("END ");

					var sqlParms = new System.Data.SqlClient.SqlParameter[1];
					// The login is passed as a parameter and not built into the SQL text.
					sqlParms[0] = Mesa.MesaDAL.MakeInParam("@sqlLogin", System.Data.SqlDbType.NVarChar, 255, this.loggedInUser.SqlUserName);
					sysAdminDal.RunWork(builder.ToString(), 600, sqlParms);
				}
			}
		}
		#endregion

		/// <summary>
		/// Jet connection strings for .dbf file
		/// </summary>
		/// <param name="dbfDirectory"></param>
		/// <returns></returns>
		private string GetJetConnectionStringDbf(string dbfDirectory)
		{
			// The Jet dBASE IV source is the directory, and each .dbf file is a table named by its
			// file name.
			return string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=dBASE IV; ", dbfDirectory);
		}

		// Method to upload dBase file (e.g. 'Groups5.dbf') to remote SQL server
		private void LoadFromDataReaderDbf(string dbfPath, string tableName)
		{
			// A missing file leaves the table untouched and returns without error.
			if (File.Exists(dbfPath))
			{
				var sb = new StringBuilder();

				//dbfFileName = (Groups5.dbf || DataInterchange_fix.dbf)
				try
				{
					var pk = string.Format("[PK_{0}]", tableName);
					sb.AppendFormat("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[{0}]') ", tableName);
					sb.Append("AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
					sb.AppendFormat("DROP TABLE [{0}] ", tableName);
					sb.AppendFormat("CREATE TABLE [{0}] ( ", tableName);

					var dbfFileName = Path.GetFileName(dbfPath);
					var dbfDirectory = Path.GetDirectoryName(dbfPath);
					var connStringDbf = this.GetJetConnectionStringDbf(dbfDirectory);
					var querySql = String.Format("SELECT * from [{0}]", dbfFileName);
					var fieldName = string.Empty;
					var lowerFieldName = string.Empty;
					var counter = 0;
					// Names are compared in lower case and the map is seeded with recordid, so no
					// source column can collide with the identity column added later.
					var m_Dups = new Dictionary<string, int>();
					m_Dups.Add("recordid", 1);
					using (var dbfConn = new OleDbConnection(connStringDbf))
					{
						dbfConn.Open();
						OleDbCommand cmd = new OleDbCommand(querySql, dbfConn);
						OleDbDataReader reader = cmd.ExecuteReader();
						SqlDbType fieldType = SqlDbType.NVarChar;
						for (var i = 0; i < reader.FieldCount; i++)
						{
							fieldName = reader.GetName(i);
							lowerFieldName = fieldName.ToLower();
							counter = 1;
							// Example: columns Name, NAME, recordid become Name, NAME_2 and
							// recordid_2; each repeat increments the stored counter and appends it
							// until the lowered name is unused.
							while (m_Dups.ContainsKey(lowerFieldName) == true)
							{
								counter = m_Dups[lowerFieldName];
								counter++;
								m_Dups[lowerFieldName] = counter;
								fieldName = fieldName + "_" + counter.ToString();
								lowerFieldName = fieldName.ToLower();
							}

							m_Dups.Add(lowerFieldName, counter);

							sb.AppendFormat("[{0}] ", EscapeSqlIdentifier(fieldName));
							// Column types follow the source OLE types; text maps to
							// nvarchar(max), and any other SQL type is written by its enum name.
							fieldType = MesaUtils.SqlTypeFromOleType(reader.GetDataTypeName(i));
							if (fieldType == SqlDbType.NVarChar)
							{
								sb.Append("nvarchar(max), ");
							}
							else
							{
								sb.AppendFormat("{0}, ", fieldType);
							}
						}

						sb.Append("recordid INT IDENTITY(1,1) NOT NULL, ");
						sb.AppendFormat("CONSTRAINT {0} PRIMARY KEY CLUSTERED ", pk);
						sb.AppendFormat("( [recordid] ASC ) ON [PRIMARY] ");
						sb.AppendFormat(") ON [PRIMARY] ");

						// The table is created while the reader is still open, then the same
						// reader feeds the bulk copy, so columns line up by ordinal with recordid
						// last.
						this.loggedInUser.mesaDAL.RunWork(sb.ToString());

						// The reader is good friends with the bulkcopy
						var bulkCopy = new SqlBulkCopy(this.loggedInUser.mesaDAL.ConnectionString);
						bulkCopy.BulkCopyTimeout = 90;
						bulkCopy.DestinationTableName = tableName;
						bulkCopy.WriteToServer(reader);
						bulkCopy.Close();
					}
				}
				catch (Exception e)
				{
					// Any error during table creation or copy goes to the shared exception handler
					// instead of propagating to Upload.
					Mesa.CustomExceptionHandler.HandleException(e, true);
				}
			}
		}
	}
}
