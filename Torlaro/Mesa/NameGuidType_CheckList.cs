using System;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A related item in the unlink list, with the check box that marks it to be unlinked.
	/// </summary>
	public class NameGuidType_CheckList : NameGuidType
	{
		public NameGuidType_CheckList(Guid guidId, string name, int type)
			: base(name, guidId, type)
		{
		}

		public bool CheckedItem { get; set; }
	}
}
