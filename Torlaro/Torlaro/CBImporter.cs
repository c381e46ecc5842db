namespace Torlaro
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Data;
    using System.Text;
    using System.Web;

    using Mesa;
    using MesaUtilities;

    /// <summary>
    /// An external utility will create a mapping object (represented as an XML file) and pass this to the API.  This API will take in this 
    /// mapping object and import all of the data from the client's Database into Torlaro.  Individual stages of the import will be reported
    /// by implementing an interface
    /// </summary>
    internal partial class CBImporter : IDisposable
    {
        #region CONSTANTS
        /// <summary>
        /// Defines a constant that determines the number of records to import per batch
        /// </summary>
        private const int IMPORTBATCHSIZE = 5000;

        /// <summary>
        /// Name of the staging table used to process rich text fields
        /// </summary>
        private const string RICHTEXTSTAGINGTABLE = "RtfProcessor";

        /// <summary>
        /// Number of steps used to measure the percent copmlete (used to calculate the interval amount)
        /// </summary>
        private const int NUMBERSTEPS = 17;

        /// <summary>
        /// Used to determing which tables only allow one record to be linked to another
        /// </summary>
        private readonly int[] SINGLELINKTABLES = { (int)ObjectType.Calendar, (int)ObjectType.Group, (int)ObjectType.KnowledgeBase };
        #endregion
        
        #region MEMBER VARIABLES
        // Time out for long running transactions
        private int _importTimeOut = 240;

        // Has the import been cancelled
        private bool _canceled = false;

        // Name of the database where the import tables are being created
        private string _databaseName = string.Empty;

        // Description of the current stage of the import
        private string _statusText = string.Empty;

        // Server interface data
        private TorlaroServerData _serverData = null;

        // Logged in user object
        private LoggedInUser _loggedInUser = null;

        // Maps of the source tables to Torlaro
        private MappingObject _mappingObject = new MappingObject();

        // Calculated measure of the percent complete
        private double _percentComplete = 0.0;

        // Data Tables representing the data for the import source tables
        private ImportTables _importDataTables = new ImportTables();

        // Start time of the import
        private DateTime _startTime = DateTime.MinValue;

        // Specifies the source file for the import import file ID's
        private Guid _importFileId = Guid.Empty;

        // Used internally to determine when a rich text hander has been destroyed
        private bool _disposed = false;

        // List of the rich text fields
        private List<string> _richTextFields = new List<string>();

        // list of the date fields
        private List<string> _dateFields = new List<string>();

        // list of the yes/no fields
        private List<string> _yesnoFields = new List<string>();

        // list of the number fields
        private List<string> _numericFields = new List<string>();

        // ID of this particular import
        private Guid _importId = Guid.Empty;
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Constructor- initializes the class
        /// </summary>
        /// <param name="map"></param>
        /// <param name="importFileId"></param>
        /// <returns></returns>
        internal CBImporter(MappingObject map, Guid importFileId) : this(map, importFileId, string.Empty)
        {
        }

        /// <summary>
        /// Constructor- initializes the class
        /// </summary>
        /// <param name="map"></param>
        /// <param name="importFileId"></param>
        /// <param name="databaseName"></param>
        internal CBImporter(MappingObject map, Guid importFileId, string databaseName)
        {
            _mappingObject = map;
            _importFileId = importFileId;
            _databaseName = databaseName;
        }

        ~CBImporter()
        {
            this.Dispose(false);
        }
        #endregion
        
        #region EXPOSED PROPERTIES
        /// <summary>
        /// Gets the interval to use when reporting progress
        /// </summary>
        /// <returns></returns>
        public double Interval { get { return 100.0 / (double)NUMBERSTEPS; } }

        /// <summary>
        /// Gets/sets the database name where the import tables are being created
        /// </summary>
        public string DatabaseName { get { return _databaseName; } set { _databaseName = value; } }

        /// <summary>
        /// Gets the current status of the import
        /// </summary>
        public string StatusText { get { return _statusText; } set { _statusText = value; } }

        /// <summary>
        /// Gets whether the import has been cancelled
        /// </summary>
        public bool Canceled { get { return _canceled; } }

        /// <summary>
        /// Gets/Sets Server Data
        /// </summary>
        internal TorlaroServerData ServerData { get { return _serverData; } set { _serverData = value; } }


        /// <summary>
        /// Gets/Sets the Logged in User
        /// </summary>
        internal LoggedInUser LoggedInUser { get { return _loggedInUser; } set { _loggedInUser = value; } }

        /// <summary>
        /// Gets/sets the mapping file used in the import
        /// </summary>
        public MappingObject MappingObject { get { return _mappingObject; } set { _mappingObject = value; } }

        /// <summary>
        /// Gets/sets the import data tables
        /// </summary>
        /// <returns></returns>
        public ImportTables ImportDataTables
        {
            get { return _importDataTables; }
            set { if (value != null) { _importDataTables = value; } }
        }

        /// <summary>
        /// Gets a datatable containing all classes added during the import
        /// </summary>
        public DataTable ClassesAddedTable
        {
            // Return the constructed datatable
            get { return this.GetUpdatedClasses(); }
        }

        /// <summary>
        /// Gets a datatable containing all fields added during the import
        /// </summary>
        public DataTable FieldsAddedTable
        {
            // Return the constructed datatable
            get { return this.GetUpdatedFields(); }
        }

        /// <summary>
        /// Gets/sets the import ID used to identify import requests
        /// </summary>
        /// <returns></returns>
        public Guid ImportId { get { return _importId; } set { _importId = value; } }
        #endregion

        #region DISPOSAL
        /// <summary>
        /// Disposes this class
        /// </summary>
        public void Dispose()
        {
            // Dispose of the class
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region IMPORT ACTIONS
        /// <summary>
        /// Recieves an import map and creates a staging table in the database (if it does not already exist), 
        /// maps/validates the data in the data source to constructs which can be imported to torlaro and imports the data into a 
        /// set of import tables.
        /// </summary>
        public void RunImportPrepare()
        {
            // Make sure some data was provided
            if (_mappingObject == null)
            {
                throw new ArgumentNullException("No valid mapping file was provided");
            }

            // Generate the import id
            if (_importId == Guid.Empty)
            {
                _importId = Guid.NewGuid();
            }

            // Check for a timeout defined externally
            if (_serverData != null)
            {
                int timeOut = MesaUtilsBase.ParseInteger(_serverData.GetServerSetting("ImportTimeOut"), -1); 

                // If it is greater than 0 then use it
                if (timeOut >= 0)
                {
                    _importTimeOut = timeOut;
                }
            }

            // Prepare to run the import
            _startTime = DateTime.UtcNow;
            _canceled = false;
            this.StatusText = "Running...";

            // Run the import
            this.ImportPrepare();
        }

        /// <summary>
        /// Imports the data from the staging tables and inserts it into the live Torlaro tables
        /// NOTE: This should only be run AFTER a successful PrepareImport has taken place
        /// </summary>
        internal void RunImportCommit()
        {

            // Make sure some data was provided
            if (_mappingObject == null)
            {
                throw new ArgumentNullException("No valid mapping file was provided");
            }

            // Prepare to run the import
            _startTime = DateTime.UtcNow;
            _canceled = false;
            this.StatusText = "Running...";

            // Run the import
            this.ImportCommit();
        }
        #endregion

        #region CLEANUP/REVERT
        /// <summary>
        /// Performs internal clean-up on this class
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // we're not disposed yet, but we need to make sure we don't get hit on the finalizer thread and disposed again
                _disposed = true;
            }
        }
        #endregion
        
        #region PRIVATE METHODS
        /// <summary>
        /// Encapsualtes all of the steps in the import process
        /// </summary>
        private void ImportPrepare()
        {
            try
            {
                // Reset the percent complete
                _percentComplete = 0.0;

                // First make sure there are actually some data sources
                if (_mappingObject.ImportObjects.Count > 0)
                {
                    // Report progress
                    this.ReportProgress(1.0);

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }


                    // Create the required staging tables- if not already created
                    this.ManageAllImportTables(true);

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Process the data and store it in generic tables (based on link type => FK, 1:m and m:n) instead of specific Torlaro tables
                    this.ProcessMappingFile();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }


                    // Remove all invalid data referred to in the invalid data list
                    this.RemoveInvalidData();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Take data from the primary table and restructure them into the final import staging tables
                    this.PreProcessData();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Create the classes needed to import the data into torlaro
                    this.CreateClasses();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Create users
                    this.CreateUsers();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Insert any import only objects into the Objects table
                    this.CreateImportObjects();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Create any record related objects into the Objects table
                    this.CreateObjects();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Update the naming conventions to match the current objects
                    this.UpdateDefaultProperties();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Set the property and class associations for all properties in the import staging tables
                    this.SetFields();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Fill class and property defaults in
                    this.SetDefaultFields();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Set the user contact associations
                    this.SetUserContacts();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Link all object tables together
                    this.LinkAllObjects();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }


                    // Set the values for the lookup properties referred to have descriptions
                    this.SetLookups();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Manually delete some objects which would be orpans from the import
                    this.ClearOrphans();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // Update the security information
                    this.SetSecurity();

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    // remove invalid phone numbers   
                    this.CleanPhoneNumbers();

                    // Report progress
                    this.ReportProgress();
                }
                else
                {
                    // Report progress
                    this.ReportProgress("Cancelling:  Empty import mapping file");
                }
            }
            catch (Exception ex)
            {
                // Handler exception
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        
        /// <summary>
        /// Contains all required steps to commit data to the live Torlaro tables from the staging tables
        /// </summary>
        private void ImportCommit()
        {
            // Reset the percent complete
            _percentComplete = 0.0;

            if (_mappingObject.ImportObjects.Count > 0)
            {
                // Report progress
                this.ReportProgress(1.0);

                // Add all items in the import table to the import objects table
                this.AddToImportTable();

                //Commit the import, move the data from the staging tables into the live tables
                this.CommitImport();

                //clean up only Database Objects
                this.ReportProgress("Cleaning Up Import Tables");
                this.ManageAllImportTables(false);

                // Cleanup import database records
                this._serverData.Import_CheckForDelete(_loggedInUser, this._importFileId);

                // Report progress
                this.ReportProgress();
            }
            else
            {
                // Report progress
                this.ReportProgress("Cancelling:  Empty import mapping file");
            }

        }


        #endregion // PRIVATE METHODS

        #region HELPER METHODS

        /// <summary>
        /// Reports the progress associated with the current import operation and returns whether or not the import has been cancelled
        /// </summary>
        private bool ReportProgress()
        {
            // Make call
            return this.ReportProgress(0.0, string.Empty);
        }

        /// <summary>
        /// Reports the progress associated with the current import operation, sets the interval 
        /// and returns whether or not the import has been cancelled
        /// </summary>
        /// <param name="interval"></param>
        private bool ReportProgress(double interval)
        {
            // Make call
            return this.ReportProgress(interval, string.Empty);
        }

        /// <summary>
        /// Reports the progress associated with the current import operation, sets the status label appropriately
        /// and returns whether or not the import has been cancelled
        /// </summary>
        /// <param name="label"></param>
        private bool ReportProgress(string label)
        {
            // Make call
            return this.ReportProgress(0.0, label);
        }

        /// <summary>
        /// Reports the progress associated with the current import operation, sets the status label appropriately and the 
        /// percent complete appropriately and returns whether or not the import has been cancelled
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        private bool ReportProgress(double interval, string label)
        {
            // Increment the percent complete interval
            _percentComplete += interval;
            
            // Round off the percent to an integer
            int curPercent = (int)Math.Round(_percentComplete, MidpointRounding.AwayFromZero);

            // Report Progress to Database
            return this.WriteProgressToDb(curPercent, label);
        }

        /// <summary>
        /// Writes data back to the database
        /// </summary>
        /// <param name="curPercent"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private bool WriteProgressToDb(int curPercent, string status)
        {
            // Write status information
            TorlaroServerData.SetProcessStatus(_loggedInUser, _importFileId, curPercent, status);

            // Return whether the process has been cancelled
            return HasBeenCancelled();
        }

        /// <summary>
        /// Checks if the process has been Cancelled
        /// </summary>
        /// <returns></returns>
        private bool HasBeenCancelled()
        {
            if (!_canceled)
            {
                _canceled = _serverData.ProcessHasBeenCancelled(_loggedInUser, _importFileId);
            }
            return _canceled;
        }

        /// <summary>
        /// Manages all required import tables
        /// </summary>
        /// <param name="create"></param>
        private void ManageAllImportTables(bool create)
        {
            if (create)
            {
                // Report progress
                this.ReportProgress("Creating Import Tables");
            }

            this.ManageImportTable(ImportStagingTables.Attachments, create);
            this.ManageImportTable(ImportStagingTables.Calendar, create);
            this.ManageImportTable(ImportStagingTables.ContactAssn, create);
            this.ManageImportTable(ImportStagingTables.GroupMembers, create);
            this.ManageImportTable(ImportStagingTables.KnowledgeBase, create);
            this.ManageImportTable(ImportStagingTables.Prospect, create);
            this.ManageImportTable(ImportStagingTables.SecurityDefault, create);
            this.ManageImportTable(ImportStagingTables.SecurityContact, create);
            this.ManageImportTable(ImportStagingTables.Reports, create);
            this.ManageImportTable(ImportStagingTables.RelatedObject, create);
            this.ManageSpecialImportTables(create);
        }

        /// <summary>
        /// Creates one of the standard (ie. not stored in the mapping file)  import tables
        /// based on the import table dataset
        /// </summary>
        /// <param name="create"></param>
        private void ManageImportTable(ImportStagingTables stagingTable, bool create)
        {
            try
            {
                if (!this.HasBeenCancelled())
                {
                    // Get the temporary table name
                    string tableName = StagingTable.GetStagingTable(stagingTable);
                    // Get the default column list  
                    string baseTable = StagingTable.GetTorlaroTable(stagingTable);
                    // Get the default column list to be injected when the temporary table is created from the default table
                    string columns = StagingTable.GetCommaDelimitedColumns(stagingTable);

                    // Execute the common method
                    this.ManageImportTable(tableName, baseTable, columns, create);
                }

            }
            catch (Exception ex)
            {
                // Wrap the exception
                throw new ImportException(ex.Message);
            }
        }

        /// <summary>
        /// Common procedure to interface the differences between managing equivalent/mapping tables and import tables
        /// </summary>
        /// <param name="create"></param>
        private void ManageImportTable(string stagingTableName, string baseTable, string colList, bool create)
        {
            // Create the drop and create statement
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(" IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'{0}') ", stagingTableName);
            strSql.AppendFormat(" AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
            strSql.AppendFormat(" DROP TABLE {0}; ", stagingTableName);

            if (create)
            {
                bool useParent = !string.IsNullOrEmpty(colList);

                // They didn't specify columns so just do a select *
                if (!useParent)
                {
                    colList = "*";
                }

                // Create an empty table with the structure of the base table
                strSql.AppendFormat(" SELECT TOP 1 {0} INTO {1} ", colList, stagingTableName);
                strSql.AppendFormat(" FROM {0} ", baseTable);
                strSql.AppendFormat(" WHERE 1=0 ");

                // All columns were copied, so remove the id column if there is one
                if (!useParent)
                {
                    strSql.AppendFormat("IF EXISTS (SELECT * FROM syscolumns ");
                    strSql.AppendFormat("WHERE id=OBJECT_ID(N'{0}') ", stagingTableName);
                    strSql.AppendFormat("AND name='id') ");
                    strSql.AppendFormat(" ALTER TABLE {0} ", stagingTableName);
                    strSql.AppendFormat(" DROP COLUMN id ");
                }
            }

            // Execute the internal table create query
            this._loggedInUser.mesaDAL.RunWork(strSql.ToString(), _importTimeOut);
        }

        /// <summary>
        /// Manages the special set of tables which depend on the mapping file
        /// </summary>
        /// <param name="create"></param>
        private void ManageSpecialImportTables(bool create)
        {
            if (this._mappingObject != null)
            {
                int objType = -1;
                string tableName = string.Empty;
                string staging = string.Empty;
                Dictionary<int, bool> CreatedTable = new Dictionary<int, bool>();
                bool staging_created = false;

                // Loop through all object types
                foreach (ImportObjectNew importObj in this._mappingObject.ImportObjects)
                {
                    staging_created = false; //whether the staging table needed to create it                   

                    objType = importObj.ObjectType;

                    //Since 2 records can have the same Object Type which will cause the
                    //staging table to create twice, we have a little check here.
                    if (!(CreatedTable.ContainsKey(objType)))
                    {
                        // Defer to the Data Dictionary Interface to the get the appropriate table and column names
                        tableName = DataDictionary.ObjectGetTableName(this._loggedInUser.mesaDAL, objType);

                        // Only object types backed by a table get a staging table
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            // Make the call to get the appropriate staging table name
                            staging = StagingTable.GetStagingTable(tableName, true);

                            // Fill in the staging table
                            this.ManageImportTable(staging, tableName, string.Empty, create);
                            staging_created = true;
                        }

                        //insert this Object Type into the dictionary if it has succesfully been entered.
                        CreatedTable.Add(objType, staging_created);
                    }
                }
            }
        }

        /// <summary>
        /// Searches through the invalid data (which has been scraped from the SP 'updateOrphandTables' during the 
        /// PreProcessData phase), sets the values for the columns involved in each error to null prior to importing
        /// </summary>
        private void RemoveInvalidData()
        {
            // Calc the percent complete
            int preValProgress = (int)Math.Round(_percentComplete + Interval, MidpointRounding.AwayFromZero);

            // If there is some invalid data and the process has not been cancelled
            if (MappingObject.InvalidData != null && MappingObject.InvalidData.Count > 0 
                && !ReportProgress("Removing Invalid Data"))
            {
                string tableName = "ImportTable";
                string strSql = string.Format("SELECT COUNT(*) FROM {0} ", tableName);
                int everyRecord = MesaUtilities.MesaUtilsBase.ParseInteger(_loggedInUser.mesaDAL.ExecuteScalar(strSql), 0);
                {
                    // Loop through all invalid data
                    for (int i = 0; i < MappingObject.InvalidData.Count; i++)
                    {
                        ImportDataError invData = MappingObject.InvalidData[i];

                        // Run queries on real columns - drop the static fields
                        if (invData.StaticField == null)
                        {
                             // If the column has an invalid setting for every records, just update the whole table
                            if (invData.RecordIDs.Count == everyRecord)
                            {
                                strSql = string.Format("UPDATE [{0}] SET {1} = NULL ", tableName, MesaUtilsBase.QuoteName(invData.ColumnName));
                                if (this.HasBeenCancelled())
                                {
                                    // Abort- the user canceled the operation
                                    return;
                                }

                                // Execute the update
                                this.LoggedInUser.mesaDAL.RunWork(strSql);
                            }
                            // if it's not every record, loop through all IDs
                            else
                            {
                                // Loop through all invalid ID's
                                for (int rcdInd = 0; rcdInd >= 0 && rcdInd < invData.RecordIDs.Count; )
                                {
                                    // skip ahead as far as possible without breaking the range
                                    int lastIdInd = ImportDataError.GetLastIndexInRange(invData, rcdInd);

                                    // If there is only 1 record in the range just optimize and use an equality
                                    if (rcdInd == lastIdInd)
                                    {
                                        strSql = string.Format("UPDATE [{0}] SET {1} = NULL WHERE recordid = {2} ",
                                            tableName, MesaUtilsBase.QuoteName(invData.ColumnName), invData.RecordIDs[rcdInd]);
                                    }
                                    // Still in range so use the last index
                                    else
                                    {
                                        strSql = string.Format("UPDATE [{0}] SET {1} = NULL WHERE recordid >= {2} AND recordid <= {3} ",
                                            tableName, MesaUtilsBase.QuoteName(invData.ColumnName), invData.RecordIDs[rcdInd], invData.RecordIDs[lastIdInd]);
                                    }
                                    if (this.HasBeenCancelled())
                                    {
                                        // Abort- the user canceled the operation
                                        return;
                                    }

                                    // Execute the update
                                    this.LoggedInUser.mesaDAL.RunWork(strSql);

                                    // Jump ahead
                                    rcdInd = ++lastIdInd;
                                }
                            }
                        }
                    }
                }
            }

            // Report the write progress to the database
            _percentComplete = preValProgress;
            this.WriteProgressToDb(preValProgress, string.Empty);
        }

        /// <summary>
        /// Takes data from the primary table and restructures them into the final import staging tables
        /// </summary>
        private void PreProcessData()
        {
            try
            {
                // Check for import cancellation
                if (!this.ReportProgress("Preparing Import Tables"))
                {
                    // Loads all users into the staging table so can filter the source table
                    this.LoadUsers();

                    // Set the default site/home site/division in the appropriate staging table so that it can be used as a value for all objects
                    this.GetDefaultSettings();

                    // Dictionary representing all tables referenced in all imported objects and which columns to retrieve and how to name them
                    Dictionary<string, List<string>> tableColumns = new Dictionary<string, List<string>>();
                    // Collection of tables referenced in each import object
                    List<string> childTables = null;
                    // ImportObject representing the migration map for an object being imported
                    ImportObjectNew collObj = null;
                    // The table being iterated in association with a parent table
                    string childTable = string.Empty;
                    // The parent/primary table to all of the child tables
                    string parentTable = string.Empty;
                    // FieldMap representing a field being brought over in a migration object
                    FieldMap fieldMap = null;

                    // Loop through each of the import migration objects pulling each of the related tables for processing
                    for (int i = 0; i < _mappingObject.ImportObjects.Count; i++)
                    {
                        if (this.HasBeenCancelled())
                        {
                            // Abort- the user canceled the operation
                            return;
                        }

                        // Get the table name and standardize it's length
                        collObj = _mappingObject.ImportObjects[i];
                        parentTable = collObj.TableName.ToLower();

                        // See if the dictionary already has a record for the parent table that is being selected from
                        if (tableColumns.ContainsKey(parentTable))
                        {
                            // Get the current list of columns for this table 
                            childTables = tableColumns[parentTable];
                        }
                        else
                        {
                            // Create a new collection of columns
                            childTables = new List<string>();
                            // Add the list to the dictionary with the associated table name
                            tableColumns.Add(parentTable, childTables);
                        }

                        // Store the Table Name of the group by field
                        // If there is a group by field, add the link between the main table and the group by-
                        //  NOTE: not required because the group by field table MUST already exist in the property mappings
                        if (collObj.GroupByField != null)
                        {
                            childTable = collObj.GroupByField.TableName.ToLower();

                            //make sure there is an entry in all of the following cases
                            if ((!string.IsNullOrEmpty(childTable)) && (childTable != parentTable) && (!childTables.Contains(childTable)))
                            {
                                childTables.Add(childTable);
                            }

                            //make sure there is an entry in all of the following cases
                            //if the groupby has a parent table, add it to the childTables list
                            if (!string.IsNullOrEmpty(collObj.GroupByField.ParentTable))
                            {
                                childTable = collObj.GroupByField.ParentTable.ToLower();

                                if ((childTable != parentTable) && (!childTables.Contains(childTable)))
                                {
                                    childTables.Add(childTable);
                                }
                            }
                        }

                        // Loop through each of the mapped fields
                        for (int fieldIndex = collObj.FieldMappings.Count - 1; fieldIndex >= 0; fieldIndex--)
                        {
                            if (this.HasBeenCancelled())
                            {
                                // Abort- the user canceled the operation
                                return;
                            }

                            fieldMap = collObj.FieldMappings[fieldIndex];

                            // Make sure the source column to the field mapping exists
                            if (!this.ColumnExists(fieldMap))
                            {
                                // Remove from the user field collection
                                if (fieldMap.IsUserField)
                                {
                                    _mappingObject.UserFields.Remove(fieldMap);
                                }

                                // Remove from the collection of class fields
                                if (fieldMap.IsClass)
                                {
                                    _mappingObject.ClassFields.Remove(fieldMap);
                                }

                                // Remove from the collection of properties
                                if (fieldMap.IsProperty)
                                {
                                    collObj.PropertyMappings.Remove(fieldMap);
                                }

                                // Remove from the collection of required fields
                                collObj.RequiredFields.AndFields.Remove(fieldMap.SourceField);
                                collObj.RequiredFields.OrFields.Remove(fieldMap.SourceField);

                                // Remove from the object field mappings
                                collObj.FieldMappings.RemoveAt(fieldIndex);
                            }
                            else
                            {

                                if (!string.IsNullOrEmpty(fieldMap.SourceField.TableName))
                                {
                                    childTable = fieldMap.SourceField.TableName.ToLower();

                                    // Add the table name (if applicable)
                                    if ((childTable != parentTable) && !childTables.Contains(childTable))
                                    {
                                        childTables.Add(childTable);
                                    }
                                }

                                if (!string.IsNullOrEmpty(fieldMap.SourceField.ParentTable))
                                {
                                    childTable = fieldMap.SourceField.ParentTable.ToLower();

                                    // Add the parent table name (if applicable)
                                    if ((childTable != parentTable) && !childTables.Contains(childTable))
                                    {
                                        childTables.Add(childTable);
                                    }
                                }
                            }
                            // FALL THROUGH: Only add the data source to the collection of tables if the column
                            //  exists and is able to be brought into the column as is

                        }
                    }

                    // Get the total number of iterations
                    double totalLoops = tableColumns.Count;

                    // If the number of records is greater than 0
                    if (totalLoops > 0)
                    {
                        // Calc the incremental progress interval
                        double forLoopInterval = this.Interval / totalLoops;

                        // Go through each of the primary tables and build associated record sets
                        foreach (string primaryTable in tableColumns.Keys)
                        {
                            // Check for import cancellation
                            if (this.HasBeenCancelled())
                            {
                                // Abort- the user canceled the operation
                                return;
                            }

                            // Build one of the primary tables used in migration
                            this.BuildPrimaryTable(primaryTable, tableColumns[primaryTable]);

                            // Report progress
                            this.ReportProgress(forLoopInterval);
                        }
                    }
                    else
                    {
                        // All progress is complete
                        this.ReportProgress(this.Interval);
                    }
                }
            }
            catch (Exception ex)
            {
                // Handler exception
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Given a parent table and a list of child tables processes all combinations of the tables to produce a 
        /// single query to retrieve all of the values for all child objects that belong to a particular parent
        /// </summary>
        /// <param name="parentTable"></param>
        /// <param name="childTables"></param>
        private void BuildPrimaryTable(string parentTable, List<string> childTables)
        {
            // Verify required fields are available
            if (childTables != null && !string.IsNullOrEmpty(parentTable) && childTables.Count > 0)
            {
                // Get the import data table
                ImportDataTable parent = _importDataTables.FindByTableName(parentTable);

                if (parent != null)
                {
                    // Processes a list of import links for a particular parent table
                    string primaryColumn = parent.PrimaryColumn;
                    string primaryTable = MappingObject.GetPrimaryTable(parentTable);
                    ImportLink link = null;
                    List<ImportLink> linkedTables = new List<ImportLink>();

                    // Get all the links first so we don't have any potential conflicts in the columns that will be defined
                    for (int i = 0; i < childTables.Count; i++)
                    {
                        // Get the next link in the dataset
                        link = _importDataTables.GetLink(parentTable, childTables[i]);
                        if (link != null)
                        {
                            // Store the link for later processing
                            linkedTables.Add(link);
                        }
                    }

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    this.CreatePrimaryTable(linkedTables);

                    // Loop through and generate all queries needed for aggregating data
                    for (int i = 0; i < linkedTables.Count; i++)
                    {
                        // Check for import cancellation
                        if (this.HasBeenCancelled())
                        {
                            // Abort- the user canceled the operation
                            return;
                        }

                        this.UpdatePrimaryTable(linkedTables[i]);
                    }

                    // Check for import cancellation
                    if (this.HasBeenCancelled())
                    {
                        // Abort- the user canceled the operation
                        return;
                    }

                    this.ClearBlankPrimaries(linkedTables);
                }
            }
        }

        /// <summary>
        /// Given a list of tables to link, creates and populates the table according to the mapping info
        /// </summary>
        /// <param name="linkedTables">List of ImportLinks representing the possible dynamic data sources that may be linked</param>
        private void CreatePrimaryTable(List<ImportLink> linkedTables)
        {
            if (linkedTables != null && linkedTables.Count > 0)
            {
                ImportLink nextLink = null;
                ImportDataTable parent = linkedTables[0].ParentTable;
                string primaryTable = MappingObject.GetPrimaryTable(parent.TableName);
                string quotedTable = MesaUtilsBase.QuoteName(primaryTable);
                string colName = MesaUtilsBase.QuoteName(parent.PrimaryColumn);
                string dataType = MesaUtilsBase.QuoteName(parent.PrimaryDataType);
                StringBuilder columns = new StringBuilder();
                columns.AppendFormat("{0} {1} NULL ", colName, dataType);

                for (int i = 0; i < linkedTables.Count; i++)
                {
                    nextLink = linkedTables[i];
                    if (nextLink != null)
                    {
                        colName = MesaUtilsBase.QuoteName(nextLink.ChildColumn);
                        dataType = MesaUtilsBase.QuoteName(nextLink.ChildTable.PrimaryDataType);
                        columns.AppendFormat(", {0} {1} NULL ", colName, dataType);
                    }
                }

                // New DAL connection
                MesaDAL dal = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);

                // Check for import cancellation
                if (this.HasBeenCancelled())
                {
                    // Abort- the user canceled the operation
                    return;
                }

                // Delete the table
                StringBuilder builderDelete = new StringBuilder();
                builderDelete.AppendFormat("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE ");
                builderDelete.AppendFormat("id = OBJECT_ID(N'[dbo].{0}') ", quotedTable.Replace("'", "''"));
                builderDelete.AppendFormat("AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
                builderDelete.AppendFormat("DROP TABLE [dbo].{0} ", quotedTable);
                dal.RunWork(builderDelete.ToString());

                // Check for import cancellation
                if (this.HasBeenCancelled())
                {
                    // Abort- the user canceled the operation
                    return;
                }

                // Create the new table
                StringBuilder builderCreate = new StringBuilder();
                builderCreate.AppendFormat("CREATE TABLE [dbo].{0}( ", quotedTable);
                builderCreate.Append(columns);
                builderCreate.Append(" ) ON [PRIMARY] ");
                dal.RunWork(builderCreate.ToString());

                // Check for import cancellation
                if (this.HasBeenCancelled())
                {
                    // Abort- the user canceled the operation
                    return;
                }

                // Create the main query
                StringBuilder query = new StringBuilder();
                query.AppendFormat("INSERT INTO {0} ", quotedTable);
                query.AppendFormat("({0}) ", MesaUtilsBase.QuoteName(parent.PrimaryColumn));
                query.AppendFormat("SELECT {0} FROM {1} ", MesaUtilsBase.QuoteName(parent.PrimaryColumn), parent.GetTableName());
                dal.RunWork(query.ToString(), _importTimeOut);
            }

        }

        /// <summary>
        /// Given a particular link (between import tables) update the staging table associated with the parent table in the 
        /// link so that it contains all of the child table's information as well
        /// </summary>
        /// <param name="linkedTable"></param>
        private void UpdatePrimaryTable(ImportLink linkedTable)
        {
            if (linkedTable != null)
            {
                string primaryTable = MappingObject.GetPrimaryTable(linkedTable.ParentTable.TableName);

                // First update the primary link if needed
                if (linkedTable.PrimaryLinkParentToChild != null) // but make sure the secondary linking columns don't have the same name(s)
                {
                    this.UpdatePrimaryTable(primaryTable, linkedTable.PrimaryLinkParentToChild.PrimaryColumn1,
                                                            linkedTable.PrimaryLinkParentToChild.PrimaryColumn2,
                                                            linkedTable.PrimaryLinkParentToChild.TableName);
                }

                this.UpdatePrimaryTable(primaryTable, linkedTable.ParentColumn, linkedTable.ChildColumn, linkedTable.LinkingTable); // if it's a junction table
            }
        }

        /// <summary>
        /// Given the name of a primary table, the link needed to build it and the name of a child/subordinate table,
        /// update the primary table to include the child table's data
        /// </summary>
        /// <param name="primaryTable">The name of the primary/main table</param>
        /// <param name="parentColumn"></param>
        /// <param name="childColumn"></param>
        /// <param name="tableName"></param>
        private void UpdatePrimaryTable(string primaryTable, string parentColumn, string childColumn, string tableName)
        {
            if (!string.IsNullOrEmpty(primaryTable) && !string.IsNullOrEmpty(parentColumn)
                && !string.IsNullOrEmpty(childColumn) && !string.IsNullOrEmpty(tableName))
            {

                // Change this if the import table being given is mapped
                string importName = _importDataTables.GetTableName(tableName);

                if (string.IsNullOrEmpty(importName))
                {
                    importName = tableName;
                }

                string quotedChild = MesaUtilsBase.QuoteName(childColumn);
                string quotedParent = MesaUtilsBase.QuoteName(parentColumn);

                // Create the query
                StringBuilder query = new StringBuilder();
                query.AppendFormat("UPDATE T ");
                query.AppendFormat("SET T.{0} = S.{0} ", quotedChild);
                query.AppendFormat("FROM {0} T ", MesaUtilsBase.QuoteName(primaryTable));
                query.AppendFormat("INNER JOIN {0} S ON S.{1} = T.{1} ", importName, quotedParent);
                query.AppendFormat("WHERE T.{0} IS NULL AND S.{0} IS NOT NULL ", quotedChild);

                // Check for import cancellation
                if (this.HasBeenCancelled())
                {
                    // Abort- the user canceled the operation
                    return;
                }

                // Execute the query
                _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName).RunWork(query.ToString(), _importTimeOut);
            }
        }

        /// <summary>
        /// Given a list of tables to link, deletes all of the records from the primary table for which
        /// every linked column is null
        /// </summary>
        /// <param name="linkedTables"></param>
        private void ClearBlankPrimaries(List<ImportLink> linkedTables)
        {

            if (linkedTables != null && linkedTables.Count > 0)
            {
                // Create the delete query
                string table = MappingObject.GetPrimaryTable(linkedTables[0].ParentTable.TableName);
                string column = string.Empty;
                StringBuilder builder;

                // Generate the where statement
                StringBuilder whereBuilder = new StringBuilder();
                for (int i = 0; i < linkedTables.Count; i++)
                {
                    if (whereBuilder.Length > 0)
                    {
                        // Add operator
                        whereBuilder.Append(" AND ");
                    }

                    // Append the criteria
                    whereBuilder.AppendFormat(" {0} IS NULL ", MesaUtilsBase.QuoteName(linkedTables[i].ChildColumn));
                }

                builder = new StringBuilder();
                builder.AppendFormat("DELETE FROM {0} ", MesaUtilsBase.QuoteName(table));
                builder.AppendFormat("WHERE {0} ", whereBuilder);

                // Check for import cancellation
                if (this.HasBeenCancelled())
                {
                    // Abort- the user canceled the operation
                    return;
                }

                // Execute the child links
                _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName).RunWork(builder.ToString(), _importTimeOut);
            }
        }

        /// <summary>
        /// Retrieve the set of default setting ids/ and execute a stored procedure to populate the associated staging table
        /// based on the names specified during the preval
        /// </summary>
        private void GetDefaultSettings()
        {
            if (!this.HasBeenCancelled())
            {
                List<int> objTypes = _mappingObject.ObjectTypes;

                if (objTypes.Count > 0)
                {
                    // Get the table name for the import 
                    string tableName = StagingTable.GetStagingTable(ImportStagingTables.SecurityDefault);
                    // retrieve defauls based on a comma delimited list
                    StringBuilder builder = new StringBuilder();

                    // Create the list
                    for (int i = 0; i < objTypes.Count; i++)
                    {
                        if (builder.Length > 0)
                        {
                            builder.Append(",");
                        }
                        builder.Append(objTypes[i]);
                    }

                    if (!this.HasBeenCancelled())
                    {
                        // Sproc
                        _serverData.ImportLoadDefaultSettings(_loggedInUser, builder.ToString(), tableName);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the current user's to the staging table
        /// </summary>
        private void LoadUsers()
        {
            if (!this.HasBeenCancelled())
            {
                // Sproc that handles it
                _serverData.ImportLoadUsers(_loggedInUser);
            }
        }

        /// <summary>
        /// Generates all classes used in the mapping object
        /// </summary>
        private void CreateClasses()
        {
            // Check for import cancellation
            if (!this.ReportProgress("Creating New Classes"))
            {
                if (_mappingObject.ClassFields.Count > 0)
                {
                    // Calc the interval key loop
                    double forLoopInterval = this.Interval / _mappingObject.ClassFields.Count;
                    FieldMap nextField = null;
                    string tableName = string.Empty;
                    string colName = string.Empty;

                    // Go through each FieldMap in the collection
                    for (int i = 0; i < _mappingObject.ClassFields.Count; i++)
                    {
                        nextField = _mappingObject.ClassFields[i];
                        tableName = _importDataTables.GetTableName(_databaseName, nextField.SourceField.TableName);
                        colName = _importDataTables.GetColumnName(_databaseName, nextField.SourceField);

                        // Create the class interface call to create the class
                        _serverData.ImportCreateClasses(_loggedInUser, tableName, colName, nextField);

                        // Check for import cancellation and report progress
                        if (this.ReportProgress(forLoopInterval))
                        {
                            // Abort- the user canceled the operation
                            return;
                        }
                    }
                }
                else
                {
                    // Report
                    this.ReportProgress(this.Interval);
                }
            }
        }

        /// <summary>
        /// Creates all users defined in the import mapping file
        /// </summary>
        private void CreateUsers()
        {
            // Check for import cancellation
            if (!this.ReportProgress("Creating New User Information"))
            {

                double forLoopInterval = 0.0;

                // If we have a user table that contains recordids connected to the usernames from the properties set
                if (this._importDataTables.HasUserTable)
                {
                    // so we just need to use one pass to set the recordid from the staging table, based on the username property
                    forLoopInterval = this.Interval / 2.0;
                    // sql from ImportXMLContact, getting the joined info
                    this.CreateAllUsers(this._importDataTables.UserTable);
                    if (this.ReportProgress(forLoopInterval)) // check for cancel
                    {
                        return;
                    }
                }
                // create users based on the table and column from the property name
                else if (this._mappingObject.UserFields.Count > 0)
                {
                    // Calc the interval key loop
                    forLoopInterval = this.Interval / (this._mappingObject.UserFields.Count + 1);
                    FieldMap nextField = null;

                    // Go through each FieldMap in the collection and create the user if not already created
                    for (int i = 0; i < this._mappingObject.UserFields.Count; i++)
                    {
                        nextField = this._mappingObject.UserFields[i];
                        this.CreateUser(nextField);

                        // Check for import cancellation and report progress
                        if (this.ReportProgress(forLoopInterval))
                        {
                            // Abort- the user canceled the operation
                            return;
                        }
                    }
                }
                else
                {
                    // Report
                    this.ReportProgress(this.Interval);
                    return;
                }

                // Add all users to an object
                this.AddUsersToObjectsTable();
                this.ReportProgress(forLoopInterval);
            }
        }

        /// <summary>
        /// Given a field map associated with a user field, adds the user to the appropriate staging tables
        /// </summary>
        /// <param name="userField"></param>
        internal void CreateUser(FieldMap userField)
        {
            try
            {
                if (FieldMap.ValidSourceField(userField))
                {
                    string table = StagingTable.GetStagingTable(ImportStagingTables.SecurityContact);

                    // Determines if the groups should be imported in addition to the users
                    bool allowUsers = false;

                    // Always allow both for this field type
                    if (userField.FieldType == (int)DataType.User)
                    {
                        allowUsers = true;
                    }

                    // Create the query
                    StringBuilder strSql = new StringBuilder();
                    strSql.AppendFormat("IF OBJECT_ID('tempdb..#ImportUsers') IS NOT NULL ");
                    strSql.AppendFormat("DROP TABLE #ImportUsers ");
                    strSql.AppendFormat("CREATE TABLE #ImportUsers ( ");
                    strSql.AppendFormat("username nvarchar(255), ");
                    strSql.AppendFormat("contactname nvarchar(255), ");
                    strSql.AppendFormat("parsedcontact nvarchar(255), ");
                    strSql.AppendFormat("userid uniqueidentifier ) ");
                    strSql.AppendFormat(this.GetUserString(userField));
                    strSql.AppendFormat("UPDATE #ImportUsers ");
                    strSql.AppendFormat("SET contactname = dbo.fn_ParseName(username, 1) ");
                    strSql.AppendFormat("WHERE contactname IS NULL ");
                    strSql.AppendFormat("UPDATE #ImportUsers ");
                    strSql.AppendFormat("SET parsedcontact = dbo.fn_ParseName(contactname, 0) ");
                    strSql.AppendFormat("WHERE parsedcontact IS NULL ");
                    strSql.AppendFormat("UPDATE #ImportUsers ");
                    strSql.AppendFormat("SET userid = NEWID() ");
                    strSql.AppendFormat("WHERE userid IS NULL ");
                    strSql.AppendFormat("INSERT INTO {0} ", table);
                    strSql.AppendFormat("(username, contactname, parsedcontact, userid, type) ");
                    strSql.AppendFormat("SELECT U.username, U.contactname, U.parsedcontact, U.userid, 1 ");
                    strSql.AppendFormat("FROM #ImportUsers U ");
                    strSql.AppendFormat("LEFT OUTER JOIN {0} I ", table);
                    strSql.AppendFormat("ON (I.username = U.username) ");
                    strSql.AppendFormat("AND (@allowGroups = 1 OR I.type = 1) ");
                    strSql.AppendFormat("WHERE I.userid IS NULL ");
                    strSql.AppendFormat("DROP TABLE #ImportUsers ");

                    // Create parameters
                    SqlParameter[] parameters = new SqlParameter[2];
                    parameters[0] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, userField.SourceField.Field);
                    parameters[1] = MesaDAL.MakeInParam("@allowGroups", SqlDbType.Bit, 0, allowUsers);

                    // Execute
                    this._loggedInUser.mesaDAL.RunWork(strSql.ToString(), _importTimeOut, parameters);
                }
            }
            catch (Exception ex)
            {
                // Throw
                throw new ImportException(ex.Message, userField);
            }
        }

        /// <summary>
        /// Searches a properties table for users created in the current import and inserts them into the staging table
        /// </summary>
        /// <param name="importUserTable"></param>
        private void CreateAllUsers(ImportUserTable importUserTable)
        {
            try
            {
                // Only reference the properties refering to users from this import
                if (importUserTable != null)
                {
                    // Get the name of the staging table
                    string staging = StagingTable.GetStagingTable(ImportStagingTables.SecurityContact);
                    string propTable = importUserTable.GetTableName(_databaseName);

                    // Create the insert query
                    StringBuilder strSql = new StringBuilder();
                    strSql.AppendFormat("UPDATE T ");
                    strSql.AppendFormat("SET T.recordid = U.recordid ");
                    strSql.AppendFormat("FROM {0} T ", staging);
                    strSql.AppendFormat("INNER JOIN {0} U ", propTable);
                    strSql.AppendFormat("ON U.username = T.username COLLATE Latin1_General_CI_AS ");

                    strSql.AppendFormat("INSERT INTO {0} ", staging);
                    strSql.AppendFormat("(username, contactname, parsedcontact, recordid, userid, type) ");
                    strSql.AppendFormat("SELECT U.username, U.contactname, U.parsedcontact, U.recordid, NEWID(), 1 ");
                    strSql.AppendFormat("FROM {0} U ", propTable);
                    strSql.AppendFormat("WHERE NOT EXISTS ( ");
                    strSql.AppendFormat("SELECT T.userid FROM {0} T ", staging);
                    strSql.AppendFormat("WHERE T.username = U.username COLLATE Latin1_General_CI_AS ");
                    strSql.AppendFormat(") ");


                    // Execute
                    _loggedInUser.mesaDAL.RunWork(strSql.ToString(), _importTimeOut);
                }
            }
            catch (Exception ex)
            {
                // Throw
                throw new ImportException(ex.Message);
            }
        }

        #endregion

    }
} // END NAMESPACE
