/*
 * The constructor builds the presenter, whose Initialize reads the saved tabs and at once calls
 * back LoadOptions, so the list is filled before the form is shown. Each list entry wraps an
 * ItemTypeOption with the type's plural name. Move Up and Move Down reorder the entries, and
 * GetOptionList turns the list back into options whose position is the list index. OK has the
 * presenter save the checked options, which it collects through GetOptionList, then closes with
 * DialogResult.OK. Cancel only sets DialogResult.Cancel and saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mesa;

namespace MesaUI
{
    /// <summary>
    /// "Choose Tabs" dialog of a record form's related tabs: the types are checked to show a tab
    /// and moved up or down to order the tabs. OK saves the choice.
    /// </summary>
    public class RelTabsCustomizeView : Form, IRelTabsCustomizeView
    {
        private readonly MesaApiUi _mesaApi;
        private readonly RelTabsCustomizePresenter _presenter;
        private CheckedListBox _lstTypes;
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnOK;
        private Button _btnCancel;
        private Label _lblInfo;

        public RelTabsCustomizeView(MesaApiUi mesaApi, int formObjectType)
        {
            // _mesaApi is assigned before the presenter exists because LoadOptions, reached from
            // the presenter's Initialize, reads _mesaApi.Schema.
            _mesaApi = mesaApi;
            // The controls must exist before the presenter is initialized, since LoadOptions and
            // UpdateButtons use _lstTypes and the buttons.
            InitializeComponent();
            _presenter = new RelTabsCustomizePresenter(formObjectType, this);
            _presenter.Initialize(mesaApi);
        }

        /// <summary>An entry of the list: the option and the type's plural name.</summary>
        private class OptionItem
        {
            public OptionItem(ItemTypeOption option, string name)
            {
                Option = option;
                Name = name;
            }

            public ItemTypeOption Option { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public void LoadOptions(List<ItemTypeOption> options)
        {
            _lstTypes.BeginUpdate();
            try
            {
                _lstTypes.Items.Clear();
                foreach (ItemTypeOption option in options)
                {
                    string name = _mesaApi.Schema.ObjectNameGet(option.ObjectType, true);
                    // A type whose plural name is null or empty is left out of the list, so
                    // GetOptionList never returns it and Save drops it from the saved tabs even if
                    // it was saved as checked.
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    _lstTypes.Items.Add(new OptionItem(option, name), option.Checked);
                }
            }
            finally
            {
                _lstTypes.EndUpdate();
            }
            // Items.Clear leaves no selection (index -1), so after a reload both move buttons
            // start disabled.
            UpdateButtons();
        }

        /// <summary>Adds the listed options in the list's order, with their check state and position.</summary>
        public void GetOptionList(List<ItemTypeOption> options)
        {
            for (int i = 0; i < _lstTypes.Items.Count; i++)
            {
                OptionItem item = (OptionItem)_lstTypes.Items[i];
                // The position is the list index, so the order left by Move Up and Move Down
                // becomes the saved order; an entry moved to the top is saved with position 0.
                options.Add(new ItemTypeOption(item.Option.ObjectType, i, _lstTypes.GetItemChecked(i)));
            }
        }

        private void MoveSelected(int offset)
        {
            MesaUtilities.MesaUtils.MoveSelectedItem(_lstTypes, offset);
        }

        private void UpdateButtons()
        {
            int index = _lstTypes.SelectedIndex;
            // With 3 rows and row 2 selected, Up is on and Down is off (2 < 2 fails); with no
            // selection (-1) both are off.
            _btnUp.Enabled = index > 0;
            _btnDown.Enabled = index >= 0 && index < _lstTypes.Items.Count - 1;
        }

        private void OnUpClick(object sender, EventArgs e)
        {
            MoveSelected(-1);
        }

        private void OnDownClick(object sender, EventArgs e)
        {
            MoveSelected(1);
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void OnOKClick(object sender, EventArgs e)
        {
            // Save runs before Close, while the list still holds the user's order and checks.
            _presenter.Save();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this._lblInfo = new Label();
            this._lstTypes = new CheckedListBox();
            this._btnUp = new Button();
            this._btnDown = new Button();
            this._btnOK = new Button();
            this._btnCancel = new Button();
            this.SuspendLayout();

            this._lblInfo.AutoSize = true;
            this._lblInfo.Location = new Point(9, 9);
            this._lblInfo.Name = "lblInfo";
            this._lblInfo.Text = "Check the tabs to show and order them:";

            this._lstTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._lstTypes.CheckOnClick = true;
            this._lstTypes.IntegralHeight = false;
            this._lstTypes.Location = new Point(12, 28);
            this._lstTypes.Name = "lstTypes";
            this._lstTypes.Size = new Size(220, 260);
            this._lstTypes.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);

            this._btnUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._btnUp.Location = new Point(240, 28);
            this._btnUp.Name = "btnUp";
            this._btnUp.Size = new Size(75, 23);
            this._btnUp.Text = "Move &Up";
            this._btnUp.Click += new EventHandler(this.OnUpClick);

            this._btnDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._btnDown.Location = new Point(240, 57);
            this._btnDown.Name = "btnDown";
            this._btnDown.Size = new Size(75, 23);
            this._btnDown.Text = "Move &Down";
            this._btnDown.Click += new EventHandler(this.OnDownClick);

            this._btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnOK.Location = new Point(159, 298);
            this._btnOK.Name = "btnOK";
            this._btnOK.Size = new Size(75, 23);
            this._btnOK.Text = "OK";
            this._btnOK.Click += new EventHandler(this.OnOKClick);

            this._btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnCancel.DialogResult = DialogResult.Cancel;
            this._btnCancel.Location = new Point(240, 298);
            this._btnCancel.Name = "btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.Text = "Cancel";

            this.AcceptButton = this._btnOK;
            this.CancelButton = this._btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(327, 333);
            this.Controls.Add(this._lblInfo);
            this.Controls.Add(this._lstTypes);
            this.Controls.Add(this._btnUp);
            this.Controls.Add(this._btnDown);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "RelTabsCustomizeView";
            this.Text = "Choose Tabs";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
