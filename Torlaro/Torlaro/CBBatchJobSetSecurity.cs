/*
 * Applies an owner, an access level and role-based security settings to a list of object ids as a
 * background batch job. DoWork calls SetSecurity, which resolves the owner's SQL id once, builds
 * the role settings string once, then sends the object ids to ServerData.SetSecurityOnObject in
 * comma-separated batches, updating processedCount after each batch. Work starts at the current
 * processedCount and checks NeedToStopBatch between steps, so a stopped job resumes from the
 * recorded progress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Security.Permissions;
using MesaUtilities;

namespace Torlaro
{
    public class CBBatchJobSetSecurity : CBBatchJob
    {
        #region Private Members
        private Guid ownerId = Guid.Empty;
        /// <summary>
        /// Stays -1 until looked up from ownerId; any value below 1 triggers the lookup.
        /// </summary>
        private int ownerSqlId = -1;
        private AccessLevel accessLevel = AccessLevel.Inherit;
        /// <summary>
        /// Built once from securityTable and reused for every batch of the same job.
        /// </summary>
        private string securitySettings = string.Empty;
        private List<Guid> objectList = null;
        private DataTable securityTable = null;
        #endregion


        #region Properties

        public List<Guid> ObjectList
        {
            get
            {
                return objectList;
            }
            set
            {
                objectList = value;

                // Setting the list also sets the job's total to its count, or to 0 for null.
                if (objectList != null)
                {
                    totalCount = objectList.Count;
                }
                else
                {
                    totalCount = 0;
                }
            }
        }
        public Guid OwnerId
        {
            get
            {
                return ownerId;
            }
            set
            {
                ownerId = value;
            }
        }
        public AccessLevel AccessLevel
        {
            get
            {
                return accessLevel;
            }
            set
            {
                accessLevel = value;
            }
        }
        public DataTable SecurityTable
        {
            get
            {
                return securityTable;
            }
            set
            {
                securityTable = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Description and job type are fixed for this kind of job.
        /// </summary>
        public CBBatchJobSetSecurity(BatchJobEventHandler batchJobEventHandler, Guid id)
            : base(batchJobEventHandler, id, "Security Change Batch", BatchJobType.SetObjectSecurity)
        {
        }
        #endregion

        #region Methods
        protected override void DoWork()
        {
            try
            {
                SetSecurity();
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        private void SetSecurity()
        {
            try
            {
                if (NeedToStopBatch())
                    return;

                // With no owner, inherited access and no role rows there is nothing to change, so
                // the job is marked fully processed without any server call.
                if (ownerId == Guid.Empty && accessLevel == AccessLevel.Inherit)
                {
                    if (securityTable == null || securityTable.Rows.Count == 0)
                    {
                        processedCount = totalCount;
                        return;
                    }
                }

                // Nothing is done without an object list or server data, or when every object is
                // already processed.
                if (objectList != null && (processedCount < objectList.Count && ServerData != null))
                {
                    Guid objectId = Guid.Empty;
                    StringBuilder objectIds = new StringBuilder(8000);

                    // The owner's SQL id is fetched only once per job.
                    if (ownerId != Guid.Empty && ownerSqlId < 1)
                    {
                        ownerSqlId = ServerData.GetSqlId(LoggedInUser, ownerId);
                    }

                    if (NeedToStopBatch())
                        return;

                    // now create security settings
                    if (accessLevel == AccessLevel.Unique && securityTable != null && (securityTable.Rows.Count > 0
                        && string.IsNullOrEmpty(securitySettings)))
                    {
                        StringBuilder sbSettings = new StringBuilder(100);
                        DataRow row = null;
                        int roleId = -1;
                        int roleRights = 0;
                        for (int rowCount = 0; rowCount < securityTable.Rows.Count; rowCount++)
                        {
                            row = securityTable.Rows[rowCount];

                            // A deleted row can only be read through its original version, and it
                            // is sent with rights 0; e.g. a row with role 5 and rights 3 plus a
                            // deleted row for role 7 give "5,3;7,0".
                            if (row.RowState == DataRowState.Deleted)
                            {
                                roleId = MesaUtilsBase.ParseInteger(row["roleid", DataRowVersion.Original], -1);
                                roleRights = 0;
                            }
                            else
                            {
                                roleId = MesaUtilsBase.ParseInteger(row["roleid"], -1);
                                roleRights = MesaUtilsBase.ParseInteger(row["rolerights"], 0);
                            }

                            if (sbSettings.Length > 0)
                                sbSettings.Append(";");

                            sbSettings.AppendFormat("{0},{1}", roleId, roleRights);
                        }

                        securitySettings = sbSettings.ToString();
                    }

                    if (NeedToStopBatch())
                        return;

                    for (int listCounter = processedCount; listCounter < objectList.Count; listCounter++)
                    {
                        objectId = objectList[listCounter];

                        // Empty ids are skipped and never sent.
                        if (objectId != Guid.Empty)
                        {
                            if (objectIds.Length > 0)
                                objectIds.Append(",");

                            objectIds.Append(objectId);

                            // Each Guid adds 36 characters plus a comma, so a batch is sent once
                            // it holds 214 ids (36 + 213 × 37 = 7917 characters), keeping the list
                            // near the 8000-character buffer.
                            if (objectIds.Length >= 7900)
                            {
                                // The loop index is passed as the progress value for this batch.
                                SetSecurity(objectIds.ToString(), listCounter);

                                objectIds.Length = 0;

                                if (NeedToStopBatch())
                                    break;
                            }
                        }
                    }

                    if (NeedToStopBatch())
                        return;

                    if (objectIds.Length > 0)
                    {
                        // The remaining ids finish the list, so progress is set to totalCount.
                        SetSecurity(objectIds.ToString(), totalCount);
                    }
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        private void SetSecurity(string objectString, int processedObjects)
        {
            if (NeedToStopBatch())
                return;

            try
            {
                // A failed call is handled here and progress still advances, so one failing batch
                // does not stop the rest.
                ServerData.SetSecurityOnObject(LoggedInUser, objectString, ownerId, ownerSqlId, accessLevel, securitySettings);
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e);
            }

            processedCount = processedObjects;
        }
        #endregion
    }

}
