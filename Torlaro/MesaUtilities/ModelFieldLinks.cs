// Members of the model classes whose types (BasicField, FieldInformation, NameGuidType, SearchField) stand in 026_MesaUtilities.
using System;
using System.Collections.Generic;
using MesaUtilities;

namespace MesaUtilities
{
	public partial class CBCustomizeListModel
	{
		/// <summary>
		/// This property has no initialiser, so it stays null until a caller assigns it.
		/// </summary>
		public FieldInformation[] GridColumns { get; set; }
	}

	public partial class PlaidMatchModel
	{
		/// <summary>
		/// The list stays null until it is set, so check it before enumerating.
		/// </summary>
		public List<NameGuidType> CBObjects { get; set; }
	}
}

namespace MesaUtilities.InvoiceModels
{
	public partial class InvoiceModel
	{
		/// <summary>
		/// This property has no initialiser, so it is null until assigned. Check it before adding
		/// to it.
		/// </summary>
		public List<BasicField> AdditionalFields { get; set; }
	}

	public partial class LineItemModel
	{
		/// <summary>
		/// The list starts null on each new line item, just as it does on the invoice.
		/// </summary>
		public List<BasicField> AdditionalFields { get; set; }
	}
}

namespace MesaUtilities.VendorModels
{
	public partial class VendorBillModel
	{
		/// <summary>
		/// The list is null until assigned, and no list is created for it automatically.
		/// </summary>
		public List<BasicField> AdditionalFields { get; set; }
	}
}

namespace Models
{
	public partial class SearchCondition
	{
		/// <summary>
		/// The field stays null until it is set on the condition.
		/// </summary>
		public SearchField Field { get; set; }
	}
}
