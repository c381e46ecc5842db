using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Base of the data-bound controls of a plug-in view that MesaControlMgr collects: the item the control
	/// edits, its value, and the selected record it may relate to the shown object.
	/// </summary>
	public class MesaControlBase : CBControlBase
	{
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

		/// <summary>Moves an edit in progress into ItemValue (and Modified); a control that edits in place overrides it.</summary>
		public virtual void ApplyChanges()
		{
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
}
