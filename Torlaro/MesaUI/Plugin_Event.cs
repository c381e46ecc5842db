/*
 * Adds a command to the generic field view that registers a contact for the current event. It
 * lists every contact in a temporary dialog. The chosen contact is linked to the event, and the
 * view is then refreshed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// An event's fields, and registering a contact for the event (linking the two).
    /// </summary>
    public class Plugin_Event : Plugin_Generic
    {
        public Plugin_Event()
        {
            DesignedForObjectType = MesaTypesBase.Event;
        }

        /// <summary>
        /// Lets the user pick a contact and links it to the event; true when one was linked.
        /// </summary>
        public bool PickObject()
        {
            // Without an API or a current record there is nothing to link.
            if (MesaApiUi == null || CurrentItem == Guid.Empty)
                return false;

            LookupData contacts = MesaApiUi.GetAllObjectsForType(MesaTypesBase.Contact, QuickListOptions.AllItems);
            using (Form dlg = new Form { Text = "Register Contact", Size = new Size(320, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                ListBox lstContacts = new ListBox { Dock = DockStyle.Fill };
                if (contacts != null && contacts.NameGuidTypes != null)
                {
                    foreach (NameGuidType contact in contacts.NameGuidTypes)
                        lstContacts.Items.Add(contact);
                }
                Button ok = new Button { Text = "Register", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                // A double-click closes with OK just like Register. If no contact is selected,
                // picked is null and the method returns false.
                lstContacts.DoubleClick += (s, e) => dlg.DialogResult = DialogResult.OK;
                dlg.Controls.Add(lstContacts);
                dlg.Controls.Add(ok);
                dlg.AcceptButton = ok;

                NameGuidType picked = dlg.ShowDialog(this) == DialogResult.OK ? lstContacts.SelectedItem as NameGuidType : null;
                if (picked == null)
                    return false;
                // A non-empty result from the relate call counts as failure, and the method
                // returns false without refreshing.
                if (MesaApiUi.MesaObjectRelate(CurrentItem, picked.GuidId, true).Length > 0)
                    return false;
            }
            // The refresh makes the new link show in the view.
            RefreshMesaObject();
            return true;
        }
    }
}
