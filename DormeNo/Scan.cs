/*
 * Scans Outlook folders that the caller picks, on a background thread, and queues for upload
 * through the configuration's CRM helper each mail item that is neither excluded nor already
 * flagged. The constructor stores the add-in and the configuration, and StartScan must be called
 * next: it shows the status form, resolves the entry IDs into folders in ScanFolderList and starts
 * ScanFunc on a new thread. ScanFunc walks those folders and sends progress to the form through
 * MesaUtils.UIThreadSafe. At the end it uploads the queue, or clears it if the user canceled
 * through the form's CloseNow flag or by answering No to an error prompt.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using MesaUtilities;
using CBModel;

using Domain;

using MesaApi;

namespace DormeNo
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class Scan
	{
		/// <summary>
		/// Decides which items are skipped and supplies the CrmHelp that queues, uploads and clears
		/// messages.
		/// </summary>
		MesaConfiguration currentConfiguration;

		ScanStatusForm ScanStatusForm;

		/// <summary>
		/// Kept as a field so the delegates that run on the form's thread read the folder currently
		/// being scanned.
		/// </summary>
		Outlook.MAPIFolder mapiFolder;
		/// <summary>
		/// StartScan adds resolved folders here and ScanFunc reads them; the code only ever adds to
		/// this list.
		/// </summary>
		ArrayList ScanFolderList;



		public Scan(object outlookApplication, MesaConfiguration currentConfiguration)
		{
            ScanFolderList = new System.Collections.ArrayList();
            try
            {
				// If the object is not a ThisAddIn, the cast throws and the failure is logged and
				// shown to the user.
				this.outlookApplication = (ThisAddIn)outlookApplication;
				this.currentConfiguration = currentConfiguration;
            }
            catch (System.Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, new Guid(), string.Format("{0} constructor", System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                AddinExceptionHandler.ShowFormatedErrMsg("A problem was encountered while scanning mail items.  Here is the error information: " + ex.Message);
            }
        }

		public void StartScan(ArrayList entryIdFolder, ArrayList entryIdStore)
		{
			try
			{
				if (this.outlookApplication != null)
				{
					ScanStatusForm = new ScanStatusForm();
					ScanStatusForm.Show();

					Outlook.NameSpace NS = outlookApplication.Application.GetNamespace("MAPI");
					// The two lists are paired by index, so entryIdStore needs at least as many
					// entries as entryIdFolder. Otherwise indexing throws, the error is caught
					// below, and the status form is already open.
					for (int i=0; i<entryIdFolder.Count; i++)
					{
						ScanFolderList.Add(NS.Session.GetFolderFromID(entryIdFolder[i].ToString(), entryIdStore[i].ToString()));
					}

					// StartScan returns without waiting for the scan to finish.
					System.Threading.ThreadStart t2 = new System.Threading.ThreadStart(ScanFunc);
					System.Threading.Thread ScanThread = new System.Threading.Thread(t2);
					ScanThread.Start();
				}
			}
			catch (System.Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, new Guid(), string.Format("{0} {1}", System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name));
				AddinExceptionHandler.ShowFormatedErrMsg("A problem was encountered while starting the scan of email.  Here is the error information: " + ex.Message);
			}
		}

		private void ScanFunc()
		{
            // Also serves as the error flag: if it is non-empty at the end, the final status
            // reports errors even when the user chose to continue.
            string errMsg = string.Empty;
            MesaUtilities.EMailDirection direction = MesaUtilities.EMailDirection.Incoming;

            int foundInFolder = 0;
            int foundTotal = 0;
            int foundFolders = 0;
            bool isUserCanceled = false;

            System.Windows.Forms.ProgressBar ProgressBarScan = ScanStatusForm.progressBarScan;
            string methodName = string.Format("{0} {1}", System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            // The same Guid is passed to every queue, upload and clear call in this run.
            Guid errorLogGuid = Guid.NewGuid();

			try
			{
                for (int ndx = 0; ndx < ScanFolderList.Count; ndx++)
                {
                    foundFolders++;
                    mapiFolder = (Outlook.MAPIFolder)ScanFolderList[ndx];

					// Check if we are scanning the Sent Folder
					if ( "Sent Items" == mapiFolder.Name )
						direction = MesaUtilities.EMailDirection.Outgoing;
					else
						direction = MesaUtilities.EMailDirection.Incoming;

					// The form's controls are set on the thread that made them.
					MesaUtils.UIThreadSafe(ScanStatusForm, new MethodInvoker(delegate
					{
						// The progress bar is reset for each folder and its maximum is set to that
						// folder's item count.
						ProgressBarScan.Value = 0;
						ProgressBarScan.Minimum = 0;
						ProgressBarScan.Maximum = mapiFolder.Items.Count;
					}));
					// Each folder's count is added to the total when the next folder starts; the
					// last folder's count is added once the scan ends.
					foundTotal += foundInFolder;
					foundInFolder = 0;

                    try
                    {
                        // Outlook Items collections are 1-based, so j runs from 1 through Count
                        // inclusive, and Count is re-read on each pass.
                        for (int j = 1; j <= mapiFolder.Items.Count; j++)
					    {
					        try
                            {
                                // Cancel is checked before each item and again after the item is
                                // queued.
                                if (ScanStatusForm.CloseNow)
                                {
                                    isUserCanceled = true;
                                    break;
                                }

                                // Items that are not mail items come back null and are skipped
                                // without moving the progress bar or the count.
                                Outlook.MailItem mi = mapiFolder.Items[j] as Outlook.MailItem;
                                if (mi == null)
                                    continue;

                                MesaUtils.UIThreadSafe(ScanStatusForm, new MethodInvoker(delegate
                                {
                                    // Raises the maximum if the folder gained items during the
                                    // scan, so Value++ stays within range.
                                    if (ProgressBarScan.Maximum < mapiFolder.Items.Count)
                                        ProgressBarScan.Maximum = mapiFolder.Items.Count;

                                    ProgressBarScan.Value++;
                                    // Counts every mail item seen, including ones skipped below.
                                    // For example, a folder with 3 mail items, one already
                                    // flagged, gives foundInFolder 3 and queues 2.
                                    foundInFolder++;

                                    ScanStatusForm.SetStatus("Processing mail item " + foundInFolder + " of " + mapiFolder.Items.Count + ".", "Processing Folder: " + mapiFolder.Name);
                                    ProgressBarScan.Refresh();
                                }));

                                if (MesaUtilities.BulkItemProcessing.AvoidUpload == currentConfiguration.GetEmailProcessing(mi))
                                    continue;

                                // If the email has already been processed (either uploaded or queued), then
                                // skip it and move on to the next email in the users mailbox.
                                if (currentConfiguration.MesaFlagExists(mi))
                                    continue;

                                // Only queues the message; uploading happens once, after all
                                // folders are scanned.
                                currentConfiguration.CrmHelp.QueueMessageForUpload(mi, direction, errorLogGuid, string.Empty, null);

                                if (ScanStatusForm.CloseNow)
                                {
                                    isUserCanceled = true;
                                    break;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // On a per-item error, Yes moves on to the next item and No
                                // cancels the whole scan.
                                errMsg = string.Format("An error occurred while scanning email items.\r\n\r\nReason: {0}\r\n\r\nWould you like to continue?", ex.Message); 
                                if (DialogResult.Yes != MesaUtils.ShowMsgBoxQuestionYesNo(errMsg))
                                {
                                    isUserCanceled = true;
                                    break;
                                }
                            }
					    }

                        // Only exit the outer loop if and only if the user canceled the operation.
                        if (isUserCanceled)
                            break;
                    }
                    catch (System.Exception ex)
                    {
                        // Catches errors raised outside the per-item try, such as while reading
                        // the folder's items, and asks the same question for the whole folder.
                        MesaApi.AddinExceptionHandler.HandleException(ex, true, new Guid(), methodName);
                        errMsg = string.Format("An error occurred while scanning email items.\r\n\r\nReason: {0}\r\n\r\nWould you like to continue?", ex.Message);
                        if (DialogResult.Yes != MesaUtilities.MesaUtils.ShowMsgBoxQuestionYesNo(errMsg))
                        {
                            isUserCanceled = true;
                            break;
                        }
                    }
                }

                // Only a run that was not canceled uploads the queue; a canceled run clears it, so
                // nothing queued in that run is uploaded.
                if (false == isUserCanceled)
                    currentConfiguration.CrmHelp.UploadQueuedMessages(errorLogGuid);
                else
                    currentConfiguration.CrmHelp.ClearUploadQueue(errorLogGuid);

                ScanStatusForm.SetCancelButtonToClose();
			}
			catch (System.Exception ex)
			{
				errMsg = "An error occurred while scanning email items.";
				AddinExceptionHandler.HandleException(errMsg, ex, true, true, new Guid(), methodName);
			}

            // Adds the last folder's count. For example, with folders of 4 and 6 mail items the
            // total is 4 when the second folder starts and 10 here, giving "Scanned 10 items in 2
            // folders."
            foundTotal += foundInFolder;

            // foundFolders counts each folder that was started, including the one in which the
            // scan was canceled.
            string completionMsg = string.Format("Scanned {0} item{1} in {2} folder{3}.", foundTotal, (foundTotal == 1 ? string.Empty : "s"), foundFolders, (foundFolders== 1 ? string.Empty : "s"));

            if (errMsg.Length > 0)
                ScanStatusForm.SetStatus("Completed scan with errors.", completionMsg);
            else
                ScanStatusForm.SetStatus("Completed scan.", completionMsg);

            ScanStatusForm.SetCancelButtonToClose();
        }
    }
}
