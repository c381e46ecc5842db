namespace DormeNo
{
    public partial class PropertyPagesForm
    {
        /// <summary>
        /// The add-in start class: its Outlook session lists the folders to scan, and it runs the scan.
        /// </summary>
        private ThisAddIn outlookApplication;
    }
}
