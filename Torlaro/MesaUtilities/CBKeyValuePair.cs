using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MesaUtilities
{
	/// <summary>
	/// A text key and its text value (field ids and values, setting keys and data).
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBKeyValuePair
	{
		public CBKeyValuePair()
		{
		}

		public CBKeyValuePair(string key, string val)
		{
			Key = key;
			Value = val;
		}

		[DataMember(Name = "key")]
		public string Key { get; set; }

		[DataMember(Name = "value")]
		public string Value { get; set; }
	}

	[Serializable]
	[CollectionDataContract(Namespace = "www.Torlaro.com")]
	public class CBKeyValuePairCollection : List<CBKeyValuePair>
	{
		public CBKeyValuePairCollection()
		{
		}

		public CBKeyValuePairCollection(IEnumerable<CBKeyValuePair> pairs) : base(pairs)
		{
		}

		/// <summary>
		/// Adds the value of a field given by its object type and item type.
		/// </summary>
		public void Add(int objectType, int itemType, string value)
		{
			Add(MesaUtilsBase.GetFieldId(objectType, itemType), value);
		}

		/// <summary>
		/// The value of the first pair with the key (case ignored); null when there is none.
		/// </summary>
		public string GetValueByKey(string key)
		{
			CBKeyValuePair pair = Find(p => MesaUtilsBase.StringsAreEqual(p.Key, key));
			return pair == null ? null : pair.Value;
		}

		public void Add(string key, string value)
		{
			Add(new CBKeyValuePair(key, value));
		}
	}
}
