using System.Windows.Forms;
using CBPresenter;
using Mesa;

namespace Host
{
	/// <summary>
	/// The fields of the plug-in a design surface shows: finds the plug-in's label of a field.
	/// </summary>
	public class DesignerFields
	{
		private readonly MesaApiUi _mesaApiUi;
		private readonly WinViewBase _plugIn;

		public DesignerFields(MesaApiUi mesaApiUi, WinViewBase plugIn)
		{
			_mesaApiUi = mesaApiUi;
			_plugIn = plugIn;
		}

		/// <summary>The plug-in's label bound to fieldId, or null.</summary>
		public Control GetLabelCtrl(string fieldId)
		{
			return _plugIn == null || string.IsNullOrEmpty(fieldId) ? null : FindLabel(_plugIn.Controls, fieldId);
		}

		private static Control FindLabel(Control.ControlCollection controls, string fieldId)
		{
			foreach (Control control in controls)
			{
				FieldLabel label = control as FieldLabel;
				if (label != null && label.FieldId == fieldId)
					return label;
				Control found = FindLabel(control.Controls, fieldId);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
