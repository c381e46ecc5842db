using System;

namespace MesaUtilities
{
	/// <summary>
	/// A file, or one chunk of it, passed between client and server: its object, its description and the bytes.
	/// </summary>
	[Serializable]
	public class MesaFile
	{
		public Guid MesaObjId = Guid.Empty;
		public Guid MesaParentObjId = Guid.Empty;
		public int MesaObjType;
		public int SubType = -1;
		public Guid OwnerId = Guid.Empty;

		public string FileName = string.Empty;
		public string FilePathAndName = string.Empty;
		public long FileSize;
		public int FileAttributes;
		public DateTime Created = DateTime.MinValue;
		public DateTime Accessed = DateTime.MinValue;
		public DateTime Modified = DateTime.MinValue;

		public bool IsPrivate;
		public bool SaveOnServer;
		public bool IsMSG;
		public bool Base64Format;
		public bool Compressed;
		public bool Encrypted;

		/// <summary>Offset just past the bytes sent so far.</summary>
		public long NextByte;
		public long BytesRemaining;
		public long BytesRead;
		/// <summary>How many bytes of FileContents_Bytes are valid.</summary>
		public int numberofUncompressedBytes;
		public byte[] FileContents_Bytes = new byte[0];
		/// <summary>Text contents, written to the file as they are.</summary>
		public string FileContentsUTF = string.Empty;
	}
}
