/*
 * Cursor over records: identity, type, name, field lookup by id, and advancing.
 */
using System;

namespace Mesa
{
	internal interface IRecordReader
	{
		Guid ObjectId { get; }
		int Type { get; }
		string Name { get; }
		int Count { get; }
		object this[string fieldID] { get; }
		bool GetNext();
	}
}
