/*
 * Turns data object descriptions into Exago configuration models: per-object entity settings with
 * column metadata, key columns and parameter lists, plus clone entities and joins driven by rows
 * from a stored procedure. InitFromExagoDataObjectModel builds one entity per data object.
 * GetExagoJoinsAndClonesData loads the join rows that ConfigureExagoDataObjectClones and
 * ConfigureExagoJoins both consume. Clone entities are identified by Id and ClonedFrom rather than
 * DBName, so a join whose source is a clone is found only once those clone entities are in
 * configModel.Entities. ConfigureExagoJoins also overwrites ColumnDescription on the target
 * entities' metadata objects in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
	/// <summary>
	/// Summary description for TorlaroServerData.
	/// </summary>
	public partial class TorlaroServerData : IDisposable
	{
		#region Exago Configuration

		#region Configuration for new Exago

		/// <summary>
		/// Every entity gets the same fixed settings (global affinity, procedure in the Exago
		/// schema, sort and filter suppression off in the database). Only columns, keys and
		/// parameters vary by object. It also rewrites FieldDisplayName on the caller's column
		/// objects, so running it twice on the same model appends " Id" twice.
		/// </summary>
		private ExagoConfigEntityModel InitFromExagoDataObjectModel(MesaDAL dal, ExagoDataObjectModel dataObjectModel,
			ExagoDataObjectModel[] dataObjectFromDbs)
		{
			var obj = new ExagoConfigEntityModel();

			obj.EntityName = dataObjectModel.DataObjectName;
			obj.DBName = dataObjectModel.DataObjectName;
			obj.Affinity = "Global";
			obj.DatasourceId = 0;
			obj.ObjectType = "procedure";
			obj.Schema = "Exago";
			obj.SuppressSortFilter = true;
			obj.CanReExecuteInDB = true;

			if (!(MesaUtilsBase.CollectionIsNullOrEmpty(dataObjectModel.Columns)))
			{
				// Columns with this field id get a companion name column, just like lookup and
				// account ID columns.
				string ItemIDItemTypeFieldID = MesaUtilsBase.GetFieldId(35, 3549);
				bool isAccountFilterField = false;
				bool isLookupField = false;
				List<string> acccountIdFields = null;
				List<SearchField> lookupTblSearchFields = null;

				// With no positive object type both lists stay null, so no column is flagged
				// below. GetAccountIdFields is called with includeIfHasAccountName false, so only
				// account ID fields lacking an account name item type count.
				if (dataObjectModel.ObjectType > 0)
				{
					//Get list of applicable Account ID fields for the specific object type.
					acccountIdFields = GetAccountIdFields(dal, dataObjectModel.ObjectType);

					//Get List of applicable search fields that are lookup fields for the specific object type.
					lookupTblSearchFields = GetSearchFields(dal, dataObjectModel.ObjectType);
				}

				var keys = new List<ExagoConfigEntityKeyModel>();
				// Read-only columns become the entity key. If there are none, Key ends up as an
				// empty array, not null.
				var readonlyFields = dataObjectModel.Columns.Where(x => x.IsReadonly).ToList();
				if (!MesaUtilsBase.CollectionIsNullOrEmpty(readonlyFields))
				{
					foreach (var fld in readonlyFields)
					{
						keys.Add(new ExagoConfigEntityKeyModel { ColumnName = fld.FieldName });
					}
				}

				obj.Key = keys?.OrderBy(x => x.ColumnName).ToArray();

				var metaDatas = new List<ExagoConfigEntityColumnMetadataModel>();
				foreach (var col in dataObjectModel.Columns)
				{
					// Flags are reset per column so one column's result never carries over to the
					// next.
					isLookupField = false;
					isAccountFilterField = false;
					if (dataObjectModel.ObjectType > 0)
					{
						isAccountFilterField = !MesaUtilsBase.CollectionIsNullOrEmpty(acccountIdFields) &&
							acccountIdFields.Contains(col.FieldId);

						isLookupField = !MesaUtilsBase.CollectionIsNullOrEmpty(lookupTblSearchFields) &&
							lookupTblSearchFields.Any(x => x.ObjectType == dataObjectModel.ObjectType && x.FieldId == col.FieldId && x.IsLookupField);
					}

					// A flagged column yields two metadata entries: a string "_Name" column and
					// the id column itself. For example, a display name "Client ID" lowercases to
					// "client id", the last "id" is at index 7, and trimming "Client " gives
					// "Client". That produces the alias "Client Name", and the id column becomes
					// "Client Id". A name not ending in "id", such as "Owner", gives "Owner Name"
					// and "Owner Id".
					if (isLookupField || isAccountFilterField || col.FieldId == ItemIDItemTypeFieldID)
					{
						if (col.FieldDisplayName.ToLower().EndsWith("id"))
						{
							col.FieldDisplayName = col.FieldDisplayName.Substring(0, col.FieldDisplayName.ToLower().LastIndexOf("id"))
								.Trim();
						}

						metaDatas.Add(new ExagoConfigEntityColumnMetadataModel()
						{
							ColumnName = col.FieldName + "_Name",
							ColumnType = "string",
							Filterable = "Default",
							ColumnAlias = col.FieldDisplayName + " Name",
							Visible = true,
							Sortable = true
						});

						col.FieldDisplayName = col.FieldDisplayName + " Id";
					}

					metaDatas.Add(new ExagoConfigEntityColumnMetadataModel()
					{
						ColumnName = col.FieldName,
						ColumnType = col.ExagoFieldType,
						Filterable = "Default",
						ColumnAlias = col.FieldDisplayName,
						Visible = true,
						Sortable = true
					});
				}

				// Sorting by name places each id column just before its "_Name" companion, because
				// a string sorts before any longer string it prefixes.
				obj.ColumnMetadata = metaDatas?.OrderBy(x => x.ColumnName).ToArray();
			}

			var parms = new List<ExagoConfigEntityParamModel>();
			// Object types flagged in this list add the posted-filter or date-filter parameters in
			// addition to the hard-coded names below.
			var exParamObjects = GetListOfExagoParameterizedObjects();

			if (dataObjectModel.DataObjectName == "POCompensation")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.AmendmentCompensationPlanId.GetEnumDescription()
				});
			}

			// Parameters are appended in a fixed order. POCompensation, for instance, ends up with
			// AmendmentCompensationPlanId, PostedFilterCriteriaId, FromDateOptionsId and
			// ToDateOptionsId.
			if (exParamObjects.Any(x => x.ObjectType == dataObjectModel.ObjectType && x.HasPostedFilter) ||
				dataObjectModel.DataObjectName == "POCompensation" ||
				dataObjectModel.DataObjectName == "AgedAR" ||
				dataObjectModel.DataObjectName == "AgedARWithTimekeeper")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.PostedFilterCriteriaId.GetEnumDescription()
				});
			}

			if (exParamObjects.Any(x => x.ObjectType == dataObjectModel.ObjectType && x.HasDateFilters) ||
				dataObjectModel.DataObjectName == "AccountsWithBalances" ||
				dataObjectModel.DataObjectName == "AgedAR" ||
				dataObjectModel.DataObjectName == "AgedARWithTimekeeper" ||
				dataObjectModel.DataObjectName == "Allocations" ||
				dataObjectModel.DataObjectName == "FeeAllocations" ||
				dataObjectModel.DataObjectName == "MatterDetails" ||
				dataObjectModel.DataObjectName == "OriginatingFeesBilled" ||
				dataObjectModel.DataObjectName == "POCompensation" ||
				dataObjectModel.DataObjectName == "RegisterTransactions" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Asset" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Equity" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_IncomeExpense" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Liability" ||
				dataObjectModel.DataObjectName == "RetainerAccounts" ||
				dataObjectModel.DataObjectName == "TrustAccounts" ||
				dataObjectModel.DataObjectName == "Profitability_Timekeeper" ||
				dataObjectModel.DataObjectName == "Profitability_PracticeArea" ||
				dataObjectModel.DataObjectName == "Profitability_Client")
			{
				// These balance and aging objects get only the to-date parameter. AgedAR, for
				// example, gets PostedFilterCriteriaId, ToDateOptionsId and then UseDueDates from
				// the block further down.
				if (dataObjectModel.DataObjectName != "AccountsWithBalances" &&
					dataObjectModel.DataObjectName != "AgedAR" &&
					dataObjectModel.DataObjectName != "RetainerAccounts" &&
					dataObjectModel.DataObjectName != "TrustAccounts" &&
					dataObjectModel.DataObjectName != "AgedARWithTimekeeper")
				{
					parms.Add(new ExagoConfigEntityParamModel()
					{
						Id = ExagoCustomParameters.FromDateOptionsId.GetEnumDescription()
					});
				}

				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.ToDateOptionsId.GetEnumDescription()
				});
			}

			if (dataObjectModel.DataObjectName == "RegisterTransactions" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Asset" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Equity" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_IncomeExpense" ||
				dataObjectModel.DataObjectName == "RegisterTransactions_Liability" ||
				dataObjectModel.DataObjectName == "AccountsWithBalances")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.BalanceAsOfDateId.GetEnumDescription()
				});
			}

			if (dataObjectModel.DataObjectName == "AgedAR" ||
				dataObjectModel.DataObjectName == "AgedARWithTimekeeper")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.UseDueDates.GetEnumDescription()
				});
			}

			if (dataObjectModel.DataObjectName == "WIP_AR_TrustReport")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.ActiveStatusOnlyId.GetEnumDescription()
				});
			}

			if (dataObjectModel.ObjectType > 0)
			{
				// The ItemId parameter is added when dataObjectFromDbs holds an object with the
				// same positive object type. Objects without a positive type get it only when
				// named "Originators".
				if (dataObjectFromDbs.Where(x => x.ObjectType > 0).ToList().FirstOrDefault(x => x.ObjectType == dataObjectModel.ObjectType) != null)
				{
					parms.Add(new ExagoConfigEntityParamModel() { Id = ExagoCustomParameters.ItemIdId.GetEnumDescription() });
				}
			}
			else if (dataObjectModel.DataObjectName == "Originators")
			{
				parms.Add(new ExagoConfigEntityParamModel()
				{
					Id = ExagoCustomParameters.ItemIdId.GetEnumDescription()
				});
			}

			obj.Param = parms.ToArray();

			return obj;
		}

		/// <summary>
		/// Each reader row becomes one ExagoJoinData. Rows with a cloneNumber above zero name a
		/// clone of baseDataObject, and the using block disposes the reader when reading ends.
		/// </summary>
		private ExagoJoinData[] GetExagoJoinsAndClonesData(MesaDAL dal)
		{
			List<ExagoJoinData> dataObjects = new List<ExagoJoinData>();
			using (var dr = dal.RunProcReader("cb_Exago_GetJoinFields", null))
			{
				while (dr.Read())
				{
					dataObjects.Add(new ExagoJoinData
					{
						ToObjectType = MesaUtilsBase.ParseInteger(dr["toObjectType"]),
						FromDataObjectName = MesaUtilsBase.ParseString(dr["fromDataObject"]),
						ToItemtype = MesaUtilsBase.ParseInteger(dr["toItemtype"]),
						FromColumnName = MesaUtilsBase.ParseString(dr["fromColumn"]),
						BaseDataObjectName = MesaUtilsBase.ParseString(dr["baseDataObject"]),
						FromDataObjectCloneNumber = MesaUtilsBase.ParseInteger(dr["cloneNumber"]),
						ToDataObjectName = MesaUtilsBase.ParseString(dr["toDataObject"]),
						ToColumnName = MesaUtilsBase.ParseString(dr["toColumn"])
					});
				}
			}
			return dataObjects.ToArray();
		}

		/// <summary>
		/// Clones are added only for base names whose entity is already in entitiesToSave. Base
		/// names with no matching DBName are skipped silently. The new entities carry an Id and
		/// ClonedFrom but no DBName or column metadata, and they take their category from the
		/// parent.
		/// </summary>
		private void ConfigureExagoDataObjectClones(ExagoJoinData[] joinCloneData, List<ExagoConfigEntityModel> entitiesToSave)
		{
			if (!MesaUtilsBase.CollectionIsNullOrEmpty(joinCloneData))
			{
				string[] baseDataObjects = joinCloneData.Where(x => x.FromDataObjectCloneNumber > 0).Select(x => x.BaseDataObjectName).Distinct().ToArray();
				if (!MesaUtilsBase.CollectionIsNullOrEmpty(baseDataObjects))
				{
					foreach (var baseDataObject in baseDataObjects)
					{
						if (entitiesToSave.Any(x => x.DBName == baseDataObject))
						{
							ExagoConfigEntityModel parent = entitiesToSave.FirstOrDefault(x => x.DBName == baseDataObject);
							// The parent's own description, if any, is put in front of this
							// default text.
							string defDesc = $"This is a clone of [{parent.EntityName}] data object to use for joins.";
							if (!string.IsNullOrEmpty(parent.ObjectDescription))
							{
								defDesc = $"{parent.ObjectDescription} {defDesc}";
							}

							// This array holds distinct clone object names, not numbers. Each name
							// becomes one added entity.
							string[] cloneNumbers = joinCloneData.Where(x => x.BaseDataObjectName == baseDataObject && x.FromDataObjectCloneNumber > 0).Select(x => x.FromDataObjectName).Distinct().ToArray();

							for (int i = 0; i < cloneNumbers.Length; i++)
							{
								string cloneToAdd = cloneNumbers[i];
								var clonedata = joinCloneData.Where(x => x.BaseDataObjectName == baseDataObject && x.FromDataObjectCloneNumber > 0 && x.FromDataObjectName == cloneToAdd).FirstOrDefault();
								// The first matching row supplies the clone number shown in the
								// text. A clone number of 1, for instance, reads "at least 2
								// lookups".
								string cloneDescr = $"{defDesc} Use this when a data object has at least {clonedata.FromDataObjectCloneNumber + 1 } lookups to [{parent.EntityName}].";
								entitiesToSave.Add(new ExagoConfigEntityModel
								{
									Id = cloneToAdd,
									EntityName = cloneToAdd,
									ClonedFrom = baseDataObject,
									InheritCategory = true,
									InheritDescription = false,
									ObjectDescription = cloneDescr
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a single-column, left outer, one-to-many join per qualifying row. Because
		/// &amp;&amp; binds tighter than ||, the first test passes when both ends match by DBName
		/// or when the target matches by Id. A join is still created only when the target is found
		/// by Id.
		/// </summary>
		private void ConfigureExagoJoins(ExagoJoinData[] joinCloneData, ExagoConfigModel configModel)
		{
			List<ExagoConfigJoinModel> joins = new List<ExagoConfigJoinModel>();

			if (!MesaUtilsBase.CollectionIsNullOrEmpty(joinCloneData) && !MesaUtilsBase.CollectionIsNullOrEmpty(configModel.Entities))
			{
				foreach (var joinData in joinCloneData)
				{
					if (configModel.Entities.Any(x => x.DBName == joinData.FromDataObjectName) &&
						((configModel.Entities != null) && configModel.Entities.Any(x => x.DBName == joinData.ToDataObjectName)) ||
						((configModel.Entities != null) && configModel.Entities.Any(x => x.Id == joinData.ToDataObjectName)))
					{
						// The source may be a normal entity, found by DBName, or a clone, found by
						// Id. A row can match both ways.
						var fromEntity = configModel.Entities.FirstOrDefault(x => x.DBName == joinData.FromDataObjectName);
						var fromCloneEntity = configModel.Entities.FirstOrDefault(x => x.Id == joinData.FromDataObjectName);
						var toEntity = configModel.Entities.FirstOrDefault(x => x.Id == joinData.ToDataObjectName);
						bool createJoin = false;
						if ((fromEntity != null) && (toEntity != null))
						{
							createJoin = true;
						}
						else if ((toEntity != null) && (fromCloneEntity != null) && configModel.Entities.Any(x => x.DBName == fromCloneEntity.ClonedFrom))
						{
							fromEntity = configModel.Entities.FirstOrDefault(x => x.DBName == fromCloneEntity.ClonedFrom);
							createJoin = true;
						}

						if (createJoin)
						{
							// The join keeps the row's own names, so a clone-sourced join refers
							// to the clone's name rather than the base entity's.
							joins.Add(new ExagoConfigJoinModel
							{
								Affinity = "Global",
								EntityFromName = joinData.FromDataObjectName,
								EntityToName = joinData.ToDataObjectName,
								EntityFromId = joinData.FromDataObjectName,
								EntityToId = joinData.ToDataObjectName,
								JoinType = "leftouter",
								RelationType = "1M",
								Weight = 0,
								JoinColumns = new ExagoConfigJoinColModel[]
								{
									new ExagoConfigJoinColModel
									{
										ColumnFromName = joinData.FromColumnName,
										ColumnToName = joinData.ToColumnName,
									}
								},
								JoinClause = new ExagoConfigJoinClauseModel[]
								{
									new ExagoConfigJoinClauseModel
									{
										LeftSide = joinData.FromColumnName,
										LeftSideType = "Column",
										Comparison = "EQ",
										RightSide = joinData.ToColumnName,
										RightSideType = "Column",
										Conjunction = "AND",
										Level = 0
									}
								}
							});

							// The target column's description is replaced with a note naming the
							// source entity and the target column alias. For example, source
							// "Matters" and alias "Client Id" give "Joined to [Matters].[Client
							// Id].". A later join to the same column overwrites it.
							var toMetaData = toEntity.ColumnMetadata?.FirstOrDefault(x => x.ColumnName == joinData.ToColumnName);
							var fromMetaData = fromEntity.ColumnMetadata?.FirstOrDefault(x => x.ColumnName == joinData.FromColumnName);
							if ((toMetaData != null) && (fromMetaData != null))
							{
								string cloneAppendedDescr = string.Empty;
								if (fromCloneEntity != null)
								{
									cloneAppendedDescr = $"Joined to [{fromCloneEntity.EntityName}].[{toMetaData.ColumnAlias}].";
								}
								else
								{
									cloneAppendedDescr = $"Joined to [{fromEntity.EntityName}].[{toMetaData.ColumnAlias}].";
								}

								// For item type 3549, and only when the target already has a
								// description, the source column's description is put in front of
								// the note.
								if ((joinData.ToItemtype == 3549) && !string.IsNullOrEmpty(toMetaData.ColumnDescription))
								{
									cloneAppendedDescr = $"{fromMetaData.ColumnDescription} {cloneAppendedDescr}";
								}

								toMetaData.ColumnDescription = cloneAppendedDescr;
							}
						}
					}
				}
			}

			// Joins is always replaced, ending up empty when there is no data or nothing matched.
			configModel.Joins = joins.ToArray();
		}

		/// <summary>
		/// Builds the filter from the arguments. The defaults give "WHERE accountNameItemtype IS
		/// NULL". With objectType 12 this becomes "WHERE accountNameItemtype IS NULL  AND
		/// objectType = 12". With includeIfHasAccountName true and no type, there is no WHERE
		/// clause at all.
		/// </summary>
		private static List<string> GetAccountIdFields(MesaDAL dal, int objectType = 0, bool includeIfHasAccountName = false)
		{
			var result = new List<string>();
			string SQL = "SELECT accountIdItemtype, objectType FROM dbo.fn_GetAccountIdFields()";
			if (!includeIfHasAccountName || objectType > 0)
			{
				SQL += " WHERE";
				if (!includeIfHasAccountName)
				{
					SQL += " accountNameItemtype IS NULL ";
					if (objectType > 0)
					{
						SQL += " AND";
					}
				}

				if (objectType > 0)
				{
					SQL = $"{SQL} objectType = {objectType}";
				}
			}

			using (var dr = dal.RunSqlQueryReader(SQL))
			{
				while (dr.Read())
				{
					int accountIdItemType = MesaUtilsBase.ParseInteger(dr["accountIdItemtype"]);
					var objType = MesaUtilsBase.ParseInteger(dr["objectType"]);

					// Rows with a non-positive item type or object type are dropped. The rest
					// become field ids in the same form as the column FieldId values compared
					// against them in InitFromExagoDataObjectModel.
					if ((accountIdItemType > 0) && (objType > 0))
					{
						result.Add(MesaUtilsBase.GetFieldId(objType, accountIdItemType));
					}
				}
			}



			return result;
		}

		#endregion

	}

	#endregion
}
