using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MesaUtilities
{
	/// <summary>
	/// MesaUtilsBase plus message boxes, registry, files, sounds and DataSet XML used by the client and the server.
	/// </summary>
	public class MesaUtils : MesaUtilsBase
	{
		private const string CAPTION = "Torlaro";

		/// <summary>
		/// Moves the selected item of the list by offset places, keeping its check mark in a checked
		/// list, and selects it there; false when it cannot move that far.
		/// </summary>
		public static bool MoveSelectedItem(ListBox list, int offset)
		{
			int index = list.SelectedIndex;
			int target = index + offset;
			if (index < 0 || target < 0 || target >= list.Items.Count)
				return false;
			object item = list.Items[index];
			CheckedListBox checkedList = list as CheckedListBox;
			bool isChecked = checkedList != null && checkedList.GetItemChecked(index);
			list.Items.RemoveAt(index);
			list.Items.Insert(target, item);
			if (checkedList != null)
				checkedList.SetItemChecked(target, isChecked);
			list.SelectedIndex = target;
			return true;
		}
		private const string REGISTRYROOT = @"Software\Torlaro\";

		/// <summary>The lowest date SQL Server's datetime holds.</summary>
		public static readonly DateTime SQLDateMinValue = new DateTime(1753, 1, 1);

		/// <summary>The highest date SQL Server's datetime holds.</summary>
		public static readonly DateTime SQLDateMaxValue = new DateTime(9999, 12, 31, 23, 59, 59);

		#region Message boxes

		public static void ShowErrMsg(string msg)
		{
			MessageBox_Mesa.Show(msg, CAPTION + " Error", MessageBoxButtons.OK, SystemIcons.Error.ToBitmap());
		}

		public static void ShowInfoMsg(string msg)
		{
			MessageBox_Mesa.Show(msg, CAPTION, MessageBoxButtons.OK, SystemIcons.Information.ToBitmap());
		}

		/// <summary>
		/// The message followed by the error text (when there is one) on its own line.
		/// </summary>
		public static string FormatErrorMsg(string msg)
		{
			return FormatErrorMsg(msg, null);
		}

		public static string FormatErrorMsg(string msg, string errorText)
		{
			msg = (msg ?? string.Empty).Trim();
			if (!string.IsNullOrEmpty(errorText))
			{
				msg = msg + Environment.NewLine + Environment.NewLine + errorText.Trim();
			}
			return msg;
		}

		public static void ShowFormatedErrMsg(string msg)
		{
			ShowErrMsg(FormatErrorMsg(msg));
		}

		public static void ShowFormatedErrMsg(string msg, string errorText)
		{
			ShowErrMsg(FormatErrorMsg(msg, errorText));
		}

		public static DialogResult ShowMsgBoxQuestionYesNo(string question)
		{
			return MessageBox_Mesa.Show(question, CAPTION, MessageBoxButtons.YesNo, SystemIcons.Question.ToBitmap());
		}

		public static DialogResult ShowMsgBoxQuestionYesNo(string question, IWin32Window owner)
		{
			return ShowMsgBoxQuestionYesNo(question);
		}

		public static DialogResult ShowMsgBoxQuestionYesNoCancel(string question)
		{
			return MessageBox_Mesa.Show(question, CAPTION, MessageBoxButtons.YesNoCancel, SystemIcons.Question.ToBitmap());
		}

		public static DialogResult ShowMsgBoxQuestionOKCancel(string question)
		{
			return MessageBox_Mesa.Show(question, CAPTION, MessageBoxButtons.OKCancel, SystemIcons.Question.ToBitmap());
		}

		#endregion

		#region Windows and processes

		/// <summary>
		/// Runs the action on the control's thread (directly when already there).
		/// </summary>
		public static void UIThreadSafe(Control control, MethodInvoker action)
		{
			if (control != null && control.InvokeRequired)
			{
				control.Invoke(action);
			}
			else
			{
				action();
			}
		}

		public static bool CtrlKeyPressed()
		{
			return (Control.ModifierKeys & Keys.Control) == Keys.Control;
		}

		public static void ShellExecProcess(string fileName, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(fileName, arguments ?? string.Empty);
			info.UseShellExecute = true;
			Process.Start(info);
		}

		public static void VisitWebPage(string url)
		{
			ShellExecProcess(url, string.Empty);
		}

		public static void OpenExistingFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				ShellExecProcess(filePath, string.Empty);
			}
		}

		/// <summary>
		/// Opens the help file beside the program (Torlaro.chm).
		/// </summary>
		public static void ShowHelpFile(Control parent)
		{
			string helpFile = GetAssemblyDirectory("Torlaro.chm");
			if (File.Exists(helpFile))
			{
				Help.ShowHelp(parent, helpFile);
			}
			else
			{
				ShowInfoMsg(string.Format("The help file {0} was not found.", helpFile));
			}
		}

		public static void PlaySoundFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				using (System.Media.SoundPlayer player = new System.Media.SoundPlayer(filePath))
				{
					player.Play();
				}
			}
		}

		/// <summary>
		/// The reminder sound chosen in Options (the .Current sound of the CBReminder event; empty
		/// for none), else CBReminder.wav beside the program.
		/// </summary>
		public static string GetReminderSoundPath()
		{
			string path = Registry.GetValue(@"HKEY_CURRENT_USER\AppEvents\Schemes\Apps\Torlaro\CBReminder\.Current", string.Empty, null) as string;
			return path ?? GetAssemblyDirectory("CBReminder.wav");
		}

		/// <summary>
		/// Reads a bitmap embedded in the type's assembly under the resource name.
		/// </summary>
		public static bool GetEmbeddedBitmap(string resourceName, Type type, ref Bitmap bitmap)
		{
			Assembly assembly = (type ?? typeof(MesaUtils)).Assembly;
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null)
				{
					return false;
				}
				bitmap = new Bitmap(stream);
				return true;
			}
		}

		/// <summary>
		/// A colour from an ARGB number; an unset alpha is taken as opaque.
		/// </summary>
		public static Color GetSafeColor(int argb)
		{
			Color color = Color.FromArgb(argb);
			if (color.A == 0 && argb != 0)
			{
				color = Color.FromArgb(255, color);
			}
			return color;
		}

		/// <summary>
		/// The first number in a tool key such as "mnuSubType_12".
		/// </summary>
		public static int RetrieveToolId(string toolKey)
		{
			int first, second;
			RetrieveToolId(toolKey, out first, out second);
			return first;
		}

		/// <summary>
		/// The first two numbers in a tool key such as "mnuFileNew_4_12"; -1 for a missing one.
		/// </summary>
		public static void RetrieveToolId(string toolKey, out int first, out int second)
		{
			first = -1;
			second = -1;
			if (string.IsNullOrEmpty(toolKey))
			{
				return;
			}
			MatchCollection numbers = Regex.Matches(toolKey, @"(?<=_|^)-?\d+(?=_|$)");
			if (numbers.Count > 0)
			{
				first = int.Parse(numbers[0].Value);
			}
			if (numbers.Count > 1)
			{
				second = int.Parse(numbers[1].Value);
			}
		}

		/// <summary>
		/// Inserts the item into the list before the first item whose text sorts after it (a Text or Title property, else ToString).
		/// </summary>
		public static void Insert(IList items, object item)
		{
			string text = ItemText(item);
			int index = 0;
			while (index < items.Count && string.Compare(ItemText(items[index]), text, StringComparison.CurrentCultureIgnoreCase) <= 0)
			{
				index++;
			}
			items.Insert(index, item);
		}

		private static string ItemText(object item)
		{
			if (item == null)
			{
				return string.Empty;
			}
			foreach (string name in new[] { "Text", "Title" })
			{
				PropertyInfo property = item.GetType().GetProperty(name, typeof(string));
				if (property != null)
				{
					return (string)property.GetValue(item, null) ?? string.Empty;
				}
			}
			return item.ToString();
		}

		/// <summary>
		/// The object type a custom action works on.
		/// </summary>
		public static int GetCustomActionItemType(CustomActions customAction)
		{
			switch (customAction)
			{
				case CustomActions.AcceptOpportunity:
				case CustomActions.CloseOpportunity:
					return MesaTypesBase.Opportunity;
				case CustomActions.AcceptCase:
				case CustomActions.CloseCase:
					return MesaTypesBase.Case;
				case CustomActions.AcceptLead:
				case CustomActions.CloseLead:
					return MesaTypesBase.Lead;
			}
			return -1;
		}

		public static string GetAppPath()
		{
			return Path.GetDirectoryName(Application.ExecutablePath);
		}

		/// <summary>
		/// The user's application-data folder for the program, created when missing.
		/// </summary>
		public static string GetAppDataDirectory()
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torlaro");
			Directory.CreateDirectory(dir);
			return dir;
		}

		#endregion

		#region Registry

		/// <summary>
		/// Reads HKCU\Software\Torlaro\{key}\{name}; false when it is not set.
		/// </summary>
		public static bool GetRegistryValue(string key, string name, out string value)
		{
			value = string.Empty;
			try
			{
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(REGISTRYROOT + key))
				{
					object stored = regKey == null ? null : regKey.GetValue(name);
					if (stored == null)
					{
						return false;
					}
					value = stored.ToString();
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool SetRegistryValue(string key, string name, string value)
		{
			try
			{
				using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(REGISTRYROOT + key))
				{
					regKey.SetValue(name, value ?? string.Empty);
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		#endregion

		#region Values and security

		/// <summary>
		/// Converts a date value between local time and UTC (toLocal false gives UTC).
		/// </summary>
		public static void ConvertDateObject(ref object value, bool toLocal)
		{
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				value = toLocal ? date.ToLocalTime() : date.ToUniversalTime();
			}
		}

		/// <summary>
		/// Converts the value in place to the desired type; false (value unchanged) when it can't.
		/// </summary>
		public static bool PerformValueConversion(ref object value, Type desiredType)
		{
			if (value == null || value == DBNull.Value || desiredType == null || desiredType.IsInstanceOfType(value))
			{
				return true;
			}
			bool converted = false;
			object result = null;
			switch (Type.GetTypeCode(desiredType))
			{
				case TypeCode.String: result = ParseString(value); converted = true; break;
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.Byte:
					int i = ParseInteger(value, ref converted);
					if (converted) result = Convert.ChangeType(i, desiredType);
					break;
				case TypeCode.Boolean: result = ParseBoolean(value, ref converted); break;
				case TypeCode.DateTime: result = ParseDate(value, ref converted); break;
				case TypeCode.Decimal: result = ParseDecimal(value, out converted); break;
				case TypeCode.Double:
				case TypeCode.Single:
					double d = ParseDouble(value, out converted);
					if (converted) result = Convert.ChangeType(d, desiredType);
					break;
				default:
					if (desiredType == typeof(Guid))
					{
						result = ParseGuid(value, ref converted);
					}
					break;
			}
			if (converted)
			{
				value = result;
			}
			return converted;
		}

		/// <summary>
		/// Checks the value against the required type and converts it when it can; "" or the reason it can't.
		/// </summary>
		public static string VerifyItemValueType(ref object value, TypeCode requiredType, ref bool valueAltered)
		{
			if (value == null || value == DBNull.Value || Type.GetTypeCode(value.GetType()) == requiredType)
			{
				return string.Empty;
			}
			Type desired = requiredType == TypeCode.Object ? typeof(object) : Type.GetType("System." + requiredType);
			if (desired == null || desired == typeof(object))
			{
				return string.Empty;
			}
			object converted = value;
			if (PerformValueConversion(ref converted, desired))
			{
				value = converted;
				valueAltered = true;
				return string.Empty;
			}
			return string.Format("The value '{0}' is not a valid {1}.", value, requiredType);
		}

		/// <summary>
		/// Reads a permission from the user security XML (one element per permission holding True or False); administrators have every permission.
		/// </summary>
		public static bool HasSecurityRights(string userConfiguration, UserPermissions permission, bool isAdmin)
		{
			if (isAdmin)
			{
				return true;
			}
			if (string.IsNullOrEmpty(userConfiguration) || permission == UserPermissions.Invalid)
			{
				return false;
			}
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(userConfiguration);
				if (doc.DocumentElement == null)
				{
					return false;
				}
				// The permission may be stored under any of its names.
				foreach (string name in Enum.GetNames(typeof(UserPermissions)))
				{
					if ((UserPermissions)Enum.Parse(typeof(UserPermissions), name) == permission)
					{
						System.Xml.XmlNode node = doc.DocumentElement.SelectSingleNode(name);
						if (node != null)
						{
							return ParseBoolean(node.InnerText, false);
						}
					}
				}
				return false;
			}
			catch (System.Xml.XmlException)
			{
				return false;
			}
		}

		public static string SplitCamelCase(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ").Replace("_", " ").Trim();
		}

		/// <summary>
		/// True when the file holds nothing but Base64 text.
		/// </summary>
		public static bool IsBase64(string filePath)
		{
			string text = File.ReadAllText(filePath).Trim();
			if (text.Length == 0 || text.Length % 4 != 0)
			{
				return false;
			}
			return Regex.IsMatch(text, @"^[A-Za-z0-9+/\r\n]*={0,2}$");
		}

		/// <summary>
		/// The SqlDbType of a provider type name such as "nvarchar" or "DBTYPE_WVARCHAR".
		/// </summary>
		public static SqlDbType SqlTypeFromOleType(string typeName)
		{
			string name = (typeName ?? string.Empty).Trim().ToLowerInvariant();
			if (name.StartsWith("dbtype_"))
			{
				name = name.Substring(7);
			}
			switch (name)
			{
				case "i1": case "ui1": case "tinyint": return SqlDbType.TinyInt;
				case "i2": case "smallint": return SqlDbType.SmallInt;
				case "i4": case "int": case "integer": return SqlDbType.Int;
				case "i8": case "bigint": return SqlDbType.BigInt;
				case "bool": case "bit": return SqlDbType.Bit;
				case "numeric": case "decimal": return SqlDbType.Decimal;
				case "cy": case "money": return SqlDbType.Money;
				case "r4": case "real": return SqlDbType.Real;
				case "r8": case "float": return SqlDbType.Float;
				case "date": case "dbdate": return SqlDbType.Date;
				case "dbtimestamp": case "datetime": return SqlDbType.DateTime;
				case "guid": case "uniqueidentifier": return SqlDbType.UniqueIdentifier;
				case "str": case "char": return SqlDbType.Char;
				case "varchar": return SqlDbType.VarChar;
				case "wchar": case "nchar": return SqlDbType.NChar;
				case "wvarchar": case "nvarchar": return SqlDbType.NVarChar;
				case "wlongvarchar": case "ntext": return SqlDbType.NText;
				case "longvarchar": case "text": return SqlDbType.Text;
				case "bytes": case "binary": return SqlDbType.Binary;
				case "varbinary": return SqlDbType.VarBinary;
				case "longvarbinary": case "image": return SqlDbType.Image;
			}
			return SqlDbType.NVarChar;
		}

		#endregion

		#region Files and DataSet XML

		/// <summary>
		/// Writes text to a file, replacing it when createNew is set, else appending.
		/// </summary>
		public static void FileWrite(string filePath, string text, bool createNew)
		{
			using (StreamWriter writer = new StreamWriter(filePath, !createNew, Encoding.UTF8))
			{
				writer.Write(text);
			}
		}

		/// <summary>
		/// Replaces the file with the text; "" or the error text.
		/// </summary>
		public static string FileWrite(string filePath, string text)
		{
			try
			{
				FileWrite(filePath, text, true);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Writes a file chunk sent by the client. NextByte already points past the chunk, whose
		/// valid length is numberofUncompressedBytes; the chunk at offset 0 starts a new file.
		/// </summary>
		public static void FileWriteAppend(string filePath, MesaFile mesaFile)
		{
			byte[] contents = mesaFile.FileContents_Bytes ?? new byte[0];
			int count = mesaFile.numberofUncompressedBytes > 0 ? Math.Min(mesaFile.numberofUncompressedBytes, contents.Length) : contents.Length;
			long offset = Math.Max(0, mesaFile.NextByte - count);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			using (FileStream stream = new FileStream(filePath, offset == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
			{
				stream.Position = offset;
				stream.Write(contents, 0, count);
			}
		}

		/// <summary>
		/// Deletes a file, ignoring a missing or locked one.
		/// </summary>
		public static void FileRemove_Safe(string filePath)
		{
			try
			{
				if (File.Exists(filePath))
				{
					File.SetAttributes(filePath, FileAttributes.Normal);
					File.Delete(filePath);
				}
			}
			catch (Exception)
			{
			}
		}

		public static string DataSetToXmlWithSchema(DataSet ds)
		{
			if (ds == null)
			{
				return string.Empty;
			}
			using (StringWriter writer = new StringWriter())
			{
				ds.WriteXml(writer, XmlWriteMode.WriteSchema);
				return writer.ToString();
			}
		}

		public static DataSet XmlToDataSet(string xml)
		{
			DataSet ds = new DataSet();
			if (!string.IsNullOrEmpty(xml))
			{
				using (StringReader reader = new StringReader(xml))
				{
					ds.ReadXml(reader, XmlReadMode.Auto);
				}
			}
			return ds;
		}

		/// <summary>
		/// Names the tables of a procedure's result from its marker tables: a one-row table with a
		/// single "tablename" column names the table after it and is removed.
		/// </summary>
		public static void SetTableNamesFromMarkers(ref DataSet ds)
		{
			if (ds == null)
			{
				return;
			}
			for (int i = 0; i < ds.Tables.Count - 1; i++)
			{
				DataTable marker = ds.Tables[i];
				if (marker.Columns.Count == 1 && StringsAreEqual(marker.Columns[0].ColumnName, "tablename") && marker.Rows.Count == 1)
				{
					string name = ParseString(marker.Rows[0][0]);
					ds.Tables.RemoveAt(i);
					if (name.Length > 0 && !ds.Tables.Contains(name))
					{
						ds.Tables[i].TableName = name;
					}
				}
			}
		}

		#endregion
	}
}
