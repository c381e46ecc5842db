using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Drop-down values of the data dictionary, as the text input form reads them.
    /// </summary>
    public interface IDataDictionaryModel
    {
        List<SchemaItemValue> GetDropDownValues(int objectType, int itemType);
    }

    /// <summary>
    /// The charts shown on a chart page.
    /// </summary>
    public interface IChartModel
    {
    }

    /// <summary>
    /// Chart pages of the current user: the pages, their charts and splitters.
    /// </summary>
    public interface IChartPagesModel
    {
        int AddChartPage(ChartPageType pageType);
        void DeleteChartPage(ChartPage page);
        List<ChartPage> GetChartPages(ChartPageType pageType);
        Guid GetCurrentUserId();
        bool HasSecurityRights(UserPermissions permission);
        void SaveChartPageSettings(List<ChartPage> pages);
        void SaveChartPageSplitters(int pageid, List<int> splitterPositions);
        Queue<Guid> GetChartPageContents(int pageid);
        Queue<int> GetPageSplitters(int pageid);
    }

    /// <summary>
    /// Formulas of the schema.
    /// </summary>
    public interface IFormulaProcessorModel
    {
    }
}
