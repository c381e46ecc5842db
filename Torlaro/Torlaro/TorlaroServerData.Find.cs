/*
 * Serves search, data-view, quick-view and copy-map requests. Each method marked RequestResponse
 * checks the request's parameter count, parses positional parameters and calls a worker method.
 * When the worker returns an empty error text, the method packs the results into cbResponse by
 * position. Each worker builds a SqlParameter array, runs a named stored procedure through
 * loggedInUser.mesaDAL and copies typed output values back through ref arguments. On an exception,
 * a worker logs it and returns its message as the error text. Find returns the search id and page
 * count, and that id is what Get_FindGetPage and Set_FindClearResults take as request parameter 0,
 * so a client calls Find before paging or clearing.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
  public partial class TorlaroServerData : IDisposable
  {
    #region Copy Map - cb_CopyMap_Operation

    /// <summary>
    /// Handler for copy-map requests. It needs at least six positional parameters: an operation, an
    /// object type, a dataview template id, a debug flag and two strings. It answers with a single
    /// DataSet, and only when CopyMapOperation returns empty error text.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_CopyMapOperation(
      LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {

      // With fewer than six parameters the shared invalid-count message is set and the method
      // returns before any parsing or database work.
      if (cbRequest.Count < 6)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      // Try/catch to handle non valueerrors returned on cbResponse
      try
      {

        // The integer parameters are parsed with -1 passed as the second argument, and the boolean
        // with false.
        int op = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
        int objecttype = MesaUtilsBase.ParseInteger(
          cbRequest.GetRequestParam(1), -1);
        int dataviewTemplateId = MesaUtilsBase.ParseInteger(
          cbRequest.GetRequestParam(2), -1);
        bool Debug = MesaUtilsBase.ParseBoolean(
          cbRequest.GetRequestParam(3), false);
        // Request parameter 5 feeds argvarchar1 and parameter 4 feeds argvarchar2, the reverse of
        // their position order, so a client building this request must follow that mapping.
        string argvarchar1 = MesaUtilsBase.ParseString(
          cbRequest.GetRequestParam(5));
        string argvarchar2 = MesaUtilsBase.ParseString(
          cbRequest.GetRequestParam(4));

        // A fresh DataSet for each request; it goes by ref so CopyMapOperation can fill or replace
        // it before it is returned at position 0.
        DataSet dsAssetMapData = new DataSet();

        cbResponse.ErrorText = CopyMapOperation(
          loggedInUser,
          op,
          objecttype,
          dataviewTemplateId,
          Debug,
          argvarchar1,
          argvarchar2,
          ref dsAssetMapData);

        // The response holds a value only on success; on failure only ErrorText reaches the
        // client.
        if (cbResponse.ErrorText.Length == 0)
        {
          cbResponse.InitRequestParams(1);
          cbResponse.SetRequestParam(0, dsAssetMapData);
        }
      }
      catch (Exception ex)
      {
        // Here the handler passes true to HandleException and does not set ErrorText itself,
        // unlike the workers, which log without the flag and return ex.Message.
        CustomExceptionHandler.HandleException(ex, true);
      }
    }

    #endregion

    #region GetDataView - cb_DataView_GetView

    /// <summary>
    /// Calls the stored procedure cb_DataView_GetView,
    /// which returns the dataview for the objecttype and a flag to indicate if the definition
    /// is the default definition.
    /// </summary>
    /// <param name="loggedInUser"></param>
    /// <param name="objectype"></param>
    /// <param name="dsDataView"></param>
    /// <param name="isDefault"></param>
    private static string GetDataView(LoggedInUser loggedInUser, int objectype, ref DataSet dsDataView, ref bool isDefault)
    {

      string errorText = string.Empty;

      try
      {
        // A null DataSet is replaced so callers may pass null, and the ref lets the new instance
        // reach them.
        if (dsDataView == null)
        {
          dsDataView = new DataSet();
        }


        SqlParameter[] myParms = new SqlParameter[2];
        myParms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectype);
        // @isdefault is an output bit that is read back after the procedure runs.
        myParms[1] = MesaDAL.MakeOutParam("@isdefault", SqlDbType.Bit, 0);

        // The procedure's rows load into a table named "DataView" inside dsDataView.
        loggedInUser.mesaDAL.RunProc("cb_DataView_GetView", myParms, ref dsDataView, "DataView");

        // When the output is null, isDefault keeps whatever value the caller passed in.
        if (myParms[1].Value != null)
        {
          isDefault = MesaUtilsBase.ParseBoolean(myParms[1].Value);
        }

      }
      catch (Exception ex)
      {
        // The failure is logged and its message becomes the return value; every Get_ handler
        // treats an empty string as success.
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;

    }    //  GetDataView()

    /// <summary>
    /// Overload for callers that don't need the default flag: it supplies a local isDefault and
    /// discards it after the call.
    /// </summary>
    private static string GetDataView(LoggedInUser loggedInUser, int objectype, ref DataSet dsDataView)
    {
      bool isDefault = false;
      return GetDataView(loggedInUser, objectype, ref dsDataView, ref isDefault);
    }



    /// <summary>
    /// Handler for one parameter, the object type, parsed with 0 as the second argument. It returns
    /// the DataSet at position 0 and the isDefault flag at position 1.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_DataView(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      if (cbRequest.Count < 1)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        // Invoke cb_DataView_GetView, and return the DataView and boolean flag
        // indicating if the DataView is the default.


        bool isDefault = false;
        // The DataSet's own name matches the "DataView" table name that GetDataView loads into it.
        DataSet dsDataView = new DataSet("DataView");
        int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);


        cbResponse.ErrorText = GetDataView(loggedInUser, objecttype, ref dsDataView, ref isDefault);

        // The two values are packed only on success, so a client must check ErrorText before
        // reading positions 0 and 1.
        if (cbResponse.ErrorText.Length == 0)
        {
          // Return DataView and IsDefault flag
          cbResponse.InitRequestParams(2);
          cbResponse.SetRequestParam(0, dsDataView);
          cbResponse.SetRequestParam(1, isDefault);
        }

      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Get_DataView()

    #endregion

    #region Find - cb_Find

    #region Find() methods

    /// <summary>
    /// Runs cb_Find with the search arguments, an object filter, a page size and a user id, then
    /// reads back a search id and a total page count through ref. The searchid the procedure
    /// returns is the key that later paging and clearing calls send back. An empty return string
    /// means success, and ex.Message means failure.
    /// </summary>
    public static string Find(LoggedInUser loggedInUser, string args, string filter,
      int pageSize, Guid userid, ref Guid searchid, ref int totalPages)
    {

      string errorText = string.Empty;
      // Reset first, so a failed call or a non-int output leaves totalPages at 0 rather than a
      // stale caller value.
      totalPages = 0;

      try
      {

        SqlParameter[] myParms = new SqlParameter[6];

        // The declared sizes differ: args is VarChar 8000 while the filter is VarChar 255.
        myParms[0] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);
        myParms[1] = MesaDAL.MakeInParam("@objectfilter", SqlDbType.VarChar, 255, filter);
        myParms[2] = MesaDAL.MakeInParam("@pagesize", SqlDbType.Int, 0, pageSize);
        myParms[3] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
        // Outputs sit at indexes 4 and 5, and the reads below depend on those positions.
        myParms[4] = MesaDAL.MakeOutParam("@searchid", SqlDbType.UniqueIdentifier, 0);
        myParms[5] = MesaDAL.MakeOutParam("@totalpages", SqlDbType.Int, 0);

        loggedInUser.mesaDAL.RunProc("cb_Find", myParms);

        // The type check skips DBNull or any non-Guid output, leaving searchid as the caller
        // passed it; from Get_Find that is Guid.Empty.
        if (myParms[4].Value is Guid)
        {
          searchid = MesaUtilsBase.ParseGuid(myParms[4].Value);
        }

        // In the same way totalPages is taken only from an int output; otherwise it stays at the 0
        // set above.
        if (myParms[5].Value is int)
        {
          totalPages = MesaUtilsBase.ParseInteger(myParms[5].Value, 0);
        }


      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        // A second log entry records the inputs. The format puts args at {1}, the newline at {0}
        // and the filter at {2}, so args "x" and filter "y" give "Args - x" and "Filter - y" on
        // separate lines.
        CustomExceptionHandler.HandleException(string.Format("Args - {1}{0}Filter - {2}",
            Environment.NewLine, args, filter));
        errorText = ex.Message;
      }

      return errorText;

    }    //  Find()

    /// <summary>
    /// Handler with three parameters: the args string, the filter string and the page size. The
    /// user id comes from loggedInUser, not from the request.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_Find(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      if (cbRequest.Count < 3)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {

        Guid searchid = Guid.Empty;
        int totalPages = 0;

        // The 'as string' conversion yields null for a non-string parameter instead of throwing.
        string args = cbRequest.GetRequestParam(0) as string;
        string filter = cbRequest.GetRequestParam(1) as string;
        // This is a direct unboxing cast, so a parameter that is not a boxed int throws
        // InvalidCastException, which the catch below hands to HandleException.
        int pageSize = (int)cbRequest.GetRequestParam(2);

        Guid userid = loggedInUser.UserId;
        cbResponse.ErrorText = Find(loggedInUser, args, filter, pageSize, userid,
          ref searchid, ref totalPages);

        if (cbResponse.ErrorText.Length == 0)
        {
          // Return SearchId and TotalPages
          cbResponse.InitRequestParams(2);
          // Position 0 carries the search id and position 1 the total page count.
          cbResponse.SetRequestParam(0, searchid);
          cbResponse.SetRequestParam(1, totalPages);
        }

      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }

    #endregion

    #endregion

    #region FindOperations - cb_Find_Operation

    /// <summary>
    /// Generic call to cb_Find_Operation, where op selects the procedure's action. It takes two
    /// ints, two Guids, two dates and two strings, returns one value of each type through ref, and
    /// loads a Results table. Each output is copied only when it has the matching CLR type, so a
    /// ref argument keeps its incoming value otherwise, and callers therefore seed them first.
    /// </summary>
    public static string FindOperation(LoggedInUser loggedInUser,  // Logged in user (required)
      int op,          // Operation defined by FINDOP_ constants (required)
      int argint1,     // First integer argument (optional)
      int argint2,     // Second integer argument (optional)
      Guid argguid1,   // First GUID argument (optional)
      Guid argguid2,   // Second GUID argument (optional)
      DateTime argdate1,   // First Datetime argument
      DateTime argdate2,      // Second Datetime argument
      string argvarchar1,   // First varchar argument (optional)
      string argvarchar2,   // Second varchar argument (optional)
      ref DataSet dsResults,    // DataSet that Results table will be loaded into
      ref int outint,               // Out argument integer value (optional)
      ref Guid outguid,             // Out argument GUID value (optional)
      ref DateTime outdatetime,     // Out argument Datetime value (optional)
      ref string outvarchar)        // Out argument varchar value (optional)
    {

      string errorText = string.Empty;

      try
      {

        // Indexes 0 to 8 are inputs and 9 to 12 are outputs; the type checks after RunProc read
        // outputs by these fixed indexes.
        SqlParameter[] myParms = new SqlParameter[13];
        myParms[0] = MesaDAL.MakeInParam("@op", SqlDbType.Int, 0, op);
        myParms[1] = MesaDAL.MakeInParam("@argint1", SqlDbType.Int, 0, argint1);
        myParms[2] = MesaDAL.MakeInParam("@argint2", SqlDbType.Int, 0, argint2);
        myParms[3] = MesaDAL.MakeInParam("@argguid1", SqlDbType.UniqueIdentifier, 0, argguid1);
        myParms[4] = MesaDAL.MakeInParam("@argguid2", SqlDbType.UniqueIdentifier, 0, argguid2);
        myParms[5] = MesaDAL.MakeInParam("@argdate1", SqlDbType.DateTime, 0, argdate1);
        myParms[6] = MesaDAL.MakeInParam("@argdate2", SqlDbType.DateTime, 0, argdate2);
        // Both string inputs and the string output are NVarChar 4000.
        myParms[7] = MesaDAL.MakeInParam("@argvarchar1", SqlDbType.NVarChar, 4000, argvarchar1);
        myParms[8] = MesaDAL.MakeInParam("@argvarchar2", SqlDbType.NVarChar, 4000, argvarchar2);
        myParms[9] = MesaDAL.MakeOutParam("@outint", SqlDbType.Int, 0);
        myParms[10] = MesaDAL.MakeOutParam("@outguid", SqlDbType.UniqueIdentifier, 0);
        myParms[11] = MesaDAL.MakeOutParam("@outdatetime", SqlDbType.DateTime, 0);
        myParms[12] = MesaDAL.MakeOutParam("@outvarchar", SqlDbType.NVarChar, 4000);

        // The returned rows load into a table named "Results" in dsResults.
        loggedInUser.mesaDAL.RunProc("cb_Find_Operation", myParms, ref dsResults, "Results");

        // DBNull fails the 'is int' test, so outint keeps its incoming value, which is -1 from the
        // handler.
        if (myParms[9].Value is int)
        {
          outint = MesaUtilsBase.ParseInteger(myParms[9].Value, -1);
        }

        if (myParms[10].Value is Guid)
        {
          outguid = MesaUtilsBase.ParseGuid(myParms[10].Value);
        }

        if (myParms[11].Value is DateTime)
        {
          outdatetime = MesaUtilsBase.ParseDate(myParms[11].Value);
        }

        if (myParms[12].Value is string)
        {
          outvarchar = MesaUtilsBase.ParseString(myParms[12].Value);
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;

    }   //  FindOperation()


    /// <summary>
    /// Handler that requires at least 13 parameters and reads positions 0 to 8 in FindOperation's
    /// argument order. It returns five values: the DataSet, then outint, outguid, outdatetime and
    /// outvarchar at positions 1 to 4.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_FindOperation(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {


      if (cbRequest.Count < 13)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        int op = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
        int argint1 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
        int argint2 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
        Guid argguid1 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
        Guid argguid2 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(4));
        DateTime argdate1 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(5));
        DateTime argdate2 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(6));
        string argvarchar1 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(7));
        string argvarchar2 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(8));

        // These seeds are what the client receives for any output that the type checks in
        // FindOperation skip, for example -1 for outint and DateTime.MinValue for the date.
        int outint = -1;
        Guid outguid = Guid.Empty;
        DateTime outdatetime = DateTime.MinValue;
        string outvarchar = string.Empty;

        DataSet dsResults = new DataSet();


        cbResponse.ErrorText = FindOperation(loggedInUser,
          op, argint1, argint2, argguid1, argguid2,
          argdate1, argdate2, argvarchar1, argvarchar2,
          ref dsResults, ref outint, ref outguid, ref outdatetime, ref outvarchar);

        if (cbResponse.ErrorText.Length == 0)
        {
          // Return Results
          cbResponse.InitRequestParams(5);
          cbResponse.SetRequestParam(0, dsResults);
          cbResponse.SetRequestParam(1, outint);
          cbResponse.SetRequestParam(2, outguid);
          cbResponse.SetRequestParam(3, outdatetime);
          cbResponse.SetRequestParam(4, outvarchar);
        }

      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Get_FindOperation()


    /// <summary>
    /// Gets a result count by calling FindOperation with op 3 and the results id as argguid1, and
    /// the count comes back through outint. It returns -1 whenever the call fails or the output is
    /// not an int, because resultsCount starts at -1 and only an int output overwrites it.
    /// </summary>
    public int FindResultsGetCount(LoggedInUser loggedInUser, Guid findResultsID)
    {
      int resultsCount = -1;
      Guid outGuid = Guid.Empty;
      // The date inputs and the date seed use MesaUtils.SQLDateMinValue here, whereas the handlers
      // seed with DateTime.MinValue.
      DateTime outDateTime = MesaUtils.SQLDateMinValue;
      string outVarchar = string.Empty;

      DataSet dsResults = null;

      try
      {


        // The error text stays in a local, so callers learn only resultsCount.
        string errorText = FindOperation(loggedInUser,
          3,      // Operation defined by FINDOP_ constants (required)
          0,     // First integer argument (optional)
          0,     // Second integer argument (optional)
          findResultsID,   // First GUID argument (optional)
          Guid.Empty,   // Second GUID argument (optional)
          MesaUtils.SQLDateMinValue,   // First Datetime argument
          MesaUtils.SQLDateMinValue,      // Second Datetime argument
          string.Empty,   // First varchar argument (optional)
          string.Empty,   // Second varchar argument (optional)
          ref dsResults,    // DataSet that Results table will be loaded into
          ref resultsCount,               // Out argument integer value (optional)
          ref outGuid,             // Out argument GUID value (optional)
          ref outDateTime,     // Out argument Datetime value (optional)
          ref outVarchar);        // Out argument varchar value (optional)
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }

      return resultsCount;

    }


    public static string QuickViewOperation(LoggedInUser loggedInUser,  // Logged in user (required)
      int op,          // Operation defined by FINDOP_ constants (required)
      int argint1,     // First integer argument (optional)
      int argint2,     // Second integer argument (optional)
      Guid argguid1,   // First GUID argument (optional)
      Guid argguid2,   // Second GUID argument (optional)
      DateTime argdate1,   // First Datetime argument
      DateTime argdate2,      // Second Datetime argument
      string argvarchar1,   // First varchar argument (optional)
      string argvarchar2,   // Second varchar argument (optional)
      ref DataSet dsResults,    // DataSet that Results table will be loaded into
      ref int outint,               // Out argument integer value (optional)
      ref Guid outguid,             // Out argument GUID value (optional)
      ref DateTime outdatetime,     // Out argument Datetime value (optional)
      ref string outvarchar)        // Out argument varchar value (optional)
    {

      string errorText = string.Empty;

      try
      {

        // There are 14 entries because @userid takes index 0, which moves every argument one place
        // later than in FindOperation. For example, @outint is myParms[10] here but myParms[9]
        // there, so the reads below use 10 to 13.
        SqlParameter[] myParms = new SqlParameter[14];
        myParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
        myParms[1] = MesaDAL.MakeInParam("@op", SqlDbType.Int, 0, op);
        myParms[2] = MesaDAL.MakeInParam("@argint1", SqlDbType.Int, 0, argint1);
        myParms[3] = MesaDAL.MakeInParam("@argint2", SqlDbType.Int, 0, argint2);
        myParms[4] = MesaDAL.MakeInParam("@argguid1", SqlDbType.UniqueIdentifier, 0, argguid1);
        myParms[5] = MesaDAL.MakeInParam("@argguid2", SqlDbType.UniqueIdentifier, 0, argguid2);
        myParms[6] = MesaDAL.MakeInParam("@argdate1", SqlDbType.DateTime, 0, argdate1);
        myParms[7] = MesaDAL.MakeInParam("@argdate2", SqlDbType.DateTime, 0, argdate2);
        myParms[8] = MesaDAL.MakeInParam("@argvarchar1", SqlDbType.NVarChar, 4000, argvarchar1);
        myParms[9] = MesaDAL.MakeInParam("@argvarchar2", SqlDbType.NVarChar, 4000, argvarchar2);
        myParms[10] = MesaDAL.MakeOutParam("@outint", SqlDbType.Int, 0);
        myParms[11] = MesaDAL.MakeOutParam("@outguid", SqlDbType.UniqueIdentifier, 0);
        myParms[12] = MesaDAL.MakeOutParam("@outdatetime", SqlDbType.DateTime, 0);
        myParms[13] = MesaDAL.MakeOutParam("@outvarchar", SqlDbType.NVarChar, 4000);

        loggedInUser.mesaDAL.RunProc("cb_QuickView_Operation",
          myParms, ref dsResults, "Results");

        // As in FindOperation, an output is copied only when its runtime type matches; otherwise
        // the caller's seed remains.
        if (myParms[10].Value is int)
        {
          outint = MesaUtilsBase.ParseInteger(myParms[10].Value, -1);
        }

        if (myParms[11].Value is Guid)
        {
          outguid = MesaUtilsBase.ParseGuid(myParms[11].Value);
        }

        if (myParms[12].Value is DateTime)
        {
          outdatetime = MesaUtilsBase.ParseDate(myParms[12].Value);
        }

        if (myParms[13].Value is string)
        {
          outvarchar = MesaUtilsBase.ParseString(myParms[13].Value);
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;

    }   //  QuickViewOperation()

    /// <summary>
    /// Same request layout and response layout as Get_FindOperation. The user id is not read from
    /// the request; QuickViewOperation adds it from loggedInUser.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_QuickViewOperation(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {


      if (cbRequest.Count < 13)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        int op = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
        int argint1 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
        int argint2 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
        Guid argguid1 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
        Guid argguid2 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(4));
        DateTime argdate1 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(5));
        DateTime argdate2 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(6));
        string argvarchar1 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(7));
        string argvarchar2 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(8));

        // These seeds are returned for any output that the procedure leaves without a value of the
        // expected type.
        int outint = -1;
        Guid outguid = Guid.Empty;
        DateTime outdatetime = DateTime.MinValue;
        string outvarchar = string.Empty;

        DataSet dsResults = new DataSet();


        cbResponse.ErrorText = QuickViewOperation(loggedInUser,
          op, argint1, argint2, argguid1, argguid2,
          argdate1, argdate2, argvarchar1, argvarchar2,
          ref dsResults, ref outint, ref outguid, ref outdatetime, ref outvarchar);

        if (cbResponse.ErrorText.Length == 0)
        {
          // Return Results
          cbResponse.InitRequestParams(5);
          cbResponse.SetRequestParam(0, dsResults);
          cbResponse.SetRequestParam(1, outint);
          cbResponse.SetRequestParam(2, outguid);
          cbResponse.SetRequestParam(3, outdatetime);
          cbResponse.SetRequestParam(4, outvarchar);
        }

      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Get_QuickViewOperation()

    /// <summary>
    /// Same 13-parameter layout as FindOperation, run against cb_DataView_Operation. Outputs are
    /// read from indexes 9 to 12 and the rows load into "Results".
    /// </summary>
    public static string DataViewOperation(LoggedInUser loggedInUser,  // Logged in user (required)
     int op,          // Operation defined by FINDOP_ constants (required)
     int argint1,     // First integer argument (optional)
     int argint2,     // Second integer argument (optional)
     Guid argguid1,   // First GUID argument (optional)
     Guid argguid2,   // Second GUID argument (optional)
     DateTime argdate1,   // First Datetime argument
     DateTime argdate2,      // Second Datetime argument
     string argvarchar1,   // First varchar argument (optional)
     string argvarchar2,   // Second varchar argument (optional)
     ref DataSet dsResults,    // DataSet that Results table will be loaded into
     ref int outint,               // Out argument integer value (optional)
     ref Guid outguid,             // Out argument GUID value (optional)
     ref DateTime outdatetime,     // Out argument Datetime value (optional)
     ref string outvarchar)        // Out argument varchar value (optional)
    {

      string errorText = string.Empty;

      try
      {

        SqlParameter[] myParms = new SqlParameter[13];
        myParms[0] = MesaDAL.MakeInParam("@op", SqlDbType.Int, 0, op);
        myParms[1] = MesaDAL.MakeInParam("@argint1", SqlDbType.Int, 0, argint1);
        myParms[2] = MesaDAL.MakeInParam("@argint2", SqlDbType.Int, 0, argint2);
        myParms[3] = MesaDAL.MakeInParam("@argguid1", SqlDbType.UniqueIdentifier, 0, argguid1);
        myParms[4] = MesaDAL.MakeInParam("@argguid2", SqlDbType.UniqueIdentifier, 0, argguid2);
        myParms[5] = MesaDAL.MakeInParam("@argdate1", SqlDbType.DateTime, 0, argdate1);
        myParms[6] = MesaDAL.MakeInParam("@argdate2", SqlDbType.DateTime, 0, argdate2);
        myParms[7] = MesaDAL.MakeInParam("@argvarchar1", SqlDbType.NVarChar, 4000, argvarchar1);
        myParms[8] = MesaDAL.MakeInParam("@argvarchar2", SqlDbType.NVarChar, 4000, argvarchar2);
        myParms[9] = MesaDAL.MakeOutParam("@outint", SqlDbType.Int, 0);
        myParms[10] = MesaDAL.MakeOutParam("@outguid", SqlDbType.UniqueIdentifier, 0);
        myParms[11] = MesaDAL.MakeOutParam("@outdatetime", SqlDbType.DateTime, 0);
        myParms[12] = MesaDAL.MakeOutParam("@outvarchar", SqlDbType.NVarChar, 4000);

        loggedInUser.mesaDAL.RunProc("cb_DataView_Operation", myParms, ref dsResults, "Results");

        // The type checks leave each ref output at its incoming value when the procedure's output
        // is DBNull.
        if (myParms[9].Value is int)
        {
          outint = MesaUtilsBase.ParseInteger(myParms[9].Value, -1);
        }

        if (myParms[10].Value is Guid)
        {
          outguid = MesaUtilsBase.ParseGuid(myParms[10].Value);
        }

        if (myParms[11].Value is DateTime)
        {
          outdatetime = MesaUtilsBase.ParseDate(myParms[11].Value);
        }

        if (myParms[12].Value is string)
        {
          outvarchar = MesaUtilsBase.ParseString(myParms[12].Value);
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;

    }   //  DataViewOperation()



    /// <summary>
    /// Handler with the same positional contract as Get_FindOperation: at least 13 parameters,
    /// inputs at 0 to 8 and five values returned on success.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_DataViewOperation(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {


      if (cbRequest.Count < 13)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        int op = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
        int argint1 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
        int argint2 = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
        Guid argguid1 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
        Guid argguid2 = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(4));
        DateTime argdate1 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(5));
        DateTime argdate2 = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(6));
        string argvarchar1 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(7));
        string argvarchar2 = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(8));

        int outint = -1;
        Guid outguid = Guid.Empty;
        DateTime outdatetime = DateTime.MinValue;
        string outvarchar = string.Empty;

        DataSet dsResults = new DataSet();


        cbResponse.ErrorText = DataViewOperation(loggedInUser,
          op, argint1, argint2, argguid1, argguid2,
          argdate1, argdate2, argvarchar1, argvarchar2,
          ref dsResults, ref outint, ref outguid, ref outdatetime, ref outvarchar);

        if (cbResponse.ErrorText.Length == 0)
        {
          // Return Results
          cbResponse.InitRequestParams(5);
          cbResponse.SetRequestParam(0, dsResults);
          cbResponse.SetRequestParam(1, outint);
          cbResponse.SetRequestParam(2, outguid);
          cbResponse.SetRequestParam(3, outdatetime);
          cbResponse.SetRequestParam(4, outvarchar);
        }

      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Get_DataViewOperation()

    #endregion

    #region FindGetPage - cb_Find_GetPage

    /// <summary>
    /// Loads one page of a search into a table named "FindPage", sending the search id together
    /// with the user id, the page size and the page number. It follows the same convention as the
    /// other workers: an empty string means success and ex.Message means failure.
    /// </summary>
    private string FindGetPage(LoggedInUser loggedInUser, Guid userId, Guid searchId,
      int pageSize, int pageNbr,
      ref DataSet dsPage)
    {

      string errorText = string.Empty;

      try
      {
        // A null DataSet is replaced, and the ref hands the new instance back to the caller.
        if (dsPage == null)
        {
          dsPage = new DataSet();
        }


        SqlParameter[] myParms = new SqlParameter[4];
        myParms[0] = MesaDAL.MakeInParam("@searchid", SqlDbType.UniqueIdentifier, 0, searchId);
        myParms[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
        myParms[2] = MesaDAL.MakeInParam("@pagesize", SqlDbType.Int, 0, pageSize);
        myParms[3] = MesaDAL.MakeInParam("@pagenbr", SqlDbType.Int, 0, pageNbr);

        loggedInUser.mesaDAL.RunProc("cb_Find_GetPage", myParms, ref dsPage, "FindPage");
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;


    }    //  FindGetPage()


    /// <summary>
    /// Handler with three parameters: search id, page size and page number. The integers are parsed
    /// with 0 as the second argument, and the user id comes from the login. It returns one DataSet
    /// at position 0.
    /// </summary>
    [RequestResponse("get")]
    internal void Get_FindGetPage(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {


      if (cbRequest.Count < 3)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        // Taking the user id from loggedInUser means a client can only page with its own id,
        // whatever search id it sends.
        Guid userId = loggedInUser.UserId;
        Guid searchId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
        int pageSize = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
        int pageNbr = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);

        DataSet dsPage = new DataSet();

        cbResponse.ErrorText = FindGetPage(loggedInUser, userId, searchId,
        pageSize, pageNbr, ref dsPage);



        if (cbResponse.ErrorText.Length == 0)
        {
          // Return Results
          cbResponse.InitRequestParams(1);
          cbResponse.SetRequestParam(0, dsPage);
        }

      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Get_FindGetPage()

    #endregion

    #region FindClearResults - cb_Find_ClearResults

    /// <summary>
    /// Clear the results for the specified user id and search id
    /// </summary>
    /// <param name="loggedInUser"></param>
    /// <param name="userId"></param>
    /// <param name="searchId"></param>
    /// <returns></returns>

    public static string FindClearResults(LoggedInUser loggedInUser,
      Guid userId, Guid searchId)
    {

      string errorText = string.Empty;

      try
      {

        SqlParameter[] myParms = new SqlParameter[2];
        myParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
        myParms[1] = MesaDAL.MakeInParam("@searchid", SqlDbType.UniqueIdentifier, 0, searchId);

        // No result set is loaded here, so only an exception produces a non-empty return value.
        loggedInUser.mesaDAL.RunProc("cb_Find_ClearResults", myParms);
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;
    }



    /// <summary>
    /// Set handler that reads no request parameters and calls FindClearResults with Guid.Empty for
    /// both the user id and the search id, unlike Set_FindClearResults, which sends the logged-in
    /// user's id. The response carries only ErrorText.
    /// </summary>
    [RequestResponse("set")]
    internal void Set_DropUserResults(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {

      if (cbRequest.Count < 0)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        cbResponse.ErrorText = FindClearResults(loggedInUser, Guid.Empty, Guid.Empty);
      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }
    }



    /// <summary>
    /// Set handler with one parameter, the search id. It pairs that id with the logged-in user's id
    /// and returns no values, only ErrorText.
    /// </summary>
    [RequestResponse("set")]
    internal void Set_FindClearResults(LoggedInUser loggedInUser,
      CBRequest cbRequest,
      ref CBResponse cbResponse)
    {

      if (cbRequest.Count < 1)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        Guid userId = loggedInUser.UserId;
        Guid searchId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

        cbResponse.ErrorText = FindClearResults(loggedInUser, userId, searchId);
      }
      catch (Exception e)
      {
        CustomExceptionHandler.HandleException(e, true);
      }

    }    //  Set_FindClearResults()

    #endregion

    #region DataViewGetQuickFields - cb_QuickFields_Get

    /// <summary>
    /// Loads quick fields for a user and an object type into a table named "QuickFields", replacing
    /// a null DataSet first. The return follows the empty-string-on-success rule of the other
    /// workers.
    /// </summary>
    private string DataViewGetQuckFields(LoggedInUser loggedInUser, Guid userId, int objecttype,
      ref DataSet dsFields)
    {

      string errorText = string.Empty;

      try
      {
        if (dsFields == null)
        {
          dsFields = new DataSet();
        }


        SqlParameter[] myParms = new SqlParameter[2];
        myParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
        myParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);

        loggedInUser.mesaDAL.RunProc("cb_QuickFields_Get", myParms, ref dsFields, "QuickFields");
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
        errorText = ex.Message;
      }

      return errorText;


    }    //  DataViewGetQuickFields()

    #endregion

  }   //  Class TorlaroServerData
}
