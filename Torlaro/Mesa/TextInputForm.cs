using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using MesaUtilities;
using MesaApi;
using System.Collections.Generic;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Domain;

namespace Mesa
{
    /// <summary>
    /// Creates TextInputForm. This is a generic and will display a textbox, numeric input (integer or decimal input),
    /// date/time input textbox, time input textbox, checkbox or populated dropdown for editing.
    /// </summary>
    public partial class TextInputForm : Form
    {
        private string inputText = string.Empty;
        /// <summary>
        /// These defaults match the designer's initial texts, so a form left unconfigured looks the
        /// same before and after Load.
        /// </summary>
        private string title = "New Item Name";
        private string label = "New name:";
        private string directions = "Enter the name of the new item.";
        private string invalidInputMessage = string.Empty;
        private List<string> invalidInputs;
        private bool selectInputText = true;
        private object maxValue;
        private object minValue;
        private InputType inputType;
        private bool allowBlankText;
        private readonly CBRestRequestManager _requestManager = global::MesaApi.OutlookRequestManager.Instance;

        /// <summary>
        /// Gets and sets string input text to populate UltraTextEditor's text field.
        /// Automatically displays after input is committed (ok button is clicked).
        /// </summary>
        public string InputText
        {
            get { return inputText; }
            set { inputText = value; }
        }
        /// <summary>
        /// Gets and sets the string that will be diplayed at the top of the form. Default value of "New Item Name" will 
        /// be used if not set.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// Gets and sets string label to populate input textbox's label field. Default value of "New name:" will 
        /// be used if not set.
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
        /// <summary>
        /// Gets and sets string directions to populate input textbox's label field. Default value of "Enter the name 
        /// of the new item." will be used if not set.
        /// </summary>
        public string Directions
        {
            get { return directions; }
            set { directions = value; }
        }
        /// <summary>
        /// Gets and sets string value of the message to show when an invalid input has been submitted. 
        /// Default value will be used if not set.
        /// </summary>
        public string InvalidInputMessage
        {
            get { return invalidInputMessage; }
            set { invalidInputMessage = value; }
        }
        /// <summary>
        /// Gets and sets list of strings that represent invalid inputs. If an invalid input is entered, an error 
        /// will be shown.
        /// </summary>
        public List<string> InvalidInputs
        {
            get { return invalidInputs; }
            set { invalidInputs = value; }
        }
        /// <summary>
        /// Gets and sets the upper bounds for the allowable input value. Applies to numeric and date/time values only. 
        /// Expects a float or DateTime value.
        /// </summary>
        public object MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }
        /// <summary>
        /// Gets and sets the lower bounds for the allowable input value. Applies to numeric and date/time values only. 
        /// Expects a float or DateTime value.
        /// </summary>
        public object MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }
        /// <summary>
        /// Gets and sets the input type as filter by input. Default will be textbox input. 
        /// </summary>
        public InputType InputType
        {
            get { return inputType; }
            set { inputType = value; }
        }
        /// <summary>
        /// Gets and sets the input text selection behavior. If true, after form opens, the input text will be selected.
        /// If the input currently has text, the text will remain selected. If there is no text, form will open and no text 
        /// will be selected. Text cannot be selected until some text exists. Default value is true.
        /// </summary>
        public bool SelectInputText
        {
            get { return selectInputText; }
            set { selectInputText = value; }
        }
        /// <summary>
        /// Gets and sets whether or not the input may be blank.
        /// </summary>
        public bool AllowBlankText
        {
            get { return allowBlankText; }
            set { allowBlankText = value; }
        }
        
        /// <summary>
        /// Creates the input form with the specified directions and recommended text.
        /// </summary>
        /// <param name="directions">Name of server, or other instructions.</param>
		/// <param name="recommendedText">Text to recommend.</param>
        public TextInputForm(string directions, string recommendedText)
        {
            InitializeComponent();
            this.directions = directions;
            this.InputText = recommendedText;
        }

        public TextInputForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the combo before loading, so stale items are removed even when the model is null
        /// or either id is zero or negative. Each item keeps the SchemaItemValue as its value, but
        /// GetValue returns its Label text.
        /// </summary>
        public void LoadDropDownValues(IDataDictionaryModel model, int objectType, int itemType)
        {
            try
            {
                cboValue.BeginUpdate();
                cboValue.Items.Clear();
                if (model != null && objectType > 0 && itemType > 0)
                {
                    List<SchemaItemValue> dropDownValues = model.GetDropDownValues(objectType, itemType);
                    if (dropDownValues != null)
                    {
                        SchemaItemValue itemValue = null;
                        for (int i = 0; i < dropDownValues.Count; i++)
                        {
                            itemValue = dropDownValues[i];
                            cboValue.Items.Add(itemValue, itemValue.Label);
                        }
                    }
                }

                // Show the drop down button always or only on mouse enter, depending on whether
                // there are any items in drop downs.
                if (cboValue.Items.Count> 0)
                {
                    cboValue.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
                }
                else
                {
                    cboValue.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.OnMouseEnter;
                }

            }
            finally
            {
                // EndUpdate runs in finally so the combo resumes painting even if
                // GetDropDownValues throws.
                cboValue.EndUpdate();
            }
        }
        /// <summary>
        /// A null argument is ignored and the combo is left as it was. The filled list makes String
        /// input show the combo.
        /// </summary>
        public void LoadOwners(MesaApiUi mesaApiUi)
        {
            if (mesaApiUi == null)
            {
                return;
            }
            mesaApiUi.FillOwnerList(this.cboValue);
        }
        public void LoadCreators(MesaApiUi mesaApiUi)
        {
            if (mesaApiUi == null)
            {
                return;
            }
            mesaApiUi.FillCreatorList(this.cboValue);
        }

        /// <summary>
        /// Copies the text properties onto the controls. Changing Title, Label or Directions after
        /// the form has loaded does not update what is shown. EnableButton runs after ShowControl
        /// because GetValue reads whichever control ShowControl left visible.
        /// </summary>
        private void NewObjNameForm_Load(object sender, EventArgs e)
        {
            this.Text = title;
            this.lblDirections.Text = directions;
            this.label1.Text = label;
            ShowControl();
            EnableButton();
        }

        /// <summary>
        /// Show upland and hide any controls there will be no value for the control.
        /// </summary>
        private void ShowControl()
        {
            // Hides every editor first so that at most one is visible afterwards, which GetValue
            // relies on. For None or an unknown type nothing is shown, GetValue returns empty, and
            // OK stays disabled unless blanks are allowed.
            this.cboValue.Visible = false;
            this.numValue.Visible = false;
            this.dteValue.Visible = false;
            this.txtValue.Visible = false;
            this.chkValue.Visible = false;

            // Show appropriate control
            switch (this.inputType)
            {
                case InputType.None:
                default:
                    return;
                case InputType.String:
                case InputType.Memo:
                    Infragistics.Win.UltraWinEditors.TextEditorControlBase texEdit = txtValue;
                    // A single-line String becomes a combo only when items were loaded before the
                    // form loaded (LoadDropDownValues, LoadOwners or LoadCreators). Multiline
                    // always uses the text box.
                    if (this.cboValue.Items.Count > 0 && this.inputType != InputType.Memo)
                    {
                        texEdit = this.cboValue;
                    }
                    texEdit.Visible = true;
                    if (!string.IsNullOrEmpty(this.inputText))
                    {
                        texEdit.Text = this.inputText;
                    }
                    if (this.inputType == InputType.Memo)
                    {
                        // The multiline layout hides label1 and moves the text box to x=12 to take
                        // over the label's space.
                        this.Size = new System.Drawing.Size(471, 338);
                        this.label1.Visible = false;
                        this.txtValue.Multiline = true;
                        this.txtValue.AcceptsReturn = true;
                        this.txtValue.AcceptsTab = true;
                        this.txtValue.Location = new System.Drawing.Point(12, 41);
                        this.txtValue.Size = new System.Drawing.Size(441, 224);
                        this.txtValue.Scrollbars = ScrollBars.Both;
                    }
                    // When selection is off, the caret goes to the end of the text.
                    if (!this.selectInputText)
                    {
                        texEdit.SelectionStart = texEdit.Text.Length;
                    }
                    break;
                case InputType.Int:
                case InputType.Decimal:
                case InputType.Double:
                    if (!string.IsNullOrEmpty(inputText))
                    {
                        this.numValue.Value = this.inputText;
                    }
                    this.numValue.Visible = true;
                    this.numValue.NumericType = GetNumberFormat();
                    if (this.minValue != null)
                    {
                        this.numValue.MinValue = this.minValue;
                    }
                    if (this.maxValue != null)
                    {
                        this.numValue.MaxValue = this.maxValue;
                    }
                    break;
                case InputType.Boolean:
                    // Text that does not parse falls back to false, so the box starts unchecked.
                    bool validValue = MesaUtilsBase.ParseBoolean(this.inputText, false);
                    this.chkValue.Checked = validValue;
                    this.chkValue.Visible = true;
                    break;
                case InputType.DateTime:
                case InputType.Time:
                case InputType.Date:
                    if (!string.IsNullOrEmpty(this.inputText))
                    {
                        this.dteValue.Value = this.inputText;
                    }
                    this.dteValue.Visible = true;
                    this.dteValue.MaskInput = GetDateFormat();

                    if (this.inputType == InputType.Date ||
                        this.inputType == InputType.DateTime)
                    {
                        this.dteValue.DropDownButtonDisplayStyle = ButtonDisplayStyle.Always;

                        // A parsed result of DateTime.MinValue is treated as no lower bound. For
                        // the upper bound, either MinValue or MaxValue means no bound. Time input
                        // gets no bounds at all.
                        DateTime minDate = MesaUtilsBase.ParseDate(this.minValue);
                        DateTime maxDate = MesaUtilsBase.ParseDate(this.maxValue);
                        if (minDate != DateTime.MinValue)
                        {
                            this.dteValue.MinDate = minDate;
                        }
                        if (maxDate != DateTime.MinValue &&
                            maxDate != DateTime.MaxValue)
                        {
                            this.dteValue.MaxDate = maxDate;
                        }
                    }
                    else if (this.inputType == InputType.Time)
                    {
                        this.dteValue.DropDownButtonDisplayStyle = ButtonDisplayStyle.OnMouseEnter;
                    }
                    break;
            }
        }

        /// <summary>
        /// Mask tokens for the date editor. The empty result is never used, because this is only
        /// called for the three date and time types.
        /// </summary>
        private string GetDateFormat()
        {
            switch (this.inputType)
            {
                case InputType.Date:
                    return "{date}";
                case InputType.Time:
                    return "{time}";
                case InputType.DateTime:
                    return "{date} {time}";
            }
            return string.Empty;
        }

        /// <summary>
        /// Decimal, Float and any other type all map to Double. Only Integer restricts the editor
        /// to whole numbers.
        /// </summary>
        private NumericType GetNumberFormat()
        {
            switch (inputType)
            {
                case InputType.Int:
                    return NumericType.Integer;
                case InputType.Decimal:
                case InputType.Double:
                    return NumericType.Double;
            }
            return NumericType.Double;
        }

        /// <summary>
        /// Shared ValueChanged handler of the text, combo, numeric and date editors.
        /// </summary>
        private void txtNewName_TextChanged(object sender, EventArgs e)
        {
            EnableButton();
        }

        /// <summary>
        /// Enable ok button if there is a non-empty value in the UltraTextEditor.
        /// </summary>
        /// <seealso cref="TextBox.Text"/>
        private void EnableButton()
        {
            if (this.allowBlankText == false)
            {
                this.ultrabtnOK.Enabled = !string.IsNullOrEmpty(GetValue());
            }
            else
            {
                this.ultrabtnOK.Enabled = true;
            }
        }

        /// <summary>
        /// InputText is overwritten only on a valid OK. Cancelling leaves it as it was passed in.
        /// </summary>
        private void ultrabtnOK_Click(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                this.inputText = GetValue();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Returns false and shows a message for blank or forbidden input. The comparison ignores
        /// case and the forbidden entries' surrounding spaces: the entry " Draft " rejects input
        /// "draft". Null or empty entries are skipped.
        /// </summary>
        private bool ValidateInput()
        {
            bool valid = true;
            string text = GetValue().ToLower();
            if (!string.IsNullOrEmpty(text))
            {
                if (this.invalidInputs != null)
                {
                    foreach (string item in this.invalidInputs)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            if (item.ToLower().Trim() == text)
                            {
                                valid = false;
                                break;
                            }
                        }
                    }
                }
            }
            // The blank check takes priority. Blank text never reaches the forbidden-list message,
            // because the list check above is skipped for empty text.
            if (this.allowBlankText == false && string.IsNullOrEmpty(text))
            {
                AddinExceptionHandler.ShowErrMsg("Please enter a value.");
                valid = false;
            }
            else if (!valid)
            {
                // Falls back to a generic message when InvalidInputMessage is empty.
                string msg = this.invalidInputMessage;
                if (string.IsNullOrEmpty(msg))
                {
                    msg = "The specified value is invalid, please enter a different value.";
                }
                AddinExceptionHandler.ShowErrMsg(msg);

            }
            return valid;
        }

        /// <summary>
        /// Gets the 'value' based on what control is being shown.
        /// </summary>
        private string GetValue()
        {
            string retVal = string.Empty;

            // GetInputText 
            if (this.cboValue.Visible)
            {
                retVal = this.cboValue.Text;
            }
            else if (this.numValue.Visible)
            {
                if (this.numValue.Value != null)
                {
                    // this should always be the case based on the type.
                    retVal = this.numValue.Value.ToString();
                }
            }
            else if (this.chkValue.Visible)
            {
                retVal = this.chkValue.Checked.ToString();
            }
            else if (this.dteValue.Visible)
            {
                if (this.dteValue.Value != null)
                {
                    // The short date and time forms and DateTime.ToString all follow the current
                    // culture, so the returned text depends on the machine's regional settings.
                    switch (this.InputType)
                    {
                        case InputType.Date:
                            retVal = this.dteValue.DateTime.ToShortDateString();
                            break;
                        case InputType.Time:
                            retVal = this.dteValue.DateTime.ToShortTimeString();
                            break;
                        case InputType.DateTime:
                            retVal = this.dteValue.DateTime.ToString();
                            break;
                    }
                }
            }
            else if (this.txtValue.Visible)
            {
                retVal = this.txtValue.Text;
            }
            retVal = retVal.Trim();
            return retVal;
        }      
    }
}
