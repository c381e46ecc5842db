/*
 * Toolbox entry that offers a FieldsDialog built with FieldType.Numeric and lets ToolboxItemCustom
 * build the components for the chosen field.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemNumeric ), "Resources.NumericField.bmp" ) ]
	public class ToolboxItemNumeric : ToolboxItemCustom
	{
		public ToolboxItemNumeric(string text, ToolboxFields toolbox) : base(text, toolbox)
		{
			_fieldsDialog = new FieldsDialog(toolbox, FieldType.Numeric);
		}
	}
}
