/*
 * Builds and sends one e-mail over SMTP. EmailRecipient holds an address, a display name and a
 * type, and RecipientCollection gathers them. CBMail carries the server settings, sender,
 * recipients, attachments and body in public fields. Send copies those fields into a MailMessage,
 * sorts recipients into To, Cc and Bcc by type, and attaches each local file that exists. It then
 * hands the message to an SmtpClient and disposes both when it returns. Nothing is checked before
 * Send, so the fields must be filled in first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace MesaUtilities
{
	/// <summary>
	/// An e-mail address of a message with its display name and whether it is a To, Cc or Bcc (or From) address.
	/// </summary>
	[Serializable]
	public class EmailRecipient
	{
		public EmailRecipient()
		{
		}

		public EmailRecipient(string address, string name) : this(address, name, RecipientType.To)
		{
		}

		public EmailRecipient(string address, RecipientType type) : this(address, string.Empty, type)
		{
		}

		public EmailRecipient(string address, string name, RecipientType type)
		{
			// Null parts become empty, so ToString and the empty-address check in Send never meet
			// null.
			Address = address ?? string.Empty;
			Name = name ?? string.Empty;
			Type = type;
		}

		public string Address { get; set; } = string.Empty;

		public string Name { get; set; } = string.Empty;

		public RecipientType Type { get; set; } = RecipientType.To;

		public override string ToString()
		{
			// Name "Ann" with Address "x" gives "Ann <x>"; with no name, only the address is
			// returned.
			return string.IsNullOrEmpty(Name) ? Address : string.Format("{0} <{1}>", Name, Address);
		}
	}

	[Serializable]
	public class RecipientCollection : List<EmailRecipient>
	{
		public EmailRecipient Add(string address, string name)
		{
			return Add(address, name, RecipientType.To);
		}

		public EmailRecipient Add(string address, string name, RecipientType type)
		{
			EmailRecipient recipient = new EmailRecipient(address, name, type);
			Add(recipient);
			return recipient;
		}
	}

	/// <summary>
	/// A message sent through the configured SMTP server.
	/// </summary>
	public class CBMail
	{
		public string Host = string.Empty;
		public int Port = 25;
		public string UserName = string.Empty;
		public string Password = string.Empty;

		public MailAddress Sender;
		public RecipientCollection Recipients = new RecipientCollection();
		public AttachmentCollection Attachments = new AttachmentCollection();
		public string Subject = string.Empty;
		public string Body = string.Empty;
		public bool IsBodyHtml;

		/// <summary>Marks the message as bulk mail (mail merge).</summary>
		public bool Bulk;

		/// <summary>
		/// Sends the message; the To, Cc and Bcc recipients go in their own fields, attachments are read from their local files.
		/// </summary>
		public void Send()
		{
			using (MailMessage message = new MailMessage())
			{
				message.From = Sender;
				message.Subject = Subject ?? string.Empty;
				message.Body = Body ?? string.Empty;
				message.IsBodyHtml = IsBodyHtml;
				if (Bulk)
				{
					message.Headers.Add("Precedence", "bulk");
				}
				if (Recipients != null)
				{
					foreach (EmailRecipient recipient in Recipients)
					{
						// An empty address would make the MailAddress constructor throw, so such
						// entries are skipped.
						if (string.IsNullOrEmpty(recipient.Address))
						{
							continue;
						}
						MailAddress address = new MailAddress(recipient.Address, recipient.Name);
						switch (recipient.Type)
						{
							case RecipientType.Cc: message.CC.Add(address); break;
							case RecipientType.Bcc: message.Bcc.Add(address); break;
							// From entries are dropped; the message's sender comes only from the
							// Sender field.
							case RecipientType.From: break;
							default: message.To.Add(address); break;
						}
					}
				}
				if (Attachments != null)
				{
					foreach (EmailAttachment attachment in Attachments)
					{
						string path = attachment.FilePath;
						// A missing file is skipped without error, and the message goes out
						// without it.
						if (!string.IsNullOrEmpty(path) && File.Exists(path))
						{
							Attachment mailAttachment = new Attachment(path);
							mailAttachment.Name = attachment.FileName;
							if (!string.IsNullOrEmpty(attachment.CID))
							{
								mailAttachment.ContentId = attachment.CID;
							}
							message.Attachments.Add(mailAttachment);
						}
					}
				}
				using (SmtpClient client = new SmtpClient(Host, Port))
				{
					// Without a user name no credentials are set, and Password is not used.
					if (!string.IsNullOrEmpty(UserName))
					{
						client.Credentials = new NetworkCredential(UserName, Password);
					}
					// Failures from Send are not caught here and reach the caller.
					client.Send(message);
				}
			}
		}
	}
}
