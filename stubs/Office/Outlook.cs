// Stand-in for Microsoft Outlook's interop library (Microsoft.Office.Interop.Outlook): an in-memory Outlook whose items and folders hold what is put in them and raise the events an add-in hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }
	public enum OlItemType { olMailItem = 0, olNoteItem = 5 }
	public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
	public enum OlSaveAsType { olTXT = 0, olRTF = 1, olMSG = 3, olHTML = 5, olMSGUnicode = 9 }
	public enum OlUserPropertyType { olOutlookInternal = 0, olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6 }
	public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
	public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
	public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }

	public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
	public delegate void ExplorerEvents_10_ActivateEventHandler();
	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);

	/// <summary>The running Outlook: one MAPI session with an inbox, sent items and the open windows.</summary>
	public class Application
	{
		private readonly List<Inspector> _inspectors = new List<Inspector>();

		public Application()
		{
			Session = new NameSpace(this);
			Explorers = new Explorers(this);
			Inspectors = new Inspectors(this);
		}

		public NameSpace Session { get; }
		public Explorers Explorers { get; }
		public Inspectors Inspectors { get; }

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;

		/// <summary>
		/// Type is ignored and the one session is returned, whereas Outlook accepts only "MAPI".
		/// </summary>
		public NameSpace GetNamespace(string Type) { return Session; }

		public Explorer ActiveExplorer() { return Explorers.Count > 0 ? Explorers[Explorers.Count] : null; }

		public Inspector ActiveInspector() { return Inspectors.Count > 0 ? Inspectors[Inspectors.Count] : null; }

		/// <summary>
		/// ItemType is ignored: every call gives a MailItem, where Outlook gives a NoteItem for
		/// olNoteItem.
		/// </summary>
		public object CreateItem(OlItemType ItemType)
		{
			return new MailItem(this);
		}

		public void Quit() { }

		/// <summary>Sends a mail: ItemSend is raised first and may cancel; a sent mail goes to Sent Items.</summary>
		internal bool Send(MailItem item)
		{
			bool cancel = false;
			ItemSend?.Invoke(item, ref cancel);
			if (cancel) return false;
			item.Sent = true;
			item.SentOn = DateTime.Now;
			// A sent mail goes straight into Sent Items, with no Outbox step as in Outlook. It
			// also stays in any folder it was added to before, while Items.Add makes Sent Items
			// its Parent.
			Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Add(item);
			return true;
		}

		/// <summary>Delivers a mail to the Inbox and raises NewMailEx with its entry id (the host's side of receiving mail).</summary>
		public void DeliverMail(MailItem item)
		{
			if (item.ReceivedTime == default(DateTime)) item.ReceivedTime = DateTime.Now;
			item.Save();
			Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(item);
			NewMailEx?.Invoke(item.EntryID);
		}
	}

	public class NameSpace : _NameSpace
	{
		internal NameSpace(Application app) : base(app) { }
	}

	public abstract class _NameSpace
	{
		private readonly Dictionary<OlDefaultFolders, MAPIFolder> _defaults = new Dictionary<OlDefaultFolders, MAPIFolder>();

		internal _NameSpace(Application app)
		{
			Application = app;
			StoreID = Guid.NewGuid().ToString("N");
			Folders = new Folders(null, (NameSpace)this);
			MAPIFolder root = Folders.Add("Personal Folders");
			foreach (OlDefaultFolders f in Enum.GetValues(typeof(OlDefaultFolders)))
				_defaults[f] = root.Folders.Add(FolderName(f));
			CurrentUser = new Recipient { Name = Environment.UserName, Address = Environment.UserName + "@localhost", Type = (int)OlMailRecipientType.olOriginator };
		}

		public NameSpace Session { get { return Application.Session; } }

		private static string FolderName(OlDefaultFolders f)
		{
			switch (f)
			{
				case OlDefaultFolders.olFolderInbox: return "Inbox";
				case OlDefaultFolders.olFolderSentMail: return "Sent Items";
				case OlDefaultFolders.olFolderDeletedItems: return "Deleted Items";
				case OlDefaultFolders.olFolderOutbox: return "Outbox";
				default: return "Drafts";
			}
		}

		public Application Application { get; }
		public string StoreID { get; }
		public Folders Folders { get; }
		public Recipient CurrentUser { get; set; }

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return _defaults[FolderType]; }

		/// <summary>Finds an item by entry id in any folder of the store.</summary>
		public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
		{
			// Only MailItems are matched, and EntryIDStore is ignored.
			foreach (MAPIFolder f in Folders)
			{
				object found = f.Find(EntryIDItem);
				if (found != null) return found;
			}
			throw new ArgumentException("The item could not be found: " + EntryIDItem);
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
		{
			var pending = new Stack<MAPIFolder>();
			foreach (MAPIFolder f in Folders) pending.Push(f);
			while (pending.Count > 0)
			{
				MAPIFolder f = pending.Pop();
				if (f.EntryID == EntryIDFolder) return f;
				foreach (MAPIFolder c in f.Folders) pending.Push(c);
			}
			throw new ArgumentException("The folder could not be found: " + EntryIDFolder);
		}

		public void Logoff() { }
	}

	public interface Folder { }

	public class MAPIFolder : Folder
	{
		internal MAPIFolder(NameSpace session, MAPIFolder parent, string name)
		{
			Session = session; Parent = parent; Name = name;
			EntryID = Guid.NewGuid().ToString("N");
			Items = new Items(this);
			Folders = new Folders(this, session);
		}

		public NameSpace Session { get; }
		public object Parent { get; }
		public string Name { get; set; }
		public string EntryID { get; }
		public string StoreID { get { return Session.StoreID; } }
		public Items Items { get; }
		public Folders Folders { get; }
		public OlItemType DefaultItemType { get; set; } = OlItemType.olMailItem;
		/// <summary>
		/// Top-level folders have a null Parent here, where in Outlook it is the NameSpace. Paths
		/// therefore start with one backslash: the Inbox gives \Personal Folders\Inbox, not
		/// Outlook's \\Personal Folders\Inbox.
		/// </summary>
		public string FolderPath { get { return (Parent is MAPIFolder p ? p.FolderPath : "") + "\\" + Name; } }

		internal object Find(string entryId)
		{
			foreach (object o in Items) if (o is MailItem m && m.EntryID == entryId) return m;
			foreach (MAPIFolder f in Folders) { object r = f.Find(entryId); if (r != null) return r; }
			return null;
		}
	}

	/// <summary>A 1-based collection, as Outlook's collections are.</summary>
	public class OutlookCollection<T> : IEnumerable
	{
		protected readonly List<T> List = new List<T>();
		public int Count { get { return List.Count; } }
		/// <summary>
		/// Only numeric indexes work here: a name such as "Inbox" makes Convert.ToInt32 throw
		/// FormatException, while Outlook's Folders also look a folder up by name.
		/// </summary>
		public T this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
		public void Remove(int Index) { List.RemoveAt(Index - 1); }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	public class Folders : OutlookCollection<MAPIFolder>
	{
		private readonly MAPIFolder _parent;
		private readonly NameSpace _session;
		internal Folders(MAPIFolder parent, NameSpace session) { _parent = parent; _session = session; }
		public MAPIFolder Add(string Name, object Type = null) { var f = new MAPIFolder(_session, _parent, Name); List.Add(f); return f; }
	}

	public class Items : OutlookCollection<object>
	{
		private readonly MAPIFolder _folder;
		internal Items(MAPIFolder folder) { _folder = folder; }
		/// <summary>
		/// Outlook's Items.Add creates a new item of the given type. This one instead stores the
		/// given object itself and, for a MailItem, sets its Parent and saves it, which gives it an
		/// entry id.
		/// </summary>
		public object Add(object item)
		{
			if (item is MailItem m) { m.Parent = _folder; m.Save(); }
			List.Add(item);
			return item;
		}
	}

	public class Selection : OutlookCollection<object>
	{
		public void Add(object item) { List.Add(item); }
		public void Clear() { List.Clear(); }
	}

	public class AddressEntry
	{
		public string Name { get; set; }
		public string Address { get; set; }
	}

	public class Account
	{
		public string SmtpAddress { get; set; }
		public string UserName { get; set; }
	}

	public class Recipient
	{
		public string Name { get; set; }
		public string Address { get; set; }
		public AddressEntry AddressEntry { get { return new AddressEntry { Name = Name, Address = Address }; } }
		public int Type { get; set; } = (int)OlMailRecipientType.olTo;
	}

	public class Recipients : OutlookCollection<Recipient>
	{
		public Recipient Add(string Name)
		{
			var r = new Recipient { Name = Name, Address = Name };
			List.Add(r);
			return r;
		}
	}

	public class Attachment
	{
		public string FileName { get; set; }
		public string DisplayName { get; set; }
		public string PathName { get; set; }
		public int Position { get; set; }
		public int Index { get; internal set; }
		public OlAttachmentType Type { get; set; } = OlAttachmentType.olByValue;
		/// <summary>
		/// Size reads the file at PathName on disk and is 0 once that file is gone. Attachments.Add
		/// keeps only the path, so SaveAsFile fails after the file is deleted, where Outlook copies
		/// the content into the message.
		/// </summary>
		public int Size { get { return PathName != null && File.Exists(PathName) ? (int)new FileInfo(PathName).Length : 0; } }

		/// <summary>Copies the attached file (held at PathName) to the given path.</summary>
		public void SaveAsFile(string Path) { File.Copy(PathName, Path, true); }
	}

	public class Attachments : OutlookCollection<Attachment>
	{
		public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			string path = Convert.ToString(Source);
			var a = new Attachment { PathName = path, FileName = System.IO.Path.GetFileName(path), DisplayName = DisplayName as string ?? System.IO.Path.GetFileName(path), Index = Count + 1 };
			List.Add(a);
			return a;
		}
	}

	public class UserProperty
	{
		public string Name { get; set; }
		public OlUserPropertyType Type { get; set; }
		public object Value { get; set; }
	}

	public class UserProperties : OutlookCollection<UserProperty>
	{
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
		{
			UserProperty p = Find(Name) ?? new UserProperty { Name = Name };
			p.Type = Type;
			if (!List.Contains(p)) List.Add(p);
			return p;
		}

		public UserProperty Find(string Name, object Custom = null) { return List.Find(p => p.Name == Name); }
	}

	/// <summary>MAPI properties by schema name.</summary>
	public class PropertyAccessor
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		/// <summary>
		/// An unset property gives null here, whereas Outlook raises an error.
		/// </summary>
		public object GetProperty(string SchemaName) { return _values.TryGetValue(SchemaName, out object v) ? v : null; }
		public void SetProperty(string SchemaName, object Value) { _values[SchemaName] = Value; }
	}

	public class NoteItem
	{
	}

	/// <summary>A mail message: holds what is put in it; Send and Display go through its Application.</summary>
	public class MailItem
	{
		private Inspector _inspector;

		public MailItem(Application application)
		{
			Application = application;
			CreationTime = LastModificationTime = DateTime.Now;
		}

		public Application Application { get; }
		public NameSpace Session { get { return Application.Session; } }
		public object Parent { get; internal set; }
		/// <summary>Null until the item is saved, as in Outlook.</summary>
		public string EntryID { get; private set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public string HTMLBody { get; set; }
		public string To { get; set; }
		public string CC { get; set; }
		public string BCC { get; set; }
		public string SenderName { get; set; }
		public string SenderEmailAddress { get; set; }
		public string SenderEmailType { get; set; } = "SMTP";
		public string ReceivedByName { get; set; }
		/// <summary>
		/// Outlook drops reply and forward prefixes from the topic; here it is the subject as it
		/// stands.
		/// </summary>
		public string ConversationTopic { get { return Subject; } }
		public string Categories { get; set; }
		public bool Sent { get; internal set; }
		public bool UnRead { get; set; } = true;
		public bool AutoForwarded { get; set; }
		public bool HasCoverSheet { get; set; }
		public bool IsIPFax { get; set; }
		public int InternetCodepage { get; set; } = 65001;
		public Account SendUsingAccount { get; set; }
		public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
		public OlImportance Importance { get; set; } = OlImportance.olImportanceNormal;
		public OlSensitivity Sensitivity { get; set; } = OlSensitivity.olNormal;
		public DateTime SentOn { get; set; }
		public DateTime ReceivedTime { get; set; }
		public DateTime CreationTime { get; set; }
		public DateTime LastModificationTime { get; set; }
		public int Size { get { return (Body ?? "").Length + (HTMLBody ?? "").Length; } }
		public Recipients Recipients { get; } = new Recipients();
		public Attachments Attachments { get; } = new Attachments();
		public UserProperties UserProperties { get; } = new UserProperties();
		public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();

		public event ItemEvents_10_OpenEventHandler Open;

		public Inspector GetInspector { get { return _inspector ?? (_inspector = new Inspector(Application, this)); } }

		/// <summary>Opens the mail in an inspector window: raises the inspectors' NewInspector and then this item's Open.</summary>
		public void Display(object Modal = null)
		{
			bool cancel = false;
			Application.Inspectors.Open(GetInspector);
			Open?.Invoke(ref cancel);
		}

		public bool Send() { return Application.Send(this); }

		public void Save()
		{
			if (EntryID == null) EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
			LastModificationTime = DateTime.Now;
		}

		public void Close(OlInspectorClose SaveMode)
		{
			if (SaveMode == OlInspectorClose.olSave) Save();
			if (_inspector != null) Application.Inspectors.Close(_inspector);
		}

		/// <summary>Writes the message out; text formats get its subject and body.</summary>
		public void SaveAs(string Path, object Type = null)
		{
			// Type is ignored here: every format, MSG included, gets plain text with the subject
			// and Body, or HTMLBody when Body is null.
			File.WriteAllText(Path, "Subject: " + Subject + Environment.NewLine + Environment.NewLine + (Body ?? HTMLBody ?? ""));
		}
	}

	public class Inspector
	{
		internal Inspector(Application app, object item) { Application = app; CurrentItem = item; }
		public Application Application { get; }
		public object CurrentItem { get; }
		public CommandBars CommandBars { get; } = new CommandBars();
	}

	public class Inspectors : OutlookCollection<Inspector>
	{
		private readonly Application _app;
		internal Inspectors(Application app) { _app = app; }
		public event InspectorsEvents_NewInspectorEventHandler NewInspector;
		internal void Open(Inspector inspector)
		{
			if (!List.Contains(inspector)) List.Add(inspector);
			NewInspector?.Invoke(inspector);
		}
		internal void Close(Inspector inspector) { List.Remove(inspector); }
	}

	/// <summary>A main Outlook window: the folder shown and the mails selected in it.</summary>
	public class Explorer
	{
		internal Explorer(Application app, MAPIFolder folder) { Application = app; CurrentFolder = folder; }
		public Application Application { get; }
		public MAPIFolder CurrentFolder { get; set; }
		public Selection Selection { get; } = new Selection();
		public CommandBars CommandBars { get; } = new CommandBars();
		public event ExplorerEvents_10_ActivateEventHandler Activate;
		public void Display() { Activate?.Invoke(); }
	}

	public class Explorers : OutlookCollection<Explorer>
	{
		private readonly Application _app;
		internal Explorers(Application app) { _app = app; }
		public Explorer Add(object Folder, object DisplayMode = null)
		{
			var e = new Explorer(_app, Folder as MAPIFolder ?? _app.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
			List.Add(e);
			return e;
		}
	}
}
