/*
 * Lets the user pick a phone input mask per country, preview it on a sample number, and, with
 * admin permission, add, edit or remove country masks. Each list item added here is keyed by its
 * SchemaMask's DataValue and tagged with that object, while a local DataTable holds a matching
 * row; GetSelectedItemValue links the selected item to its row through curSelectedValue. Selection
 * changes drive the mask combo, the preview editor and the free-form check box, and ApplyMask
 * writes mask changes back to both the tag and the row. On OK only the table's changed rows are
 * sent to the API. SetApi must be called before the form loads, because loading checks permissions
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinListView;

namespace Mesa
{
    public partial class MaskEditForm : Form
    {
        public string SelectedCountry
        {
            get { return selectedCountry; }
            set { selectedCountry = value; }
        }
        /// <summary>
        /// Key (DataValue) of the chosen country; GetSelectedItemValue sets it, and checking free
        /// form clears it to empty.
        /// </summary>
        string selectedCountry = string.Empty;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                // Both copies start equal; ApplyMask shows basePhoneNumber for an empty mask and
                // phoneNumber otherwise.
                phoneNumber = value;
                basePhoneNumber = value;
            }
        }
        string phoneNumber = string.Empty;
        string basePhoneNumber = string.Empty;


        public MaskEditForm()
        {
            InitializeComponent();
            // Load, Add and OK are attached here; the other control events are attached in
            // InitializeComponent.
            this.Load += new EventHandler(this.MaskEditForm_Load);
            this.ultraBtnAdd.Click += new EventHandler(this.ultraBtnAdd_Click);
            this.ultraBtnOK.Click += new EventHandler(this.ultraBtnOK_Click);
        }

        /// <summary>
        /// Set through SetApi and used for the permission check, saving and the DefaultCountry
        /// setting, so it must be set before any of those run.
        /// </summary>
        MesaApiUi mesaApiUi;
        public void SetApi(MesaApiUi mesaApiUi)
        {
            this.mesaApiUi = mesaApiUi;
        }


        /// <summary>
        /// Local copy of the masks, one row per country; the row states decide what OK sends.
        /// </summary>
        DataTable curValues;
        /// <summary>
        /// Row matching the selected item, found by GetSelectedItemValue and cleared after a
        /// remove; ApplyMask, Edit and Remove write through it.
        /// </summary>
        DataRow curSelectedValue;

        void ApplyMask(string inputMask)
        {
            this.mesaMaskEditor1.InputMask = inputMask;
            if (string.IsNullOrEmpty(inputMask))
            {
                this.mesaMaskEditor1.Text = this.basePhoneNumber;
            }
            else
            {
                this.mesaMaskEditor1.Text = this.phoneNumber;
            }
            
            //Set the mask after the combo is changed
            if (this.ultraLvCountry.SelectedItems.Count > 0)
            {
                MesaUtilities.SchemaMask selectedMask = this.ultraLvCountry.SelectedItems[0].Tag as MesaUtilities.SchemaMask;
                // Writing only when the mask differs keeps the row's state unchanged, so OK does
                // not send it.
                if (selectedMask != null && selectedMask.Mask != inputMask)
                {
                    selectedMask.Mask = inputMask;
                
                    if (curSelectedValue != null)
                    {
                        curSelectedValue["mask"] = inputMask;
                    }
                }
            }
        }

        void ResizeListview()
        {
            // The Country column fills the list minus 19 pixels: a 230-pixel list gives a
            // 211-pixel column.
            this.ultraLvCountry.MainColumn.Width = this.ultraLvCountry.Width - 19;
        }

        void SetupAdminControls()
        {
            bool allow = mesaApiUi.VerifyUserPermission(MesaUtilities.UserPermissions.PHONE_MASK_ADMIN);
            this.ultraBtnAdd.Enabled = allow;
            this.ultraBtnEdit.Enabled = allow;
            this.ultraBtnRemove.Enabled = allow;

            // Without PHONE_MASK_ADMIN the list is widened to the Add button's right edge: with
            // Add at 249 + 75 = 324 and the list at left 13, the width becomes 311, and its Resize
            // then sets the column to 292.
            int curHeight = this.ultraLvCountry.Height;
            int newWidth = this.ultraLvCountry.Width;
            if (!allow)
            {
                newWidth = this.ultraBtnAdd.Right - this.ultraLvCountry.Left;
            }
            this.ultraLvCountry.Size = new Size(newWidth, curHeight);
        }

        #region "control_event_handlers"

        /// <summary>
        /// The masks table starts empty: no request of the API reads the saved masks. Its rows are
        /// named as the server's masks table (datavalue, label, countrycode, mask, and its key id).
        /// </summary>
        private void MaskEditForm_Load(object sender, EventArgs e)
        {
            curValues = new DataTable("sysmasks");
            curValues.Columns.Add("datavalue", typeof(string));
            curValues.Columns.Add("label", typeof(string));
            curValues.Columns.Add("countrycode", typeof(string));
            curValues.Columns.Add("mask", typeof(string));
            // Add supplies only the first four values, so new rows keep id null.
            curValues.Columns.Add("id", typeof(int));
            this.ultraLvCountry.MainColumn.Sorting = Sorting.Ascending;
            SetupAdminControls();
        }

        private void ultraBtnAdd_Click(object sender, EventArgs e)
        {
            AddCountryForm addForm = new AddCountryForm();
            addForm.CountryTable = curValues;
            addForm.PhoneNumber = this.mesaMaskEditor1.Text;
            if (addForm.ShowDialog(this) == DialogResult.OK)
            {
                MesaUtilities.SchemaMask itm = addForm.CountryInformation;
                // The new row is in the Added state, so OK sends it.
                curValues.Rows.Add(itm.DataValue, itm.CountryName, itm.CountryCode, itm.Mask);
                UltraListViewItem curItem = this.ultraLvCountry.Items.Add(itm.DataValue, itm.ToString());
                curItem.Tag = itm;
                // Selecting the item runs ItemSelectionChanged, which applies its mask; the
                // dialog's phone number is set afterwards so it replaces the text ApplyMask put in
                // the preview.
                curItem.Activate();
                this.ultraLvCountry.SelectedItems.Clear();
                this.ultraLvCountry.SelectedItems.Add(curItem);
                this.mesaMaskEditor1.Text = addForm.PhoneNumber;
            }
        }

        private void ultraBtnOK_Click(object sender, EventArgs e)
        {
            DataTable changes = curValues.GetChanges();
            // GetChanges returns null when no row changed, which yields an empty error and no save
            // call.
            string err = changes == null ? string.Empty : mesaApiUi.SchemaSaveMasks(changes);
            // The button's DialogResult is OK, so the dialog closes after this handler even when
            // an error was shown.
            if (err.Length > 0)
            {
                global::MesaApi.AddinExceptionHandler.ShowErrMsg(err);
            }
        }

        private void ultraListView1_Resize(object sender, EventArgs e)
        {
            ResizeListview();
        }

        private void ultraCboMask_Leave(object sender, EventArgs e)
        {
            ApplyMask(this.ultraCboMask.Text);
        }

        private void ultraCboMask_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ApplyMask(this.ultraCboMask.Text);
            }
        }

        private void ultraLvCountry_ItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Setting the check box first runs its CheckedChanged handler; with nothing selected
            // that clears the mask and the selected country.
            this.ultraChkUseFreeForm.Checked = this.ultraLvCountry.SelectedItems.Count == 0;
            MesaUtilities.SchemaMask itm = GetSelectedItemValue();
            string inputMask = string.Empty;
            string countryCode = string.Empty;
            if (itm != null)
            {
                inputMask = itm.Mask;
                countryCode = itm.CountryCode;
            }
            this.mesaMaskEditor1.CountryCode = countryCode;
            this.ultraCboMask.Text = inputMask;
            ApplyMask(inputMask);
        }

        MesaUtilities.SchemaMask GetSelectedItemValue()
        {
            MesaUtilities.SchemaMask itm = null;
            if (this.ultraLvCountry.SelectedItems != null && this.ultraLvCountry.SelectedItems.Count > 0)
            {
                itm = this.ultraLvCountry.SelectedItems[0].Tag as MesaUtilities.SchemaMask;
                if (itm != null)
                {
                    // Single quotes are doubled for the Select filter: a DataValue of O'X becomes
                    // datavalue = 'O''X'.
                    string search = string.Format("datavalue = '{0}'", (itm.DataValue ?? string.Empty).Replace("'", "''"));
                    DataRow[] results = curValues.Select(search);
                    if (results != null && results.Length > 0)
                    {
                        curSelectedValue = results[0];
                    }
                    this.selectedCountry = itm.DataValue;
                }
            }

            return itm;
        }

        private void ultraBtnRemove_Click(object sender, EventArgs e)
        {
            int index = -1;
            if (this.ultraLvCountry.SelectedItems.Count > 0)
            {
                index = this.ultraLvCountry.SelectedItems[0].Index;
                this.ultraLvCountry.Items.Remove(this.ultraLvCountry.SelectedItems[0]);
            }

            if (index >= 0 && curSelectedValue != null)
            {
                // Delete drops a row added in this session outright and marks an earlier row
                // Deleted, so GetChanges includes the removal.
                curSelectedValue.Delete();
                curSelectedValue = null;
            }

            // The item that moved into the removed slot is selected: removing index 1 of 3 selects
            // the former third item, while removing the last item leaves nothing selected.
            if (index >= 0 && this.ultraLvCountry.Items.Count > 0 && this.ultraLvCountry.Items.Count > index)
            {
                this.ultraLvCountry.Items[index].Activate();
                this.ultraLvCountry.SelectedItems.Clear();
                this.ultraLvCountry.SelectedItems.Add(this.ultraLvCountry.Items[index]);
            }
        }

        private void ultraBtnEdit_Click(object sender, EventArgs e)
        {
            MesaUtilities.SchemaMask itm = GetSelectedItemValue();
            if (itm != null)
            {
                AddCountryForm editForm = new AddCountryForm();
                // The dialog gets the tagged object itself; after OK the row and item are
                // refreshed from itm's fields, so the dialog's changes must land on that object.
                editForm.CountryInformation = itm;
                editForm.CountryTable = curValues;
                editForm.PhoneNumber = this.mesaMaskEditor1.Text;
                if (editForm.ShowDialog(this) == DialogResult.OK)
                {
                    UltraListViewItem curItem = this.ultraLvCountry.Items[itm.DataValue];
                    
                    curSelectedValue["label"] = itm.CountryName;
                    curSelectedValue["countrycode"] = itm.CountryCode;
                    curSelectedValue["mask"] = itm.Mask;

                    curItem.Value = itm.ToString();
                    curItem.Tag = itm;

                    // Toggling the sort order makes the list sort again using the item's new text.
                    this.ultraLvCountry.MainColumn.Sorting = Sorting.Descending;
                    this.ultraLvCountry.MainColumn.Sorting = Sorting.Ascending;
                    this.ultraLvCountry.Items[itm.DataValue].Activate();
                    this.ultraLvCountry.SelectedItems.Clear();
                    this.ultraLvCountry.SelectedItems.Add(this.ultraLvCountry.Items[itm.DataValue]);
                    // Replaces the preview text that reselecting put in through ApplyMask.
                    this.mesaMaskEditor1.Text = editForm.PhoneNumber;
                }
            }
        }

        private void ultraChkUseFreeForm_CheckedChanged(object sender, EventArgs e)
        {
            if ( this.ultraChkUseFreeForm.Checked )
            {
                // Clearing the selection raises ItemSelectionChanged, which finds no item and
                // keeps the box checked.
                this.ultraLvCountry.SelectedItems.Clear();
                this.ultraCboMask.Value = string.Empty;
                this.mesaMaskEditor1.InputMask = string.Empty;
                this.selectedCountry = string.Empty;
            }
            else if( this.ultraLvCountry.SelectedItems.Count == 0 )
            {
                //If no selection in the value list, try using the selected country and then the default locale
                if (selectedCountry.Length == 0)
                {
                    string tmpVal = string.Empty;
                    // The DefaultCountry user setting wins over the system region, such as US,
                    // whenever it can be read.
                    if (mesaApiUi.GetUserSetting("DefaultCountry", ref tmpVal))
                    {
                        selectedCountry = tmpVal;
                    }
                    else
                    {
                        selectedCountry = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                    }
                }

                // If no item has that key nothing is selected and the box stays unchecked;
                // otherwise selecting it runs ItemSelectionChanged, which unchecks the box and
                // applies the item's mask.
                if (this.ultraLvCountry.Items.Exists(selectedCountry))
                {
                    this.ultraLvCountry.Items[selectedCountry].Activate();
                    this.ultraLvCountry.SelectedItems.Clear();
                    this.ultraLvCountry.SelectedItems.Add(this.ultraLvCountry.Items[selectedCountry]);
                }
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the tooltip manager created in InitializeComponent.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
