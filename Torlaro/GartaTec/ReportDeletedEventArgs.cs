/*
 * Event data that carries one integer report ID, which the constructor stores through the ReportID
 * property into a private field.
 */
using System;
using System.Windows.Forms;
using FindObject;
using Mesa;
using GartaTec;


namespace GartaTec
{
    public class ReportDeletedEventArgs : EventArgs
    {
        private int _reportID;

        public ReportDeletedEventArgs(int reportID)
        {
            ReportID = reportID;
        }

        public int ReportID
        {
            get
            {
                return _reportID;
            }

            set
            {
                _reportID = value;
            }
        }
    }
}
