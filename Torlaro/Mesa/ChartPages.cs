using System;

namespace Mesa
{
    /// <summary>Where a chart page is shown.</summary>
    public enum ChartPageType
    {
        NotSpecified = -1,
        None = 0,
        HomePage = 1,
        Dashboard = 2,
        All = 3
    }

    /// <summary>Layout options of a chart page.</summary>
    [Flags]
    public enum ChartPageOptions
    {
        None = 0,
        /// <summary>The user may change the page's charts.</summary>
        Editable = 1,
        /// <summary>Two charts are placed side by side instead of one above the other.</summary>
        SideBySide = 2
    }

    /// <summary>What changed on a chart page since it was saved (the server saves only these).</summary>
    [Flags]
    public enum ChartPageChange
    {
        None = 0,
        Name = 1,
        PageType = 2,
        ChartCount = 4,
        Contents = 8,
        Options = 16,
        Splitters = 32,
        SystemPage = 64,
        IsSystemPage = SystemPage,
        All = Name | PageType | ChartCount | Contents | Options | Splitters | SystemPage
    }

    /// <summary>
    /// A page of charts of a user (home page or dashboard), as the server stores it.
    /// </summary>
    [Serializable]
    public class ChartPage
    {
        public int ID { get; set; }
        public Guid OwnerId { get; set; }
        public string Name { get; set; }
        public ChartPageType PageType { get; set; }
        public int NumberOfCharts { get; set; }
        public ChartPageOptions Options { get; set; }
        /// <summary>A page every user sees, kept by an administrator.</summary>
        public bool IsSystemPage { get; set; }
        /// <summary>A system page this user has hidden.</summary>
        public bool Hidden { get; set; }
    }
}
