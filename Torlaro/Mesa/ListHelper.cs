/*
 * Reads saved list and grid display settings from stored procedures and turns them into a
 * CBCustomizeListModel. The model holds the title, sort, subtitle and grid-column choices for an
 * object type. The wider GetListSettings overload first resolves an optional custom grid, then
 * asks GetViewId for the view that applies, then hands that id to the narrower overload. The
 * narrower overload groups the view's field rows into the model and fills gaps from the Name field
 * or a fixed default column set. Grid lookups read grid definitions by parent type or id, and
 * FilterItemListAll writes the matching object ids for a type into a FindResults table under a new
 * results id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Torlaro;
using MesaDAL = Mesa.MesaDAL;
using MesaUtilities;
using MesaShared = MesaUtilities;
using System.Data.SqlClient;

namespace Mesa
{
	/// <summary>
	/// This contains functions used to
	///		get and set list settings to be used by Torlaro Mobile
	///		get and set list settings to be used by the CustomizeListForm
	/// </summary>
	public static class ListHelper
	{
		#region --list settings
		/// <summary>
		/// Entry point that combines view lookup with field loading. The model it returns also
		/// carries the view type, the default type the database reported, the sort direction, the
		/// grid name and whether the caller may set system defaults.
		/// </summary>
		public static CBCustomizeListModel GetListSettings(LoggedInUser loggedInUser, MesaDAL dal, Guid userId, int objectType, int customViewId, int gridId,
			MesaUtilities.TabularViewType viewType, MesaUtilities.ListDefault defaultType, bool getDropDownValues)
		{
			// Placeholder only; GetViewId always assigns the out value before it is read.
			MesaUtilities.SortDirection sortDirection = MesaUtilities.SortDirection.Ascending;
			// The list id starts as the custom view id and is replaced by gridId when a grid is
			// given. A positive gridId therefore wins over customViewId.
			int listId = customViewId;

			//get the objTypeId
			//cb_TabularViewListFields_SaveCustomView_1 is the sp invoved in saving the grid settings and therfore has the objtypeid.
			//Here, the customViewId is a custom grid
			CustomGrid grid = null;
			if (gridId > 0)
			{
				listId = gridId;
				grid = GetGridSettings(dal, gridId);
				// The grid's stored object type is used only when the caller passed none (zero or
				// negative). An explicit objectType is kept even if it differs from the grid's.
				if (objectType <= 0 && grid != null)
				{
					objectType = grid.ObjectType;
				}
			}

			// defaultType is passed by ref and is overwritten with the database's value when a
			// view row is found. That overwritten value is what ends up in model.ListDefaultType.
			// viewId is -1 when no row comes back, and the overload below then skips field loading
			// and falls back to defaults.
			int viewId = GetViewId(dal, userId, objectType, listId, viewType, ref defaultType, out sortDirection);
			CBCustomizeListModel model = GetListSettings(loggedInUser, dal, objectType, viewId, getDropDownValues);
			model.ViewType = viewType;
			model.ListDefaultType = defaultType;
			model.SortDirection = sortDirection;
			if (grid != null)
			{
				model.GridName = grid.Name;
			}
			// Decided separately from the view, using the current dal's user rights for the System
			// permission.
			model.CanSetSystemDefaults = SecurityHelper.HasSecurityRights(dal, MesaUtilities.UserPermissions.System);

			return model;
		}

        /// <summary>
        /// Builds the model for one view id. Field rows arrive ordered by type and position, and
        /// consecutive rows sharing both are merged into one compound field. Whatever is still
        /// empty afterwards gets a default: the Name field for title and sort, and
        /// GetDefaultFieldInformationList for columns.
        /// </summary>
        public static CBCustomizeListModel GetListSettings(LoggedInUser loggedInUser, MesaDAL dal, int objectType, int viewId, bool getDropDownValues)
		{
			CBCustomizeListModel model = new CBCustomizeListModel();
			model.CustomViewId = viewId;
			model.ObjectType = objectType;

			CustomGrid grid = GetGridSettings(dal, viewId);	//cb_TabularViewListFields_SaveCustomView_1 is the sp invoved in saving the grid settings and therfore has the objtypeid

			List<FieldInformation> gridColumns = new List<FieldInformation>();

            // A view id of zero or less (such as -1 from GetViewId) skips the database read. The
            // model is then built purely from defaults.
            if (viewId > 0)
            {
                SqlParameter[] parms = { MesaDAL.MakeInParam("@viewid", SqlDbType.Int, 0, viewId) };
                var dbProc = new DbStoredProcedures.cb_TabularViewListFields_GetFields(dal, viewId);
                if (!MesaUtilsBase.CollectionIsNullOrEmpty(dbProc.TabularViewListFields))
                {
                    // -1 acts as a "no group yet" marker, so the first row never triggers a flush
                    // of the empty buffers.
                    MesaShared.ListFieldType currentType = (MesaShared.ListFieldType)(-1);
                    MesaShared.ListFieldType thisType = 0;
                    int currentPos = -1;
                    int thisPos = 0;
                    int thisObjType = 0;
                    int thisItemType = 0;
                    string thisFieldName;

                    List<string> subitleIds = new List<string>();
                    List<string> subTitleFieldNames = new List<string>();
                    // listValues gathers comma-separated field ids and labelValues gathers
                    // dot-joined field names for the current (type, position) group. Both are
                    // cleared whenever the group changes.
                    StringBuilder listValues = new StringBuilder();
                    StringBuilder labelValues = new StringBuilder();
                    for (int i = 0; i < dbProc.TabularViewListFields.Count; i++)
                    {
                        var cbTabularViewListField = ((CBTabularViewListField) (dbProc.TabularViewListFields[i]));
                        thisType = cbTabularViewListField.FieldType;
                        thisPos = cbTabularViewListField.Position;
                        if (currentType != (MesaShared.ListFieldType) (-1) && currentPos >= 0)
                        {
                            // A change in either the field type or the position ends the previous
                            // group. Its buffers are written to the model before the current row
                            // is added. Groups of type Custom or GridColumn fall through the
                            // switch and are just discarded here, since columns are captured
                            // separately below.
                            if (thisType != currentType || thisPos != currentPos)
                            {
                                switch (currentType)
                                {
                                    case MesaShared.ListFieldType.Title:
                                        model.TitleId = listValues.ToString();
                                        model.TitleFieldName = labelValues.ToString();
                                        break;
                                    case MesaShared.ListFieldType.Sort:
                                        model.SortFieldId = listValues.ToString();
                                        model.SortFieldName = labelValues.ToString();
                                        break;
                                    case MesaShared.ListFieldType.Subtitle:
                                        // Subtitles can repeat across positions, so each finished
                                        // subtitle group becomes its own list entry. Title and
                                        // sort simply overwrite, so a later Title or Sort group
                                        // replaces an earlier one.
                                        subitleIds.Add(listValues.ToString());
                                        subTitleFieldNames.Add(labelValues.ToString());
                                        break;
                                }
                                listValues.Length = 0;
                                labelValues.Length = 0;
                            }
                        }
                        // The group key is updated only after the flush check, so the comparison
                        // above always compares against the previous row.
                        currentType = thisType;
                        currentPos = thisPos;
                        thisObjType = cbTabularViewListField.ObjectType.ParseInteger(0);
                        thisItemType = cbTabularViewListField.ItemType.ParseInteger(0);
                        thisFieldName = cbTabularViewListField.FieldName.ParseString();
                        //populate the fields for this position
                        if (listValues.Length > 0)
                            listValues.Insert(0, ",");
                        // Ids are inserted at the front, so they end up in reverse row order.
                        // Labels are appended, so they keep row order. Example: rows (obj 1, item
                        // 5, "Company") then (obj 2, item 7, "Name") give ids "<id 2/7>,<id 1/5>"
                        // and labels "Company.Name".
                        listValues.Insert(0, DataDictionary.BuildFieldId(thisObjType, thisItemType));
                        if (labelValues.Length > 0)
                            labelValues.Append(".");    //just compensating for the case of single field sorts
                        labelValues.Append(thisFieldName);

                        if (thisType == MesaUtilities.ListFieldType.Custom || thisType == MesaUtilities.ListFieldType.GridColumn)
                        {
                            // A column is recorded only on the row whose FieldIdPosition parses to
                            // 0; a missing or unparsable value (-1) records none. The label and id
                            // are a snapshot of the group's buffers at that row. Rows after it in
                            // the same group do not reach the column.
                            if (cbTabularViewListField.FieldIdPosition.ParseInteger(-1) == 0)
                            {
                                var col = new FieldInformation
                                {
                                    ObjectType = thisObjType,
                                    ItemType = thisItemType,
                                    Label = labelValues.ToString(),
                                    FieldId = listValues.ToString(),
                                    FormatString = cbTabularViewListField.Format,
                                    ColumnWidth = cbTabularViewListField.ColumnWidth,
                                    CustomLabel = cbTabularViewListField.CustomLabel,
                                    Alignment = cbTabularViewListField.Alignment
                                };
                                gridColumns.Add(col);
                            }
                        }
                    }
                    //do last assignment
                    switch (currentType)
                    {
                        case MesaShared.ListFieldType.Title:
                            model.TitleId = listValues.ToString();
                            model.TitleFieldName = labelValues.ToString();
                            break;
                        case MesaShared.ListFieldType.Sort:
                            model.SortFieldId = listValues.ToString();
                            model.SortFieldName = labelValues.ToString();
                            break;
                        case MesaShared.ListFieldType.Subtitle:
                            subitleIds.Add(listValues.ToString());
                            subTitleFieldNames.Add(labelValues.ToString());
                            break;
                    }

                    // The subtitle arrays are assigned only when non-empty, so with no subtitles
                    // the model keeps whatever default it had.
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(subitleIds))
                    {
                        model.SubtitleIds = subitleIds.ToArray();
                    }
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(subTitleFieldNames))
                        model.SubTitleFieldNames = subTitleFieldNames.ToArray();
                }
            }

			// Field id of the object type's Name field. It serves as the fallback for both the
			// title and the sort.
			string defaultIdField = DataDictionary.BuildFieldId(objectType, (int)DataDictionary.CommonFields.Name);
			// The Name field becomes the title only when there is neither a title nor any
			// subtitle. The model is then marked as using the default list. A view with subtitles
			// but no title keeps an empty title.
			if (String.IsNullOrEmpty(model.TitleId) && MesaUtilsBase.CollectionIsNullOrEmpty(model.SubtitleIds))
			{
				model.TitleId = defaultIdField;
				model.TitleFieldName = DataDictionary.ItemLabelGet(loggedInUser.mesaDAL, objectType, (int)DataDictionary.CommonFields.Name);
				model.ListDefaultType = MesaUtilities.ListDefault.Default;
			}

			// GetDefaultFieldInformationList always returns at least three entries, so after this
			// the branch below is always taken.
			if (MesaUtilsBase.CollectionIsNullOrEmpty(gridColumns))
			{
				gridColumns = GetDefaultFieldInformationList(objectType);
			}

			if (!MesaUtilsBase.CollectionIsNullOrEmpty(gridColumns))
			{
                // Only the (object type, item type) pairs are sent for lookup. Saved labels, ids,
                // formats, widths and alignment are reapplied afterwards.
                List<KeyValuePair<int, int>> typeIds = new List<KeyValuePair<int, int>>(gridColumns.Count);
				for(int i = 0; i < gridColumns.Count; i++)
				{
					var gc = gridColumns[i];
                    typeIds.Add(new KeyValuePair<int,int>(gc.ObjectType, gc.ItemType));
				}
                List<FieldInformation> columns = ServerHelper.GetFieldInformation(loggedInUser, typeIds, getDropDownValues);
				if (columns != null)
				{
					// Results are matched to gridColumns by index. GetFieldInformation must
					// therefore return fields in the same order as typeIds.
					for (int i = 0; i < columns.Count; i++)
					{
						var fieldInfo = columns[i];
						var gridCol = gridColumns[i];
						// Saved values override the looked-up field information only when they are
						// non-empty. Blank saved values leave the database defaults in place.
						if (!string.IsNullOrEmpty(gridCol.Label))
							fieldInfo.Label = gridCol.Label;
						if (!string.IsNullOrEmpty(gridCol.FieldId))
							fieldInfo.FieldId = gridCol.FieldId;
						if (!string.IsNullOrEmpty(gridCol.FormatString))
							fieldInfo.FormatString = gridCol.FormatString;
						if (!string.IsNullOrEmpty(gridCol.ColumnWidth))
							fieldInfo.ColumnWidth = gridCol.ColumnWidth;
						if (!string.IsNullOrEmpty(gridCol.CustomLabel))
							fieldInfo.CustomLabel = gridCol.CustomLabel;
						// Left is treated as "not set". A saved Left alignment therefore never
						// replaces a different alignment coming from the lookup.
						if (gridCol.Alignment != MesaUtilities.HorizontalAlignment.Left)
							fieldInfo.Alignment = gridCol.Alignment;

					}
					model.GridColumns = columns.ToArray();
				}
				else
				{
                    // A null lookup result still gives the caller an empty array rather than a
                    // null GridColumns.
                    model.GridColumns = new FieldInformation[0];
				}
			}

			// The sort falls back to the Name field whenever no Sort group was loaded. This is
			// independent of the title fallback above.
			if (String.IsNullOrEmpty(model.SortFieldId))
			{
				model.SortFieldId = defaultIdField;
				model.SortFieldName = DataDictionary.ItemLabelGet(loggedInUser.mesaDAL, objectType, (int)DataDictionary.CommonFields.Name);
			}

			return model;
		}

        /// <summary>
        ///  This will then replace or add to the lists that are being saved.
        ///  for old custom lists based on Mesa.
        ///  Note that the default sub types of the object type ARE NOT being used.
        /// </summary>
        private static List<FieldInformation> GetDefaultFieldInformationList(int objectType)
        {
            // Fixed column sets, with Name or Company first. Event lists get Name, start, end and
            // location. Every other type gets one leading field followed by OwnerId and
            // DateCreated, giving three columns.
            List<FieldInformation> fieldInformationList = new List<FieldInformation>();

            if (objectType == (int)Mesa.DataDictionary.Objects.Event)
            {
                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.CommonFields.Name,
                });
                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.EventFields.StartDateTime,
                });
                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.EventFields.EndDateTime,
                });
                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.EventFields.Location,
                });
            }
            else
            {
                // Contacts and opportunities lead with the Company item instead of Name. Both use
                // the ContactFields.Company item number, even for opportunities.
                if (objectType == (int)DataDictionary.Objects.Contact
                   || objectType == (int)DataDictionary.Objects.Opportunity)
                {
                    //for companies and contacts - using 'Company.Name' for column header to be the same as 'Company/Name' header in CB.
                    fieldInformationList.Add(new FieldInformation()
                    {
                        ObjectType = objectType,
                        ItemType = (int)Mesa.DataDictionary.ContactFields.Company,
                    });
                }
                else
                {
                    //for other object types use 'Name' for column header
                    fieldInformationList.Add(new FieldInformation()
                    {
                        ObjectType = objectType,
                        ItemType = (int)Mesa.DataDictionary.CommonFields.Name,
                    });
                }

                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.CommonFields.OwnerId,    //Owner Display Name
                });
                fieldInformationList.Add(new FieldInformation()
                {
                    ObjectType = objectType,
                    ItemType = (int)Mesa.DataDictionary.CommonFields.DateCreated,
                });
            }
            return fieldInformationList;

        }

        /// <summary>
        /// this just returns the ViewId, not the viewType
        /// </summary>
		private static int GetViewId(MesaDAL dal, Guid userId, int objectType, int customViewId, MesaUtilities.TabularViewType viewType, ref MesaUtilities.ListDefault defaultType, out MesaUtilities.SortDirection sortDirection)
		{
            // Ascending is returned unless a row is found whose sort order text starts with "1".
            sortDirection = MesaUtilities.SortDirection.Ascending;
			object param = DBNull.Value;
			// A non-positive view id is sent as DBNull, leaving the stored procedure to choose the
			// view from user, object type, view type and default type.
			if (customViewId > 0)
			{
				param = customViewId;
			}

			SqlParameter[] parms =
			{ 
				MesaDAL.MakeInParam("@userid", userId),
				MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
				MesaDAL.MakeInParam("@viewid", SqlDbType.Int, 0, param),
				MesaDAL.MakeInParam("@viewType", SqlDbType.Int, 0, (int)viewType),
				MesaDAL.MakeInParam("@defaultType", SqlDbType.Int, 0, (int)defaultType)
			};

			using (SqlDataReader rdr = dal.RunProcReader("cb_TabularViewListFields_GetViewId", parms))
			{
				if (rdr.Read())
				{
					// A missing or unparsable default type becomes ListDefault.Default and is
					// written back to the caller through the ref parameter.
					defaultType = rdr["defaulttype"].ParseEnumerator<MesaUtilities.ListDefault>(MesaUtilities.ListDefault.Default);
                    string sort = rdr["sortorder"].ParseString();
					if (!String.IsNullOrEmpty(sort) && sort.StartsWith("1"))
                        sortDirection = MesaUtilities.SortDirection.Descending;

					// Only the first row is read. An unparsable view id yields -1, the same value
					// as the no-row case below.
					return rdr["viewid"].ParseInteger(-1);
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Saves the view choice and sort direction through
		/// cb_TabularViewListFields_UpdateSettings. It uses the same DBNull rule for non-positive
		/// view ids as GetViewId. The returned scalar parses to an int, with 0 when it cannot be
		/// parsed.
		/// </summary>
		private static int UpdateListSettings(MesaDAL dal, Guid userId, int objectType, int customViewId, MesaUtilities.TabularViewType viewType, bool useSystemDefault, MesaUtilities.SortDirection sortDirection)
		{
			object param = DBNull.Value;
			if (customViewId > 0)
			{
				param = customViewId;
			}
			// The direction is stored as a bit, with 1 for Descending. GetViewId reads it back by
			// checking for a leading "1".
			bool SortDescending = sortDirection == MesaUtilities.SortDirection.Descending;
			SqlParameter[] parms =
			{ 
				MesaDAL.MakeInParam("@viewid", SqlDbType.Int, 0, param),
				MesaDAL.MakeInParam("@userid", userId),
				MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
				MesaDAL.MakeInParam("@viewType", SqlDbType.Int, 0, (int)viewType),
				MesaDAL.MakeInParam("@useSystemDefault", SqlDbType.Bit, 0, useSystemDefault),
				MesaDAL.MakeInParam("@sortDescending", SqlDbType.Bit, 0, SortDescending)
			};
			return dal.ExecuteScalarProc("cb_TabularViewListFields_UpdateSettings", parms).ParseInteger(0);
		}

        /// <summary>
        /// Removes the field rows of one view for one user. Unlike the other calls, the view id is
        /// passed as is, even when it is zero or negative.
        /// </summary>
        private static void ClearListFields(MesaDAL dal, Guid userId, int customViewId)
		{
			SqlParameter[] parms =
			{ 
				MesaDAL.MakeInParam("@userid", userId),
				MesaDAL.MakeInParam("@viewid", SqlDbType.Int, 0, customViewId)
			};

			dal.RunProc("cb_TabularViewListFields_ClearFields", parms);
		}
		#endregion

		#region --grids
		/// <summary>
		/// Returns the grids for a parentObjectType.
		/// </summary>
		public static List<MesaUtilities.CustomGrid> GetGrids(MesaDAL dal, int parentObjectType)
		{
			SqlParameter[] parms =
			{
				MesaDAL.MakeInParam("@parentObjectType", SqlDbType.Int, 0, parentObjectType)
			};

			// Each row becomes one CustomGrid. Missing numeric columns parse to -1.
			using (SqlDataReader rdr = dal.RunProcReader("cb_GridSettings_GetGrids", parms))
			{
				// No rows yields null rather than an empty list, so callers must check for null.
				if (rdr.HasRows)
				{
                    List<MesaUtilities.CustomGrid> grids = new List<MesaUtilities.CustomGrid>();
					while (rdr.Read())
					{
						var grid = new MesaUtilities.CustomGrid()
						{
							GridId = rdr["id"].ParseInteger(-1),
							ObjectType = rdr["objectType"].ParseInteger(-1),
							Name = rdr["name"].ParseString(),
							ViewName = rdr["viewname"].ParseString(),
							Position = rdr["pos"].ParseInteger(-1),
						};
						grids.Add(grid);
					}
					return grids;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Fetches one grid's definition. It returns null when the id matches no row, which the
		/// list-settings code and GetGridObjectType both rely on.
		/// </summary>
		public static MesaUtilities.CustomGrid GetGridSettings(MesaDAL dal, int gridId)
		{
			SqlParameter[] parms =
			{
				MesaDAL.MakeInParam("@gridid", SqlDbType.Int, 0, gridId)
			};

			using (SqlDataReader rdr = dal.RunProcReader("cb_GridSettings_GetGridSettings", parms))
			{
				if(rdr.Read())
				{
                    MesaUtilities.CustomGrid grid = new MesaUtilities.CustomGrid()
					{
						GridId = gridId,
						Name = rdr["name"].ParseString(),
						ObjectType = rdr["objectType"].ParseInteger(-1),
						ParentObjectType = rdr["parentObjectType"].ParseInteger(-1),
						LookupField = rdr["lookupField"].ParseInteger(-1),
						ViewName = rdr["viewname"].ParseString(),
						Filter = rdr["filterType"].ParseEnumerator<MesaUtilities.GridFilterType>(MesaUtilities.GridFilterType.None),
						QueryId = rdr["queryid"].ParseInteger(-1),
						FilterLookup = rdr["filterLookup"].ParseInteger(-1),
						Position = rdr["pos"].ParseInteger(-1)
					};
					return grid;
				}
				else
				{
					return null;
				}
			}
		}

		public static int GetGridObjectType(MesaDAL dal, int gridId)
		{
			var grid = GetGridSettings(dal, gridId);
			if (grid != null)
			{
				return grid.ObjectType;
			}
			// An unknown grid maps to Objects.None instead of null or -1.
			return (int)DataDictionary.Objects.None;
		}
		#endregion

        /// <summary>
        /// This is the old sp that was in mDAL.FindSearches before SQL Health Project 
        /// which may be hijacked for grid data access
        /// </summary>
        public static void FilterItemListAll(MesaDAL dal, Guid userId, int objectType, int activeStatus, out Guid resultsId, out int rowCount, int subType)
        {
            // A new results id is created up front and sent as a parameter. It is reset to
            // Guid.Empty below when nothing was inserted.
            resultsId = Guid.NewGuid();
            int usersPartitionId = -1;

            SqlParameter[] parms =
            {
                MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
                MesaDAL.MakeInParam("@resultsId", resultsId),
                MesaDAL.MakeInParam("@activeStatus", SqlDbType.Int, 0, activeStatus),
                MesaDAL.MakeInParam("@usersPartitionId", SqlDbType.Int, 0, usersPartitionId)
            };

            StringBuilder _sql = new StringBuilder();
            // The temp table is dropped first, so a leftover copy from an earlier batch on the
            // same connection does not make SELECT INTO fail.
            _sql.AppendLine("IF OBJECT_ID('tempdb..#tmp_findresults_insert') IS NOT NULL ");
            _sql.AppendLine("    DROP TABLE #tmp_findresults_insert ");
            // Row numbers follow object name order, giving each result a stable position within
            // this results id.
            _sql.AppendLine("SELECT @resultsId as searchid, O.objectid as objectid, ROW_NUMBER() OVER(ORDER BY O.name) as rownbr ");
            _sql.Append("INTO #tmp_findresults_insert ");

            //if the user is an admin, we don't worry about limiting their view by security... otherwise, we hit the view that has security built into it
            if (ServerHelper.IsUserAdmin(dal, userId))
                _sql.Append("FROM dbo.Objects O ");
            else
                _sql.Append("FROM dbo.BitViewSecurityLight O ");

            _sql.Append("WHERE O.type = @objectType ");
            // -1 and 0 keep active rows only, and 1 keeps inactive rows only. Any other value adds
            // no active-status filter.
            if (activeStatus == -1 || activeStatus == 0)
            {
                _sql.Append("  AND ISNULL(O.inactive, 0) = 0 ");
            }
            else if (activeStatus == 1)
            {
                _sql.Append("  AND ISNULL(O.inactive, 0) = 1 ");
            }

            // subType is an int, so it is formatted straight into the SQL. A value below zero
            // means no subtype filter.
            if (subType > -1)
                _sql.AppendFormat(" AND O.subtype = {0}", subType);

            // usersPartitionId is fixed at -1 above, so this clause is not added.
            if (usersPartitionId > 0)
                _sql.Append(" AND (O.databasepartitionid IS NULL OR O.databasepartitionid = @usersPartitionId) ");

            // FindResults is addressed after switching to tempdb, so the rows land in the tempdb
            // table of that name. The temp table stays reachable after the switch.
            _sql.Append("USE tempdb; ");

            _sql.Append("INSERT INTO [FindResults] (searchid, objectid, rownbr) ");
            _sql.Append("SELECT searchid, objectid, rownbr ");
            _sql.Append("FROM #tmp_findresults_insert ");
            // Returns the number of rows the INSERT wrote, which becomes the scalar read below.
            _sql.Append("SELECT @@ROWCOUNT ");

            object resultRows = dal.ExecuteScalar(_sql.ToString(), parms);

            // An unparsable or missing result counts as 0. Zero rows clears resultsId so callers
            // can tell there are no stored results.
            rowCount = resultRows.ParseInteger(0);
            if (rowCount <= 0)
                resultsId = Guid.Empty;
        }




    }
}
