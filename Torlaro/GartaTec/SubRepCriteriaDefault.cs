/*
 * Offers a criteria panel where the user picks a field of one object type, a date value and an
 * active status. The constructor builds a FindObject for the object type, then fills the status
 * and field drop-downs from fixed values and from that object's fields. Changes to the field,
 * status or date are passed on as the Changed event. GetConditions turns the selected field into a
 * condition. StructureToScreen and ScreenToStructure do nothing, so no choice made here is saved
 * in SubReportInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FindObject;
using Mesa;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// Default criteria panel: a field of the object type, a date value shown only for date fields,
	/// and an active status.
	/// </summary>
	public class SubRepCriteriaDefault : UserControl, ISubreportCriteria
	{
		#region Private variables
		/// <summary>
		/// Built in the constructor from the object type and API. Its Fields list is the only
		/// source of the field drop-down.
		/// </summary>
		private FindObject.FindObject _findobject;
		private int _objecttype = 0;
		private MesaApiUi _mesaApiUi = null;

        private System.ComponentModel.IContainer components;
        private DateSelectorCtrl2 dateCustom;
        private ComboBox cbStatus;
        private Label label1;
        private Label lblOwner;
        private ComboBox cbxOwner;
        private ComboBox cbFields;
        private Label lblField;
        private Label label3;
        private GroupBox gbxCustom;

		#endregion


		#region Events
		public event SubRepCriteriaDefaultChanged Changed;
		#endregion Events
        
		#region Constructors
		public SubRepCriteriaDefault(int objecttype, MesaApiUi mesaApiUi)
		{
			InitializeComponent();

            // Hooked before the fields load, unlike the status and date handlers.
            this.cbFields.SelectedValueChanged += new EventHandler(this.OnFieldChanged);

			this._objecttype = objecttype;
			this._mesaApiUi = mesaApiUi;

			// Must run before LoadDropDownFields, which reads _findobject.Fields.
			_findobject = new FindObject.FindObject(objecttype, (Mesa.MesaApi)_mesaApiUi);
			LoadDropDownStatus();
			LoadDropDownFields();

			// Hooked only after LoadDropDownStatus, so setting SelectedIndex to 0 there raises no
			// Changed.
			cbStatus.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			dateCustom.DateChanged += new DateChangeEventHandler(this.OnDateChanged);
		}

		#endregion Constructors

		#region Event methods

        private void OnFieldChanged(object sender, EventArgs e)
        {
            // Every item that LoadDropDownFields adds is a Field, so the cast holds. When nothing
            // is selected, null passes through the cast and is handled below.
            Field f = (Field)this.cbFields.SelectedItem;

            // The date value is hidden when no field is selected or the field is not a date.
            this.dateCustom.Visible = f != null && f.DataType is DataTypeDate;

            if (Changed != null)
            {
                EventArgs args = new EventArgs();
                // Raised synchronously, on the UI thread.
                Changed(this, args);
            }
        }

        /// <summary>
        /// Raises Changed the same way OnFieldChanged does, but leaves the visibility of the date
        /// value alone.
        /// </summary>
        private void OnDateChanged(object sender, EventArgs e)
        {
            if (Changed != null)
            {
                EventArgs args = new EventArgs();
                Changed(this, args);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if(Changed != null)
			{
				EventArgs args = new EventArgs();
				Changed(this, args);
			}
		}
		#endregion Event methods

		#region Private methods
		private void LoadDropDownStatus()
		{
			// BeginUpdate and EndUpdate bracket the refill so the list is not redrawn after each
			// added item.
			cbStatus.BeginUpdate();
			cbStatus.Items.Clear();
			cbStatus.Items.Add(ActiveObjects.Active);
			cbStatus.Items.Add(ActiveObjects.Inactive);
			cbStatus.Items.Add(ActiveObjects.Concealed);
			// Active, the first item, is the default status.
			cbStatus.SelectedIndex = 0;
			cbStatus.EndUpdate();
		}

		private void LoadDropDownFields()
		{
			cbFields.BeginUpdate();
			cbFields.Items.Clear();
			int iTextWidth = this.cbFields.Width;

			using (Graphics g = cbFields.CreateGraphics())
			{
				// Each kept field is added as the Field object itself, not as its text. That lets
				// OnFieldChanged and GetConditions cast SelectedItem straight back to Field.
				foreach (Field f in _findobject.Fields)
				{
					// File, secured, effects, calculation, agreement and lead items are never
					// offered as fields.
					if (f.ItemType != ViewItemType.File && f.ItemType != ViewItemType.Secured
						&& f.ItemType != ViewItemType.Effects && f.ItemType != ViewItemType.Calculation
							&& f.ItemType != ViewItemType.Agreement && f.ItemType != ViewItemType.Lead)
					{
						cbFields.Items.Add(f);
						SizeF size = new SizeF();
						iTextWidth = Math.Max((int)size.Width + 20, iTextWidth);
					}
				}
			}
			cbFields.EndUpdate();
		}

		/// <summary>
		/// Yields at most one condition, using the Today operator on the selected field, and an
		/// empty list when no field is selected.
		/// </summary>
		private void GetConditions(out List<Condition> conditions)
		{
			conditions = new List<Condition>();

			Field field = (Field)cbFields.SelectedItem;
			if (field != null)
			{
				// A new operator is built on every call, and it is always tied to
				// DataTypeDate.Singleton, whatever the data type of the selected field is.
				Operator _operator = new Operator(OperatorType.Today, "Today", DataTypeDate.Singleton);
				Condition condition = new Condition(field, _operator, string.Empty, string.Empty, "2", true);
				conditions.Add(condition);
			}
		}

		/// <summary>
		/// The default panel stores nothing in SubReportInfo and restores nothing from it.
		/// </summary>
		public void StructureToScreen(SubReportInfo subReportInfo)
		{
		}
		public void ScreenToStructure(ref SubReportInfo subReportInfo)
		{
		}

		#endregion Private methods

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
            this.dateCustom = new Mesa.DateSelectorCtrl2();
            this.cbStatus = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblOwner = new System.Windows.Forms.Label();
            this.cbxOwner = new System.Windows.Forms.ComboBox();
            this.cbFields = new System.Windows.Forms.ComboBox();
            this.lblField = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.gbxCustom = new System.Windows.Forms.GroupBox();
            this.gbxCustom.SuspendLayout();
            this.SuspendLayout();
            // 
            // dateCustom
            // 
            this.dateCustom.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.dateCustom.BackColor = System.Drawing.Color.Transparent;
            this.dateCustom.Location = new System.Drawing.Point(55, 53);
            this.dateCustom.Name = "dateCustom";
            this.dateCustom.ShowDateRange = false;
            this.dateCustom.Size = new System.Drawing.Size(185, 21);
            this.dateCustom.TabIndex = 0;
            // 
            // cbStatus
            // 
            this.cbStatus.FormattingEnabled = true;
            this.cbStatus.Location = new System.Drawing.Point(350, 54);
            this.cbStatus.Name = "cbStatus";
            this.cbStatus.Size = new System.Drawing.Size(185, 21);
            this.cbStatus.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(273, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Active status:";
            // 
            // lblOwner
            // 
            this.lblOwner.AutoSize = true;
            this.lblOwner.Location = new System.Drawing.Point(273, 26);
            this.lblOwner.Name = "lblOwner";
            this.lblOwner.Size = new System.Drawing.Size(41, 13);
            this.lblOwner.TabIndex = 4;
            this.lblOwner.Text = "Owner:";
            // 
            // cbxOwner
            // 
            this.cbxOwner.FormattingEnabled = true;
            this.cbxOwner.Location = new System.Drawing.Point(350, 25);
            this.cbxOwner.Name = "cbxOwner";
            this.cbxOwner.Size = new System.Drawing.Size(185, 21);
            this.cbxOwner.TabIndex = 5;
            // 
            // cbFields
            // 
            this.cbFields.FormattingEnabled = true;
            this.cbFields.Location = new System.Drawing.Point(64, 24);
            this.cbFields.Name = "cbFields";
            this.cbFields.Size = new System.Drawing.Size(185, 21);
            this.cbFields.TabIndex = 2;
            // 
            // lblField
            // 
            this.lblField.AutoSize = true;
            this.lblField.Location = new System.Drawing.Point(16, 26);
            this.lblField.Name = "lblField";
            this.lblField.Size = new System.Drawing.Size(32, 13);
            this.lblField.TabIndex = 1;
            this.lblField.Text = "Field:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 55);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Value:";
            // 
            // gbxCustom
            // 
            this.gbxCustom.Controls.Add(this.dateCustom);
            this.gbxCustom.Location = new System.Drawing.Point(9, -2);
            this.gbxCustom.Name = "gbxCustom";
            this.gbxCustom.Size = new System.Drawing.Size(256, 90);
            this.gbxCustom.TabIndex = 0;
            this.gbxCustom.TabStop = false;
            this.gbxCustom.Text = " Custom ";
            // 
            // SubRepCriteriaDefault
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblField);
            this.Controls.Add(this.cbFields);
            this.Controls.Add(this.gbxCustom);
            this.Controls.Add(this.cbxOwner);
            this.Controls.Add(this.lblOwner);
            this.Controls.Add(this.cbStatus);
            this.Controls.Add(this.label1);
            this.Name = "SubRepCriteriaDefault";
            this.Size = new System.Drawing.Size(555, 106);
            this.gbxCustom.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
