using System;
using System.Collections.Generic;
using GartaTec;

namespace Torlaro
{
	/// <summary>
	/// The record sets of the records related to one object, one per related object type, in the order
	/// they were appended (an entry is null when its record set could not be initialized).
	/// </summary>
	public class CompositeLinkedRecordset : List<VirtualRecordset>
	{
		public void Append(VirtualRecordset recordset)
		{
			Add(recordset);
		}
	}
}
