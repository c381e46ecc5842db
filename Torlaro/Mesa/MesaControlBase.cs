using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Base of the data-bound controls of a plug-in view that MesaControlMgr collects: the item the control
	/// edits, its value, and the selected record it may relate to the shown object.
	/// </summary>
	public class MesaControlBase : CBControlBase, CBPresenter.ICBDesignerControl
	{
		/// <summary>The items kept in the object's properties row (not in its items), by their column.</summary>
		private static readonly Dictionary<int, string> propertyColumns = new Dictionary<int, string>
		{
			{ (int)ObjectField.Status, "inactive" }, { (int)ObjectField.Class, "subtype" },
			{ (int)ObjectField.Created, "created" }, { (int)ObjectField.Modified, "modified" },
			{ (int)ObjectField.Owner, "ownerid" }, { (int)ObjectField.Creator, "creatorid" },
			{ (int)ObjectField.AccessLevel, "access" }, { (int)ObjectField.Priority, "priority" }
		};

		protected MesaApiUi mesaApiUi = null;

		/// <summary>Raised when the control asks the plug-in (and so the record form) for data work.</summary>
		public event MesaDataEventHandler MesaDataWork;

		/// <summary>The item type (field) of the object the control edits.</summary>
		public int ItemValueType { get; set; }

		/// <summary>The value written to the object's item.</summary>
		public object ItemValue { get; set; }

		/// <summary>The record chosen in the control.</summary>
		public NameGuidType Value { get; set; } = new NameGuidType();

		/// <summary>True when the chosen record is related to the object on update.</summary>
		public bool RelateSelection { get; set; }

		/// <summary>True when the value was changed since it was shown or last applied to the object.</summary>
		public bool Modified { get; set; }

		/// <summary>True when the user may not change the value (the record can't be edited).</summary>
		public virtual bool ReadOnly { get; set; }

		public void SetApi(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
		}

		/// <summary>Clears the value before another object is shown.</summary>
		public virtual void ResetData()
		{
			ItemValue = null;
			Value = new NameGuidType();
			Modified = false;
		}

		/// <summary>
		/// Takes the object's value of the item; a record it refers to is the chosen record when the
		/// object's related records hold it. A control that shows the value overrides this.
		/// </summary>
		public virtual void ShowData(MesaObject mesaObj, LookupData related)
		{
			ItemValue = GetItemValue(mesaObj, ItemValueType);
			NameGuidType chosen = (ItemValue is Guid && related != null && related.Count > 0) ? related[(Guid)ItemValue] : null;
			Value = chosen ?? new NameGuidType();
			Modified = false;
		}

		/// <summary>Moves an edit in progress into ItemValue (and Modified); a control that edits in place overrides it.</summary>
		public virtual void ApplyChanges()
		{
		}

		/// <summary>True for the items the object keeps in its properties row (owner, dates, status...).</summary>
		public static bool IsPropertyItem(int itemType)
		{
			return propertyColumns.ContainsKey(itemType);
		}

		/// <summary>
		/// The object's value of an item: a property from its properties row, any other item from its
		/// items (the name is item 1026); null when the object has none.
		/// </summary>
		public static object GetItemValue(MesaObject mesaObj, int itemType)
		{
			if (mesaObj == null)
			{
				return null;
			}
			string column;
			if (propertyColumns.TryGetValue(itemType, out column))
			{
				DataTable properties = mesaObj.DSMesaObject.Tables["properties"];
				return (properties != null && properties.Rows.Count > 0 && properties.Columns.Contains(column)) ? properties.Rows[0][column] : null;
			}
			object value;
			return MesaObjectWorker.GetItem(mesaObj, itemType, out value, null) ? value : null;
		}

		protected void OnMesaDataWork(MesaWorkEventArgs mesaArgs)
		{
			MesaDataEventHandler handler = MesaDataWork;
			if (handler != null)
			{
				handler(mesaArgs);
			}
		}
	}

	/// <summary>
	/// A field of the shown object in a text box: its value as text, a record it refers to by name. What
	/// the user types is applied as the item's new value; look-up fields and the object's properties
	/// (owner, dates...) are shown only.
	/// </summary>
	public class MesaTextCtrl : MesaControlBase
	{
		private readonly TextBox textBox = new TextBox();
		private string shownText = string.Empty;
		private bool editable;
		private bool readOnly;

		public MesaTextCtrl()
		{
			textBox.Dock = DockStyle.Fill;
			Controls.Add(textBox);
			Height = textBox.PreferredHeight;
		}

		public override bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				textBox.ReadOnly = readOnly || !editable;
			}
		}

		public override void ResetData()
		{
			base.ResetData();
			shownText = string.Empty;
			textBox.Text = string.Empty;
		}

		public override void ShowData(MesaObject mesaObj, LookupData related)
		{
			base.ShowData(mesaObj, related);
			int objectType, itemType, subObjectType;
			MesaSchema.Instance.ParseFieldId(FieldId, out objectType, out itemType, out subObjectType);
			SchemaItem item = MesaSchema.Instance.ItemGet(objectType, itemType);
			editable = !IsPropertyItem(ItemValueType) && (item == null || item.LookupType <= 0);
			shownText = TextOf(ItemValue);
			textBox.Text = shownText;
			ReadOnly = readOnly;
		}

		public override void ApplyChanges()
		{
			if (editable && !readOnly && textBox.Text != shownText)
			{
				ItemValue = textBox.Text;
				shownText = textBox.Text;
				Modified = true;
			}
		}

		private string TextOf(object value)
		{
			if (Value.GuidId != Guid.Empty)
			{
				return Value.Name;
			}
			if (value is Guid)
			{
				Guid id = (Guid)value;
				if (id == Guid.Empty)
				{
					return string.Empty;
				}
				bool user = ItemValueType == (int)ObjectField.Owner || ItemValueType == (int)ObjectField.Creator;
				string roleName = (user && mesaApiUi != null) ? mesaApiUi.GetRoleName(id) : string.Empty;
				return roleName.Length > 0 ? roleName : id.ToString();
			}
			return (value == null || value == DBNull.Value) ? string.Empty : Convert.ToString(value);
		}
	}
}
