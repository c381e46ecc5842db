using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
  /// <summary>
  /// Builds a chart table with one string category column plus one value column per series label.
  /// Rows are keyed by category and columns by series, so each category/series pair holds exactly
  /// one value.
  /// </summary>
  public class ChartDataSource
  {
    // Generic name used for a data row column.
    public const string CATEGORYCOLUMN = "*MyCbCategoryCol*";

    // The main data results.
    private System.Data.DataTable _dataResults;

    // Instance of a logged in user.
    private LoggedInUser _loggedInUser;

    // Chart settins to use.
    private Mesa.MesaChartSettings _settings;

    // Value type of the data results.
    private System.Type _valueType;

    // Whether or not values need to be calculated manually.
    private bool _calculateValues;

    // Whether or not dates contain times.
    private bool _isDateWithTime;

    // Hash table set up of the rows presented in the data results.
    private Dictionary<string, DataRow> _categoryRows;

    // If needed, higher level values are cached in this structure.
    private Dictionary<string, ChartDataResults> _manualResults;

    // Default series value to use if there is no series field defined.
    private string _defaultSeries = String.Empty;

    // Identifier for a find results table.
    private System.Guid _searchId = System.Guid.Empty;

    // Whether or not there is a filter for the data.
    private bool _hasFilter
    {
      // A find-results id is present only when a saved query ran in Initialize, and every SQL
      // builder switches its FROM and WHERE on this.
      get { return _searchId != Guid.Empty; }
    }

    /// <summary>
    /// ChartDataSource constructor.
    /// </summary>
    /// <param name="loggedInUser">The logged in user.</param>
    /// <param name="settings">The chart settings.</param>
    public ChartDataSource(LoggedInUser loggedInUser, MesaChartSettings settings)
    {
      _loggedInUser = loggedInUser;
      _settings = settings;
      // Validation runs here so a missing user, missing settings or a deleted field fails on
      // construction instead of midway through a query.
      Validate();
    }

    /// <summary>
    /// Verifies the basic necessities to use this class.
    /// </summary>
    private void Validate()
    {
      if (_loggedInUser == null)
      {
        throw new ArgumentNullException("loggedInUser",
          "No logged in user was provided to retrieve chart data");
      }

      if (_settings == null)
      {
        throw new ArgumentNullException("settings",
          "No chart settings were provided to retrieve chart data");
      }

      var mesaDAL = _loggedInUser.mesaDAL;

      // The category field is always required, because every SQL variant selects it as
      // CategoryLabel.
      if (!DataDictionary.ItemExists(mesaDAL, _settings.ObjectType, _settings.CategoryField))
      {
        throw new ArgumentException("The category field no longer exists in the system");
      }

      // A value field is needed only for Sum and Average; Count uses COUNT(*) or a plain row
      // count, so its value field is never checked.
      if (_settings.ValueFunction == ChartAggregate.Average ||
        _settings.ValueFunction == ChartAggregate.Sum)
      {
        if (!DataDictionary.ItemExists(mesaDAL, _settings.ObjectType, _settings.ValueField))
        {
          string funcName = "subtotaling";

          if (_settings.ValueFunction == ChartAggregate.Average)
          {
            funcName = "averaging";
          }

          throw new ArgumentException(string.Format(
            "The field you are using for {0} no longer exists in the system", funcName));
        }
      }

      // A series field of zero or less means no series, so it is validated only when positive.
      if (_settings.SeriesField > 0 &&
        !DataDictionary.ItemExists(mesaDAL, _settings.ObjectType, _settings.SeriesField))
      {
        throw new ArgumentException("The series field no longer exists in the system");
      }
    }

    /// <summary>
    /// Initializes data sources and variables needed to retrieve data.
    /// </summary>
    private void Initialize()
    {
      // Every call to GetDataNew starts here, so all caches and the result table are rebuilt and a
      // second GetData call never reuses rows from the first.
      _categoryRows = new Dictionary<string, DataRow>();
      _manualResults = new Dictionary<string, ChartDataResults>();

      _dataResults = new DataTable();
      _dataResults.Columns.Add(CATEGORYCOLUMN, typeof(string));

      _defaultSeries = null;
      // Without a series field every row shares one series named after the category field's label.
      // That gives a single value column, and the reader's SeriesLabel is ignored.
      if (_settings.SeriesField <= 0)
      {
        _defaultSeries = DataDictionary.ItemLabelGet(_loggedInUser.mesaDAL,
          _settings.ObjectType, _settings.CategoryField);
      }

      // Count values are whole numbers whatever the value field is. Other functions type the
      // column after the value field.
      if (_settings.ValueFunction == ChartAggregate.Count)
      {
        _valueType = typeof(int);
      }
      else
      {
        _valueType = DataDictionary.ItemCtsTypeGet(_loggedInUser.mesaDAL,
          _settings.ObjectType, _settings.ValueField);
      }
      
      // The interval is a divisor in both the SQL and the C# bucketing, so zero or a negative
      // value is forced to 1 to avoid division by zero. This writes back into the shared settings
      // object.
      if (_settings.GroupDateInterval <= 0)
      {
        _settings.GroupDateInterval = 1;
      }

      _isDateWithTime = DataDictionary.IsDateWithTime(_loggedInUser.mesaDAL,
        _settings.ObjectType, _settings.CategoryField);

      // A date-with-time field can only be shifted into local time when the user has a time zone.
      // Otherwise it falls back to the SQL date bucketing, which works on stored values.
      if (_isDateWithTime && _loggedInUser.UserTimeZone == null)
      {
        _isDateWithTime = false;
      }

      // Only date-with-time charts aggregate in C#; every other chart takes finished values from
      // SQL.
      _calculateValues = (_isDateWithTime);

      if (_settings.HasQueryID() == true)
      {
        // Running the stored query fills a find-results set that GetTableJoin joins against.
        // GetData clears it afterwards.
        _searchId = TorlaroServerData.RunStoredQuery(_loggedInUser,
          _settings.ObjectType, _settings.QueryId);
      }
      else
      {
        _searchId = Guid.Empty;
      }
    }

    /// <summary>
    /// Gets data results from using this data source class.
    /// </summary>
    /// <returns>A DataTable representing the results of this data set.</returns>
    public DataTable GetData()
    {
      // An invalid chart skips all database work and returns null.
      if (_settings.ValidChart)
      {
        try
        {
          DataTable results = GetDataNew();
          return SortData(results);
        }
        catch (Exception e)
        {
          // The exception is handed to the shared handler and the method then falls through to
          // return null, so callers must treat null as "no data" as well as "error".
          CustomExceptionHandler.HandleException(e, true);
        }
        finally
        {
          // The finally block clears the stored query's find results on success and on failure
          // alike, so they are not left behind.
          if (_searchId != Guid.Empty)
          {
            TorlaroServerData.FindClearResults(_loggedInUser, _loggedInUser.UserId, _searchId);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Sorts the results based on settings.
    /// </summary>
    /// <param name="results">The data results to sort.</param>
    /// <returns>A sorted DataTable.</returns>
    private DataTable SortData(DataTable results)
    {
      // GetDataNew returns null for an empty result or missing SQL, and that null passes straight
      // through.
      if (results != null)
      {
        if (_settings.SortBy == ChartSortBy.Value)
        {
          return SortByValue(results);
        }
        else
        {
          return SortByGroups(results);
        }
      }

      return null;
    }

    /// <summary>
    /// Sorts the results based on the label text of the groups.
    /// </summary>
    /// <param name="results">The results to sort.</param>
    /// <returns>The sorted results.</returns>
    private DataTable SortByGroups(DataTable results)
    {
      DataTable sortedResults = null;

      if (results != null)
      {
        sortedResults = new DataTable();
        // Column 0 is the category column and always stays first; only the series columns after it
        // are reordered.
        DataColumn column1 = results.Columns[0];      
        sortedResults.Columns.Add(column1.ColumnName, column1.DataType);

        List<string> columnNames = new List<string>();
        for (int x = 1; x < results.Columns.Count; x++)
        {
          columnNames.Add(results.Columns[x].ColumnName);
        }

        if (columnNames.Count > 0)
        {
          // It might sound like these columns would already be sorted, since
          // SQL would have done that when we retrieved the results.  However,
          // that's not the case for pivoted results.  While the rows are indeed
          // sorted, that ordering does not apply to the columns because their
          // names are still unknown from a vanilla SQL result point of view.
          columnNames.Sort();
          // Series columns are sorted by name and reversed for descending order, the same
          // direction used for the rows.
          if (_settings.SortType == SortDirection.DESC)
          {
            columnNames.Reverse();
          }

          for (int x = 0; x < columnNames.Count; x++)
          {
            column1 = results.Columns[columnNames[x]];
            sortedResults.Columns.Add(column1.ColumnName, column1.DataType);
          }
        }

        // Rows are placed by a binary search over a list kept in order. Each row takes about log n
        // comparisons to find its slot, plus a list insert.
        List<DataRow> sortedRows = new List<DataRow>(results.Rows.Count);

        // We take a "quick sort" approach that is saved during insertion.  Each
        // inserted row will then be in the correct order.  This is the fastest
        // way to sort a list without re-ordering everything each time.

        string newName;
        int compareName;

        for (int x = 0; x < results.Rows.Count; x++)
        {
          DataRow currRow = results.Rows[x];
          // Rows are ordered by the category text in column 0 and compared as strings. Date
          // categories use the "s" format (for example 2021-07-01T00:00:00), so string order is
          // also chronological order.
          newName = MesaUtils.ParseString(currRow[0]);

          int sorted = 0, sortedIndex = 0, sortedCount = sortedRows.Count;
          while (sortedCount >= sortedIndex)
          {
            // Midpoint of the current search window. When the window grows past the end of the
            // list, the midpoint equals the count and the row is appended.
            sorted = (sortedCount - sortedIndex) / 2 + sortedIndex;
            
            if (sorted == sortedRows.Count)
            {
              // The sort list is either empty, or the row should be at the end.
              break;
            }
            else
            {
              compareName = newName.CompareTo(sortedRows[sorted][0]);
              if (_settings.SortType == SortDirection.DESC)
              {
                // Flipping the sign turns the ascending comparison into descending order without a
                // second search routine.
                compareName *= -1;
              }

              if (compareName > 0)
              {
                // Bump the sorted index to check the next range.
                sorted++;
                sortedIndex = sorted;
              }
              else if (compareName < 0)
              {
                // Bump the sorted high to stay close to the found item.
                sortedCount = sorted - 1;
              }
              else  // compareName == 0
              {
                // Unlikely this will happen.  The names are equal.  Insert in current index.
                break;
              }
            }
          }

          // With equal names the new row goes in front of the row it matched.
          sortedRows.Insert(sorted, currRow);
        }

        for (int x = 0; x < sortedRows.Count; x++)
        {
          DataRow copyRow = sortedRows[x];
          DataRow newRow = sortedResults.NewRow();

          for (int y = 0; y < sortedResults.Columns.Count; y++)
          {
            column1 = sortedResults.Columns[y];
            // Values are copied by column name because the column order in sortedResults differs
            // from the source table.
            newRow[column1.ColumnName] = copyRow[column1.ColumnName];
          }

          sortedResults.Rows.Add(newRow);
        }
      }

      return sortedResults;
    }

    /// <summary>
    /// Sorts the data based on values.
    /// </summary>
    /// <param name="results">The data results to sort.</param>
    /// <returns>The sorted DataTable.</returns>
    private DataTable SortByValue(DataTable results)
    {
      DataTable sortedResults = null;

      if (results != null)
      {
        // Clone copies the column layout but no rows, so series columns keep their original order
        // when sorting by value.
        sortedResults = results.Clone();

        // Create a list of values & rows to be added to the result set.
        // Obviously, there is a one-to-one correlation with these lists.
        // Additionally, the lists will keep them sorted in ascending order
        // during insertion, but also keep them parallel to each other.
        // It's a quicker way to sort them once inserted that way.
        List<decimal> sortedList = new List<decimal>(results.Rows.Count);
        List<object[]> rowList = new List<object[]>(results.Rows.Count);         

        decimal rowValue;
        DataRow row = null;

        for (int x = 0; x < results.Rows.Count; x++)
        {
          row = results.Rows[x];
          // A row's sort value is the total of all its series columns. For example, series values
          // 3, 5 and 2 give a sort value of 10.
          rowValue = 0;

          // First step is to get the row value.  We do this by looping through
          // the columns and keeping a running tally -- which is the row value.
          for (int y = 1; y < results.Columns.Count; y++)
          {
            // Column 0 is the category label, so the tally starts at column 1.
            rowValue += MesaUtils.ParseDecimal(row[y]);
          }

          // We take a "quick sort" approach that is saved during insertion.  Each
          // inserted row will then be in the correct order.  This is the fastest
          // way to sort a list without re-ordering everything each time.

          int sorted = 0, sortedIndex = 0, sortedCount = rowList.Count;
          while (sortedCount >= sortedIndex)
          {
            sorted = (sortedCount - sortedIndex) / 2 + sortedIndex;
            
            if (sorted == rowList.Count)
            {
              break;
            }
            else
            {
              int comparison = rowValue.CompareTo(sortedList[sorted]);
              if (_settings.SortType == SortDirection.DESC)
              {
                comparison *= -1;
              }

              if (comparison > 0)
              {
                // Bump the sorted index to check the next range.
                sorted++;
                sortedIndex = sorted;
              }
              else if (comparison < 0)
              {
                // Bump the sorted high to stay close to the found item.
                sortedCount = sorted - 1;
              }
              else  // comparison == 0
              {
                // Unlikely this will happen.  The row values are equal.
                break;
              }
            }
          }

          // The two lists get the same insert at the same index, which keeps sortedList[i] as the
          // total of rowList[i].
          sortedList.Insert(sorted, rowValue);
          // ItemArray takes the row's values as an array so they can be added to the cloned table,
          // which keeps the same column layout.
          rowList.Insert(sorted, row.ItemArray);
        }

        // Now that they are sorted, get the row values and insert them
        // into the results we want.  The sortedList and rowList will now
        // have the results sorted in a parallel fashion.  First list is
        // the lowest value, and then ascendingly from there on out.
        for (int x = 0; x < rowList.Count; x++)
        {
          sortedResults.Rows.Add(rowList[x]);
        }        
      }

      return sortedResults;
    }

    /// <summary>
    /// Retrieves the data results object that is used when populating the chart.
    /// </summary>
    /// <returns>A DataTable containing the results.</returns>
    private DataTable GetDataNew()
    {
      // Initialize must run before GetCommandText, because the choice of SQL depends on
      // _isDateWithTime and _searchId, which are set there.
      Initialize();

      string commandText = GetCommandText();
      if (string.IsNullOrEmpty(commandText))
      {
        return null;
      }

      List<SqlParameter> sqlParams = new List<SqlParameter>();
      sqlParams.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0,
        _settings.ObjectType));
      sqlParams.Add(MesaDAL.MakeInParam("@categoryFieldType", SqlDbType.Int, 0,
        _settings.CategoryField));
      sqlParams.Add(MesaDAL.MakeInParam("@seriesFieldType", SqlDbType.Int, 0,
        _settings.SeriesField));
      sqlParams.Add(MesaDAL.MakeInParam("@valueFieldType", SqlDbType.Int, 0,
        _settings.ValueField));
      // The search id is always sent. When there is no filter it is an empty Guid, and the SQL
      // never reads it.
      sqlParams.Add(MesaDAL.MakeInParam("@searchid", SqlDbType.UniqueIdentifier, 0,
        _searchId));

      using (SqlDataReader reader = _loggedInUser.mesaDAL.RunSqlQueryReader(
        commandText, sqlParams.ToArray()))
      {
        if (reader.HasRows == true)
        {
          string seriesCant = null;
          string catCant = null;
          string ndxKey = string.Empty;
          DataRow row = null;
          ChartDataResults chartResults;
          bool hasSeries = _settings.SeriesField > 0;

          while (reader.Read())
          {
            catCant = GetCategoryName(reader);
            if (string.IsNullOrEmpty(catCant))
            {
              // Need a category default for items that do not have a defined category
              catCant = "*CBNone*";
            }

            // A default series is set only when no series field exists. Otherwise each row's
            // SeriesLabel picks the value column.
            if (string.IsNullOrEmpty(_defaultSeries))
            {
              seriesCant = MesaUtils.ParseString(reader["SeriesLabel"]);
            }
            else
            {
              seriesCant = _defaultSeries;
            }

            if (string.IsNullOrEmpty(seriesCant))
            {
              // Need a series default for items that do not have a defined series
              seriesCant = "*CBNone*";
            }

            // Hidden groups are skipped before any row or column is created, so a fully hidden
            // category or series never appears in the table.
            if (_settings.GroupIsHidden(catCant, seriesCant, hasSeries))
            {
              continue;
            }

            // Need the row, so get it if it exists, otherwise create one.
            if (_categoryRows.ContainsKey(catCant) == false)
            {
              // Rows are created in reader order and looked up by label afterwards, so each
              // category gets exactly one row.
              row = _dataResults.Rows.Add();
              row[CATEGORYCOLUMN] = catCant;
              _categoryRows.Add(catCant, row);
            }
            else
            {
              row = _categoryRows[catCant];
            }

            if (_dataResults.Columns.Contains(seriesCant) == false)
            {
              // Add a value column.
              _dataResults.Columns.Add(seriesCant, _valueType);
            }

            if (_calculateValues == false)
            {
              // SQL has already aggregated per category and series, so the value is stored as it
              // is.
              row[seriesCant] = reader["Value"];
            }
            else
            {
              // The chart results will be manually calculated because SQL can't
              // aggregate date and time in the SQL Server versions we're supporting.
              // This isn't ideal, but it's the best we can do for now.
              ndxKey = GetResultsKey(catCant, seriesCant);
              if (_manualResults.ContainsKey(ndxKey) == false)
              {
                chartResults = new ChartDataResults();
                _manualResults.Add(ndxKey, chartResults);
              }
              else
              {
                chartResults = _manualResults[ndxKey];
              }

              // Several raw rows can land in the same local date bucket, so they are accumulated
              // here and reduced once all rows have been read.
              chartResults.AddValue(_settings.FunctionType, reader["Value"]);
            }
          }

          // The table is filled only after the reader is exhausted, because a bucket's total is
          // not final until then.
          if (_calculateValues == true)
          {
            // Retrieve the ultimate results for the chart and populate the data.
            int catColIndex = _dataResults.Columns.IndexOf(CATEGORYCOLUMN);
            for (int rowIndex = 0; rowIndex < _dataResults.Rows.Count; rowIndex++)
            {
              row = _dataResults.Rows[rowIndex];
              catCant = MesaUtils.ParseString(row[catColIndex]);

              for (int colIndex = 0; colIndex < _dataResults.Columns.Count; colIndex++)
              {
                if (colIndex != catColIndex)
                {
                  seriesCant = _dataResults.Columns[colIndex].ColumnName;

                  ndxKey = GetResultsKey(catCant, seriesCant);
                  // Cells with no accumulated results keep DBNull.
                  if (_manualResults.ContainsKey(ndxKey) == true)
                  {
                    chartResults = _manualResults[ndxKey];
                    row[colIndex] = chartResults.GetResults(_settings.FunctionType);
                  }
                }
              }
            }
          }

          return _dataResults;
        }
      }

      // A query with no rows yields null rather than an empty table.
      return null;
    }

    /// <summary>
    /// Retrieves the SQL command used to populate the data results.
    /// </summary>
    /// <returns>The SQL command text.</returns>
    private string GetCommandText()
    {
      // This check must come first. A date-with-time field is also a DateTime field and would
      // otherwise be bucketed in SQL without the time zone shift.
      if (_isDateWithTime)
      {
        return GetCommandTextDateTime();
      }

      if (DataDictionary.ItemCtsTypeGet(_loggedInUser.mesaDAL, _settings.ObjectType,
        _settings.CategoryField) == typeof(DateTime))
      {
        return GetCommandTextDate();
      }
      else if (_settings.ValueFunction == ChartAggregate.Count)
      {
        return GetCommandTextCount();
      }
      else
      {
        return GetCommandTextValue();
      }
    }

    /// <summary>
    /// Retrieves the SQL code for a date based chart.
    /// The results will require manual calculations and will not be complete
    /// after using this command text.
    /// </summary>
    /// <returns>The SQL command text.</returns>
    private string GetCommandTextDateTime()
    {
      StringBuilder sb = new StringBuilder();
      string frName = "";
      string frSql = "";

      // The raw rows are returned without any grouping. Bucketing and aggregation happen in
      // GetDateWithTimeCategory and ChartDataResults.
      sb.Append(GetTableJoin(ref frName, ref frSql));
      if (sb.Length == 0)
      {
        return null;
      }

      sb.Append("ORDER BY [SeriesLabel], [CategoryLabel] ");
      // The find-results temp table script, when there is one, must run before the SELECT that
      // reads from it, so it is placed in front.
      return frSql + sb.ToString();
    }

    /// <summary>
    /// Retrieves the SQL code for a date based chart.
    /// </summary>
    /// <returns>The SQL command text.</returns>
    private string GetCommandTextDate()
    {
      StringBuilder sb = new StringBuilder();
      string frName = "";
      string frSql = "";
      bool hasValue = _settings.ValueFunction != ChartAggregate.Count &&
        _settings.ValueField > 0;

      sb.AppendFormat("DECLARE @ChartValues TABLE ( ");
      sb.AppendFormat("CategoryLabel nvarchar(255), SeriesLabel nvarchar(255), ");
      sb.AppendFormat("Year int, DateVal int, ");
      // Values arrive as nvarchar and are converted to money by the UPDATE, so non-numeric text
      // fails there rather than in the join.
      sb.AppendFormat("TempValue nvarchar(255), Value money ) ");
      sb.AppendFormat("INSERT INTO @ChartValues ");
      sb.AppendFormat("(CategoryLabel, SeriesLabel, TempValue) ");

      sb.Append(GetTableJoin(ref frName, ref frSql));

      sb.AppendFormat("UPDATE @ChartValues SET ");

      // For years the bucket is the year divided by the interval. With an interval of 5, the year
      // 2023 becomes 404, and GetCategoryName multiplies it back to 2020.
      if (_settings.GroupDateUnit == MesaUtilities.DateUnits.Years)
      {
        sb.AppendFormat("Year = DATEPART(YY, CONVERT(datetime, CategoryLabel)) / {0} ",
          _settings.GroupDateInterval);
      }
      else
      {
        sb.AppendFormat("Year = DATEPART(YY, CONVERT(datetime, CategoryLabel))");
      }

      // Add interval value to intervals we're subtotaling.
      switch (_settings.GroupDateUnit)
      {
        // Each DateVal is a zero-based position within the year divided by the interval. For
        // example, with months and an interval of 3, August gives (8 - 1) / 3 = 2.
        case MesaUtilities.DateUnits.Quarters:
          sb.AppendFormat(", DateVal = (DATEPART(Q, CONVERT(datetime, CategoryLabel)) - 1) / {0} ",
            _settings.GroupDateInterval);
          break;
        case MesaUtilities.DateUnits.Months:
          sb.AppendFormat(", DateVal = (DATEPART(M, CONVERT(datetime, CategoryLabel)) - 1) / {0} ",
            _settings.GroupDateInterval);
          break;
        case MesaUtilities.DateUnits.Weeks:
          sb.AppendFormat(", DateVal = (DATEPART(WK, CONVERT(datetime, CategoryLabel)) - 1) / {0} ",
            _settings.GroupDateInterval);
          break;
        case MesaUtilities.DateUnits.Days:
          sb.AppendFormat(", DateVal = (DATEPART(DY, CONVERT(datetime, CategoryLabel)) - 1) / {0} ",
            _settings.GroupDateInterval);
          break;
      }

      if (hasValue)
      {
        // TempValue is copied into Value only when a value field is selected. For Count it stays
        // NULL, and COUNT(*) does not read it.
        sb.AppendFormat(", Value = TempValue ");
      }

      string aggFunc = "COUNT(*)";
      if (_settings.ValueFunction == ChartAggregate.Average)
      {
        aggFunc = "AVG(Value)";
      }
      else if (_settings.ValueFunction == ChartAggregate.Sum)
      {
        aggFunc = "SUM(Value)";
      }

      // The grouping uses Year and DateVal, not the raw label, so every date in a bucket adds to
      // one row. GetCategoryName turns each pair back into the bucket's start date.
      sb.AppendFormat("SELECT Year, DateVal, SeriesLabel, {0} AS [Value] ", aggFunc);
      sb.AppendFormat("FROM @ChartValues ");
      sb.AppendFormat("GROUP BY Year, DateVal, SeriesLabel ");
      sb.AppendFormat("ORDER BY Year, DateVal, SeriesLabel ");

      return frSql + sb.ToString();
    }

    /// <summary>
    /// Retrieves the SQL code for a value based chart.
    /// </summary>
    /// <returns>The SQL command text.</returns>
    private string GetCommandTextCount()
    {
      StringBuilder sb = new StringBuilder();
      string frName = "";
      string frSql = "";

      // The join is wrapped as a derived table so COUNT(*) can group on its label aliases.
      sb.AppendFormat("SELECT T.CategoryLabel, T.SeriesLabel, COUNT(*) AS [Value] ");
      sb.AppendFormat("FROM ( ");
      sb.Append(GetTableJoin(ref frName, ref frSql));
      sb.AppendFormat(") T ");
      sb.AppendFormat("GROUP BY T.SeriesLabel, T.CategoryLabel ");
      sb.AppendFormat("ORDER BY T.SeriesLabel, T.CategoryLabel ");

      return frSql + sb.ToString();
    }

    /// <summary>
    /// Retrieves the SQL code for a value based chart.
    /// </summary>
    /// <returns>The SQL command text.</returns>
    private string GetCommandTextValue()
    {
      StringBuilder sb = new StringBuilder();
      string frName = "";
      string frSql = "";

      sb.AppendFormat("DECLARE @ChartValues TABLE ( ");
      sb.AppendFormat("CategoryLabel nvarchar(255), SeriesLabel nvarchar(255), ");
      sb.AppendFormat("TempValue nvarchar(255), Value money ) ");
      sb.AppendFormat("INSERT INTO @ChartValues ");
      sb.AppendFormat("(CategoryLabel, SeriesLabel, TempValue) ");

      sb.Append(GetTableJoin(ref frName, ref frSql));

      sb.AppendFormat("UPDATE @ChartValues ");
      sb.AppendFormat("SET Value = TempValue ");

      string aggFunc = "SUM";
      if (_settings.ValueFunction == ChartAggregate.Average)
      {
        aggFunc = "AVG";
      }

      sb.AppendFormat("SELECT CategoryLabel, SeriesLabel, {0}(Value) AS [Value] ", aggFunc);
      sb.AppendFormat("FROM @ChartValues ");
      sb.AppendFormat("GROUP BY SeriesLabel, CategoryLabel ");
      sb.AppendFormat("ORDER BY SeriesLabel, CategoryLabel ");

      // The temp table script is placed in front so it exists before the table variable insert
      // reads from it.
      return frSql + sb.ToString();
    }

    /// <summary>
    /// Creates a SQL column selection statement based on the parameters provided.
    /// </summary>
    /// <param name="frName">Reference to the find results temp name.</param>
    /// <param name="frSql">Reference to the find results SQL script.</param>
    /// <returns>The query text.</returns>
    private string GetTableJoin(ref string frName, ref string frSql)
    {
      StringBuilder sb = new StringBuilder();
      // Without a value field the Value column is NULL. Everything selected is converted to
      // nvarchar(255) so it can go into the TempValue columns.
      string value = "NULL";
      bool hasValue = _settings.ValueFunction != ChartAggregate.Count &&
        _settings.ValueField > 0;

      if (hasValue)
      {
        value = "CONVERT(nvarchar(255), Ivalue.val)";
      }

      ItemCtrlType catGroupType;
      string category = ChartGetColumn(_settings.ObjectType, _settings.CategoryField,
        "category", out catGroupType);

      ItemCtrlType serGroupType;
      string series = ChartGetColumn(_settings.ObjectType, _settings.SeriesField,
        "series", out serGroupType);
      // No series field means a NULL series, which GetDataNew later replaces with the default
      // series label.
      if (string.IsNullOrEmpty(series))
      {
        series = "NULL";
      }

      sb.AppendFormat("SELECT {0} AS [CategoryLabel], {1} AS [SeriesLabel], {2} AS [Value] ",
        category, series, value);

      if (_hasFilter)
      {
        // With a saved query, the records come from its find results instead of the security view,
        // and frSql holds the script that builds the temp table.
        frName = "#tmp_findresults";
        frSql = ServerHelper.GetFindResultsTempTable(frName, _searchId.ToString(), -1, -1);
        sb.AppendFormat("FROM {0} F ", frName);
        sb.AppendFormat("INNER JOIN Objects O ");
        sb.AppendFormat("  ON O.objectid = F.objectid ");
      }
      else if (_loggedInUser.UserIsAdmin == true)
      {
        // Admins read the base Objects table; other users read the security view. Both are aliased
        // as O so the joins below work the same way.
        sb.AppendFormat("FROM dbo.Objects O ");
      }
      else
      {
        sb.AppendFormat("FROM dbo.BitViewSecurity O ");
      }

      // Joins are added only for field types that have them. Built-in fields return a type of -1
      // from ChartGetColumn and read O directly.
      if (catGroupType != ItemCtrlType.Relationships && catGroupType != (ItemCtrlType)(-1))
      {
        sb.AppendFormat("LEFT OUTER JOIN dbo.ObjectItemXRef Icategory ");
        sb.AppendFormat("  ON Icategory.objectid = O.objectid ");
        sb.AppendFormat("  AND Icategory.type = @categoryFieldType ");
      }
      else if (catGroupType == ItemCtrlType.Relationships)
      {
        // Relationship fields join to the related objects through the lookups.
        sb.Append("LEFT OUTER JOIN ObjectLookups Lcategory ");
        sb.Append("  ON Lcategory.parentid = O.objectid ");
        sb.Append("  AND Lcategory.itemtype = @categoryFieldType ");
        sb.Append("LEFT OUTER JOIN BitViewSecurity Ocategory ");
        sb.Append("  ON Ocategory.objectid = Lcategory.objectid ");
      }

      if (serGroupType != ItemCtrlType.Relationships && serGroupType != (ItemCtrlType)(-1))
      {
        sb.AppendFormat("LEFT OUTER JOIN dbo.ObjectItemXRef Iseries ");
        sb.AppendFormat("  ON Iseries.objectid = O.objectid ");
        sb.AppendFormat("  AND Iseries.type = @seriesFieldType ");
      }
      else if (serGroupType == ItemCtrlType.Relationships)
      {
        // Relationship fields join to the related objects through the lookups.
        sb.Append("LEFT OUTER JOIN ObjectLookups Lseries ");
        sb.Append("  ON Lseries.parentid = O.objectid ");
        sb.Append("  AND Lseries.itemtype = @seriesFieldType ");
        sb.Append("LEFT OUTER JOIN BitViewSecurity Oseries ");
        sb.Append("  ON Oseries.objectid = Lseries.objectid ");
      }

      if (hasValue)
      {
        sb.AppendFormat("LEFT OUTER JOIN dbo.ObjectItemXRef Ivalue ");
        sb.AppendFormat("  ON Ivalue.objectid = O.objectid ");
        sb.AppendFormat("  AND Ivalue.type = @valueFieldType ");
      }

      sb.AppendFormat("  WHERE O.type = @objectType ");

      // Inactive records are excluded only when there is no filter; a saved query's results are
      // taken as they are.
      if (_hasFilter)
      {
        sb.AppendFormat(" AND F.searchid = @searchid ");
      }
      else
      {
        sb.AppendFormat(" AND ISNULL(O.inactive, 0) = 0 ");
      }

      return sb.ToString();
    }

    /// <summary>
    /// Determines a column name, prefixed with a table reference,
    /// to be used in a SELECT statement.
    /// </summary>
    /// <param name="objectType">The object type provided by the user's field.</param>
    /// <param name="itemType">The item type provided by the user's field.</param>
    /// <param name="suffix">A suffix to append to the table reference.</param>
    /// <param name="fieldType">An out variable containing the field type.</param>
    /// <returns>The complete table and column reference.</returns>
    private string ChartGetColumn(int objectType, int itemType, string suffix,
      out ItemCtrlType fieldType)
    {
      // The type stays -1 for built-in columns and missing fields, so GetTableJoin adds no extra
      // join for them.
      fieldType = (ItemCtrlType)(-1);

      if (itemType <= 0)
      {
        return null;
      }

      // These item numbers map straight to columns on the object row, so no data dictionary lookup
      // or join is needed.
      switch(itemType)
      {
        case 2:
          return "ISNULL(O.subtype, 0)";
        case 3:
          return "O.created";
        case 4:
          return "O.modified";
        case 5:
          return "O.ownerid";
        case 1:
          return "ISNULL(O.inactive, 0)";
        case 1026:
          return "O.name";
        case 6:
          return "O.creatorid";
      }

      fieldType = DataDictionary.ItemCtrlTypeGet(_loggedInUser.mesaDAL,
        objectType, itemType);

      if (fieldType == ItemCtrlType.Relationships)
      {
        // The suffix builds the alias used by the matching joins, for example "category" gives
        // Ocategory.name or Icategory.val.
        return string.Format("O{0}.name", suffix);
      }
      else
      {
        return string.Format("CONVERT(nvarchar(255), I{0}.val)", suffix);
      }
    }

    /// <summary>
    /// Get the category name based on the settings.
    /// </summary>
    /// <param name="reader">The results reader from our SQL call.</param>
    /// <returns>The category name.</returns>
    private string GetCategoryName(SqlDataReader reader)
    {
      string category = string.Empty;

      if (_settings.GroupDateUnit != MesaUtilities.DateUnits.None)
      {
        if (_isDateWithTime)
        {
          return GetDateWithTimeCategory(reader);
        }
        else
        {
          // A Year of -1 or less means a missing date. The method then returns an empty category,
          // which becomes the placeholder label.
          int year = MesaUtils.ParseInteger(reader["Year"], -1);

          if (year > 0)
          {
            if (_settings.GroupDateUnit == MesaUtilities.DateUnits.Years)
            {
              // The query divided the year by the interval.
              year *= _settings.GroupDateInterval;
            }

            DateTime startDate = new DateTime(year, 1, 1);
            // DateVal holds the bucket number, so multiplying by the interval gives the bucket's
            // first unit. For example, DateVal 2 times 3 months is 6, and AddMonths(6) gives July
            // 1.
            int interval = MesaUtils.ParseInteger(reader["DateVal"]) * _settings.GroupDateInterval;

            switch (_settings.GroupDateUnit)
            {
              case MesaUtilities.DateUnits.Quarters:
                if (interval > 0)
                {
                  // A quarter is three months. With an interval of 1, DateVal 2 gives
                  // AddMonths(6), which is July 1.
                  startDate = startDate.AddMonths(interval * 3);
                }
                break;
              case MesaUtilities.DateUnits.Months:
                if (interval > 0)
                {
                  startDate = startDate.AddMonths(interval);
                }
                break;
              case MesaUtilities.DateUnits.Weeks:
                if (interval > 0)
                {
                  // Week 1 starts on January 1; week 2 and later weeks are counted from the
                  // Sunday found below.
                  interval--;

                  // Sunday is 0, so the next step moves to the first Sunday after January 1.
                  // If January 1 is a Monday, AddDays(6) gives Sunday, January 7.
                  int firstDayOfWeek = (int)startDate.DayOfWeek;

                  startDate = startDate.AddDays(7 - firstDayOfWeek);

                  startDate = startDate.AddDays(interval * 7);
                }
                break;
              case MesaUtilities.DateUnits.Days:
                if (interval > 0)
                {
                  startDate = startDate.AddDays(interval);
                }
                break;
            }

            // The "s" format sorts as text in date order, which SortByGroups relies on.
            return startDate.ToString("s");
          }
        }
      }
      else
      {
        category = MesaUtils.ParseString(reader["CategoryLabel"]);
      }

      return category;
    }
    
    /// <summary>
    /// Calculates a category grouping for a date field containing time based on the timezone.
    /// </summary>
    /// <param name="reader">The results from the SQL call.</param>
    /// <returns>A category grouping.</returns>
    private string GetDateWithTimeCategory(SqlDataReader reader)
    {
      DateTime dt = MesaUtils.ParseDate(reader["CategoryLabel"]);

      if (dt != DateTime.MinValue)
      {
        // The value is converted to the user's local time before bucketing, so a value near
        // midnight lands in the user's local day.
        dt = _loggedInUser.ConvertToLocal(dt);
        DateTime startDate = new DateTime(dt.Year, 1, 1);
        int interval = 0;
        int iGrp = _settings.GroupDateInterval;

        switch (_settings.GroupDateUnit)
        {
          case MesaUtilities.DateUnits.Quarters:
            // Quarters are bucketed as groups of months. With an interval of 2, iGrp is 6, and
            // month 8 gives (8 - 1) / 6 = 1, so the bucket starts July 1.
            iGrp *= 3;
            interval = (dt.Month - 1) / iGrp;
            if (interval > 0)
            {
              startDate = startDate.AddMonths(interval * iGrp);
            }
            break;
          case MesaUtilities.DateUnits.Months:
            interval = (dt.Month - 1) / iGrp;
            if (interval > 0)
            {
              startDate = startDate.AddMonths(interval * iGrp);
            }
            break;
          case MesaUtilities.DateUnits.Weeks:
            // Weeks here are 7-day blocks counted from January 1, not from a weekday. With an
            // interval of 1, day 15 gives (15 - 1) / 7 = 2, so the bucket starts January 15.
            iGrp *= 7;
            interval = (dt.DayOfYear - 1) / iGrp;
            if (interval > 0)
            {
              startDate = startDate.AddDays(interval * iGrp);
            }
            break;
          case MesaUtilities.DateUnits.Days:
            interval = (dt.DayOfYear - 1) / iGrp;
            if (interval > 0)
            {
              startDate = startDate.AddDays(interval * iGrp);
            }
            break;
          case MesaUtilities.DateUnits.Years:
            // Integer division rounds down to a multiple of the interval. With an interval of 5,
            // 2023 gives 2020.
            interval = (dt.Year / iGrp) * iGrp;
            startDate = new DateTime(interval, 1, 1);
            break;
        }

        return startDate.ToString("s");
      }

      // An unparsable date returns an empty category, which GetDataNew turns into the placeholder
      // label.
      return string.Empty;
    }

    /// <summary>
    /// Retrieves a hash key for storing chart result values.
    /// </summary>
    /// <param name="category">The bottom level category.</param>
    /// <param name="series">The bottom level series.</param>
    /// <returns>A results hash key.</returns>
    private string GetResultsKey(string category, string series)
    {
      StringBuilder sb = new StringBuilder();

      // An empty part is left out together with its separator, so a key is never just an
      // underscore.
      if (string.IsNullOrEmpty(category) == false)
      {
        sb.Append(category);
      }

      if (string.IsNullOrEmpty(series) == false)
      {
        if (sb.Length > 0)
        {
          sb.Append("_");
        }

        sb.Append(series);
      }

      return sb.ToString();
    }
  }
}
