using System;
using System.Collections.Generic;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// A case's fields, and an e-mail to the contacts linked to the case.
    /// </summary>
    public class Plugin_Case : Plugin_Generic
    {
        public Plugin_Case()
        {
            DesignedForObjectType = MesaTypesBase.Case;
        }

        /// <summary>
        /// Opens a new e-mail addressed to the primary addresses of the case's contacts; nothing
        /// opens when mail is not configured.
        /// </summary>
        public void SendEmail()
        {
            if (MesaApiUi == null || MesaApiUi.ShowMailNotConfiguredError())
                return;

            EMailForm2 emailForm = new EMailForm2(MesaApiUi);
            if (CurrentItem != Guid.Empty)
            {
                LookupData contacts = new LookupData();
                MesaApiUi.MesaObjectGetRelatedList(ref contacts, MesaTypesBase.Contact, CurrentItem);
                List<EmailAddress> emails = MesaApiUi.GetEmailAddresses(contacts.ToGuidList(), true);
                if (emails != null)
                {
                    foreach (EmailAddress email in emails)
                        emailForm.AddRecipient(email.ToRecipient());
                }
            }
            emailForm.Show();
        }
    }
}
