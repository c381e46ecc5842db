/*
 * Shows a checklist dialog in a virtual tree, with an Unlink checkbox column and a Name column,
 * and hands almost all of its behaviour to Form_Unlink_Mgr. OK or Cancel first records a decision
 * in Mgr.SaveBeforeClosing and then closes the form. Closing is forwarded to Mgr.Closing, which
 * reads that flag.
 */
using System;
using System.Windows.Forms;
using MesaUtilities;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;

namespace Mesa
{
  public class Form_UnlinkChildren : Form
  {


     public FenriNor mainForm = null;
     public Form_Unlink_Mgr Mgr = null;
     private MRUFormPosition mruPosition;

    private System.ComponentModel.IContainer components = null;
    private CellEditor cellEditor2;
    private UniversalEditBox universalEditBox1;
    public VirtualTree virtualTree1;
    private Button btnCancel;
    private Button btnOK;
    private Column colName;
    private Column colToBeDeleted;
    private ObjectRowBinding rowBindingNameTypeGuid_Unlink;
    private CellEditor cellEditor1;
    private CheckBox checkBox1;

    /// <summary>
    /// Mgr is assigned before InitializeComponent because every handler wired there dereferences
    /// Mgr when it fires.
    /// </summary>
    public Form_UnlinkChildren(Form_Unlink_Mgr mgr)
    {
      Mgr = mgr;
      InitializeComponent();
      mruPosition = new MRUFormPosition(this, "UnlinkChildren");
    }
    private void btnOK_Click(object sender, EventArgs e)
    {
      // The flag must be set before Close, because Close raises FormClosing, which passes straight
      // to Mgr.Closing.
      Mgr.SaveBeforeClosing = true;
      Close();
    }

    private void virtualTree1_GetRowData(object sender, Infralution.Controls.VirtualTree.GetRowDataEventArgs e)
    {
      NameGuidType_CheckList item = (NameGuidType_CheckList)e.Row.Item;
      // Every row item is cast to NameGuidType_CheckList, the type named in the row binding. Rows
      // whose Type is zero or below get no icon.
      if (item.Type > 0)
      {
        e.RowData.Icon = Mgr.GetIcon(item.Type);
      }
    }

    private void Form_UnlinkChildren_KeyUp(object sender, KeyEventArgs e)
    {
      // KeyPreview is set to true in InitializeComponent, so Ctrl+A reaches this handler even
      // while the tree has focus.
      if (e.Control)
      {
        if (e.KeyCode == Keys.A)
          Mgr.SelectAll();
      }
    }

    private void Form_UnlinkChildren_FormClosing(object sender, FormClosingEventArgs e)
    {
      Mgr.Closing(sender, e);
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      Mgr.SaveBeforeClosing = false;
      Close();
    }

    private void virtualTree1_MouseUp(object sender, MouseEventArgs e)
    {
      Mgr.VirtualTree_MouseUp(sender, e);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
      Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
      this.colName = new Infralution.Controls.VirtualTree.Column();
      this.colToBeDeleted = new Infralution.Controls.VirtualTree.Column();
      this.cellEditor1 = new Infralution.Controls.VirtualTree.CellEditor();
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.virtualTree1 = new Infralution.Controls.VirtualTree.VirtualTree();
      this.cellEditor2 = new Infralution.Controls.VirtualTree.CellEditor();
      this.universalEditBox1 = new Infralution.Controls.UniversalEditBox();
      this.rowBindingNameTypeGuid_Unlink = new Infralution.Controls.VirtualTree.ObjectRowBinding();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.virtualTree1)).BeginInit();
      this.SuspendLayout();
      // 
      // colName
      // 
      this.colName.AutoSizePolicy = Infralution.Controls.VirtualTree.ColumnAutoSizePolicy.AutoSize;
      this.colName.Caption = "Name";
      this.colName.DataField = "Name";
      this.colName.MinWidth = 200;
      this.colName.Name = "colName";
      this.colName.Width = 200;
      // 
      // colToBeDeleted
      // 
      this.colToBeDeleted.Caption = "Unlink";
      this.colToBeDeleted.CellEditor = this.cellEditor1;
      this.colToBeDeleted.CellStyle.HorzAlignment = System.Drawing.StringAlignment.Center;
      this.colToBeDeleted.DataField = "ToBeDeleted";
      this.colToBeDeleted.MinWidth = 40;
      this.colToBeDeleted.Name = "colToBeDeleted";
      this.colToBeDeleted.Width = 40;
      // 
      // cellEditor1
      // 
      this.cellEditor1.CellAlignment = System.Drawing.ContentAlignment.MiddleCenter;
      this.cellEditor1.Control = this.checkBox1;
      this.cellEditor1.DisplayMode = Infralution.Controls.VirtualTree.CellEditorDisplayMode.Always;
      this.cellEditor1.UseCellHeight = false;
      this.cellEditor1.UseCellWidth = false;
      // 
      // checkBox1
      // 
      this.checkBox1.Location = new System.Drawing.Point(0, 0);
      this.checkBox1.Name = "checkBox1";
      this.checkBox1.Size = new System.Drawing.Size(13, 13);
      this.checkBox1.TabIndex = 0;
      // 
      // virtualTree1
      // 
      this.virtualTree1.AllowDrop = true;
      this.virtualTree1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.virtualTree1.Columns.Add(this.colToBeDeleted);
      this.virtualTree1.Columns.Add(this.colName);
      this.virtualTree1.Editors.Add(this.cellEditor1);
      this.virtualTree1.Editors.Add(this.cellEditor2);
      this.virtualTree1.Location = new System.Drawing.Point(12, 12);
      this.virtualTree1.MainColumn = this.colName;
      this.virtualTree1.Name = "virtualTree1";
      this.virtualTree1.RowBindings.Add(this.rowBindingNameTypeGuid_Unlink);
      this.virtualTree1.ShowRootRow = false;
      this.virtualTree1.Size = new System.Drawing.Size(315, 314);
      this.virtualTree1.TabIndex = 0;
      this.virtualTree1.Tag = "Test";
      this.virtualTree1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.virtualTree1_MouseUp);
      this.virtualTree1.GetRowData += new Infralution.Controls.VirtualTree.GetRowDataHandler(this.virtualTree1_GetRowData);
      // 
      // cellEditor2
      // 
      this.cellEditor2.Control = this.universalEditBox1;
      // 
      // universalEditBox1
      // 
      this.universalEditBox1.Location = new System.Drawing.Point(0, 0);
      this.universalEditBox1.Name = "universalEditBox1";
      this.universalEditBox1.Size = new System.Drawing.Size(195, 20);
      this.universalEditBox1.TabIndex = 0;
      // 
      // rowBindingNameTypeGuid_Unlink
      // 
      objectCellBinding1.Column = this.colName;
      objectCellBinding1.Field = "Name";
      objectCellBinding2.Column = this.colToBeDeleted;
      objectCellBinding2.Field = "CheckedItem";
      this.rowBindingNameTypeGuid_Unlink.CellBindings.Add(objectCellBinding1);
      this.rowBindingNameTypeGuid_Unlink.CellBindings.Add(objectCellBinding2);
      this.rowBindingNameTypeGuid_Unlink.Name = "rowBindingNameTypeGuid_Unlink";
      this.rowBindingNameTypeGuid_Unlink.TypeName = "Mesa.NameGuidType_CheckList";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.Location = new System.Drawing.Point(252, 340);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOK.Location = new System.Drawing.Point(175, 340);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 1;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // Form_UnlinkChildren
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(339, 376);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.virtualTree1);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(315, 180);
      this.Name = "Form_UnlinkChildren";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Unlink Items";
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form_UnlinkChildren_KeyUp);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_UnlinkChildren_FormClosing);
      ((System.ComponentModel.ISupportInitialize)(this.virtualTree1)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

  }
}
