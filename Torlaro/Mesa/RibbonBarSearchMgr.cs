/*
 * Drives the ribbon's search controls for two variants, quick search and advanced search, and
 * keeps a separate copy of each piece of state for each: record type, date range, start and end
 * dates, wildcard parts and custom-date parts. GetToolKey turns a SearchType and SearchTool pair
 * into a toolbar key, and many methods reach their controls through that mapping. Init fills the
 * type galleries, the operator combo and the date galleries, and Search_LoadLastSearch then
 * restores the saved choices for the current type from registry values under
 * SearchForm.GetLastSearchKey. The On...Changed handlers write user edits back to those same
 * values unless _bLoadingLastSearch is set. Search_Go reads the visible controls into FindObject
 * conditions and passes them to Form_Search. ultraToolbarsManager and mesaApiUi are dereferenced
 * on the init path, so they must be assigned before Init runs.
 */
using FindObject;

namespace Mesa
{
    using Infragistics.Shared;
    using Infragistics.Win;
    using Infragistics.Win.UltraWinToolbars;
    using Microsoft.VisualBasic;
    using Mesa;
    using MesaUtilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using static Mesa.Search;
    using static Mesa.LeftNav;

    /// <summary>
    /// The fields come in matching _search_ and _quickSearch_ pairs. The private switch helpers
    /// pick one of each pair by SearchType and return a neutral value for DualSearch, such as -1,
    /// DateTime.MinValue, INVALIDENUM, Invalid or 0.
    /// </summary>
    public class RibbonBarSearchMgr
    {
        /// <summary>
        /// -1 marks that no record type has been chosen yet. Search_FieldsInit ignores types of 0
        /// or below, and OnSearchObjectTypeChanged skips 0.
        /// </summary>
        private int _search_CurObjectType = -1;
        /// <summary>
        /// Number of units for a Custom range. The range setter zeroes it, together with the
        /// direction and unit, when the user switches into Custom. Search_GetSearchInfo turns the
        /// three parts into concrete dates at search time.
        /// </summary>
        private int _search_Date_Custom_Amount;
        private MesaUtilities.CustomDateDirection _search_Date_Custom_Direction = MesaUtilities.CustomDateDirection.INVALIDENUM;
        private MesaUtilities.DateUnits _search_Date_Custom_Unit = MesaUtilities.DateUnits.INVALIDENUM;
        /// <summary>
        /// Start and end of the current range. Search_DatesSet fills them by ref, either from the
        /// SelectedRange dialog or from the fixed-range calculation. OnSearchDateChanged saves them
        /// only when the range is SelectedRange.
        /// </summary>
        private DateTime _search_Date_End = DateTime.Now;
        private DateTime _search_Date_Start = DateTime.Now;
        /// <summary>
        /// Wildcard parts start at -1 and are set to 0 when the user switches into WildCardDate.
        /// Values of 0 or below count as unset, both when the dialog is prefilled and in
        /// Search_GetWildcardDescription.
        /// </summary>
        private int _search_Date_WildCard_Day = -1;
        private int _search_Date_WildCard_Month = -1;
        private int _search_Date_WildCard_Year = -1;
        /// <summary>
        /// ThisMonth is also the range that Search_DateRange_Init assigns through the setter, and
        /// that call computes the dates and caption.
        /// </summary>
        private DateRange _search_DateRange_Current = DateRange.ThisMonth;
        /// <summary>
        /// The _quickSearch_ fields mirror the _search_ fields above, with the same defaults and
        /// the same reset rules in their setter.
        /// </summary>
        private int _quickSearch_CurObjectType = -1;
        private int _quickSearch_Date_Custom_Amount;
        private MesaUtilities.CustomDateDirection _quickSearch_Date_Custom_Direction = MesaUtilities.CustomDateDirection.INVALIDENUM;
        private MesaUtilities.DateUnits _quickSearch_Date_Custom_Unit = MesaUtilities.DateUnits.INVALIDENUM;
        private DateTime _quickSearch_Date_End = DateTime.Now;
        private DateTime _quickSearch_Date_Start = DateTime.Now;
        private int _quickSearch_Date_WildCard_Day = -1;
        private int _quickSearch_Date_WildCard_Month = -1;
        private int _quickSearch_Date_WildCard_Year = -1;
        private DateRange _quickSearch_DateRange_Current = DateRange.ThisMonth;
        /// <summary>
        /// Re-entry guard that OnSearchFieldChanged sets for its own duration. While it is true,
        /// Search_SelectField does nothing and a nested OnSearchFieldChanged returns at once.
        /// </summary>
        private bool _bInFieldChanged;
        /// <summary>
        /// True only while Search_LoadLastSearch runs. It stops the change handlers from saving to
        /// the registry, stops the date-range setters from clearing the parts that were just
        /// restored, and makes Search_DatesSet skip its dialogs.
        /// </summary>
        private bool _bLoadingLastSearch;
        /// <summary>
        /// Cached once for the type. IsEmptyOperator treats an operator as an empty check only if
        /// it is one of these two instances.
        /// </summary>
        private static FindObject.Operator _opIsEmpty = FindObject.DataTypeString.GetOperator(6);
        private static FindObject.Operator _opIsNotEmpty = FindObject.DataTypeString.GetOperator(7);
        /// <summary>
        /// Value-control keys stored by InitControlIDToolKeys at the ControlID positions: the text
        /// box at 0 and the valid-values combo at 1.
        /// </summary>
        private ArrayList _toolkeysQuickSearch = new ArrayList(20);
        private ArrayList _toolkeysSearch = new ArrayList(20);
        /// <summary>
        /// The buttons this instance added in Search_QuickFieldsInit. Keeping them lets the next
        /// call remove exactly these tools, and Search_UpdateQuickFields walks this list to set
        /// their checked state.
        /// </summary>
        private List<ToolBase> _quickFieldTools = new List<ToolBase>();
        /// <summary>
        /// When false, Search_QuickFieldsInit and Search_UpdateQuickFields do nothing, so no
        /// quick-field buttons are built or kept in step.
        /// </summary>
        public bool QuickFields_Allow = true;

        /// <summary>
        /// Passed to every MesaUtils date-range calculation in this class, both the fixed ranges
        /// and the custom ones.
        /// </summary>
        internal System.DayOfWeek firstDayOfWeek;
        /// <summary>
        /// Used only as the owner passed to ShowDialog for the three date dialogs in
        /// Search_DatesSet.
        /// </summary>
        private IWin32Window owner;
        /// <summary>
        /// The form that Search_Go hands its request to. Record-type changes still store the new
        /// type while this is null, but every control refresh is skipped.
        /// </summary>
        public Form_Treeview Form_Search;
        /// <summary>
        /// Set at construction. Init sets anything up only when this is DualSearch.
        /// </summary>
        public SearchType searchType;
        /// <summary>
        /// Schema lists, images, drop-down values, registry values and the login state all come
        /// through this object.
        /// </summary>
        public MesaApiUi mesaApiUi;
        /// <summary>
        /// Holds the ribbon and every tool this class reads or changes, reached by key through
        /// Tools or through a tab and group.
        /// </summary>
        public UltraToolbarsManager ultraToolbarsManager;

        /// <summary>
        /// Only the search type is set here. The public fields and Owner must be assigned before
        /// Init or any handler runs.
        /// </summary>
        public RibbonBarSearchMgr(SearchType searchType)
        {
            this.searchType = searchType;
        }

        /// <summary>
        /// Routes value changes by tool key; quick search has no operator tool.
        /// </summary>
        internal void OnToolValueChanged(object sender, ToolEventArgs e)
        {
            // The key is matched in turn against the three advanced keys and then the two quick
            // keys. A key that matches none of them, such as a date gallery or a go button, is
            // ignored here.
            string key = e.Tool.Key;
            if (GetToolKey(SearchType.Search, SearchTool.Search_Field) == key)
            {
                OnSearchFieldChanged(SearchType.Search, e.Tool);
            }
            else if (GetToolKey(SearchType.Search, SearchTool.Search_Operator) == key)
            {
                OnSearchOperatorChanged(SearchType.Search, e.Tool);
            }
            else if (GetToolKey(SearchType.Search, SearchTool.Search_Text) == key)
            {
                OnSearchTextChanged(SearchType.Search, e.Tool);
            }
            else if (GetToolKey(SearchType.QuickSearch, SearchTool.Search_Field) == key)
            {
                OnSearchFieldChanged(SearchType.QuickSearch, e.Tool);
            }
            else if (GetToolKey(SearchType.QuickSearch, SearchTool.Search_Text) == key)
            {
                OnSearchTextChanged(SearchType.QuickSearch, e.Tool);
            }
        }

        protected internal void OnQuickFieldChanged(string toolKey)
        {
            // The key names a quick-field button. Search_SelectField copies the field tagged on
            // that button into the advanced Field combo.
            this.Search_SelectField(toolKey);
        }

        protected internal void OnQuickSearchObjTypeChanged(string toolKey)
        {
            // Gallery item keys have the form QuickSearchObjectType_id, as built by
            // Search_ObjectTypesInit. MesaUtils.RetrieveToolId turns the key into the int that the
            // overload below takes.
            this.OnQuickSearchObjTypeChanged(MesaUtils.RetrieveToolId(toolKey));
        }

        protected internal void OnQuickSearchObjTypeChanged(int itemType)
        {
            // The type is stored even when Form_Search is null, so the next refresh uses it. The
            // refresh order matters: the icon comes first, then the field combo for the new type,
            // then the saved selection, which can only be chosen from the fields that were just
            // loaded.
            this.QuickSearch_ObjectType_Current = itemType;
            if (this.Form_Search != null)
            {
                this.Search_UpdateObjTypeIcon(SearchType.QuickSearch);
                this.Search_FieldsInit(SearchType.QuickSearch);
                this.Search_LoadLastSearch(SearchType.QuickSearch);
            }
        }

        protected internal void OnSearchObjectTypeChanged(string toolKey)
        {
            // Same key handling as the quick overload, for keys of the form SearchObjectType_id.
            this.OnSearchObjectTypeChanged(MesaUtils.RetrieveToolId(toolKey));
        }

        protected internal void OnSearchObjectTypeChanged(int itemKey)
        {
            // Stored first, because the parameterless overload reads Search_ObjectType_Current
            // instead of taking the type as an argument.
            this.Search_ObjectType_Current = itemKey;
            this.OnSearchObjectTypeChanged();
        }

        /// <summary>
        /// Type 0 is ignored, and nothing is refreshed before Form_Search is set.
        /// </summary>
        protected internal void OnSearchObjectTypeChanged()
        {
            if (this.Search_ObjectType_Current != 0)
            {
                if (this.Form_Search != null)
                {
                    // Unlike the quick-search refresh, the advanced refresh also rebuilds the
                    // quick-field buttons, before the Field combo and the saved selection are
                    // loaded.
                    this.Search_UpdateObjTypeIcon(SearchType.Search);
                    this.Search_QuickFieldsInit();
                    this.Search_FieldsInit(SearchType.Search);
                    this.Search_LoadLastSearch(SearchType.Search);
                }
            }
        }

        /// <summary>
        /// The QuickSearchObjectType_ prefix is checked before SearchObjectType_, since the latter
        /// is a suffix of the former.
        /// </summary>
        public OptionsGroup GetOptionsGroup(string toolKey)
        {
            if (toolKey.StartsWith("QuickSearchObjectType_"))
            {
                return OptionsGroup.QuickSearchObjType;
            }
            if (toolKey.StartsWith("SearchObjectType_"))
            {
                return OptionsGroup.SearchObjType;
            }
            if (toolKey.StartsWith("QuickField_"))
            {
                return OptionsGroup.QuickField;
            }
            // Any key starting with Search_Show lands here. That covers Search_ShowActiveItem,
            // Search_ShowInactiveItems and Search_ShowBoth from GetToolKey_Search.
            if (toolKey.StartsWith("Search_Show"))
            {
                return OptionsGroup.SearchStatus;
            }
            // Exact matches for the three result-action buttons. Anything else that reaches this
            // point, such as the date gallery keys SearchDateRange_n, is reported as Unknown.
            if (((toolKey == "Search_ClearListFirst") || (toolKey == "Search_AddToList")) || (toolKey == "Search_NarrowCurrentList"))
            {
                return OptionsGroup.SearchResults;
            }
            return OptionsGroup.Unknown;
        }

        internal void FillGalleryObjectList(string galleryKey, ShowModes objectShowMode)
        {
            // The gallery key also serves as the item-key prefix, and no hide mode is applied.
            this.FillGalleryObjectList(galleryKey, galleryKey, objectShowMode, HideModes.None);
        }

        internal void FillGalleryObjectList(string galleryKey, ShowModes objectShowMode, HideModes objectHideMode)
        {
            this.FillGalleryObjectList(galleryKey, galleryKey, objectShowMode, objectHideMode);
        }

        /// <summary>
        /// Rebuilds the gallery from the schema; an empty or missing list leaves the existing items
        /// untouched. Each item key is prefix_id, and its Tag is the id.
        /// </summary>
        internal void FillGalleryObjectList(string galleryKey, string toolPrefix, ShowModes objectShowMode, HideModes objectHideMode)
        {
            // An empty key, or a tool that is not a PopupGalleryTool, makes the call do nothing.
            if (!string.IsNullOrEmpty(galleryKey))
            {
                PopupGalleryTool tool = this.ultraToolbarsManager.Tools[galleryKey] as PopupGalleryTool;
                if (tool != null)
                {
                    // The hide and show modes are passed straight to the schema query, which
                    // decides which record types are listed.
                    List<SchemaObject> localList = this.mesaApiUi.Schema.ObjectListGet(objectHideMode, objectShowMode);
                    if ((localList != null) && (localList.Count > 0))
                    {
                        GalleryToolItem item = null;
                        Image image = null;
                        SchemaObject localObject = null;
                        try
                        {
                            // Clearing happens inside the try. If building an item throws, the
                            // error is shown and the gallery keeps only the items added before the
                            // failure.
                            tool.Items.Clear();
                            for (int i = 0; i < localList.Count; i++)
                            {
                                localObject = localList[i];
                                // For example, prefix SearchObjectType and id 12 give
                                // SearchObjectType_12, which is the key Search_UpdateObjTypeIcon
                                // looks up for type 12.
                                string localToolKey = toolPrefix + "_" + localObject.Id.ToString();
                                image = this.mesaApiUi.ImageManager.GetImage(localObject.Id, ImageSize.Medium);
                                item = new GalleryToolItem(localToolKey, localObject.SingularName);
                                item.Settings.Appearance.Image = image;
                                // The Tag keeps the id as an int, so a handler can read the type
                                // without parsing the key.
                                item.Tag = localObject.Id;
                                tool.Items.Add(item);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Errors are shown to the user and not rethrown, so the caller carries
                            // on with whatever the gallery holds.
                            MesaUtils.ShowFormatedErrMsg(string.Format("Error initializing gallery '{0}'", galleryKey), exception.Message);
                        }
                    }
                }
            }
        }

        internal void InsertIntoGalleryObjectList(int objectType, string galleryKey)
        {
            // As with FillGalleryObjectList, the gallery key is reused as the item-key prefix.
            this.InsertIntoGalleryObjectList(objectType, galleryKey, galleryKey);
        }

        internal void InsertIntoGalleryObjectList(int objectType, string galleryKey, string toolPrefix)
        {
            // Only positive types are added; the item key matches the prefix_id format used by
            // FillGalleryObjectList.
            if ((objectType > 0) && !string.IsNullOrEmpty(galleryKey))
            {
                PopupGalleryTool tool = this.ultraToolbarsManager.Tools[galleryKey] as PopupGalleryTool;
                if (tool != null)
                {
                    // A type the schema does not return adds nothing.
                    SchemaObject localObject = this.mesaApiUi.Schema.ObjectGet(objectType);
                    if (localObject != null)
                    {
                        // For example, prefix QuickSearchObjectType and type 7 give
                        // QuickSearchObjectType_7, the same shape a full fill produces.
                        string str = string.Format("{0}_{1}", toolPrefix, objectType);
                        GalleryToolItem item = null;
                        Image image = null;
                        try
                        {
                            image = this.mesaApiUi.ImageManager.GetImage(objectType, ImageSize.Medium);
                            item = new GalleryToolItem(str, localObject.SingularName);
                            item.Settings.Appearance.Image = image;
                            item.Tag = objectType;
                            // The item is added through MesaUtils.Insert instead of Items.Add. A
                            // failure shows the same message as a failed full fill.
                            MesaUtils.Insert(tool.Items, item);
                        }
                        catch (Exception exception)
                        {
                            MesaUtils.ShowFormatedErrMsg(string.Format("Error initializing gallery '{0}'", galleryKey), exception.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a search for the chosen type. Quick search follows the global inactive setting,
        /// while advanced search uses its status buttons. The object type and value are saved
        /// before the conditions are built.
        /// </summary>
        public void Search_Go(SearchType search)
        {
            // The record type is read here. The registry write below calls GetObjectType again and
            // gets the same value, because nothing in between changes it.
            int objectType = this.GetObjectType(search);
            FindObject.FindObject locObject = new FindObject.FindObject(objectType, this.mesaApiUi);
            FindObject.Field field = null;
            FindObject.Operator op = null;
            string value = null;
            string value2 = null;
            string value3 = null;
            // Quick search starts from ActiveOnly and widens to Both only when the global setting
            // shows inactive records.
            MesaUtilities.ActiveObjects objects = MesaUtilities.ActiveObjects.ActiveOnly;
            if (search == SearchType.QuickSearch)
            {
                if (this.mesaApiUi.ShowInactiveObjects)
                {
                    objects = MesaUtilities.ActiveObjects.Both;
                }
            }
            else
            {
                objects = this.Search_GetActiveInfo();
            }
            // Everything else the condition needs comes from the visible controls.
            // Search_GetSearchInfo decides how date and boolean fields fill the three values.
            this.Search_GetSearchInfo(search, out field, out op, out value, out value2, out value3);
            // The last type is stored under one shared LastSearch key, so quick search and
            // advanced search both restore this type through Search_GetLastObjType at the next
            // start.
            this.mesaApiUi.RegistrySetKeyValue("LastSearch", SearchForm.SearchKey.LastObectType.ToString(), objectType.ToString());
            // The first value is saved as the Char value whatever the field type, so for a date or
            // boolean field it holds a start date, a month number or 0/1. Search_LoadLastSearch
            // reads Char back only for non-date fields.
            this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.Char.ToString(), value);
            locObject.AppendCondition(new FindObject.Condition(field, op, value, value2, value3, false));
            // Unless both active and inactive records are wanted, a second condition is added on
            // field 1 that equals the integer value of ActiveObjects.
            if (objects != MesaUtilities.ActiveObjects.Both)
            {
                // String operator 0 is reused here for the integer status field. It is also the
                // operator Search_SelectDefaultOperator picks and the one quick search uses.
                op = FindObject.DataTypeString.GetOperator(0);
                FindObject.Field field2 = new FindObject.Field(objectType, 1, typeof(int));
                // For example, ActiveOnly adds a condition that field 1 equals the string form of
                // (int)ActiveObjects.ActiveOnly, and InactiveOnly adds the same with its own
                // integer.
                locObject.AppendCondition(new FindObject.Condition(field2, op, ((int)objects).ToString(), string.Empty, string.Empty, true));
            }
            // The results action decides whether the explorer replaces its current list, adds to
            // it or narrows it.
            this.Form_Search.ItemExplorerRunSearch(locObject.ObjectType, locObject.Conditions, this.Search_GetResultsAction(search));
        }

        public void QuickSearch_DateRange_Set(string key)
        {
            // Search_GetDateRangeFromKey parses the integer suffix of the gallery item key. The
            // setter may open a dialog, and OnSearchDateChanged then saves whatever range is left,
            // which is the previous one after a cancel.
            this.QuickSearch_DateRange_Current = this.Search_GetDateRangeFromKey(key);
            this.OnSearchDateChanged(SearchType.QuickSearch);
        }

        public void Search_DateRange_Set(string key)
        {
            // Same as the quick-search version, for the advanced-search date gallery and fields.
            this.Search_DateRange_Current = this.Search_GetDateRangeFromKey(key);
            this.OnSearchDateChanged(SearchType.Search);
        }

        public DateRange QuickSearch_DateRange_Current
        {
            get
            {
                return this._quickSearch_DateRange_Current;
            }
            set
            {
                // The previous range is kept so that it can be restored if the dialog opened by
                // Search_DatesSet is cancelled.
                DateRange range = this._quickSearch_DateRange_Current;
                // The new range is stored before the reset checks below, because those checks
                // compare it with the old range kept in range.
                this._quickSearch_DateRange_Current = value;
                // The stale custom values are cleared only when the user switches into Custom, so
                // the dialog opens blank. While loading a saved search, the values just restored
                // must survive, which is why _bLoadingLastSearch skips this step.
                if ((!this._bLoadingLastSearch && (range != DateRange.Custom)) && (this._quickSearch_DateRange_Current == DateRange.Custom))
                {
                    this._quickSearch_Date_Custom_Direction = MesaUtilities.CustomDateDirection.INVALIDENUM;
                    this._quickSearch_Date_Custom_Amount = 0;
                    this._quickSearch_Date_Custom_Unit = MesaUtilities.DateUnits.INVALIDENUM;
                }
                else if ((!this._bLoadingLastSearch && (range != DateRange.WildCardDate)) && (this._quickSearch_DateRange_Current == DateRange.WildCardDate))
                {
                    this._quickSearch_Date_WildCard_Month = 0;
                    this._quickSearch_Date_WildCard_Day = 0;
                    this._quickSearch_Date_WildCard_Year = 0;
                }
                // If the dialog is cancelled, the range reverts but the caption below is still
                // refreshed to match the range that is kept.
                if (!this.Search_DatesSet(value, ref this._quickSearch_Date_Start, ref this._quickSearch_Date_End, ref this._quickSearch_Date_WildCard_Month, ref this._quickSearch_Date_WildCard_Day, ref this._quickSearch_Date_WildCard_Year, ref this._quickSearch_Date_Custom_Direction, ref this._quickSearch_Date_Custom_Amount, ref this._quickSearch_Date_Custom_Unit))
                {
                    // After a cancel, any custom or wildcard parts zeroed above stay zeroed. They
                    // belong to a range that is no longer current, so the restored range is
                    // unaffected.
                    this._quickSearch_DateRange_Current = range;
                }
                this.Search_DateRange_ToolTipAndCaption_Set(SearchType.QuickSearch, this._quickSearch_DateRange_Current);
            }
        }

        public DateRange Search_DateRange_Current
        {
            get
            {
                return this._search_DateRange_Current;
            }
            set
            {
                DateRange range = this._search_DateRange_Current;
                // Stored before the checks, as in the quick-search setter, so that the old value
                // in range can be compared with the new one.
                this._search_DateRange_Current = value;
                // This applies the same rules as QuickSearch_DateRange_Current, but to the
                // advanced-search fields.
                if ((!this._bLoadingLastSearch && (range != DateRange.Custom)) && (this._search_DateRange_Current == DateRange.Custom))
                {
                    // Zeroed so that the Custom dialog opens without a stale direction, amount or
                    // unit.
                    this._search_Date_Custom_Direction = MesaUtilities.CustomDateDirection.INVALIDENUM;
                    this._search_Date_Custom_Amount = 0;
                    this._search_Date_Custom_Unit = MesaUtilities.DateUnits.INVALIDENUM;
                }
                else if ((!this._bLoadingLastSearch && (range != DateRange.WildCardDate)) && (this._search_DateRange_Current == DateRange.WildCardDate))
                {
                    // Zero parts leave the wildcard dialog's own defaults in place, because
                    // Search_DatesSet copies only parts above 0 into it.
                    this._search_Date_WildCard_Month = 0;
                    this._search_Date_WildCard_Day = 0;
                    this._search_Date_WildCard_Year = 0;
                }
                if (!this.Search_DatesSet(value, ref this._search_Date_Start, ref this._search_Date_End, ref this._search_Date_WildCard_Month, ref this._search_Date_WildCard_Day, ref this._search_Date_WildCard_Year, ref this._search_Date_Custom_Direction, ref this._search_Date_Custom_Amount, ref this._search_Date_Custom_Unit))
                {
                    // A cancelled dialog or an Invalid value restores the previous range. For
                    // example, setting Invalid while the range is ThisMonth leaves ThisMonth
                    // current and recomputes its dates.
                    this._search_DateRange_Current = range;
                }
                this.Search_DateRange_ToolTipAndCaption_Set(SearchType.Search, this._search_DateRange_Current);
            }
        }

        /// <summary>
        /// Backed by _quickSearch_CurObjectType. Setting it changes nothing on screen;
        /// OnQuickSearchObjTypeChanged does the refresh.
        /// </summary>
        public int QuickSearch_ObjectType_Current
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.GetCurObjectType(SearchType.QuickSearch);
            }
            set
            {
                this.SetCurObjectType(SearchType.QuickSearch, value);
            }
        }

        /// <summary>
        /// Used only as the owner window for the modal date dialogs.
        /// </summary>
        public IWin32Window Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }

        /// <summary>
        /// Backed by _search_CurObjectType. Setting it does no refresh, so callers follow it with
        /// OnSearchObjectTypeChanged or a field reload as needed.
        /// </summary>
        public int Search_ObjectType_Current
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.GetCurObjectType(SearchType.Search);
            }
            set
            {
                this.SetCurObjectType(SearchType.Search, value);
            }
        }

        /// <summary>
        /// Reads and writes the QuickSearch_Field combo through GetCurrentField and
        /// SetCurrentField. The combo's Value holds the FindObject.Field object itself.
        /// </summary>
        public FindObject.Field QuickSearch_CurrentField
        {
            get
            {
                return this.GetCurrentField(SearchType.QuickSearch);
            }
            set
            {
                this.SetCurrentField(SearchType.QuickSearch, value);
            }
        }

        /// <summary>
        /// Same as QuickSearch_CurrentField, for the advanced Search_Field combo.
        /// </summary>
        public FindObject.Field Search_CurrentField
        {
            get
            {
                return this.GetCurrentField(SearchType.Search);
            }
            set
            {
                this.SetCurrentField(SearchType.Search, value);
            }
        }

        /// <summary>
        /// Returns null when the collection has no tool with the key, so callers test the result
        /// with as and a null check.
        /// </summary>
        public ToolBase GetTool(SearchType searchType, SearchTool searchTool)
        {
            ToolBase tool = null;
            string key = this.GetToolKey(searchType, searchTool);
            if (this.ultraToolbarsManager.Tools.Exists(key))
            {
                tool = this.ultraToolbarsManager.Tools[key];
            }
            return tool;
        }

        /// <summary>
        /// DualSearch has no keys of its own and throws here.
        /// </summary>
        public string GetToolKey(SearchType searchType, SearchTool searchTool)
        {
            // The empty string is returned only for SearchType values outside the three cases.
            string empty = string.Empty;
            switch (searchType)
            {
                case SearchType.QuickSearch:
                    return this.GetToolKey_QuickSearch(searchTool);

                case SearchType.Search:
                    return this.GetToolKey_Search(searchTool);
                    
                case SearchType.DualSearch:
                    throw new Exception("Unsupported");
            }
            return empty;
        }

        private string GetToolKey_Search(SearchTool searchTool)
        {
            // A tool without a case here yields an empty string.
            string str = string.Empty;
            switch (searchTool)
            {
                case SearchTool.Search_Field:
                    return "Search_Field";

                
                case SearchTool.Search_Operator:
                    return "Search_Operator";

                case SearchTool.Search_Text:
                    return "Search_Text";

                case SearchTool.Search_Type:
                    return "Search_ObjectType";

                case SearchTool.Date_Selector:
                    return "Search_DateSelector";

                case SearchTool.ShowActive:
                    return "Search_ShowActiveItem";

                case SearchTool.ShowInactive:
                    return "Search_ShowInactiveItems";

                case SearchTool.ShowBoth:
                    return "Search_ShowBoth";

                case SearchTool.GoButton:
                    return "Search_Start";

                case SearchTool.AddToList:
                    return "Search_AddToList";

                case SearchTool.ClearListFirst:
                    return "Search_ClearListFirst";

                case SearchTool.NarrowCurrentList:
                    return "Search_NarrowCurrentList";

                case SearchTool.ValidValues:
                    return "Search_ValidValues";
            }
            return str;
        }

        private string GetToolKey_QuickSearch(SearchTool searchTool)
        {
            // Quick search has no operator, status or result tools, so those yield an empty
            // string. Search_GetSearchInfo uses that empty operator key to choose the default
            // string operator.
            string str = string.Empty;
            switch (searchTool)
            {
                case SearchTool.Search_Field:
                    return "QuickSearch_Field";

                case SearchTool.Search_Text:
                    return "QuickSearch_Text";

                case SearchTool.Search_Type:
                    return "QuickSearch_ObjectType";

                case SearchTool.Date_Selector:
                    return "QuickSearch_DateSelector";

                case SearchTool.GoButton:
                    // The quick-search go button uses the key rbFind and does not follow the
                    // QuickSearch_ pattern of the other keys.
                    return "rbFind";

                case SearchTool.ValidValues:
                    return "QuickSearch_ValidValues";
            }
            return str;
        }

        private string GetToolKey_FindAndLink(SearchTool searchTool)
        {
            // Every case, and the fall-through, returns null.
            string str = null;
            switch (searchTool)
            {
                case SearchTool.Search_Field:
                    return str;

                case SearchTool.Search_Operator:
                    return str;

                case SearchTool.Search_Text:
                    return str;

                case SearchTool.Search_Type:
                    return str;

                case SearchTool.Date_Selector:
                    return str;

                case SearchTool.ShowActive:
                    return str;

                case SearchTool.ShowInactive:
                    return str;

                case SearchTool.ShowBoth:
                    return str;

                case SearchTool.GoButton:
                    return str;

                case SearchTool.AddToList:
                    return str;

                case SearchTool.ClearListFirst:
                    return str;

                case SearchTool.NarrowCurrentList:
                    return str;
            }
            return str;
        }

        private void SetCurrentField(SearchType search, FindObject.Field field)
        {
            // Does nothing when the Field combo is absent or is not a ComboBoxTool.
            ComboBoxTool tool = this.GetTool(search, SearchTool.Search_Field) as ComboBoxTool;
            if (tool != null)
            {
                tool.Value = field;
            }
        }

        /// <summary>
        /// Reads the same fields as GetCurObjectType and returns -1 for DualSearch.
        /// </summary>
        public int Search_GetCurrentObjType(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_CurObjectType;

                case SearchType.Search:
                    return this._search_CurObjectType;
            }
            return -1;
        }

        /// <summary>
        /// Returns null when the lookup throws; a missing key in the tools collection is caught
        /// here rather than passed on.
        /// </summary>
        private FindObject.Field GetCurrentField(SearchType search)
        {
            string key = this.GetToolKey(search, SearchTool.Search_Field);
            ComboBoxTool tool = null;
            try
            {
                tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            }
            catch
            {
                return null;
            }
            return (FindObject.Field)tool.Value;
        }

        /// <summary>
        /// Quick search has no operator control, so it returns null.
        /// </summary>
        private FindObject.Operator GetCurrentOperator(SearchType search)
        {
            // The operator key is written out here instead of coming from GetToolKey, but it is
            // the same Search_Operator key.
            string key = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    return null;

                case SearchType.Search:
                    key = "Search_Operator";
                    break;

                default:
                    return null;
            }
            ComboBoxTool tool = null;
            try
            {
                tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            }
            catch
            {
                return null;
            }
            return (FindObject.Operator)tool.Value;
        }

        private void Init_Search()
        {
            // The Search tab is hidden at start. Checking Exists first avoids indexing a tab that
            // is not there.
            if (this.ultraToolbarsManager.Ribbon.Tabs.Exists("Search"))
            {
                this.ultraToolbarsManager.Ribbon.Tabs["Search"].Visible = false;
            }
            // The type gallery is filled before the last type is restored, because the icon update
            // looks for that type's item in the gallery. The Field combo and the saved advanced
            // selection are not loaded here; OnSearchObjectTypeChanged and Search_ReloadFields
            // load them.
            this.Search_ObjectTypesInit(SearchType.Search);
            this.Search_GetLastObjType(SearchType.Search);
            this.Search_OperatorsInit();
            this.Search_DateRange_Init(SearchType.Search);
        }

        /// <summary>
        /// The object type must be set before the fields are filled, and the fields before the last
        /// search is loaded.
        /// </summary>
        private void Init_QuickSearch()
        {
            this.Search_ObjectTypesInit(SearchType.QuickSearch);
            this.Search_GetLastObjType(SearchType.QuickSearch);
            this.Search_FieldsInit(SearchType.QuickSearch);
            this.Search_DateRange_Init(SearchType.QuickSearch);
            // Both optional controls start hidden. Search_LoadLastSearch then shows the date
            // selector if the restored field is a date.
            this.Search_ShowDateSelector(SearchType.QuickSearch, false);
            this.Search_ShowValidValues(SearchType.QuickSearch, false);
            this.Search_LoadLastSearch(SearchType.QuickSearch);
        }

        private void Search_ObjectTypesInit(SearchType search)
        {
            // This is the gallery's own key. The prefix chosen below names its items.
            string strToolKey = this.GetToolKey(search, SearchTool.Search_Type);
            string toolPrefix = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    // The prefix has no underscore because FillGalleryObjectList adds one. That
                    // gives keys like QuickSearchObjectType_7, which GetOptionsGroup and
                    // Search_UpdateObjTypeIcon recognise.
                    toolPrefix = "QuickSearchObjectType";
                    break;

                case SearchType.Search:
                    toolPrefix = "SearchObjectType";
                    break;
            }
            // Record types hidden for the current user or profile are left out of the gallery.
            this.FillGalleryObjectList(strToolKey, toolPrefix, MesaUtilities.ShowModes.None, HideModes.CurrentUser | HideModes.Profile);
        }

        public void Search_ReloadQuickFields(int objecttype)
        {
            // Buttons are rebuilt only when the changed type is the advanced search's current
            // type, because only advanced search shows quick fields.
            if (objecttype == this.Search_ObjectType_Current)
            {
                this.Search_QuickFieldsInit();
            }
        }
        
        /// <summary>
        /// Either search, or both, may use the changed type, so each one is reloaded separately.
        /// </summary>
        public void Search_ReloadFields(int objecttype)
        {
            if (objecttype == this.Search_ObjectType_Current)
            {
                // Reloading the fields resets the combo, so the saved selection is loaded again
                // straight after, for each search that uses the type.
                this.Search_FieldsInit(SearchType.Search);
                this.Search_LoadLastSearch(SearchType.Search);
            }
            if (objecttype == this.QuickSearch_ObjectType_Current)
            {
                this.Search_FieldsInit(SearchType.QuickSearch);
                this.Search_LoadLastSearch(SearchType.QuickSearch);
            }
        }

        /// <summary>
        /// Rebuilds the quick-field buttons for the advanced search type. Old buttons are removed
        /// first, so keys from a previous type do not linger in the ribbon.
        /// </summary>
        public void Search_QuickFieldsInit()
        {
            if (this.QuickFields_Allow)
            {
                // A temporary FindObject for the advanced type, used only to read that type's
                // quick fields into list.
                FindObject.FindObject objTmp = new FindObject.FindObject(this.Search_ObjectType_Current, this.mesaApiUi);
                List<FindObject.Field> list = new List<FindObject.Field>();
                objTmp.GetQuickFields(ref list);
                ToolsCollection tools = this.ultraToolbarsManager.Ribbon.Tabs["Search"].Groups["Search_Search"].Tools;
                // The option set is created once and then reused by every rebuild. AllowAllUp
                // false keeps the user from unchecking the last checked button in the set.
                if (!this.ultraToolbarsManager.OptionSets.Exists("QuickFields"))
                {
                    OptionSet set = new OptionSet("QuickFields")
                    {
                        AllowAllUp = false
                    };
                    this.ultraToolbarsManager.OptionSets.Add(set);
                }
                // Only the tools this instance created are removed from the manager, and the
                // tracking list is then reset for the new type.
                foreach (ToolBase tb in this._quickFieldTools)
                {
                    this.ultraToolbarsManager.Tools.Remove(tb);
                }
                this._quickFieldTools.Clear();
                // Insertion starts at position 1, so the buttons appear after the group's first
                // tool and in list order.
                int toolPosition = 1;
                foreach (FindObject.Field loopField in list)
                {
                    // Keys take the form QuickField_ plus the field id, which matches the
                    // QuickField_ prefix in GetOptionsGroup.
                    string str2 = "QuickField_" + loopField.FieldId;
                    // A key that already exists in the manager is skipped entirely: it is neither
                    // inserted into the group nor tracked in _quickFieldTools.
                    if (!this.ultraToolbarsManager.Tools.Exists(str2))
                    {
                        StateButtonTool tool = new StateButtonTool(str2, "QuickFields");
                        tool.OptionSetKey = "QuickFields";
                        tool.SharedProps.Category = "Search";
                        tool.ToolbarDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonToolbarDisplayStyle.Glyph;
                        tool.InstanceProps.ButtonGroup = "1";
                        tool.SharedProps.Caption = loopField.ToString();
                        // The Tag carries the field. Search_SelectField copies it into the Field
                        // combo, and Search_UpdateQuickFields compares it with the current
                        // selection.
                        tool.Tag = loopField;
                        this._quickFieldTools.Add(tool);
                        this.ultraToolbarsManager.Tools.Add(tool);
                        // For example, three new fields go to positions 1, 2 and 3 of the group,
                        // after its first tool.
                        tools.InsertTool(toolPosition++, str2);
                    }
                }
            }
        }

        private void Search_SelectDefaultField(SearchType search)
        {
            string key = this.GetToolKey(search, SearchTool.Search_Field);
            // The combo must already be filled by Search_FieldsInit; its data values are
            // FindObject.Field objects.
            ComboBoxTool tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            // Prefers the field with item type 0x402 on the record itself (empty chain) for this
            // type; otherwise the first field is used.
            int objectType = this.GetObjectType(search);
            for (int i = 0; i < tool.ValueList.ValueListItems.Count; i++)
            {
                Field data = (Field)tool.ValueList.ValueListItems[i].DataValue;
                if (((data.ItemType == 0x402) && (data.Chain == string.Empty)) && (data.ObjectType == objectType))
                {
                    tool.Value = data;
                    return;
                }
            }
            // With an empty list, nothing is selected and the combo keeps its current value.
            if (tool.ValueList.ValueListItems.Count > 0)
            {
                tool.Value = (Field)tool.ValueList.ValueListItems[0].DataValue;
            }
        }

        /// <summary>
        /// Returns false and selects the first field when no field matches the saved CSV
        /// identifier.
        /// </summary>
        private bool Search_SelectFieldFromCSV(SearchType search, string csvText)
        {
            string key = this.GetToolKey(search, SearchTool.Search_Field);
            // Fields are matched by FullFieldIdToCSV, the same string that OnSearchFieldChanged
            // saves under the Field key.
            ComboBoxTool tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            for (int i = 0; i < tool.ValueList.ValueListItems.Count; i++)
            {
                Field data = (Field)tool.ValueList.ValueListItems[i].DataValue;
                if (data.FullFieldIdToCSV() == csvText)
                {
                    tool.Value = data;
                    return true;
                }
            }
            if (tool.ValueList.ValueListItems.Count > 0)
            {
                tool.SelectedIndex = 0;
            }
            return false;
        }
        
        /// <summary>
        /// If no operator has this id, the current selection is kept.
        /// </summary>
        private void Search_SelectOperator(int opID)
        {
            // The combo holds the operators added by Search_OperatorsInit. They are matched by
            // their Op id, which is the value OnSearchOperatorChanged saves.
            ComboBoxTool tool = this.ultraToolbarsManager.Tools["Search_Operator"] as ComboBoxTool;
            for (int i = 0; i < tool.ValueList.ValueListItems.Count; i++)
            {
                FindObject.Operator data = (FindObject.Operator)tool.ValueList.ValueListItems[i].DataValue;
                if (data.Op == opID)
                {
                    tool.Value = data;
                    return;
                }
            }
        }

        private void Search_SelectDefaultOperator()
        {
            // Op 0 is the same string operator used for quick search and for the status condition
            // in Search_Go. A missing combo, or a list without op 0, keeps the current selection.
            ComboBoxTool tool = this.ultraToolbarsManager.Tools["Search_Operator"] as ComboBoxTool;
            if (tool != null)
            {
                for (int i = 0; i < tool.ValueList.ValueListItems.Count; i++)
                {
                    FindObject.Operator data = (FindObject.Operator)tool.ValueList.ValueListItems[i].DataValue;
                    if (data.Op == 0)
                    {
                        tool.Value = data;
                        return;
                    }
                }
            }
        }

        private void Search_SelectResults(ResultActions nResults)
        {
            SearchTool tool;
            // Maps the saved action to its state button. Values other than New, Add and Narrow
            // change nothing.
            switch (nResults)
            {
                case ResultActions.New:
                    tool = SearchTool.ClearListFirst;
                    break;


                case ResultActions.Add:
                    tool = SearchTool.AddToList;
                    break;


                case ResultActions.Narrow:
                    tool = SearchTool.NarrowCurrentList;
                    break;


                default:
                    return;
            }
            StateButtonTool tool2 = this.GetTool(SearchType.Search, tool) as StateButtonTool;
            if (tool2 != null)
            {
                tool2.Checked = true;
            }
        }

        private void Search_SelectDefaultResults()
        {
            // ClearListFirst is the default, which matches the New fallback used when a saved
            // action does not parse.
            StateButtonTool tool = this.GetTool(SearchType.Search, SearchTool.ClearListFirst) as StateButtonTool;
            if (tool != null)
            {
                tool.Checked = true;
            }
        }
        
        private void Search_SelectStatus(ActiveObjects nResults)
        {
            string key = string.Empty;
            // Maps each status value to the key of its button. Any other value changes nothing.
            switch (nResults)
            {
                case ActiveObjects.ActiveOnly:
                    key = this.GetToolKey(SearchType.Search, SearchTool.ShowActive);
                    break;

                case ActiveObjects.InactiveOnly:
                    key = this.GetToolKey(SearchType.Search, SearchTool.ShowInactive);
                    break;

                case ActiveObjects.Both:
                    key = this.GetToolKey(SearchType.Search, SearchTool.ShowBoth);
                    break;

                default:
                    return;
            }
            StateButtonTool tool = this.ultraToolbarsManager.Tools[key] as StateButtonTool;
            if (tool != null)
            {
                tool.Checked = true;
            }
        }
        
        private void Search_SelectDefaultStatus()
        {
            // ShowActive is the default, which matches the ActiveOnly fallback used when a saved
            // status does not parse.
            string key = this.GetToolKey(SearchType.Search, SearchTool.ShowActive);
            StateButtonTool tool = this.ultraToolbarsManager.Tools[key] as StateButtonTool;
            if (tool != null)
            {
                tool.Checked = true;
            }
        }

        private void InitControlIDToolKeys()
        {
            // Text-box keys go to index 0 and valid-values keys to index 1, the values of
            // IDC_VALUE and IDC_VALIDVALUES in ControlID.
            this._toolkeysSearch.Insert(0, "Search_Text");
            this._toolkeysQuickSearch.Insert(0, "QuickSearch_Text");
            this._toolkeysSearch.Insert(1, "Search_ValidValues");
            this._toolkeysQuickSearch.Insert(1, "QuickSearch_ValidValues");
        }

        internal void Search_SetValueText(SearchType search, string value)
        {
            // Both value controls get the same value. Only one of them is visible at a time, and
            // Search_GetSearchInfo reads the visible one.
            TextBoxTool tool = this.GetTool(search, SearchTool.Search_Text) as TextBoxTool;
            if (tool != null)
            {
                tool.Text = value;
            }
            ComboBoxTool tool2 = this.GetTool(search, SearchTool.ValidValues) as ComboBoxTool;
            if (tool2 != null)
            {
                tool2.Value = value;
            }
        }

        internal void Search_SetDefaultValueText(SearchType search)
        {
            // Only the text box is cleared here; the valid-values combo keeps its value, unlike
            // ClearValueControls, which clears both.
            TextBoxTool tool = this.GetTool(search, SearchTool.Search_Text) as TextBoxTool;
            tool.Text = string.Empty;
        }

        internal bool Search_GetLastObjType(ref string value)
        {
            // One saved type is shared by both search types, under the LastSearch key that
            // Search_Go writes.
            return this.mesaApiUi.RegistryGetKeyValue("LastSearch", SearchForm.SearchKey.LastObectType.ToString(), ref value);
        }
        
        internal void Search_SetCurObjType(SearchType search, int objecttype)
        {
            // This goes through the properties, which only store the type, so no control changes.
            // DualSearch is ignored.
            switch (search)
            {
                case SearchType.QuickSearch:
                    this.QuickSearch_ObjectType_Current = objecttype;
                    return;

                case SearchType.Search:
                    this.Search_ObjectType_Current = objecttype;
                    break;
                default:
                    return;
            }
        }
        
        /// <summary>
        /// Restores the last record type from the registry, defaulting to 4 when nothing is saved.
        /// A stored value that does not parse becomes 0, which Search_FieldsInit then rejects.
        /// </summary>
        internal void Search_GetLastObjType(SearchType search)
        {
            string strValue = string.Empty;
            int value = 4;
            if (this.Search_GetLastObjType(ref strValue))
            {
                value = MesaUtilities.MesaUtilsBase.ParseInteger(strValue, 0);
            }
            this.Search_SetCurObjType(search, value);
            // The icon update may itself replace the restored type with 4 when the gallery has no
            // item for it.
            this.Search_UpdateObjTypeIcon(search);
        }

        private void UpdateDateOperatorLabel(SearchType search)
        {
            // Quick search has no date label, so only advanced search updates it.
            switch (search)
            {
                case SearchType.QuickSearch:
                    break;

                default:
                    {
                        // The label is reached through the Search tab's Search_Search group, not
                        // through the manager's Tools collection.
                        LabelTool tool = this.ultraToolbarsManager.Ribbon.Tabs["Search"].Groups["Search_Search"].Tools["Search_lblDateRange"] as LabelTool;
                        DateRange range = this.Search_GetDateRange(search);
                        // A custom range is described from its three parts, because the plain
                        // range text would not show them. Every other range uses the shared range
                        // text.
                        if (range == DateRange.Custom)
                        {
                            CustomDateDirection direction = this.Search_GetCustomDateDirection(search);
                            int amount = this.Search_GetCustomDateAmount(search);
                            MesaUtilities.DateUnits unit = this.Search_GetCustomDateUnit(search);
                            tool.SharedProps.Caption = MesaUtilities.MesaUtils.GetCustomDateRangeText(direction, amount, unit);
                        }
                        else
                        {
                            tool.SharedProps.Caption = MesaUtilities.MesaUtils.GetDateRangeText(range);
                        }
                        break;
                    }
            }
        }

        private void SetDateRange(SearchType search, DateRange daterange)
        {
            // While a saved search is loading, the setter runs Search_DatesSet without dialogs. At
            // other times it may open one.
            switch (search)
            {
                case SearchType.QuickSearch:
                    this.QuickSearch_DateRange_Current = daterange;
                    break;

                case SearchType.Search:
                    this.Search_DateRange_Current = daterange;
                    break;
            }
            // The label is refreshed after the setter, so it also reflects a range that was
            // reverted after a cancel.
            this.UpdateDateOperatorLabel(search);
        }

        private void SetDateRange(SearchType search, DateTime startDate, DateTime endDate)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    // The dates are stored before the setter runs. While loading, Search_DatesSet
                    // keeps them as they are; outside loading, they prefill the range dialog.
                    this._quickSearch_Date_Start = startDate;
                    this._quickSearch_Date_End = endDate;
                    this.QuickSearch_DateRange_Current = DateRange.SelectedRange;
                    return;

                case SearchType.Search:
                    this._search_Date_Start = startDate;
                    this._search_Date_End = endDate;
                    this.Search_DateRange_Current = DateRange.SelectedRange;
                    break;
                default:
                    return;
            }
        }

        private void SetDateWildcard(SearchType search, int month, int day, int year)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    // These helpers are called only from Search_LoadLastSearch, with
                    // _bLoadingLastSearch set. That keeps the setter from zeroing the parts just
                    // assigned and from opening a dialog.
                    this._quickSearch_Date_WildCard_Month = month;
                    this._quickSearch_Date_WildCard_Day = day;
                    this._quickSearch_Date_WildCard_Year = year;
                    this.QuickSearch_DateRange_Current = DateRange.WildCardDate;
                    return;


                case SearchType.Search:
                    this._search_Date_WildCard_Month = month;
                    this._search_Date_WildCard_Day = day;
                    this._search_Date_WildCard_Year = year;
                    this.Search_DateRange_Current = DateRange.WildCardDate;
                    break;
                default:
                    return;
            }
        }
        
        private void SetDateCustom(SearchType search, CustomDateDirection direction, int amount, MesaUtilities.DateUnits unit)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    // Stored before the setter for the same reason as the wildcard parts.
                    this._quickSearch_Date_Custom_Direction = direction;
                    this._quickSearch_Date_Custom_Amount = amount;
                    this._quickSearch_Date_Custom_Unit = unit;
                    this.QuickSearch_DateRange_Current = DateRange.Custom;
                    return;

                case SearchType.Search:
                    this._search_Date_Custom_Direction = direction;
                    this._search_Date_Custom_Amount = amount;
                    this._search_Date_Custom_Unit = unit;
                    this.Search_DateRange_Current = DateRange.Custom;
                    break;
                default:
                    return;
            }
        }

        private void ClearValueControls(SearchType search)
        {
            // Both value controls are cleared so that no old value is shown under an empty-check
            // operator.
            TextBoxTool tool = this.GetTool(search, SearchTool.Search_Text) as TextBoxTool;
            if (tool != null)
            {
                tool.Text = string.Empty;
            }
            ComboBoxTool tool2 = this.GetTool(search, SearchTool.ValidValues) as ComboBoxTool;
            if (tool2 != null)
            {
                tool2.Value = null;
            }
        }

        /// <summary>
        /// Restores the field, operator, result action, status, date range and value saved for the
        /// current record type. _bLoadingLastSearch is set so that the change handlers triggered by
        /// these selections do not write back to the registry, and so that the date setters do not
        /// open dialogs.
        /// </summary>
        public void Search_LoadLastSearch(SearchType search)
        {
            try
            {
                DateRange range;
                // The flag is raised inside the try, so the finally block below lowers it whatever
                // happens.
                this._bLoadingLastSearch = true;
                string lastValue = string.Empty;
                int objectType = this.GetObjectType(search);
                // Each saved setting lives under the per-type key from
                // SearchForm.GetLastSearchKey. If the Field value is missing, the default field is
                // selected instead.
                if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.Field.ToString(), ref lastValue))
                {
                    this.Search_SelectFieldFromCSV(search, lastValue);
                }
                else
                {
                    this.Search_SelectDefaultField(search);
                }
                // Operator, result-action and status controls exist only for advanced search.
                if (search == SearchType.Search)
                {
                    lastValue = string.Empty;
                    if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.Operator.ToString(), ref lastValue))
                    {
                        // A saved operator that does not parse becomes 0. An id with no matching
                        // operator leaves the current selection as it is.
                        this.Search_SelectOperator(MesaUtilities.MesaUtilsBase.ParseInteger(lastValue, 0));
                    }
                    else
                    {
                        this.Search_SelectDefaultOperator();
                    }
                    if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.ResultsAction.ToString(), ref lastValue))
                    {
                        // A saved action that does not parse becomes New, which checks
                        // ClearListFirst.
                        this.Search_SelectResults(MesaUtilities.MesaUtilsBase.ParseEnumerator<ResultActions>(lastValue, ResultActions.New));
                    }
                    else
                    {
                        this.Search_SelectDefaultResults();
                    }
                    if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.ActiveStatus.ToString(), ref lastValue))
                    {
                        // A saved status that does not parse becomes ActiveOnly.
                        this.Search_SelectStatus(MesaUtilities.MesaUtilsBase.ParseEnumerator<ActiveObjects>(lastValue, MesaUtilities.ActiveObjects.ActiveOnly));
                    }
                    else
                    {
                        this.Search_SelectDefaultStatus();
                    }
                }
                // The field must be selected before this point, because it decides whether a date
                // or a text value is restored.
                bool isDateField = this.Search_GetCurrentField(search).DataType is FindObject.DataTypeDate;
                if (isDateField)
                {
                    if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.DateRange.ToString(), ref lastValue))
                    {
                        // A saved range that does not parse becomes Invalid and goes to the
                        // default branch. There Search_DatesSet returns false and the setter puts
                        // back the previous range.
                        range = MesaUtilities.MesaUtilsBase.ParseEnumerator<DateRange>(lastValue, DateRange.Invalid);
                        switch (range)
                        {
                            case DateRange.WildCardDate:
                                if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.WildCardDate.ToString(), ref lastValue))
                                {
                                    // The saved wildcard is stored as "month,day,year", as written
                                    // by OnSearchDateChanged. Any other shape is ignored and the
                                    // range setter is not called.
                                    string[] strArray = lastValue.Split(new char[] { ',' });
                                    if (strArray.Length == 3)
                                    {
                                        // For example, a saved 3,0,2020 gives month 3, day 0 and
                                        // year 2020. A part that does not parse becomes 0.
                                        int month = MesaUtilities.MesaUtilsBase.ParseInteger(strArray[0], 0);
                                        int day = MesaUtilities.MesaUtilsBase.ParseInteger(strArray[1], 0);
                                        int year = MesaUtilities.MesaUtilsBase.ParseInteger(strArray[2], 0);
                                        this.SetDateWildcard(search, month, day, year);
                                    }
                                }
                                break;

                            case DateRange.Custom:
                                if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.CustomDate.ToString(), ref lastValue))
                                {
                                    // The saved custom range is stored as "direction,amount,unit"
                                    // using the integer values of the enums.
                                    string[] strArray2 = lastValue.Split(new char[] { ',' });
                                    if (strArray2.Length == 3)
                                    {
                                        // A direction or unit that does not parse becomes
                                        // INVALIDENUM, and an amount that does not parse becomes
                                        // 0.
                                        CustomDateDirection direction = MesaUtilities.MesaUtilsBase.ParseEnumerator<CustomDateDirection>(strArray2[0], CustomDateDirection.INVALIDENUM);
                                        int amount = MesaUtilities.MesaUtilsBase.ParseInteger(strArray2[1], 0);
                                        MesaUtilities.DateUnits unit = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.DateUnits>(strArray2[2], MesaUtilities.DateUnits.INVALIDENUM);
                                        this.SetDateCustom(search, direction, amount, unit);
                                    }
                                }
                                break;

                            case DateRange.SelectedRange:
                                if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.SelectedRange.ToString(), ref lastValue))
                                {
                                    DateTime dateTime;
                                    string[] strArray3 = lastValue.Split(new char[] { ',' });
                                    // The saved selected range is stored as "start,end" in the
                                    // DateTime.ToString() format used in OnSearchDateChanged.
                                    if (strArray3.Length == 2)
                                    {
                                        // Both ends are parsed with ParseDate and stored before
                                        // the SelectedRange setter runs.
                                        dateTime = MesaUtilities.MesaUtilsBase.ParseDate(strArray3[0]);
                                        DateTime endDate = MesaUtilities.MesaUtilsBase.ParseDate(strArray3[1]);
                                        this.SetDateRange(search, dateTime, endDate);
                                    }
                                }
                                break;

                            default:
                                // Fixed ranges are recomputed from the current date by
                                // Search_DatesSet, so only the kind of range is restored, not any
                                // old dates.
                                this.SetDateRange(search, range);
                                break;
                        }
                        // This runs only when a saved date range exists; otherwise the label keeps
                        // its current text.
                        this.UpdateDateOperatorLabel(search);
                    }
                }
                else
                {
                    // Non-date fields restore a text value instead of a date range.
                    lastValue = string.Empty;
                    if (SearchType.Search == search)
                    {
                        // The operator was restored above, so this reads the saved operator, not
                        // an older one.
                        FindObject.Operator localObject = this.GetCurrentOperator(search);
                        // With an Is Empty or Is Not Empty operator there is no value to restore,
                        // so the value controls are cleared and the method exits early. The
                        // finally block also resets the loading flag.
                        if (this.IsEmptyOperator(localObject))
                        {
                            this.ClearValueControls(search);
                            this._bLoadingLastSearch = false;
                            return;
                        }
                    }
                    // A saved value goes to both value controls. Without one, only the text box is
                    // cleared.
                    if (this.mesaApiUi.RegistryGetKeyValue(SearchForm.GetLastSearchKey(objectType), SearchForm.SearchKey.Char.ToString(), ref lastValue))
                    {
                        this.Search_SetValueText(search, lastValue);
                    }
                    else
                    {
                        this.Search_SetDefaultValueText(search);
                    }
                }
                // Shows or hides the date selector for the restored field and, for advanced
                // search, swaps the operator combo and date label to match.
                this.Search_ShowDateSelector(search, isDateField);
            }
            catch (Exception exception)
            {
               // Errors go to the shared exception handler and are not rethrown to the caller.
               CustomExceptionHandler.HandleException(exception);
            }
            finally
            {
                // The flag is always cleared, including after an exception, so that later user
                // edits are persisted again.
                this._bLoadingLastSearch = false;
            }
        }
        
        private void SetCurObjectType(SearchType search, int objecttype)
        {
            // Only the two search types store a type; DualSearch is ignored.
            switch (search)
            {
                case SearchType.QuickSearch:
                    this._quickSearch_CurObjectType = objecttype;
                    return;

                case SearchType.Search:
                    this._search_CurObjectType = objecttype;
                    break;
            }
        }
        
        private int GetCurObjectType(SearchType search)
        {
            // Returns -1 for DualSearch, which is the same value as an unset type.
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_CurObjectType;

                case SearchType.Search:
                    return this._search_CurObjectType;
            }
            return -1;
        }
        
        private DateRange GetDateRange(SearchType search)
        {
            // The property getters return the stored range with no side effects. DualSearch gives
            // Invalid.
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this.QuickSearch_DateRange_Current;

                case SearchType.Search:
                    return this.Search_DateRange_Current;
            }
            return MesaUtilities.DateRange.Invalid;
        }
        
        
        /// <summary>
        /// Parts of 0 or less are left out. For example, (3, 0, 2020) gives "March ,2020", and (0,
        /// 5, 0) gives "Day 5 ".
        /// </summary>
        private string Search_GetWildcardDescription(int month, int day, int year)
        {
            string empty = "";
            if (month > 0)
            {
                // MonthName with false gives the full month name in the current culture, for
                // example March for 3.
                empty = Microsoft.VisualBasic.DateAndTime.MonthName(month, false) + " ";
            }
            if (day > 0)
            {
                // The word Day is added only when no month comes before it, so month 3 with day 5
                // gives March 5 and not Day 5.
                if (empty.Length == 0)
                {
                    empty = "Day ";
                }
                empty = empty + day.ToString() + " ";
            }
            if (year > 0)
            {
                // The comma follows the trailing space left by the earlier parts, so (3, 5, 2020)
                // gives March 5 ,2020 and (0, 0, 2020) gives ,2020.
                empty = empty + "," + year.ToString();
            }
            return empty;
        }

        /// <summary>
        /// Dialog-backed ranges (SelectedRange, Custom, WildCardDate) open a modal form only when
        /// the user picks them; while a saved search is loading, the ref values passed in are kept
        /// as they are. Returns false only for Invalid or a cancelled dialog, and callers then
        /// restore the previous range.
        /// </summary>
        private bool Search_DatesSet(DateRange currentDateRange, ref DateTime startDate, ref DateTime endDate, ref int wildcardMonth, ref int wildcardDay, ref int wildcardYear, ref CustomDateDirection customDirection, ref int customAmount, ref MesaUtilities.DateUnits customUnits)
        {
            // Stays true unless a dialog is cancelled or the range is Invalid.
            bool flag = true;
            switch (currentDateRange)
            {
                case MesaUtilities.DateRange.Invalid:
                    return false;

                case DateRange.SelectedRange:
                    // While loading, the dates stay as SetDateRange stored them and no dialog
                    // opens.
                    if (!this._bLoadingLastSearch)
                    {
                        // The dialog opens on the current start and end dates.
                        GetDateRangeForm form = new GetDateRangeForm
                        {
                            StartDate = startDate,
                            EndDate = endDate
                        };
                        if (DialogResult.OK == form.ShowDialog(this.owner))
                        {
                            // The start is cut back to midnight of the chosen day.
                            startDate = form.StartDate.Value.Date;
                            // Widens the end to the last second of the chosen day so that records
                            // stamped during that day still match. For example, an end date of
                            // 2024-03-05 becomes 2024-03-05 23:59:59.
                            endDate = form.EndDate.Value.Date.AddDays(1.0).AddSeconds(-1.0);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    break;

                case DateRange.Custom:
                    // While loading, the custom parts stay as SetDateCustom stored them.
                    if (!this._bLoadingLastSearch)
                    {
                        GetCustomDateForm form2 = new GetCustomDateForm();
                        // The dialog opens on the current parts. If the user has just switched
                        // into Custom, the range setter has already reset them to INVALIDENUM and
                        // 0.
                        form2.Direction = customDirection;
                        form2.Amount = customAmount;
                        form2.Units = customUnits;
                        if (form2.ShowDialog(this.owner) == DialogResult.OK)
                        {
                            // Accepted values are copied back through the ref parameters into the
                            // fields of the calling setter.
                            customDirection = form2.Direction;
                            customAmount = form2.Amount;
                            customUnits = form2.Units;
                            break;
                        }
                        flag = false;
                    }
                    break;

                case DateRange.WildCardDate:
                    if (!this._bLoadingLastSearch)
                    {
                        GetWildCardDateForm form3 = new GetWildCardDateForm();
                        // Only parts above 0 are copied into the form, so zeroed or unset parts
                        // leave the form's own defaults.
                        if (wildcardMonth > 0)
                        {
                            form3.Month = wildcardMonth;
                        }
                        if (wildcardDay > 0)
                        {
                            form3.Day = wildcardDay;
                        }
                        if (wildcardYear > 0)
                        {
                            form3.Year = wildcardYear;
                        }
                        if (DialogResult.OK == form3.ShowDialog(this.owner))
                        {
                            // Accepted parts are copied back through the ref parameters into the
                            // calling setter's fields.
                            wildcardMonth = form3.Month;
                            wildcardDay = form3.Day;
                            wildcardYear = form3.Year;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    break;


                default:
                    // Fixed ranges such as ThisMonth or LastWeek are computed here with no dialog,
                    // and they always succeed.
                    MesaUtils.GetDateRange(ref startDate, ref endDate, currentDateRange, this.firstDayOfWeek);
                    break;
            }
            return flag;
        }
        
        /// <summary>
        /// Quick search shows only the title in the caption unless the range is a wildcard,
        /// selected or invalid, where the dates themselves are shown. Times appear only for
        /// day-sized ranges.
        /// </summary>
        private void Search_DateRange_ToolTipAndCaption_Set(SearchType search, DateRange dateRange)
        {
            string strToolKey = this.GetToolKey(search, SearchTool.Date_Selector);
            // The date gallery is looked up by its key, and both its caption and its formatted
            // tooltip are rewritten below.
            PopupGalleryTool tool = this.ultraToolbarsManager.Tools[strToolKey] as PopupGalleryTool;
            string toolTipTitle = string.Empty;
            string toolTipText = string.Empty;
            // Advanced search starts out showing the detailed text in the caption, while quick
            // search shows the title.
            bool showBothInCaption = (search != SearchType.QuickSearch);
            if (dateRange == DateRange.WildCardDate)
            {
                showBothInCaption = true;
                // For a wildcard, the title is the range name and the text is built from the three
                // stored wildcard parts.
                toolTipTitle = MesaUtilities.MesaUtils.GetDateRangeText(dateRange);
                int month = Search_GetWildcardMonth(search);
                int day = Search_GetWildcardDay(search);
                int year = Search_GetWildcardYear(search);
                toolTipText = MesaUtilities.MesaUtils.GetWildcardText(month, day, year);
            }
            else if (dateRange == DateRange.Invalid)
            {
                showBothInCaption = true;
                // Invalid gets a fixed prompt as its text here, and a fixed tooltip further down.
                toolTipText = "Select the Date Range";
            }
            else
            {
                // Both dates start at DateTime.MinValue and are filled by one of the branches
                // below.
                DateTime startDate = DateTime.MinValue;
                DateTime endDate = DateTime.MinValue;
                bool bIncludeTime = false;
                if (dateRange == DateRange.Custom)
                {
                    CustomDateDirection Direction = Search_GetCustomDateDirection(search);
                    int num = Search_GetCustomDateAmount(search);
                    MesaUtilities.DateUnits unit = Search_GetCustomDateUnit(search);
                    toolTipTitle = MesaUtilities.MesaUtils.GetCustomDateRangeText(Direction, num, unit);
                    // The custom range is turned into dates here only for display.
                    // Search_GetSearchInfo works them out again when the search runs.
                    MesaUtilities.MesaUtils.GetCustomDateRange(Direction, num, unit, this.firstDayOfWeek, out startDate, out endDate);
                    // Only day-based custom ranges include times in the tooltip.
                    bIncludeTime = unit == MesaUtilities.DateUnits.Days;
                }
                else
                {
                    toolTipTitle = MesaUtilities.MesaUtils.GetDateRangeText(dateRange);
                    if (dateRange == DateRange.SelectedRange)
                    {
                        // SelectedRange shows the stored dates, which the dialog path widens to
                        // the last second of the end day.
                        startDate = Search_GetStartDate(search);
                        endDate = Search_GetEndDate(search);
                        showBothInCaption = true;
                    }
                    else
                    {
                        // Other fixed ranges are recomputed for display, and of these only Today,
                        // Yesterday and Tomorrow include times.
                        MesaUtilities.MesaUtils.GetDateRange(ref startDate, ref endDate, dateRange, this.firstDayOfWeek);
                        switch (dateRange)
                        {
                            case DateRange.Today:
                            case DateRange.Yesterday:
                            case DateRange.Tomorrow:
                                bIncludeTime = true;
                                break;
                        }
                    }
                }
                if (bIncludeTime)
                {
                    // When times are shown, a range inside one day shows just the two times, and a
                    // range spanning days shows full date-time strings.
                    if (startDate.Date == endDate.Date)
                    {
                        toolTipText = string.Format("{0} to {1}", startDate.ToShortTimeString(), endDate.ToShortTimeString());
                    }
                    else
                    {
                        toolTipText = string.Format("{0} to {1}", startDate.ToString(), endDate.ToString());
                    }
                }
                else if (startDate.Date == endDate.Date)
                {
                    toolTipText = startDate.ToLongDateString();
                }
                else
                {
                    toolTipText = string.Format("{0} to {1}", startDate.ToShortDateString(), endDate.ToShortDateString());
                }
            }
            // The tooltip joins the title and the text, for example the range name, a colon and
            // the date span.
            string text3 = string.Format("{0}: {1}", toolTipTitle, toolTipText);
            if (dateRange == DateRange.Invalid)
            {
                text3 = "Click here to select a date range";
            }
            // A caption built from the text shows the dates; otherwise the shorter title is shown.
            if (showBothInCaption)
            {
                tool.SharedProps.Caption = toolTipText;
            }
            else
            {
                tool.SharedProps.Caption = toolTipTitle;
            }
            // Line breaks pad the formatted tooltip above and below its text.
            tool.SharedProps.ToolTipTextFormatted = string.Format("<br />{0}<br /><br />", text3);
        }

        private FindObject.Field Search_GetCurrentField(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this.QuickSearch_CurrentField;

                case SearchType.Search:
                    return this.Search_CurrentField;
            }
            // DualSearch gets Field.Empty rather than null.
            return FindObject.Field.Empty;
        }
        
        private DateRange Search_GetDateRange(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this.QuickSearch_DateRange_Current;

                case SearchType.Search:
                    return this.Search_DateRange_Current;
            }
            return DateRange.Invalid;
        }

        private DateTime Search_GetStartDate(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_Start;

                case SearchType.Search:
                    return this._search_Date_Start;
            }
            return DateTime.MinValue;
        }

        private DateTime Search_GetEndDate(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return _quickSearch_Date_End;

                case SearchType.Search:
                    return this._search_Date_End;
            }
            return DateTime.MinValue;
        }

        private int Search_GetWildcardMonth(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_WildCard_Month;

                case SearchType.Search:
                    return this._search_Date_WildCard_Month;
            }
            return -1;
        }
        
        private int Search_GetWildcardDay(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_WildCard_Day;

                case SearchType.Search:
                    return this._search_Date_WildCard_Day;
            }
            return -1;
        }
        
        private int Search_GetWildcardYear(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_WildCard_Year;

                case SearchType.Search:
                    return this._search_Date_WildCard_Year;
            }
            return -1;
        }
        
        private MesaUtilities.CustomDateDirection Search_GetCustomDateDirection(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_Custom_Direction;

                case SearchType.Search:
                    return this._search_Date_Custom_Direction;
            }
            return MesaUtilities.CustomDateDirection.INVALIDENUM;
        }

        private int Search_GetCustomDateAmount(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_Custom_Amount;

                case SearchType.Search:
                    return this._search_Date_Custom_Amount;
            }
            return 0;
        }

        private MesaUtilities.DateUnits Search_GetCustomDateUnit(SearchType search)
        {
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this._quickSearch_Date_Custom_Unit;

                case SearchType.Search:
                    return this._search_Date_Custom_Unit;
            }
            return MesaUtilities.DateUnits.INVALIDENUM;
        }

        /// <summary>
        /// Builds the condition for the current field from the visible controls. Boolean and date
        /// fields ignore the operator combo and use fixed operators. Unused values stay empty, and
        /// with no field selected, op stays Operator.Empty.
        /// </summary>
        internal void Search_GetSearchInfo(SearchType search, out FindObject.Field field, out FindObject.Operator op, out string value, out string value2, out string value3)
        {
            // For quick search the operator key is empty, which selects the default string
            // operator further down.
            string strToolKeyChar = this.GetToolKey(search, SearchTool.Search_Text);
            string strToolKeyValidValues = this.GetToolKey(search, SearchTool.ValidValues);
            string strToolKeyOp = this.GetToolKey(search, SearchTool.Search_Operator);
            field = Search_GetCurrentField(search);
            // Defaults are set first, so every out value is assigned even when no field is
            // selected.
            op = FindObject.Operator.Empty;
            value = string.Empty;
            value2 = string.Empty;
            value3 = string.Empty;
            if (field != null)
            {
                if (field.DataType is FindObject.DataTypeBoolean)
                {
                    // Boolean fields use boolean operator 10, whatever the operator combo shows.
                    op = FindObject.DataTypeBoolean.GetOperator(10);
                    ComboBoxTool tool22 = this.ultraToolbarsManager.Tools[strToolKeyValidValues] as ComboBoxTool;
                    int val;
                    // The value is left empty unless the valid-values combo is shown; any text
                    // that does not parse becomes "0".
                    if ((tool22 != null) && tool22.SharedProps.Visible)
                    {
                        // The combo's display text is parsed, not its data value. Text that parses
                        // as true gives 1, and anything else gives 0.
                        val = MesaUtilities.MesaUtilsBase.ParseBoolean((object)tool22.Text, false) ? 1 : 0;
                        value = val.ToString();
                    }
                    return;
                }
                if (field.DataType is FindObject.DataTypeDate)
                {
                    // Start and end are read first. The custom branch replaces them, and the
                    // wildcard branch does not use them.
                    DateTime startDate = Search_GetStartDate(search);
                    DateTime endDate = Search_GetEndDate(search);
                    DateRange dateRange = Search_GetDateRange(search);
                    if (dateRange == DateRange.WildCardDate)
                    {
                        // For a wildcard, the month, day and year go into value, value2 and
                        // value3, and a 0 in any slot leaves that part unset in the wildcard
                        // dialog.
                        op = FindObject.DataTypeDate.GetOperator(9);
                        // For example, month 3, day 0 and year 2020 give the values 3, 0 and 2020.
                        int wildcardMonth = Search_GetWildcardMonth(search);
                        int wildcardDay = Search_GetWildcardDay(search);
                        int wildcardYear = Search_GetWildcardYear(search);
                        value = wildcardMonth.ToString();
                        value2 = wildcardDay.ToString();
                        value3 = wildcardYear.ToString();
                    }
                    else
                    {
                        if (dateRange == DateRange.Custom)
                        {
                            CustomDateDirection direction = Search_GetCustomDateDirection(search);
                            int amount = Search_GetCustomDateAmount(search);
                            MesaUtilities.DateUnits unit = Search_GetCustomDateUnit(search);
                            // A custom range is resolved to concrete dates at search time, so the
                            // same saved setting moves with the current date.
                            MesaUtilities.MesaUtils.GetCustomDateRange(direction, amount, unit, this.firstDayOfWeek, out startDate, out endDate);
                        }
                        // Other ranges use date operator 8, with the start and end as strings and
                        // value3 set to the string 17.
                        op = FindObject.DataTypeDate.GetOperator(8);
                        int num5 = 0x11;
                        // DateTime.ToString uses the current culture's format for both ends.
                        value = startDate.ToString();
                        value2 = endDate.ToString();
                        value3 = num5.ToString();
                    }
                }
                else
                {
                    TextBoxTool tool;
                    // Quick search has no operator key, so it always uses string operator 0.
                    // Advanced search keeps Operator.Empty unless the operator combo is visible
                    // and has a value.
                    if (strToolKeyOp != string.Empty)
                    {
                        ComboBoxTool tool2 = this.ultraToolbarsManager.Tools[strToolKeyOp] as ComboBoxTool;
                        if (tool2.SharedProps.Visible)
                        {
                            FindObject.Operator localObject = (FindObject.Operator)tool2.Value;
                            if (localObject != null)
                            {
                                op = localObject;
                            }
                        }
                    }
                    else
                    {
                        op = FindObject.DataTypeString.GetOperator(0);
                    }
                    // The text box is checked first, so it wins if both value controls happen to
                    // be visible.
                    tool = this.ultraToolbarsManager.Tools[strToolKeyChar] as TextBoxTool;
                    // The value comes from whichever of the text box or the valid-values combo is
                    // visible; if neither is shown, the value stays empty.
                    if (tool.SharedProps.Visible)
                    {
                        value = tool.Text;
                    }
                    else
                    {
                        ComboBoxTool tool4 = this.ultraToolbarsManager.Tools[strToolKeyValidValues] as ComboBoxTool;
                        if (tool4.SharedProps.Visible)
                        {
                            value = tool4.Text;
                        }
                    }
                    value2 = string.Empty;
                    value3 = string.Empty;
                }
            }
        }
        private int GetObjectType(SearchType search)
        {
            int type = -1;
            switch (search)
            {
                case SearchType.QuickSearch:
                    return this.QuickSearch_ObjectType_Current;

                case SearchType.Search:
                    return this.Search_ObjectType_Current;
            }
            return type;
        }
        
        /// <summary>
        /// ActiveOnly wins over InactiveOnly, and Both is returned when neither is checked.
        /// </summary>
        internal MesaUtilities.ActiveObjects Search_GetActiveInfo()
        {
            StateButtonTool tool = this.GetTool(SearchType.Search, SearchTool.ShowActive) as StateButtonTool;
            StateButtonTool tool2 = this.GetTool(SearchType.Search, SearchTool.ShowInactive) as StateButtonTool;
            StateButtonTool tool3 = this.GetTool(SearchType.Search, SearchTool.ShowBoth) as StateButtonTool;
            if (tool.Checked)
            {
                return MesaUtilities.ActiveObjects.ActiveOnly;
            }
            if (tool2.Checked)
            {
                return MesaUtilities.ActiveObjects.InactiveOnly;
            }
            return ActiveObjects.Both;
        }

        
        /// <summary>
        /// Quick search always replaces the list; advanced search checks ClearListFirst, then
        /// Narrow, and otherwise adds.
        /// </summary>
        private ResultActions Search_GetResultsAction(SearchType search)
        {
            ResultActions actions = ResultActions.Add;
            switch (search)
            {
                case SearchType.QuickSearch:
                    return ResultActions.New;

                case SearchType.Search:
                    {
                        StateButtonTool tool = this.GetTool(SearchType.Search, SearchTool.ClearListFirst) as StateButtonTool;
                        StateButtonTool tool2 = this.GetTool(SearchType.Search, SearchTool.NarrowCurrentList) as StateButtonTool;
                        // A missing button counts as unchecked.
                        if ((tool != null) && tool.Checked)
                        {
                            return ResultActions.New;
                        }
                        if ((tool2 != null) && tool2.Checked)
                        {
                            return ResultActions.Narrow;
                        }
                        return ResultActions.Add;
                    }
            }
            return actions;
        }

        /// <summary>
        /// The key must end in "_" followed by the DateRange integer. For example,
        /// "SearchDateRange_5" gives (DateRange)5. A non-numeric suffix throws FormatException.
        /// </summary>
        private DateRange Search_GetDateRangeFromKey(string key)
        {
            // The first underscore is used, so for QuickSearchDateRange_5 the index is 20 and the
            // parsed suffix is 5.
            int index = key.IndexOf('_');
            return (DateRange)Convert.ToInt32(key.Substring(index + 1));
        }

        private void RibbonBar_QuickSearch_GoBotton_ToolTip_Set(string text)
        {
            // Sets the formatted tooltip of the quick-search go button, rbFind.
            ButtonTool tool = this.GetTool(SearchType.QuickSearch, SearchTool.GoButton) as ButtonTool;
            tool.SharedProps.ToolTipTextFormatted = text;
        }

        private string Search_DateRange_Description(DateRange dateRange)
        {
            return MesaUtilities.MesaUtils.GetDateRangeText(dateRange);
        }

        private void Search_DateRange_Init(SearchType search)
        {
            // Item keys are this prefix plus the range's integer, which QuickSearch_DateRange_Set
            // and Search_DateRange_Set parse back.
            string strToolKey = this.GetToolKey(search, SearchTool.Date_Selector);
            string strGalleryPrefix = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    strGalleryPrefix = "QuickSearchDateRange_";
                    break;

                case SearchType.Search:
                    strGalleryPrefix = "SearchDateRange_";
                    break;
            }
            // Gallery order is the order shown to the user; dialog-backed kinds come last.
            GalleryToolItem[] allTools = new GalleryToolItem[] { 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.ThisWeek),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.ThisMonth), 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.ThisQuarter), 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.ThisYear), 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.WeekToDate), 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.MonthToDate), 
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.YearToDate),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.NextWeek),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.NextMonth),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.FutureWeek),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.FutureMonth),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.NextYear),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.LastWeek),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.LastMonth),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.PastWeek),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.PastMonth),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.FirstQuarter),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.SecondQuarter),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.ThirdQuarter),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.FourthQuarter),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.SelectedRange),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.WildCardDate),
                    this.GetGalleryDateItem(strGalleryPrefix, DateRange.Custom)
                };
            PopupGalleryTool tool2 = this.ultraToolbarsManager.Tools[strToolKey] as PopupGalleryTool;
            // Both the items and the groups are emptied before the list is rebuilt.
            tool2.Items.Clear();
            tool2.Groups.Clear();
            // The enum's other names (FutureWeek, PastWeek, FutureMonth, PastMonth) repeat a range, and its key; each range is listed once.
            tool2.Items.AddRange(allTools.GroupBy(item => item.Key).Select(items => items.First()).ToArray());
            // The caption is first set to the ThisMonth text. The setter call below then rewrites
            // the caption and tooltip from the computed range.
            tool2.SharedProps.Caption = this.Search_DateRange_Description(DateRange.ThisMonth);
            tool2.SharedProps.ToolTipTextFormatted = tool2.SharedProps.Caption;
            switch (search)
            {
                case SearchType.QuickSearch:
                    // The setter also refreshes the caption and tooltip for the default range.
                    this.QuickSearch_DateRange_Current = DateRange.ThisMonth;
                    return;

                case SearchType.Search:
                    // This setter call runs Search_DatesSet for ThisMonth, which needs no dialog.
                    this.Search_DateRange_Current = DateRange.ThisMonth;
                    return;
            }
        }

        private GalleryToolItem GetGalleryDateItem(string prefix, DateRange dateRange)
        {
            // The key is the prefix plus the integer value of the range, which
            // Search_GetDateRangeFromKey parses back.
            string localToolKey = string.Format("{0}{1}", prefix, (int)dateRange);
            // The display text comes from the shared range text, the same text
            // UpdateDateOperatorLabel uses.
            string toolText = MesaUtilities.MesaUtils.GetDateRangeText(dateRange);
            return new GalleryToolItem(localToolKey, toolText);
        }

        /// <summary>
        /// Refills the Field combo for the current type, skipping fields of control type 3 and item
        /// types 1, 2, 5 and 6. Nothing happens unless the user is logged in and the type is above
        /// 0. The Go button is disabled when no fields remain.
        /// </summary>
        internal void Search_FieldsInit(SearchType search)
        {
            string key = this.GetToolKey(search, SearchTool.Search_Field);
            // The type is read before the login check. A type of 0 or below, as from a saved type
            // that does not parse, leaves the combo untouched.
            int objectType = this.GetCurObjectType(search);
            if ((this.mesaApiUi == null) || !this.mesaApiUi.LoggedIn)
            {
                return;
            }
            if (objectType <= 0)
            {
                return;
            }
            ComboBoxTool tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            if (tool != null)
            {
                // The old type's items are removed before the new type's fields are added.
                tool.ValueList.ResetValueListItems();
                FindObject.FindObject objTmp = new FindObject.FindObject(objectType, this.mesaApiUi);
                List<ValueListItem> list = new List<ValueListItem>();
                for (int i = 0; i < objTmp.Fields.Count; i++)
                {
                    FindObject.Field loopField = objTmp.Fields[i];
                    // For example, a field of control type 3 is dropped whatever its item type,
                    // while a field of item type 4 with another control type is kept.
                    if (((loopField.CtrlType != 3) && (loopField.ItemType != 1)) && ((loopField.ItemType != 2) && (loopField.ItemType != 6)) && (loopField.ItemType != 5))
                    {
                        list.Add(new ValueListItem(loopField));
                    }
                }
                // Sorting is turned off so that the fields keep the order FindObject gives them.
                tool.ValueList.SortStyle = ValueListSortStyle.None;
                tool.ValueList.ValueListItems.AddRange(list.ToArray());
                // The go button is enabled only when at least one field remains.
                key = this.GetToolKey(search, SearchTool.GoButton);
                (this.ultraToolbarsManager.Tools[key] as ButtonTool).SharedProps.Enabled = tool.ValueList.ValueListItems.Count != 0;
            }
        }

        private void Search_OperatorsInit()
        {
            string key = this.GetToolKey(SearchType.Search, SearchTool.Search_Operator);
            if ((this.mesaApiUi == null) || !this.mesaApiUi.LoggedIn)
            {
                return;
            }
            ComboBoxTool tool = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
            if (tool != null)
            {
                tool.ValueList.ResetValueListItems();
                // Every string operator is offered. Search_GetSearchInfo ignores this combo for
                // boolean and date fields.
                foreach (FindObject.Operator @operator in FindObject.DataTypeString.Singleton.Operators)
                {
                    // The operator object is the data value, and its ToString is the display text.
                    tool.ValueList.ValueListItems.Add(@operator, @operator.ToString());
                }
            }
        }
        
        /// <summary>
        /// Shows the current record type's title and image on the type gallery. If the type has no
        /// gallery item, it falls back to type 4 and retries once. Type 4 itself does not recurse,
        /// and neither do types 0 or below.
        /// </summary>
        internal void Search_UpdateObjTypeIcon(SearchType search)
        {
            string toolKey = string.Empty;
            string objToolKey = this.GetToolKey(search, SearchTool.Search_Type);
            string prefix = string.Empty;
            int objectType = 0;
            switch (search)
            {
                case SearchType.QuickSearch:
                    objectType = this.QuickSearch_ObjectType_Current;
                    prefix = "QuickSearchObjectType_";
                    break;

                case SearchType.Search:
                    objectType = this.Search_ObjectType_Current;
                    prefix = "SearchObjectType_";
                    break;
            }
            // For example, advanced type 12 looks for SearchObjectType_12.
            toolKey = prefix + objectType.ToString();
            PopupGalleryTool tool = null;
            GalleryToolItem item = null;
            try
            {
                // The Exists checks keep a missing gallery or item from throwing. Anything that
                // still throws is shown and ends the update.
                if (this.ultraToolbarsManager.Tools.Exists(objToolKey))
                {
                    tool = this.ultraToolbarsManager.Tools[objToolKey] as PopupGalleryTool;
                }
                if ((tool != null) && tool.Items.Exists(toolKey))
                {
                    item = tool.Items[toolKey];
                }
            }
            catch (Exception exception)
            {
                MesaUtils.ShowErrMsg(exception.Message);
                return;
            }
            if ((tool != null) && (item != null))
            {
                string text3 = item.Title;
                text3.PadRight(10);
                // The caption becomes the item's title, and the large image becomes the item's
                // image.
                tool.SharedProps.Caption = text3;
                tool.SharedProps.AppearancesLarge.Appearance.Image = item.Settings.Appearance.Image;
            }
            else
            {
                if ((objectType > 0) && (objectType != 4))
                {
                    this.Search_SetCurObjType(search, 4);
                    this.Search_UpdateObjTypeIcon(search);
                }
            }
        }
        /// <summary>
        /// Copies the field bound to a quick-field button into the advanced Field combo. This is
        /// skipped while OnSearchFieldChanged is running, so the button refresh it triggers does
        /// not loop back.
        /// </summary>
        internal void Search_SelectField(string quickFieldKey)
        {
            if (!this._bInFieldChanged)
            {
                FindObject.Field data;
                ButtonTool tool;
                ComboBoxTool tool2;
                try
                {
                    string key;
                    // The key names a quick-field button whose Tag holds a FindObject.Field.
                    tool = this.ultraToolbarsManager.Tools[quickFieldKey] as ButtonTool;
                    key = this.GetToolKey(SearchType.Search, SearchTool.Search_Field);
                    tool2 = this.ultraToolbarsManager.Tools[key] as ComboBoxTool;
                }
                catch (Exception exception)
                {
                    MesaUtils.ShowErrMsg(exception.Message);
                    return;
                }
                data = (FindObject.Field)tool.Tag;
                // Setting Value selects that field in the advanced Field combo.
                tool2.Value = data;
            }
        }
        
        /// <summary>
        /// Fills the combo with the field's drop-down values and selects the first one. With no
        /// such values, a boolean field gets False/True instead, with True selected.
        /// Returns false when neither applies, so the caller shows the text box.
        /// </summary>
        private bool Search_LoadDropDownValidValues(SearchType search, ComboBoxTool combobox)
        {
            int itemType = 0;
            int objectType = 0;
            switch (search)
            {
                case SearchType.QuickSearch:
                    // The current field's object type and item type pick the list of drop-down
                    // values from the schema.
                    objectType = this.QuickSearch_CurrentField.ObjectType;
                    itemType = this.QuickSearch_CurrentField.ItemType;
                    break;

                case SearchType.Search:
                    objectType = this.Search_CurrentField.ObjectType;
                    itemType = this.Search_CurrentField.ItemType;
                    break;
            }
            List<SchemaItemValue> dropDownValues = this.mesaApiUi.GetDropDownValues(objectType, itemType);
            if ((dropDownValues != null) && (dropDownValues.Count > 0))
            {
                SchemaItemValue valueItem = null;
                // The combo is cleared only when there are values to replace its items.
                combobox.ValueList.ValueListItems.Clear();
                for (int i = 0; i < dropDownValues.Count; i++)
                {
                    valueItem = (SchemaItemValue)dropDownValues[i];
                    // Null entries are skipped, but the first entry is still the one shown and
                    // selected below.
                    if (valueItem != null)
                    {

                        combobox.ValueList.ValueListItems.Add(valueItem, valueItem.ToString());
                    }
                }
                valueItem = (SchemaItemValue)dropDownValues[0];
                // The first value is both shown as the text and selected in the list.
                combobox.Text = valueItem.ToString();
                combobox.ValueList.SelectedItem = valueItem;
                return true;
            }
            // GetCurrentField reads the Field combo again to check for a boolean field.
            FindObject.Field qf = this.GetCurrentField(search);
            if ((qf != null) && (qf.DataType is FindObject.DataTypeBoolean))
            {
                combobox.ValueList.ValueListItems.Clear();
                // The data values are the strings 0 and 1, and index 1 selects True.
                combobox.ValueList.ValueListItems.Add("0", "False");
                combobox.ValueList.ValueListItems.Add("1", "True");
                combobox.SelectedIndex = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For advanced search, the date label and the operator combo swap visibility, because date
        /// fields use a fixed range operator.
        /// </summary>
        private void Search_ShowDateSelector(SearchType search, bool bVisible)
        {
            string key = string.Empty;
            string toolGroupKey = string.Empty;
            string strToolKeyDatePopupMenu = this.GetToolKey(search, SearchTool.Date_Selector);
            switch (search)
            {
                case SearchType.QuickSearch:
                    // Quick-search tools sit on the Main tab, in the rgQuickSearch group.
                    key = "Main";
                    toolGroupKey = "rgQuickSearch";
                    break;

                case SearchType.Search:
                    key = "Search";
                    toolGroupKey = "Search_Search";
                    break;
            }
            ToolsCollection tools = this.ultraToolbarsManager.Ribbon.Tabs[key].Groups[toolGroupKey].Tools;
            PopupGalleryTool tool = tools[strToolKeyDatePopupMenu] as PopupGalleryTool;
            // The selector's visibility follows bVisible for both search types.
            tool.SharedProps.Visible = bVisible;
            if (search == SearchType.Search)
            {
                LabelTool tool2 = tools["Search_lblDateRange"] as LabelTool;
                ComboBoxTool tool3 = tools["Search_Operator"] as ComboBoxTool;
                tool3.SharedProps.Visible = !bVisible;
                tool2.SharedProps.Visible = bVisible;
            }
        }

        private void Search_ShowValidValues(SearchType search, bool bVisible)
        {
            string key = string.Empty;
            string strToolGroupKey = string.Empty;
            string strToolKey = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    key = "Main";
                    strToolGroupKey = "rgQuickSearch";
                    strToolKey = "QuickSearch_ValidValues";
                    break;

                case SearchType.Search:
                    key = "Search";
                    strToolGroupKey = "Search_Search";
                    strToolKey = "Search_ValidValues";
                    break;
            }
            ToolsCollection tools = this.ultraToolbarsManager.Ribbon.Tabs[key].Groups[strToolGroupKey].Tools;
            ComboBoxTool tool = tools[strToolKey] as ComboBoxTool;
            // Only the combo changes here; the text box keeps its visibility.
            tool.SharedProps.Visible = bVisible;
        }

        private void Search_ShowSearchText(SearchType search, bool bVisible)
        {
            string key = string.Empty;
            string strToolGroupKey = string.Empty;
            string strToolKeyChar = string.Empty;
            string strToolKeyValidValues = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    key = "Main";
                    strToolGroupKey = "rgQuickSearch";
                    strToolKeyChar = "QuickSearch_Text";
                    strToolKeyValidValues = "QuickSearch_ValidValues";
                    break;

                case SearchType.Search:
                    key = "Search";
                    strToolGroupKey = "Search_Search";
                    strToolKeyChar = "Search_Text";
                    strToolKeyValidValues = "Search_ValidValues";
                    break;
            }
            // Both controls are looked up in the tab and group for this search type.
            ToolsCollection tools = this.ultraToolbarsManager.Ribbon.Tabs[key].Groups[strToolGroupKey].Tools;
            ComboBoxTool tool = tools[strToolKeyValidValues] as ComboBoxTool;
            TextBoxTool tool2 = tools[strToolKeyChar] as TextBoxTool;
            // Only one of the text box or the valid-values combo is shown at a time, and
            // Search_GetSearchInfo reads whichever one is visible.
            if (bVisible)
            {
                // The combo is shown when it can be filled with drop-down or boolean values.
                // Otherwise the text box is shown.
                if (this.Search_LoadDropDownValidValues(search, tool))
                {
                    tool2.SharedProps.Visible = false;
                    tool.SharedProps.Visible = true;
                    // Under an empty-check operator, the loaded combo is blanked, because the
                    // condition takes no value.
                    if ((search == SearchType.Search) && this.IsEmptyOperator(this.GetCurrentOperator(search)))
                    {
                        tool.Value = null;
                    }
                }
                else
                {
                    tool2.SharedProps.Visible = true;
                    tool.SharedProps.Visible = false;
                }
            }
            else
            {
                // Hiding the value for a date field hides both controls.
                tool.SharedProps.Visible = false;
                tool2.SharedProps.Visible = false;
            }
        }

        private void Search_SetupCtrls(SearchType search)
        {
            bool bVisible = false;
            switch (search)
            {
                case SearchType.QuickSearch:
                    {
                        // With no field selected, the controls stay as they are.
                        if (this.QuickSearch_CurrentField == null)
                        {
                            return;
                        }
                        bVisible = this.QuickSearch_CurrentField.DataType is FindObject.DataTypeDate;
                        break;
                    }

                case SearchType.Search:
                    {
                        if (this.Search_CurrentField == null)
                        {
                            return;
                        }
                        bVisible = this.Search_CurrentField.DataType is FindObject.DataTypeDate;
                        break;
                    }
            }
            // A date field shows the date selector and hides the value controls, and any other
            // field does the reverse.
            this.Search_ShowDateSelector(search, bVisible);
            this.Search_ShowSearchText(search, !bVisible);
        }

        private void Search_UpdateQuickFields(FindObject.Field selected)
        {
            // Nothing happens when quick fields are turned off or no field is selected.
            if (this.QuickFields_Allow && (selected != null))
            {
                ToolsCollection tools = this.ultraToolbarsManager.Ribbon.Tabs["Search"].Groups["Search_Search"].Tools;
                foreach (StateButtonTool tool in this._quickFieldTools)
                {
                    if (tool.Tag != null)
                    {
                        // Buttons whose field equals the selection are checked and the rest are
                        // unchecked, so choosing a field in the combo also updates the buttons.
                        tool.Checked = ((FindObject.Field)tool.Tag == selected);
                    }
                }
            }
        }

        /// <summary>
        /// _bInFieldChanged guards against re-entry, because updating quick-field buttons and
        /// controls can raise further value-changed events. The finally block always clears it,
        /// even after an error.
        /// </summary>
        public void OnSearchFieldChanged(SearchType search, ToolBase tool)
        {
            if (!this._bInFieldChanged)
            {
                this._bInFieldChanged = true;
                string key = this.GetToolKey(search, SearchTool.Search_Field);
                try
                {
                    // The field is read from the combo by key.
                    FindObject.Field data = (FindObject.Field)(this.ultraToolbarsManager.Tools[key] as ComboBoxTool).Value;
                    if (search == SearchType.Search)
                    {
                        // Only advanced search has quick-field buttons to keep in step.
                        this.Search_UpdateQuickFields(data);
                    }
                    // The value controls are set up for the new field's data type.
                    this.Search_SetupCtrls(search);
                    // The field is saved only for user changes; selections made while restoring
                    // would otherwise overwrite the stored value with itself or with a default.
                    if (!this._bLoadingLastSearch)
                    {
                        this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.Field.ToString(), data.FullFieldIdToCSV());
                    }
                }
                catch (Exception exception)
                {
                    MesaUtils.ShowErrMsg(exception.Message);
                    // The return inside the catch still runs the finally block, so the guard is
                    // cleared.
                    return;
                }
                finally
                {
                    this._bInFieldChanged = false;
                }
            }
        }

        /// <summary>
        /// Re-enables both value controls first, then disables and clears them for Is Empty or Is
        /// Not Empty. Quick search has no operator, so it is left alone.
        /// </summary>
        private void SetupControlsOnIsEmpty(SearchType search, FindObject.Operator op)
        {
            string key = string.Empty;
            string strToolKeyValidValues = string.Empty;
            switch (search)
            {
                case SearchType.QuickSearch:
                    return;

                case SearchType.Search:
                    key = "Search_Text";
                    strToolKeyValidValues = "Search_ValidValues";
                    break;

                default:
                    return;
            }
            TextBoxTool tool = this.ultraToolbarsManager.Tools[key] as TextBoxTool;
            ComboBoxTool tool2 = this.ultraToolbarsManager.Tools[strToolKeyValidValues] as ComboBoxTool;
            // Both controls are enabled first, so switching from an empty-check operator to
            // another one brings them back.
            tool.SharedProps.Enabled = true;
            tool2.SharedProps.Enabled = true;
            if (this.IsEmptyOperator(op))
            {
                // The text box is emptied and the combo's value set to an empty string, then both
                // are disabled.
                tool.Text = string.Empty;
                tool.SharedProps.Enabled = false;
                tool2.Value = string.Empty;
                tool2.SharedProps.Enabled = false;
            }
        }

        /// <summary>
        /// Compares by reference against the cached string operators 6 and 7. An equal operator
        /// from another instance would not match.
        /// </summary>
        private bool IsEmptyOperator(FindObject.Operator op)
        {
            if (op == null)
            {
                return false;
            }
            if ((op == _opIsEmpty) || (op == _opIsNotEmpty))
            {
                return true;
            }
            return false;
        }

        public void OnSearchOperatorChanged(SearchType search, ToolBase tool)
        {
            // A null tool, or one that is not a combo, is ignored.
            if (tool == null)
            {
                return;
            }
            if (!(tool is ComboBoxTool))
            {
                return;
            }
            FindObject.Operator op = (FindObject.Operator)((ComboBoxTool)tool).Value;
            if (op != null)
            {
                // The controls are adjusted even while loading; only the save is skipped then.
                this.SetupControlsOnIsEmpty(search, op);
                if (!this._bLoadingLastSearch)
                {
                    // The operator is saved by its Op id, which Search_SelectOperator matches on
                    // reload.
                    this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.Operator.ToString(), op.Op.ToString());
                }
            }
        }

        public void OnSearchTextChanged(SearchType search, ToolBase tool)
        {
            // Only TextBoxTool senders are saved. OnToolValueChanged routes only the text tools
            // here, not the valid-values combos.
            if (tool is TextBoxTool)
            {
                if (!this._bLoadingLastSearch)
                {
                    TextBoxTool tool2 = (TextBoxTool)tool;
                    this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.Char.ToString(), tool2.Text);
                }
            }
        }

        /// <summary>
        /// Saves the range as its integer value, plus its details for the dialog-backed kinds, in
        /// the formats Search_LoadLastSearch splits on commas.
        /// </summary>
        public void OnSearchDateChanged(SearchType search)
        {
            if (!this._bLoadingLastSearch)
            {
                DateRange dateRange = this.Search_GetDateRange(search);
                // The kind of range is saved as its integer, which Search_LoadLastSearch parses
                // back into the enum.
                this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.DateRange.ToString(), ((int)dateRange).ToString());
                string value = string.Empty;
                switch (dateRange)
                {
                    case DateRange.SelectedRange:
                        // SelectedRange keeps both dates as start,end in DateTime.ToString form.
                        value = this.Search_GetStartDate(search).ToString() + "," + this.Search_GetEndDate(search).ToString();
                        this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.SelectedRange.ToString(), value);
                        break;

                    case DateRange.WildCardDate:
                        // For example, month 3, day 0 and year 2020 are saved as 3,0,2020.
                        value = this.Search_GetWildcardMonth(search).ToString() + "," + this.Search_GetWildcardDay(search).ToString() + "," + this.Search_GetWildcardYear(search).ToString();
                        this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.WildCardDate.ToString(), value);
                        break;

                    case DateRange.Custom:
                        // The direction and unit are written as integers, with the amount between
                        // them and commas separating the three.
                        value = string.Format("{0},{1},{2}", (int)this.Search_GetCustomDateDirection(search), this.Search_GetCustomDateAmount(search), (int)this.Search_GetCustomDateUnit(search));
                        this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(search)), SearchForm.SearchKey.CustomDate.ToString(), value);
                        break;
                }
                // The label is updated after saving; for quick search this call does nothing.
                this.UpdateDateOperatorLabel(search);
            }
        }

        public void OnSearchResultsChanged(ToolBase tool)
        {
            ResultActions add = ResultActions.New;
            if (!this._bLoadingLastSearch)
            {
                // The keys are the three result buttons named in GetToolKey_Search.
                switch (tool.Key)
                {
                    case "Search_ClearListFirst":
                        add = ResultActions.New;
                        break;

                    case "Search_AddToList":
                        add = ResultActions.Add;
                        break;

                    case "Search_NarrowCurrentList":
                        add = ResultActions.Narrow;
                        break;
                }
                // Saved per record type of the advanced search; an unrecognised key saves New.
                this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(SearchType.Search)), SearchForm.SearchKey.ResultsAction.ToString(), ((int)add).ToString());
            }
        }

        public void OnSearchStatusChanged(ToolBase tool)
        {
            ActiveObjects both = ActiveObjects.ActiveOnly;
            if (!this._bLoadingLastSearch)
            {
                // The keys are the three status buttons named in GetToolKey_Search.
                switch (tool.Key)
                {
                    case "Search_ShowBoth":
                        both = ActiveObjects.Both;
                        break;

                    case "Search_ShowActiveItem":
                        both = ActiveObjects.ActiveOnly;
                        break;

                    case "Search_ShowInactiveItems":
                        both = ActiveObjects.InactiveOnly;
                        break;
                }
                // An unrecognised key saves ActiveOnly.
                this.mesaApiUi.RegistrySetKeyValue(SearchForm.GetLastSearchKey(this.GetObjectType(SearchType.Search)), SearchForm.SearchKey.ActiveStatus.ToString(), ((int)both).ToString());
            }
        }

        /// <summary>
        /// Only DualSearch sets anything up; the Search tab is initialised and hidden (until the
        /// find window shows it), and quick search is initialised.
        /// </summary>
        internal void Init()
        {
            if (this.searchType == SearchType.DualSearch)
            {
                // The advanced search is set up first, then quick search, which also restores its
                // last search.
                this.Init_Search();
                this.Init_QuickSearch();
            }
        }

        /// <summary>
        /// Positions of the value-control keys in _toolkeysSearch and _toolkeysQuickSearch, as
        /// filled by InitControlIDToolKeys.
        /// </summary>
        private enum ControlID : int
        {
            IDC_VALUE = 0,
            IDC_VALIDVALUES = 1,

        }
    }
}
