/*
 * Handles the buttons on the Outlook mail-read ribbon. Each handler gets the add-in from
 * Globals.ThisAddIn, checks preconditions on its CurrentConfiguration and CrmHelp, such as being
 * online or having a billable type, and then opens a modal form or calls a CrmHelp or add-in
 * method. The button1 to button4 handlers only forward to the named handlers, so each pair of
 * matching buttons runs the same code. Every handler catches its own exceptions and logs them
 * under the label "ReadRibbon" plus the method name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using ZenreZo.Models;
using MesaUI;
using MesaApi;
using ZenreZo;

namespace DormeNo
{
    public partial class ReadRibbon
    {
        private void ReadRibbon_Load(object sender, RibbonUIEventArgs e)
        {

        }

        private void BtnAttachTo_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn appAddIn = Globals.ThisAddIn;

                // Returns with no message of its own when VerifyOnline reports false, so CrmHelp
                // is only used after the online check passes.
                if (!appAddIn.VerifyOnline(false)) return;

                // Checked before any email is fetched, so no attach dialog opens when no billable
                // type is configured.
                if (appAddIn.CurrentConfiguration.CrmHelp.BillableType == null)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("A billable item is not defined for your application. Please contact technical support at 555-555-0100 for assistance.");
                    return;
                }

                // Attach takes the email from the open message window, while time entry uses
                // GetSelectedEmails instead.
                IList<cbMailItem> mail = appAddIn.CurrentConfiguration.CrmHelp.GetOpenWindowEmail(appAddIn);
                // A null list and an empty list get the same message and both stop the handler.
                if (mail == null || mail.Count <= 0)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("Could not get email(s) to attach.");
                    return;
                }

                CBAttachForm form = new CBAttachForm(appAddIn, appAddIn.CurrentConfiguration, mail);
                // Runs modally, so the click handler does not return until the attach form is
                // closed.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                string strMethod = string.Format("{0} {1}", "ReadRibbon", "BtnAttachTo_Click");
                // Logs with Guid.Empty and the combined label, for example "ReadRibbon
                // BtnAttachTo_Click", before the user sees a message.
                AddinExceptionHandler.HandleException(ex, Guid.Empty, strMethod, null);

                // The same generic text is shown for any failure in this handler, and the
                // exception's own message is passed as the second argument.
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnLinkNew_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn appAddIn = Globals.ThisAddIn;

                // check to see if we are online
                if (!appAddIn.VerifyOnline(false)) return;

                // The using block disposes the picker only after the dialog closes and the link
                // call has finished.
                using (ObjectTypePicker objectPickerForm = new ObjectTypePicker())
                {
                    objectPickerForm.Initialize(appAddIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi);

                    // Both conditions must hold: cancelling, or choosing OK with an ObjectType of
                    // 0 or less, ends the handler and links nothing.
                    if (objectPickerForm.ShowDialog() == DialogResult.OK && objectPickerForm.ObjectType > 0)
                    {
                        // Passed by ref starting as null, so LinkNewItemToTorlaro may assign it;
                        // the value is not read afterward here.
                        Dictionary<string, object> sourceKeyValues = null;
                        appAddIn.LinkNewItemToTorlaro(objectPickerForm.ObjectType, ref sourceKeyValues, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                string strMethod = string.Format("{0} {1}", "ReadRibbon", "BtnLinkNew_Click");
                // Unlike the other handlers, this one uses the six-argument HandleException
                // overload and shows no message of its own.
                AddinExceptionHandler.HandleException(ex, false, true, Guid.Empty, strMethod, null);
            }

        }

        private void BtnRemove_Click(object sender, RibbonControlEventArgs e)
        {
            // Declared outside the try so it starts empty on every click.
            string msg = string.Empty;
            try
            {
                ThisAddIn appAddIn = Globals.ThisAddIn;

                // Remove checks for a missing CrmHelp and does not call VerifyOnline, unlike
                // attach and time entry.
                if (appAddIn.CurrentConfiguration.CrmHelp == null) {
                    appAddIn.ShowErrMsg(MesaHelper.ErrorInvalidMesaWorkerOrNotLoggedIn);
                    return;
                }

                if (this == null)
                {
                    appAddIn.ShowErrMsg(MesaHelper.ErrorInvalidOutlookInstance);
                    return;
                }

                // An empty string means there is nothing to report, and any non-empty text is
                // shown to the user as an error.
                msg = appAddIn.CurrentConfiguration.CrmHelp.RemoveCrmMessage(appAddIn);

                if (msg.Length != 0)
                {
                    appAddIn.ShowErrMsg(msg);
                }
            }
            catch (Exception ex)
            {
                string strMethod = string.Format("{0} {1}", "ReadRibbon", "BtnRemove_Click");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, strMethod, null);

                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly remote item from Torlaro.  Please contact technical support at 555-555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnProperties_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn appAddIn = Globals.ThisAddIn;

                // Settings opens without an online check, so it stays usable when the CRM cannot
                // be reached.
                PropertyPagesForm pForm = new PropertyPagesForm(appAddIn, appAddIn.CurrentConfiguration);

                pForm.ShowDialog();
            }
            catch (Exception ex)
            {
                string strMethod = string.Format("{0} {1}", "ReadRibbon", "BtnProperties_Click");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, strMethod, null);

                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnTimeEntry_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {

                ThisAddIn appAddIn = Globals.ThisAddIn;

                if (!appAddIn.VerifyOnline(false)) return;

                if (appAddIn.CurrentConfiguration.CrmHelp.BillableType == null)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("A billable item is not defined for your application. Please contact technical support at 555-555-0100 for assistance.");
                    return;
                }

                // Works on the emails currently selected in Outlook, not the open window's email
                // used by attach.
                IList<cbMailItem> mail = appAddIn.CurrentConfiguration.CrmHelp.GetSelectedEmails(appAddIn);
                if (mail == null || mail.Count <= 0)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("Could not get email(s) to attach.");
                    return;
                }

                BillingForm form = new BillingForm(appAddIn, appAddIn.CurrentConfiguration, mail, true);
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                string strMethod = string.Format("{0} {1}", "ReadRibbon", "BtnTimeEntry_Click");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, strMethod, null);

                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-555-0100 for assistance.", ex.Message);
            }
        }

        /// <summary>
        /// Forwards the original sender and event args unchanged, so the attach logic runs the same
        /// from either tab.
        /// </summary>
        private void button1_Click(object sender, RibbonControlEventArgs e)
        {
            this.BtnAttachTo_Click(sender, e);
        }

        private void button2_Click(object sender, RibbonControlEventArgs e)
        {
            this.BtnLinkNew_Click(sender, e);
        }

        private void button3_Click(object sender, RibbonControlEventArgs e)
        {
            this.BtnRemove_Click(sender, e);
        }

        /// <summary>
        /// button4 sits in the custom tab's email group and runs the time-entry logic of
        /// BtnTimeEntry, which sits in the read-message tab.
        /// </summary>
        private void button4_Click(object sender, RibbonControlEventArgs e)
        {
            this.BtnTimeEntry_Click(sender, e);
        }
    }
}
