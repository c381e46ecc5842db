/*
 * Toolbox entry that offers a FieldsDialog built with FieldType.Selector; ToolboxItemCustom
 * handles the dialog and turns the selected field into components.
 */
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
    [System.Drawing.ToolboxBitmap(typeof(ToolboxItemSelector), "Resources.SelectorField.bmp")]
    public class ToolboxItemSelector : ToolboxItemCustom
    {
        public ToolboxItemSelector(string text, ToolboxFields toolbox)
            : base(text, toolbox)
        {
            _fieldsDialog = new FieldsDialog(toolbox, FieldType.Selector);
        }
    }
}
