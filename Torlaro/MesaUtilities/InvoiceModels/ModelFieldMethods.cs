// Model members that read BasicObject / BasicField (026_MesaUtilities).
using System;
using System.Linq;
using MesaUtilities;

namespace MesaUtilities.InvoiceModels
{
	public partial class LineItemModel
	{
		/// <summary>
		/// Display value of the additional field with this id, or "" when the line item has none.
		/// </summary>
		public string GetFieldValue(string fieldId)
		{
			BasicField field = AdditionalFields == null ? null : AdditionalFields.FirstOrDefault(f => f.FieldId == fieldId);
			return field == null || field.DisplayValue == null ? string.Empty : field.DisplayValue;
		}

		/// <summary>
		/// The additional field value a sort on item type sortBy compares.
		/// </summary>
		public string GetAdditionalField(int sortBy)
		{
			return GetFieldValue(sortBy.ToString());
		}
	}
}

namespace Models
{
	/// <summary>
	/// A job list row, read from the job's object.
	/// </summary>
	public partial class Job
	{
		public BasicObject Data { get; set; }

		public Job()
		{
		}

		public Job(BasicObject data)
		{
			Data = data;
		}
	}
}
