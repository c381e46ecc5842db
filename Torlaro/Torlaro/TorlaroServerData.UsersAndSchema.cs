/*
 * Server-side request handlers for creating and deleting users, giving users contacts, reading
 * bulk items, relating objects, saving schema edits, setting activity reminders, and changing the
 * inactive flag or subtype on several objects at once. Each handler checks the request's parameter
 * count, reads its parameters by position, sometimes checks the caller's rights, and then calls a
 * stored procedure or a private helper. Failures are logged, and their messages are written to
 * cbResponse.ErrorText. Schema saving is the most involved path: each table in the incoming
 * DataSet goes through SaveSchemaChanges, which turns its rows into batched SQL, and the in-memory
 * schema is then updated and reinitialized.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web.Mvc;
using MesaUtilities;

namespace Torlaro
{
	#region SERVER CONFIGURATION

	public partial class TorlaroServerData : IDisposable
	{
		#region USERS

		/// <summary>
		/// Runs cb_Users_CreateNewUser and builds a Mesa.User from the first row of the last table
		/// returned. If the active-user count then exceeds the named-user maximum, the new user is
		/// marked inactive. Returns null when the rights check fails, when no rows come back, or
		/// when an exception is handled.
		/// </summary>
		private Mesa.User UsersCreateNew(LoggedInUser loggedInUser, System.Guid contactid, string username, string fullname, string otherKey, bool overrideSecurity)
		{
			Mesa.User user = null;

			try
			{
				// When overrideSecurity is true, the ManageUsers check is skipped entirely.
				if (overrideSecurity || Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
				{
					DataSet ds = null;
					int row = 0;
					SqlParameter[] parms = new SqlParameter[6];
					parms[0] = Mesa.MesaDAL.MakeInParam("@creatorid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
					parms[1] = Mesa.MesaDAL.MakeInParam("@contactid", SqlDbType.UniqueIdentifier, 0, contactid);
					parms[2] = Mesa.MesaDAL.MakeInParam("@username", SqlDbType.NVarChar, 255, username);
					parms[3] = Mesa.MesaDAL.MakeInParam("@fullname", SqlDbType.NVarChar, 255, fullname);
					parms[4] = Mesa.MesaDAL.MakeInParam("@otherkey", SqlDbType.NVarChar, 255, otherKey);
					// A new user always starts active; only the license check below can deactivate
					// it.
					parms[5] = Mesa.MesaDAL.MakeInParam("@inactive", SqlDbType.Bit, 0, false);

					// The procedure runs on the SystemLoggedInUser connection, while @creatorid
					// still records the calling user.
					this.SystemLoggedInUser.mesaDAL.RunProc("cb_Users_CreateNewUser", parms, ref ds);
					if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
					{
						// The procedure can return several result sets, and the user row is read
						// from the last one. For example, with three tables the row comes from
						// index 2.
						row = ds.Tables.Count - 1;
						user = new Mesa.User(ds.Tables[row].Rows[0]);
						//if we are over our maximum named users, forcably set the user to inactive.
						try
						{
							// The count is taken after the insert, so it includes the new user.
							// Because the test is strict, a total equal to the maximum is allowed:
							// a maximum of 10 with 11 users deactivates the new user, while 10
							// users does not.
							int currentUsers = this.GetCurrentActiveUsers();
							if (this.serverConfigurationConfig.GetMaximumNamedUser() < currentUsers)
							{
								// The user is cast to Mesa.Role to read the RoleId passed as the
								// object to deactivate.
								MesaObjectSetInactive(this.SystemLoggedInUser, ((Mesa.Role)user).RoleId, true);
							}
						}
						catch (Exception ex)
						{
							Mesa.CustomExceptionHandler.HandleException(ex); //log the error, but this error is non-interfering with the user creation.
						}
					}
				}
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex, true);
			}

			return user;
		}

		[RequestResponseAttribute("set")]
		internal void Set_UsersCreateNew(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				if (cbRequest.Count < 5)
				{
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
				{
					cbResponse.ErrorText = "You do not have permission to create users.";
					return;
				}

				Guid contactId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				string username = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
				string fullname = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
				string othkey = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
				bool overrideRights = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(4), false);

				Mesa.User user = UsersCreateNew(loggedInUser, 
					contactId,
					username,
					fullname,
					othkey,
					overrideRights);   // default value is false

				cbResponse.InitRequestParams(1);
				// A null user is still placed in the response with no ErrorText, so the client
				// must check for null to detect a failed creation.
				cbResponse.SetRequestParam(0, user);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex, true);
			}
		}
		/// <summary>
		/// Returns an empty string on success, and also when the caller lacks ManageUsers, in which
		/// case nothing is deleted. Otherwise it returns the exception message. The delete runs on
		/// the system connection.
		/// </summary>
		private string UsersDelete(LoggedInUser loggedInUser, Guid userid, bool bDeleteContact)
		{
			string outerr = string.Empty;
			try
			{
				if (Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
				{
					SqlParameter[] parms = new SqlParameter[2];
					parms[0] = Mesa.MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
					parms[1] = Mesa.MesaDAL.MakeInParam("@deletecontact", SqlDbType.Bit, 0, bDeleteContact);

					this.SystemLoggedInUser.mesaDAL.RunProc("cb_Users_DeleteUser", parms);
				}
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				outerr = ex.Message;
			}

			return outerr;
		}

		[RequestResponseAttribute("set")]
		internal void Set_UsersDelete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				if (cbRequest.Count != 2)
				{
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
				{
					cbResponse.ErrorText = "You do not have permission to delete users.";
					return;
				}

				Guid userid = (Guid)cbRequest.GetRequestParam(0);
				bool deletecontact = (bool)cbRequest.GetRequestParam(1);

				cbResponse.ErrorText = UsersDelete(loggedInUser, userid, deletecontact);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex, true);
			}
		}
		/// <summary>
		/// Loads users through UsersGetUser with an empty id and returns at once if that reports an
		/// error. For each row that has a contact id, it splits fullname into first, last and
		/// middle names and writes each part as a separate item on that contact. Rows without a
		/// contact id are skipped, and the results of the ItemAddUpdate calls are not checked.
		/// </summary>
		private string ParseAndUpdateUserContactNameItems()
		{
			string outerr = string.Empty;
			DataSet ds = new DataSet();
			outerr = this.UsersGetUser(this.SystemLoggedInUser, Guid.Empty, true, ref ds);
			if (!string.IsNullOrEmpty(outerr))
			{
				return outerr;
			}
			string firstname = string.Empty;
			string lastname = string.Empty;
			string middlename = string.Empty;
			Guid contactid;
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				contactid = MesaUtilsBase.ParseGuid(row["contactid"]);
				if (contactid != Guid.Empty)
				{
					MesaUtilsBase.ParseName(row["fullname"].ToString(), out firstname, out lastname, out middlename);
					this.ItemAddUpdate(this.SystemLoggedInUser, 4, 1078, firstname, contactid);
					this.ItemAddUpdate(this.SystemLoggedInUser, 4, 1499, lastname, contactid);
					this.ItemAddUpdate(this.SystemLoggedInUser, 4, 1079, middlename, contactid);
				}
			}
			return outerr;
		}

		private string UsersCreateContacts()
		{
			string outerr = string.Empty;
			try
			{
				SqlParameter[] parms = new SqlParameter[1];
				parms[0] = Mesa.MesaDAL.MakeOutParam("@performed", SqlDbType.Bit, 0);
				this.SystemLoggedInUser.mesaDAL.RunProc("cb_Users_CreateContacts", parms);
				if ((bool)(parms[0].Value))
				{
					//all logins should have contacts now, we need to fill the contacts name items with the contact name.  Creating all those
					//bulk records after creating the contacts is faster than trying to do it through the createcontacts stored procedure.
					ParseAndUpdateUserContactNameItems();
				}
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				outerr = ex.Message;
			}
			return outerr;
		}

		[RequestResponseAttribute("set")]
		internal void Set_UsersCreateContacts(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				if (cbRequest.Count != 0)
				{
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				cbResponse.ErrorText = this.UsersCreateContacts();
				if (cbResponse.ErrorText.Length == 0)
				{
					cbResponse.InitRequestParams(0);
				}
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex, true);
			}
		}
		#endregion USERS

		#region MESAOBJECTS

		[RequestResponseAttribute("set")]
		internal void Get_AppendBulkObjectItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			Guid objectid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string delimitedparms = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			int objectType = Convert.ToInt32(cbRequest.GetRequestParam(2));

			if (delimitedparms.Length == 0)
			{
				return;
			}

			SqlParameter[] parms = new SqlParameter[2];
			parms[0] = Mesa.MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectid);
			parms[1] = Mesa.MesaDAL.MakeInParam("@delimitedparms", SqlDbType.VarChar, 8000, delimitedparms);

			DataSet ds = new DataSet();
			try
			{
				loggedInUser.mesaDAL.RunProc("cb_ItemsBulk_GetItemsForRelatedObjects3", parms, ref ds, "ItemsBulk");
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				// Even after a failure, the DataSet, which may be empty, is still placed in the
				// response next to the error text.
				cbResponse.ErrorText = ex.Message;
			}

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, ds);
		}
		#endregion MESAOBJECTS

		#region MESADAL

		[RequestResponseAttribute("set")]
		internal void Set_MesaObjectRelateManyToMany(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			string objectIdsCSV = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			string contactIdsCSV = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			int relationshipType = Convert.ToInt32(cbRequest.GetRequestParam(2));

			cbResponse.ErrorText = MesaObjectRelateManyToMany(loggedInUser, objectIdsCSV, contactIdsCSV, relationshipType);
		}
		#endregion MESADAL

		#region SCHEMA

		[RequestResponseAttribute("set")]
		internal void Set_MesaSchemaSaveSchemaChanges(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ModifySchema))
			{
				cbResponse.ErrorText = "Insufficent rights to update the schema.";
				return;
			}

			DataSet dsObjsAndFields = cbRequest.GetRequestParam(0) as DataSet;

			try
			{

				if ((dsObjsAndFields != null) && (dsObjsAndFields.Tables.Count > 0))
				{
					DataTable schemaChanges = null;

					// SAVE CHANGES TO EACH TABLE
					for (int i = 0; i < dsObjsAndFields.Tables.Count; i++)
					{
						schemaChanges = dsObjsAndFields.Tables[i];
						// SaveSchemaChanges removes columns from this same DataTable, so
						// ApplySchemaChanges and the returned DataSet both see the table without
						// them.
						if (this.SaveSchemaChanges(loggedInUser, ref schemaChanges))
						{
							Mesa.MesaSchema.Instance.ApplySchemaChanges(schemaChanges, false);
						}
					}

					// Initialize runs once, after every table has been saved and applied.
					Mesa.MesaSchema.Instance.Initialize();
				}

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, dsObjsAndFields);
			}
			catch (Exception e)
			{
				Mesa.CustomExceptionHandler.HandleException(e);
				cbResponse.ErrorText = e.Message;
			}
		}

		/// <summary>
		/// Classifies the table by its lowercased name, then handles each row. Naming rows go to
		/// AutoNamingSetText. Added or deleted object and field rows go to their own helpers. Every
		/// other row becomes SQL: an update-or-insert for added rows, an update for the rest, and a
		/// soft delete for deleted rows. Statements are run in batches, a data-object model list is
		/// saved, and orphaned subtypes are cleared. Returns true whenever it does not throw.
		/// </summary>
		private bool SaveSchemaChanges(LoggedInUser loggedInUser, ref DataTable schemaChanges)
		{
			string sTableName = schemaChanges.TableName;
			string sLowerTableName = sTableName.ToLower();
			string idColumnName = Mesa.MesaSchema.GetIdColumnName(sTableName);
			string workTable = Mesa.MesaSchema.GetTableName(sTableName);
			bool isObjectTable = sLowerTableName == "sysobjects";
			bool isFieldTable = sLowerTableName == "sysitems";
			bool isNamingTable = sLowerTableName == "sysnaming";
			bool isMaskTable = sLowerTableName == "sysmasks";
			string objectName = "";
			int objectType = 0;
			int Itemtype = 0;

			// The table is processed if it is sysnaming, or if it has a work table and is
			// syssubtypes, sysitems or contains its id column. A table with an empty work table
			// name is skipped, but true is still returned.
			if ((sLowerTableName == "sysnaming") || ((workTable.Length > 0) && ((sLowerTableName == "syssubtypes") || (sLowerTableName == "sysitems") || (schemaChanges.Columns.Contains(idColumnName)))))
			{
				if (isObjectTable)
				{
					// The rights columns are dropped before any SQL is built, so they are never
					// written by the generic statements below.
					if (schemaChanges.Columns.Contains("createrights"))
					{
						schemaChanges.Columns.Remove("createrights");
					}
					if (schemaChanges.Columns.Contains("deleterights"))
					{
						schemaChanges.Columns.Remove("deleterights");
					}
					if (schemaChanges.Columns.Contains("editrights"))
					{
						schemaChanges.Columns.Remove("editrights");
					}
					if (schemaChanges.Columns.Contains("relaterights"))
					{
						schemaChanges.Columns.Remove("relaterights");
					}
					if (schemaChanges.Columns.Contains("viewrights"))
					{
						schemaChanges.Columns.Remove("viewrights");
					}
				}

				if (isFieldTable)
				{
					// formulaid is dropped for the same reason, so sysitems statements never write
					// it.
					if (schemaChanges.Columns.Contains("formulaid"))
					{
						schemaChanges.Columns.Remove("formulaid");
					}
				}

				DataRow dr = null;
				object id = null;
				string whereClause = string.Empty;
				string sqlInsert = string.Empty;
				string sqlUpdate = string.Empty;
				string sColumn = string.Empty;
				StringBuilder sbSQLInsertCols = new StringBuilder();
				int colNameIndex = 0;
				StringBuilder sbSQLInsertVals = new StringBuilder();
				StringBuilder sbSQLUpdate = new StringBuilder();

				// ADD OR UPDATE THE NEW OBJECT IN THE DB
				for (int r = 0; r < schemaChanges.Rows.Count; r++)
				{
					dr = schemaChanges.Rows[r];

					if (isNamingTable)
					{
						// Naming rows produce no SQL, whatever their row state.
						AutoNamingSetText(loggedInUser, dr);
					}
					else
					{
						if (isObjectTable)
						{
							// Added and deleted object rows skip SQL generation. Only rows in any
							// other state fall through and become an UPDATE.
							if (dr.RowState == DataRowState.Added)
							{
								AddObject(loggedInUser, dr);
								continue;
							}
							if (dr.RowState == DataRowState.Deleted)
							{
								DeleteObject(loggedInUser, dr);
								continue;
							}
						}

						if (isFieldTable)
						{
							if (dr.RowState == DataRowState.Added)
							{
								AddField(loggedInUser, dr);
								continue;
							}
							if (dr.RowState == DataRowState.Deleted)
							{
								DeleteField(loggedInUser, dr);
								continue;
							}
							// A sysitems row that was neither added nor deleted goes to
							// AddRequiredFieldToDataView and then also gets the generic UPDATE
							// below.
							AddRequiredFieldToDataView(loggedInUser, dr);
						}

						// Only the per-row builders are cleared here. sbSQLUpdate keeps growing
						// across rows until it is flushed.
						sbSQLInsertCols.Length = 0;
						sbSQLInsertVals.Length = 0;
						sqlInsert = string.Empty;

						if (dr.RowState == DataRowState.Added)
						{
							for (colNameIndex = 0; colNameIndex < schemaChanges.Columns.Count; colNameIndex++)
							{
								sColumn = schemaChanges.Columns[colNameIndex].ColumnName;
								// the primary key (the ID fields will be Auto Incremented so they don't belong in the insert statement)
								if (!isMaskTable || (sColumn != idColumnName))
								{
									if (sbSQLInsertCols.Length > 0)
									{
										sbSQLInsertCols.Append(", ");
									}
									// Column names are bracketed, with ] doubled. Values become
									// N'...' literals with quotes doubled, so O'Brien becomes
									// N'O''Brien'. DBNull and empty strings are written as NULL.
									sbSQLInsertCols.AppendFormat("[{0}]", schemaChanges.Columns[colNameIndex].ColumnName.Replace("]", "]]"));

									if (sbSQLInsertVals.Length > 0)
									{
										sbSQLInsertVals.Append(", ");
									}
									if ((dr[colNameIndex] != DBNull.Value) && (dr[colNameIndex].ToString().Length > 0))
									{
										sbSQLInsertVals.AppendFormat("N'{0}'", dr[colNameIndex].ToString().Replace("'", "''"));
									}
									else
									{
										sbSQLInsertVals.Append("NULL");
									}
								}
							}

							if ((sbSQLInsertCols.Length > 0) && (sbSQLInsertVals.Length > 0))
							{
								// For example, columns a and b with values x and DBNull give:
								// INSERT INTO T ( [a], [b], [modified] ) VALUES ( N'x', NULL,
								// GETUTCDATE() ).
								sqlInsert = String.Format("INSERT INTO {0} ( {1}, [modified] ) VALUES ( {2}, GETUTCDATE() ) ", workTable, sbSQLInsertCols.ToString(), sbSQLInsertVals.ToString());
							}
						}

						// Subtype rows are keyed by objecttype and subtype, item rows by
						// objecttype and type, and all other tables by their id column. Deleted
						// rows must read the Original version, because reading current values of a
						// deleted DataRow throws.
						if (sLowerTableName == "syssubtypes")
						{
							if (dr.RowState == DataRowState.Deleted)
							{
								whereClause = string.Format(" WHERE objecttype = {0} AND subtype = {1} ", MesaUtilsBase.ParseInteger(dr["objecttype", DataRowVersion.Original], 0), MesaUtilsBase.ParseInteger(dr["subtype", DataRowVersion.Original], 0));
							}
							else
							{
								whereClause = string.Format(" WHERE objecttype = {0} AND subtype = {1} ", MesaUtilsBase.ParseInteger(dr["objecttype"], 0), MesaUtilsBase.ParseInteger(dr["subtype"], 0));
								// objectType, and Itemtype below, keep the values from the last
								// non-deleted row processed; the data-object models use them
								// later.
								objectType = MesaUtilsBase.ParseInteger(dr["objecttype"], 0);
							}
						}
						else if (sLowerTableName == "sysitems")
						{
							if (dr.RowState == DataRowState.Deleted)
							{
								whereClause = string.Format(" WHERE objecttype = {0} AND type = {1} ", MesaUtilsBase.ParseInteger(dr["objecttype", DataRowVersion.Original], 0), MesaUtilsBase.ParseInteger(dr["type", DataRowVersion.Original], 0));
							}
							else
							{
								whereClause = string.Format(" WHERE objecttype = {0} AND type = {1} ", MesaUtilsBase.ParseInteger(dr["objecttype"], 0), MesaUtilsBase.ParseInteger(dr["type"], 0));
								objectType = MesaUtilsBase.ParseInteger(dr["objecttype"], 0);
								Itemtype = MesaUtilsBase.ParseInteger(dr["type"], 0);
							}
						}
						else
						{
							if (dr.RowState == DataRowState.Deleted)
							{
								id = dr[idColumnName, DataRowVersion.Original];
							}
							else
							{
								id = dr[idColumnName];
							}
							// A null id gives a clause that matches no row. The update then
							// affects nothing, and for an added row the existence test fails, so
							// the insert runs.
							if (id == DBNull.Value)
							{
								whereClause = string.Format(" WHERE 1 = 2 ", idColumnName, id);
							}
							else
							{
								whereClause = string.Format(" WHERE [{0}] = '{1}' ", idColumnName, id.ToString().Replace("'", "''"));
								// objectType becomes the id parsed as an integer, or 0 if the id
								// is not numeric.
								objectType = MesaUtilsBase.ParseInteger(id, 0);
							}
						}

						if (whereClause.Length > 0)
						{
							if (dr.RowState == DataRowState.Deleted)
							{
								// A deleted row is soft-deleted: deleted is set to 1 and modified
								// is stamped, and nothing is physically removed.
								sbSQLUpdate.AppendFormat("UPDATE {0} SET [deleted] = 1, [modified] = GETUTCDATE() {1}", workTable, whereClause);
							}
							else
							{
								// The value builder is reused for the SET list, because the insert
								// text is already held in sqlInsert.
								sbSQLInsertVals.Length = 0;
								for (colNameIndex = 0; colNameIndex < schemaChanges.Columns.Count; colNameIndex++)
								{
									sColumn = schemaChanges.Columns[colNameIndex].ColumnName;
									// the primary key (the ID fields will be Auto Incremented so they don't belong in the update statement)
									if (!isMaskTable || (sColumn != idColumnName))
									{
										if (sbSQLInsertVals.Length > 0)
										{
											sbSQLInsertVals.Append(", ");
										}
										sbSQLInsertVals.AppendFormat("[{0}] = ", sColumn.Replace("]", "]]"));
										if ((dr[colNameIndex] != DBNull.Value) && (dr[colNameIndex].ToString().Length > 0))
										{
											sbSQLInsertVals.AppendFormat("N'{0}'", dr[colNameIndex].ToString().Replace("'", "''"));
											if (sColumn.ToLower() == "name")
											{
												// objectName keeps the last non-empty name column
												// seen and is used for the object model.
												objectName = dr[colNameIndex]?.ToString() ?? "";
											}
										}
										else
										{
											sbSQLInsertVals.Append("NULL");
										}
									}
								}
								if (sbSQLInsertVals.Length > 0)
								{
									// Object table updates leave modified and deleted untouched.
									// Other tables stamp modified and set deleted to NULL, which
									// makes a soft-deleted row live again.
									if (isObjectTable)
									{
										sqlUpdate = string.Format("UPDATE {0} SET {1} {2}", workTable, sbSQLInsertVals.ToString(), whereClause);
									}
									else
									{
										sqlUpdate = string.Format("UPDATE {0} SET {1}, [modified] = GETUTCDATE(), [deleted] = NULL {2}", workTable, sbSQLInsertVals.ToString(), whereClause);
									}

									if (sqlInsert.Length > 0)
									{
										// An added row becomes IF EXISTS, then update, else
										// insert, so re-adding an existing key updates it instead
										// of duplicating it.
										sbSQLUpdate.AppendFormat("IF (EXISTS (SELECT * FROM {0} {1})) BEGIN {2} END ELSE BEGIN {3} END ", workTable, whereClause, sqlUpdate, sqlInsert);
									}
									else
									{
										sbSQLUpdate.Append(sqlUpdate);
									}
								}
							}
						}

						// WE PROBABLY WON'T GO OVER 6K CHARACTERS BUT IF WE DO, WHY WOULD WE NOT JUST TRY???
						if (sbSQLUpdate.Length >= 6800)
						{
							// The length is checked after each row, so a batch can go past 6800 by
							// one row's statement. For example, 6500 characters plus a
							// 400-character statement gives 6900, which is sent. These batches run
							// on this.mesaDAL, not on the caller's connection.
							this.mesaDAL.RunWork(sbSQLUpdate.ToString());
							sbSQLUpdate.Length = 0;
						}
						// The newline separates statements; it is added after a flush, so a new
						// batch starts with a newline.
						sbSQLUpdate.Append(Environment.NewLine);
					}
				}

				if (sbSQLUpdate.Length > 0)
				{
					// Any statements left after the loop are sent in one final batch.
					this.mesaDAL.RunWork(sbSQLUpdate.ToString());
				}

				// The object table adds one model with the last name and type. The field table
				// adds one model with one field. For objectType 12 and Itemtype 5, the field id is
				// 12:5 and the field name is f_12_5. Other tables pass an empty list, and the save
				// call still runs.
				MesaUtilities.ExagoDataObjectModel[] dataObjectList = new MesaUtilities.ExagoDataObjectModel[] { };
				if (isObjectTable)
				{
					dataObjectList = dataObjectList.Concat(new ExagoDataObjectModel[] { new ExagoDataObjectModel() { DataObjectName = objectName, IncludedInExago = true, ObjectType = objectType, Columns = new List<MesaUtilities.ExagoDataObjectFieldModel>() } }).ToArray();
				}

				if (isFieldTable)
				{
					dataObjectList = dataObjectList.Concat(new ExagoDataObjectModel[] { new ExagoDataObjectModel() { DataObjectName = "", IncludedInExago = true, ObjectType = objectType, Columns = new List<MesaUtilities.ExagoDataObjectFieldModel>() { new ExagoDataObjectFieldModel() { FieldId = String.Format("{0}:{1}", objectType, Itemtype), FieldName = String.Format("f_{0}_{1}", objectType, Itemtype), IncludedInExago = true, IsReadonly = false } } } }).ToArray();
				}

				SaveExagoConfiguration(loggedInUser, dataObjectList);

				if (sLowerTableName == "syssubtypes")
				{
					// After a subtype save, objects whose subtype no longer exists or is
					// soft-deleted get subtype NULL. A subtype of 0 is left unchanged.
					string orphanedSubtypesSql = "UPDATE Objects SET subtype = NULL WHERE subtype IS NOT NULL AND subtype <> 0 AND ( NOT EXISTS ( SELECT MS.subtype  FROM MesaSysSubTypes MS WHERE MS.objecttype = Objects.type AND MS.subtype = Objects.subtype) OR EXISTS ( SELECT MS.subtype  FROM MesaSysSubTypes MS WHERE MS.objecttype = Objects.type AND MS.subtype = Objects.subtype AND MS.deleted = 1) )";
					this.mesaDAL.RunWork(orphanedSubtypesSql);
				}
			}

			return true;
		}

		#endregion SCHEMA

		#region SERVICE

		#region WORKBOOKS_SET

		[RequestResponseAttribute("set")]
		internal void Set_MesaObjectSetMultipleRelationships(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			Guid parentObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string relationstring = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			if (parentObjectId == Guid.Empty)
			{
				cbResponse.ErrorText = "Invalid parent object provided.";
			}
			else if (relationstring.Length == 0)
			{
				cbResponse.ErrorText = "Invalid relation string provided.";
			}
			if (cbResponse.ErrorText.Length > 0)
			{
				return;
			}

			try
			{
				SqlParameter[] parms = new SqlParameter[2];
				parms[0] = Mesa.MesaDAL.MakeInParam("@parentobject", SqlDbType.UniqueIdentifier, 0, parentObjectId);
				parms[1] = Mesa.MesaDAL.MakeInParam("@relationstring", SqlDbType.VarChar, 8000, relationstring);
				loggedInUser.mesaDAL.RunProc("cb_ObjectRelationships_SetManyRelationships", parms);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}
		#endregion WORKBOOKS

		#region ACTIVITIES_SET

		[RequestResponseAttribute("set")]
		internal void Set_ActvitiesRemindersInsertUpdate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			string objectids = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
			object nextreminder = cbRequest.GetRequestParam(2);

			if (objectids.Length < 36)
			{
				cbResponse.ErrorText = "Invalid object IDs provided";
			}
			else if ((nextreminder is System.DateTime) && ((DateTime)nextreminder < SqlMinimumDate))
			{
				cbResponse.ErrorText = String.Format("The reminder date must be from {0} or later", SqlMinimumDate.ToShortDateString());
			}
			else
			{
				if (!(nextreminder is System.DateTime) || (nextreminder == null))
				{
					nextreminder = DBNull.Value;
				}
			}

			if (cbResponse.ErrorText.Length > 0)
			{
				return;
			}

			try
			{
				SqlParameter[] parms = new SqlParameter[3];
				parms[0] = Mesa.MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectids);
				parms[1] = Mesa.MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
				parms[2] = Mesa.MesaDAL.MakeInParam("@nextreminder", SqlDbType.DateTime, 0, nextreminder);
				loggedInUser.mesaDAL.RunProc("cb_ActivityReminders_InsertUpdateMultipleReminders", parms);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}

		[RequestResponseAttribute("set")]
		internal void Set_ActivityRemindersSetInactive(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			string objectids = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
			bool inactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2));

			if (objectids.Length < 36)
			{
				cbResponse.ErrorText = "Invalid object IDs provided";
				return;
			}

			try
			{
				SqlParameter[] parms = new SqlParameter[3];
				parms[0] = Mesa.MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectids);
				parms[1] = Mesa.MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
				parms[2] = Mesa.MesaDAL.MakeInParam("@inactive", SqlDbType.Bit, 0, inactive);
				loggedInUser.mesaDAL.RunProc("cb_ActivityReminders_SetMultipleInactive", parms);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}
		#endregion ACTIVITIES

		#endregion SERVICE


		#region CONFIG_MESAOBJECTS

		[RequestResponseAttribute("set")]
		internal void Set_MesaObjectSetMultipleInactive(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			string objectIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			bool inactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));

			try
			{
				SqlParameter[] parms = new SqlParameter[2];
				parms[0] = Mesa.MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectIds);
				parms[1] = Mesa.MesaDAL.MakeInParam("@inactive", SqlDbType.Bit, 0, inactive);
				loggedInUser.mesaDAL.RunProc("cb_Objects_SetMultipleInactive", parms);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}

		[RequestResponseAttribute("set")]
		internal void Set_MesaObjectSetSubTypeMultiple(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2) { cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return; }

			string objectIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			int newsubtype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);

			//If the subtype is less than 0, it means that they didn't provide a subtype vnum.  There was an error or something 
			//resulting in setting the subtype id to -1
			if (newsubtype < 0)
			{
				cbResponse.ErrorText = "Invalid subtype specified.  Unable to set the subtype.";
				return;
			}

			try
			{
				SqlParameter[] parms = new SqlParameter[2];
				parms[0] = Mesa.MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectIds);
				// A positive subtype is sent as given, while 0, including any value ParseInteger
				// could not parse, is sent as DBNull. For example, "7" sends 7, and "abc" sends
				// NULL.
				if (newsubtype > 0)
				{
					parms[1] = Mesa.MesaDAL.MakeInParam("@newsubtype", SqlDbType.Int, 0, newsubtype);
				}
				else
				{
					parms[1] = Mesa.MesaDAL.MakeInParam("@newsubtype", SqlDbType.Int, 0, DBNull.Value);
				}
				loggedInUser.mesaDAL.RunProc("cb_Objects_SetSubTypeMultiple", parms);
			}
			catch (Exception ex)
			{
				Mesa.CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}

		#endregion CONFIG_MESAOBJECTS
	}
	#endregion SERVER CONFIGURATION
}
