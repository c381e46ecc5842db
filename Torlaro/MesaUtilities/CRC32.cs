using System;

namespace MesaUtilities
{
	/// <summary>
	/// CRC-32 of a byte buffer without its top bit, so never negative (System.IO.Hashing computes it):
	/// the add-in names its queue files after it and takes only positive ids.
	/// </summary>
	public class CRC32
	{
		/// <summary>Puts the checksum of <paramref name="data"/> into <paramref name="crc"/>; false when there is nothing to hash.</summary>
		public bool ComputeHash(byte[] data, ref int crc)
		{
			if (data == null || data.Length == 0)
				return false;
			crc = BitConverter.ToInt32(System.IO.Hashing.Crc32.Hash(data), 0) & int.MaxValue;
			return true;
		}
	}
}
