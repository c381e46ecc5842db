/*
 * Request handlers for object, layout, custom-action and user operations, each taking the
 * logged-in user, a request with positional parameters and a response passed by ref. Most handlers
 * first check the parameter count; if it is too low, they put a message in ErrorText and return.
 * Otherwise they parse the parameters and call a worker method of this partial class. Results go
 * back by calling InitRequestParams with a count, then SetRequestParam for each slot. Many
 * handlers pass exceptions to CustomExceptionHandler, while those without a try block let them
 * reach the caller. UsersGetUser and LookupGetObjects run stored procedures through the user's
 * data-access object and report failure as a returned message string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

using Mesa;
using Torlaro;
using MesaUtilities;
using ServerConfig = MesaUtilities.ServerConfig;
using System.Security.Cryptography.X509Certificates;
using System.Web.Mvc;

namespace Torlaro {
	public partial class TorlaroServerData {

		#region ObjectRelations

		/// <summary>
		/// Unrelates the object in parameter 0 from each object that MesaObjectGetRelatedList
		/// returns for the type filter in parameter 1.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectUnrelateFromType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			// Validation and the empty-id check below sit outside the try block, so their
			// exceptions reach the caller rather than CustomExceptionHandler.
			CBRequestBase.ValidateRequest(cbRequest, 3);

			Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			// 0 is passed to ParseInteger as the fallback value for the type filter.
			int objectTypeFilter = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
			if (Guid.Empty == mesaObjId) {
				throw new ArgumentException("Invalid Torlaro object id specified.", "mesaObjId");
			}

			try {
				LookupData objectList = null;
				// The list comes back through the ref argument and any failure as a message. A
				// non-empty ErrorText skips the loop, so nothing is unrelated and the message goes
				// to the client.
				cbResponse.ErrorText = MesaObjectGetRelatedList(loggedInUser, ref objectList, objectTypeFilter, mesaObjId);
				if (string.IsNullOrEmpty(cbResponse.ErrorText) && (objectList.Count > 0)) {
					Guid relatedObjId = Guid.Empty;
					for (int objCtr = 0; objCtr < objectList.Count; objCtr++) {
						// GuidAtPosition reports through its return value whether it produced a
						// Guid. Entries that fail or hold Guid.Empty are skipped rather than
						// passed to MesaObjectRelate.
						if (objectList.GuidAtPosition(objCtr, ref relatedObjId) && (Guid.Empty != relatedObjId)) {
							//Unrelate this object to the specified object type
							MesaObjectRelate(loggedInUser, mesaObjId, relatedObjId, false);
						}
					}
				}
			} catch (Exception exc) {
				// An exception from any unrelate call ends the loop, so objects after the failing
				// one keep their relation.
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		#endregion

		#region ObjectCreateSave

		/// <summary>update an existing object for a certain user</summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectSave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				// The as-cast yields null when parameter 0 is not a MesaObjectUpdateResults; then
				// nothing is saved, no error text is set and no result parameter is added.
				MesaObjectUpdateResults updateResults = cbRequest.GetRequestParam(0) as MesaObjectUpdateResults;
				if (null != updateResults) {
					//If successful, the specified MesaObjectUpdateResults will contain the id
					//of the new object. (For a new object, the id is Guid.Empty initially.)
					cbResponse.ErrorText = MesaObjectSave(loggedInUser, ref updateResults);

					// MesaObjectSave takes the results by ref and may replace them. They are
					// returned even when ErrorText holds a message, so clients must check
					// ErrorText before trusting them.
					if (null != updateResults) {
						//Include the new MesaObjectUpdateResults with the response
						cbResponse.InitRequestParams(1);
						cbResponse.SetRequestParam(0, updateResults);
					}
				}
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>
		/// Relates or unrelates two objects according to the boolean in parameter 2, where false
		/// unrelates as in Set_MesaObjectUnrelateFromType. Nothing from MesaObjectRelate is written
		/// to the response.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectRelate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 3) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid mesaObjectId1 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				Guid mesaObjectId2 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
				bool relate = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2));
				MesaObjectRelate(loggedInUser, mesaObjectId1, mesaObjectId2, relate);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>
		/// Sets an object's modification time from parameter 1; the worker's returned text is
		/// copied straight into ErrorText and no result parameters are added.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectSetModifiedTime(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 2) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid mesaObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				DateTime modTime = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(1));
				cbResponse.ErrorText = MesaObjectSetModifiedTime(loggedInUser, mesaObjectId, modTime);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>Set an object's active/inactive states</summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectSetInactive(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 2) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				// The parsed flag is passed unchanged to MesaObjectSetInactive, whose returned
				// text becomes ErrorText.
				bool inactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));
				cbResponse.ErrorText = MesaObjectSetInactive(loggedInUser, mesaObjId, inactive);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>Set an object's subtype</summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectSetSubType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 2) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				// With 0 as the fallback, a subtype that does not parse is passed to
				// MesaObjectSetSubType as 0 rather than rejected here.
				int subType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
				cbResponse.ErrorText = MesaObjectSetSubType(loggedInUser, mesaObjId, subType);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>
		/// Sets an object's creation time from parameter 1; like the setters above, it reports
		/// through ErrorText only.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_MesaObjectSetCreatedTime(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 2) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				DateTime createdTime = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(1));
				cbResponse.ErrorText = MesaObjectSetCreatedTime(loggedInUser, mesaObjId, createdTime);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>
		/// Applies an access level and an access list for one user on one object. There is no try
		/// block, so any exception, including a failed cast, reaches the caller.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_SetSecurityForUser(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 4) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
			// This direct unboxing cast throws InvalidCastException if parameter 2 is not a boxed
			// AccessLevel or a boxed value of its underlying type, for example a string.
			AccessLevel accessLevel = (AccessLevel)cbRequest.GetRequestParam(2);
			// Unlike the cast above, the as-cast yields null for a value that is not a DataTable,
			// and that null is passed on to SetSecurityForUser.
			DataTable accesslist = cbRequest.GetRequestParam(3) as DataTable;

			SetSecurityForUser(loggedInUser, userid, objectId, accessLevel, accesslist);
		}

		/// <summary>
		/// Same shape as Set_SetSecurityForUser, but the rights arrive as one DataSet in parameter
		/// 1; a value of another type becomes null before it is passed on.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_SetSecurityForUserByType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 2) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			DataSet ds = cbRequest.GetRequestParam(1) as DataSet;
			SetSecurityForUserByType(loggedInUser, userid, ds);
		}

		[RequestResponse("set")]
		internal void Set_SetDefaultValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 2) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid objectid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			DataSet dsObjects = cbRequest.GetRequestParam<DataSet>(RequestResponseParameters.RequestParms_Set_SetDefaultValues.DataSetObjects);

			SetDefaultValues(loggedInUser, objectid, dsObjects);
		}


		#endregion

		#region ExecuteCustomAction
		/// <summary>
		/// Runs a custom action and sends back the boolean from ExecuteCustomAction as the only
		/// response parameter. The object id is an integer here with 0 as fallback, unlike the Guid
		/// ids elsewhere in this class.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_ExecuteCustomAction(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 3) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid customActionId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			int customActionType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
			int objectId = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);
			bool canceled = ExecuteCustomAction(loggedInUser, customActionId, customActionType, objectId);

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, canceled);
		}

		/// <summary>
		/// This method adds a custom action to a list of actions that
		/// can potentially be executed for a given object. 
		/// The custom action type defines what a custom action "will" do. 
		/// </summary>
		[RequestResponse("set")]
		internal void Set_SetCustomActionInformation(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 1) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}
			// A value that is not a DataTable becomes null through the as-cast and is passed to
			// SetCustomActionInformation unchanged.
			DataTable newCustomActionDT = cbRequest.GetRequestParam(0) as DataTable;
			SetCustomActionInformation(loggedInUser, newCustomActionDT);
		}
		#endregion

		#region FloatActivities

		/// <summary>
		/// Returns the DataSet built by FloatActivities for the start and end dates in parameters 0
		/// and 1 as the single response parameter.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_FloatActivities(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 2) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			DateTime startDate = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(0));
			DateTime endDate = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(1));

			DataSet dsActivities = FloatActivities(loggedInUser, startDate, endDate);

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, dsActivities);
		}


		#endregion

		#region AddEditItems

		[RequestResponse("set")]
		internal void Set_AddField(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			// Nine parameters are required even though each value is read through a named index; a
			// shorter request gets the count error before any parsing.
			if (cbRequest.Count < 9) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			int pageid = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_AddField.PageId);
			string fieldname = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_AddField.FieldName);
			int xpos = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_AddField.XPos);
			int ypos = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_AddField.YPos);
			// ItemCtrlType.NullString is passed as the fallback value for the control type.
			ItemCtrlType controltype = cbRequest.GetRequestParamEnum<ItemCtrlType>(RequestResponseParameters.RequestParams_Set_AddField.ControlType, ItemCtrlType.NullString);
			string tabname = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_AddField.TabName);
			int tabid = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_AddField.TabId);
			bool ismulti = cbRequest.GetRequestParamBool(RequestResponseParameters.RequestParams_Set_AddField.IsMulti);
			bool issecret = cbRequest.GetRequestParamBool(RequestResponseParameters.RequestParams_Set_AddField.IsSecret);

			int layoutid = 0;
			// AddField reports the new layout id through the out argument; that id is the single
			// response parameter.
			AddField(loggedInUser, pageid, fieldname, xpos, ypos, controltype, tabname, tabid, ismulti, issecret, out layoutid);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, layoutid);
		}

		/// <summary>Delete a field, given the pageid and fieldid</summary>
		[RequestResponse("set")]
		internal void Set_DeleteField(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 2) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			// Both ids are unboxed directly, so a boxed long or a string in either position throws
			// InvalidCastException, and with no try block it reaches the caller.
			int pageid = (int)cbRequest.GetRequestParam(0);
			int layoutid = (int)cbRequest.GetRequestParam(1);
			DeleteField(loggedInUser, pageid, layoutid);
		}

		/// <summary>Add a field via ItemCtrl</summary>
		[RequestResponse("set")]
		internal void Set_AddObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 6) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			string tablename = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_AddObject.TableName);
			string fieldname = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_AddObject.FieldName);
			// tabId and pageId come from raw positions 2 and 3, while the other four values use
			// named indexes into the same parameter list.
			int tabId = (int)cbRequest.GetRequestParam(2);
			int pageId = (int)cbRequest.GetRequestParam(3);
			string tabName = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_AddObject.TabName);
			bool isMulti = cbRequest.GetRequestParamBool(RequestResponseParameters.RequestParams_Set_AddObject.IsMulti);
			// The item id returned by AddObject is sent back as the single response parameter.
			int itemId = AddObject(loggedInUser, tablename, fieldname, tabId, pageId, tabName, isMulti);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, itemId);
		}

		/// <summary>Delete a object via ItemCtrl</summary>
		[RequestResponse("set")]
		internal void Set_DeleteObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 1) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			// Same direct unboxing as in Set_DeleteField: parameter 0 must be a boxed int.
			int itemId = (int)cbRequest.GetRequestParam(0);
			DeleteObject(loggedInUser, itemId);
		}

		/// <summary>save changes to a field via ItemCtrl</summary>

		[RequestResponse("set")]
		internal void Set_SaveItemChanges(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			if (cbRequest.Count < 1) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			// The direct cast throws InvalidCastException for a value that is not a DataTable.
			// SaveItemChanges takes the table by ref, and whatever table it leaves there goes back
			// to the client.
			DataTable itemChanges = (DataTable)cbRequest.GetRequestParam(0);
			SaveItemChanges(loggedInUser, ref itemChanges);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, itemChanges);
		}

		#endregion

		#region Users

		/// <summary>Retrieve user settings a certain user setting</summary>
		[RequestResponse("get")]
		internal void Get_GetUserSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}
				// With 0 as fallback, any id that parses to 0 or below is rejected next; for
				// example, a value that does not parse becomes 0 and gets the invalid-id message.
				int settingId = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);
				if (settingId < 1) {
					cbResponse.ErrorText = "Invalid user setting id specified.";
					return;
				}

				DateTime lastModTime = DateTime.MinValue;
				// Settings are read for the logged-in user's own id, never for another user. The
				// out value is the last modification time, returned as parameter 1.
				string returnSettings = SecurityHelper.GetUserSettings(loggedInUser.mesaDAL, loggedInUser.UserId, settingId, out lastModTime);

				cbResponse.InitRequestParams(2);
				cbResponse.SetRequestParam(0, returnSettings);
				cbResponse.SetRequestParam(1, lastModTime);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>
		/// Returns the permissions text for the user in parameter 0. It is read as a user setting
		/// whose id is fixed in code rather than taken from the request.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetUserPermissions(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				int settingId = 10;
				Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				// Reading one's own permissions needs no right. Any other user id requires
				// ManageUsers for the caller; otherwise only an error message is returned.
				if ((userId != loggedInUser.UserId) && (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))) {
					cbResponse.ErrorText = "You do not have permission to view the permissions of other users.";
					return;
				}

				DateTime lastModTime = DateTime.MinValue;
				// lastModTime is fetched but not sent, so the response carries one parameter,
				// unlike Get_GetUserSettings.
				string returnPermissions = SecurityHelper.GetUserSettings(loggedInUser.mesaDAL, userId, settingId, out lastModTime);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, returnPermissions);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_VerifyUserPermission(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				// UserPermissions.AgentAdmin is passed as the fallback value, and the check is
				// made for the logged-in user only.
				UserPermissions userSetting = cbRequest.GetRequestParamEnum<UserPermissions>(RequestResponseParameters.RequestParms_Get_VerifyUserPermission.UserPermission, UserPermissions.AgentAdmin);
				bool verify = SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, userSetting);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, verify);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		#endregion

		#region ObjectOwnership

		[RequestResponse("get")]
		internal void Get_VerifyObjectOwnership(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				//NOTE: A "null" Guid is valid as a mesaObjId to verify.
				Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				// The boolean from VerifyObjectOwnership for the logged-in user is the single
				// response parameter.
				bool own = VerifyObjectOwnership(loggedInUser, mesaObjId);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, own);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		#endregion

		#region GetObjects

		[RequestResponse("get")]
		internal void Get_GetUserMembership(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 2) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				string search = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
				bool resultslimited = false;
				// The out flag from GetUserMembership goes into slot 0 and the table into slot 1,
				// so clients must read them in that order.
				DataTable dt = GetUserMembership(loggedInUser, userid, search, out resultslimited);

				cbResponse.InitRequestParams(2);
				cbResponse.SetRequestParam(0, resultslimited);
				cbResponse.SetRequestParam(1, dt);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_GetDefaultValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				// No count check: ObjectId and TabId are read from their named indexes even in a
				// short request.
				Guid objectId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParms_Get_GetDefaultValues.ObjectId);
				int tabId = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParms_Get_GetDefaultValues.TabId);
				bool secret = false;
				bool removeRequireCheckOnTabFields = true; // temporary override
				// Secret is read only when more than two parameters arrive. A two-parameter
				// request gives secret false and removeRequireCheckOnTabFields true; a
				// three-parameter one reads Secret and sets the flag to false.
				if (cbRequest.Count > 2) {
					secret = cbRequest.GetRequestParamBool(RequestResponseParameters.RequestParms_Get_GetDefaultValues.Secret);
					removeRequireCheckOnTabFields = false;
				}
				object search = GetDefaultValues(loggedInUser, objectId, tabId, secret, removeRequireCheckOnTabFields);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, search);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_GetFullObjectWithSecurity(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				// Parameter 0 is parsed as a Guid and passed to GetFullObjectWithSecurity, whose
				// DataSet is the single response parameter.
				Guid pageid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				DataSet obj = GetFullObjectWithSecurity(loggedInUser, pageid);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, obj);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_UsersGetGroups(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

				DataTable admin = UsersGetGroups(loggedInUser, userid);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, admin);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_GroupsGetUsers(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			try {
				if (cbRequest.Count < 1) {
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				// -1 is the fallback for a group id that does not parse, and it is passed to
				// GroupsGetUsers unchanged.
				int groupid = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);

				DataTable users = GroupsGetUsers(loggedInUser, groupid);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, users);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>Retrieve a user record, optionally including inactive users</summary>
		internal string UsersGetUser(LoggedInUser loggedInUser, Guid userid, bool findInactive, ref DataSet dsObjects) {
			// Returns an empty string on success or the exception message on failure, so callers
			// test the length of the result rather than catching exceptions.
			string errorText = string.Empty;
			try {
				// A null DataSet is replaced, so callers may pass null and still receive a filled
				// set through the ref argument.
				if (null == dsObjects) {
					dsObjects = new DataSet();
				}

				SqlParameter[] sqlParms = new SqlParameter[2];
				sqlParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
				sqlParms[1] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findInactive);
				// The procedure's result is loaded into a table named users inside dsObjects.
				loggedInUser.mesaDAL.RunProc("cb_Users_GetUser", sqlParms, ref dsObjects, "users");
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc);
				errorText = exc.Message;
			}
			return errorText;
		}

		[RequestResponse("get")]
		internal void Get_UsersGetUser(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
			// The count check sits outside the try block, so it runs before any parsing or
			// exception handling.
			if (cbRequest.Count < 2) {
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			try {
				Guid userid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
				bool findInactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));
				DataSet dsObjects = new DataSet("objects");
				cbResponse.ErrorText = UsersGetUser(loggedInUser, userid, findInactive, ref dsObjects);
				// The DataSet is sent only when UsersGetUser returned an empty message; on failure
				// the client gets the message and no data.
				if (cbResponse.ErrorText.Length == 0) {
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, dsObjects);
				}
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc, true);
			}
		}

		/// <summary>Retrieve one page of objects for a lookup, returning the row count and the lookup id</summary>
		internal string LookupGetObjects(LoggedInUser loggedInUser, ref Guid lookupId, int objecttype, int startrow, int pagesize, string search, bool ascending, bool lastrow, ref DataSet dsObjects, ref int rowcount) {
			// Fetches one page of objects of a type for the logged-in user through a procedure
			// with eight inputs and two outputs, returning an empty string or the exception
			// message.
			string errorText = string.Empty;
			try {
				if (null == dsObjects) {
					dsObjects = new DataSet();
				}

				SqlParameter[] sqlParms = new SqlParameter[10];
				sqlParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				// The incoming lookup id is sent as @lookup, and the @newlookup output replaces it
				// after the call, so a caller fetching the next page can pass back the id it
				// received.
				sqlParms[1] = MesaDAL.MakeInParam("@lookup", SqlDbType.UniqueIdentifier, 0, lookupId);
				sqlParms[2] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
				sqlParms[3] = MesaDAL.MakeInParam("@startrow", SqlDbType.Int, 0, startrow);
				sqlParms[4] = MesaDAL.MakeInParam("@pagesize", SqlDbType.Int, 0, pagesize);
				// The search text is declared as VarChar with size 100.
				sqlParms[5] = MesaDAL.MakeInParam("@search", SqlDbType.VarChar, 100, search);
				sqlParms[6] = MesaDAL.MakeInParam("@ascending", SqlDbType.Bit, 0, ascending);
				sqlParms[7] = MesaDAL.MakeInParam("@lastrow", SqlDbType.Bit, 0, lastrow);
				sqlParms[8] = MesaDAL.MakeOutParam("@rowcount", SqlDbType.Int, 0);
				sqlParms[9] = MesaDAL.MakeOutParam("@newlookup", SqlDbType.UniqueIdentifier, 0);
				loggedInUser.mesaDAL.RunProc("cb_Lookup_GetObjects", sqlParms, ref dsObjects, "objects");

				// The output values are read from the same parameter objects after RunProc. If
				// RunProc throws, rowcount and lookupId keep their incoming values.
				rowcount = MesaUtilsBase.ParseInteger(sqlParms[8].Value, 0);
				lookupId = MesaUtilsBase.ParseGuid(sqlParms[9].Value);
			} catch (Exception exc) {
				CustomExceptionHandler.HandleException(exc);
				// On failure the message is returned at once; errorText only ever holds the empty
				// success value.
				return exc.Message;
			}
			return errorText;
		}
		#endregion
	}
}
