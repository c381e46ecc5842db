using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using MesaUtilities;

namespace Mesa
{
  ///-------------------------------------------------------------------------
  /// <summary>Class the customize the accept button.</summary>
  ///
  /// <remarks>
  /// <para>Allow users to customize the installed accept button for Leads, Prospects, and Opportunities.
  /// The user can also customize the complete button for opportunities and the close button for cases.</para>
  /// </remarks>
  public partial class CustomActionForm : Form
  {
    /// <summary>Indicates if the form is loaded</summary>
    private bool loaded = false;

    /// <summary>DataTable which stores the setting</summary>
    private DataTable dtCustomAction = null;

    /// <summary>Reference to the main api/ui</summary>
    private MesaApiUi mesaApiUi = null;

    /// <summary>Current custom action</summary>
    private CustomActions customAction = CustomActions.LeadAccept;

    /// <summary>Constructor</summary>
    public CustomActionForm(MesaApiUi mesaApiUi)
    {
      InitializeComponent();

      this.mesaApiUi = mesaApiUi;
    }

    /// <summary>Handle the load event of the form</summary>
    private void CustomActionForm_Load(object sender, EventArgs e)
    {
      string msg = string.Empty;

      if ((mesaApiUi == null) || (!mesaApiUi.LoggedIn))
      {
        msg = "User not logged in.";
      }
      else if (!mesaApiUi.VerifyUserPermission(UserPermissions.Configure))
      {
        msg = "You do not have permission to customize accept buttons.";
      }

      if (!string.IsNullOrEmpty(msg))
      {
        MesaUtils.ShowErrMsg(msg);
        this.Close();
        // Return is needed because closing does not stop this handler, and the code below uses
        // mesaApiUi.
        return;
      }

      try
      {
        dtCustomAction = mesaApiUi.GetCustomActionInformation(CustomActions.All);
      }
      catch (Exception ex)
      {
        dtCustomAction = null;
        MesaUtils.ShowFormatedErrMsg("Error retrieving accept button settings.", ex.Message);
      }

      // Runs even if retrieval failed; with a null table, ShowCustomAction and AppendChanges skip
      // their work.
      FillObjectList();
    }

    /// <summary>Fill the list of values in the status dropdown</summary>
    private void FillStatusList()
    {
      try
      {
        ultraCboStatus.BeginUpdate();
        ultraCboStatus.Items.Clear();

        int itemType = MesaUtils.GetCustomActionItemType(customAction);

        // A zero or negative item type leaves the status list empty.
        if (itemType > 0)
        {
          List<SchemaItemValue> list = mesaApiUi.GetDropDownValues(itemType, (int)MesaItems.Status);

          if ((list != null) && (list.Count > 0))
          {
            string label = string.Empty;

            for (int i = 0; i < list.Count; i++)
            {
              label = list[i].Label;
              ultraCboStatus.Items.Add(label, label);
            }
          }
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, false, true);
      }
      finally
      {
        // EndUpdate runs even when loading fails, so every BeginUpdate is matched.
        ultraCboStatus.EndUpdate();
      }
    }

    /// <summary>Fill the list of objects</summary>
    private void FillObjectList()
    {
      ultraCboObjectType.Items.Clear();

      string label = string.Empty;

      // lead
      label = mesaApiUi.Schema.ObjectNameGet(MesaObjects.Lead);
      ultraCboObjectType.Items.Add(CustomActions.LeadAccept, label).Appearance.Image = mesaApiUi.ImageManager.GetImage(MesaObjects.Lead, ImageSize.Small);

      // prospect
      label = mesaApiUi.Schema.ObjectNameGet(MesaObjects.Prospect);
      ultraCboObjectType.Items.Add(CustomActions.ProspectAccept, label).Appearance.Image = mesaApiUi.ImageManager.GetImage(MesaObjects.Prospect, ImageSize.Small);

      // opportunity
      label = mesaApiUi.Schema.ObjectNameGet(MesaObjects.Opportunity);
      ultraCboObjectType.Items.Add(CustomActions.OppAccept, label).Appearance.Image = mesaApiUi.ImageManager.GetImage(MesaObjects.Opportunity, ImageSize.Small);

      // This assignment triggers LoadCustomActions, which picks the panel and shows the stored
      // settings for the initial button.
      ultraCboObjectType.Value = customAction;
      // Setting Value above raises ValueChanged and loads the first button while loaded is still
      // false, so AppendChanges skips it and the cleared checkboxes are not recorded as deletions.
      loaded = true;
    }

    /// <summary>Set the text with the lead,prospect,opportunity, case, etc</summary>
    private void SetGroupBoxText()
    {
      string text = string.Empty;
      string action = ultraCboAction.Text.ToLower();
      int schemaObject = -1;

      switch (customAction)
      {
        case CustomActions.LeadAccept:
        case CustomActions.LeadComplete:
          schemaObject = (int)MesaObjects.Lead;
          break;

        case CustomActions.OppAccept:
        case CustomActions.OppComplete:
          schemaObject = (int)MesaObjects.Opportunity;
          break;

        case CustomActions.ProspectAccept:
        case CustomActions.ProspectComplete:
          schemaObject = (int)MesaObjects.Prospect;
          break;

        default:
          break;
      }

      // -1 marks a button that none of the cases matched; the group box is then disabled and the
      // text falls back to the generic wording.
      bool enabled = (schemaObject > 0);

      groupBox1.Enabled = enabled;

      if (enabled)
      {
        string label = MesaSchema.Instance.ObjectNameGet(schemaObject);

        text = string.Format("When I {0} {1} I would like to...", action.ToLower(), label.ToLower());
      }
      else
      {
        text = string.Format("When I hit {0} I would like to...", action.ToLower());
      }

      groupBox1.Text = text;
    }

    /// <summary>Load the custom accept button information</summary>
    private void GetAcceptInformation()
    {
      SetGroupBoxText();
      FillStatusList();
      ShowCustomAction();
    }

    /// <summary>Show the custom accept button information</summary>
    private void ShowCustomAction()
    {
      ultraChkGenerateHistory.Checked = false;
      ultraChkSetAssigned.Checked = false;
      ultraChkSetStatus.Checked = false;
      ultraChkTakeOwner.Checked = false;
      ultraChkCloseSetInactive.Checked = false;
      // Resets to the same default as the designer, so a button without a status row shows
      // "Working".
      ultraCboStatus.Text = "Working";

      if ((dtCustomAction != null) && (dtCustomAction.Rows.Count > 0))
      {
        int iAction = 0;
        int iItemType = 0;
        string sValue = string.Empty;
        DataRow[] rows = null;
        DataRow row = null;
        string filter = string.Format("buttonid = {0}", (int)customAction);

        rows = dtCustomAction.Select(filter);

        if ((rows != null) && (rows.Length > 0))
        {
          for (int i = 0; i < rows.Length; i++)
          {
            row = rows[i];

            if (row.RowState != DataRowState.Deleted)
            {
              iAction = MesaUtilsBase.ParseInteger(row["action"], 0);
              iItemType = MesaUtilsBase.ParseInteger(row["itemtype"], 0);

              // The action is tested first; a SetValue row falls through to the item type checks,
              // which decide between status and assigned-to.
              if (iAction == (int)CustomActionsInfo.TakeOwner)
              {
                ultraChkTakeOwner.Checked = true;
              }
              else if (iAction == (int)CustomActionsInfo.GenerateHistory)
              {
                ultraChkGenerateHistory.Checked = true;
              }
              else if (iAction == (int)CustomActionsInfo.Close)
              {
                // Panel visibility is set in LoadCustomActions before this runs, so a Close row
                // only ticks the box when the close panel is in use.
                if (pnlClose.Visible)
                {
                  ultraChkCloseSetInactive.Checked = true;
                }
              }
              else if (iItemType == (int)MesaItems.Status)
              {
                sValue = MesaUtilsBase.ParseString(row["value"]);
                ultraCboStatus.Text = sValue;
                ultraChkSetStatus.Checked = true;
              }
              else if (iItemType == (int)MesaItems.AssignedToKey)
              {
                ultraChkSetAssigned.Checked = true;
              }
            }
          }
        }
      }
    }

    /// <summary>Append any rows which were changed</summary>
    private void AppendChanges()
    {
      if ((dtCustomAction != null) && (loaded))
      {
        if (pnlAccept.Visible)
        {
          // Gives "*cb_username" for None or Input controls and "*cb_userid" for OptionList; any
          // other control type, or an item type of zero or less, gives an empty string.
          string sAssignedFieldType = GetAssignedToValue();

          // take ownership
          AppendChanges((int)CustomActionsInfo.TakeOwner, ultraChkTakeOwner.Checked, 0, System.DBNull.Value);

          // generate a history
          AppendChanges((int)CustomActionsInfo.GenerateHistory, ultraChkGenerateHistory.Checked, 0, System.DBNull.Value);

          // set the status
          AppendChanges((int)CustomActionsInfo.SetValue, ultraChkSetStatus.Checked, (int)MesaItems.Status, ultraCboStatus.Text);

          // set the assigned field
          AppendChanges((int)CustomActionsInfo.SetValue, ultraChkSetAssigned.Checked, (int)MesaItems.AssignedToKey, sAssignedFieldType);
        }
        else if (pnlClose.Visible)
        {
          AppendChanges((int)CustomActionsInfo.Close, ultraChkCloseSetInactive.Checked, 0, System.DBNull.Value);
        }
      }
    }

    /// <summary>
    /// Get the current datatype of the "assigned to" field
    /// </summary>
    /// <returns></returns>
    private string GetAssignedToValue()
    {
      var implicitValue = string.Empty;
      int iObject = MesaUtils.GetCustomActionItemType(customAction);
      if (iObject > 0)
      {
        var ctrType = MesaSchema.Instance.ItemCtrlTypeGet((int)iObject, (int)MesaItems.AssignedToKey);
        switch (ctrType)
        {
          case ItemCtrlType.None:
          case ItemCtrlType.Input:
            implicitValue = "*cb_username"; break;
          case ItemCtrlType.OptionList:
            implicitValue = "*cb_userid"; break;
        }
      }
      return implicitValue;
    }

    /// <summary>Append a changed row</summary>
    private void AppendChanges(int actionType, bool isChecked, int itemType, object val)
    {
      DataRow[] rows = null;
      DataRow row = null;
      string filter = string.Empty;

      // create the filter
      if (itemType > 0)
      {
        // Status and assigned-to both use SetValue, so itemtype is needed to tell their rows
        // apart; the other actions are keyed by button and action only.
        filter = string.Format("buttonid = {0} AND action = {1} AND itemtype = {2}", (int)customAction, actionType, itemType);
      }
      else
      {
        filter = string.Format("buttonid = {0} AND action = {1}", (int)customAction, actionType);
      }

      // get any row specified by the filter
      rows = dtCustomAction.Select(filter);

      // if a row was found
      if ((rows != null) && (rows.Length > 0))
      {
        // Only the first matching row is updated or deleted; any further rows with the same key
        // stay as they are.
        row = rows[0];

        // if the behavior is being removed
        if (!isChecked)
        {
          // delete the row
          if (row.RowState != DataRowState.Deleted)
          {
            // Deleting a row added during this session removes it outright, while an existing row
            // is marked Deleted so GetChanges sends the removal to the server.
            row.Delete();
          }
        }
        // else the customizated option is being changed
        else if (itemType > 0)
        {
          if (row.RowState == DataRowState.Deleted)
          {
            row.RejectChanges();
          }

          // if the value has changed, update it
          if (!Object.Equals(row["value"], val))
          {
            // Assigning only on a real change keeps untouched rows out of GetChanges, so they are
            // not resent.
            row["value"] = val;
          }
        }
      }
      // if the option does not exist but was checked
      else if (isChecked)
      {
        // A new row is created in the Added state; actions without an item type leave itemtype and
        // value at their column defaults.
        row = dtCustomAction.Rows.Add();
        row["buttonid"] = (int)customAction;
        row["action"] = actionType;

        if (itemType > 0)
        {
          row["itemtype"] = itemType;
          row["value"] = val;
        }
      }
    }

    /// <summary>Save the modified custom action information</summary>
    private void Save()
    {
      // Pending checkbox state is folded into the table first; GetChanges returns null when
      // nothing changed, and then no server call is made.
      try
      {
        // first wrap up any changes
        AppendChanges();

        // grab any rows which are changed
        DataTable dtChanged = dtCustomAction.GetChanges();

        // if any rows were changed
        if ((dtChanged != null) && (dtChanged.Rows.Count > 0))
        {
          // save the changes on the server
          mesaApiUi.SetCustomActionInformation(dtChanged);
        }
      }
      catch (Exception ex)
      {
        MesaUtilities.MesaUtils.ShowFormatedErrMsg("Error saving accept button settings.", ex.Message);
      }
    }

    /// <summary>Handle the change value of the object dropdown</summary>
    private void ultraCboObjectType_ValueChanged(object sender, EventArgs e)
    {
      LoadCustomActions();
    }

    /// <summary>Handle the change event of the action dropdown</summary>
    private void ultraCboAction_ValueChanged(object sender, EventArgs e)
    {
      LoadCustomActions();
    }

    /// <summary>Load any custom actions</summary>
    private void LoadCustomActions()
    {
      // wrap up any changes for a previous type
      AppendChanges();

      // AppendChanges above has to run before customAction is reassigned, because it filters rows
      // by the current button; run afterwards, the old button's checkbox states would be written
      // onto the new button.
      int iAction = MesaUtilsBase.ParseInteger(ultraCboAction.Value, 0);

      if ((ultraCboObjectType.Value != null) && (ultraCboObjectType.Value != System.DBNull.Value))
      {
        // The object dropdown stores each type's Accept value and the action dropdown adds 0 for
        // Accept or 3 for Complete. The switch below only recognises sums that land on a listed
        // member; any other sum leaves both panels as they were.
        customAction = (CustomActions)((int)ultraCboObjectType.Value + iAction);
      }

      switch (customAction)
      {
        case CustomActions.LeadAccept:
        case CustomActions.OppAccept:
        case CustomActions.ProspectAccept:
          pnlAccept.Visible = true;
          pnlClose.Visible = false;
          break;
        case CustomActions.LeadComplete:
        case CustomActions.ProspectComplete:
        case CustomActions.OppComplete:
          pnlAccept.Visible = false;
          pnlClose.Visible = true;
          break;
        default:
          break;
      }
      GetAcceptInformation();
    }

    /// <summary>Handle the click event for the OK button</summary>
    private void ultraBtnOK_Click(object sender, EventArgs e)
    {
      // Save reports its own errors, so the form closes even when saving fails.
      Save();
      this.Close();
    }

    /// <summary>Handle the click event for the Cancel button</summary>
    private void ultraBtnCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>Handle the check changed event of the set status checkbox</summary>
    private void ultraChkSetStatus_CheckedChanged(object sender, EventArgs e)
    {
      // The status combo starts disabled in the designer and follows this checkbox from then on.
      ultraCboStatus.Enabled = ultraChkSetStatus.Checked;
    }
  }
}
