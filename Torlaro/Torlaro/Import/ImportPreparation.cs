using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using MesaUtilities;

namespace Torlaro.Import
{
	/// <summary>
	/// Makes an uploaded import's data ready for mapping and lists its tables: an ACT! backup's
	/// restored database with the table definitions shipped with the server, or the CSV staging
	/// table that CSV, dBase and group uploads are loaded into.
	/// </summary>
	internal class ImportPreparation
	{
		private readonly Torlaro.TorlaroServerData serverData;
		private readonly Torlaro.LoggedInUser loggedInUser;

		internal ImportPreparation(Torlaro.TorlaroServerData serverData, Torlaro.LoggedInUser loggedInUser)
		{
			this.serverData = serverData;
			this.loggedInUser = loggedInUser;
			this.DatabaseName = string.Empty;
		}

		internal Guid ImportFileId { get; set; }
		internal UploadFileType TypeOfImport { get; set; }
		/// <summary>The database holding the import data; empty for the Torlaro database itself.</summary>
		internal string DatabaseName { get; set; }
		/// <summary>The import data's tables, filled by PrepareImportDatabase.</summary>
		internal Mesa.ImportTables TableList { get; private set; }

		internal void PrepareImportDatabase()
		{
			if (this.TypeOfImport == UploadFileType.ACT || this.TypeOfImport == UploadFileType.Backup)
			{
				this.PrepareActDatabase();
			}
			else
			{
				this.PrepareCsvTable();
			}

			if (this.TableList != null)
			{
				this.TableList.TypeOfImport = this.TypeOfImport;
			}
		}

		/// <summary>
		/// An uploaded file is loaded into the Torlaro database's CSV staging table: one main table,
		/// its rows numbered by recordid.
		/// </summary>
		private void PrepareCsvTable()
		{
			this.DatabaseName = string.Empty;

			Mesa.ImportDataTable table = new Mesa.ImportDataTable();
			table.Id = 0;
			table.TableName = UploadToSql.CSVIMPORTTABLE;
			table.NamePlural = "Records";
			table.PrimaryColumn = "recordid";
			table.PrimaryDataType = "int";

			this.TableList = new Mesa.ImportTables();
			this.TableList.DataTables.Add(table);
			this.TableList.MainTables.Add(table.Id);
		}

		/// <summary>
		/// An ACT! backup is restored to its own database. Its tables are described by the server's
		/// Act7Tables.xml; the first time, the server's Act7Prep.sql readies the database (the
		/// importer reads every table's rows by recordid).
		/// </summary>
		private void PrepareActDatabase()
		{
			if (string.IsNullOrEmpty(this.DatabaseName) && this.ImportFileId != Guid.Empty)
			{
				this.DatabaseName = Mesa.MappingObject.GetRestoreDbName(this.ImportFileId);
			}
			if (string.IsNullOrEmpty(this.DatabaseName))
			{
				throw new Mesa.ImportException("No restored ACT! database was given for the import.");
			}

			if (this.ReportProgress(0, "Reading the ACT! table definitions"))
			{
				return;
			}

			string definitionPath = GetServerFilePath(Mesa.ImportTables.ACT7TABLEFILE);
			if (!File.Exists(definitionPath))
			{
				throw new Mesa.ImportException(string.Format("The ACT! table definitions are missing on the server ({0}).", definitionPath));
			}

			Mesa.ImportTables tables;
			using (StreamReader reader = new StreamReader(definitionPath))
			{
				tables = (Mesa.ImportTables)new XmlSerializer(typeof(Mesa.ImportTables)).Deserialize(reader);
			}

			if (this.NeedsPreparation(tables))
			{
				if (this.ReportProgress(50, "Preparing the ACT! database"))
				{
					return;
				}
				this.RunScript(GetServerFilePath(UploadToSql.Act7PrepFile));
			}

			this.TableList = tables;
			this.ReportProgress(100, "Data prepared for import");
		}

		/// <summary>Whether a main table of the restored database still lacks its recordid column.</summary>
		private bool NeedsPreparation(Mesa.ImportTables tables)
		{
			List<Mesa.ImportDataTable> mainTables = tables.GetMainTables();
			if (mainTables == null || mainTables.Count == 0)
			{
				return false;
			}
			return !this.serverData.ColumnExists(this.loggedInUser, this.DatabaseName, mainTables[0].TableName, "recordid");
		}

		/// <summary>Runs a script of the server in the import database, batch by batch (batches end at GO lines).</summary>
		private void RunScript(string scriptPath)
		{
			if (!File.Exists(scriptPath))
			{
				throw new Mesa.ImportException(string.Format("The ACT! preparation script is missing on the server ({0}).", scriptPath));
			}

			Mesa.MesaDAL importDal = this.serverData.GetNewDalConnection(this.loggedInUser.mesaDAL, this.DatabaseName);
			string[] batches = Regex.Split(File.ReadAllText(scriptPath), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			foreach (string batch in batches)
			{
				if (batch.Trim().Length > 0)
				{
					importDal.RunWork(batch, 0);
				}
			}
		}

		private static string GetServerFilePath(string fileName)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
		}

		/// <summary>Reports the step under the import file's process; true when the user cancelled.</summary>
		private bool ReportProgress(int percentComplete, string status)
		{
			if (this.ImportFileId == Guid.Empty)
			{
				return false;
			}
			Torlaro.TorlaroServerData.SetProcessStatus(this.loggedInUser, this.ImportFileId, percentComplete, status);
			return this.serverData.ProcessHasBeenCancelled(this.loggedInUser, this.ImportFileId);
		}
	}
}
