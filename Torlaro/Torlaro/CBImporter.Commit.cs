using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using MesaUtilities;
namespace Torlaro
{
   internal partial class CBImporter : IDisposable
   {
      /// <summary>
      /// Assigns security to the set of temp records to be imported
      /// </summary>
      void SetSecurity()
      {
         // A true result from ReportProgress ends this step before any SQL runs.
         if (ReportProgress("Setting Security on Imported Items"))
            return;

         string securityTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Security);
         string itemTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Item);

         StringBuilder securityScript = new StringBuilder();

        //update for CBDO 29445; part of fix
        //add roleuserid to table dump
         securityScript.AppendFormat(" if not exists (select * from syscolumns where id=object_id('{0}') and name='roleuserid') ", securityTempTable);
         // The schema changes run as their own batch so that the column exists before the insert
         // script below, which names roleuserid, is compiled.
         securityScript.AppendFormat(" ALTER TABLE {0} ADD roleuserid uniqueidentifier NULL ", securityTempTable);
        //also adjust roleid column to be NULL
         securityScript.AppendFormat(" if exists (select * from syscolumns where id=object_id('{0}') and name='roleid') ", securityTempTable);
         // roleid has to accept NULL because the owner rows added below copy ownersqlid, which
         // stays NULL until CommitUsers resolves it from roleuserid.
         securityScript.AppendFormat(" ALTER TABLE {0} ALTER COLUMN roleid INT NULL ", securityTempTable);
         _loggedInUser.mesaDAL.RunWork(securityScript.ToString(), _importTimeOut);

         // The builder is reused, so it is emptied so the schema script does not run a second
         // time.
         securityScript.Length = 0;

        //1: apply any default values to the ownersqlid values that aren't in the 
        //import security temp table, by copying the DefaultSecurity records for each
        //matching record type to the staging table
         securityScript.AppendFormat("INSERT INTO {0} ", securityTempTable);
         // Default security is applied only to items with access 3, and rows whose role is already
         // the owner are skipped, since the owner gets its own row in step 2.
         securityScript.AppendFormat("(objectid, roleid, rolerights) ");
         securityScript.AppendFormat("SELECT O.objectid, D.roleid, D.rolerights ");
         securityScript.AppendFormat("FROM DefaultSecurity D ");
         securityScript.AppendFormat("INNER JOIN {0} O ", itemTempTable);
         securityScript.AppendFormat("ON O.type = D.objecttype ");
         securityScript.AppendFormat("WHERE D.sqlid = USER_ID() ");
         securityScript.AppendFormat("AND O.access = 3 ");   // 3 = default security
         securityScript.AppendFormat("AND D.roleid <> O.ownersqlid ");

        //2: now, add entries for items with specific rights assigned in the staging item table
        //owner gets all rights
        //using the user UID in the temp record, force the sql id to the user (assuming user id is valid)
         securityScript.AppendFormat("INSERT INTO {0} ", securityTempTable);
         // Every staged item gets an owner row, whatever its access value. roleuserid keeps the
         // owner's user id so that roleid can be filled in later if ownersqlid is still NULL here.
         securityScript.AppendFormat("(objectid, roleid, rolerights, roleuserid) ");
         securityScript.AppendFormat("SELECT O.objectid, O.ownersqlid, 85, O.ownerid ");
         securityScript.AppendFormat("FROM {0} O ", itemTempTable);

         securityScript.AppendFormat("INSERT INTO {0} ", securityTempTable);
         securityScript.AppendFormat("(objectid, roleid, rolerights) ");
         // Access 0 adds a role 0 row with the same rights value as the owner row.
         securityScript.AppendFormat("SELECT O.objectid, 0, 85 ");
         securityScript.AppendFormat("FROM {0} O ", itemTempTable);
         securityScript.AppendFormat("WHERE O.access = 0 ");

         securityScript.AppendFormat("INSERT INTO {0} ", securityTempTable);
         securityScript.AppendFormat("(objectid, roleid, rolerights) ");
         // Access 1 adds a role 0 row with rights value 1.
         securityScript.AppendFormat("SELECT O.objectid, 0, 1 ");
         securityScript.AppendFormat("FROM {0} O ", itemTempTable);
         securityScript.AppendFormat("WHERE O.access = 1 ");

        // security added - change the access of security items,
        // so they stay through the subsequent import
         securityScript.AppendFormat("UPDATE {0} ", itemTempTable);
         // This must come after the inserts, because it changes the access value that the inserts
         // above filter on.
         securityScript.AppendFormat("SET access = {0} ", ((int)Mesa.ImportObjectAccess.PrivateNoAssignedRights));
         securityScript.AppendFormat("WHERE type = {0} ", ((int)Mesa.ImportTypes.Security));

         // All of the inserts and the update run as one batch, in the order they were appended.
         _loggedInUser.mesaDAL.RunWork(securityScript.ToString(), _importTimeOut);

         ReportProgress(Interval);
      }
      // used when there is phone columns
      void CleanPhoneNumbers()
      {

         string phoneTableName;
         string phoneMobileColumn;

         // If the data dictionary has no table or column for the mobile field, the cleaning step
         // is skipped, but progress is still reported.
         Mesa.DataDictionary.ItemGetTableInformation(_loggedInUser.mesaDAL, (int)Mesa.TorlaroModules.Contact, (int)Mesa.ContactFields.Mobile, out phoneTableName, out phoneMobileColumn);

          if (!String.IsNullOrEmpty(phoneTableName) && !String.IsNullOrEmpty(phoneMobileColumn))
         {
            // The second lookup overwrites phoneTableName, so the staging table name has to be
            // taken from the first result here.
            String tempTableName = Mesa.StagingTable.GetStagingTable(phoneTableName, true);

            string phoneMobileCleanColumn;
            Mesa.DataDictionary.ItemGetTableInformation(_loggedInUser.mesaDAL, (int)Mesa.TorlaroModules.Contact, (int)Mesa.ContactFields.MobileCleaned, out phoneTableName, out phoneMobileCleanColumn);

            // Both columns must exist in the staging table. Otherwise no cleaning is done.
            if (_serverData.ColumnExists(this.LoggedInUser, string.Empty, tempTableName, phoneMobileColumn) && 
               _serverData.ColumnExists(this.LoggedInUser, string.Empty, tempTableName, phoneMobileCleanColumn))
               CleanPhoneNumbers(tempTableName, phoneMobileColumn, phoneMobileCleanColumn);
         }

         ReportProgress(Interval);
      }

      void CleanPhoneNumbers(string tableName, string phoneColumn, string cleanPhoneColumn)
      {
         if (ReportProgress("Cleaning phone number values"))
            return;

         StringBuilder updateScript = new StringBuilder();
         updateScript.AppendFormat(" UPDATE TOP ({0}) T ", IMPORTBATCHSIZE);
         // Every character outside A-Z, a-z and 0-9 is stripped out.
         updateScript.AppendFormat(" SET T.{0} = dbo.fn_RegExClear({1}, '[^A-Za-z0-9]') ", cleanPhoneColumn, phoneColumn);
         updateScript.AppendFormat(" FROM {0} T ", tableName);
         // DATALENGTH > 0 leaves out both NULL and empty values, so those rows keep a NULL clean
         // column.
         updateScript.AppendFormat(" WHERE DATALENGTH ({0}) > 0 ", phoneColumn);  //when there is no data, the clean column won't be updated
         // Only rows whose clean column is still NULL are picked. A row that has been cleaned
         // drops out of the next batch, and this is what moves the loop forward.
         updateScript.AppendFormat(" AND {0} IS NULL ", cleanPhoneColumn);
         updateScript.AppendFormat(" SELECT @@ROWCOUNT ");

         string sqlVal = updateScript.ToString();

         // A cancel is checked once, before the loop starts, and not between batches.
         if (HasBeenCancelled())
            return;

         int
            lastBatchRecords = 0;

         // IMPORT-571 Cleaning Phone Numbers was taking a looooong time. I changed it to
         // to update a batch size and loop until there are no more records to be update.
         do
         {
            // The script returns @@ROWCOUNT. The loop stops after the first batch that updates no
            // rows, and a result that is not a number is read as 0.
            lastBatchRecords = this.LoggedInUser.mesaDAL.ExecuteScalar(sqlVal).ParseInteger(0);
         } while (lastBatchRecords > 0);

      }

      /// <summary>
      /// Inserts a null import file import record into the table. - maybe used in upcoming feature.
      /// </summary>
      void AddToImportTable()
      {
         // This feature never quite made it in the product as a user initiated feature.
         // If importId is not set to default (empty value), AddToImportTable performs it
         // job and records who and when.
         if (_importId != Guid.Empty)
         {
             // This only runs when _importId has been set. The user id is always sent as NULL, and
             // the run date is in UTC.
             SqlParameter[] insertProc = new SqlParameter[4];

             insertProc[0] = Mesa.MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, _importId);
             insertProc[1] = Mesa.MesaDAL.MakeInParam("@importFileId", SqlDbType.UniqueIdentifier, 0, _importFileId);
             insertProc[2] = Mesa.MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
             insertProc[3] = Mesa.MesaDAL.MakeInParam("@rundate", SqlDbType.DateTime, 0, DateTime.UtcNow);

             _serverData.mesaDAL.RunProc("cb_Import_AddImport", insertProc);
         }
      }

      void CommitImport()
      {
         double commitSteps = 9.0;
         // With nine steps, each interval is 100 / 9, about 11.11. The eight interval reports
         // below add up to about 88.9.
         double commitInterval = 100.0 / commitSteps;

         ReportProgress("Committing Users");
         // Users are committed first, because this is where ownersqlid on items and roleid on
         // security rows are filled in before those tables are copied.
         CommitUsers(); 

         ReportProgress(commitInterval, "Committing Items");
         CommitImportTable(Mesa.ImportStagingTables.Item);

         ReportProgress(commitInterval, "Committing Fields");
         CommitImportTable(Mesa.ImportStagingTables.Fields);

         ReportProgress(commitInterval, "Committing Bulk Fields");
         CommitImportTable(Mesa.ImportStagingTables.BulkFields);

         ReportProgress(commitInterval, "Committing Item Links");
         CommitImportTable(Mesa.ImportStagingTables.Link);

        ReportProgress(commitInterval, "Committing Lookup Fields");
        CommitImportTable(Mesa.ImportStagingTables.LookupFields);

        ReportProgress(commitInterval, "Committing Calendar Items");
         // Calendar items come after Items, Fields and Links because the activity steps read the
         // item, field and link staging tables and join on ObjectXRef.
         CommitActivities();

         ReportProgress(commitInterval, "Committing Item Security");
         // Security is committed after users have filled in roleid, so it uses the resolved SQL
         // ids.
         CommitImportTable(Mesa.ImportStagingTables.Security);

         ReportProgress(commitInterval, "Committing Dependent Items");
         CommitSingleLinkTables();

         ReportProgress(commitInterval, "Import Data Committed to Server");
      }

      /// <summary>
      /// Commits the values from the staging table to the communication server
      /// </summary>
      /// <param name="tableType">A type in the Mesa.ImportStagingTables enumeration</param>
      void CommitImportTable(Mesa.ImportStagingTables tableType)
      {
         string sTableName = Mesa.StagingTable.GetTorlaroTable(tableType, true);
         string commaSeparatedColumns = Mesa.StagingTable.GetCommaDelimitedColumns(tableType);
         string stageTable = Mesa.StagingTable.GetStagingTable(tableType, true);
 
         StringBuilder insertScript = new StringBuilder();
         insertScript.AppendFormat("INSERT INTO {0} ", sTableName);
         insertScript.AppendFormat(" ({0}) ", commaSeparatedColumns);
         // The @min and @max placeholders are given values by CommitBatch for each batch.
         insertScript.AppendFormat("SELECT {0} FROM {1} I ", commaSeparatedColumns, stageTable);

         insertScript.AppendFormat("WHERE batchid >= @min AND batchid <= @max ");

         //CBO-91: new: for all tables that have a "null" filter, check the external table
         //to see if that value already exists in the database. If it does, then we need to 
         // update it, not add it.
         if (tableType == Mesa.ImportStagingTables.Link)
            insertScript.AppendFormat("  AND NOT EXISTS (SELECT objectid1 FROM {0} Ex WHERE Ex.objectid1 = I.objectid1 AND Ex.objectid2 = I.objectid2) ", sTableName);
         else if (tableType == Mesa.ImportStagingTables.LookupFields)
            insertScript.AppendFormat("  AND NOT EXISTS (SELECT objectid FROM {0} Ex WHERE Ex.itemtype = I.itemtype AND Ex.parentid = I.parentid) ", sTableName);
         else if (tableType == Mesa.ImportStagingTables.Fields || tableType == Mesa.ImportStagingTables.BulkFields)
            insertScript.AppendFormat("  AND NOT EXISTS (SELECT objectid FROM {0} Ex WHERE Ex.objectid = I.objectid AND Ex.type = I.type) ", sTableName);
         else if (tableType == Mesa.ImportStagingTables.Security)
            insertScript.AppendFormat("  AND NOT EXISTS (SELECT objectid FROM {0} Ex WHERE Ex.objectid = I.objectid AND Ex.roleid = I.roleid) ", sTableName);
         else
            insertScript.AppendFormat("  AND NOT EXISTS (SELECT objectid FROM {0} Ex WHERE Ex.objectid = I.objectid) ", sTableName);

         CommitBatch(insertScript.ToString(), stageTable);
      }

      /// <summary>
      /// Builds a SET clause that copies every staging column from alias I. For example, columns a
      /// and b give " SET  a = I.a ,  b = I.b ".
      /// </summary>
      string BuildCommitUpdateSetClause(Mesa.ImportStagingTables tableType)
      {
         string sTableName = Mesa.StagingTable.GetTorlaroTable(tableType, true);
         List<string> columnList = Mesa.StagingTable.GetColumnList(tableType);
         string stageTable = Mesa.StagingTable.GetStagingTable(tableType, true);

         StringBuilder setClause = new StringBuilder();
         setClause.AppendFormat(" SET ");

         bool
            bFirst = true;

         foreach (string c in columnList)
         {

            // A separator is added only between columns, never before the first one.
            if (!bFirst)
               setClause.AppendFormat(", ", c, stageTable);
            setClause.AppendFormat(" {0} = I.{0} ", c, stageTable);

            bFirst = false;
         }

         return setClause.ToString();
      }

      /// <summary>
      /// Sets a command to commit a certain number of records 
      /// to the Mesa primary table.
      /// </summary>
      /// <param name="batchWorkScript"></param>
      /// <param name="stagingTable"></param>
      void CommitBatch(string batchWorkScript, string stagingTable)
      {
         int
            iMin = 1,
            iMax = 0;

         StringBuilder sb = new StringBuilder();
         // The row count is read before batchid is added. The loop uses it to know when to stop.
         sb.AppendFormat("SELECT COUNT(*) FROM {0} ", stagingTable);

         int count = _loggedInUser.mesaDAL.ExecuteScalar(sb.ToString()).ParseInteger(0);

         sb.Length = 0;
         sb.AppendFormat("if not exists (select * from syscolumns where id=object_id('{0}') and name='batchid') ", stagingTable);
         // When batchid has to be added, the IDENTITY numbers the existing rows from iMin (1), so
         // the batch ranges cover the rows 1..count. A timeout of 0 is passed here and in each
         // batch below.
         sb.AppendFormat(" ALTER TABLE {0} ADD batchid int NOT NULL IDENTITY ({1}, 1) ", stagingTable, iMin);
         _loggedInUser.mesaDAL.RunWork(sb.ToString(), 0);

         // Commit the batches for the current type, 
         // at most 5000 at a time
         do
         {
            // Example: with a batch size of 5000 and a count of 12000, the ranges are 1-5000,
            // 5001-10000 and 10001-15000. The loop stops once iMax (15000) reaches the count.
            iMax = iMin + IMPORTBATCHSIZE - 1;

            // Execute the batch string already built for inserts/updates.
            SqlParameter[] parms = new SqlParameter[2];

            parms[0] = Mesa.MesaDAL.MakeInParam("@min", SqlDbType.Int, 0, iMin);
            parms[1] = Mesa.MesaDAL.MakeInParam("@max", SqlDbType.Int, 0, iMax);

            // The do/while runs the script at least once, even when the staging table is empty.
            _loggedInUser.mesaDAL.RunWork(batchWorkScript, 0, parms);

            iMin = iMax + 1;
         } while (iMax < count);
      }

      // Updated for support for Mesa.MesaDAL.MakeInParam calls.
      void CommitUsers()
      {
         string tempUserTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.CBUser);

         StringBuilder sqlWork = new StringBuilder();
        //the first section sets up users that could be listed in the consumer name/password
         
        DataSet dsUserList = null;


         // Rows that already have a sqlid are removed so that no login is created for them. This
         // first pass handles only users who already have a contact id.
         sqlWork.AppendFormat("DELETE FROM {0} WHERE sqlid IS NOT NULL ", tempUserTable);
         sqlWork.AppendFormat("SELECT userid, contactid FROM {0} WHERE contactid IS NOT NULL ", tempUserTable);

         _loggedInUser.mesaDAL.RunSqlQuery(sqlWork.ToString(), ref dsUserList, "UserList");

         // The first dataset has no parsedcontact column, so this pass never creates contact
         // records.
         CommitUsers(dsUserList);

         // the second section sets up users that we do not record a user:password for - secret users
         sqlWork.Length = 0;
         dsUserList = null;
         
         // The users from the first pass are removed from the staging table. The remaining users
         // are given a new contact id, so every contact created in the second pass has a key.
         sqlWork.AppendFormat("DELETE FROM {0} WHERE contactid IS NOT NULL ", tempUserTable);
         sqlWork.AppendFormat("UPDATE {0} SET contactid = NEWID() WHERE contactid IS NULL ", tempUserTable);
         sqlWork.AppendFormat("SELECT userid, contactid, parsedcontact FROM {0} ", tempUserTable);

        _loggedInUser.mesaDAL.RunSqlQuery(sqlWork.ToString(), ref dsUserList, "UserList");

        CommitUsers(dsUserList);
      }

    /// <summary>
    /// Commits the users specified in the dataset's table. the table
    /// must have the following columns: userid, contactid, and parsedcontact.
    /// </summary>
    /// <param name="dsUserList"></param>
    void CommitUsers(DataSet dsUserList)
    {
      // Nothing is done when the dataset has no table or the table has no rows.
      if (dsUserList.DSHasTableAndRowCount(0, 0))
      {
        StringBuilder
          sqlWork = new StringBuilder();

        string
          tempUserTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.CBUser),
          tempSecurityTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Security),
          itemTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Item);

        Guid
          userId = Guid.Empty,
          userContactId = Guid.Empty;

        int
          userSqlId = 0;

        DataTable
          userTable = dsUserList.Tables[0];

        // add a SQL login for each user, either via password or not
        for (int i = 0; i < userTable.Rows.Count; i++)
        {

          DataRow
            row = userTable.Rows[i];

          // IMPORT-265
          userId = row["userid"].ParseGuid();
          userContactId = row["contactid"].ParseGuid();

          SqlParameter[] parms = new SqlParameter[3];

          parms[0] = Mesa.MesaDAL.MakeInOutParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
          parms[1] = Mesa.MesaDAL.MakeInParam("@contactid", SqlDbType.UniqueIdentifier, 0, userContactId);
          parms[2] = Mesa.MesaDAL.MakeOutParam("@sqlid", SqlDbType.Int, 0);

          // @userid is passed as in/out, and @sqlid returns the SQL id of the new login.
          _serverData.mesaDAL.RunProc("cb_Users_CreateSqlLogin", parms);

          // If the output is not an integer, -1 is written to the staging row.
          userSqlId = parms[2].Value.ParseInteger(-1);

          sqlWork.Length = 0;
          // The staging user gets the new sqlid right away, because the set-based statements below
          // join on U.sqlid.
          sqlWork.AppendFormat("UPDATE {0} SET sqlid = {1} WHERE userid = '{2}' ", tempUserTable, userSqlId, userId);

          _loggedInUser.mesaDAL.RunWork(sqlWork.ToString(), _importTimeOut);
        };

        // Script 0020 file has already created a new guid for objecttype User to use as an ownerid for
        // any default records.
        sqlWork.Length = 0;

        string
          errorMsg = string.Empty;

        int
          itemDefType,
          itemType = 1,
          contactType = (int)Mesa.ImportTypes.Contact,
          accessRightsUser,
          rightsUser,
          accessRightsContact = -1,
          rightsContact,
          contactSubType;

        Guid
          itemOwnerId = Guid.Empty,
          contactOwnerId = Guid.Empty;

        // Converted to call new non-stored procedure to get record properties
        // for default owner and rights.
        _serverData.GetDefaultProperties(_loggedInUser, itemType, out itemDefType, out itemOwnerId, out accessRightsUser, out rightsUser, out errorMsg);
        // The two lookups assign their out values in a different order. The values are used below
        // just as they are assigned here.
        _serverData.GetDefaultProperties(_loggedInUser, contactType, out accessRightsContact, out contactOwnerId, out rightsContact, out contactSubType, out errorMsg);

        //switch the ownerSQLID to the sqlid of the user
        // removed switch of ID because Only in some cases the GUID are duplicated
        sqlWork.AppendFormat("UPDATE O ", itemTempTable);
        // Only items that have no owner SQL id yet are given one, taken from the staging user
        // whose userid matches ownerid.
        sqlWork.AppendFormat("SET O.ownersqlid = U.sqlid ", tempUserTable);
        sqlWork.AppendFormat("FROM {0} U ", tempUserTable);
        sqlWork.AppendFormat("INNER JOIN {0} O ", itemTempTable);
        sqlWork.AppendFormat("ON U.userid = O.ownerid ");
        sqlWork.AppendFormat("WHERE O.ownersqlid IS NULL ");

        //and the RoleSQLID of the user security item to the sqlid of the user
        // removed switch of ID because Only in some cases the GUID are duplicated
        sqlWork.AppendFormat("UPDATE S ", tempSecurityTable);
        // This fills the NULL roleid values left by SetSecurity, matching roleuserid to the user.
        sqlWork.AppendFormat("SET S.roleid = U.sqlid ", tempUserTable);
        sqlWork.AppendFormat("FROM {0} U ", tempUserTable);
        sqlWork.AppendFormat("INNER JOIN {0} S ", tempSecurityTable);
        sqlWork.AppendFormat("ON U.userid = S.roleuserid ");
        sqlWork.AppendFormat("WHERE S.roleid IS NULL ");

        // Assign rights for each user.
        sqlWork.AppendFormat("INSERT INTO MesaSysUserRights ");
        sqlWork.AppendFormat("(userid, objecttype, createrights, viewrights, sqlid, defaultaccess, defaultownerid) ");
        // These statements cover every row in the staging user table that already has a sqlid.
        // Each user gets one rights row per object type in MesaSysObjects, with
        // itself as the default owner.
        sqlWork.AppendFormat("SELECT U.userid, O.id, 1, 1, U.sqlid, 0, U.userid ");
        sqlWork.AppendFormat("FROM MesaSysObjects O, {0} U ", tempUserTable);
        sqlWork.AppendFormat("WHERE U.sqlid IS NOT NULL ");

        // Add default security for each new user.
        sqlWork.AppendFormat("INSERT INTO DefaultSecurity ");
        sqlWork.AppendFormat("(userid, sqlid, objecttype, roleid, rolerights) ");
        // Each new user gets a role 0 default security row for every object type, using the same
        // rights value as owner rows in SetSecurity.
        sqlWork.AppendFormat("SELECT U.userid, U.sqlid, O.id, 0, 85 ");
        sqlWork.AppendFormat("FROM MesaSysObjects O, {0} U ", tempUserTable);
        sqlWork.AppendFormat("WHERE U.sqlid IS NOT NULL ");

        // Assigns new users to themselves.
        sqlWork.AppendFormat("INSERT INTO Membership ");
        sqlWork.AppendFormat("(sqlid, roleid) ");
        // Each user is a member of its own role, keyed by its own sqlid.
        sqlWork.AppendFormat("SELECT U.sqlid, U.sqlid ");
        sqlWork.AppendFormat("FROM {0} U ", tempUserTable);
        sqlWork.AppendFormat("WHERE U.sqlid IS NOT NULL ");

        // Gives all new users the public security role.
        sqlWork.AppendFormat("INSERT INTO Membership ");
        sqlWork.AppendFormat("(sqlid, roleid) ");
        // Role 0 membership is added for every new user, alongside the self membership above.
        sqlWork.AppendFormat("SELECT U.sqlid, 0 ");
        sqlWork.AppendFormat("FROM {0} U ", tempUserTable);
        sqlWork.AppendFormat("WHERE U.sqlid IS NOT NULL ");

        _loggedInUser.mesaDAL.RunWork(sqlWork.ToString(), _importTimeOut);

        // Now the trickiness
        // If any of these user rows has a "parsedcontact" value to go with it, we should
        // create the relevant contact row for that user and place all values into that contact.

        //note: for legacy support, if no parsedcontact value is provided, nothing is done
        if (userTable.Columns.Contains("parsedcontact"))
        {

          sqlWork.Length = 0;

          // Adds new Users to the Objects.
          sqlWork.AppendFormat("INSERT INTO Objects ");
          sqlWork.AppendFormat("(objectid, access, type, ownerid, ownersqlid, creatorid, name, created, modified, subtype) ");
          // The format slots are used out of order: {0} is the owner, {1} is ownersqlid, {2} is
          // access and {3} is the contact type.
          sqlWork.AppendFormat("SELECT contactId, {2}, {3}, '{0}', {1}, ",  contactOwnerId, rightsContact, accessRightsContact, (int)Mesa.ImportTypes.Contact);
          // modified is set 10 ms after created, and the creator is the logged-in user.
          sqlWork.AppendFormat("'{0}', contactname, GETUTCDATE(), DATEADD(MS, 10, GETUTCDATE()), {1} ", _loggedInUser.UserId, contactSubType);
          sqlWork.AppendFormat("FROM {0} ", tempUserTable);

          // Adds new Users to the Permissions.
          sqlWork.AppendFormat("INSERT INTO Permission ");
          sqlWork.AppendFormat("(objectid, roleid, rolerights) ");
          // Each new contact gets a copy of the logged-in user's default security rows for the
          // contact type.
          sqlWork.AppendFormat("SELECT U.contactid, S.roleid, S.rolerights ");
          sqlWork.AppendFormat("FROM DefaultSecurity S, {0} U ", tempUserTable);
          sqlWork.AppendFormat("WHERE S.sqlid = USER_ID() AND S.objecttype = {0} ", (int)Mesa.ImportTypes.Contact);

          // Adds values from the DefaultValues to the new user -- make sure the
          // default security record has been added above before running this.
          sqlWork.AppendFormat("INSERT INTO ObjectItemXRef ");
          sqlWork.AppendFormat("(objectid, type, val) ");
          // Defaults that are not bulk values go to ObjectItemXRef, and values with bulktype 1 go
          // to ItemsBulk below. Rows with any other bulktype are not copied.
          sqlWork.AppendFormat("SELECT U.contactid, D.[itemtype], D.[value] ");
          sqlWork.AppendFormat("FROM DefaultValues D, {0} U ", tempUserTable);
          // IMPORT-98: Changing the predicate from just user_id to user_id and the 
          // objectids with a given type.
          sqlWork.AppendFormat("WHERE D.sqlid = USER_ID() ");
          sqlWork.AppendFormat("AND D.objecttype = {0} ", (int)Mesa.ImportTypes.Contact);
          sqlWork.AppendFormat("AND D.bulktype IS NULL ");

          // Adds bulk values from the DefaultValues to the new user -- make sure the default security record
          // has been added above before running this.
          sqlWork.AppendFormat("INSERT INTO ItemsBulk ");
          sqlWork.AppendFormat("(objectid, type, valtext) ");
          // Bulk values are converted to varchar(8000) before they are inserted.
          sqlWork.AppendFormat("SELECT U.contactid, D.[itemtype], CONVERT(varchar(8000), D.[value]) ");
          sqlWork.AppendFormat("FROM DefaultValues D, {0} U ", tempUserTable);
          // IMPORT-98: Changing the predicate from just user_id to user_id and the 
          // objectids with a given type.
          sqlWork.AppendFormat("WHERE D.sqlid = USER_ID() ");
          sqlWork.AppendFormat("AND D.objecttype = {0} ", (int)Mesa.ImportTypes.Contact);
          sqlWork.AppendFormat("AND D.bulktype = 1 ");

          _loggedInUser.mesaDAL.RunWork(sqlWork.ToString(), _importTimeOut);

          // Add contact names (first, last middle, full)
          string firstName = string.Empty;
          string middleName = string.Empty;
          string lastName = string.Empty;

          for (int i = 0; i < userTable.Rows.Count; i++)
          {
            // If we need to work out some of these scripts,
            // let's do it on the client side.
            sqlWork.Length = 0;

            DataRow
              row = userTable.Rows[i];

            // Parse the full name into its parts.
            errorMsg = row["parsedcontact"].ParseString();
            userContactId = row["contactid"].ParseGuid();

            errorMsg.ParseName(out firstName, out middleName, out lastName);

            SqlParameter[] parms = new SqlParameter[9];

            parms[0] = Mesa.MesaDAL.MakeInParam("@contactid", SqlDbType.UniqueIdentifier, 0, userContactId);
            parms[1] = Mesa.MesaDAL.MakeInParam("@firstNameField", SqlDbType.Int, 0, (int)Mesa.ContactFields.FirstName);
            parms[2] = Mesa.MesaDAL.MakeInParam("@middleNameField", SqlDbType.Int, 0, (int)Mesa.ContactFields.MiddleName);
            parms[3] = Mesa.MesaDAL.MakeInParam("@lastNameField", SqlDbType.Int, 0, (int)Mesa.ContactFields.LastName);
            parms[4] = Mesa.MesaDAL.MakeInParam("@fullNameField", SqlDbType.Int, 0, (int)Mesa.ContactFields.FullName);
            parms[5] = Mesa.MesaDAL.MakeInParam("@firstNameValue", SqlDbType.NVarChar, 255, firstName);
            parms[6] = Mesa.MesaDAL.MakeInParam("@middleNameValue", SqlDbType.NVarChar, 255, middleName);
            parms[7] = Mesa.MesaDAL.MakeInParam("@lastNameValue", SqlDbType.NVarChar, 255, lastName);
            parms[8] = Mesa.MesaDAL.MakeInParam("@fullNameValue", SqlDbType.NVarChar, 255, errorMsg);

            // The four name fields are deleted first, so any defaults copied in above are replaced
            // rather than duplicated.
            sqlWork.Append("DELETE FROM ObjectItemXRef ");
            sqlWork.Append("WHERE objectid = @contactid ");
            sqlWork.Append("AND type = @firstNameField ");

            sqlWork.Append("DELETE FROM ObjectItemXRef ");
            sqlWork.Append("WHERE objectid = @contactid ");
            sqlWork.Append("AND type = @middleNameField ");

            sqlWork.Append("DELETE FROM ObjectItemXRef ");
            sqlWork.Append("WHERE objectid = @contactid ");
            sqlWork.Append("AND type = @lastNameField ");

            sqlWork.Append("DELETE FROM ObjectItemXRef ");
            sqlWork.Append("WHERE objectid = @contactid ");
            sqlWork.Append("AND type = @fullNameField ");

            // A name part that is empty gets no row, so that field stays absent after the delete.
            if (!string.IsNullOrEmpty(firstName))
            {
              sqlWork.Append("INSERT INTO ObjectItemXRef ");
              sqlWork.Append("(objectid, type, val) ");
              sqlWork.Append("VALUES (@contactid, @firstNameField, @firstNameValue) ");
            }

            if (!string.IsNullOrEmpty(middleName))
            {
              sqlWork.Append("INSERT INTO ObjectItemXRef ");
              sqlWork.Append("(objectid, type, val) ");
              sqlWork.Append("VALUES (@contactid, @middleNameField, @middleNameValue) ");
            }

            if (!string.IsNullOrEmpty(lastName))
            {
              sqlWork.Append("INSERT INTO ObjectItemXRef ");
              sqlWork.Append("(objectid, type, val) ");
              sqlWork.Append("VALUES (@contactid, @lastNameField, @lastNameValue) ");
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
              sqlWork.Append("INSERT INTO ObjectItemXRef ");
              sqlWork.Append("(objectid, type, val) ");
              sqlWork.Append("VALUES (@contactid, @fullNameField, @fullNameValue) ");
            }

            // The deletes and inserts for one contact run as a single parameterised batch.
            _loggedInUser.mesaDAL.RunWork(sqlWork.ToString(), _importTimeOut, parms);
          }
        }
      }
    }

    void CommitActivities()
      {

         // This block presumes the correct sort order and
         // creates an activities container for each staging table
         // item entry with a type of activity (2). Activities have subtypes
         // which differentiates them for from generic tasks (0) and
         // appointments (1). Staging table items of type 2 must have a subtype
         // or the statement below will place a null value in the appropriate column.
         // Also, because of referencing in views (pseudo-foreign keys) the subtype is required.
         StringBuilder sqlCommit = new StringBuilder();

         string
            itemTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Item);

         // Only staging items of the activity type get an Activities row. The insert runs in
         // batches over batchid, and rows that already exist are skipped.
         sqlCommit.AppendFormat("INSERT INTO Activities ");
         sqlCommit.AppendFormat("(objectid, subtype, inactive, modified, ");
         sqlCommit.AppendFormat("notificationdevice, localtimeoffset, notifyoptions) ");
         sqlCommit.AppendFormat("SELECT O.objectid, O.subtype, O.inactive, O.modified, ");
         // The notification device, the local time offset and the notify options always start at
         // 0.
         sqlCommit.AppendFormat("0, 0, 0 ");
         sqlCommit.AppendFormat("FROM {0} O ", itemTempTable);
         sqlCommit.AppendFormat("WHERE O.type = {0} ", (int)Mesa.ImportTypes.Activity);
         sqlCommit.AppendFormat("AND O.batchid >= @min AND O.batchid <= @max ");
         sqlCommit.AppendFormat(" AND NOT EXISTS (SELECT objectid FROM Activities ");
         sqlCommit.AppendFormat(" WHERE Activities.objectid = O.objectid) ");

         CommitBatch(sqlCommit.ToString(), itemTempTable);

        // These run after the Activities rows exist, because each one updates existing rows
        // through an inner join.
        CommitActivitiesTableField((int)Mesa.ActivityFields.StartDate, "startdate", "datetime");
        CommitActivitiesTableField((int)Mesa.ActivityFields.EndDate, "enddate", "datetime");
        CommitActivitiesTableField((int)Mesa.ActivityFields.DueDate, "duedate", "datetime");
        CommitActivitiesTableField((int)Mesa.ActivityFields.AllDayFlag, "alldayevent", "bit");
        CommitActivitiesTableField((int)Mesa.ActivityFields.CompletionDate, "completiondate", "datetime");
        CommitActivitiesTableField((int)Mesa.ActivityFields.Color, "color", "int");

        CommitActivityRelationships();
         CommitActivityScheduledBy();
      }

    /// <summary>
    /// Commits a field from the fields import table to the activities table.
    /// </summary>
    /// <param name="fieldType"></param>
    /// <param name="columnName"></param>
    /// <param name="fieldSqlType"></param>
    void CommitActivitiesTableField(int fieldType, string columnName, string fieldSqlType)
      {
      if(fieldType > 0 && !string.IsNullOrEmpty(columnName))
        {
        StringBuilder
           sqlCommit = new StringBuilder();

        string
           fieldValueTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Fields);

        SqlParameter[] parms = new SqlParameter[1];

        parms[0] = Mesa.MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType);

        sqlCommit.AppendFormat("UPDATE A ");
        // F.val is converted to the SQL type given. A value that cannot be converted makes the
        // whole UPDATE fail for that field.
        sqlCommit.AppendFormat("SET A.{0} = CONVERT({1}, F.val) ", columnName, fieldSqlType);
        sqlCommit.AppendFormat("FROM Activities A ");
        sqlCommit.AppendFormat("INNER JOIN {0} F ", fieldValueTempTable);
        sqlCommit.AppendFormat("ON A.objectid = F.objectid ");
        sqlCommit.AppendFormat("WHERE F.type = @fieldType ");

        _loggedInUser.mesaDAL.RunWork(sqlCommit.ToString(), _importTimeOut, parms);
        }
      }

    /// <summary>
    /// Commits the Objectxref table items in the link table to the objectrelationships table. Currently assumes the relationships are between activities(calendar/tasks) and organizations
    /// </summary>
    void CommitActivityRelationships()
      {
      StringBuilder
          sqlCommit = new StringBuilder();

      string
         linkTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Link);

      sqlCommit.AppendFormat("INSERT INTO ObjectRelationships ");
      sqlCommit.AppendFormat("(objectxrefid, direction, relationvalueid) ");
      // Links whose first object is an activity get direction 0.
      sqlCommit.AppendFormat("SELECT X.id, 0, {0} ", (int)Mesa.Relationships.Organization);
      sqlCommit.AppendFormat("FROM {0} L ", linkTempTable);
      sqlCommit.AppendFormat("INNER JOIN ObjectXRef X ");
      sqlCommit.AppendFormat("ON L.objectid1 = X.objectid1 AND L.objectid2 = X.objectid2 ");
      sqlCommit.AppendFormat("WHERE L.type1 = {0} ", (int)Mesa.ImportTypes.Activity); // Type1 will be either the activity or the organization - if the activity is "1", set the direction to 0 because the import staging table 
                                                                                  //assumes direction correctly for the activity to the other record
      sqlCommit.AppendFormat("INSERT INTO ObjectRelationships ");
      sqlCommit.AppendFormat("(objectxrefid, direction, relationvalueid) ");
      // Links whose second object is an activity get direction 1. If both ends are activities, the
      // link gets a row for each direction.
      sqlCommit.AppendFormat("SELECT X.id, 1, {0} ", (int)Mesa.Relationships.Organization);
      sqlCommit.AppendFormat("FROM {0} L ", linkTempTable);
      sqlCommit.AppendFormat("INNER JOIN ObjectXRef X ");
      sqlCommit.AppendFormat("ON L.objectid1 = X.objectid1 AND L.objectid2 = X.objectid2 ");
      sqlCommit.AppendFormat("WHERE L.type2 = {0} ", (int)Mesa.ImportTypes.Activity);

      _loggedInUser.mesaDAL.RunWork(sqlCommit.ToString(), _importTimeOut);
      }

      //If we are dealing with activities or action plans, we need to take special care
      // to assign the values in the scheduledby property
      void CommitActivityScheduledBy()
      {

         StringBuilder
            sqlCommit = new StringBuilder();

         string
             linkTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Link),
             itemTempTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Item);

        //this is set to create a link between the activity and the person for each record imported in the tasks table when the scheduledby field is populated
         sqlCommit.AppendFormat("INSERT INTO ObjectXRef ");
         sqlCommit.AppendFormat("(objectid1, objectid2, type1, type2) ");
         // The activity is linked to its creatorid, with type2 set to the Security type.
         sqlCommit.AppendFormat("SELECT O.objectid, O.creatorid, {0}, {1} ", (int)Mesa.ImportTypes.Activity, (int)Mesa.ImportTypes.Security);
         sqlCommit.AppendFormat("FROM {0} O ", itemTempTable);
         sqlCommit.AppendFormat("WHERE O.type = {0} ", (int)Mesa.ImportTypes.Activity);
         // The NOT EXISTS checks both orientations, so an existing link either way round stops a
         // second link from being added.
         sqlCommit.AppendFormat("AND NOT EXISTS ( ");
         sqlCommit.AppendFormat("SELECT objectid1 ");
         sqlCommit.AppendFormat("FROM ObjectXRef L ", linkTempTable);
         sqlCommit.AppendFormat("WHERE (L.objectid1 = O.objectid AND L.objectid2 = O.creatorid) ");
         sqlCommit.AppendFormat("OR (L.objectid2 = O.objectid AND L.objectid1 = O.creatorid) ) ");

         //this inserts the relationship properties into objectrelationships
         //insert activity scheduledby relationships between the guid page id and entityid
         sqlCommit.AppendFormat("INSERT INTO ObjectRelationships ");
         sqlCommit.AppendFormat("(objectxrefid, direction, relationvalueid) ");
         // The scheduled-by relationship gets direction 0 when the activity is objectid1.
         sqlCommit.AppendFormat("SELECT L.id, 0, {0} ", (int)Mesa.Relationships.ActivityScheduledBy);
         sqlCommit.AppendFormat("FROM {0} O ", itemTempTable);
         sqlCommit.AppendFormat("INNER JOIN ObjectXRef L ");
         sqlCommit.AppendFormat("ON L.objectid1 = O.objectid AND L.objectid2 = O.creatorid ");
         sqlCommit.AppendFormat("WHERE O.type = {0} ", (int)Mesa.ImportTypes.Activity);

         //insert activity scheduledby between the entityid and guid page id
         sqlCommit.AppendFormat("INSERT INTO ObjectRelationships ");
         sqlCommit.AppendFormat("(objectxrefid, direction, relationvalueid) ");
         // The scheduled-by relationship gets direction 1 when the activity is objectid2. This
         // covers links that already existed in the reverse orientation.
         sqlCommit.AppendFormat("SELECT L.id, 1, {0} ", (int)Mesa.Relationships.ActivityScheduledBy);
         sqlCommit.AppendFormat("FROM {0} O ", itemTempTable);
         sqlCommit.AppendFormat("INNER JOIN ObjectXRef L ");
         sqlCommit.AppendFormat("ON L.objectid2 = O.objectid AND L.objectid1 = O.creatorid ");
         sqlCommit.AppendFormat("WHERE O.type = {0} ", (int)Mesa.ImportTypes.Activity);

         _loggedInUser.mesaDAL.RunWork(sqlCommit.ToString(), _importTimeOut);
 
      }
    }
}
