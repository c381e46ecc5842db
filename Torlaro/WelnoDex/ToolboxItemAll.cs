/*
 * Toolbox entry that, when dropped, lets the user pick from a FieldsDialog built with
 * FieldType.All; the creation logic comes from ToolboxItemCustom.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemAll ), "Resources.AllField.bmp" ) ]
	public class ToolboxItemAll : ToolboxItemCustom
	{
		public ToolboxItemAll( string text, ToolboxFields toolbox ) : base( text, toolbox )
		{
			_fieldsDialog = new FieldsDialog( toolbox, FieldType.All );
		}
	}
}
