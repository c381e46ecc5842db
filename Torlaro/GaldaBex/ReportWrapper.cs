/*
 * Wraps a C1Report for a property grid. The base PropertyFilterWrapper receives the report, the
 * report property names to expose, and the wrapper's own extra property names. ReportWrapperSort
 * adds three sort-key pairs that read and write hidden report fields named __cbSort1__ to
 * __cbSort3__. These pairs translate between the display name shown in the grid and the column
 * name stored in the report. SortFieldConverter turns each Sort by property into a drop-down of
 * the wrapper's field names plus an empty entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using C1.C1Report;
using GartaTec;
using Mesa;

namespace GaldaBex
{
	/// <summary>A report with the properties a report author sets (activity reports).</summary>
	public class ReportWrapper : PropertyFilterWrapper
	{
		/// <summary>
		/// These report properties are passed to the base filter for every wrapper; subclasses add
		/// their own through ownPropertyNames.
		/// </summary>
		protected static readonly string[] s_reportNames = { "ReportName", "Layout", "DataSource" };
		protected readonly List<ReportField> _fields;
		protected readonly C1Report _report;
		protected readonly MesaApiUi _mesaApiUi;

		/// <summary>
		/// The public constructor passes null as the own property names, so a plain wrapper adds
		/// nothing beyond s_reportNames.
		/// </summary>
		public ReportWrapper(List<ReportField> fields, C1Report report, MesaApiUi mesaApiUi)
			: this(fields, report, mesaApiUi, null)
		{
		}

		protected ReportWrapper(List<ReportField> fields, C1Report report, MesaApiUi mesaApiUi, string[] ownPropertyNames)
			: base(report, s_reportNames, ownPropertyNames)
		{
			_fields = fields;
			_report = report;
			_mesaApiUi = mesaApiUi;
		}

		public List<ReportField> Fields
		{
			get { return _fields; }
		}
	}

	public enum ReportSortOrder
	{
		Ascending = 0,
		Descending = 1
	}

	/// <summary>
	/// A report with its three sort keys: each is one of the report's fields, kept as the column
	/// name in the Text of the hidden field __cbSortN__, and its order (0 ascending, 1
	/// descending) in that field's Tag, as the report run reads them.
	/// </summary>
	public class ReportWrapperSort : ReportWrapper
	{
		/// <summary>
		/// The sort properties' names, passed to the base as ownPropertyNames alongside
		/// s_reportNames.
		/// </summary>
		private static readonly string[] s_own = { "SortBy1", "SortOrder1", "SortBy2", "SortOrder2", "SortBy3", "SortOrder3" };

		public ReportWrapperSort(List<ReportField> fields, C1Report report, MesaApiUi mesaApiUi)
			: base(fields, report, mesaApiUi, s_own)
		{
		}

		/// <summary>
		/// Looks up the hidden field by name, e.g. n = 2 gives "__cbSort2__". It returns null when
		/// the report has no such field, which makes every getter return its default and every
		/// setter do nothing.
		/// </summary>
		private Field SortField(int n)
		{
			string name = "__cbSort" + n + "__";
			return _report.Fields.Contains(name) ? _report.Fields[name] : null;
		}

		/// <summary>
		/// Maps the stored column name back to a display name by scanning _fields. When no field
		/// matches, the raw column name is returned as it is. A missing field or empty text gives
		/// the empty string, the converter's "none" entry.
		/// </summary>
		private string GetSortBy(int n)
		{
			Field field = SortField(n);
			if (field == null || string.IsNullOrEmpty(field.Text)) return string.Empty;
			foreach (ReportField rf in _fields)
			{
				if (rf.ColumnName == field.Text) return rf.ToString();
			}
			return field.Text;
		}

		private void SetSortBy(int n, string value)
		{
			Field field = SortField(n);
			if (field == null) return;
			// The text is cleared first, so a value that matches no field, including the empty
			// "none" choice, leaves the key empty. If two fields share a display name, the last
			// match wins.
			field.Text = string.Empty;
			foreach (ReportField rf in _fields)
			{
				if (rf.ToString() == value) field.Text = rf.ColumnName;
			}
		}

		private ReportSortOrder GetSortOrder(int n)
		{
			Field field = SortField(n);
			// Only the Tag text "1" reads as Descending; a missing field, a null Tag or any other
			// text reads as Ascending.
			return field != null && System.Convert.ToString(field.Tag, CultureInfo.InvariantCulture) == "1" ? ReportSortOrder.Descending : ReportSortOrder.Ascending;
		}

		private void SetSortOrder(int n, ReportSortOrder value)
		{
			Field field = SortField(n);
			// The order is stored as the enum's number in invariant culture, e.g. Descending
			// becomes "1", the text GetSortOrder tests for.
			if (field != null) field.Tag = ((int)value).ToString(CultureInfo.InvariantCulture);
		}

		[Category("Sorting"), DisplayName("Sort by 1"), TypeConverter(typeof(SortFieldConverter))]
		public string SortBy1 { get { return GetSortBy(1); } set { SetSortBy(1, value); } }
		[Category("Sorting"), DisplayName("Sort order 1")]
		public ReportSortOrder SortOrder1 { get { return GetSortOrder(1); } set { SetSortOrder(1, value); } }
		[Category("Sorting"), DisplayName("Sort by 2"), TypeConverter(typeof(SortFieldConverter))]
		public string SortBy2 { get { return GetSortBy(2); } set { SetSortBy(2, value); } }
		[Category("Sorting"), DisplayName("Sort order 2")]
		public ReportSortOrder SortOrder2 { get { return GetSortOrder(2); } set { SetSortOrder(2, value); } }
		[Category("Sorting"), DisplayName("Sort by 3"), TypeConverter(typeof(SortFieldConverter))]
		public string SortBy3 { get { return GetSortBy(3); } set { SetSortBy(3, value); } }
		[Category("Sorting"), DisplayName("Sort order 3")]
		public ReportSortOrder SortOrder3 { get { return GetSortOrder(3); } set { SetSortOrder(3, value); } }

		/// <summary>Offers the report's fields (by name) and "none" (empty).</summary>
		private class SortFieldConverter : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
			/// <summary>
			/// Exclusive standard values tell the grid to accept only entries from the list, not
			/// free text.
			/// </summary>
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				List<string> names = new List<string>();
				names.Add(string.Empty);
				// context.Instance is the object being edited; when it is not a ReportWrapper,
				// only the empty entry is offered.
				ReportWrapper wrapper = context == null ? null : context.Instance as ReportWrapper;
				if (wrapper != null)
				{
					foreach (ReportField rf in wrapper.Fields)
						names.Add(rf.ToString());
				}
				return new StandardValuesCollection(names);
			}
		}
	}
}
