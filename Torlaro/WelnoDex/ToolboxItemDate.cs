using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemDate ), "Resources.DateField.bmp" ) ]
	public class ToolboxItemDate : ToolboxItemCustom
	{
		public ToolboxItemDate(string text, ToolboxFields toolbox) : base(text, toolbox)
		{
			// Offers only date fields.
			_fieldsDialog = new FieldsDialog(toolbox, FieldType.Date);
		}
	}
}
