using System;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
  /// <summary>
  /// Running totals for one category/series bucket, filled row by row and reduced once by
  /// GetResults.
  /// </summary>
  public class ChartDataResults
  {
    public decimal Count { get; set; }
    public decimal Sum { get; set; }
    public decimal Average
    {
      get
      {
        // An empty bucket averages to 0 instead of dividing by zero.
        if (this.Count > 0)
        {
          return this.Sum / this.Count;
        }

        return 0;
      }
    }

    public ChartDataResults()
    {
      this.Count = 0;
      this.Sum = 0;
    }

    public void AddValue(ChartAggregate function, object val)
    {
      // Every value is counted whatever the function, so Average divides by the number of rows
      // including non-numeric ones.
      this.Count++;

      switch (function)
      {
        case ChartAggregate.Average:
        case ChartAggregate.Sum:
          this.Sum += MesaUtilities.MesaUtils.ParseDecimal(val);
          break;
      }
    }

    /// <summary>
    /// Retrieves chart results based on the function that is being
    /// executed against the results.
    /// </summary>
    /// <param name="function">The user's calculation selection.</param>
    /// <returns>An object, representing the calculated results.</returns>
    public object GetResults(ChartAggregate function)
    {
      switch (function)
      {
        case ChartAggregate.Count:
          return this.Count;
        case ChartAggregate.Sum:
          return this.Sum;
        case ChartAggregate.Average:
          return this.Average;
      }

      // Any function not listed gives DBNull, which leaves the table cell empty.
      return DBNull.Value;
    }
  }
}
