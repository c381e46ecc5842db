/*
 * Connects the add-in to Outlook at start-up. InitialiseHandler stores the start class and reads
 * into fields the MAPI session, the default Inbox and Sent Items folders, and the explorer and
 * inspector collections. The item and toolbar delegates are only created here and kept in fields
 * for attaching elsewhere, while the new-inspector, item-send and new-mail events are subscribed
 * at once.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using MesaApi;
using Exception = System.Exception;

namespace DormeNo
{
  public partial class OutlookAddIn
  {
    /// <summary>
    /// The add-in start class; its Application is the running Outlook.
    /// </summary>
    private ThisAddIn outlookApp;

    /// <summary>
    /// Caches Outlook's session, folders and window collections and hooks the events the add-in
    /// handles: new mail, send, inspectors opening and the toolbar buttons.
    /// </summary>
    public void InitialiseHandler(ThisAddIn thisAddIn)
    {
      try
      {
        outlookApp = thisAddIn;
        outlookNamespace = outlookApp.Application.GetNamespace("MAPI");
        outlookInboxFolder = outlookNamespace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
        outlookSentItemsFolder = outlookNamespace.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
        outlookExplorers = outlookApp.Application.Explorers;
        outlookInspectors = outlookApp.Application.Inspectors;

        // Keeping each delegate in a field gives one instance per handler to attach to item and
        // button events outside this method.
        EventMailItemOpen = new ItemEvents_10_OpenEventHandler(OutlookApp_MailItemOpen);
        EventCloseInspector = new ItemEvents_10_CloseEventHandler(OutlookInspectorsClose);
        EventSelectAddressesCrm = new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(cmdBarBtnSelectAddresses_Click);
        EventNoUploadCrm = new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(CBBNoUpload_Click);
        EventMakePrivateCrm = new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(CBBMakePrivate_Click);
        EventDoBillingCrm = new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(CBBNDoBilling_Click);

        // Subscribing comes last, so no handler runs before the session, folder and collection
        // fields above are set.
        outlookInspectors.NewInspector += new InspectorsEvents_NewInspectorEventHandler(OutlookInspectors_NewInspector);
        outlookApp.Application.ItemSend += new ApplicationEvents_11_ItemSendEventHandler(Outlook_ItemSend);
        outlookApp.Application.NewMailEx += new ApplicationEvents_11_NewMailExEventHandler(Outlook_ItemReceived);
      }
      catch (Exception ex)
      {
        // A failure part-way leaves the later fields unset and the later events unhooked; it is
        // logged and shown to the user rather than thrown to Outlook.
        AddinExceptionHandler.HandleException(ex, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "InitialiseHandler"));
        ShowErrMsg("ERROR:  Unable to properly initialize the Torlaro add-in.\r\n\r\nReason: " + ex.Message);
      }
    }
  }
}
