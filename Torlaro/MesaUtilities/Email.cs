using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace MesaUtilities
{
	/// <summary>Body formats, numbered as Outlook's.</summary>
	public enum MailBodyFormat
	{
		Unspecified = 0,
		Plain = 1,
		HTML = 2,
		RichText = 3,
		Html = HTML
	}

	/// <summary>Importance, numbered as Outlook's.</summary>
	public enum MailImportance
	{
		Low = 0,
		Normal = 1,
		High = 2
	}

	/// <summary>Sensitivity, numbered as Outlook's.</summary>
	public enum MailSensitivity
	{
		Normal = 0,
		Personal = 1,
		Private = 2,
		Confidential = 3
	}

	/// <summary>
	/// An e-mail address known to Torlaro.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "www.Torlaro.com")]
	public class EmailAddress
	{
		public EmailAddress()
		{
		}

		public EmailAddress(string address)
		{
			Address = address;
		}

		[DataMember]
		public string Address { get; set; } = string.Empty;
		/// <summary>Name of the record the address belongs to.</summary>
		public string RelatedName { get; set; } = string.Empty;

		public override string ToString()
		{
			return Address;
		}

		/// <summary>The address as a To recipient of a message.</summary>
		public EmailRecipient ToRecipient()
		{
			return new EmailRecipient(Address, RecipientType.To);
		}
	}

	/// <summary>
	/// An attachment of a filed e-mail: its name, size and position in the message, the file it
	/// was saved to before upload, and whether it was left out.
	/// </summary>
	[Serializable]
	public class EmailAttachmentInfo
	{
		public string DisplayName { get; set; } = string.Empty;
		public string FileName { get; set; } = string.Empty;
		public long FileSize { get; set; }

		/// <summary>The attachment's position in the message.</summary>
		public int Index { get; set; }

		/// <summary>The content id an HTML body refers to it by, if any.</summary>
		public string CID { get; set; } = string.Empty;

		public Guid EmailId { get; set; } = Guid.Empty;

		/// <summary>The file it was saved to on the client before upload.</summary>
		public string TempFilePath { get; set; } = string.Empty;

		/// <summary>The stored file on the server.</summary>
		public string FilePath { get; set; } = string.Empty;

		/// <summary>Not uploaded (too large, or could not be saved).</summary>
		public bool Excluded { get; set; }

		/// <summary>
		/// The name the file is stored under: the file name (else the display name) without characters a file name can't hold.
		/// </summary>
		public string GetCbFileName()
		{
			string name = string.IsNullOrEmpty(FileName) ? DisplayName : FileName;
			if (string.IsNullOrEmpty(name))
			{
				name = string.Format("Attachment{0}", Index);
			}
			StringBuilder sb = new StringBuilder(name.Length);
			char[] invalid = Path.GetInvalidFileNameChars();
			foreach (char c in name)
			{
				sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// A filed e-mail message as the add-in reads it from Outlook and the server stores it (as XML in Email.m16 beside Email.msg).
	/// </summary>
	[Serializable]
	public class Email
	{
		public Email()
		{
		}

		/// <summary>
		/// An outgoing message from a sent CBMail.
		/// </summary>
		public Email(CBMail mail) : this()
		{
			EMailDirection = EMailDirection.Outgoing;
			if (mail == null)
			{
				return;
			}
			if (mail.Sender != null)
			{
				Sender = new EmailRecipient(mail.Sender.Address, mail.Sender.DisplayName, RecipientType.From);
			}
			if (mail.Recipients != null)
			{
				Recipients.AddRange(mail.Recipients);
			}
			Subject = mail.Subject ?? string.Empty;
			DocumentName = Subject;
			if (mail.IsBodyHtml)
			{
				BodyHtml = mail.Body ?? string.Empty;
				BodyFormat = MailBodyFormat.HTML;
			}
			else
			{
				BodyPlainText = mail.Body ?? string.Empty;
				BodyFormat = MailBodyFormat.Plain;
			}
		}

		public string ObjectId { get; set; } = string.Empty;
		public string OutlookEntryID { get; set; } = string.Empty;
		public string DocumentName { get; set; } = string.Empty;
		public string Subject { get; set; } = string.Empty;
		public string ConversationTopic { get; set; } = string.Empty;

		public EmailRecipient Sender { get; set; } = new EmailRecipient();
		public string SenderEMailType { get; set; } = string.Empty;
		public RecipientCollection Recipients { get; set; } = new RecipientCollection();

		public string BodyPlainText { get; set; } = string.Empty;
		public string BodyHtml { get; set; } = string.Empty;
		public MailBodyFormat BodyFormat { get; set; } = MailBodyFormat.HTML;
		public MailImportance Importance { get; set; } = MailImportance.Normal;
		public MailSensitivity Sensitivity { get; set; } = MailSensitivity.Normal;

		public List<EmailAttachmentInfo> Attachments { get; set; } = new List<EmailAttachmentInfo>();

		public EMailDirection EMailDirection { get; set; } = EMailDirection.Unknown;
		public BulkItemProcessing EmailProcessing { get; set; }

		public DateTime CreationTime { get; set; } = DateTime.MinValue;
		public DateTime LastModificationTime { get; set; } = DateTime.MinValue;
		public DateTime ReceivedTime { get; set; } = DateTime.MinValue;
		public DateTime SentOn { get; set; } = DateTime.MinValue;

		public bool AutoForwarded { get; set; }
		public bool HasCoversheet { get; set; }
		public int InternetCodePage { get; set; }
		public bool IsIPFax { get; set; }
		public int Size { get; set; }

		/// <summary>The Outlook message file is stored too.</summary>
		public bool IsMSG { get; set; }

		/// <summary>The stored message file was found (set when read back).</summary>
		[XmlIgnore]
		public bool ExistsInFilePath { get; set; }

		/// <summary>
		/// The attachment an HTML body refers to by content id; null when there is none.
		/// </summary>
		public EmailAttachmentInfo GetAttachmentByCID(string cid)
		{
			if (string.IsNullOrEmpty(cid) || Attachments == null)
			{
				return null;
			}
			return Attachments.Find(a => a != null && string.Equals(a.CID, cid, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The content id of an img src "cid:..." (up to an "@"), "" for any other src.
		/// </summary>
		public static string GetCIDFromSource(string src)
		{
			if (string.IsNullOrEmpty(src) || !src.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
			{
				return string.Empty;
			}
			string cid = src.Substring(4);
			int at = cid.IndexOf('@');
			return at >= 0 ? cid.Substring(0, at) : cid;
		}

		/// <summary>
		/// Turns the stored UTC times into local times.
		/// </summary>
		public void ToLocal()
		{
			CreationTime = Local(CreationTime);
			LastModificationTime = Local(LastModificationTime);
			ReceivedTime = Local(ReceivedTime);
			SentOn = Local(SentOn);
		}

		private static DateTime Local(DateTime date)
		{
			if (date == DateTime.MinValue || date == DateTime.MaxValue)
			{
				return date;
			}
			return DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime();
		}

		public void Serialize(string filePath)
		{
			MesaUtilsBase.SerializeToFile(filePath, this);
		}

		/// <summary>
		/// The message stored in the file; null when it is missing or can't be read.
		/// </summary>
		public static Email Deserialize(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}
			try
			{
				return MesaUtilsBase.DeSerializeFromFile<Email>(filePath);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
	}
}
