/*
 * Helpers that read nested values from Json.NET tokens by walking a path of object keys.
 */
using MesaUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Domain
{
	public class JsonUtilities
	{
		public static T GetJsonValue<T>(JToken token, params string[] keys)
		{
			JToken foundToken = GetJsonToken(token, keys);
			if (foundToken != null)
			{
				return foundToken.Value<T>();
			}
			return default(T);
		}

		public static List<JToken> GetJsonTokenList(JToken token, params string[] keys)
		{
			JToken foundToken = GetJsonToken(token, keys);
			if (foundToken != null)
			{
				return foundToken.Children().ToList();
			}
			return null;
		}

		/// <summary>
		/// Walks the keys one level at a time and returns null as soon as the current token is not
		/// a JObject or a key is missing. With no keys, the token comes back unchanged. Example:
		/// keys a, b on {"a":{"b":1}} give 1, but give null when a holds an array.
		/// </summary>
		public static JToken GetJsonToken(JToken token, params string[] keys)
		{
			JToken foundToken = token;
			if (token != null && !MesaUtilsBase.CollectionIsNullOrEmpty<string>(keys))
			{
				for (int i = 0; i < keys.Length; i++)
				{
					if (!(foundToken is JObject))
					{
						return null;
					}
					foundToken = foundToken[keys[i]];
					if (foundToken == null)
					{
						return null;
					}
				}
			}
			return foundToken;
		}
	}
}
