/*
 * Extends the WinForms ListView into a single-column details list whose items carry a value in
 * their Tag, so callers select items and read the selection by value instead of by item. The one
 * column is kept at the control's width less 21 pixels, recalculated at construction and on each
 * size change only when the width has actually changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Mesa
{
    public class CBListView : ListView
    {
        #region Properties

        /// <summary>
        /// Reads the Tag of the first selected item, or null when nothing is selected; setting it
        /// goes through SelectItem.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedValue
        {
            get
            {
                object value = null;
                if (this.SelectedItem != null)
                {
                    value = this.SelectedItem.Tag;
                }
                return value;
            }
            set
            {
                this.SelectItem(value);
            }
        }

        /// <summary>
        /// First entry of SelectedItems, or null when nothing is selected.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListViewItem SelectedItem
        {
            get
            {
                ListViewItem selectedItem = null;
                if (this.SelectedItems.Count > 0 && this.Items.Count > 0)
                {
                    selectedItem = this.SelectedItems[0];
                }
                return selectedItem;
            }
        }

        public string ColumnText
        {
            get { return mainColumn.Text; }
            set { mainColumn.Text = value; }
        }

        #endregion

        public CBListView()
        {
            InitializeComponent();
            ResizeListViewColumn();
        }

        private void CBListView_SizeChanged(object sender, EventArgs e)
        {
            ResizeListViewColumn();
        }

        #region Methods
        /// <summary>
        /// listWidth starts at 0, so the constructor's call always sets the column; the designer
        /// width of 181 gives a 160-pixel column.
        /// </summary>
        private void ResizeListViewColumn()
        {
            // only do this if something significant changed, because it flickers otherwise
            if (listWidth != this.Width)
            {
                listWidth = this.Width;
                mainColumn.Width = this.Width - 21;
            }
        }

        /// <summary>
        /// Null clears the selection. In single-select mode the selection is cleared, and the first
        /// item whose Tag equals the value by object.Equals is selected and scrolled into view. In
        /// multi-select mode existing selections stay, every matching item is added, and nothing is
        /// scrolled.
        /// </summary>
        public void SelectItem(object value)
        {
            if (value == null)
            {
                this.SelectedItems.Clear();
            }
            else
            {
                if (!this.MultiSelect)
                {
                    this.SelectedItems.Clear();
                }
                ListViewItem item;
                for (int i = 0; i < this.Items.Count; i++)
                {
                    item = this.Items[i];
                    if (object.Equals(item.Tag, value))
                    {
                        item.Selected = true;
                        if (!this.MultiSelect)
                        {
                            break;
                        }
                    }
                }

                // make the selected item visible
                if (!this.MultiSelect)
                {
                    ListViewItem selItem = this.SelectedItem;
                    if (selItem != null)
                    {
                        selItem.EnsureVisible();
                    }
                }
            }
        }

        public ListViewItem AddItem(string text, object value)
        {
            return this.AddItem(text, value, -1);
        }

        /// <summary>
        /// A negative imageIndex leaves the item's ImageIndex untouched; the two-argument overload
        /// relies on this by passing -1.
        /// </summary>
        public ListViewItem AddItem(string text, object value, int imageIndex)
        {
            ListViewItem retval = null;

            retval = this.Items.Add(text);

            retval.Tag = value;
            if (imageIndex >= 0)
            {
                retval.ImageIndex = imageIndex;
            }

            return retval;
         }

        #endregion

        #region Auto Generated Code
        private int listWidth;
        private ColumnHeader mainColumn;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainColumn = new ColumnHeader();
            this.SuspendLayout();
            // 
            // mainColumn
            // 
            this.mainColumn.Text = "";
            // 
            // This
            // 
            this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mainColumn});
            this.FullRowSelect = true;
            this.Size = new System.Drawing.Size(181, 184);
            this.View = System.Windows.Forms.View.Details;
            this.SizeChanged += new System.EventHandler(this.CBListView_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
