/*
 * Maps stored attachment and e-mail objects to file paths under a root directory, reads their
 * type, file date and the current user's rights from the database, and deletes their files on a
 * background thread. Deletion callers load object ids into a server-side result set.
 * DeleteResultSetFilesNoWait adds linked inactive attachments to that set, then pages through it
 * with GetMesaFileInfo, keeping only rows the user may delete, and enqueues them. The
 * BackgroundWorker drains the shared queue through DeleteRelatedFiles, which finds each file with
 * GetMesaFilePath. Every queue access and every worker start happens under a lock on the queue
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace Mesa
{
    public class MesaFileWorker
    {
        /// <summary>
        /// Root folder that every absolute path built here is combined with; the path builders
        /// create missing subfolders beneath it.
        /// </summary>
        public string FilesDirectory { get; set; }

        /// <summary>
        /// One worker serves every deletion request; callers check IsBusy under the queue lock
        /// before RunWorkerAsync, because BackgroundWorker throws if started while already running.
        /// </summary>
        private BackgroundWorker _deleteFileWorker;
        /// <summary>
        /// Shared between calling threads that enqueue and the worker thread that dequeues, so it
        /// also serves as the lock object for both.
        /// </summary>
        private Queue<MesaFileInfo> _deleteFileQueue = new Queue<MesaFileInfo>();

        public MesaFileWorker(string filesDirectory)
        {
            this.FilesDirectory = filesDirectory;

            // Only DoWork and RunWorkerCompleted are wired; the worker reports no progress and
            // supports no cancellation.
            this._deleteFileWorker = new BackgroundWorker();
            this._deleteFileWorker.DoWork += deleteFileWorker_DoWork;
            this._deleteFileWorker.RunWorkerCompleted += deleteFileWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Covers items enqueued after DoWork found the queue empty and broke out but before the
        /// worker stopped being busy: the enqueuing caller saw IsBusy true and did not start it, so
        /// this re-check starts another run.
        /// </summary>
        private void deleteFileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (this._deleteFileQueue)
            {
                if (this._deleteFileQueue.Count > 0 && !this._deleteFileWorker.IsBusy)
                {
                    this._deleteFileWorker.RunWorkerAsync();
                }
            }
        }

        #region GetMesaFileInfo
        /// <summary>
        /// Wraps the single id in a throwaway result set under a fresh id, reads only row 1
        /// (startIndex 1, pageSize 1 gives rows 1 to 1), then clears the set. Returns null when the
        /// object is not an attachment or e-mail, lacks a file date, or fails the requested rights.
        /// </summary>
        public MesaFileInfo GetMesaFileInfo(MesaDAL dal, Guid objectId, params MesaUtilities.SecurityRights[] rights)
        {
            // Put the selected items into the resultset
            Guid resultsId = Guid.NewGuid();
            ServerHelper.UploadResults(dal, resultsId, objectId.ToString());

            List<MesaFileInfo> fileList = GetMesaFileInfo(dal, resultsId, 1, 1, rights);

            // Clear the resultset
            ServerHelper.ClearResultSet(dal, resultsId);

            if(!MesaUtilities.MesaUtilsBase.CollectionIsNullOrEmpty(fileList))
            {
                return fileList[0];
            }

            return null;
        }

        /// <summary>
        /// Combines the requested flags into one mask, for example View and Delete become View |
        /// Delete. No flags gives 0, which turns rights checking off in the overload below.
        /// </summary>
        public List<MesaFileInfo> GetMesaFileInfo(MesaDAL dal, Guid resultsId, int startIndex, int pageSize, params MesaUtilities.SecurityRights[] rights)
        {
            int rightsToCheck = 0;
            if(!MesaUtilities.MesaUtilsBase.CollectionIsNullOrEmpty(rights))
            {
                for (int i = 0; i < rights.Length; i++)
                {
                    rightsToCheck |= (int)rights[i];
                }
            }

            List<MesaFileInfo> fileList = new List<MesaFileInfo>();
            this.GetMesaFileInfo(dal, resultsId, startIndex, pageSize, rightsToCheck, ref fileList);
            return fileList;
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, so repeated calls can accumulate
        /// pages. Rows read are those with rownbr from startIndex up to but excluding startIndex +
        /// pageSize; for example 501 and 500 read rows 501 to 1000.
        /// </summary>
        public void GetMesaFileInfo(MesaDAL dal, Guid resultsId, int startIndex, int pageSize,
            int rights, ref List<MesaFileInfo> fileList)
        {
            bool getRights = rights > 0;        // is the rights value greater than 0?

            // If we aren't getting rights, this isn't necessary
            // But if we are it's important we only return distinct values
            // from the #tmp_findresults temp table
            int endIndex = startIndex + pageSize;
            // The script built here is prepended to the query below, which reads the temp table by
            // this same name, so both must use "#tmp_findresults".
            string tempTableCommand = ServerHelper.GetFindResultsTempTable("#tmp_findresults", resultsId.ToString(), startIndex, endIndex);

            // SQL Parameters
            SqlParameter[] sqlParams = new SqlParameter[4];
            sqlParams[0] = MesaDAL.MakeInParam("@resultsId", resultsId);
            sqlParams[1] = MesaDAL.MakeInParam("@startIndex", SqlDbType.Int, 0, startIndex);
            sqlParams[2] = MesaDAL.MakeInParam("@endIndex", SqlDbType.Int, 0, endIndex);
            sqlParams[3] = MesaDAL.MakeInParam("@getRights", getRights);

            // Three branches: members of the administrators role get constant allow values for
            // every right; other users get, for each right, the MAX of that right's bit pair
            // across their roles' permissions on the object; without rights only type and date are
            // read. Per the query's own comment each pair is an allow bit and a higher deny bit,
            // so one denying role lifts the maximum above the allow value. Objects with no
            // permission row for the user's roles, or no file-date field, produce no row at all.
            using (SqlDataReader reader = dal.RunSqlQueryReader(tempTableCommand + @"
-- Object type / Field constants
DECLARE @ATTACHMENTTYPE int = 16
DECLARE @EMAILTYPE int = 17
DECLARE @FILEDATEFIELD int = 1111

-- If we are getting security rights, include extra informtion
IF (@getRights = 1)
BEGIN
	IF( IS_MEMBER('CBAdministrators') = 1 )
	BEGIN
        -- If the current user is an administrator, return full rights
		SELECT O.objectid, O.type, I.val AS [filedate],
			1 AS [viewrights], 4 AS [linkrights], 16 AS [editrights], 64 AS [deleterights]
		FROM #tmp_findresults F
		INNER JOIN dbo.Objects O
			ON O.objectid = F.objectid
		INNER JOIN dbo.ObjectItemXRef I
			ON I.objectid = O.objectid
		WHERE F.searchid = @resultsId
			AND F.rownbr >= @startIndex
			AND F.rownbr < @endIndex
			AND O.type IN (@ATTACHMENTTYPE,@EMAILTYPE)  -- Only return information about attachment and e-mail objects
			AND I.type = @FILEDATEFIELD                 -- Get the File Date field
	END
	ELSE
	BEGIN
		SELECT T.objectid, T.type, I.val AS [filedate],
			T.viewrights, T.linkrights, T.editrights, T.deleterights
		FROM (
            -- Get the max value for each of the rights
            -- This will either be NULL/0 (no rights), allowed, or denied
			SELECT O.objectid, O.type,
				MAX(P.rolerights & (1|2)) AS viewrights,    
				MAX(P.rolerights & (4|8)) AS linkrights,
				MAX(P.rolerights & (16|32)) AS editrights,
				MAX(P.rolerights & (64|128)) AS deleterights
			FROM #tmp_findresults F
			INNER JOIN dbo.Objects O
				ON O.objectid = F.objectid
			INNER JOIN dbo.Permission P
				ON P.objectid = F.objectid
			INNER JOIN dbo.Membership M
				ON M.roleid = P.roleid
			WHERE F.searchid = @resultsId
				AND F.rownbr >= @startIndex
				AND F.rownbr < @endIndex
			    AND O.type IN (@ATTACHMENTTYPE,@EMAILTYPE)  -- Only return information about attachment and e-mail objects
				AND M.sqlid = USER_ID()
			GROUP BY O.objectid, O.type ) T
		INNER JOIN dbo.ObjectItemXRef I
			ON I.objectid = T.objectid
		WHERE I.type = @FILEDATEFIELD               -- Get the File Date field
	END
END
ELSE
BEGIN
	SELECT O.objectid, O.type, I.val AS [filedate]
	FROM #tmp_findresults F
	INNER JOIN dbo.Objects O
		ON O.objectid = F.objectid
	INNER JOIN dbo.ObjectItemXRef I
		ON I.objectid = O.objectid
	WHERE F.searchid = @resultsId
		AND F.rownbr >= @startIndex
		AND F.rownbr < @endIndex
		AND O.type IN (@ATTACHMENTTYPE,@EMAILTYPE)
		AND I.type = @FILEDATEFIELD
END
", sqlParams))
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        bool viewRightsOk = false;
                        bool linkRightsOk = false;
                        bool editRightsOk = false;
                        bool deleteRightsOk = false;

                        if (getRights)
                        {
                            // A right is tested only if it was requested; a requested right passes
                            // only when its column equals exactly that flag's value, so NULL
                            // (parsed to -1), denied or combined values fail.
                            viewRightsOk = (rights & (int)MesaUtilities.SecurityRights.View) <= 0 ||
                                            MesaUtilities.MesaUtilsBase.ParseInteger(reader["viewrights"], -1) == (int)MesaUtilities.SecurityRights.View;
                            linkRightsOk = (rights & (int)MesaUtilities.SecurityRights.Link) <= 0 ||
                                            MesaUtilities.MesaUtilsBase.ParseInteger(reader["linkrights"], -1) == (int)MesaUtilities.SecurityRights.Link;
                            editRightsOk = (rights & (int)MesaUtilities.SecurityRights.Edit) <= 0 ||
                                            MesaUtilities.MesaUtilsBase.ParseInteger(reader["editrights"], -1) == (int)MesaUtilities.SecurityRights.Edit;
                            deleteRightsOk = (rights & (int)MesaUtilities.SecurityRights.Delete) <= 0 ||
                                            MesaUtilities.MesaUtilsBase.ParseInteger(reader["deleterights"], -1) == (int)MesaUtilities.SecurityRights.Delete;
                        }

                        // Every requested right must pass; one failing right drops the whole row.
                        if (!getRights || (viewRightsOk && linkRightsOk && editRightsOk && deleteRightsOk))
                        {
                            MesaFileInfo fileInfo = new MesaFileInfo()
                            {
                                ObjectId = MesaUtilities.MesaUtilsBase.ParseGuid(reader["objectid"]),
                                ObjectType = MesaUtilities.MesaUtilsBase.ParseInteger(reader["type"], -1),
                                UtcDate = MesaUtilities.MesaUtilsBase.ParseDate(reader["filedate"])
                            };

                            // Rows whose id, type or date did not parse into usable values are
                            // skipped without error.
                            if (fileInfo.ObjectId != Guid.Empty && fileInfo.ObjectType > 0 && fileInfo.UtcDate != DateTime.MinValue)
                            {
                                fileList.Add(fileInfo);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region GetMesaFilePath
        /// <summary>
        /// Passes -1 as the type, so an object missing from the database gets no fallback and the
        /// result is an empty string.
        /// </summary>
        public string GetMesaFilePath(MesaDAL dal, Guid objectId)
        {
            return GetMesaFilePath(dal, objectId, -1);
        }

        /// <summary>
        /// With msgFileType set, the database is skipped and the object is treated as an e-mail
        /// dated now. Otherwise the stored file date picks the folder, and when no row comes back
        /// and a positive type is given, the current date is used instead, which only matches a
        /// file stored in the current month.
        /// </summary>
        public string GetMesaFilePath(MesaDAL dal, Guid objectId, int objectType, bool msgFileType = false)
        {
            if (msgFileType)
            {
                MesaFileInfo fileInfo = new MesaFileInfo()
                {
                    ObjectId = objectId,
                    ObjectType = (int)MesaUtilities.MesaObjectType.Mail,
                    UtcDate = DateTime.UtcNow
                };

                return GetMesaFilePath(fileInfo, msgFileType);
            }
            else
            {
                MesaFileInfo fileInfo = GetMesaFileInfo(dal, objectId);
                if (null == fileInfo && objectType > 0)
                {
                    fileInfo = new MesaFileInfo()
                    {
                        ObjectId = objectId,
                        ObjectType = objectType,
                        UtcDate = DateTime.UtcNow
                    };
                }

                return GetMesaFilePath(fileInfo, msgFileType);
            }
        }

        /// <summary>
        /// Builds the same layout as GetMesaFilePath but without the .msg option, returns the full
        /// path under FilesDirectory and creates its folder. A missing date is replaced with now on
        /// the caller's object. For an attachment in month 3 the relative part is
        /// Attachments\yyyy\03\{id}.m{type}; an e-mail gets Email\yyyy\03\{id}\Email.m16.
        /// </summary>
        public string GetRelativeMesaFilePath(MesaFileInfo fileInfo)
        {
            string path = string.Empty;

            if (null != fileInfo && fileInfo.ObjectId != Guid.Empty)
            {
                // Writing back into fileInfo means later calls with the same object resolve to the
                // same folder.
                if (fileInfo.UtcDate == DateTime.MinValue)
                {
                    fileInfo.UtcDate = DateTime.UtcNow;
                }

                string newPath = string.Empty;
                string newFile = string.Empty;

                if ((int)MesaUtilities.MesaObjectType.Attachment == fileInfo.ObjectType)
                {
                    newPath = string.Format(@"Attachments\{0}\{1:00}", fileInfo.UtcDate.Year, fileInfo.UtcDate.Month);
                    newFile = string.Format("{0}.m{1}", fileInfo.ObjectId, fileInfo.ObjectType);
                }
                else if ((int)MesaUtilities.MesaObjectType.Mail == fileInfo.ObjectType)
                {
                    newPath = string.Format(@"Email\{0}\{1:00}\{2}", fileInfo.UtcDate.Year, fileInfo.UtcDate.Month, fileInfo.ObjectId);
                    newFile = "Email.m16";
                }

                // Types other than attachment and e-mail leave both parts empty, so the method
                // returns an empty string and touches no folder.
                if (!string.IsNullOrEmpty(newPath) && !string.IsNullOrEmpty(newFile))
                {
                    path = Path.Combine(newPath, newFile);
                }
            }

            if (!string.IsNullOrEmpty(path))
            {
                // Finish combining the paths, and verify the directories exist
                string filePath = Path.Combine(this.FilesDirectory, path);
                string pathToVerify = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(pathToVerify))
                {
                    Directory.CreateDirectory(pathToVerify);
                }

                return filePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the absolute file path and creates its folder as a side effect, even when only
        /// reading or deleting. Attachments share a year and month folder; each e-mail gets its own
        /// folder named by its id, holding the body file and its attachments. Returns an empty
        /// string for null input, an empty id or other types.
        /// </summary>
        public string GetMesaFilePath(MesaFileInfo fileInfo, bool msgFileType = false)
        {
            if (null != fileInfo && fileInfo.ObjectId != Guid.Empty)
            {
                if (fileInfo.UtcDate == DateTime.MinValue)
                {
                    fileInfo.UtcDate = DateTime.UtcNow;
                }

                string path = string.Empty;
                string file = string.Empty;

                if ((int)MesaUtilities.MesaObjectType.Attachment == fileInfo.ObjectType)
                {
                    string tmp = string.Format(@"Attachments\{0}\{1:00}", fileInfo.UtcDate.Year, fileInfo.UtcDate.Month);
                    path = Path.Combine(this.FilesDirectory, tmp);
                    file = string.Format("{0}.m{1}", fileInfo.ObjectId, fileInfo.ObjectType);
                }
                else if ((int)MesaUtilities.MesaObjectType.Mail == fileInfo.ObjectType)
                {
                    string tmp = string.Format(@"Email\{0}\{1:00}\{2}", fileInfo.UtcDate.Year, fileInfo.UtcDate.Month, fileInfo.ObjectId);
                    path = Path.Combine(this.FilesDirectory, tmp);

                    // The same e-mail folder can hold both the Email.m16 body and an Email.msg
                    // copy; the flag only selects which name is returned.
                    if (!msgFileType)
                    {
                        file = "Email.m16";
                    }
                    else
                    {
                        file = "Email.msg";
                    }
                }

                if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(file))
                {
                    // Check if the directory exists, if not create it
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Combine the path and the file into an absolute file name, and return it
                    return Path.Combine(path, file);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up the e-mail's stored date so the attachment resolves into the right year and
        /// month folder; a missing e-mail yields an empty string.
        /// </summary>
        public string GetEmailAttachmentPath(MesaDAL dal, Guid emailId, int index)
        {
            MesaFileInfo email = this.GetMesaFileInfo(dal, emailId);

            return GetEmailAttachmentPath(email, index);
        }

        /// <summary>
        /// Uses the e-mail body path only for its folder; index 2 resolves to "2.ma16" beside the
        /// body file. The default m16 name is used, so the folder matches the one
        /// DeleteRelatedFiles removes.
        /// </summary>
        public string GetEmailAttachmentPath(MesaFileInfo fileInfo, int index)
        {
            string emailPath = this.GetMesaFilePath(fileInfo);
            if (!string.IsNullOrEmpty(emailPath))
            {
                string folderPath = Path.GetDirectoryName(emailPath);
                string attachmentName = string.Format("{0}.ma16", index);
                return Path.Combine(folderPath, attachmentName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets a full filepath for the given email attachment
        /// Attachments in an email are stored with a format similar to:  idx.guid.ma16
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="emailId">ID of the Email</param>
        /// <param name="fileName">Name of the attachment to retrieve the path for</param>
        /// <returns>Full filepath of the attachment</returns>
        public string GetEmailAttachmentPath(MesaDAL dal, Guid emailId, string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // Accepts either "index.guid.ma16" or "guid.index.ma16": a 36-character first
                // segment is read as a hyphenated Guid, so the index is taken from the second
                // segment. For "3.{guid}.ma16" the first segment "3" gives index 3.
                string[] splitName = fileName.Split('.');
                int index = -1;

                if (splitName[0].Length == 36)
                {
                    index = MesaUtilities.MesaUtilsBase.ParseInteger(splitName[1], -1);
                }
                else
                {
                    index = MesaUtilities.MesaUtilsBase.ParseInteger(splitName[0], -1);
                }

                // An unparsable or negative index gives an empty string rather than a path.
                if (index >= 0)
                {
                    return GetEmailAttachmentPath(dal, emailId, index);
                }
            }

            return string.Empty;
        }
        #endregion

        #region DeleteRelatedFilesNoWait
        public void DeleteRelatedFilesNoWait(MesaDAL dal, Guid objectId)
        {
            // Wraps the single id in a list so all id forms share the result-set path below.
            DeleteRelatedFilesNoWait(dal, new List<Guid>() { objectId });
        }

        public void DeleteRelatedFilesNoWait(MesaDAL dal, string idsToDelete)
        {
            // Put the selected items into the resultset
            Guid resultsId = Guid.NewGuid();
            // Loads the given ids under a new result-set id that only this call uses, so the set
            // is cleared once its files are queued.
            ServerHelper.UploadResults(dal, resultsId, idsToDelete);

            this.DeleteResultSetFilesNoWait(dal, resultsId, true);
        }

        public void DeleteRelatedFilesNoWait(MesaDAL dal, List<Guid> idsToDelete)
        {
            // Put the selected items into the resultset
            Guid resultsId = Guid.NewGuid();
            ServerHelper.UploadResults(dal, resultsId, idsToDelete);

            this.DeleteResultSetFilesNoWait(dal, resultsId, true);
        }

        /// <summary>
        /// Returns once the files are queued; deletion itself runs on the worker. Revisions must be
        /// added before counting, or they would fall outside the paged range. The page size comes
        /// from the BatchDeletionThreshold server setting, defaulting to 500: with 1200 rows and
        /// 500 per page the loop reads from rows 1, 501 and 1001. Only rows the user may delete are
        /// queued.
        /// </summary>
        public void DeleteResultSetFilesNoWait(MesaDAL dal, Guid resultsId, bool clearResultSet)
        {
            // Before anything else, identify revisions (inactive attachments) and ensure those are on the result set
            MesaFileWorker.DeleteWithResultSet_AddAttachmentRevisions(dal, resultsId);

            // Get the number of results
            int resultCount = ServerHelper.GetResultSetCount(dal, resultsId);
            int batchSize = MesaUtilities.MesaUtilsBase.ParseInteger(ServerHelper.GetServerSetting(dal, "BatchDeletionThreshold"), 500);

            // Loop through each 'page' of the results set, and get the related file information so we can queue them up for deletion
            int i = 1;
            while (i <= resultCount)
            {
                List<MesaFileInfo> fileList = GetMesaFileInfo(dal, resultsId, i, batchSize, MesaUtilities.SecurityRights.Delete);

                if (!MesaUtilities.MesaUtilsBase.CollectionIsNullOrEmpty(fileList))
                {
                    // Each page is enqueued under one lock, so the worker never sees a partly
                    // added page.
                    lock (this._deleteFileQueue)
                    {
                        for (int idx = 0; idx < fileList.Count; idx++)
                        {
                            this._deleteFileQueue.Enqueue(fileList[idx]);
                        }
                    }
                }

                i += batchSize;
            }

            // Start the background worker
            lock (this._deleteFileQueue)
            {
                if (!this._deleteFileWorker.IsBusy)
                {
                    this._deleteFileWorker.RunWorkerAsync();
                }
            }

            // The queued items carry everything needed to find their files, so the result set can
            // be cleared before the worker finishes.
            if (clearResultSet)
            {
                // Clear the result set
                ServerHelper.ClearResultSet(dal, resultsId);
            }
        }

        /// <summary>
        /// Queues a single page of an existing result set without adding revisions or clearing the
        /// set; the caller keeps ownership of that set and its lifetime.
        /// </summary>
        public void DeleteRelatedFilesNoWait(MesaDAL dal, Guid resultsId, int startIndex, int pageSize)
        {
            List<MesaFileInfo> fileList = this.GetMesaFileInfo(dal, resultsId, startIndex, pageSize, MesaUtilities.SecurityRights.Delete);
            // Enqueueing and the IsBusy check share one lock, so the worker cannot exit on an
            // empty queue between the two.
            lock (this._deleteFileQueue)
            {
                if (!MesaUtilities.MesaUtilsBase.CollectionIsNullOrEmpty(fileList))
                {
                    for (int i = 0; i < fileList.Count; i++)
                    {
                        this._deleteFileQueue.Enqueue(fileList[i]);
                    }
                }

                // Start the background worker
                if (!this._deleteFileWorker.IsBusy)
                {
                    this._deleteFileWorker.RunWorkerAsync();
                }
            }
        }
        #endregion

        #region DeleteWithResultSet_AddAttachmentRevisions
        /// <summary>
        /// Identify attachment revisions for a result and add them to the result set
        /// This must happen before deleting, otherwise we won't know what attachments were the 'revisions'
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="resultsId"></param>
        /// <returns>Returns the number of records added to the results (though it doesn't mater)</returns>
        public static int DeleteWithResultSet_AddAttachmentRevisions(MesaDAL dal, Guid resultsId)
        {
            // Search the full results for those rows
            string tempTableCommand = ServerHelper.GetFindResultsTempTable("#tmp_findresults_1", resultsId.ToString(), -1, -1);

            // We need to add inactive attachments to the result set, if those are linked to an attachment that is part of the row results
            // In effect, this means we need to add any Attachment Revisions that are not already in the results set
            SqlParameter[] sqlParams = new SqlParameter[1];
            // Passing -1 for both bounds of the temp-table script reads the whole result set
            // rather than one page.
            sqlParams[0] = MesaDAL.MakeInParam("@resultsId", resultsId);

            // Finds inactive attachments (type 16) linked in either direction through ObjectXRef
            // to attachments already in the set, skips those already present, numbers them after
            // the current highest row in objectid order and inserts them into the tempdb
            // FindResults table. For example with rows up to 1200 and two revisions found, they
            // become rows 1201 and 1202. The scalar returned is @@ROWCOUNT of that insert, and 0
            // if it cannot be parsed.
            return MesaUtilities.MesaUtilsBase.ParseInteger(dal.ExecuteScalar(tempTableCommand + @"
-- Get the current highest row number
DECLARE @maxRow int

SELECT @maxRow = MAX(F.rownbr)
FROM #tmp_findresults_1 F
WHERE F.searchid = @resultsId

-- Add any attachment revisions that are not already in the result set
SELECT @resultsId as searchid, T.objectid as objectid, @maxRow + ROW_NUMBER() OVER (ORDER BY T.objectid) as rownbr -- get the row number
INTO #tmp_findresults_2
FROM (
	SELECT O2.objectid
	FROM #tmp_findresults_1 F
	INNER JOIN dbo.Objects O
		ON O.objectid = F.objectid
	INNER JOIN dbo.ObjectXRef X
		ON X.objectid1 = O.objectid
	INNER JOIN dbo.Objects O2
		ON O2.objectid = X.objectid2
	WHERE F.searchid = @resultsId
		AND O.type = 16
		AND X.type2 = 16                -- Find attachments, linked to the attachment, that are inactive (this indicates revisions)
		AND O2.inactive = 1
	UNION
	SELECT O2.objectid
	FROM #tmp_findresults_1 F
	INNER JOIN dbo.Objects O
		ON O.objectid = F.objectid
	INNER JOIN dbo.ObjectXRef X
		ON X.objectid2 = O.objectid
	INNER JOIN dbo.Objects O2
		ON O2.objectid = X.objectid1
	WHERE F.searchid = @resultsId
		AND O.type = 16
		AND X.type1 = 16
		AND O2.inactive = 1
) T
WHERE NOT EXISTS (                  -- Only add revisions that are not already in the result set
	SELECT F.rownbr
	FROM #tmp_findresults_1 F
	WHERE F.searchid = @resultsId
		AND F.objectid = T.objectid )

-- The actual insert into the tempdb FindResults table
USE tempdb; 
INSERT INTO [FindResults] (searchid, objectid, rownbr)
SELECT searchid, objectid, rownbr
FROM #tmp_findresults_2

-- Return the number of revisions that were added
SELECT @@ROWCOUNT
", sqlParams), 0);
        }
        #endregion

        #region deleteFileWorker_DoWork
        /// <summary>
        /// Dequeues one item at a time under the lock but deletes outside it, so callers can keep
        /// enqueueing during slow disk work. An exception on one item is passed to the handler and
        /// the loop moves on to the next; the worker ends only when the queue is found empty.
        /// </summary>
        private void deleteFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Background team doing the nasty work
            while (true)
            {
                try
                {
                    MesaFileInfo fileInfo;
                    lock (this._deleteFileQueue)
                    {
                        if (this._deleteFileQueue.Count == 0)
                        {
                            break;
                        }
                        fileInfo = this._deleteFileQueue.Dequeue();
                    }
                    this.DeleteRelatedFiles(fileInfo);
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                }
            }
        }
        #endregion

        #region DeleteRelatedFiles
        /// <summary>
        /// For an attachment only its own file is removed and the shared month folder is left. For
        /// an e-mail the whole per-id folder is removed recursively, taking the body, any .msg copy
        /// and every .ma16 attachment with it. GetMesaFilePath creates the folder when missing, so
        /// an e-mail folder may exist just before it is deleted.
        /// </summary>
        public void DeleteRelatedFiles(MesaFileInfo fileInfo)
        {
            if (null != fileInfo)
            {
                string filePath = GetMesaFilePath(fileInfo);

                if (!string.IsNullOrEmpty(filePath))
                {
                    if ((int)MesaUtilities.MesaObjectType.Attachment == fileInfo.ObjectType)
                    {
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                    }
                    else if ((int)MesaUtilities.MesaObjectType.Mail == fileInfo.ObjectType)
                    {
                        // For an email, delete the entire folder that is located in the file system
                        string folderPath = System.IO.Path.GetDirectoryName(filePath);
                        if (System.IO.Directory.Exists(folderPath))
                        {
                            System.IO.Directory.Delete(folderPath, true);
                        }
                    }
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Holds what is needed to locate an object's file: its id, its numeric type, which selects the
    /// layout, and the date whose year and month choose the folder. The path methods set UtcDate to
    /// now in place when it is still DateTime.MinValue.
    /// </summary>
    public class MesaFileInfo
    {
        public Guid ObjectId { get; set; }
        public int ObjectType { get; set; }
        public DateTime UtcDate { get; set; }

    }
}
