using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MesaUtilities
{
	/// <summary>
	/// Encrypts and decrypts licence files with AES. The key is the licence issuer's: it is read from
	/// Torlaro.key beside the program, which is not shipped, so without it nothing can be read or written.
	/// </summary>
	public static class CryptoHelper
	{
		private const string KEYFILE = "Torlaro.key";

		private static SymmetricAlgorithm CreateAlgorithm()
		{
			string keyPath = MesaUtilsBase.GetAssemblyDirectory(KEYFILE);
			if (!File.Exists(keyPath))
			{
				throw new CryptographicException("The licence key is not available.");
			}
			byte[] keyMaterial = File.ReadAllBytes(keyPath);
			using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(keyMaterial, Encoding.UTF8.GetBytes("Torlaro.Licenses"), 10000))
			{
				Aes aes = Aes.Create();
				aes.Key = derive.GetBytes(32);
				aes.IV = derive.GetBytes(16);
				return aes;
			}
		}

		/// <summary>
		/// Encrypts the text into the file.
		/// </summary>
		public static void Encrypt(string text, string destinationFile)
		{
			using (SymmetricAlgorithm aes = CreateAlgorithm())
			using (FileStream file = new FileStream(destinationFile, FileMode.Create, FileAccess.Write))
			using (CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
				crypto.Write(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// The text of an encrypted file.
		/// </summary>
		public static string Decrypt(string sourceFile)
		{
			using (SymmetricAlgorithm aes = CreateAlgorithm())
			using (FileStream file = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
			using (CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
			using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
