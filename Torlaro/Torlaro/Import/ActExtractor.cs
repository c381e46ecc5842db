using System;
using System.IO;
using System.IO.Compression;

namespace Torlaro.Import
{
	/// <summary>
	/// Takes the database backup (.act) out of an ACT! backup file, which is a zip archive.
	/// </summary>
	internal static class ActExtractor
	{
		/// <summary>
		/// Extracts the archive's .act entry into directory and returns its path; an empty string
		/// when the archive holds none.
		/// </summary>
		public static string UnzipActBackupFile(string zipFilePath, string directory)
		{
			string tempPath = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
			string actPath = string.Empty;

			using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (entry.FullName.EndsWith(".act", StringComparison.OrdinalIgnoreCase))
					{
						actPath = Path.Combine(directory, Path.GetFileName(entry.FullName));
						entry.ExtractToFile(tempPath, true);
						break;
					}
				}
			}

			if (string.IsNullOrEmpty(actPath))
			{
				return string.Empty;
			}

			// The extracted backup may take the name of the uploaded file, which is replaced.
			if (File.Exists(actPath))
			{
				File.Delete(actPath);
			}
			File.Move(tempPath, actPath);
			return actPath;
		}
	}
}
