/*
 * Item shaped for data-contract serialization, holding an ID, a name and field data under
 * hyphenated member names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIItem
	{
		[DataMember(Name = "item-id")]
		public Guid ItemID { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "field-data")]
		public List<CBAPIFieldData> FieldData { get; set; }

		/// <summary>
		/// Displays the item by its name, which is null until set.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
