using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using ZenreZo.Models;
using MesaApi;
using MesaUtilities;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DormeNo
{
    /// <summary>
    /// The add-in's start class: Outlook creates it over its Application, raises Startup when it loads
    /// the add-in and Shutdown when it closes. Startup reads the configuration (which creates the
    /// helper and its worker) and hooks Outlook's events through OutlookAddIn.
    /// </summary>
    public partial class ThisAddIn
    {
        private MesaConfiguration currentConfiguration;
        private OutlookAddIn outlookAddIn;

        public MesaConfiguration CurrentConfiguration
        {
            get { return currentConfiguration; }
        }

        public OutlookAddIn OutlookAddIn
        {
            get { return outlookAddIn; }
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                currentConfiguration = new MesaConfiguration(this);
                outlookAddIn = new OutlookAddIn();
                outlookAddIn.CurrentConfiguration = currentConfiguration;
                outlookAddIn.InitialiseHandler(this);

                // Without auto-login the user logs in from the ribbon or the settings form.
                if (currentConfiguration.EnabledAddIn && currentConfiguration.AutoLogin && !currentConfiguration.WorkOffline)
                {
                    currentConfiguration.CrmHelp.AttemptLogin();
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "ThisAddIn", "ThisAddIn_Startup"));
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-0100 for assistance.", ex.Message);
            }
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            try
            {
                if (currentConfiguration != null)
                {
                    currentConfiguration.OnApplicationQuit();
                }
                if (outlookAddIn != null)
                {
                    outlookAddIn.UninitialiseHandler();
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "ThisAddIn", "ThisAddIn_Shutdown"));
            }
        }

        /// <summary>
        /// True when the add-in is enabled and logged in; the helper logs in (or asks for a login)
        /// when it is not. showMessage tells why the add-in is not available.
        /// </summary>
        public bool VerifyOnline(bool showMessage = true)
        {
            if (currentConfiguration == null || currentConfiguration.CrmHelp == null)
            {
                if (showMessage)
                    ShowErrMsg(MesaHelper.ErrorInvalidMesaWorkerOrNotLoggedIn);
                return false;
            }
            if (!currentConfiguration.EnabledAddIn)
            {
                if (showMessage)
                    ShowErrMsg(MesaHelper.ErrorAddInNotEnabled);
                return false;
            }
            return currentConfiguration.CrmHelp.VerifyOnline();
        }

        public void ShowErrMsg(string msg)
        {
            if (currentConfiguration != null)
                currentConfiguration.ShowErrMsg(msg);
            else
                AddinExceptionHandler.ShowFormatedErrMsg(msg);
        }

        /// <summary>
        /// Creates a new Torlaro item of the given type from the chosen mail (the open window's when
        /// fromOpenWindow, else the explorer selection) and files the mails to it.
        /// </summary>
        public void LinkNewItemToTorlaro(int objectType, ref Dictionary<string, object> fieldsToSave, bool fromOpenWindow = false, bool profileDoc = false)
        {
            MesaHelper helper = currentConfiguration.CrmHelp;
            IList<cbMailItem> mails = fromOpenWindow ? helper.GetOpenWindowEmail(this) : helper.GetSelectedEmails(this);
            if (mails == null || mails.Count == 0)
            {
                ShowErrMsg("An e-mail needs to be selected for this operation.");
                return;
            }

            // The new item is named after the other party of the first mail: its sender when
            // incoming, its first recipient when outgoing. The open window's mail comes marked
            // outgoing (GetOpenWindowEmail); a received one is told, as GetSelectedEmails does, by ReceivedByName.
            cbMailItem first = mails[0];
            EMailDirection direction = first.MailDirection;
            if (fromOpenWindow && !String.IsNullOrEmpty(first.MailItem.ReceivedByName))
                direction = EMailDirection.Incoming;
            string displayName;
            string emailAddress;
            if (direction == EMailDirection.Incoming)
            {
                displayName = first.MailItem.SenderName;
                emailAddress = helper.GetSenderEmailAddress(first.MailItem, direction);
            }
            else
            {
                Outlook.Recipient recipient = first.MailItem.Recipients.Count > 0 ? first.MailItem.Recipients[1] : null;
                displayName = recipient != null ? recipient.Name : first.MailItem.To;
                emailAddress = recipient != null ? recipient.Address : first.MailItem.To;
            }

            NameGuidType created = helper.Worker.AddNew(objectType, displayName, emailAddress, ref fieldsToSave, profileDoc);
            if (created == null)
                return;

            Guid uploadId = Guid.NewGuid();
            foreach (cbMailItem mail in mails)
            {
                helper.QueueMessageForUpload(mail.MailItem, mail.MailDirection, uploadId);
            }
            helper.UploadQueuedMessages(uploadId, AttachmentMethod.ManualForceRelationship, created, Guid.Empty, fieldsToSave);
        }

        /// <summary>
        /// The settings form's Scan button: scans the chosen folders (entry ids paired with store ids).
        /// </summary>
        public void CallBackScan(ArrayList entryIdFolder, ArrayList entryIdStore)
        {
            Scan scan = new Scan(this, currentConfiguration);
            scan.StartScan(entryIdFolder, entryIdStore);
        }

        /// <summary>
        /// The ribbons Outlook shows: the explorer's and the read-message window's.
        /// </summary>
        protected RibbonBase[] CreateRibbonObjects()
        {
            return new RibbonBase[] { new CBExplorerRibbon(), new ReadRibbon() };
        }
    }
}
