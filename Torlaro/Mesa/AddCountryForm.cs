/*
 * Edits one country entry (name, dialing code and phone mask) and shows a phone number preview
 * formatted with that mask. The caller must set CountryTable before showing the form, and can also
 * set CountryInformation to edit an existing entry and PhoneNumber to seed the preview. On load
 * the fields are filled and the title is set. Leaving the name or code field refreshes the title
 * and the preview's country code, and leaving the mask combo or pressing Return in it applies the
 * mask to the preview. OK validates the entry, writes the fields back into CountryInformation and
 * PhoneNumber, and closes with DialogResult.OK.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using MesaUtilities;
using MesaApi;

namespace Mesa
{
    public partial class AddCountryForm : Form
    {
        private MRUFormPosition mruFormPosition;

        public string PhoneNumber = string.Empty;

        public SchemaMask CountryInformation;
        public DataTable CountryTable;

        /// <summary>
        /// Data value chosen by ValidateEntry and copied into CountryInformation on OK.
        /// </summary>
        private string curId = string.Empty;

        public AddCountryForm()
        {
            this.InitializeComponent();
            this.mruFormPosition = new MRUFormPosition( this, "AddCountryForm" );
        }

        /// <summary>
        /// An existing entry keeps its stored DataValue. A new entry takes the first one or two
        /// characters of the name and adds a counter until no row in CountryTable has that
        /// datavalue. For example, the name "Canada" with "Ca" and "Ca1" already taken gives "Ca2".
        /// </summary>
        private bool ValidateEntry()
        {

            if ( this.ultraTxtName.Text.Length == 0 )
            {
                AddinExceptionHandler.ShowErrMsg( "Please enter a country name." );
                return false;
            }

            if ( this.CountryInformation != null )
            {
                this.curId = this.CountryInformation.DataValue;
            }
            else
            {
                DataRow[] s = null;
                string searchStr = string.Empty;

                string firstTwoChars = string.Empty;
                int offSet = 0;

                if ( this.ultraTxtName.Text.Length >= 2 )
                {
                    firstTwoChars = this.ultraTxtName.Text.Substring( 0, 2 );
                }
                else
                {
                    firstTwoChars = this.ultraTxtName.Text.Substring( 0, 1 );
                }

                this.curId = firstTwoChars;

                do
                {
                    // Single quotes are doubled so the name is a valid string literal in the
                    // DataTable.Select filter.
                    searchStr = string.Format( "datavalue = '{0}'", this.curId.Replace( "'", "''" ) );
                    s = this.CountryTable.Select( searchStr );
                    if ( s != null && s.Length > 0 )
                    {
                        offSet++;
                        this.curId = string.Format( "{0}{1}", firstTwoChars, offSet );
                    }
                } while ( s != null && s.Length > 0 );
            }

            // A new entry always gets a non-empty id here, so this check only fails for an edited
            // entry whose stored DataValue is empty.
            return this.curId.Length > 0;
        }

        /// <summary>
        /// Both the name and the code fields use this handler.
        /// </summary>
        private void ultraTxtName_Leave( object sender, EventArgs e )
        {
            this.SetTitle();
        }

        private void SetTitle()
        {
            string formTitle = string.Format("{0} [{1}]", this.ultraTxtName.Text, this.ultraTxtCode.Text );
            if (this.ultraTxtName.Text.Length > 0)
            {
                this.Text = formTitle;
            }
            else
            {
                this.Text = "Edit Country";
            }
            // Keeps the preview's country code in step with the code field.
            this.mesaMaskEditor1.CountryCode = this.ultraTxtCode.Text;
        }

        private void ultraBtnOk_Click( object sender, EventArgs e )
        {
            if ( this.ValidateEntry() )
            {
                if ( this.CountryInformation == null )
                {
                    // A new entry gets a fresh SchemaMask, which the caller reads back after
                    // DialogResult.OK.
                    this.CountryInformation = new SchemaMask();
                }

                this.CountryInformation.CountryName = this.ultraTxtName.Text;
                this.CountryInformation.CountryCode = this.ultraTxtCode.Text;
                this.CountryInformation.DataValue = this.curId;
                this.CountryInformation.Mask = this.ultraCboMask.Text;
                this.PhoneNumber = this.mesaMaskEditor1.Text;

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void AddCountryForm_Load( object sender, EventArgs e )
        {
            // Without a CountryTable the form closes at once, because ValidateEntry needs the
            // table to check ids for new entries.
            if ( this.CountryTable == null )
            {
                AddinExceptionHandler.ShowErrMsg( "The form was not properly initialized." );
                this.Close();
            }
            else if ( this.CountryInformation != null )
            {
                this.ultraTxtName.Text = this.CountryInformation.CountryName;
                this.ultraTxtCode.Text = this.CountryInformation.CountryCode;
                this.ultraCboMask.Text = this.CountryInformation.Mask;
                this.mesaMaskEditor1.InputMask = this.CountryInformation.Mask;
            }

            // The phone number is loaded after any stored mask is assigned to the preview.
            this.mesaMaskEditor1.Text = this.PhoneNumber;

            this.SetTitle();
        }

        private void ultraCboMask_Leave( object sender, EventArgs e )
        {
            this.mesaMaskEditor1.InputMask = this.ultraCboMask.Text;
        }

        /// <summary>
        /// Return applies the mask right away, without waiting for focus to leave the combo.
        /// </summary>
        private void ultraCboMask_KeyUp( object sender, KeyEventArgs e )
        {
            if ( e.KeyCode == Keys.Return )
            {
                this.mesaMaskEditor1.InputMask = this.ultraCboMask.Text;
            }
        }
    }
}
