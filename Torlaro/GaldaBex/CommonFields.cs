using System;
using System.Collections.Specialized;
using C1.C1Report;
using C1.Win.C1Report;

namespace GaldaBex
{
	/// <summary>
	/// CommonFields supplies the set of commonly used fields for reports.
	/// </summary>
	internal class CommonFields
	{
		private static ListDictionary _fieldList;
		private static string[] _fieldNames;

		static CommonFields()
		{
			_fieldList = new ListDictionary();
			_fieldList.Add("Date Printed", "Format(Now, \"Medium Date\")");
			_fieldList.Add("Time Printed", "Format(Now, \"Medium Time\")");
            // Separator keys differ only by trailing spaces because ListDictionary keys must be
            // unique; all three show as "-".
            _fieldList.Add("-", string.Empty);
            // A leading "=" marks a value evaluated once at insertion, so the date stays fixed.
            _fieldList.Add("Date Created", "=Format(Now, \"Medium Date\")");
			_fieldList.Add("Time Created", "=Format(Now, \"Medium Time\")");
            _fieldList.Add("- ", string.Empty);
            _fieldList.Add("Page Number", "[Page]");
			_fieldList.Add("Page Count", "[Pages]");
			_fieldList.Add("Page n of m", "\"Page \" & [Page] & \" of \" & [Pages]");
            _fieldList.Add("-  ", string.Empty);
            _fieldList.Add("Report Name", "Report.ReportName");

            _fieldNames = new string[_fieldList.Count];
			int index = 0;
			foreach(string fieldName in _fieldList.Keys)
			{
				// Trimming makes every separator name "-", so separators are told apart only by
				// their position in the list.
				_fieldNames[index++] = fieldName.TrimEnd();
            }
		}

		/// <summary>
		/// Return list of common field names to the caller.
		/// </summary>
		/// <returns>list of common field names</returns>
		public static string[] GetFieldNames()
		{
			// Callers share this one array; changes to it affect every caller.
			return _fieldNames;
		}

		/// <summary>
		/// If the field name is calculated, evaluate the field text before
		/// setting it.
		/// </summary>
		/// <param name="report">reference to C1Report object</param>
		/// <param name="field">field to be inserted in report</param>
		/// <param name="fieldName">field name</param>
		public static void SetupField(C1.C1Report.C1Report report, C1.C1Report.Field field,
			string fieldName)
		{
			// fieldName must be an exact key of the list.
			string expression = _fieldList[fieldName] as string;
			if(expression.StartsWith("="))
			{
				field.Text = report.Evaluate(expression.Substring(1)).ToString();
				field.Calculated = false;
			}
			else
			{
				field.Text = expression;
				field.Calculated = true;
			}
		}
	}
}
