/*
 * Manages the set of chart pages shown in a page container, keeping each page's view in a map
 * keyed by the page ID as text. InitializePages must run first, because every other lookup goes
 * through that map. It fills the map from the model, creating a server-side default page when the
 * model returns none. GetPageActions and GetPageActionStatus drive the page menu, and DoAction
 * sends the chosen entry to the matching page operation. Hiding, showing and moving pages set
 * PageSettingsChanged, which SaveToServer reads to decide whether to send the full page list, and
 * clears afterwards.
 */
using System;
using System.Collections.Generic;

using MesaUtilities;

namespace Mesa
{
	public class ChartPageContainerPresenter : IChartPageContainerPresenter
	{
		/// <summary>
		/// Filled by InitializePages and NewPage, and shrunk by DeleteCurrentPage. Keys that the
		/// view returns must exist here, or the indexer lookups in SaveToServer and AddPageChange
		/// throw KeyNotFoundException.
		/// </summary>
		Dictionary<string, IChartPageView> _chartPages = new Dictionary<string, IChartPageView>();

		public IChartPagesModel PageModel { get; set; }
		public IChartPageContainerView View { get; set; }
		/// <summary>
		/// Set by HideCurrentPage, ShowPage and OnChartPageMoved; cleared only by SaveToServer
		/// after it has sent the page settings.
		/// </summary>
		public bool PageSettingsChanged { get; private set; }

		public ChartPageContainerPresenter(IChartPageContainerView view, IChartPagesModel pageModel)
		{
			View = view;
			PageModel = pageModel;
		}

		/// <summary>
		/// Returns true as soon as any tracked page is flagged Hidden, and false when no pages are
		/// tracked.
		/// </summary>
		public bool HasHiddenPages()
		{
			if (_chartPages == null || _chartPages.Count == 0) { return false; }

			foreach (string key in _chartPages.Keys)
			{
				if (_chartPages[key].Presenter.PageInfo.Hidden)
				{
					return true;
				}
			}
			return false;
		}

		public List<ChartPage> GetHiddenPages()
		{
			ChartPage chartPage;
			List<ChartPage> pages = new List<ChartPage>();
			foreach (string key in _chartPages.Keys)
			{
				chartPage = _chartPages[key].Presenter.PageInfo;
				if (chartPage.Hidden)
				{
					pages.Add(chartPage);
				}
			}
			return pages;
		}

		/// <summary>
		/// Menu order is fixed: NewPage, System (admins only), Hide, ShowPages, Rename, Delete.
		/// Hide starts a group only when System is left out, so non-admins get [NewPage] [Hide,
		/// ShowPages] [Rename, Delete] and admins get [NewPage] [System, Hide, ShowPages] [Rename,
		/// Delete].
		/// </summary>
		public List<PageAction> GetPageActions()
		{
			List<PageAction> actions = new List<PageAction>();

			bool isAdmin = PageModel.HasSecurityRights(UserPermissions.ModifyOthers);

			actions.Add(new PageAction { ActionType = PageActionType.NewPage, IsFirstInGroup = true });
			if (isAdmin)
			{
				actions.Add(new PageAction { ActionType = PageActionType.System, IsFirstInGroup = true });
			}
			actions.Add(new PageAction { ActionType = PageActionType.Hide, IsFirstInGroup = !isAdmin });
			actions.Add(new PageAction { ActionType = PageActionType.ShowPages });
			actions.Add(new PageAction { ActionType = PageActionType.Rename, IsFirstInGroup = true });
			actions.Add(new PageAction { ActionType = PageActionType.Delete });

			return actions;
		}

		/// <summary>
		/// The selected page comes back null when the view's key is empty or not tracked, and the
		/// overload below handles that.
		/// </summary>
		public PageActionStatus GetPageActionStatus(PageActionType action)
		{
			IChartPageView selectedPage = GetSelectedChartPage();
			return GetPageActionStatus(selectedPage, action);
		}

		public PageActionStatus GetPageActionStatus(IChartPageView selectedPage, PageActionType action)
		{
			// Enabled starts true, so NewPage is always enabled, and an action type not in the
			// switch keeps a null DisplayText.
			PageActionStatus status = new PageActionStatus { ActionType = action, Enabled = true };
			bool pageSelected = (selectedPage != null);
			// With no selected page, Rename and Delete are both disabled.
			bool canEditPage = (pageSelected ? selectedPage.Presenter.CanEditPage() : false);
			int visiblePages = View.GetVisibleChartPages();

			switch (action)
			{
				case PageActionType.NewPage:
					status.DisplayText = "New Page...";
					break;
				case PageActionType.System:
					status.DisplayText = "System Page";
					// Needs both a selected page and ModifyOthers rights; Checked mirrors the
					// page's IsSystemPage flag.
					status.Enabled = (pageSelected ? this.PageModel.HasSecurityRights(UserPermissions.ModifyOthers) : false);
					status.Checked = (pageSelected ? selectedPage.Presenter.PageInfo.IsSystemPage : false);
					break;
				case PageActionType.Hide:
					status.DisplayText = "Hide";
					// At least two visible pages are needed so one stays shown. Example: one
					// editable page selected and one visible page gives Rename enabled, while Hide
					// and Delete are disabled.
					status.Enabled = (pageSelected ? visiblePages > 1 : false);
					break;
				case PageActionType.ShowPages:
					status.DisplayText = "Show";
					// Depends only on whether hidden pages exist, not on the selection.
					status.Enabled = this.HasHiddenPages();
					break;
				case PageActionType.Rename:
					status.DisplayText = "Rename";
					status.Enabled = canEditPage;
					break;
				case PageActionType.Delete:
					status.DisplayText = "Delete";
					status.Enabled = canEditPage ? (visiblePages > 1) : false;
					break;
			}

			return status;
		}

		/// <summary>
		/// An argument of NotSpecified throws before the map is touched.
		/// </summary>
		public void InitializePages(ChartPageType pageType)
		{
			if (pageType == ChartPageType.NotSpecified)
			{
				throw new ArgumentException("No page type was specified for the charts", "pageType");
			}

			// Only the map is cleared here; no call is made to remove pages from the view.
			_chartPages.Clear();

			List<ChartPage> pages = PageModel.GetChartPages(pageType);
			ChartPage chartPage;
			string key;
			// Stays 0 unless a default page is created below; it marks which page gets a full
			// chart refresh.
			int newPageId = 0;

			// A null result from the model is treated like an empty list.
			if (pages == null)
			{
				pages = new List<ChartPage>(1);
			}

			// If no pages are available, get a default page and add it to the server.
			if (pages.Count == 0)
			{
				// The server page is created with View.PageType, not the pageType argument.
				newPageId = PageModel.AddChartPage(View.PageType);
				key = newPageId.ToString();
				chartPage = new ChartPage
				{
					ID = newPageId,
					NumberOfCharts = View.DefaultChartNumber,
					Options = View.DefaultOptions,
					Name = View.NewPageName,
					OwnerId = PageModel.GetCurrentUserId(),
					PageType = View.PageType
				};
				pages.Add(chartPage);
			}

			IChartPageView newPage;
			for (int i = 0; i < pages.Count; ++i)
			{
				chartPage = pages[i];
				key = chartPage.ID.ToString();
				// If the model lists an ID twice, the first entry wins and later ones are skipped.
				if (!_chartPages.ContainsKey(key))
				{
					newPage = View.NewChartPage(key, chartPage);
					// Usually refreshing will cause excessive charts to be generated,
					// however we want to make sure the new page has charts, else it will look like
					// nothing happened.
					if (chartPage.ID == newPageId)
					{
						newPage.Presenter.AddChange(ChartPageChange.All);
					}
					_chartPages.Add(key, newPage);
					View.AddPage(newPage, false);
				}
			}
		}

		public IChartPageView GetSelectedChartPage()
		{
			string key = View.GetSelectedPageKey();
			return GetChartPage(key);
		}

		public IChartPageView GetChartPage(string key)
		{
			if (!string.IsNullOrEmpty(key) && _chartPages.ContainsKey(key))
			{
				return _chartPages[key];
			}
			return null;
		}

		/// <summary>
		/// Every page in the view's key order is saved. The settings list follows that same order
		/// and is sent only when PageSettingsChanged is set.
		/// </summary>
		public void SaveToServer()
		{
			List<string> keys = View.GetPageKeys();
			List<ChartPage> pages = null;
			// pages stays null when nothing changed, and that null skips the settings save below.
			if (PageSettingsChanged)
			{
				pages = new List<ChartPage>(keys.Count);
			}

			string key;
			IChartPageView chartPageView;
			for (int i = 0; i < keys.Count; ++i)
			{
				key = keys[i];
				chartPageView = _chartPages[key];
				chartPageView.Presenter.SavePage();
				if (PageSettingsChanged)
				{
					pages.Add(chartPageView.Presenter.PageInfo);
				}
			}

			if (pages != null)
			{
				PageModel.SaveChartPageSettings(pages);
				// Cleared only after the save call returns; if it throws, the flag stays set for
				// the next attempt.
				PageSettingsChanged = false;
			}
		}

		/// <summary>
		/// ShowPages does nothing here, because pages are shown one at a time through
		/// ShowPage(key). Action types not listed are ignored.
		/// </summary>
		public void DoAction(PageActionType action)
		{
			switch (action)
			{
				case PageActionType.NewPage:
					this.NewPage(true);
					break;
				case PageActionType.System:
					this.ToggleCurrentPageAsSystem();
					break;
				case PageActionType.Hide:
					this.HideCurrentPage();
					break;
				case PageActionType.ShowPages:
					break;
				case PageActionType.Rename:
					this.RenameCurrentPage();
					break;
				case PageActionType.Delete:
					this.DeleteCurrentPage();
					break;
			}
		}

		/// <summary>
		/// The key must be tracked, because the indexer throws otherwise.
		/// </summary>
		public void AddPageChange(string key, ChartPageChange changes)
		{
			IChartPageView page = _chartPages[key];
			// Only apply the change once the chart page has been loaded.
			if (page.Presenter.HasLoaded)
			{
				page.Presenter.AddChange(changes);
			}
		}

		/// <summary>
		/// Uses the view's default chart count and options.
		/// </summary>
		public void NewPage(bool promptForName)
		{
			NewPage(promptForName, View.DefaultChartNumber, View.DefaultOptions);
		}

		/// <summary>
		/// If the user cancels the name prompt, the method returns before any page is created on
		/// the server. Otherwise the server page is created first, then tracked and added to the
		/// view.
		/// </summary>
		public void NewPage(bool promptForName, int numberOfCharts, ChartPageOptions options)
		{
			string newPageName;
			if (promptForName)
			{
				if (!View.PromptForPageName(View.NewPageName, out newPageName))
				{
					return;
				}
			}
			else
			{
				newPageName = View.NewPageName;
			}

			int newPageId = PageModel.AddChartPage(View.PageType);
			string newPageKey = newPageId.ToString();
			ChartPage chartPage = new ChartPage
			{
				ID = newPageId,
				NumberOfCharts = numberOfCharts,
				Options = options,
				Name = newPageName,
				OwnerId = PageModel.GetCurrentUserId(),
				PageType = View.PageType
			};

			IChartPageView newPage = View.NewChartPage(newPageKey, chartPage);
			// Usually refreshing will cause excessive charts to be generated,
			// however we want to make sure the new page has charts, else it will look like
			// nothing happened.
			newPage.Presenter.AddChange(ChartPageChange.All);
			_chartPages.Add(newPageKey, newPage);

			View.AddPage(newPage, true);
		}

		/// <summary>
		/// A rename takes effect only when the name actually differs. A non-system page just
		/// records a Name change, which the next SaveToServer sends through SavePage. A system page
		/// is saved at once.
		/// </summary>
		public void RenameCurrentPage()
		{
			IChartPageView page = GetSelectedChartPage();
			if (page == null) { return; }

			if (!page.Presenter.CanEditPage())
			{
				View.ShowMessage("You are not authorized to edit this chart page.");
				return;
			}

			string newPageName;
			if (View.PromptForPageName(page.Presenter.PageInfo.Name, out newPageName))
			{
				if (page.Presenter.PageInfo.Name != newPageName)
				{
					page.Presenter.PageInfo.Name = newPageName;
					page.Presenter.AddChange(ChartPageChange.Name);
					View.RenamePage(page.Key, newPageName);
					if (page.Presenter.PageInfo.IsSystemPage) { page.Presenter.SavePage(); } // need to post this change to server if system page
				}
			}
		}

		/// <summary>
		/// Checks run in this order: selection, edit rights, at least two visible pages, then user
		/// confirmation. The model delete runs before the page is removed from the map and the
		/// view.
		/// </summary>
		public void DeleteCurrentPage()
		{
			IChartPageView page = GetSelectedChartPage();
			if (page == null) { return; }

			if (!page.Presenter.CanEditPage())
			{
				View.ShowMessage("You are not authorized to delete this chart page.");
				return;
			}

			if (View.GetVisibleChartPages() > 1)
			{
				ChartPage chartPage = page.Presenter.PageInfo;
				string prompt = null;
				if (chartPage.IsSystemPage)
				{
					prompt = string.Format("Are you sure you want to delete {0} for all users?", chartPage.Name);
				}
				else
				{
					prompt = string.Format("Are you sure you want to delete {0}?", chartPage.Name);
				}

				if (View.AskYesNoQuestion(prompt))
				{
					PageModel.DeleteChartPage(chartPage);
					if (_chartPages.ContainsKey(page.Key))
					{
						_chartPages.Remove(page.Key);
					}
					View.DeletePage(page.Key);
				}
			}
			else
			{
				View.ShowMessage("You cannot delete your last chart page.");
			}
		}

		/// <summary>
		/// Gated on ModifyOthers rights rather than CanEditPage. The flag is flipped, the tab
		/// restyled and the page saved at once.
		/// </summary>
		public void ToggleCurrentPageAsSystem()
		{
			IChartPageView page = GetSelectedChartPage();
			if (page == null) { return; }

			if (!PageModel.HasSecurityRights(UserPermissions.ModifyOthers))
			{
				View.ShowMessage("You are not authorized to edit system chart pages.");
				return;
			}

			page.Presenter.PageInfo.IsSystemPage = !page.Presenter.PageInfo.IsSystemPage;
			page.Presenter.AddChange(ChartPageChange.IsSystemPage);
			View.StylePage(page);
			page.Presenter.SavePage(); // need to post this change to server regardless
		}

		/// <summary>
		/// A hidden page stays in the map and is still saved by SaveToServer; only its Hidden flag
		/// and its visibility in the view change.
		/// </summary>
		public void HideCurrentPage()
		{
			IChartPageView page = GetSelectedChartPage();
			if (page == null) { return; }

			// Keep at least one page visible at all times.
			if (View.GetVisibleChartPages() > 1)
			{
				page.Presenter.PageInfo.Hidden = true;
				this.PageSettingsChanged = true;
				View.HidePage(page.Key, true);
			}
			else
			{
				View.ShowMessage("You cannot hide your last chart page.");
			}
		}

		/// <summary>
		/// An unknown key is ignored. No visible-count check is needed, because showing a page can
		/// only add visible pages.
		/// </summary>
		public void ShowPage(string key)
		{
			IChartPageView page = this.GetChartPage(key);
			if (page == null) { return; }

			page.Presenter.PageInfo.Hidden = false;
			this.PageSettingsChanged = true;
			View.HidePage(key, false);
		}

		/// <summary>
		/// Only sets the flag; the new order is read from the view's keys at the next SaveToServer.
		/// </summary>
		public void OnChartPageMoved()
		{
			this.PageSettingsChanged = true;
		}
	}
}
