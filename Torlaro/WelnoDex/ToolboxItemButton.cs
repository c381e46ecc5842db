/*
 * Toolbox entry that offers a FieldsDialog built with FieldType.Button and relies on
 * ToolboxItemCustom to turn the chosen field into designer components.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemButton ), "Resources.ButtonField.bmp" ) ]
	public class ToolboxItemButton : ToolboxItemCustom
	{
		public ToolboxItemButton(string text, ToolboxFields toolbox) : base(text, toolbox)
		{
			_fieldsDialog = new FieldsDialog(toolbox, FieldType.Button);
		}
	}
}
