using System;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// The record window's side of MesaApiUi: create rights, deleting a shown record and the
    /// cancelling of its data requests.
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
    }
}
