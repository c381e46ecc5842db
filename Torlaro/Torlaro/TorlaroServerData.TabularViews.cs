using System;
using System.Data;
using System.Data.SqlClient;
using Mesa;
using MesaUtilities;
using CBRequestResponse;

namespace Torlaro
{
	/// <summary>
	/// Holds the server side data and code (both CB specific and app generic processing)
	/// </summary>
	public partial class TorlaroServerData	: IDisposable
	{
		#region declarations

        private static volatile MesaFileWorker _mesaFileWorker = null;
        private static object _mesafilelock = new object();
        private static object syncRoot = new object();

        #endregion

		/// <summary>
		/// CB specific  SET
		/// Updates a tabular view and returns its id.
		/// </summary>
		/// <param name="loggedInUser">All server functions receive this instance of the server side LoggedInUser class, which describes the current user.</param>
		/// <param name="cbRequest">the cbRequest object from the client</param>
		/// <param name="cbResponse">return value. ErrorString is null if the function succeeds</param>
		[RequestResponseAttribute("set")]
		internal void Set_TabularViewUpdate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// The handler reads request slots 0 through 16, so fewer than 17 would index past the
			// request; the check returns early with an error and no response parameters.
			if (cbRequest.Count < 17)
			{
				cbResponse.ErrorText = "Invalid number of request parameters.";
				return;
			}

			// Slot order on the wire is not the declaration order here: slot 1 is the group order
			// and slot 2 the column definition, and slot 9 is read before slot 8. Keep these
			// indexes matched to what the client sends.
			int tabularview = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
			int columndefinition = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
			int groupOrder = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
			string viewName = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			string viewCriteria = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(4));
			// Unparsable or missing integers fall back to -1 and the explicit-default booleans to
			// false.
			bool isPublic = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(5), false);
			string layout = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(6));
			string displayName = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(7));
			int iColumnWidth = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(9), -1);
			string searchCriteria = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(8));
			// These four flags use the overload with no explicit default.
			bool duplicateBlock = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(10));
			bool modifyViewCriteria = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(11));
			bool modifyColumnName = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(12));
			bool modifyColumnOrder = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(13));
			int columnNameIndex = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(14), -1);
			string columnName = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(15));
			int flag = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(16), -1);

			try
			{

				// The view id is passed by ref so a new or changed id comes back in tabularview
				// and is returned to the client as response slot 0.
				cbResponse.ErrorText = TabularViewUpdate(loggedInUser, ref tabularview,
					columndefinition, groupOrder, viewName, viewCriteria, isPublic,
					layout, displayName, iColumnWidth, searchCriteria, duplicateBlock,
					modifyViewCriteria, modifyColumnName, modifyColumnOrder, columnNameIndex, columnName, flag);
					
				// An empty error text means success; only then is a response parameter allocated.
				if (cbResponse.ErrorText.Length == 0)
				{
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, tabularview);
				} 

			
			}
			catch(Exception e)
			{
				// Exceptions are handled here without setting ErrorText, so the client sees no
				// error text for them.
				CustomExceptionHandler.HandleException(e, true);
			}
		}
		/// <summary>
		/// Deletes the view for the current user through cb_TabularView_Delete. Returns an empty
		/// string on success or the exception message on failure, so callers test Length rather
		/// than null.
		/// </summary>
		private string TabularViewDelete(LoggedInUser loggedInUser, int tabularview)
		{
			String retVal = String.Empty;


			try
			{
				//configure MesaDAL SQL parameters, run the stored procedure, send results 
				SqlParameter[] parms = new SqlParameter[2];

				//	userid SqlParameter
				parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				//	tabularview SqlParameter
				parms[1] = MesaDAL.MakeInParam("@tabularview", SqlDbType.Int, 0, tabularview);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_Delete", parms);

			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				retVal = ex.Message;
			}

			return retVal;
		}

		/// <summary>
		/// CB Specific DELETE.
		/// </summary>
		/// <param name="loggedInUser">All server functions receive this instance of the LoggedInUser class, which describes the current user.</param>
		/// <param name="cbRequest">the cbRequest object from the client</param>
		/// <param name="cbResponse">return value. ErrorString is null if the function succeeds</param>
		[RequestResponseAttribute("set")]
		internal void Set_TabularViewDelete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Only slot 0, the view id, is read; an unparsable id becomes -1 and is still sent to
			// the procedure.
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = "Invalid number of request parameters.";
				return;
			}

			int tabularview = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);

			try
			{
				// delete the tabularview
				cbResponse.ErrorText = TabularViewDelete(loggedInUser, tabularview);
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException(e, true);
			}
		}
		/// <summary>
		/// Fills dsTabularView with a table named "TabularView". Returns an empty string on success
		/// or the exception message; the data set may be partly filled on failure.
		/// </summary>
		private string GetTabularViews(LoggedInUser loggedInUser, int objecttype, int viewtype, bool bPublic, bool bAll, ref System.Data.DataSet dsTabularView)
		{
			String retVal = String.Empty;

			try
			{
				//configure MesaDAL SQL parameters, run the stored procedure, send results 
				SqlParameter[] parms = new SqlParameter[5];

				//	userid SqlParameter
				parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				//	objecttype SqlParameter
				parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
				//	viewtype SqlParameter
				parms[2] = MesaDAL.MakeInParam("@viewtype", SqlDbType.Int, 0, viewtype);
				//	public SqlParameter
				parms[3] = MesaDAL.MakeInParam("@public", SqlDbType.Bit, 0, bPublic);
				//	all SqlParameter
				parms[4] = MesaDAL.MakeInParam("@all", SqlDbType.Bit, 0, bAll);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_Get", parms, ref dsTabularView, "TabularView");

			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				retVal = ex.Message;
			}

			return retVal;
		}

		/// <summary>
		/// SYS Specific GET.
		/// </summary>
		/// <param name="loggedInUser">All server functions receive this instance of the LoggedInUser class, which describes the current user.</param>
		/// <param name="cbRequest">the cbRequest object from the client</param>
		/// <param name="cbResponse">return value. ErrorString is null if the function succeeds</param>
		[RequestResponseAttribute("get")]
		internal string Get_TabularViews(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Slots 0 to 3 are read, and slot 0 is the object type while slot 1 is the view type,
			// the reverse of the parameter order used below.
			if (cbRequest.Count < 4)
			{
				cbResponse.ErrorText = "Invalid number of request parameters.";
				return cbResponse.ErrorText;
			}

			// The data set is created here because the fill call expects an existing instance
			// passed by ref.
			DataSet dsTabularViews = new DataSet("tabularviews");

			int viewtype = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
			int objecttype = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
			bool bPublic = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2), false);
			bool bAll = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(3), false);

			try
			{
				// assign the return value from GetTabularViews, to a named variable
				//  Here you call the function, and carry any parameters that the function
				//  expects as ref parameters.
				cbResponse.ErrorText = this.GetTabularViews(loggedInUser, objecttype, viewtype, bPublic, bAll, ref dsTabularViews);

				// Check the return value.
				//  Here you check to see (by convention) if the function succeeded.
				//  The front end MUST behave accordingly.
				if (cbResponse.ErrorText.Length == 0)
				{
					// if the call succeeded, set the response parameters with the returned data.
					//  Here you allocate the required number of response parameters.
					//  Then set response parameters as required.
					cbResponse.InitRequestParams(1);
					// The whole DataSet is sent back as the single response parameter.
					cbResponse.SetRequestParam(0, dsTabularViews);
				}
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException(e, true);
			}

			// return the (possibly) changed status
			return cbResponse.ErrorText;

		}
		/// <summary>
		/// Fields go to the procedure as one varchar of at most 8000 characters, and resolution is
		/// sent as a TinyInt, so it must fit 0 to 255.
		/// </summary>
		private string GetTabularViewDefColWidth(LoggedInUser loggedInUser, string fields, int resolution, ref System.Data.DataSet dsDefColWidth)
		{
			String retVal = String.Empty;

			try
			{
				//configure MesaDAL SQL parameters, run the stored procedure, send results 
				SqlParameter[] parms = new SqlParameter[2];

				//	fields SqlParameter
				parms[0] = MesaDAL.MakeInParam("@fields", SqlDbType.VarChar, 8000, fields);
				//	resolution SqlParameter
				parms[1] = MesaDAL.MakeInParam("@resolution", SqlDbType.TinyInt, 0, resolution);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_GetColWidthDefaults", parms, ref dsDefColWidth, "ColWidthDefaults");

			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				retVal = ex.Message;
			}

			return retVal;
		}

		/// <summary>
		/// SYS Specific GET.
		/// </summary>
		/// <param name="loggedInUser">All server functions receive this instance of the LoggedInUser class, which describes the current user.</param>
		/// <param name="cbRequest">the cbRequest object from the client</param>
		/// <param name="cbResponse">return value. ErrorString is null if the function succeeds</param>
		[RequestResponseAttribute("get")]
		internal string Get_TabularViewColWidthDefaults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Slot 0 is the field list and slot 1 the resolution; a missing or unparsable
			// resolution becomes 0 rather than -1.
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = "Invalid number of request parameters.";
				return cbResponse.ErrorText;
			}

			DataSet dsDefColWidth = new DataSet("colwithdefaults");

			string fields = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			int resolution = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);

			try
			{
				// assign the return value from GetTabularViewDefColWidth, to a named variable
				//  Here you call the function, and carry any parameters that the function
				//  expects as ref parameters.
				cbResponse.ErrorText = GetTabularViewDefColWidth(loggedInUser, fields, resolution, ref dsDefColWidth);

				// Check the return value.
				//  Here you check to see (by convention) if the function succeeded.
				//  The front end MUST behave accordingly.
				if (cbResponse.ErrorText.Length == 0)
				{
					// if the call succeeded, set the response parameters with the returned data.
					//  Here you allocate the required number of response parameters.
					//  Then set response parameters as required.
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, dsDefColWidth);
				}
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException(e, true);
			}

			// return the (possibly) changed status
			return cbResponse.ErrorText;

		}
		/// <summary>
		/// Fills dsDetail with a table named "TabularViewDetail" for the given view, scoped to the
		/// current user.
		/// </summary>
		private string GetTabularViewDetail(LoggedInUser loggedInUser, int tabularview, int objecttype, int viewtype, int viewsize, ref System.Data.DataSet dsDetail)
		{
			String retVal = String.Empty;

			try
			{
				//configure MesaDAL SQL parameters, run the stored procedure, send results 
				SqlParameter[] parms = new SqlParameter[5];

				//	tabularview SqlParameter
				parms[0] = MesaDAL.MakeInParam("@tabularview", SqlDbType.Int, 0, tabularview);
				//	userid SqlParameter
				parms[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				//	objecttype SqlParameter
				parms[2] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
				//	viewtype SqlParameter
				parms[3] = MesaDAL.MakeInParam("@viewtype", SqlDbType.Int, 0, viewtype);
				//	viewsize SqlParameter
				parms[4] = MesaDAL.MakeInParam("@viewsize", SqlDbType.Int, 0, viewsize);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_GetDetail", parms, ref dsDetail, "TabularViewDetail");

			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				retVal = ex.Message;
			}

			return retVal;
		}

		/// <summary>
		/// SYS Specific GET.
		/// </summary>
		/// <param name="loggedInUser">All server functions receive this instance of the LoggedInUser class, which describes the current user.</param>
		/// <param name="cbRequest">the cbRequest object from the client</param>
		/// <param name="cbResponse">return value. ErrorString is null if the function succeeds</param>
		[RequestResponseAttribute("get")]
		internal string Get_TabularViewDetail(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 4)
			{
				cbResponse.ErrorText = "Invalid number of request parameters.";
				return cbResponse.ErrorText;
			}

			int tabularview = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
			int objecttype = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
			int viewtype = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
			int viewsize = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(3), -1);

			try
			{
				// Unlike the other getters this one starts from null and relies on RunProc to
				// supply the data set through the ref parameter.
				System.Data.DataSet dsDetail = null;
				cbResponse.ErrorText = this.GetTabularViewDetail(loggedInUser, tabularview, objecttype, viewtype, viewsize, ref dsDetail);

				// Check the return value.
				//  Here you check to see (by convention) if the function succeeded.
				//  The front end MUST behave accordingly.
				if (cbResponse.ErrorText.Length == 0)
				{
					// if the call succeeded, set the response parameters with the returned data.
					//  Here you allocate the required number of response parameters.
					//  Then set response parameters as required.
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, dsDetail);
				}
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException(e, true);
			}

			// return the (possibly) changed status
			return cbResponse.ErrorText;

		}
	}

	
}
