/*
 * Handles clicks on the Outlook explorer ribbon's buttons. Each Torlaro-tab button handler wraps
 * its work in try/catch and reports failures through AddinExceptionHandler, so exceptions do not
 * escape the click. All handlers read shared state from Globals.ThisAddIn and its
 * CurrentConfiguration.CrmHelp. Attach and Time Entry follow the same order: check VerifyOnline,
 * refresh the session through CheckForSessionAndPromptLogin, require a billable type and a
 * selection, then open a modal form. The TabMail buttons forward to these handlers, so the
 * behaviour is defined once.
 */
using ZenreZo.Models;

using Domain;

using MesaApi;

using MesaUI;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Exception = System.Exception;

namespace DormeNo
{
    public partial class CBExplorerRibbon
    {
        /// <summary>
        /// Wired to the ribbon's Load event in InitializeComponent; it does nothing, so the ribbon
        /// needs no setup at load.
        /// </summary>
        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {

        }

        private void BtnAttachTo_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn thisAddIn = Globals.ThisAddIn;
                // Runs before the session check, so a user who fails VerifyOnline is not asked to
                // log in.
                if(!thisAddIn.VerifyOnline())
                    return;

                // Returns nothing, so the handler carries on whatever the login outcome.
                CheckForSessionAndPromptLogin();

                // Attaching requires a billable type on CrmHelp; without one the handler stops
                // before reading the selection.
                if (thisAddIn.CurrentConfiguration.CrmHelp.BillableType == null)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("A billable item is not defined for your application. Please contact technical support at 555-0100 for assistance.");
                    return;
                }

                IList<cbMailItem> emails = thisAddIn.CurrentConfiguration.CrmHelp.GetSelectedEmails(thisAddIn);
                // A null list and an empty list are treated alike: both show the error message
                // instead of the form.
                if (emails != null && emails.Count > 0)
                {
                    CBAttachForm leForm = new CBAttachForm(thisAddIn, thisAddIn.CurrentConfiguration, emails);
                    // ShowDialog blocks until the attach form closes, so the handler returns only
                    // after the user is done.
                    leForm.ShowDialog();                    
                }
                else
                {
                    AddinExceptionHandler.ShowFormatedErrMsg($"Could not get email(s) to attach.");
                }
            }
            catch (Exception ex)
            {
                // Logs with an empty Guid and a "CBExplorerRibbon BtnAttachTo_Click" context
                // string, then shows the generic message along with the exception text.
                AddinExceptionHandler.HandleException(ex, default(Guid), string.Format("{0} {1}", "CBExplorerRibbon", nameof(BtnAttachTo_Click)));
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnLinkNew_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn thisAddIn = Globals.ThisAddIn;

                Explorer explorer = thisAddIn.Application.ActiveExplorer();                
                // This check comes first, so a user with nothing selected sees this message
                // without an online check or a login prompt.
                if (explorer.Selection.Count == 0)
                {
                    thisAddIn.ShowErrMsg("An e-mail needs to be selected for this operation.");
                    return;
                }

                if (thisAddIn.VerifyOnline() == false)
                    return;

                CheckForSessionAndPromptLogin();

                using (ObjectTypePicker picker = new ObjectTypePicker())
                {
                    picker.Initialize(thisAddIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi);

                    // Needs both OK and a positive ObjectType; cancelling, or an ObjectType of
                    // zero or less, links nothing.
                    if (picker.ShowDialog() == DialogResult.OK && picker.ObjectType > 0)
                    {
                        // Passed by ref as null; whatever LinkNewItemToTorlaro puts in it is not
                        // read afterwards here.
                        Dictionary<string, object> defaultValues = null;
                        thisAddIn.LinkNewItemToTorlaro(picker.ObjectType, ref defaultValues);
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the HandleException overload with two extra flags; no separate
                // ShowFormatedErrMsg call follows, unlike the other handlers.
                AddinExceptionHandler.HandleException(ex, false, true, default(Guid), string.Format("{0} {1}", "CBExplorerRibbon", nameof(BtnLinkNew_Click)));
            }
        }

        private void BtnRemove_Click(object sender, RibbonControlEventArgs e)
        {
            string result = string.Empty;
            try
            {
                ThisAddIn thisAddIn = Globals.ThisAddIn;

                // Unlike Attach and Time Entry, removal skips VerifyOnline and goes straight to
                // the session check.
                CheckForSessionAndPromptLogin();

                if (thisAddIn.CurrentConfiguration.CrmHelp == null)
                {
                    thisAddIn.ShowErrMsg(MesaHelper.ErrorInvalidMesaWorkerOrNotLoggedIn);
                    return;
                }
                if (this == null)
                {
                    thisAddIn.ShowErrMsg(MesaHelper.ErrorInvalidOutlookInstance);
                    return;
                }

                // An empty string from RemoveCrmMessage means nothing to report; any other text is
                // shown to the user.
                result = thisAddIn.CurrentConfiguration.CrmHelp.RemoveCrmMessage(thisAddIn);
                if (result.Length > 0)
                {
                    thisAddIn.ShowErrMsg(result);
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, default(Guid), string.Format("{0} {1}", "CBExplorerRibbon", nameof(BtnRemove_Click)));
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly remote item from Torlaro.  Please contact technical support at 555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnProperties_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn thisAddIn = Globals.ThisAddIn;
                // Opens the settings form after the session check, with no VerifyOnline call.
                CheckForSessionAndPromptLogin();
                PropertyPagesForm leForm = new PropertyPagesForm(thisAddIn, thisAddIn.CurrentConfiguration);
                leForm.ShowDialog();
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, default(Guid), string.Format("{0} {1}", "CBExplorerRibbon", nameof(BtnProperties_Click)));
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-0100 for assistance.", ex.Message);
            }
        }

        private void BtnTimeEntry_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ThisAddIn thisAddIn = Globals.ThisAddIn;
                if (!thisAddIn.VerifyOnline())
                    return;

                CheckForSessionAndPromptLogin();

                if (thisAddIn.CurrentConfiguration.CrmHelp.BillableType == null)
                {
                    AddinExceptionHandler.ShowFormatedErrMsg("A billable item is not defined for your application. Please contact technical support at 555-0100 for assistance.");
                    return;
                }

                // Same selection fetch as the Attach handler, but the list goes to a BillingForm
                // with a true flag.
                IList<cbMailItem> emails = thisAddIn.CurrentConfiguration.CrmHelp.GetSelectedEmails(thisAddIn);
                if (emails != null && emails.Count > 0)
                {
                    BillingForm leForm = new BillingForm(thisAddIn, thisAddIn.CurrentConfiguration, emails, true);
                    leForm.ShowDialog();
                }
                else
                {
                    AddinExceptionHandler.ShowFormatedErrMsg($"Could not get email(s) to attach.");
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, default(Guid), string.Format("{0} {1}", "CBExplorerRibbon", nameof(BtnTimeEntry_Click)));
                AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to properly initialize the Outlook Add-in.  Please contact technical support at 555-0100 for assistance.", ex.Message);
            }
        }

        /// <summary>
        /// button1 to button4 sit on the built-in TabMail tab. They forward to the handlers for the
        /// matching buttons on the Torlaro tab, so both tabs behave the same.
        /// </summary>
        private void button1_Click(object sender, RibbonControlEventArgs e)
        {
            BtnAttachTo_Click(sender, e);
        }

        private void button2_Click(object sender, RibbonControlEventArgs e)
        {
            BtnLinkNew_Click(sender, e);
        }

        private void button3_Click(object sender, RibbonControlEventArgs e)
        {
            BtnRemove_Click(sender, e);
        }

        private void button4_Click(object sender, RibbonControlEventArgs e)
        {
            BtnTimeEntry_Click(sender, e);
        }

        /// <summary>
        /// Decides whether to log in again. With UserData set, _requestManager checks whether its
        /// SessionId is still valid. With UserData null, sessionOk stays false and AttemptLogin
        /// runs. For example, a session reported invalid gives false and leads to one AttemptLogin
        /// call.
        /// </summary>
        private void CheckForSessionAndPromptLogin()
        {
            ThisAddIn thisAddIn = Globals.ThisAddIn;
            bool sessionOk = false;
            try
            {
                if (this._requestManager.UserData != null)
                {
                    sessionOk = this._requestManager.CheckIsValidSession(this._requestManager.UserData.SessionId);
                }
                if (!sessionOk)
                {
                    thisAddIn.CurrentConfiguration.CrmHelp.AttemptLogin();
                }
            }
            catch (Exception)
            {
                // Any exception in the try, including one from the first AttemptLogin, leads to
                // one more login attempt here. An exception from this call reaches the calling
                // click handler's catch.
                thisAddIn.CurrentConfiguration.CrmHelp.AttemptLogin();
            }
        }
    }

}
