/*
 * Toolbox entry that offers a FieldsDialog built with FieldType.PlugIn, where plug-in components
 * are populated through PlugInPool during creation.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemPlugIn ), "Resources.PlugInField.bmp" ) ]
	public class ToolboxItemPlugIn : ToolboxItemCustom
	{
		public ToolboxItemPlugIn(string text, ToolboxFields toolbox) : base(text, toolbox)
		{
			_fieldsDialog = new FieldsDialog(toolbox, FieldType.PlugIn);		 
		}
	}
}
