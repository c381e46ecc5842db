/*
 * Server-side request handlers for a report designer: loading its configuration, naming reports,
 * and saving reports, their sources, criteria and subreports, deleting them and uploading result
 * GUIDs. Most pairs work the same way. A handler tagged with RequestResponse checks the request's
 * parameter count and the caller's Reporting permission, parses the request values and calls a
 * private helper. The helper fills a SqlParameter array, runs a named stored procedure through
 * loggedInUser.mesaDAL, reads the output parameters back and returns an empty string on success or
 * the exception message on failure. The handler copies that string into ErrorText. Most handlers
 * fill response parameters only when it is empty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Mesa;

namespace Torlaro
{
    public partial class TorlaroServerData
    {
        #region GetReportDesignerConfig
        // Method:		GetReportDesignerConfig
        // Description:	Loads the xml configuration file for the given user
        private string GetReportDesignerConfig(LoggedInUser loggedInUser, out string xmlConfig)
        {
            // Our Result
            string result = string.Empty;

            // Init value
            xmlConfig = string.Empty;

            // The helper's contract is that it returns string.Empty on success and the exception
            // message on failure. xmlConfig is cleared before the try, so a failing call always
            // hands back an empty configuration.
            try
            {
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                // The only output is the configuration text, declared VarChar with size 8000. The
                // user id is the only input, so the configuration returned depends on the
                // logged-in user alone.
                parameters[1] = MesaDAL.MakeOutParam("@xml", SqlDbType.VarChar, 8000);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_LoadDesignerConfig", parameters);

                // The raw output Value goes through ParseString rather than a cast, because
                // ADO.NET reports a NULL output parameter as DBNull.Value, not as a string.
                xmlConfig = MesaUtilities.MesaUtilsBase.ParseString(parameters[1].Value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                // The message becomes the return value. Get_ReportDesignerConfig copies it into
                // ErrorText, and that non-empty text stops any response parameters from being
                // added.
                result = ex.Message;
            }

            return result;
        }
        // Method:      Get_ReportDesignerConfig
        // Description: Loads the xml configuration file for the given user
        // Params: Number of params: 0
        [RequestResponse("get")]
        internal void Get_ReportDesignerConfig(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // The handler runs in this order: count check, permission check, helper call, then the
            // response. Any exception that escapes is passed to the handler at the bottom with the
            // rethrow flag set.
            try
            {
                if (cbRequest.Count < 0)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                // The permission is checked before any database work. On failure the handler sets
                // ErrorText, adds no response parameters and never calls GetReportDesignerConfig.
                if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }

                // xml config
                string xmlConfig = string.Empty;

                // ErrorText doubles as the success flag, because the helper returns string.Empty
                // only when RunProc and the parse both completed.
                cbResponse.ErrorText = GetReportDesignerConfig(loggedInUser, out xmlConfig);
                if (cbResponse.ErrorText.Length == 0)
                {
                    // The response carries exactly one parameter, the XML text at index 0.
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, xmlConfig);
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region GetUniqueName
        // Method:      GetReportUniqueName
        // Description: Generates and returns a unique report name - this is required for 
        //				reports that need to have their criteria loaded
        private string GetReportUniqueName(LoggedInUser loggedInUser, string prefix, string section, out string reportName)
        {
            // Our Result
            string result = string.Empty;

            // Init value
            reportName = string.Empty;

            // The helper follows the same contract as GetReportDesignerConfig. reportName is
            // cleared before the try, so it stays empty when the call fails.
            try
            {
                SqlParameter[] parameters = new SqlParameter[3];
                // Prefix and section are sent as non-Unicode VarChar, declared at sizes 147 and
                // 64. ReportSave sends its name and section as NVarChar.
                parameters[0] = MesaDAL.MakeInParam("@prefix", SqlDbType.VarChar, 147, prefix);
                parameters[1] = MesaDAL.MakeInParam("@section", SqlDbType.VarChar, 64, section);
                // The generated name comes back through this VarChar(150) output parameter. The
                // helper sends no user id, so the name depends only on prefix and section.
                parameters[2] = MesaDAL.MakeOutParam("@reportname", SqlDbType.VarChar, 150);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_GetUniqueName", parameters);

                // The output Value is read only after RunProc returns. Reading it earlier would
                // give the unset parameter rather than the name.
                reportName = MesaUtilities.MesaUtilsBase.ParseString(parameters[2].Value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                result = ex.Message;
            }

            return result;
        }
        // Method:		Get_ReportUniqueName
        // Description:	Generates and returns a unique report name - this is required for 
        //				reports that need to have their criteria loaded
        // Params: Number of params: 2
        //		0. prefix
        //		1. section
        [RequestResponse("get")]
        internal void Get_ReportUniqueName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 0)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }

                string reportName = string.Empty;
                // Request parameter 0 is the prefix and parameter 1 is the section. Both go
                // through ParseString before they reach the helper.
                string prefix = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                string section = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

                // The generated name reaches the response only when the returned error text is
                // empty.
                cbResponse.ErrorText = GetReportUniqueName(loggedInUser, prefix, section, out reportName);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    // Index 0 of the single response parameter holds the unique name.
                    cbResponse.SetRequestParam(0, reportName);
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region SaveCriteria
        // Method:		ReportSaveCriteria
        // Description:	Saves the criteria to be associated with the given report -
        //				for later loading when the report is run
        private string ReportSaveCriteria(LoggedInUser loggedInUser, int reportID, bool subreport, string args)
        {
            // Our Result
            string result = string.Empty;

            try
            {
                // The call has four inputs and no outputs, so success means only that RunProc
                // raised no exception.
                SqlParameter[] parameters = new SqlParameter[4];
                parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parameters[1] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportID);
                parameters[2] = MesaDAL.MakeInParam("@subreport", SqlDbType.Bit, 0, subreport);
                // The criteria text travels as VarChar sized 8000. It is stored against the user,
                // the report id and the subreport flag, all sent alongside it.
                parameters[3] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_SaveCriteria", parameters);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                result = ex.Message;
            }

            return result;
        }
        // Method:		Set_ReportSaveCriteria
        // Description:	Saves the criteria to be associated with the given report -
        //				for later loading when the report is run
        // Params: Number of params: 3
        //		0. reportid 
        //		1. subreport 
        //		2. args
        [RequestResponse("set")]
        internal void Set_ReportSaveCriteria(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // At least three request values are needed, because indices 0 to 2 are read below. The
            // count check runs before the permission check.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }

            // -1 and false are the fallback arguments given to the parsers for the report id and
            // the subreport flag.
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            bool subreport = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1), false);
            string args = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

            // The helper's returned error string is copied into cbResponse.ErrorText. The save
            // sends no response parameters.
            cbResponse.ErrorText = ReportSaveCriteria(loggedInUser, reportid, subreport, args);
        }
        #endregion

        #region ReportSave
        // Method:		Set_ReportSave
        // Params: Number of params: 10
        //		0. reportid
        //		1. reportObjectType
        //		2. reportName
        //		3. reportSection
        //		4. description
        //		5. previewid
        //		6. canned
        //		7. ispublic
        //		8. isprotected
        //		9. reportXml
        [RequestResponse("set")]
        internal void Set_ReportSave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Ten request values are required, because indices 0 to 9 are each read below.
            if (cbRequest.Count < 10)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }

            // Parameters
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            // The object type gets the same -1 fallback argument as the report id and the preview
            // id.
            int reportObjectType = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
            string reportName = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
            string reportSection = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
            string description = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(4));
            int previewid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(5), -1);
            // The three flags use the ParseBoolean overload without a fallback argument, unlike
            // the other handlers here.
            bool canned = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(6));
            bool ispublic = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(7));
            bool isprotected = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(8));
            string reportXml = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(9));

            // No error string is involved in this save. ReportSave has no try, so a database
            // exception lands directly in this catch.
            try
            {
                // The argument order differs from the request layout. reportXml, request index 9,
                // moves to the fourth position to match ReportSave's signature.
                int result = ReportSave(loggedInUser, reportid, reportObjectType, reportXml, reportName,
                    reportSection, description, previewid, canned, ispublic, isprotected);

                // Now return our result parameters
                bool isNew = (result > 0);
                // There are two response parameters: index 0 is the integer from the procedure and
                // index 1 is isNew. If the scalar parses to 57, the client gets 57 and true. If
                // the parser yields its -1 fallback, it gets -1 and false.
                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(0, result);
                cbResponse.SetRequestParam(1, isNew);

            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        /// <summary>
        /// Eleven named input parameters are built, the procedure is run with ExecuteScalarProc,
        /// and its scalar result is parsed as the method's return value. Without a try here,
        /// exceptions go to Set_ReportSave's catch.
        /// </summary>
        private int ReportSave(LoggedInUser loggedInUser, int reportid, int objecttype, string reportXml, string name, string section, string description,
                        int previewid, bool canned, bool ispublic, bool isprotected)
        {
            // Text columns go as NVarChar, sized 150 for the name, 64 for the section and 250 for
            // the description. The report body is sent as SqlDbType.Xml.
            SqlParameter[] parameters = new SqlParameter[]
            {
                MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportid),
                MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId),
                MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype),
                MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 150, name),
                MesaDAL.MakeInParam("@section", SqlDbType.NVarChar, 64, section),
                MesaDAL.MakeInParam("@description", SqlDbType.NVarChar, 250, description),
                MesaDAL.MakeInParam("@reportFile", SqlDbType.Xml, 0, reportXml),
                MesaDAL.MakeInParam("@previewid", SqlDbType.Int, 0, previewid),
                MesaDAL.MakeInParam("@canned", SqlDbType.Bit, 0, canned),
                MesaDAL.MakeInParam("@public", SqlDbType.Bit, 0, ispublic),
                MesaDAL.MakeInParam("@protected", SqlDbType.Bit, 0, isprotected),
            };
            object scalar = loggedInUser.mesaDAL.ExecuteScalarProc("cb_Reporting_SaveReport", parameters);
            // -1 is the fallback argument given to ParseInteger for the scalar. Set_ReportSave
            // tests the value with result > 0 to decide isNew.
            return MesaUtilities.MesaUtilsBase.ParseInteger(scalar, -1);
        }
        #endregion

        #region SaveSubreport
        // Method:		ReportSaveSubreport
        private string ReportSaveSubreport(LoggedInUser loggedInUser, int reportid, ref int subreportid, int objecttype, string name, 
            DateTime timestamp, out bool result)
        {
            // Init value
            result = false;

            // Our Result
            string err = string.Empty;

            // Both out values are set before the try. result stays false and subreportid keeps the
            // caller's value when RunProc throws, because the outputs are read only after it
            // returns.
            try
            {
                SqlParameter[] parameters = new SqlParameter[7];
                parameters[0] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportid);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                // This is an in-out parameter. The caller's id goes in (the handler's header says
                // 0 for a new subreport), and the procedure's value replaces it afterwards.
                parameters[2] = MesaDAL.MakeInOutParam("@subreportid", SqlDbType.Int, 0, subreportid);
                parameters[3] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                parameters[4] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 150, name);
                // The client's timestamp is stored with the subreport. ReportDeleteSubreports
                // later sends a timestamp for the same report.
                parameters[5] = MesaDAL.MakeInParam("@timestamp", SqlDbType.DateTime, 0, timestamp);
                parameters[6] = MesaDAL.MakeOutParam("@result", SqlDbType.Int, 0);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_SaveSubreport", parameters);

                // -1 is the fallback argument when parsing the id the procedure returned.
                subreportid = MesaUtilities.MesaUtilsBase.ParseInteger(parameters[2].Value, -1);
                // @result is declared Int but read back as a boolean, with false as the fallback
                // argument.
                result = MesaUtilities.MesaUtilsBase.ParseBoolean(parameters[6].Value, false);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                err = ex.Message;
            }

            return err;
        }
        // Method:		Set_ReportSaveSubreport
        // Params: Number of params: 5
        //		0. reportid
        //		1. subreportid (0 if new report)
        //		2. objecttype (see mreportobject in mutile.h)
        //		3. name
        //		4. timestamp
        [RequestResponse("set")]
        internal void Set_ReportSaveSubreport(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Five request values are required, for indices 0 to 4.
            if (cbRequest.Count < 5)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }
            
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            // The incoming subreport id gets the fallback argument -1. That value is sent as the
            // input half of the in-out parameter.
            int subreportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
            int objecttype = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
            string name = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
            // The timestamp uses the ParseDate overload without a fallback or status flag.
            DateTime timestamp = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(4));

            try
            {
                bool result;
                // subreportid is passed by ref, so after the call it holds the id from the
                // procedure rather than the one from the request.
                cbResponse.ErrorText = ReportSaveSubreport(loggedInUser, reportid, ref subreportid, objecttype, name, timestamp, out result);

                // Now return our parameters
                if (cbResponse.ErrorText.Length == 0)
                {
                    // There are two response parameters: index 0 is the returned subreport id and
                    // index 1 is the boolean result.
                    cbResponse.InitRequestParams(2);
                    cbResponse.SetRequestParam(0, subreportid);
                    cbResponse.SetRequestParam(1, result);
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region DeleteSubreports
        // Method:		ReportDeleteSubreports
        // Description:	Deletes subreports associated with the given main report
        //				that were not modified by the timestamp
        private string ReportDeleteSubreports(LoggedInUser loggedInUser, int reportid, DateTime timestamp, out int result)
        {
            // Our Result
            string err = string.Empty;

            // Init value
            result = 0;

            // The helper has the same contract: empty string on success, message on failure. The
            // out count was set to 0 first and keeps that value when the call throws.
            try
            {
                SqlParameter[] parameters = new SqlParameter[4];
                parameters[0] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportid);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                // The timestamp sent here is compared by the procedure against the subreports of
                // this report. Which ones go is decided there, not in this code.
                parameters[2] = MesaDAL.MakeInParam("@timestamp", SqlDbType.DateTime, 0, timestamp);
                parameters[3] = MesaDAL.MakeOutParam("@result", SqlDbType.Int, 0);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_DeleteSubreports", parameters);

                // The output count is parsed with -1 as the fallback argument, so the client can
                // receive -1 as well as a count.
                result = MesaUtilities.MesaUtilsBase.ParseInteger(parameters[3].Value, -1);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                err = ex.Message;
            }

            return err;
        }
        // Method:		Set_ReportDeleteSubreports
        // Params: Number of params: 2
        //		0. reportid
        //		1. timestamp
        [RequestResponse("set")]
        internal void Set_ReportDeleteSubreports(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Two request values are required: index 0 is the report id and index 1 is the
            // timestamp.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }
            
            bool isCorrectTimeStamp = false;
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            DateTime timestamp = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(1), ref isCorrectTimeStamp);

            try
            {
                int result;
                cbResponse.ErrorText = ReportDeleteSubreports(loggedInUser, reportid, timestamp, out result);

                // Now return our parameters
                if (cbResponse.ErrorText.Length == 0)
                {
                    // The single response parameter is the integer read from @result.
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, result);
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region ReportSaveSource
        // Method:		ReportSaveSource
        private string ReportSaveSource(LoggedInUser loggedInUser, int reportid, bool subreport, int source, int queryid, int status,
            int daterange, object datevalue1, object datevalue2, object datevalue3,
            int activitytypes, bool showcompleted, bool showinactive, int priorities, int scheduledfor, string users)
        {
            // Our Result
            string result = string.Empty;

            // The helper has the same contract as the other helpers. It has no outputs, so success
            // means only that no exception occurred.
            try
            {
                // The sixteen parameters are ordered differently from the request. status sits at
                // index 9 here but arrives as request index 14, so any change must keep the names
                // and the values paired.
                SqlParameter[] parameters = new SqlParameter[16];
                parameters[0] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportid);
                parameters[1] = MesaDAL.MakeInParam("@subreport", SqlDbType.Bit, 0, subreport);
                parameters[2] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parameters[3] = MesaDAL.MakeInParam("@source", SqlDbType.Int, 0, source);
                parameters[4] = MesaDAL.MakeInParam("@queryid", SqlDbType.Int, 0, queryid);
                parameters[5] = MesaDAL.MakeInParam("@daterange", SqlDbType.Int, 0, daterange);
                // The three date parameters start as DBNull.Value, declared VarChar sized 50. They
                // are overwritten below only when the caller supplied a value.
                parameters[6] = MesaDAL.MakeInParam("@datevalue1", SqlDbType.VarChar, 50, DBNull.Value);
                parameters[7] = MesaDAL.MakeInParam("@datevalue2", SqlDbType.VarChar, 50, DBNull.Value);
                parameters[8] = MesaDAL.MakeInParam("@datevalue3", SqlDbType.VarChar, 50, DBNull.Value);
                parameters[9] = MesaDAL.MakeInParam("@status", SqlDbType.Int, 0, status);
                parameters[10] = MesaDAL.MakeInParam("@activitytypes", SqlDbType.Int, 0, activitytypes);
                parameters[11] = MesaDAL.MakeInParam("@activitycompleted", SqlDbType.Bit, 0, showcompleted);
                parameters[12] = MesaDAL.MakeInParam("@activityinactive", SqlDbType.Bit, 0, showinactive);
                // Priorities is declared SmallInt, while the other numeric filters are Int.
                parameters[13] = MesaDAL.MakeInParam("@activitypriorities", SqlDbType.SmallInt, 0, priorities);
                parameters[14] = MesaDAL.MakeInParam("@activityscheduledfor", SqlDbType.Int, 0, scheduledfor);
                parameters[15] = MesaDAL.MakeInParam("@activityusers", SqlDbType.VarChar, 8000, users);

                // A null date value therefore reaches the procedure as SQL NULL instead of leaving
                // the parameter's Value null.
                if (datevalue1 != null) parameters[6].Value = datevalue1;
                if (datevalue2 != null) parameters[7].Value = datevalue2;
                if (datevalue3 != null) parameters[8].Value = datevalue3;

                loggedInUser.mesaDAL.RunProc("cb_Reporting_SaveSource", parameters);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                result = ex.Message;
            }

            return result;
        }
        // Method:		Set_ReportSaveSource
        // Params: Number of params: 15
        //		0. reportid
        //		1. subreport
        //		2. source
        //		3. queryid
        //		4. daterange
        //		5. datevalue1
        //		6. datevalue2
        //		7. datevalue3
        //		8. activitytypes
        //		9. showcompleted
        //		10. showinactive
        //		11. priorities
        //		12. scheduledfor
        //		13. users
        //		14. status
        [RequestResponse("set")]
        internal void Set_ReportSaveSource(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Fifteen request values are required, because index 14 (status) is the highest one
            // read.
            if (cbRequest.Count < 15)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }
            
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            bool subreport = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1), false);
            int source = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), -1);
            int queryid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(3), -1);
            // status is read from the last request index even though the helper takes it right
            // after queryid.
            int status = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(14), 0); // 0 == CLIENTSTATUS_ALL
            int daterange = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(4), -1);
            // The date values are passed through as raw objects without parsing. Whatever the
            // request holds becomes the parameter Value, and only null is turned into NULL by the
            // helper.
            object datevalue1 = cbRequest.GetRequestParam(5);
            object datevalue2 = cbRequest.GetRequestParam(6);
            object datevalue3 = cbRequest.GetRequestParam(7);
            // activitytypes and scheduledfor fall back to 0, while the ids and daterange above use
            // -1.
            int activitytypes = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(8), 0);
            bool showcompleted = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(9), false);
            bool showinactive = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(10), false);
            int priorities = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(11), 3); // PRIORITIES_ALL
            int scheduledfor = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(12), 0);
            string users = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(13));

            try
            {
                // The returned error string goes to ErrorText. The response carries no
                // parameters.
                cbResponse.ErrorText = ReportSaveSource(loggedInUser, reportid, subreport, source, queryid, status,
                    daterange, datevalue1, datevalue2, datevalue3,
                    activitytypes, showcompleted, showinactive, priorities, scheduledfor, users);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region ReportDelete
        // Method:		ReportDelete
        private string ReportDelete(LoggedInUser loggedInUser, bool usersCriteriaOnly, int reportid, out Guid definition, out bool confirmed)
        {
            // Init values
            definition = Guid.Empty;
            // Both out values are set first, so a failed call reports Guid.Empty and false.
            confirmed = false;

            // Our Result
            string err = string.Empty;

            try
            {
                SqlParameter[] parameters = new SqlParameter[5];
                // The request flag is sent as @userscriteria next to the report id and the user
                // id. The procedure decides what it removes.
                parameters[0] = MesaDAL.MakeInParam("@userscriteria", SqlDbType.Bit, 0, usersCriteriaOnly);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parameters[2] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportid);
                // Two outputs come back: a GUID in @definition and a bit in @result. The handler
                // returns only the bit.
                parameters[3] = MesaDAL.MakeOutParam("@definition", SqlDbType.UniqueIdentifier, 0);
                parameters[4] = MesaDAL.MakeOutParam("@result", SqlDbType.Bit, 0);

                // Now do it
                loggedInUser.mesaDAL.RunProc("cb_Reporting_Delete", parameters);

                // Parse output parameters
                definition = MesaUtilities.MesaUtilsBase.ParseGuid(parameters[3].Value);
                // The result bit uses the ParseBoolean overload without a fallback argument.
                confirmed = MesaUtilities.MesaUtilsBase.ParseBoolean(parameters[4].Value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                err = ex.Message;
            }

            return err;
        }
        // Method:		Set_ReportDelete
        // Params: Number of params: 2
        //		0. usersCriteriaOnly
        //		1. reportid
        [RequestResponse("set")]
        internal void Set_ReportDelete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Two request values are required: index 0 is the flag and index 1 is the report id.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.Reporting))
            {
                cbResponse.ErrorText = "You do not have rights to run reports";
                return;
            }
            
            // The flag uses ParseBoolean without a fallback, and the report id falls back to -1.
            bool usersCriteriaOnly = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(0));
            int reportid = MesaUtilities.MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);

            try
            {
                Guid definition;
                bool confirmed;

                // definition is received here but not placed in the response.
                cbResponse.ErrorText = ReportDelete(loggedInUser, usersCriteriaOnly, reportid, out definition, out confirmed);

                // Now return our parameters
                cbResponse.InitRequestParams(1);
                // This handler sets the response parameter even when ErrorText is not empty. In
                // that case confirmed is still the false that ReportDelete assigned before its
                // try.
                cbResponse.SetRequestParam(0, confirmed);

            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region ReportUploadResults
        // Method:		ReportUploadResults
        // Description:	Uploads the specified client guids to use for the report results
        internal string ReportUploadResults(LoggedInUser loggedInUser, ref Guid searchid, string csvGUIDs)
        {
            // Our Result
            string result = string.Empty;

            // The helper is internal, not private, so other code in the assembly can call it. It
            // follows the same error-string contract as the other helpers.
            try
            {
                SqlParameter[] parameters = new SqlParameter[3];
                // searchid is in-out. The caller's GUID goes in, and the procedure's value
                // replaces it after the call.
                parameters[0] = MesaDAL.MakeInOutParam("@searchid", SqlDbType.UniqueIdentifier, 0, searchid);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                // The GUID list is one comma-separated string, sent as VarChar sized 8000.
                parameters[2] = MesaDAL.MakeInParam("@csvguids", SqlDbType.VarChar, 8000, csvGUIDs);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_UploadResults", parameters);

                // searchid is overwritten only after RunProc returns. If the call throws, the
                // caller's ref value is left unchanged.
                searchid = MesaUtilities.MesaUtilsBase.ParseGuid(parameters[0].Value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                result = ex.Message;
            }

            return result;
        }
        // Method:		Set_ReportUploadResults
        // Params: Number of params: 2
        //		0. searchid
        //		1. csvGUIDs
        [RequestResponse("set")]
        internal void Set_ReportUploadResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Two request values are required: index 0 is the search id and index 1 is the GUID
            // list.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // The search id is parsed with ParseGuid and passed by ref, so the value sent back can
            // differ from the one received.
            Guid searchid = MesaUtilities.MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            string csvGUIDs = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            try
            {
                // After this call searchid holds the GUID read from the procedure's output.
                cbResponse.ErrorText = ReportUploadResults(loggedInUser, ref searchid, csvGUIDs);

                // Now return our parameters
                if (cbResponse.ErrorText.Length == 0)
                {
                    // The single response parameter is that search id, added only when the helper
                    // reported no error.
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, searchid);
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true); // log it and throw it back to the client
            }
        }
        #endregion

        #region ReportRunActivitiesCriteria
        // Method:		ReportRunActivitiesCriteria
        // Description:	Runs the specified activities criteria and uploads the actguids into a
        //				report results folder
        private string ReportRunActivitiesCriteria(LoggedInUser loggedInUser,
                    bool findInactive, bool findCompleted, string userIds,
                    string subTypeFilter, string priorityFilter,
                    DateTime startDate, DateTime endDate, out Guid resultsID)
        {
            // Our Result
            string result = string.Empty;

            // Init value
            resultsID = Guid.Empty;

            // resultsID is set to Guid.Empty before the try and is sent as the input half of the
            // in-out parameter. A failed call therefore hands back Guid.Empty.
            try
            {
                SqlParameter[] parameters = new SqlParameter[9];
                parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parameters[1] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findInactive);
                parameters[2] = MesaDAL.MakeInParam("@findcompleted", SqlDbType.Bit, 0, findCompleted);
                // The three filter strings start as DBNull.Value and are replaced below only when
                // they have content.
                parameters[3] = MesaDAL.MakeInParam("@userIds", SqlDbType.VarChar, 8000, DBNull.Value);
                parameters[4] = MesaDAL.MakeInParam("@subtypefilter", SqlDbType.VarChar, 8000, DBNull.Value);
                parameters[5] = MesaDAL.MakeInParam("@priorityfilter", SqlDbType.VarChar, 8000, DBNull.Value);
                parameters[6] = MesaDAL.MakeInParam("@startdate", SqlDbType.DateTime, 0, startDate);
                parameters[7] = MesaDAL.MakeInParam("@enddate", SqlDbType.DateTime, 0, endDate); 
                // The procedure's value for @resultsid is what the caller receives as the results
                // id.
                parameters[8] = MesaDAL.MakeInOutParam("@resultsid", SqlDbType.UniqueIdentifier, 0, resultsID);

                // String.IsNullOrEmpty means that both null and "" reach the procedure as SQL
                // NULL, not as an empty string.
                if (!String.IsNullOrEmpty(userIds)) parameters[3].Value = userIds;
                if (!String.IsNullOrEmpty(subTypeFilter)) parameters[4].Value = subTypeFilter;
                if (!String.IsNullOrEmpty(priorityFilter)) parameters[5].Value = priorityFilter;

                loggedInUser.mesaDAL.RunProc("cb_Reporting_RunActivitiesCriteria", parameters);

                // The results id is read only after RunProc returns. It is parsed with ParseGuid
                // rather than cast, because a NULL output comes back as DBNull.Value.
                resultsID = MesaUtilities.MesaUtilsBase.ParseGuid(parameters[8].Value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                result = ex.Message;
            }

            return result;
        }
        #endregion
    }
}
