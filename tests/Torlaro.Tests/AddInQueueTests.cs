/*
 * Checks that the add-in, started against an in-memory Outlook with offline mode on, writes a mail
 * it is asked to upload into the offline mail folder as a file, but writes nothing for a mail
 * marked AvoidUpload. Mail builds each message and files it in the Inbox. Queue lists the files in
 * that folder and treats a missing folder as an empty queue.
 */
using System;
using System.IO;
using DormeNo;
using Mesa.Config;
using MesaUtilities;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Torlaro.Tests
{
    public class AddInQueueTests
    {
        [Fact]
        public void OfflineAddInQueuesAMailButNotOneMarkedToAvoidUpload()
        {
            ClientConfig.UpdateConfiguration("localhost", "anna", "password", true);
            Application outlook = new Application();
            ThisAddIn addIn = new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), outlook);
            addIn.OnStartup();
            MesaConfiguration configuration = addIn.CurrentConfiguration;
            configuration.WorkOffline = true;
            // Deleting the queue folder before anything is queued keeps files from earlier runs
            // from deciding either assertion.
            if (Directory.Exists(configuration.OfflineMailPath))
                Directory.Delete(configuration.OfflineMailPath, true);

            MailItem avoided = Mail(outlook, "Private note");
            configuration.SetEmailProcessing(ref avoided, BulkItemProcessing.AvoidUpload);
            configuration.CrmHelp.QueueMessageForUpload(avoided, EMailDirection.Incoming, Guid.Empty);
            Assert.Empty(Queue(configuration));

            configuration.CrmHelp.QueueMessageForUpload(Mail(outlook, "Contract draft"), EMailDirection.Incoming, Guid.Empty);
            Assert.NotEmpty(Queue(configuration));
            addIn.OnShutdown();
        }

        private static MailItem Mail(Application outlook, string subject)
        {
            MailItem mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.Body = "Body of " + subject;
            mail.SenderEmailAddress = "ann@client.example";
            mail.SentOn = DateTime.Now.AddMinutes(-5);
            // Adding the mail to the Inbox saves it, so it has an entry id before it is queued.
            outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(mail);
            return mail;
        }

        private static string[] Queue(MesaConfiguration configuration)
        {
            return Directory.Exists(configuration.OfflineMailPath) ? Directory.GetFiles(configuration.OfflineMailPath) : new string[0];
        }
    }
}
