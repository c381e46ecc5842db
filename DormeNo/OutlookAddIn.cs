/*
 * Connects the add-in to Outlook windows and mail events for the Torlaro server. When an inspector
 * opens a mail item, the item's Open event is hooked; the first open while online builds or reuses
 * a named command bar in the inspector with four buttons found by tag. Button clicks toggle
 * per-item processing and billing flags stored through the current configuration, and the button
 * faces are then redrawn from those flags. On send the message is queued and uploaded unless
 * auto-attach is off, and a billing dialog may follow; on receipt a comma-separated list of entry
 * IDs is resolved in the inbox store and uploaded. The configuration, the request manager and the
 * button fields are shared by all handlers, and teardown releases the held COM references.
 */
using ZenreZo.Models;
using Domain;
using MesaUtilities;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Mesa;
using MesaApi;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Exception = System.Exception;

namespace DormeNo
{
  public partial class OutlookAddIn
  {
    /// <summary>
    /// Null blocks outgoing upload: Outlook_ItemSend only queues a sent message when this folder is
    /// set.
    /// </summary>
    private MAPIFolder outlookSentItemsFolder;
    private MAPIFolder outlookInboxFolder;
    private NameSpace outlookNamespace;
    private Explorers outlookExplorers;
    private Inspectors outlookInspectors;
    private ItemEvents_10_CloseEventHandler EventCloseInspector;
    
    /// <summary>
    /// Holds the mail item from the most recent NewInspector; OutlookApp_MailItemOpen reads this
    /// field, so a later inspector replaces the item it will initialise.
    /// </summary>
    public MailItem outlookMailItem;
    /// <summary>
    /// Attached in OutlookInspectors_NewInspector and detached in OutlookApp_MailItemOpen after a
    /// successful online check, so toolbar setup runs once per opened item.
    /// </summary>
    public ItemEvents_10_OpenEventHandler EventMailItemOpen;
    public ExplorerEvents_10_ActivateEventHandler EventExplorerActivate;
    
    /// <summary>
    /// Reassigned by InitCRMToolBar and setVisible to the buttons of whichever inspector they last
    /// handled; the state setters and click paths read these fields.
    /// </summary>
    public Microsoft.Office.Core.CommandBarButton cmdBarBtnSelectAddresses;
    public Microsoft.Office.Core.CommandBarButton cmdBarBtnNoUpload;
    public Microsoft.Office.Core.CommandBarButton cmdBarBtnPrivate;
    public Microsoft.Office.Core.CommandBarButton cmdBarBtnDoBilling;
    /// <summary>
    /// Delegates that are subscribed to the buttons' Click events in InitCRMToolBar.
    /// </summary>
    private _CommandBarButtonEvents_ClickEventHandler EventSelectAddressesCrm;
    private _CommandBarButtonEvents_ClickEventHandler EventNoUploadCrm;
    private _CommandBarButtonEvents_ClickEventHandler EventMakePrivateCrm;
    private _CommandBarButtonEvents_ClickEventHandler EventDoBillingCrm;
    private CBRestRequestManager _requestManager;
    private MesaConfiguration currentConfiguration;
    /// <summary>
    /// Guard so a second No Upload click that arrives while the first is being handled returns at
    /// once instead of toggling the flag twice.
    /// </summary>
    private bool processingNoUpload;
    private Microsoft.Office.Core.CommandBars commandBars;
    /// <summary>
    /// Missing.Value, passed to COM methods for optional parameters that are left at their
    /// defaults.
    /// </summary>
    private object omissing;
    private const string ErrorsEmailSelection = "An error occurred while selecting email addresses.\r\n\r\nReason: ";

    /// <summary>
    /// Takes the shared request manager instance once; every session check and server registry read
    /// goes through it.
    /// </summary>
    public OutlookAddIn()
    {
      _requestManager = MesaApi.OutlookRequestManager.Instance;
      omissing = Missing.Value;
    }

    public MesaConfiguration CurrentConfiguration
    {
      get
      {
        return currentConfiguration;
      }
      set
      {
        currentConfiguration = value;
      }
    }

    /// <summary>
    /// Builds the inspector toolbar for a mail item. Button fields are cleared first so that an
    /// early return leaves them null, and the button state setters then do nothing. The explorer
    /// bar lookup only records whether that bar exists; the inspector bar is fetched by name or
    /// created. Sent items get a hidden bar and no buttons. For unsent items, each button is looked
    /// up by its tag and added only if absent, so reopening reuses existing controls. Any failure
    /// is reported through ShowErrMsg.
    /// </summary>
    private void InitCRMToolBar(object outlookItem)
    {
      cmdBarBtnSelectAddresses = null;
      cmdBarBtnNoUpload = null;
      cmdBarBtnPrivate = null;
      cmdBarBtnDoBilling = null;
      // Nothing is built while no configuration is loaded or the add-in is switched off.
      if (currentConfiguration == null || !currentConfiguration.EnabledAddIn)
        return;
      Inspector inspector = null;
      Microsoft.Office.Core.CommandBars existingCmdBars = null;
      Microsoft.Office.Core.CommandBar commandBar = null;
      Microsoft.Office.Core.CommandBars commandBars = null;
      bool explorerBarMissing = false;
      MailItem mailItem = null;
      CheckForSessionAndPromptLogin();
      GC.Collect();
      try
      {
        // The cast throws for non-mail items, and the catch below turns that into an error
        // message.
        mailItem = (MailItem) outlookItem;
        inspector = mailItem.GetInspector;
        commandBars = outlookApp.Application.ActiveExplorer().CommandBars;
        // The CommandBars indexer throws for an unknown name, so an exception here is how a
        // missing explorer bar is detected.
        try
        {
          Microsoft.Office.Core.CommandBar cmdBar = commandBars["TorlaroOutlookAddin"];
        }
        catch
        {
          explorerBarMissing = true;
        }
        existingCmdBars = inspector.CommandBars;
        // Same indexer behaviour: a failed lookup adds a top-positioned bar with that name and
        // reads it back.
        try
        {
          commandBar = existingCmdBars["TorlaroOutlookAddin"];
        }
        catch
        {
          existingCmdBars.Add("TorlaroOutlookAddin", MsoBarPosition.msoBarTop, omissing, omissing);
          commandBar = existingCmdBars["TorlaroOutlookAddin"];
        }
        bool isSent = mailItem.Sent;
        if (isSent)
        {
          commandBar.Visible = false;
        }
        else
        {
          if (commandBar == null)
          {
            commandBar.Visible = false;
            return;
          }
          commandBar.Visible = true;
          cmdBarBtnSelectAddresses = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(Type: omissing, Id: omissing, Tag: "CrmSelectAddresses", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnSelectAddresses == null)
            cmdBarBtnSelectAddresses = (Microsoft.Office.Core.CommandBarButton) commandBar.Controls.Add(MsoControlType.msoControlButton, omissing, omissing, omissing, omissing);
          cmdBarBtnSelectAddresses.DescriptionText = "Lookup and Select Torlaro Addresses";
          cmdBarBtnSelectAddresses.BeginGroup = true;
          cmdBarBtnSelectAddresses.Caption = "CB Addresses";
          cmdBarBtnSelectAddresses.FaceId = 229;
          cmdBarBtnSelectAddresses.Tag = "CrmSelectAddresses";
          cmdBarBtnSelectAddresses.TooltipText = "Lookup and Select Torlaro Addresses";
          cmdBarBtnSelectAddresses.Style = MsoButtonStyle.msoButtonIconAndCaption;
          cmdBarBtnSelectAddresses.OnAction = "!<DormeNo.Connect>";
          cmdBarBtnSelectAddresses.Click += EventSelectAddressesCrm;
          // Each button is configured and then left hidden while the bar itself is shown.
          cmdBarBtnSelectAddresses.Visible = false;
          cmdBarBtnNoUpload = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnNoUpload", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnNoUpload == null)
            cmdBarBtnNoUpload = (Microsoft.Office.Core.CommandBarButton) commandBar.Controls.Add(MsoControlType.msoControlButton, omissing, omissing, omissing, omissing);
          cmdBarBtnNoUpload.DescriptionText = "Specify to not upload the new email to the Torlaro server.";
          cmdBarBtnNoUpload.BeginGroup = true;
          cmdBarBtnNoUpload.Caption = "No Torlaro Upload";
          cmdBarBtnNoUpload.FaceId = 230;
          cmdBarBtnNoUpload.Tag = "cmdBarBtnNoUpload";
          cmdBarBtnNoUpload.TooltipText = "Specify to not upload the new email to the Torlaro server.";
          cmdBarBtnNoUpload.Style = MsoButtonStyle.msoButtonIconAndCaption;
          cmdBarBtnNoUpload.OnAction = "!<DormeNo.Connect>";
          cmdBarBtnNoUpload.Click += EventNoUploadCrm;
          cmdBarBtnNoUpload.Visible = false;
          cmdBarBtnNoUpload.State = MsoButtonState.msoButtonUp;
          cmdBarBtnPrivate = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnPrivate", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnPrivate == null)
            cmdBarBtnPrivate = (Microsoft.Office.Core.CommandBarButton) commandBar.Controls.Add(MsoControlType.msoControlButton, omissing, omissing, omissing, omissing);
          cmdBarBtnPrivate.DescriptionText = "Set the message as private in the Torlaro system.";
          cmdBarBtnPrivate.BeginGroup = true;
          cmdBarBtnPrivate.Caption = "CB Private";
          cmdBarBtnPrivate.FaceId = 174;
          cmdBarBtnPrivate.Tag = "cmdBarBtnPrivate";
          cmdBarBtnPrivate.TooltipText = "Set the message as private in the Torlaro system.";
          cmdBarBtnPrivate.Style = MsoButtonStyle.msoButtonIconAndCaption;
          cmdBarBtnPrivate.OnAction = "!<DormeNo.Connect>";
          cmdBarBtnPrivate.Click += EventMakePrivateCrm;
          cmdBarBtnPrivate.Visible = false;
          cmdBarBtnPrivate.State = MsoButtonState.msoButtonUp;
          cmdBarBtnDoBilling = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnDoBilling", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnDoBilling == null)
            cmdBarBtnDoBilling = (Microsoft.Office.Core.CommandBarButton) commandBar.Controls.Add(MsoControlType.msoControlButton, omissing, omissing, omissing, omissing);
          cmdBarBtnDoBilling.DescriptionText = "Open billing dialog to make time entry after email is sent.";
          cmdBarBtnDoBilling.BeginGroup = true;
          cmdBarBtnDoBilling.Caption = "Open attach dialog upon sending email";
          cmdBarBtnDoBilling.FaceId = 174;
          cmdBarBtnDoBilling.Tag = "cmdBarBtnDoBilling";
          cmdBarBtnDoBilling.TooltipText = "Open billing dialog to make time entry after email is sent.";
          cmdBarBtnDoBilling.Style = MsoButtonStyle.msoButtonIconAndCaption;
          cmdBarBtnDoBilling.OnAction = "!<DormeNo.Connect>";
          cmdBarBtnDoBilling.Click += EventDoBillingCrm;
          cmdBarBtnDoBilling.Visible = false;
          cmdBarBtnDoBilling.State = MsoButtonState.msoButtonUp;
          CheckForSessionAndPromptLogin();
          // Server setting read per open; only a case-insensitive "true" turns billing on for the
          // item, so "True" sets DoBilling while "", "yes" or "1" leave the stored billing flag as
          // it was.
          string registryValue = _requestManager.GetServerRegistryValue("OLAddin", "DoBillingAfterSend", "");
          if (!string.IsNullOrEmpty(registryValue) && registryValue.ToLower() == "true")
          {
            currentConfiguration.SetBillingProcessing(ref mailItem, BillingProcessing.DoBilling);
            SetBillingButtonStates(mailItem);
          }
          // Redraws the No Upload and Private faces from the item's stored processing flag.
          SetProcessingButtonStates(mailItem);
          // When the explorer bar was found the toolbar stays; otherwise the four buttons and the
          // inspector bar are deleted again after setup.
          if (!explorerBarMissing)
            return;
          cmdBarBtnSelectAddresses.Delete(omissing);
          cmdBarBtnNoUpload.Delete(omissing);
          cmdBarBtnPrivate.Delete(omissing);
          cmdBarBtnDoBilling.Delete(omissing);
          commandBar.Delete();
        }
      }
      catch (Exception ex)
      {
        ShowErrMsg("ERROR:  Unable to properly initialize the toolbar.\r\n\r\nReason: " + ex.Message);
      }
    }

    /// <summary>
    /// Returns quietly for a valid session; an invalid session or any exception from the check
    /// leads to a login attempt. An exception from the attempt inside the catch reaches the caller.
    /// </summary>
    private void CheckForSessionAndPromptLogin()
    {
      try
      {
        if (_requestManager.CheckIsValidSession(_requestManager.UserData.SessionId))
          return;
        CurrentConfiguration.CrmHelp.AttemptLogin();
      }
      catch (Exception ex)
      {
        CurrentConfiguration.CrmHelp.AttemptLogin();
      }
    }

    /// <summary>
    /// Mail inspectors get the Open hook and a call to AddToolbar; note items are left alone; any
    /// other item type has the add-in bar and buttons hidden through setVisible.
    /// </summary>
    private void OutlookInspectors_NewInspector(Inspector Inspector)
    {
      try
      {
        if (Inspector.CurrentItem is MailItem)
        {
          outlookMailItem = (MailItem) Inspector.CurrentItem;
          outlookMailItem.Open += EventMailItemOpen;
          AddToolbar(Inspector);
        }
        else
        {
          if (Inspector.CurrentItem is NoteItem)
            return;
          setVisible(Inspector);
        }
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "OutlookInspectors_NewInspector"), null);
        ShowErrMsg("ERROR:  Unable to properly initialize the Torlaro add-in window controls.\r\n\r\nReason: " + ex.Message);
      }
    }

    /// <summary>
    /// Releases the COM references in order, mail item first and application last. Collection and
    /// finalizer waiting run in finally, so they happen even when a release step fails.
    /// </summary>
    public void UninitialiseHandler()
    {
      try
      {
        DisposeObject(outlookMailItem);
        DisposeObject(outlookExplorers);
        DisposeObject(outlookInspectors);
        DisposeObject(outlookNamespace);
        DisposeObject(outlookApp);
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "UninitialiseHandler"), null);
        ShowErrMsg("ERROR:  Unable to properly remove the Torlaro add-in window controls" + ex.Message);
      }
      finally
      {
        GC.Collect();
        GC.WaitForPendingFinalizers();
      }
    }

    /// <summary>
    /// Null references are skipped, and exceptions from the release are swallowed, so one failed
    /// release does not stop the remaining calls in UninitialiseHandler.
    /// </summary>
    private void DisposeObject(object outlookApplication)
    {
      try
      {
        if (outlookApplication == null)
          return;
        Marshal.ReleaseComObject(outlookApplication);
      }
      catch
      {
      }
    }

    public void OutlookInspectorsClose(ref bool cancel)
    {
      DeleteAddinButtons();
    }

    /// <summary>
    /// Works on the currently active inspector rather than one passed in; with no active inspector
    /// or no bar found it returns, and errors are logged and shown.
    /// </summary>
    private void DeleteAddinButtons()
    {
      Microsoft.Office.Core.CommandBar commandBar = null;
      Inspector Inspector = null;
      try
      {
        Inspector = outlookApp.Application.ActiveInspector();
        if (Inspector == null)
          return;
        commandBar = Inspector.CommandBars["TorlaroOutlookAddin"];
        if (commandBar == null)
          return;
        commandBar.Delete();
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "DeleteAddinButtons"), null);
        ShowErrMsg("ERROR: " + ex.Message);
      }
    }

    /// <summary>
    /// Hides the add-in bar and its buttons in the given inspector. Each button lookup sits in its
    /// own try block, so a failure on one still lets the others and the bar be hidden. As a side
    /// effect the button fields now point at this inspector's controls or at null. Errors are
    /// logged through an overload that shows no message box.
    /// </summary>
    public void setVisible(Inspector Inspector)
    {
      Microsoft.Office.Core.CommandBars commandBars = null;
      Microsoft.Office.Core.CommandBar commandBar = null;
      Inspector inspector = null;
      try
      {
        inspector = Inspector;
        if (inspector == null)
          return;
        commandBars = inspector.CommandBars;
        try
        {
          commandBar = commandBars["TorlaroOutlookAddin"];
        }
        catch
        {
          commandBar = null;
        }
        if (commandBar == null)
          return;
        try
        {
          cmdBarBtnSelectAddresses = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "CrmSelectAddresses", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnSelectAddresses != null)
            cmdBarBtnSelectAddresses.Visible = false;
        }
        catch
        {
        }
        try
        {
          cmdBarBtnNoUpload = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnNoUpload", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnNoUpload != null)
            cmdBarBtnNoUpload.Visible = false;
        }
        catch
        {
        }
        try
        {
          cmdBarBtnPrivate = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnPrivate", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnPrivate != null)
            cmdBarBtnPrivate.Visible = false;
        }
        catch
        {
        }
        try
        {
          cmdBarBtnDoBilling = (Microsoft.Office.Core.CommandBarButton) commandBar.FindControl(omissing, omissing, Tag: "cmdBarBtnDoBilling", Visible: omissing, Recursive: omissing);
          if (cmdBarBtnDoBilling != null)
            cmdBarBtnDoBilling.Visible = false;
        }
        catch
        {
        }
        commandBar.Visible = false;
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, false, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "setVisible"), null);
      }
    }

    /// <summary>
    /// Errors go through the configuration when one is loaded, otherwise straight to the exception
    /// handler's formatted message.
    /// </summary>
    public void ShowErrMsg(string msg)
    {
      if (currentConfiguration != null)
        currentConfiguration.ShowErrMsg(msg);
      else
        AddinExceptionHandler.ShowFormatedErrMsg(msg);
    }

    /// <summary>
    /// Handles an outgoing message; Cancel is never set, so the send always goes ahead. If
    /// auto-attach is still on but the add-in is offline, auto-attach is switched off and the
    /// method returns with no upload and no billing. Otherwise the billing choice comes from the
    /// item's stored flag, or from the server setting when none is stored. The message is uploaded
    /// only when every switch allows it, and the billing dialog opens whenever the choice is
    /// DoBilling. Failures are logged only.
    /// </summary>
    private void Outlook_ItemSend(object mailItem, ref bool Cancel)
    {
      try
      {
        MailItem MailItem = mailItem as MailItem;
        if (MailItem == null)
          return;
        CheckForSessionAndPromptLogin();
        // After AutoAttachDisabled becomes true this check is skipped, so later sends go straight
        // to the billing decision without uploading.
        if (!currentConfiguration.AutoAttachDisabled && !Globals.ThisAddIn.VerifyOnline(false))
        {
          currentConfiguration.AutoAttachDisabled = true;
        }
        else
        {
          BillingProcessing result;
          // Example: no stored flag and a server value of "TRUE" gives DoBilling; a missing or any
          // other value gives Normal.
          if (!currentConfiguration.TryGetBillingProcessing(MailItem, out result))
          {
            string registryValue = _requestManager.GetServerRegistryValue("OLAddin", "DoBillingAfterSend", "");
            result = !string.IsNullOrEmpty(registryValue) && registryValue.ToLower() == "true" ? BillingProcessing.DoBilling : BillingProcessing.Normal;
          }
          if (currentConfiguration == null || !currentConfiguration.EnabledAddIn || (!currentConfiguration.AutoAttachOutgoing || outlookSentItemsFolder == null) || currentConfiguration.CrmHelp == null)
          {
            if (result != BillingProcessing.DoBilling)
              return;
            OpenBilling(MailItem);
          }
          else if (currentConfiguration.AutoAttachDisabled)
          {
            if (result != BillingProcessing.DoBilling)
              return;
            OpenBilling(MailItem);
          }
          else
          {
            // Queues the message as outgoing and uploads the queue at once; if CrmHelp then
            // reports no login, further auto-attach is switched off.
            currentConfiguration.CrmHelp.QueueMessageForUpload(MailItem, EMailDirection.Outgoing);
            currentConfiguration.CrmHelp.UploadQueuedMessages();
            if (!currentConfiguration.CrmHelp.LoggedIn())
              currentConfiguration.AutoAttachDisabled = true;
            if (result != BillingProcessing.DoBilling)
              return;
            OpenBilling(MailItem);
          }
        }
      }
      catch (Exception ex)
      {
        string errSource = string.Format("{0} {1}", "OutlookAddIn", "Outlook_ItemSend");
        AddinExceptionHandler.HandleException(ex, new Guid(), errSource, null);
      }
    }

    /// <summary>
    /// While the check reports offline the method returns before detaching, so the next Open event
    /// retries; once online the handler is removed and the toolbar is built for the stored item.
    /// Errors are shown as login failures.
    /// </summary>
    private void OutlookApp_MailItemOpen(ref bool cancel)
    {
      try
      {
        if (!CurrentConfiguration.CrmHelp.VerifyOnline())
          return;
        CheckForSessionAndPromptLogin();
        outlookMailItem.Open -= EventMailItemOpen;
        InitCRMToolBar(outlookMailItem);
      }
      catch (Exception ex)
      {
        ShowErrMsg("ERROR:  Unable to login.\r\n\r\nReason: " + ex.Message);
      }
    }

    private bool EnabledAddIn
    {
      get
      {
        return currentConfiguration.EnabledAddIn;
      }
    }

    /// <summary>
    /// Takes a comma-separated list of entry IDs and resolves each one in the default inbox's
    /// store. The method does nothing without a configuration, CrmHelp or application, or when the
    /// add-in, incoming auto-attach or auto-attach itself is off. Being offline switches
    /// auto-attach off but does not stop this pass. Failures are logged only.
    /// </summary>
    private void Outlook_ItemReceived(string mailList)
    {
      try
      {
        if (currentConfiguration == null || currentConfiguration.CrmHelp == null || (outlookApp == null || !currentConfiguration.EnabledAddIn || (!currentConfiguration.AutoAttachIncoming || currentConfiguration.AutoAttachDisabled)))
          return;
        if (!Globals.ThisAddIn.VerifyOnline(false))
          currentConfiguration.AutoAttachDisabled = true;
        string[] mailIds = mailList.Split(',');
        if (mailIds.Length == 0)
          return;
        string storeId = string.Empty;
        MailItem mailItem = null;
        outlookApp.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
        storeId = outlookApp.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).StoreID;
        // Example: "id1,id2,id3" with the login lost after id2 queues id1 and id2, leaves the
        // loop, and still uploads those two. Entries that do not resolve to a MailItem are
        // skipped.
        for (int index = 0; index < mailIds.Length; ++index)
        {
          mailItem = outlookApp.Application.Session.GetItemFromID(mailIds[index], storeId) as MailItem;
          if (mailItem != null)
            currentConfiguration.CrmHelp.QueueMessageForUpload(mailItem, EMailDirection.Incoming);
          if (!currentConfiguration.CrmHelp.LoggedIn())
          {
            currentConfiguration.AutoAttachDisabled = true;
            break;
          }
        }
        currentConfiguration.CrmHelp.UploadQueuedMessages();
      }
      catch (Exception ex)
      {
        string errSource = string.Format("{0} {1}", "OutlookAddIn", "Outlook_ItemReceived");
        AddinExceptionHandler.HandleException(ex, new Guid(), errSource, null);
      }
    }

    /// <summary>
    /// Toggles AvoidUpload on the active inspector's item: AvoidUpload becomes Normal, and Normal
    /// or MakePrivate becomes AvoidUpload. The flag and the private option share one value, so
    /// turning one on clears the other. The guard is reset after the try/catch, so it is cleared on
    /// both success and failure.
    /// </summary>
    private void CBBNoUpload_Click(Microsoft.Office.Core.CommandBarButton button, ref bool Cancel)
    {
      if (processingNoUpload)
      {
        return;
      }
      processingNoUpload = true;
      Inspector Inspector = null;
      MailItem mailItem = null;
      try
      {
        Inspector = outlookApp.Application.ActiveInspector();
        mailItem = (MailItem) Inspector.CurrentItem;
        BulkItemProcessing flag = currentConfiguration.GetEmailProcessing(mailItem);
        flag = flag == BulkItemProcessing.AvoidUpload ? BulkItemProcessing.Normal : BulkItemProcessing.AvoidUpload;
        currentConfiguration.SetEmailProcessing(ref mailItem, flag);
        SetProcessingButtonStates(mailItem);
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "CBBNoUpload_Click"), null);
        ShowErrMsg("An error occurred while selecting email addresses.\r\n\r\nReason: " + ex.Message);
      }
      processingNoUpload = false;
    }

    /// <summary>
    /// Opens the address dialog seeded with the item's To, CC and BCC lines and its processing
    /// flag; only an OK result writes the addresses and flag back and redraws the buttons. The
    /// online check result is not used, so the dialog opens either way.
    /// </summary>
    private void cmdBarBtnSelectAddresses_Click(Microsoft.Office.Core.CommandBarButton button, ref bool Cancel)
    {
      Inspector Inspector = null;
      MailItem mailItem = null;
      try
      {
        if (currentConfiguration == null)
        {
          ShowErrMsg("Torlaro Outlook Add In Configuration invalid. Unable to perform the process");
        }
        else
        {
          currentConfiguration.CrmHelp.VerifyOnline();
          Inspector = outlookApp.Application.ActiveInspector();
          mailItem = (MailItem) Inspector.CurrentItem;
          BulkItemProcessing emailProcessing = currentConfiguration.GetEmailProcessing(mailItem);
          SelectMesaAddressForm selectMesaAddressForm = new SelectMesaAddressForm(currentConfiguration.CrmHelp.Worker.MesaApiUi);
          selectMesaAddressForm.AddressesTo = mailItem.To;
          selectMesaAddressForm.AddressesCC = mailItem.CC;
          selectMesaAddressForm.AddressesBcc = mailItem.BCC;
          selectMesaAddressForm.EmailProcessingFlag = emailProcessing;
          if (DialogResult.OK == selectMesaAddressForm.ShowDialog())
          {
            mailItem.To = selectMesaAddressForm.AddressesTo;
            mailItem.CC = selectMesaAddressForm.AddressesCC;
            mailItem.BCC = selectMesaAddressForm.AddressesBcc;
            currentConfiguration.SetEmailProcessing(ref mailItem, selectMesaAddressForm.EmailProcessingFlag);
            SetProcessingButtonStates(mailItem);
          }
          selectMesaAddressForm = null;
        }
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "cmdBarBtnSelectAddresses_Click"), null);
        ShowErrMsg("An error occurred while selecting email addresses.\r\n\r\nReason: " + ex.Message);
      }
    }

    /// <summary>
    /// Toggles MakePrivate in the same way: MakePrivate becomes Normal, and Normal or AvoidUpload
    /// becomes MakePrivate.
    /// </summary>
    private void CBBMakePrivate_Click(Microsoft.Office.Core.CommandBarButton button, ref bool Cancel)
    {
      Inspector Inspector = null;
      MailItem mailItem = null;
      try
      {
        if (currentConfiguration == null)
        {
          ShowErrMsg("Torlaro Outlook Add In Configuration invalid. Unable to perform the process");
        }
        else
        {
          Inspector = outlookApp.Application.ActiveInspector();
          mailItem = (MailItem) Inspector.CurrentItem;
          BulkItemProcessing flag = currentConfiguration.GetEmailProcessing(mailItem);
          flag = flag == BulkItemProcessing.MakePrivate ? BulkItemProcessing.Normal : BulkItemProcessing.MakePrivate;
          currentConfiguration.SetEmailProcessing(ref mailItem, flag);
          SetProcessingButtonStates(mailItem);
        }
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "CBBMakePrivate_Click"), null);
        ShowErrMsg("An error occurred while selecting email addresses.\r\n\r\nReason: " + ex.Message);
      }
    }

    /// <summary>
    /// Flips the item's billing flag between DoBilling and Normal and redraws the billing button
    /// face.
    /// </summary>
    private void CBBNDoBilling_Click(Microsoft.Office.Core.CommandBarButton button, ref bool Cancel)
    {
      Inspector Inspector = null;
      MailItem mailItem = null;
      try
      {
        Inspector = outlookApp.Application.ActiveInspector();
        mailItem = (MailItem) Inspector.CurrentItem;
        BillingProcessing flag = currentConfiguration.GetBillingProcessing(mailItem);
        flag = flag == BillingProcessing.DoBilling ? BillingProcessing.Normal : BillingProcessing.DoBilling;
        currentConfiguration.SetBillingProcessing(ref mailItem, flag);
        SetBillingButtonStates(mailItem);
      }
      catch (Exception ex)
      {
        AddinExceptionHandler.HandleException(ex, true, new Guid(), string.Format("{0} {1}", "OutlookAddIn", "CBBNDoBilling_Click"), null);
        ShowErrMsg("An error occurred while selecting email addresses.\r\n\r\nReason: " + ex.Message);
      }
    }

    /// <summary>
    /// Face 220 marks the button whose mode is active, and 174 marks an inactive button; Normal
    /// sets both to 174. Nothing changes unless both buttons and the item exist, and a flag value
    /// outside the three cases leaves both faces as they were.
    /// </summary>
    private void SetProcessingButtonStates(MailItem mailItem)
    {
      if (currentConfiguration == null)
      {
        ShowErrMsg("Torlaro Outlook Add In Configuration invalid. Unable to perform the process");
      }
      else
      {
        if (cmdBarBtnNoUpload == null || cmdBarBtnPrivate == null || mailItem == null)
          return;
        switch (currentConfiguration.GetEmailProcessing(mailItem))
        {
          case BulkItemProcessing.Normal:
            cmdBarBtnNoUpload.FaceId = 174;
            cmdBarBtnPrivate.FaceId = 174;
            break;
          case BulkItemProcessing.AvoidUpload:
            cmdBarBtnNoUpload.FaceId = 220;
            cmdBarBtnPrivate.FaceId = 174;
            break;
          case BulkItemProcessing.MakePrivate:
            cmdBarBtnNoUpload.FaceId = 174;
            cmdBarBtnPrivate.FaceId = 220;
            break;
        }
      }
    }

    /// <summary>
    /// Same face rule for the billing button: 220 for DoBilling and 174 for Normal.
    /// </summary>
    private void SetBillingButtonStates(MailItem mailItem)
    {
      if (currentConfiguration == null)
      {
        ShowErrMsg("Torlaro Outlook Add In Configuration invalid. Unable to perform the process");
      }
      else
      {
        if (cmdBarBtnDoBilling == null || mailItem == null)
          return;
        switch (currentConfiguration.GetBillingProcessing(mailItem))
        {
          case BillingProcessing.Normal:
            cmdBarBtnDoBilling.FaceId = 174;
            break;
          case BillingProcessing.DoBilling:
            cmdBarBtnDoBilling.FaceId = 220;
            break;
        }
      }
    }

    /// <summary>
    /// Checks in order for a login, a defined billable type and an item, stopping with a message at
    /// the first one missing. Otherwise the item is wrapped as a single outgoing entry and the
    /// billing form is shown modally.
    /// </summary>
    private void OpenBilling(MailItem mailItem)
    {
      if (!this.CurrentConfiguration.CrmHelp.LoggedIn())
      {
        AddinExceptionHandler.ShowFormatedErrMsg("You must be logged in to create Billing record.");
      }
      else
      {
        if (this.CurrentConfiguration.CrmHelp.BillableType == null)
        {
          AddinExceptionHandler.ShowFormatedErrMsg("A billable item is not defined for your application. Please contact technical support at 555-0100 for assistance.");
        }
        else
        {
          if (mailItem == null)
          {
            AddinExceptionHandler.ShowFormatedErrMsg("Could not get email(s) to attach.");
          }
          else
          {
            BillingForm billingForm = new BillingForm(this.outlookApp, this.CurrentConfiguration, new cbMailItem[1]{new cbMailItem(mailItem, EMailDirection.Outgoing)}, true);
            billingForm.ShowDialog();
          }
        }
      }
    }

    /// <summary>
    /// Returns for a null inspector or a non-mail item, and shows any exception in a plain message
    /// box.
    /// </summary>
    private void AddToolbar(Inspector inspector)
    {
      try
      {
        if (inspector == null || !(inspector.CurrentItem is MailItem))
          return;
        bool sent = ((MailItem) inspector.CurrentItem).Sent;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }
  }
}
