// Example host for the Outlook add-in: does Outlook's part over the Office stand-in. It starts the
// add-in, hands it a new mail and a sent mail, opens its settings from the ribbon and shuts it down,
// printing what the add-in did. A stand-in user answers the add-in's dialogs by closing them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DormeNo;
using Mesa.Config;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace DormeNoExample
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: [server [user password]] — the Torlaro server the add-in logs in to (default
        /// 127.0.0.1), as the client's connection settings would name it.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // The add-in reports its errors through the trace; show them here.
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Out));
            Trace.AutoFlush = true;

            string server = args.Length > 0 ? args[0] : "127.0.0.1";
            string user = args.Length > 1 ? args[1] : Environment.UserName;
            string password = args.Length > 2 ? args[2] : "password";
            // The connection the Torlaro client would have set up (kept in memory only).
            ClientConfig.UpdateConfiguration(server, user, password, true);

            Timer dialogAnswerer = StartDialogAnswerer();

            // Outlook starts: its session, a main window on the Inbox, and the add-in.
            Application outlook = new Application();
            outlook.Explorers.Add(outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox)).Display();
            ThisAddIn addIn = new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), outlook);
            Step("Outlook loads the add-in");
            addIn.OnStartup();
            MesaConfiguration configuration = addIn.CurrentConfiguration;
            Console.WriteLine("  enabled: {0}, auto-attach incoming: {1}, outgoing: {2}, offline mail folder: {3}",
                configuration.EnabledAddIn, configuration.AutoAttachIncoming, configuration.AutoAttachOutgoing, configuration.OfflineMailPath);

            // The user works offline first: mail that arrives is queued on disk for a later upload.
            configuration.WorkOffline = true;
            MailItem incoming = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            incoming.Subject = "Contract draft";
            incoming.Body = "Please find the draft attached.";
            incoming.SenderName = "Ann Client";
            incoming.SenderEmailAddress = "ann@client.example";
            incoming.To = outlook.Session.CurrentUser.Address;
            incoming.ReceivedByName = outlook.Session.CurrentUser.Name;
            incoming.SentOn = DateTime.Now.AddMinutes(-5);
            Step("Outlook receives a mail (NewMailEx) while the add-in works offline");
            outlook.DeliverMail(incoming);
            PrintMail(incoming);
            PrintQueue(configuration);

            // Back online: the add-in logs in to upload the queue through the request manager.
            configuration.WorkOffline = false;
            configuration.AutoLogin = true;
            configuration.AutoAttachDisabled = false;
            Step("Online again: the add-in logs in to " + server + " to upload the queue");
            bool loggedIn = configuration.CrmHelp.AttemptLogin();
            Console.WriteLine("  logged in: {0}", loggedIn);

            MailItem outgoing = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            outgoing.To = "bob@client.example";
            outgoing.Recipients.Add("bob@client.example");
            outgoing.Subject = "Re: Contract draft";
            outgoing.Body = "Thanks, comments to follow.";
            Step("The user writes a mail: its window opens (NewInspector, Open)");
            outgoing.Display();
            Console.WriteLine("  add-in command bars on the mail window: {0}", outgoing.GetInspector.CommandBars.Count);

            Step("The user sends the mail (ItemSend)");
            bool sent = outgoing.Send();
            Console.WriteLine("  sent: {0}", sent);
            PrintMail(outgoing);
            PrintQueue(configuration);
            Console.WriteLine("  auto-attach disabled by the add-in: {0}", configuration.AutoAttachDisabled);

            Step("The user opens the add-in's settings from the ribbon");
            PressRibbonButton(addIn, "BtnProperties");

            Step("Outlook closes");
            addIn.OnShutdown();
            dialogAnswerer.Stop();
            Console.WriteLine("Done.");
            return 0;
        }

        private static void Step(string text)
        {
            Console.WriteLine();
            Console.WriteLine("== " + text);
        }

        private static void PrintMail(MailItem mail)
        {
            Console.WriteLine("  mail '{0}': entry id {1}, folder {2}", mail.Subject, mail.EntryID, mail.Parent is MAPIFolder folder ? folder.Name : "(none)");
            foreach (UserProperty property in mail.UserProperties)
            {
                Console.WriteLine("    {0} = {1}", property.Name, property.Value);
            }
        }

        private static void PrintQueue(MesaConfiguration configuration)
        {
            string[] files = Directory.Exists(configuration.OfflineMailPath) ? Directory.GetFiles(configuration.OfflineMailPath) : new string[0];
            Console.WriteLine("  upload queue: {0} file(s)", files.Length);
            foreach (string file in files)
            {
                Console.WriteLine("    {0} ({1} bytes)", Path.GetFileName(file), new FileInfo(file).Length);
            }
        }

        private static void PressRibbonButton(ThisAddIn addIn, string name)
        {
            foreach (RibbonBase ribbon in addIn.Ribbons)
                foreach (RibbonTab tab in ribbon.Tabs)
                    foreach (RibbonGroup group in tab.Groups)
                        foreach (RibbonControl control in group.Items)
                            if (control.Name == name && control is RibbonButton button)
                            {
                                button.PerformClick();
                                return;
                            }
            Console.WriteLine("  no ribbon button " + name);
        }

        /// <summary>
        /// The stand-in user: every dialog the add-in opens (other than its login progress, which
        /// closes itself) is printed and closed as cancelled.
        /// </summary>
        private static Timer StartDialogAnswerer()
        {
            HashSet<Form> seen = new HashSet<Form>();
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in new List<Form>(System.Windows.Forms.Application.OpenForms.Cast()))
                {
                    if (!form.Visible || form is LoggingProgress || !seen.Add(form))
                        continue;
                    Console.WriteLine("  [dialog] {0}: {1}", form.Text, Texts(form));
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        private static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
                yield return form;
        }

        private static string Texts(Control control)
        {
            List<string> texts = new List<string>();
            foreach (Control child in control.Controls)
            {
                if (child is Label && !string.IsNullOrEmpty(child.Text))
                    texts.Add(child.Text.Replace(Environment.NewLine, " "));
                else if (child.HasChildren)
                {
                    string inner = Texts(child);
                    if (inner.Length > 0)
                        texts.Add(inner);
                }
            }
            return string.Join(" | ", texts);
        }
    }
}
