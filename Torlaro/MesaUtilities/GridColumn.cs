/*
 * Describes one grid column's display and behaviour flags and makes variants of a column. Copy
 * returns a shallow clone. CopyWithAdditions starts from that clone and lays each non-null
 * argument over it. A shared base column can therefore give a changed column for one grid and stay
 * as it was. DataFieldEquals and HasDetailFieldId are read-only checks on the column's field ids.
 */
using System;

namespace MesaUtilities
{
	public partial class GridColumn
	{
		public string Width { get; set; }
		public bool Linkable { get; set; }
		public bool Filterable { get; set; }
		public bool Required { get; set; }
		public bool Clickable { get; set; }
		/// <summary>
		/// Nullable, so "not set" stays apart from false; CopyWithAdditions cannot reset it to
		/// null, because a null argument keeps the current value.
		/// </summary>
		public bool? IsDetail { get; set; }
		public bool HideFromGroupRow { get; set; }
		public bool Sortable { get; set; }

		/// <summary>
		/// True when the column reads its value from the invoice, payment or credit object of a row.
		/// </summary>
		public bool HasDetailFieldId
		{
			// An empty string counts as absent the same as null; for example, InvoiceDetailFieldId
			// "" with the other two null gives false.
			get { return !string.IsNullOrEmpty(InvoiceDetailFieldId) || !string.IsNullOrEmpty(PaymentDetailFieldId) || !string.IsNullOrEmpty(CreditDetailFieldId); }
		}
		public int ItemType { get; set; }

		public bool DataFieldEquals(string dataField)
		{
			// Ordinal and case-insensitive, so "Amount" matches "AMOUNT"; two nulls also compare
			// equal.
			return string.Equals(DataField, dataField, StringComparison.OrdinalIgnoreCase);
		}

		public GridColumn Copy()
		{
			// MemberwiseClone makes a shallow copy: reference-typed members point to the same
			// objects as the original, while setting a property on the copy leaves the original
			// unchanged.
			return (GridColumn)MemberwiseClone();
		}

		/// <summary>
		/// A copy of this column with every argument that is not null laid over it; null keeps the value of this column.
		/// </summary>
		public GridColumn CopyWithAdditions(string fieldId, bool? linkable, bool? filterable, string dataField, int? itemType, string dataType,
			string format, bool? required, string label, string hide, string width, string printable, string labelAlign, string valueAlign,
			bool? clickable, string paymentDetailFieldId, string creditDetailFieldId, string invoiceDetailFieldId, string linkNameProperty,
			string linkTypeProperty, string gridFieldName, bool? hideFromGroupRow, bool? sortable, bool? isDetail)
		{
			// Starting from a full copy keeps every member that no parameter covers at the value
			// this column has.
			GridColumn column = Copy();
			// Only null falls back: fieldId null keeps FieldId, but fieldId "" replaces it with an
			// empty string; the same holds for every string argument below.
			column.FieldId = fieldId ?? FieldId;
			column.Linkable = linkable ?? Linkable;
			column.Filterable = filterable ?? Filterable;
			column.DataField = dataField ?? DataField;
			column.ItemType = itemType ?? ItemType;
			column.DataType = dataType ?? DataType;
			column.Format = format ?? Format;
			column.Required = required ?? Required;
			column.Label = label ?? Label;
			column.Hide = hide ?? Hide;
			column.Width = width ?? Width;
			column.Printable = printable ?? Printable;
			column.LabelAlign = labelAlign ?? LabelAlign;
			column.ValueAlign = valueAlign ?? ValueAlign;
			column.Clickable = clickable ?? Clickable;
			column.PaymentDetailFieldId = paymentDetailFieldId ?? PaymentDetailFieldId;
			column.CreditDetailFieldId = creditDetailFieldId ?? CreditDetailFieldId;
			column.InvoiceDetailFieldId = invoiceDetailFieldId ?? InvoiceDetailFieldId;
			column.LinkNameProperty = linkNameProperty ?? LinkNameProperty;
			column.LinkTypeProperty = linkTypeProperty ?? LinkTypeProperty;
			column.GridFieldName = gridFieldName ?? GridFieldName;
			column.HideFromGroupRow = hideFromGroupRow ?? HideFromGroupRow;
			column.Sortable = sortable ?? Sortable;
			column.IsDetail = isDetail ?? IsDetail;
			return column;
		}
	}
}
