/*
 * Dialog that wraps a SecurityControl for editing access level, owner and security table. Most
 * public properties pass straight through to the control, while NameType, LookupData and UserName
 * set the window title. On load the control loads its data, and the Apply button's state is
 * refreshed. OK saves and closes, and Apply saves and keeps the form open. Cancel marks the form
 * as cancelled only when Apply was never used, which makes HasChanges report false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using MesaUtilities;

namespace Mesa.Security
{
  public partial class SecurityForm : Form
  {

    private MRUFormPosition mruFormPosition;
    /// <summary>
    /// Set by Apply, so a later Cancel doesn't hide changes that were already saved.
    /// </summary>
    private bool applyButtonClicked;
    private bool formCancelled;
    private bool showApplyButton = true;

    public SecurityForm()
    {
      InitializeComponent();

      this.mruFormPosition = new MRUFormPosition(this, "SecurityForm");
    }

    public bool ShowApplyButton
    {
      get { return this.showApplyButton; }
      set
      {
        this.showApplyButton = value;
        // Refreshing here makes the panel's visibility follow the property even after the form has
        // loaded.
        this.EnableApplyButton();
      }
    }

    public AccessLevel AccessLevel
    {
      get {return this.securityControl1.AccessLevel;}
      set {this.securityControl1.AccessLevel = value;}
    }

    public bool AccessChanged
    {
      get { return this.securityControl1.AccessChanged; }
    }

    public Guid OwnerId
    {
      get { return this.securityControl1.OwnerId; }
      set { this.securityControl1.OwnerId = value; }
    }

    public bool OwnerChanged
    {
      get { return this.securityControl1.OwnerChanged; }
    }

    public NameGuidType NameType
    {
      set
      {
        this.Text = string.Format("Security for {0}", value.Name);

        this.securityControl1.ObjectId = value.GuidId;
      }
    }

    public LookupData LookupData
    {
      set
      {
        // A null or empty list leaves the title and the control's ObjectList unchanged.
        if (value != null && value.Count > 0)
        {
          LookupData data = value;

          // The title counts every entry, including the ones skipped below. With three entries,
          // one of them Guid.Empty, it reads "3 Items" while the list holds 2 ids.
          this.Text = string.Format("Security for {0:N0} Items", data.Count);

          List<Guid> objectList = new List<Guid>(data.Count);
          NameGuidType nameType = null;

          for (int i = 0; i < data.Count; i++)
          {
            nameType = data[i];

            if (nameType != null && nameType.GuidId != Guid.Empty)
            {
              objectList.Add(nameType.GuidId);
            }
          }

          this.securityControl1.ObjectList = objectList;
        }
      }
    }
  
    public DataTable SecurityTable
    {
      get { return this.securityControl1.SecurityTable; }
      set { this.securityControl1.SecurityTable = value; }
    }

    public bool HasChanges
    {
      get
      {
        // After a Cancel with no earlier Apply, callers see no changes, whatever the control
        // holds.
        if (this.formCancelled)
        {
          return false;
        }

        return this.securityControl1.HasChanges;
      }
    }

    public string UserName
    {
      set
      {
        if (string.IsNullOrEmpty(value) == true)
        {
          this.Text = "Default Security Settings";
          return;
        }

        this.Text = string.Format("Default Security Settings for {0}", value);
      }
    }

    public void SetApi(MesaApiUi mesaApiUi, SecurityType securityType, bool setCustom)
    {
      this.securityControl1.SetApi(mesaApiUi, securityType, setCustom);
    }

    private void SecurityForm_Load(object sender, EventArgs e)
    {
      this.securityControl1.LoadData(true);

      this.EnableApplyButton();
    }

    private void EnableApplyButton()
    {
      this.pnlApplyButton.Visible = showApplyButton;
      // Apply is enabled only while the control reports unsaved changes, and each call re-checks
      // this.
      this.ultraBtnApply.Enabled = this.securityControl1.HasChanges;
    }

    private void ultraBtnOK_Click(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      this.securityControl1.Save();

      Cursor.Current = Cursors.Default;

      // Closing returns DialogResult.OK, which the designer sets on this button.
      this.Close();
    }

    private void securityControl1_SecurityChanged(object sender, EventArgs e)
    {
      this.EnableApplyButton();
    }

    private void ultraBtnApply_Click(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      this.applyButtonClicked = true;

      this.securityControl1.Save();

      Cursor.Current = Cursors.Default;

      this.EnableApplyButton();
    }

    private void ultraBtnCancel_Click(object sender, EventArgs e)
    {
      // Once Apply has saved, Cancel leaves HasChanges reporting the control's state.
      if (this.applyButtonClicked == false)
      {
        this.formCancelled = true;
      }
    }
  }
}
