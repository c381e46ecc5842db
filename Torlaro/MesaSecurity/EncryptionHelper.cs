using System;
using System.Security.Cryptography;
using System.Text;

namespace MesaSecurity
{
   /// <summary>
   /// Protects stored and sent credentials with the data protection API (DPAPI) of the current
   /// user: only the same user on the same machine can read them back.
   /// </summary>
   public static class EncryptionHelper
   {
      /// <summary>
      /// Encrypts plainText with the entropy given; returns the result as Base64 text.
      /// </summary>
      public static string GetEncryptedDPAPIString(string plainText, string entropy)
      {
         byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText ?? string.Empty), GetEntropy(entropy), DataProtectionScope.CurrentUser);
         return Convert.ToBase64String(data);
      }

      /// <summary>
      /// Decrypts Base64 text made by GetEncryptedDPAPIString with the same entropy. Throws when
      /// the text is not such a value (or was made by another user or machine).
      /// </summary>
      public static string GetDecryptedDPAPIString(string entropy, string encryptedText)
      {
         byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), GetEntropy(entropy), DataProtectionScope.CurrentUser);
         return Encoding.UTF8.GetString(data);
      }

      /// <summary>
      /// Checks that plainText can be protected for the current user; returns the error text, empty on success.
      /// </summary>
      public static string EncryptDPAPI(string plainText, string entropy)
      {
         try
         {
            GetEncryptedDPAPIString(plainText, entropy);
            return string.Empty;
         }
         catch (Exception ex)
         {
            return ex.Message;
         }
      }

      private static byte[] GetEntropy(string entropy)
      {
         return string.IsNullOrEmpty(entropy) ? null : Encoding.UTF8.GetBytes(entropy);
      }
   }
}
