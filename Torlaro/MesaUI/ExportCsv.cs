using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GartaTec;

namespace MesaUI
{
    /// <summary>
    /// Writing the export: the rows of the recordset (or of an iterator) to a comma separated file.
    /// </summary>
    internal partial class Export
    {
        /// <summary>
        /// Asks for the file (named after fileName) and writes the recordset's rows to it in the
        /// background.
        /// </summary>
        public void CreateCommaDelimited(string fileName)
        {
            if (_recordset == null)
            {
                _exportCounter = 0;
                FireExportCompleted();
                return;
            }
            CreateCommaDelimited(fileName, new VirtualRecordsetIterator(_recordset));
        }

        /// <summary>
        /// Asks for the file (named after fileName) and writes the rows of iterator to it in the
        /// background; ExportProgressChanged reports 1 first, then the percentage written.
        /// </summary>
        public void CreateCommaDelimited(string fileName, IExportIterator iterator)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = string.IsNullOrEmpty(fileName) ? "Export.csv" : fileName + ".csv";
                dialog.Filter = "Comma separated files (*.csv)|*.csv|All files (*.*)|*.*";
                dialog.OverwritePrompt = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    _exportCanceled = true;
                    FireExportCompleted();
                    return;
                }
                _exportFileName = dialog.FileName;
            }

            _exportCanceled = false;
            _exportCounter = 0;
            _totalItems = iterator.Count;
            _columnsToExport.Clear();
            foreach (TabularViewColumnDetail detail in _columnDetail.Values)
            {
                if (_fieldMap.ContainsKey(detail.Key))
                    _columnsToExport.Add(detail);
            }
            _columnsToExport.Sort();

            _threadBackgnd = new BackgroundWorker();
            _threadBackgnd.WorkerReportsProgress = true;
            _threadBackgnd.WorkerSupportsCancellation = true;
            _threadBackgnd.DoWork += (s, e) => WriteFile(iterator);
            _threadBackgnd.ProgressChanged += OnExportProgressChanged;
            _threadBackgnd.RunWorkerCompleted += OnRunWorkerCompleted;
            _threadBackgnd.RunWorkerAsync();
        }

        /// <summary>
        /// Stops a running export; the rows written so far stay in the file.
        /// </summary>
        public void Cancel()
        {
            _exportCanceled = true;
            if (_threadBackgnd != null && _threadBackgnd.IsBusy)
                _threadBackgnd.CancelAsync();
        }

        private void WriteFile(IExportIterator iterator)
        {
            _threadBackgnd.ReportProgress(1);
            using (StreamWriter writer = new StreamWriter(_exportFileName, false, _csvEncoding))
            {
                List<string> values = new List<string>();
                if (_exportObjectID)
                    values.Add("Object ID");
                foreach (TabularViewColumnDetail detail in _columnsToExport)
                    values.Add(_fieldMap[detail.Key].Name);
                WriteLine(writer, values);

                int lastPercent = 1;
                for (DataRow row = iterator.GetFirst(); row != null; row = iterator.GetNext())
                {
                    if (_exportCanceled)
                        break;
                    // only records of the list are written, not the linked records below them
                    if (row.Table.TableName == "slimlinked")
                        continue;

                    values.Clear();
                    if (_exportObjectID)
                        values.Add(FormatValue(row.Table.Columns.Contains("objectid") ? row["objectid"] : null));
                    foreach (TabularViewColumnDetail detail in _columnsToExport)
                    {
                        string column = _fieldMap[detail.Key].ColumnName;
                        values.Add(FormatValue(row.Table.Columns.Contains(column) ? row[column] : null));
                    }
                    WriteLine(writer, values);
                    _exportCounter++;

                    int percent = _totalItems > 0 ? Math.Min(100, _exportCounter * 100 / _totalItems) : 100;
                    if (percent > lastPercent)
                    {
                        lastPercent = percent;
                        _threadBackgnd.ReportProgress(percent);
                    }
                }
            }
        }

        private static string FormatValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date.TimeOfDay == TimeSpan.Zero ? date.ToShortDateString() : date.ToString("g", CultureInfo.CurrentCulture);
            }
            if (value is bool)
                return (bool)value ? "Yes" : "No";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// One line of the file: each value quoted when it holds a comma, quote or line break.
        /// </summary>
        private static void WriteLine(TextWriter writer, List<string> values)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                string value = values[i] ?? string.Empty;
                if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                    sb.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
                else
                    sb.Append(value);
            }
            writer.WriteLine(sb.ToString());
        }
    }

    /// <summary>
    /// Page cache of the record grid: pages of the size of a screenful or two.
    /// </summary>
    public class TabularDataPageCache : DataPageCache
    {
        public override int PageSize { get { return 100; } }
        public override int MaxPages { get { return 50; } }
    }
}
