using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace MesaUtilities
{
	/// <summary>
	/// A mail-merge template: its record, its HTML and subject, and its embedded images.
	/// Merge fields are "objectType,itemType,subObjectType" ids: in the HTML a span with a
	/// cbfieldid attribute, in legacy templates and plain text &lt;&lt;id&gt;&gt;.
	/// </summary>
	[Serializable]
	public class MergeTemplateInfo
	{
		private const string OPEN_BRACE = "<<";
		private const string CLOSE_BRACE = ">>";

		public int TemplateID = -1;
		public string Name = string.Empty;
		public string Description = string.Empty;
		public string Section = string.Empty;
		public int ObjectType = -1;
		public TemplateType TemplateType = TemplateType.HTML;
		public Version Version;
		public string Subject = string.Empty;
		public string SenderName = string.Empty;
		public string EmailAddress = string.Empty;
		public bool Public;
		public bool Protected;
		public string HtmlText = string.Empty;
		public Guid OwnerId = Guid.Empty;
		public DateTime Created = DateTime.MinValue;
		public DateTime Modified = DateTime.MinValue;

		/// <summary>The file the template was loaded from on this computer.</summary>
		public string LocalFilePath = string.Empty;

		public List<MergeTemplateImage> Images = new List<MergeTemplateImage>();

		public void Clear()
		{
			TemplateID = -1;
			Name = string.Empty;
			Description = string.Empty;
			Section = string.Empty;
			ObjectType = -1;
			TemplateType = TemplateType.HTML;
			Version = null;
			Subject = string.Empty;
			SenderName = string.Empty;
			EmailAddress = string.Empty;
			Public = false;
			Protected = false;
			HtmlText = string.Empty;
			OwnerId = Guid.Empty;
			Created = DateTime.MinValue;
			Modified = DateTime.MinValue;
			LocalFilePath = string.Empty;
			Images = new List<MergeTemplateImage>();
		}

		/// <summary>
		/// A protected template can only be changed by its owner or an administrator.
		/// </summary>
		public bool CanEdit(Guid userId, bool isAdmin)
		{
			return !Protected || isAdmin || OwnerId == Guid.Empty || OwnerId == userId;
		}

		/// <summary>
		/// Converts the created and modified dates to UTC or local time.
		/// </summary>
		public void ConvertDates(DateTimeKind kind)
		{
			Created = ConvertDate(Created, kind);
			Modified = ConvertDate(Modified, kind);
		}

		private static DateTime ConvertDate(DateTime date, DateTimeKind kind)
		{
			if (date == DateTime.MinValue || date == DateTime.MaxValue)
			{
				return date;
			}
			return kind == DateTimeKind.Utc ? date.ToUniversalTime() : date.ToLocalTime();
		}

		/// <summary>
		/// The item types (second token) of the &lt;&lt;objectType,itemType,...&gt;&gt; fields in the text, each once.
		/// </summary>
		public static List<int> GetBasicFields(string text)
		{
			List<int> fields = new List<int>();
			foreach (string field in FindBraceFields(text))
			{
				string[] tokens = field.Split(',');
				int itemType = tokens.Length > 1 ? MesaUtilsBase.ParseInteger(tokens[1], -1) : MesaUtilsBase.ParseInteger(tokens[0], -1);
				if (itemType > 0 && !fields.Contains(itemType))
				{
					fields.Add(itemType);
				}
			}
			return fields;
		}

		private static List<string> FindBraceFields(string text)
		{
			List<string> fields = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				return fields;
			}
			int open = text.IndexOf(OPEN_BRACE, StringComparison.Ordinal);
			while (open >= 0)
			{
				open += OPEN_BRACE.Length;
				int close = text.IndexOf(CLOSE_BRACE, open, StringComparison.Ordinal);
				if (close < 0)
				{
					break;
				}
				fields.Add(text.Substring(open, close - open));
				open = text.IndexOf(OPEN_BRACE, close, StringComparison.Ordinal);
			}
			return fields;
		}

		/// <summary>
		/// Turns the legacy &lt;&lt;objectType,itemType,sub&gt;&gt; fields of the HTML (also written
		/// &amp;lt;&amp;lt;...&amp;gt;&amp;gt;) into cbfieldid spans showing the field's label (when showLabels)
		/// or its id. objectType is the first field's object type; conversionFailed tells that a field
		/// could not be read and was left as it was.
		/// </summary>
		public static string ConvertLegacyTemplate(ISchema schema, string html, bool showLabels, out int objectType, out bool conversionFailed)
		{
			int foundType = -1;
			bool failed = false;
			string result = Regex.Replace(html ?? string.Empty, @"(?:<<|&lt;&lt;)(.*?)(?:>>|&gt;&gt;)", m =>
			{
				string field = m.Groups[1].Value.Trim();
				string[] tokens = field.Split(',');
				bool valid = tokens.Length >= 3;
				int[] ids = new int[3];
				for (int i = 0; valid && i < 3; i++)
				{
					bool parsed = false;
					ids[i] = MesaUtilsBase.ParseInteger(tokens[i], ref parsed);
					valid = parsed;
				}
				if (!valid)
				{
					failed = true;
					return m.Value;
				}
				if (foundType < 0)
				{
					foundType = ids[0];
				}
				string text = field;
				if (showLabels && schema != null)
				{
					string label = schema.ItemLabelGet(ids[2] > 0 ? ids[2] : ids[0], ids[1]);
					if (!string.IsNullOrEmpty(label))
					{
						text = label;
					}
				}
				return string.Format("<span cbfieldid=\"{0}\">{1}</span>", field, System.Net.WebUtility.HtmlEncode(text));
			});
			objectType = foundType;
			conversionFailed = failed;
			return result;
		}
	}

	/// <summary>
	/// An image embedded in a mail-merge template, stored on the server by id.
	/// </summary>
	[Serializable]
	public class MergeTemplateImage : IEquatable<MergeTemplateImage>
	{
		public MergeTemplateImage()
		{
		}

		public MergeTemplateImage(int imageId)
		{
			ImageId = imageId;
		}

		public int ImageId = -1;
		public int TemplateId = -1;
		public string FileName = string.Empty;
		public string LocalFilePath = string.Empty;

		/// <summary>The content id the image has as a mail attachment.</summary>
		public string ContentId
		{
			get { return GenerateContentId(string.IsNullOrEmpty(FileName) ? ImageId.ToString() : ImageId + "_" + FileName); }
		}

		/// <summary>
		/// A content id for an attachment name, free of characters a cid may not hold.
		/// </summary>
		public static string GenerateContentId(string name)
		{
			return "image_" + Regex.Replace(name ?? string.Empty, @"[^A-Za-z0-9._-]", "_");
		}

		public static MergeTemplateImage FindById(List<MergeTemplateImage> images, int imageId)
		{
			return images == null ? null : images.Find(i => i.ImageId == imageId);
		}

		/// <summary>
		/// A local image path as a file URI src.
		/// </summary>
		public static string EncodeImagePath(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return string.Empty;
			}
			return new Uri(Path.GetFullPath(filePath)).AbsoluteUri;
		}

		/// <summary>
		/// An img src as a file URI: a relative src is taken from the HTML file's folder; web and cid sources stay as they are.
		/// </summary>
		public static string EncodeImagePath(string src, string htmlFilePath)
		{
			string localPath;
			if (DecodeImagePath(src, htmlFilePath, out localPath))
			{
				return EncodeImagePath(localPath);
			}
			return src;
		}

		/// <summary>
		/// The local file an img src names (a file URI, an absolute path, or a path relative to the HTML file); false for web and cid sources.
		/// </summary>
		public static bool DecodeImagePath(string src, string htmlFilePath, out string localPath)
		{
			localPath = string.Empty;
			if (string.IsNullOrEmpty(src) || src.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			Uri uri;
			if (Uri.TryCreate(src, UriKind.Absolute, out uri))
			{
				if (!uri.IsFile)
				{
					return false;
				}
				localPath = uri.LocalPath;
				return true;
			}
			string baseDir = string.IsNullOrEmpty(htmlFilePath) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(htmlFilePath));
			try
			{
				localPath = Path.GetFullPath(Path.Combine(baseDir, Uri.UnescapeDataString(src)));
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// Images are the same image when their ids are.
		/// </summary>
		public bool Equals(MergeTemplateImage other)
		{
			return other != null && other.ImageId == ImageId;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MergeTemplateImage);
		}

		public override int GetHashCode()
		{
			return ImageId.GetHashCode();
		}
	}

	/// <summary>
	/// Reads templates from the rows the template procedures return.
	/// </summary>
	public class MergeTemplateInfoAdapter
	{
		private readonly MergeTemplateInfo _prototype;

		public MergeTemplateInfoAdapter(MergeTemplateInfo prototype)
		{
			_prototype = prototype ?? new MergeTemplateInfo();
		}

		/// <summary>
		/// One template per row of the first table (with the images of a second table holding
		/// imageid and templateid); with textOnly the HTML is left out.
		/// </summary>
		public List<MergeTemplateInfo> Fill(DataSet ds, bool textOnly)
		{
			List<MergeTemplateInfo> templates = new List<MergeTemplateInfo>();
			if (!MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 1))
			{
				return templates;
			}
			DataTable table = ds.Tables[0];
			foreach (DataRow row in table.Rows)
			{
				MergeTemplateInfo t = new MergeTemplateInfo();
				t.TemplateType = _prototype.TemplateType;
				t.TemplateID = Read(row, "templateid", t.TemplateID);
				t.Name = ReadString(row, "templatename", ReadString(row, "name", t.Name));
				t.Description = ReadString(row, "description", t.Description);
				t.Section = ReadString(row, "section", t.Section);
				t.ObjectType = Read(row, "objecttype", t.ObjectType);
				if (row.Table.Columns.Contains("templatetype"))
				{
					t.TemplateType = MesaUtilsBase.ParseEnumerator(row["templatetype"], t.TemplateType);
				}
				string version = ReadString(row, "version", string.Empty).Trim();
				Version parsed;
				if (Version.TryParse(version, out parsed))
				{
					t.Version = parsed;
				}
				t.Subject = ReadString(row, "subject", t.Subject);
				t.SenderName = ReadString(row, "sender", t.SenderName);
				t.EmailAddress = ReadString(row, "emailaddress", t.EmailAddress);
				t.Public = row.Table.Columns.Contains("ispublic") && MesaUtilsBase.ParseBoolean(row["ispublic"], false);
				t.Protected = row.Table.Columns.Contains("protected") && MesaUtilsBase.ParseBoolean(row["protected"], false);
				if (row.Table.Columns.Contains("ownerid")) t.OwnerId = MesaUtilsBase.ParseGuid(row["ownerid"]);
				if (row.Table.Columns.Contains("created")) t.Created = MesaUtilsBase.ParseDate(row["created"]);
				if (row.Table.Columns.Contains("modified")) t.Modified = MesaUtilsBase.ParseDate(row["modified"]);
				if (!textOnly)
				{
					t.HtmlText = ReadString(row, "htmltext", t.HtmlText);
				}
				if (ds.Tables.Count > 1 && ds.Tables[1].Columns.Contains("imageid"))
				{
					foreach (DataRow imageRow in ds.Tables[1].Rows)
					{
						int templateId = Read(imageRow, "templateid", t.TemplateID);
						if (templateId == t.TemplateID)
						{
							t.Images.Add(new MergeTemplateImage(Read(imageRow, "imageid", -1))
							{
								TemplateId = templateId,
								FileName = ReadString(imageRow, "filename", string.Empty)
							});
						}
					}
				}
				templates.Add(t);
			}
			return templates;
		}

		private static int Read(DataRow row, string column, int defaultValue)
		{
			return row.Table.Columns.Contains(column) ? MesaUtilsBase.ParseInteger(row[column], defaultValue) : defaultValue;
		}

		private static string ReadString(DataRow row, string column, string defaultValue)
		{
			return row.Table.Columns.Contains(column) ? MesaUtilsBase.ParseString(row[column]) : defaultValue;
		}
	}
}
