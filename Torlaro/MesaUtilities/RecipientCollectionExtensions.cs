using System;
using System.Text;

namespace MesaUtilities
{
	/// <summary>
	/// The addresses of a message's recipients of one kind, as the server stores them in an e-mail's fields.
	/// </summary>
	public static class RecipientCollectionExtensions
	{
		/// <summary>
		/// The addresses of the recipients of the given type, separated by "; "; empty when there are none.
		/// </summary>
		public static string GetRecipientString(this RecipientCollection recipients, RecipientType type)
		{
			StringBuilder sb = new StringBuilder();
			if (recipients != null)
			{
				foreach (EmailRecipient recipient in recipients)
				{
					if (recipient == null || recipient.Type != type || string.IsNullOrEmpty(recipient.Address))
					{
						continue;
					}
					if (sb.Length > 0)
					{
						sb.Append("; ");
					}
					sb.Append(recipient.Address);
				}
			}
			return sb.ToString();
		}
	}
}
