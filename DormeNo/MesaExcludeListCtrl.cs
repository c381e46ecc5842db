/*
 * Shows the exclude list as a two-column view of address and description, edited through the text
 * boxes and the Add and Remove buttons. SetCurrentConfiguration must come first; without it,
 * FillExcludeList and UpdateExcludeList do nothing. FillExcludeList copies the configuration's
 * table into the view and asks the helper to reload it only when NeedToLoadList is set.
 * UpdateExcludeList rebuilds that table from the view. The changed flag links them: edits set it
 * and a fill or a save clears it, so an untouched list is never written back.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DormeNo
{
    /// <summary>
    /// The settings form's exclude list: the addresses whose mail is not filed automatically. The
    /// list is read from the server when NeedToLoadList is set and written back by UpdateExcludeList
    /// when it was edited.
    /// </summary>
    public class MesaExcludeListCtrl : UserControl
    {
        private MesaConfiguration currentConfiguration;
        private bool changed;
        private ListView lvExcludes;
        private ColumnHeader colEmail;
        private ColumnHeader colDesc;
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblDesc;
        private TextBox txtDesc;
        private Button btnAdd;
        private Button btnRemove;

        public MesaExcludeListCtrl()
        {
            InitializeComponent();
        }

        public bool NeedToLoadList { get; set; }

        public void SetCurrentConfiguration(MesaConfiguration configuration)
        {
            currentConfiguration = configuration;
        }

        public void FillExcludeList()
        {
            if (currentConfiguration == null)
                return;
            // The reload is asked for once, because the flag is cleared after the call and later
            // fills reuse hshTblExcludeList as it stands; when CrmHelp is null the flag stays set
            // and the existing table is shown.
            if (NeedToLoadList && currentConfiguration.CrmHelp != null)
            {
                currentConfiguration.CrmHelp.GetExcludeList();
                NeedToLoadList = false;
            }

            lvExcludes.Items.Clear();
            if (currentConfiguration.hshTblExcludeList != null)
            {
                foreach (DictionaryEntry entry in currentConfiguration.hshTblExcludeList)
                {
                    // Entries whose value is not an ExcludeItem are skipped.
                    ExcludeItem item = entry.Value as ExcludeItem;
                    if (item != null)
                        lvExcludes.Items.Add(new ListViewItem(new string[] { item.Email, item.Desc }));
                }
            }
            // A refill discards unsaved edits, because the view is rebuilt from the configuration
            // and the flag is reset.
            changed = false;
        }

        /// <summary>
        /// Writes the edited list back to the configuration and the server.
        /// </summary>
        public void UpdateExcludeList()
        {
            if (!changed || currentConfiguration == null)
                return;
            // The new table is keyed by address, and the first row with a given address wins.
            Hashtable excludes = new Hashtable(lvExcludes.Items.Count);
            foreach (ListViewItem lvItem in lvExcludes.Items)
            {
                string email = lvItem.SubItems[0].Text;
                if (!excludes.ContainsKey(email))
                    excludes.Add(email, new ExcludeItem(lvItem.SubItems[1].Text, email));
            }
            // The new table replaces the old one whole, so rows removed in the view are gone from
            // the configuration before SaveExcludeList runs.
            currentConfiguration.hshTblExcludeList = excludes;
            currentConfiguration.SaveExcludeList();
            changed = false;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string email = txtEmail.Text.Trim().ToLower();
            if (email.Length == 0)
                return;
            foreach (ListViewItem lvItem in lvExcludes.Items)
            {
                // A duplicate is ignored without a message, and both text boxes keep their
                // contents.
                if (lvItem.SubItems[0].Text == email)
                    return;
            }
            lvExcludes.Items.Add(new ListViewItem(new string[] { email, txtDesc.Text.Trim() }));
            txtEmail.Text = string.Empty;
            txtDesc.Text = string.Empty;
            changed = true;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Removing a row changes SelectedItems, so the loop keeps taking the first selected
            // row until none is left; when nothing is selected, changed stays as it was.
            while (lvExcludes.SelectedItems.Count > 0)
            {
                lvExcludes.Items.Remove(lvExcludes.SelectedItems[0]);
                changed = true;
            }
        }

        private void InitializeComponent()
        {
            this.lvExcludes = new System.Windows.Forms.ListView();
            this.colEmail = new System.Windows.Forms.ColumnHeader();
            this.colDesc = new System.Windows.Forms.ColumnHeader();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.txtDesc = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvExcludes
            // 
            this.lvExcludes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvExcludes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colEmail, this.colDesc });
            this.lvExcludes.FullRowSelect = true;
            this.lvExcludes.Location = new System.Drawing.Point(8, 8);
            this.lvExcludes.Name = "lvExcludes";
            this.lvExcludes.Size = new System.Drawing.Size(512, 250);
            this.lvExcludes.TabIndex = 0;
            this.lvExcludes.View = System.Windows.Forms.View.Details;
            this.colEmail.Text = "E-mail address";
            this.colEmail.Width = 250;
            this.colDesc.Text = "Description";
            this.colDesc.Width = 250;
            // 
            // lblEmail, txtEmail, lblDesc, txtDesc
            // 
            this.lblEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblEmail.Location = new System.Drawing.Point(8, 268);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(90, 20);
            this.lblEmail.Text = "E-mail address:";
            this.txtEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtEmail.Location = new System.Drawing.Point(100, 266);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(250, 20);
            this.txtEmail.TabIndex = 1;
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDesc.Location = new System.Drawing.Point(8, 296);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(90, 20);
            this.lblDesc.Text = "Description:";
            this.txtDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtDesc.Location = new System.Drawing.Point(100, 294);
            this.txtDesc.Name = "txtDesc";
            this.txtDesc.Size = new System.Drawing.Size(250, 20);
            this.txtDesc.TabIndex = 2;
            // 
            // btnAdd, btnRemove
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Location = new System.Drawing.Point(364, 292);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Location = new System.Drawing.Point(445, 292);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // MesaExcludeListCtrl
            // 
            this.Controls.Add(this.lvExcludes);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.txtDesc);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnRemove);
            this.Name = "MesaExcludeListCtrl";
            this.Size = new System.Drawing.Size(528, 342);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
