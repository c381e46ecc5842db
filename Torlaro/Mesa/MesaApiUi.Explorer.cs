using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// The record window's and the lists' side of MesaApiUi: create rights, deleting a shown record,
    /// uploading listed records and the cancelling of data requests.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>
        /// Whether the signed-in user may create records of the type. A failed check denies.
        /// </summary>
        public bool AllowedToCreate(int objectType)
        {
            try
            {
                return global::MesaApi.OutlookRequestManager.Instance.AllowedToCreate(objectType);
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, false, true, Guid.Empty, "MesaApiUi AllowedToCreate");
                return false;
            }
        }

        /// <summary>
        /// Requests go to the server one at a time on the caller's thread and are not queued, so
        /// there is no pending request to withdraw: one that is under way ends on its own, and the
        /// window that stops waiting for it (its background worker cancelled) drops its answer.
        /// </summary>
        public void CancelRequest()
        {
        }

        /// <summary>
        /// Deletes a record after the user confirms it; the server's refusal is shown. True when the
        /// record was deleted.
        /// </summary>
        public bool MesaObjectDelete(NameGuidType nameType)
        {
            if (nameType == null || nameType.GuidId == Guid.Empty)
            {
                return false;
            }

            string question = string.Format("Do you want to delete the {0} \"{1}\"?",
                Schema.ObjectSingularNameGet(nameType.Type), nameType.Name);
            if (MesaUtils.ShowMsgBoxQuestionYesNo(question, ParentWindow) != DialogResult.Yes)
            {
                return false;
            }

            string err = MesaObjectDelete(nameType.GuidId);
            if (!string.IsNullOrEmpty(err))
            {
                ShowErrMsg(err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uploads the records of a list as a result set and returns its id (Guid.Empty for none).
        /// With an object type of 0 or more only the records of that type are uploaded; -1 takes all.
        /// </summary>
        public Guid ReportingUploadResults(int objectType, NameGuidType_List list)
        {
            List<Guid> ids = new List<Guid>();
            if (list != null)
            {
                foreach (NameGuidType nameType in list)
                {
                    if (nameType != null && nameType.GuidId != Guid.Empty && (objectType < 0 || nameType.Type == objectType)
                        && !ids.Contains(nameType.GuidId))
                    {
                        ids.Add(nameType.GuidId);
                    }
                }
            }
            return ReportingUploadResults(ids);
        }
    }
}
