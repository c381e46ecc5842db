using MesaApi;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// The import wizard's "specify a value" prompt: the input follows the target field's type.
    /// </summary>
    public partial class TextInputForm
    {
        /// <summary>
        /// Sets the input type from the field's type; look-up fields offer their values, the owner field the users.
        /// </summary>
        public void LoadField(MesaApiUi mesaApiUi, int objectType, int itemType)
        {
            if (itemType == (int)ObjectField.Owner)
            {
                this.InputType = InputType.String;
                LoadOwners(mesaApiUi);
                return;
            }
            switch (MesaSchema.Instance.FieldTypeGet(objectType, itemType))
            {
                case FieldType.Numeric:
                    this.InputType = InputType.Decimal;
                    break;
                case FieldType.Date:
                    this.InputType = InputType.Date;
                    break;
                case FieldType.DateTime:
                    this.InputType = InputType.DateTime;
                    break;
                case FieldType.YesNo:
                    this.InputType = InputType.Boolean;
                    break;
                case FieldType.Memo:
                case FieldType.Note:
                    this.InputType = InputType.Memo;
                    break;
                case FieldType.Selector:
                case FieldType.Lookup:
                case FieldType.LookupCollection:
                    this.InputType = InputType.String;
                    LoadDropDownValues(mesaApiUi, objectType, itemType);
                    break;
                default:
                    this.InputType = InputType.String;
                    break;
            }
        }
    }
}
