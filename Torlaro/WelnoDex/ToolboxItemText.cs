/*
 * Toolbox entry that offers a FieldsDialog built with FieldType.Text and also sets its toolbox
 * bitmap from the project's TextField resource.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemText ), "Resources.TextField.bmp" ) ]
	public class ToolboxItemText : ToolboxItemCustom
	{
		public ToolboxItemText(string text, ToolboxFields toolbox) : base(text, toolbox)
		{
			_fieldsDialog = new FieldsDialog(toolbox, FieldType.Text);
			// Assigned in code as well as through the attribute, so this bitmap replaces whatever
			// the attribute lookup supplied.
			Bitmap = WelnoDex.Properties.Resources.TextField;
		}
	}
}
