using MesaUtilities;
using Microsoft.Office.Interop.Outlook;

namespace ZenreZo.Models
{
    /// <summary>
    /// An Outlook mail with the direction in which the add-in files it.
    /// </summary>
    public class cbMailItem
    {
        public cbMailItem(MailItem mailItem, EMailDirection mailDirection)
        {
            MailItem = mailItem;
            MailDirection = mailDirection;
        }

        public MailItem MailItem { get; private set; }

        public EMailDirection MailDirection { get; private set; }
    }
}
