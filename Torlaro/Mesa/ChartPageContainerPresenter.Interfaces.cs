namespace Mesa
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using MesaUI;
    using MesaUIMgr;
    using MesaUtilities;

    /// <summary>
    /// Control contain declarations
    /// </summary>
    public interface IChartPageContainerView
    {
            /// <summary>
            /// Gets or sets the type of chart page to be used
            /// </summary>
            ChartPageType PageType { get; set; }

            /// <summary>
            /// Gets or sets the default number of charts per page used when creating a new page
            /// </summary>
            int DefaultChartNumber { get; set; }

            /// <summary>
            /// Gets or sets the default options to be used when creating a new page
            /// </summary>
            ChartPageOptions DefaultOptions { get; set; }

            /// <summary>
            /// Gets or sets the current name being used for a new page
            /// </summary>
            string NewPageName { get; set; }

            /// <summary>
            /// Creates a new chart page of this view's type
            /// </summary>
            /// <param name="key">Key of the new page</param>
            /// <param name="pageInfo">Page info used by new page</param>
            /// <returns>New page</returns>
            IChartPageView NewChartPage(string key, ChartPage pageInfo);

            /// <summary>
            /// Gets the currently selected page
            /// </summary>
            /// <returns>Currently selected page</returns>
            string GetSelectedPageKey();

            /// <summary>
            /// Gets the list of available page keys
            /// </summary>
            /// <returns>Page keys</returns>
            List<string> GetPageKeys();

            /// <summary>
            /// Prompts for a new page name
            /// </summary>
            /// <param name="currentName">Current name of page</param>
            /// <param name="newName">New name entered by user</param>
            /// <returns>True if user entered new name</returns>
            bool PromptForPageName(string currentName, out string newName);

            /// <summary>
            /// Shows the specified message
            /// </summary>
            /// <param name="message">Message to be displayed</param>
            void ShowMessage(string message);

            /// <summary>
            /// Shows a yes/no message
            /// </summary>
            /// <param name="question">Qustion to be displayed</param>
            /// <returns>True if user answered yes</returns>
            bool AskYesNoQuestion(string question);

            /// <summary>
            /// Adds the specified page to the container
            /// </summary>
            /// <param name="newPage">Page to be added</param>
            /// <param name="loadImmediately">True to load page immediately. False if the page will load when selected</param>
            void AddPage(IChartPageView newPage, bool loadImmediately);

            /// <summary>
            /// Renames the current page
            /// </summary>
            /// <param name="key">Key of the page to be renamed</param>
            /// <param name="newName">New name</param>
            void RenamePage(string key, string newName);

            /// <summary>
            /// Deletes the specified page from the view
            /// </summary>
            /// <param name="key">Key of the page to be deleted</param>
            void DeletePage(string key);

            /// <summary>
            /// Styles the specified page
            /// </summary>
            /// <param name="page">Page to be styled</param>
            void StylePage(IChartPageView page);

            /// <summary>
            /// Gets the number of visible chart pages in the current view
            /// </summary>
            /// <returns>Number of visible chart pages</returns>
            int GetVisibleChartPages();

            /// <summary>
            /// Hides the specified page from the view
            /// </summary>
            /// <param name="key">Key of page to be hidden</param>
            /// <param name="hidden">True to hide the page</param>
            void HidePage(string key, bool hidden);
    }

    #region Presenter
    /// <summary>
    /// Chart page container interface
    /// </summary>
    public interface IChartPageContainerPresenter
    {
            /// <summary>
            /// Gets or sets the chart view
            /// </summary>
            IChartPageContainerView View { get; set; }

            /// <summary>
            /// Gets or sets the page model
            /// </summary>
            IChartPagesModel PageModel { get; set; }

            /// <summary>
            /// Gets whether or not the page settings changed during this session
            /// </summary>
            bool PageSettingsChanged { get; }

            /// <summary>
            /// Returns whether the current chart page options contain any hidden pages
            /// </summary>
            /// <returns>True if there are hidden pages</returns>
            bool HasHiddenPages();

            /// <summary>
            /// Gets the list of hidden pages
            /// </summary>
            /// <returns>Hidden chart pages</returns>
            List<ChartPage> GetHiddenPages();

            /// <summary>
            /// Gets the list of available page actions
            /// </summary>
            /// <returns>Available page actions</returns>
            List<PageAction> GetPageActions();

            /// <summary>
            /// Gets the status of the specified action
            /// </summary>
            /// <param name="action">Action to check</param>
            /// <returns>Action status</returns>
            PageActionStatus GetPageActionStatus(PageActionType action);

            /// <summary>
            /// Gets the status of the specified action for the currently selected tab
            /// </summary>
            /// <param name="selectedPage">Currently selected page view</param>
            /// <param name="action">Action to check</param>
            /// <returns>Action status</returns>
            PageActionStatus GetPageActionStatus(IChartPageView selectedPage, PageActionType action);

            /// <summary>
            /// Load the specified chart pages from the server
            /// </summary>
            /// <param name="pageType">Chart page type of charts loaded</param>
            void InitializePages(ChartPageType pageType);

            /// <summary>
            /// Save modified pages to the server
            /// </summary>
            void SaveToServer();

            /// <summary>
            /// Gets the currently selected chart page
            /// </summary>
            /// <returns>Selected chart page</returns>
            IChartPageView GetSelectedChartPage();

            /// <summary>
            /// Gets the chart page for the specifed key. Creates a new page if it doesn't exist.
            /// </summary>
            /// <param name="key">Dictionary key</param>        
            /// <returns>Chart page</returns>
            IChartPageView GetChartPage(string key);

            /// <summary>
            /// Adds a change to the specified chart page
            /// </summary>
            /// <param name="key">Key of chart page key to add modification</param>
            /// <param name="changes">Page change to add</param>
            void AddPageChange(string key, ChartPageChange changes);

            /// <summary>
            /// Performs the specified action
            /// </summary>
            /// <param name="action">Action to be performed</param>            
            void DoAction(PageActionType action);

            /// <summary>
            /// Creates a new page and add to the dictionary. New page becomes the active page and is set in the combo box.
            /// </summary>
            /// <param name="promptForName">True to prompt for the page name</param>        
            void NewPage(bool promptForName);

            /// <summary>
            /// Creates a new page and add to the dictionary. New page becomes the active page and is set in the combo box.
            /// </summary>
            /// <param name="promptForName">True to prompt for the page name</param>
            /// <param name="numberOfCharts">Number of charts for the new page</param>
            /// <param name="options">Chart page options used for new pages</param>
            void NewPage(bool promptForName, int numberOfCharts, ChartPageOptions options);

            /// <summary>
            /// Renames the current page
            /// </summary>
            void RenameCurrentPage();

            /// <summary>
            /// Deletes the current page
            /// </summary>
            void DeleteCurrentPage();

            /// <summary>
            /// Toggles the current page as system wide
            /// </summary>
            void ToggleCurrentPageAsSystem();

            /// <summary>
            /// Hides the current page
            /// </summary>
            void HideCurrentPage();

            /// <summary>
            /// Shows the specified chart page
            /// </summary>
            /// <param name="key">Key of chart page to be shown</param>
            void ShowPage(string key);

            /// <summary>
            /// Performs actions after a page has been moved
            /// </summary>
            void OnChartPageMoved();
    }
    #endregion
}
