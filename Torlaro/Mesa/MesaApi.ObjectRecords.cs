using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Torlaro;
using Torlaro.RequestResponseParameters;
using MesaUtilities;
using MesaApi;
using Mesa.Config;

namespace Mesa
{
    public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
    {
        #region Data-Dictionary methods

        #region Torlaro General Support methods

        /// <summary>
        /// Method used to get any related (child) objects to a specified parent object(s).  Uses the object's relationship list to determine what is "related".
        /// NOTE:  "Parent" in this context means the objects whose ids were provided.  "Child" objects are objects that the provided ones are related too, either 
        /// explicitly (via the relationship list) or implicitly (as a child object, i.e; an activity's reminders).
        /// </summary>
        /// <param name="objectIds">Comma delimited list of the torlaro IDENTITY(ID).</param>
        /// <param name="relationshipTypes">Comma delimited list of the object types that the relationship should be satisfied by.  Providing NULL will be treated as a wildcard (=all object types).</param>
        /// <param name="dsObjects">Returned list of related objects (DataSet).</param>
        /// 
        /// <returns>A blank string if successful; otherwise a detailed error message.</returns>
        public string MesaObjectGetRelatedObjectByRelationships(string objectIds, string relationshipTypes, ref DataSet dsObjects)
        {
            string sError = string.Empty;

            try
            {
                dsObjects = _requestManager.MesaObjectGetRelatedObjectByRelationships(objectIds, relationshipTypes);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetRelatedObjectByRelationships");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }

            return sError;
        }

        /// <summary>
        /// Method used to set multiple relationships for a parent object ID. 
        /// </summary>
        /// <param name="parentObject">NameGuid of the parent object that will be getting the relationships set.</param>
        /// <param name="relationString">relationString of relationship info {requestType; destinationType; destinationId} separated by delimiter ^</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        public string MesaObjectSetMultipleRelationships(NameGuidType parentObject, string relationString)
        {
            // Both a null parent and an empty parent id are rejected before any server call.
            if ((null == parentObject) || (Guid.Empty == parentObject.GuidId))
            {
                return "Invalid parent object provided.";
            }

            // relationString must not be null; only an empty string gets the message.
            if (relationString.Length == 0)
            {
                return "Invalid relation string provided.";
            }

            string sError = string.Empty;

            try
            {
                _requestManager.MesaObjectSetMultipleRelationships(parentObject.GuidId, relationString);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectSetMultipleRelationships");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }


        /// <summary>
        /// Method that can be used to create/update multiple many-to-many relationships between MESA objects.
        /// </summary>
        /// <param name="sourceids">String of comma delimited object IDs (i.e. guid list) of source objects to create/update relationship with</param>
        /// <param name="relationids">String of comma delimited object IDs (i.e. guid list) of destination objects to create/update relationship with</param>
        /// <param name="relate">Flag to determine how whether to create and update a relationship between objects</param>
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectRelateManyToMany(string sourceids, string relationids, bool relate)
        {
            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectRelateManyToMany = null;
                CBResponse resp1 = null;

                // The final argument is the number of request parameters, and it must match the
                // indices 0 to 2 set below.
                this.BuildRequest(ref reqMesaObjectRelateManyToMany, RequestType.PutObject, RequestMethodId.MesaObjectRelateManyToMany, 3);
                
                reqMesaObjectRelateManyToMany.SetRequestParam(0, sourceids);
                reqMesaObjectRelateManyToMany.SetRequestParam(1, relationids);
                reqMesaObjectRelateManyToMany.SetRequestParam(2, relate);

                Request(reqMesaObjectRelateManyToMany, out resp1);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectRelateManyToMany");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }


        /// <summary>
        /// Reports all objects created or modified in the specified date range (optional) by the specified users.
        /// </summary>
        /// <param name="userList">Comma delimited list of the SQL-bigints of the user objects to be returned, or "all" to return everyones'.</param>
        /// <param name="dateStart">Start date/time of the range. If omitted (or passed as null), all objects before the "end" date will be returned.</param>
        /// <param name="dateStop">End date/time of the range. If omitted (or passed as null), all objects after the "start" date (and up to now) will be returned.  If both start and end dates are omitted, all objects for the specified profile(s) are returned.  Can be passed as NULL.</param>
        /// <param name="objectTypes">Comma-delimited list of the NUMERIC object types to return.  If omitted (or passed as NULL), all non notes/activities/messages will be returned.</param>
        /// <param name="searchModifiedTime">Flag that determines whether to perform the date search on the ModifiedTime (vs. CreatedTime) column.  Default is FALSE which then uses the CreatedTime column.  This allow reporting on when an object was first created or last modified.</param>
        /// <returns>A blank string if successful; otherwise a detailed error message.</returns>
        public string ReportObjectsByUser(string userList, DateTime dateStart, DateTime dateStop,
                                          string objectTypes,
                                          bool returnSummary, bool returnObjList,
                                          bool searchModifiedTime,
                                          ref DataSet dsObjects)
        {

            string sError = string.Empty;
            try
            {
                CBRequest reqObjReport = null;
                CBResponse respObjReport = null;

                // Seven parameters are declared; the indices 0 to 6 below must stay in step with
                // this count.
                this.BuildRequest(ref reqObjReport, RequestType.GetObject, RequestMethodId.ReportObjectsByUser, 7);

                // the client is going to send us the datetime in client-local format.  We need to have this in GMT
                // for the DB query
                if (dateStart != DateTime.MinValue)
                {
                    dateStart = dateStart.ToUniversalTime();
                }
                if (dateStop != DateTime.MinValue)
                {
                    dateStop = dateStop.ToUniversalTime();
                }

                reqObjReport.SetRequestParam(0, userList);
                reqObjReport.SetRequestParam(1, dateStart);
                reqObjReport.SetRequestParam(2, dateStop);
                reqObjReport.SetRequestParam(3, objectTypes);
                reqObjReport.SetRequestParam(4, returnSummary);
                reqObjReport.SetRequestParam(5, returnObjList);
                reqObjReport.SetRequestParam(6, searchModifiedTime);

                // The DataSet is replaced only when the response carries a value. Otherwise the
                // caller's DataSet is left as passed in.
                if (this.Request(reqObjReport, 1, out respObjReport))
                {
                    dsObjects = respObjReport.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "ReportObjectsByUser");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }

        /// <summary>
        /// Method used to add or update an item.
        /// </summary>
        /// <param name="mesaItemType">The item value type (@ItemType)</param>
        /// <param name="itemValue">The item value (@ItemValue) (SQL-VARIANT).</param>
        /// <param name="mesaObjId">The move target object (@MesaObjID).</param>
        /// <param name="objectType">The move source object's type (@ObjectType)</param>
        /// 
        /// <returns>Empty/null string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string ItemAddUpdate(int mesaItemType, object itemValue, Guid mesaObjId, int objectType)
        {
            string sError = string.Empty;

            try
            {
                CBRequest reqItemAddUpdate = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqItemAddUpdate, RequestType.PutObject, RequestMethodId.ItemAddUpdate, 4);

                /*--- START DATATIMEFIX*/
                // DateTime objects coming from form fields are in the LOCAL timezone.  We need to convert
                // them to UTC to ensure consistency with the date values coming out of the API.
                // Only values of date-with-time items are converted; plain date values are sent unchanged.
                if (_requestManager.IsDateWithTime(objectType, mesaItemType))
                {
                    MesaUtils.ConvertDateObject(ref itemValue, false);
                }
                /*--- END DATATIMEFIX*/
                
                reqItemAddUpdate.SetRequestParam(0, mesaItemType);
                reqItemAddUpdate.SetRequestParam(1, itemValue);
                reqItemAddUpdate.SetRequestParam(2, mesaObjId);
                reqItemAddUpdate.SetRequestParam(3, objectType);

                Request(reqItemAddUpdate, out resp1);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "ItemAddUpdate");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }

            return sError;
        }

        /// <summary>
        /// Method used to set an object's modified time.
        /// </summary>
        /// <param name="mesaObjId">The object (@MesaObjID).</param>
        /// <param name="forcedModifiedTime">The New Modified Time (@ModifiedTime) (Optional).</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectSetModifiedTime(Guid mesaObjId, DateTime forcedModifiedTime)
        {
            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectSetModifiedTime = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqMesaObjectSetModifiedTime, RequestType.PutObject, RequestMethodId.MesaObjectSetModifiedTime, 2);

                /*--- START DATATIMEFIX*/
                // DateTime objects coming from form fields are in the LOCAL timezone.  We need to convert
                // them to UTC to ensure consistency with the date values coming out of the API.
                if (forcedModifiedTime != DateTime.MinValue)
                {
                    forcedModifiedTime = forcedModifiedTime.ToUniversalTime();
                }
                /*--- END DATATIMEFIX*/
                
                reqMesaObjectSetModifiedTime.SetRequestParam(0, mesaObjId);
                reqMesaObjectSetModifiedTime.SetRequestParam(1, forcedModifiedTime);

                Request(reqMesaObjectSetModifiedTime, out resp1);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectSetModifiedTime");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }

            return sError;
        }

        /// <summary>
        /// Method used to create a new MESA object (this function only handles creation of the HEADER object, i.e;
        /// the 'object' table, not the 'activity', 'reminder', etc. specific information).  
        /// This function also updates the global MesaObjID object var.
        /// </summary>
        /// <param name="mesaObjType">Type of MESA object to create.</param>
        /// <param name="mesaObjName">Name of the MESA object.</param>
        /// <param name="otherKey">String that can be used to track the object for bidirectional synch.</param>
        /// <param name="createdDate">Date/Time to be used as the row's creation timestamp.  
        /// If null, the client's date/time will be used (through UTC conversion).</param>
        /// <param name="modifiedDate">Date/Time to be used as the row's modified timestamp.  
        /// If null, the client's date/time will be used (through UTC conversion).</param>
        /// <param name="mesaObjId">OUTPUT-Providing a ID value will insert/update using the provided guid -  NULL or {00000000-0000-0000-0000-000000000000} will INSERT the new record and return 
        /// the corresponding generated guid.</param>
        /// <param name="subType">The value of the subtype (@MesaObjSubType) to set.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void MesaObjectInsertUpdate(int mesaObjType, string mesaObjName, string otherKey, DateTime createdDate,
            DateTime modifiedDate, ref Guid mesaObjId, int subType)
        {
            // The rights check runs outside the try, so the SecurityException reaches the caller
            // rather than the exception handler.
            if (!_requestManager.AllowedToCreate(mesaObjType))
            {
                SchemaObject[] reqObjectType = _requestManager.GetObjectTypeList(true, mesaObjType);
                throw new SecurityException(string.Format("ERROR:  Insufficient rights to create or edit a new {0}.", reqObjectType[0].SingularName));
            }

            // An invalid subtype is silently replaced by 0 rather than rejected.
            if (!_requestManager.IsValidSubType(mesaObjType, subType))
            {
                subType = 0;
            }

            // The id is generated on the client, so the request always carries a non-empty id. The
            // server's reply then sets the final value.
            if (mesaObjId == Guid.Empty)
            {
                mesaObjId = Guid.NewGuid();
            }

            try
            {
                CBRequest reqMesaObjectInsertUpdate = null;
                CBResponse resp1 = null;
                // Eight parameters are declared, matching the indices 0 to 7 set below.
                this.BuildRequest(ref reqMesaObjectInsertUpdate, RequestType.PutObject, RequestMethodId.MesaObjectInsertUpdate, 8);

                /*--- START DATATIMEFIX*/
                // DateTime objects coming from form fields are in the LOCAL timezone.  We need to convert
                // them to UTC to ensure consistency with the date values coming out of the API.
                if (createdDate != DateTime.MinValue)
                {
                    createdDate = createdDate.ToUniversalTime();
                }
                if (modifiedDate != DateTime.MinValue)
                {
                    modifiedDate = modifiedDate.ToUniversalTime();
                }
                /*--- END DATATIMEFIX*/

                reqMesaObjectInsertUpdate.SetRequestParam(0, mesaObjType);
                reqMesaObjectInsertUpdate.SetRequestParam(1, mesaObjName);
                reqMesaObjectInsertUpdate.SetRequestParam(2, currentUserId);
                reqMesaObjectInsertUpdate.SetRequestParam(3, otherKey);
                reqMesaObjectInsertUpdate.SetRequestParam(4, createdDate);
                reqMesaObjectInsertUpdate.SetRequestParam(5, modifiedDate);
                reqMesaObjectInsertUpdate.SetRequestParam(6, mesaObjId);
                reqMesaObjectInsertUpdate.SetRequestParam(7, subType);

                // The id and the ObjectAdded event are updated only when the server returns a
                // value. Otherwise the generated id stays in mesaObjId.
                if (Request(reqMesaObjectInsertUpdate, 1, out resp1))
                {
                    mesaObjId = MesaUtilsBase.ParseGuid(resp1.GetRequestParam(0));
                    this.FireObjectAdded(mesaObjId, mesaObjName, mesaObjType);
                }

            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectInsertUpdate");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
        }

        /// <summary>
        /// Method used to create/update a MESA object (this function only handles creation of the HEADER object, i.e;
        /// the 'object' table, not the 'activity', 'reminder', etc. specific information).  
        /// This function also updates the global MesaObjID object var.
        /// </summary>
        /// <param name="mesaObjType">Type of MESA object to create.</param>
        /// <param name="mesaObjName">Name of the MESA object.</param>
        /// <param name="mesaObjId">OUTPUT-Providing a ID value will insert/update using the provided guid -  NULL or {00000000-0000-0000-0000-000000000000} will INSERT the new record and return 
        /// the corresponding generated guid.</param>
        /// <param name="subType">OUTPUT - The value of the subtype (@MesaObjSubType) to set.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void MesaObjectInsertUpdate(int mesaObjType, string mesaObjName, ref Guid mesaObjId, int subType)
        {
            if (!_requestManager.IsValidSubType(mesaObjType, subType))
            {
                subType = 0;
            }

            try
            {
                // In this overload the rights check runs inside the try, so a refusal goes to the
                // handler and also resets mesaObjId to Guid.Empty.
                if (!_requestManager.AllowedToCreate(mesaObjType))
                {
                    SchemaObject[] reqObjectType = _requestManager.GetObjectTypeList(true, mesaObjType);
                    throw new SecurityException(string.Format("Insufficient rights to create or edit a new {0}.", reqObjectType[0].SingularName));
                }

                if (mesaObjId == Guid.Empty)
                {
                    mesaObjId = Guid.NewGuid();
                }

                // On success the id returned by the request manager replaces the one sent.
                mesaObjId = _requestManager.MesaObjectInsertUpdate(mesaObjType, mesaObjName, currentUserId, mesaObjId, subType);

                this.FireObjectAdded(mesaObjId, mesaObjName, mesaObjType);


            }
            catch (Exception ex)
            {
                // The id is cleared on failure, so callers cannot mistake a generated but unsaved
                // id for a stored object.
                mesaObjId = Guid.Empty;
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectInsertUpdate");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
        }

        /// <summary>
        /// Method used to mark an object as a specific type.  
        /// </summary>
        /// <param name="objectType">Type of object to set.</param>
        /// <param name="parentObjectID">Object being associated with the specialized object.</param>
        /// <param name="objectID">Specialized object being created.</param>
        public void ObjectSetAsOther(int objectType, Guid parentObjectID, Guid objectID)
        {
            // Passes itemType 0 for a plain type change.
            ObjectSetAs(objectType, 0, parentObjectID, objectID);
        }

        /// <summary>
        /// Method used to mark an object as a specific type.  
        /// </summary>
        /// <param name="objectType">Type of object to set.</param>
        /// <param name="objectID">Object to convert to another object.</param>
        /// <param name="parentObjectID">Parent object (if any) for the new specialized
        /// object.</param>
        /// <param name="itemType">Type of object to be created.</param>
        public void ObjectSetAs(int objectType, int itemType, Guid parentObjectID, Guid objectID)
        {
            try
            {
                _requestManager.ObjectSetAs(objectType, itemType, parentObjectID, objectID);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "ObjectSetAs");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method );
            }
        }

        /// <summary>
        /// Method used to create a relationship between two MESA objects.
        /// </summary>
        /// <param name="mesaObjId1">The first MESA object's ID (NOT the specialized object ID!).</param>
        /// <param name="mesaObjId2">The 2nd MESAObjects' ID (NOT the specialized object ID!).</param>
        /// <param name="relate">Relate=true will relate the objects; relate=false will remove the relation.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectRelate(Guid mesaObjId1, Guid mesaObjId2, bool relate)
        {
            string sError = string.Empty;

            try
            {
                _requestManager.MesaObjectRelate(mesaObjId1, mesaObjId2, relate);
            }
            catch (Exception ex)
            {
                // The error message is returned without going through the exception handler.
                sError = ex.Message;
            }

            return sError;
        }

        /// <summary>
        /// Method used to set a MESA object's subtype.
        /// </summary>
        /// <param name="mesaObjId">The object ID.</param>
        /// <param name="subType">The value of the subtype (@MesaObjSubType) to set.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        public string MesaObjectSetSubType(Guid mesaObjId, int subType)
        {
            string sError = string.Empty;

            // A negative subtype is rejected without a server call. 0 is accepted.
            if (subType < 0)
            {
                sError = string.Format("ERROR:  Invalid subtype specified.  Unable to set the subtype.");
            }
            else
            {
                try
                {
                    _requestManager.MesaObjectSetSubType(mesaObjId, subType);
                    // The event fires only after the server call returns without throwing.
                    this.FireObjectSubtypeChange(mesaObjId, subType);
                }
                catch (Exception ex)
                {
                    sError = ex.Message;
                }
            }

            return sError;
        }


        /// <summary>
        /// Method used to set a MESA object's inactive status.
        /// </summary>
        /// <param name="mesaObjId">The object ID.</param>
        /// <param name="inactive">True for inactive; flase to restore the item.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        public string MesaObjectSetInactive(Guid mesaObjId, bool inactive)
        {
            string sError = string.Empty;

            try
            {
                _requestManager.SetInactive(mesaObjId, inactive);
                // The event fires only after the server call returns without throwing.
                this.FireObjectInactiveChanged(mesaObjId, inactive);
            }
            catch (Exception ex)
            {
                sError = ex.Message;
            }

            return sError;
        }

        /// <summary>
        /// Method used to set a MESA object's name.
        /// </summary>
        /// <param name="mesaObjId">The object ID.</param>
        /// <param name="objectType">The object's type.</param>
        /// <param name="name">The new name for the object.</param>
        public void MesaObjectSetName(Guid mesaObjId, int objectType, string name)
        {
            // There is no try here, so request failures reach the caller. objectType is used only
            // for the NameChanged event.
            CBRequest reqMesaObjectSetName = null;
            CBResponse resp1 = null;
            this.BuildRequest(ref reqMesaObjectSetName, RequestType.PutObject, RequestMethodId.MesaObjectSetName, 2);

            reqMesaObjectSetName.SetRequestParam(0, mesaObjId);
            reqMesaObjectSetName.SetRequestParam(1, name);

            // The NameChanged event fires only when the request reports success.
            if (Request(reqMesaObjectSetName, out resp1))
            {
                this.FireObjectNameChanged(mesaObjId, objectType, name);
            }


        }

        /// <summary>
        /// Method used to return a Name/Type pairing for a specific ID.  
        /// The server returns the name, type, subtype and inactive flag of the object.
        /// Returns null if the ID was empty or the object was not found.
        /// </summary>
        /// <param name="mesaObjId">Object ID to get info for</param>
        /// <returns>The object name type.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public NameGuidType MesaObjectGetNameType(Guid mesaObjId)
        {
            NameGuidType nameGuidType = null;

            try
            {
                // An empty id returns null without a server call.
                if (mesaObjId != Guid.Empty)
                {
                    CBRequest reqMesaObjectGetGetNameType = null;
                    CBResponse resp1 = null;
                    this.BuildRequest(ref reqMesaObjectGetGetNameType, RequestType.GetObject, RequestMethodId.MesaObjectNameTypeGet, 1);

                    reqMesaObjectGetGetNameType.SetRequestParam(0, mesaObjId);

                    // Four response values are expected: name, type, subtype and inactive flag.
                    if (this.Request(reqMesaObjectGetGetNameType, 4, out resp1))
                    {
                        string name = resp1.GetRequestParam(0) as string;
                        int type = MesaUtilsBase.ParseInteger(resp1.GetRequestParam(1), 0);
                        int subtype = MesaUtilsBase.ParseInteger(resp1.GetRequestParam(2), 0);
                        bool inactive = MesaUtilsBase.ParseBoolean(resp1.GetRequestParam(3), false);
                        // A type of 0 or less, which includes an unparseable type, counts as not
                        // found and leaves the result null.
                        if (type > 0)
                        {
                            nameGuidType = new NameGuidType(name, mesaObjId, type, subtype, inactive);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetNameType");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }

            return nameGuidType;
        }

        /// <summary>
        /// Method used to return a DataSet of objectids (unique) and associated type/name for each unique Torlaro object.
        /// </summary>
        /// <param name="objectids">A comma delimted list of the Objectids (SQL: BIGINT) to retrieve.</param>
        /// <param name="dsNameTypes">The returned data.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetNameTypesMultiple(string objectids, ref System.Data.DataSet dsNameTypes)
        {
            // The caller's DataSet is cleared or created first, but on success the reference is
            // replaced by the server's DataSet rather than filled. On failure the caller keeps the
            // empty one.
            if (dsNameTypes == null)
            {
                dsNameTypes = new DataSet();
            }
            else
            {
                dsNameTypes.Clear();
            }

            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectsNameTypesGetMultiple = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqMesaObjectsNameTypesGetMultiple, RequestType.GetObject, RequestMethodId.MesaObjectsNameTypesGetMultiple, 1);

                reqMesaObjectsNameTypesGetMultiple.SetRequestParam(0, objectids);

                if (this.Request(reqMesaObjectsNameTypesGetMultiple, 1, out resp1))
                {
                    dsNameTypes = resp1.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetNameTypesMultiple");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }

            return sError;
        }


        /// <summary>
        /// Method used to return a DataSet of objectids (unique) and associated type/name for each unique Torlaro object.
        /// </summary>
        /// <param name="objectids">A comma delimted list of the Objectids (SQL: BIGINT) to retrieve.</param>
        /// <param name="appendLookup">TRUE to append new lookup data / FALSE to clear and add new data</param>
        /// <param name="lookupData">The returned lookup data where the Lookup will be populated with new or appended data</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetNameTypesMultiple(string objectids, bool appendLookup, ref MesaUtilities.LookupData lookupData)
        {
            // objectids must not be null. The length check runs outside the try, so null throws to
            // the caller instead of returning a message.
            if (objectids.Length == 0)
            {
                return AddinExceptionHandler.FormatErrorMsg("Invalid object ids provided.");
            }

            // When the request returns no response parameter, lookupData is not touched in either
            // mode.
            DataSet dsNameTypes = new DataSet();
            if (lookupData == null)
            {
                lookupData = new LookupData();
            }

            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectsNameTypesGetMultiple = null;
                CBResponse resp = null;
                this.BuildRequest(ref reqMesaObjectsNameTypesGetMultiple, RequestType.GetObject, RequestMethodId.MesaObjectsNameTypesGetMultiple, 1);

                reqMesaObjectsNameTypesGetMultiple.SetRequestParam(0, objectids);

                if (this.Request(reqMesaObjectsNameTypesGetMultiple, 1, out resp))
                {
                    dsNameTypes = resp.GetRequestParam(0) as DataSet;

                    // appendLookup TRUE is mainly used by the grids that need to load additional records on an "on demand" basis
                    //	when performing scopebar queries.  For example, if a user has an active query where products should be
                    //	displayed, the grid will use an SQL window to only pull the rows displayed.  To avoid unnecessary calls
                    //	to the server for lookup values that are already in the local memory cache, the grid will try and first
                    //	serve up the value from this lookupsManager method.  This method will attempt to append a new rows JSON
                    //	encoded lookup values to the existing MDC.LookupsManager object.
                    // appendLookup FALSE is used anytime we need to clear the MDC and load new lookups values.
                    if (appendLookup == false)
                    {
                        // Replace mode clears the cache even when the server returns no rows,
                        // leaving only the returned DataSet.
                        lookupData.Clear();
                        lookupData.DSObjects = dsNameTypes;
                    }
                    // If we have data returned and we need to "append" this data into our existing lookupsManager object
                    // do so now.
                    else if (MesaUtilsBase.DSHasTableAndRowCount(dsNameTypes, "objects", 5))
                    {
                        DataTable dtObjs = dsNameTypes.Tables["objects"];

                        Guid objectId = Guid.Empty;
                        string displayVal = string.Empty;
                        int mesaObjType = 0, mesaObjSubType = 0; bool inactive = false;
                        DataRow nextRow;
                        for (int i = 0; i < dtObjs.Rows.Count; i++)
                        {
                            nextRow = dtObjs.Rows[i];
                            // Row columns are read by position: 0 is the id (Guid), 1 is the type
                            // (int), 2 is the display text, 3 is the subtype and 4 is the inactive
                            // flag. A different column type makes the casts throw, and rows
                            // already added before the failing row stay in lookupData.
                            objectId = (Guid)nextRow[0];
                            displayVal = nextRow[2].ToString();
                            mesaObjType = (int)nextRow[1];
                            mesaObjSubType = MesaUtilsBase.ParseInteger(nextRow[3], 0);
                            inactive = MesaUtilsBase.ParseBoolean(nextRow[4], false);

                            lookupData.Add(objectId, mesaObjType, displayVal, mesaObjSubType, inactive);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetNameTypesMultiple");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }

            return sError;
        }


        /// <summary>
        /// Method used to return the object id for a "named object" of a specific type.  
        /// Returns empty guid (00000000-0000-0000-0000-000000000000) if not found.
        /// </summary>
        /// <param name="mesaObjType">MESAOBJ_ type </param>
        /// <param name="mesaObjName">Name to search for.</param>
        /// <param name="mesaObjId">Found object ID or empty guid (00000000-0000-0000-0000-000000000000) if not found.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        public string MesaObjectGetByName(int mesaObjType, string mesaObjName, ref Guid mesaObjId)
        {
            string sError = string.Empty;
            // The id is reset before the lookup, so a not-found result or an error always leaves
            // Guid.Empty.
            mesaObjId = Guid.Empty;

            DataSet dsFoundObjects = new DataSet();

            sError = MesaObjectsGetByName(mesaObjType, mesaObjName, ref dsFoundObjects);
            if (sError.Length == 0)
            {
                try
                {
                    if (MesaUtilsBase.DSHasTableAndRowCount(dsFoundObjects, "objects", 3))
                    {
                        // Only the first row is used, so when several objects share the name, the
                        // first one the server returned wins.
                        mesaObjId = (Guid)dsFoundObjects.Tables["objects"].Rows[0][0];
                    }
                }
                catch (Exception ex)
                {
                    sError = ex.Message;
                }
            }

            return sError;
        }

        /// <summary>
        /// Method used to return the object ids for "named objects" of a specific type.  
        /// </summary>
        /// <param name="mesaObjType">MESAOBJ_ type </param>
        /// <param name="mesaObjName">Name to search for.</param>
        /// <param name="dsFoundObjects">The DataSet of found objects.</param>
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        public string MesaObjectsGetByName(int mesaObjType, string mesaObjName, ref DataSet dsFoundObjects)
        {
            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectGetByName = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqMesaObjectGetByName, RequestType.GetObject, RequestMethodId.MesaObjectsGetByName, 2);

                reqMesaObjectGetByName.SetRequestParam(0, mesaObjType);
                reqMesaObjectGetByName.SetRequestParam(1, mesaObjName);

                if (this.Request(reqMesaObjectGetByName, 1, out resp1))
                {
                    dsFoundObjects = resp1.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectsGetByName");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }

        /// <summary>
        /// Method used to return the object ids for an object of a specific type based on the
        /// other key value.  
        /// </summary>
        /// <param name="otherKey">Other key to search for.</param>
        /// <param name="objectType">Object type.</param>
        /// <param name="guidRet">Object guid returned from search.</param>
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetIdByOtherKey(string otherKey, int objectType, ref Guid guidRet)
        {
            string sError = string.Empty;

            try
            {
                CBRequest reqMesaObjectGetIdByOtherKey = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqMesaObjectGetIdByOtherKey, RequestType.GetObject, RequestMethodId.MesaObjectGetIdByOtherKey, 2);

                reqMesaObjectGetIdByOtherKey.SetRequestParam(0, otherKey);
                reqMesaObjectGetIdByOtherKey.SetRequestParam(1, objectType);

                // guidRet is set only when the server returns a value, so otherwise the caller's
                // value is left unchanged.
                if (this.Request(reqMesaObjectGetIdByOtherKey, 1, out resp1))
                {
                    guidRet = MesaUtilsBase.ParseGuid(resp1.GetRequestParam(0));
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetIdByOtherKey");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }


        /// <summary>
        /// Method used to return all objects that the 'mesaObjId' object is related to (i.e;
        /// all objects that are a child of 'mesaObjId').CbApiAccess method will enforce whether current user 
        /// has the ability to view objects.
        /// </summary>
        /// <param name="mesaObjId">ID of the MESA object to retrieve related objects for.</param>
        /// <param name="mesaObjType">Type of MESA object (refer to MESAOBJ_ values above).</param>
        /// <param name="replaceUsers">If TRUE, each row in the users column of the children object
        /// will be replaced with the userID and computed email address for that user.  Requires
        /// that Outlook API be available and instantiated (e.g. if called from within Outlook add-in,
        /// or similar application).</param>
        /// <param name="dsRelatedObjects">DataSet to return children object rows.</param>
        /// <param name="addedCount">Number of child objects returned.</param>
        /// 
        /// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string GetAllRelatedObjects(Guid mesaObjId, int mesaObjType, bool replaceUsers,
            ref DataSet dsRelatedObjects, ref int addedCount)
        {
            if (mesaObjId == Guid.Empty)
            {
                return "Invalid Torlaro object id specified.";
            }

            string sError = string.Empty;

            try
            {
                CBRequest reqGetRelatedObj = null;
                CBResponse resp1 = null;
                this.BuildRequest(ref reqGetRelatedObj, RequestType.GetObject, RequestMethodId.ObjectGetRelatedObjects, 3);

                reqGetRelatedObj.SetRequestParam(0, mesaObjId);
                reqGetRelatedObj.SetRequestParam(1, mesaObjType);
                reqGetRelatedObj.SetRequestParam(2, replaceUsers);

                // Two response values are expected: the DataSet and the child count. A count that
                // cannot be parsed becomes 0.
                if (this.Request(reqGetRelatedObj, 2, out resp1))
                {
                    dsRelatedObjects = resp1.GetRequestParam(0) as DataSet;
                    addedCount = MesaUtilsBase.ParseInteger(resp1.GetRequestParam(1), 0);
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "GetAllRelatedObjects");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                sError = ex.Message;
            }
            return sError;
        }

        /// <summary>
        /// Method used to downlaod an e-mail object.
        /// </summary>
        /// <param name="emailId">Email object's ID.</param>
        /// <returns>The downloaded e-mail.</returns>
        public Email EmailDownload(Guid emailId)
        {
            if (Guid.Empty == emailId)
            {
                // An empty id throws before the try, so the caller gets the ArgumentNullException
                // instead of a null result.
                throw new ArgumentNullException("emailId",  "No e-mail ID was provided");
            }

            try
            {
                CBResponse resp1 = null;
                CBRequest reqEmailDownload = BuildRequest(RequestType.GetObject, RequestMethodId.EmailDownload, 1);

                reqEmailDownload.SetRequestParam(0, emailId);

                if (this.Request(reqEmailDownload, 1, out resp1))
                {
                    // If the response value is not an Email, the ToLocal call throws, and the
                    // catch returns null.
                    Email email = resp1.GetRequestParam(0) as Email;
                    // Stored e-mail dates are converted to local time before being returned.
                    email.ToLocal();
                    return email;
                }

                return null;
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "EmailDownload");
                AddinExceptionHandler.HandleException(ex,  true, Guid.Empty, method);
                return null;
            }
        }

		/// <summary>
		/// Method used to add a maintenance action request.
		/// </summary>
		/// <param name="maintenanceActionType">Type of MM_ to add (MESAMaintenanceActions enum).</param>
		/// <param name="parm1">Parameter 1 (varies by MAX_TYPE), can be null.</param>
		/// <param name="parm2">Parameter 2 (varies by MAX_TYPE), can be null.</param>
		/// <param name="parm3">Parameter 3 (varies by MAX_TYPE), can be null.</param>
		/// <param name="maxTries">Maximum tries for this maintenance action type.</param>
		/// 
		/// <returns>Empty string if successful; detailed error message if not.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string AddMaintenanceAction(MesaMaintenanceAction maintenanceActionType, object parm1, object parm2, object parm3, int maxTries)
        {
            string sError = string.Empty;
            try
            {
                //API spec says RetrieveValue() should return null object on conversion error or if column variable is
                //not found, but during actual testing it appears to return DBNull.Value.  All code should be ready
                //to handle either condition, so we just make both return values uniform here.
                if (DBNull.Value == parm1)
                {
                    parm1 = null;
                }

                if (DBNull.Value == parm2)
                {
                    parm2 = null;
                }

                if (DBNull.Value == parm3)
                {
                    parm3 = null;
                }

                CBRequest reqMesaMaintenanceActionAdd = null;
                CBResponse resp1 = null;
                // Five parameters are declared, matching the indices 0 to 4 set below.
                this.BuildRequest(ref reqMesaMaintenanceActionAdd, RequestType.PutMaintenance, RequestMethodId.MaintenanceActionAdd, 5);

                // FIX:  DATETIME-ISSUE
                // DateTime objects coming from form fields are in the LOCAL timezone.  We need to convert
                // them to UTC to ensure consistency with the date values coming out of the API.
                if (parm1 is DateTime)
                {
                    MesaUtils.ConvertDateObject(ref parm1, false);
                }
                if (parm2 is DateTime)
                {
                    MesaUtils.ConvertDateObject(ref parm2, false);
                }
                if (parm3 is DateTime)
                {
                    MesaUtils.ConvertDateObject(ref parm3, false);
                }

                reqMesaMaintenanceActionAdd.SetRequestParam(0, maintenanceActionType);
                reqMesaMaintenanceActionAdd.SetRequestParam(1, parm1);
                reqMesaMaintenanceActionAdd.SetRequestParam(2, parm2);
                reqMesaMaintenanceActionAdd.SetRequestParam(3, parm3);
                reqMesaMaintenanceActionAdd.SetRequestParam(4, maxTries);
                

                Request(reqMesaMaintenanceActionAdd, out resp1);
            }
            catch (Exception ex)
            {
                // Failures are returned as text only; this method does not call the exception
                // handler.
                sError = ex.Message;
            }
            return sError;
        }

        /// <summary>
        /// Method used to connect set the necessary session variable and tenant server.
        /// Will optionally logout the previous active login.  Note that if you leave a current
        /// session active, you will only be able to connect using the same user login as the previous
        /// (can't just connect w/ non-user connection, i.e; can't login as DATAAPI user and then login
        /// as regular user without logging out of API session).
        /// </summary>
        /// <param name="doLogout">If TRUE, will call the Logout() method (MESAUserLogout in SQL) to 
        /// kill any previous active session.</param>
        /// <param name="loginName">The logon name (aka; user name) for the Torlaro user.</param>
        /// <param name="loginPwd">The logon password (optional).</param>
        /// <param name="availableServer">List of servers available to connect to.</param>
        /// <param name="usageProfile">The profile to use for usage data collection.</param>
        /// <param name="silent">If True, prompts for connection if a connection ot the server cannot be made.</param>
        /// <param name="shouldPromptForLogin">whether to run the interactive login to attempt to connect again.</param>
        /// <returns>Error message</returns>
        public string Login(bool doLogout, ref string loginName, string loginPwd, ref string availableServer, string usageProfile, bool silent, ref bool shouldPromptForLogin)
        {
            string error = string.Empty;
            shouldPromptForLogin = false;
            if (!silent)
            {
                shouldPromptForLogin = !silent; // prompt for login
            }

            // If no server matches availableServer, no login is attempted. error stays empty, and
            // the prompt flag is then taken from whether a session is already logged in.
            CbServerInfo serverToConnectTo = GetServerInformation(availableServer);

            if (serverToConnectTo != null)
            {
                error = Login(doLogout, loginName, loginPwd, serverToConnectTo);
            }

            // user failed to login - so pass back flag to caller saying should re-prompt user for login
            shouldPromptForLogin = !this.LoggedIn;

            // Save the login name
            if (this.LoggedIn)
            {
                bool saveConfig = false;

                // Update last login information
                if (Mesa.Config.ClientConfig.Instance.LastServerConnected != availableServer)
                {
                    Mesa.Config.ClientConfig.Instance.LastServerConnected = availableServer;
                    saveConfig = true;
                }

                // The user name and password are written back only if the server name is found in
                // the client configuration. A server missing from the list still gets
                // LastServerConnected updated.
                CbServerInfo selectedServer = Mesa.Config.ClientConfig.Instance.GetServerByName(availableServer);
                if (selectedServer != null)
                {
                    // Store the username
                    if (selectedServer.UserName != loginName)
                    {
                        selectedServer.UserName = loginName;
                        saveConfig = true;
                    }

                    // Store the password (if supposed to)
                    if (Mesa.Config.ClientConfig.Instance.SavePassword)
                    {
                        if (selectedServer.Password != loginPwd)
                        {
                            selectedServer.Password = loginPwd;
                            saveConfig = true;
                        }
                    }
                    else
                    {
                        // When passwords are not to be saved, any password already stored for this
                        // server is wiped, so switching the setting off clears it at the next
                        // successful login.
                        if (!String.IsNullOrEmpty(selectedServer.Password))
                        {
                            selectedServer.Password = String.Empty;
                            saveConfig = true;
                        }
                    }
                }

                // Save the configuration (if anything changed)
                if (saveConfig == true)
                {
                    // Saving is skipped when nothing changed, so repeated logins with the same
                    // details leave the configuration file alone.
                    Mesa.Config.ClientConfig.Instance.Save();
                }
            }

            // Determine whether we should reconnect
            if (!String.IsNullOrEmpty(error))
            {
                string lError = error.ToLower();
                // Only errors whose text contains neither "invalid login" nor "unable to connect"
                // force a new prompt. The check is on lowercased message text, so rewording either
                // server message changes whether the user is prompted again.
                if ((lError.IndexOf("invalid login") == -1) &&
                    (lError.IndexOf("unable to connect") == -1))
                {
                    shouldPromptForLogin = true;
                }
            }

            return error;
        }

        /// <summary>
        /// Method used to connect to a new server and set the necessary session variable and tenant server.
        /// Will optionally logout the previous active login.  Note that if you leave a current
        /// session active, you will only be able to connect using the same user login as the previous
        /// (can't just connect w/ non-user connection, i.e; can't login as DATAAPI user and then login
        /// as regular user without logging out of API session).
        /// </summary>
        /// <param name="doLogout">If TRUE, will call the Logout() method (MESAUserLogout in SQL) to 
        /// kill any previous active session.</param>
        /// <param name="serverToConnectTo">The server to connect to.</param>
        /// <param name="loginName">The logon name (aka; user name) for the Torlaro user.</param>
        /// <param name="loginPwd">The logon password (optional).</param>
        /// 
        /// <returns>Error message</returns>
        public string Login(bool doLogout, string loginName, string loginPwd, CbServerInfo serverToConnectTo)
        {
            string error = string.Empty;
            DateTime lastLoginDate = DateTime.MinValue;

            // BeforeLogin runs before the connection attempt, so a requested logout of the
            // previous session happens even if the new connection then fails.
            BeforeLogin(doLogout, true);


            // Connect to the server
            error = ConnectToServer(serverToConnectTo);

            // Bail if we couldn't connect
            if (!String.IsNullOrEmpty(error))
            {
                return error;
            }

            // The data server is recorded only after ConnectToServer returns no error. A failed
            // connection returns before this and before AfterLogin runs.
            this.currentDataServer = cbTransport.RemoteServer;

            // Attempt login
            if (!string.IsNullOrEmpty(loginName))
            {
                try
                {
                    string encryptedPwd = string.Empty;

                    if (!String.IsNullOrEmpty(loginPwd))
                    {
                        // The password is hashed twice with SHA-1 before it is sent. An empty or
                        // null password is sent as an empty string, not hashed.
                        encryptedPwd = MesaUtilsBase.EncryptSHA1(MesaUtilsBase.EncryptSHA1(loginPwd));
                    }

                    CBRequest reqMesaUserLogin = null;
                    // Five parameters are declared, matching slots 0 to 4.
                    this.BuildRequest(ref reqMesaUserLogin, RequestType.PutPublic, RequestMethodId.UserLogin, 5);

                    reqMesaUserLogin.SetRequestParam(0, loginName);
                    reqMesaUserLogin.SetRequestParam(1, encryptedPwd);

                    //This is now an APP/CLIENT string that will be used in the last login column.
                    reqMesaUserLogin.SetRequestParam(2, GetHostApplicationName());

                    //CBServer implements UTC replacement of column vals by the client aID convention, by applications
                    // telling UTC the datetime vals they're passing into a call should
                    // be treated as their own local time and not UTC.  So, we'd better tell the server os this.

                    reqMesaUserLogin.SetRequestParam(4, System.TimeZone.CurrentTimeZone);

                    // Parameter 3 is set only when a last-login date is known. Otherwise that slot
                    // is left as BuildRequest created it.
                    if (lastLoginDate != DateTime.MinValue)
                    {
                        reqMesaUserLogin.SetRequestParam(3, lastLoginDate);
                    }

                    // The server answers with the user's configuration (slot 2, read by AfterLogin),
                    // the schema tables for the client (slot 3), whether the user is an administrator
                    // (slot 4), whether mail is configured on it (slot 6) and the licence's expiry (slot 7).
                    CBResponse respMesaUserLogin;
                    if (Request(reqMesaUserLogin, out respMesaUserLogin))
                    {
                        this.dsUserCfg = respMesaUserLogin.GetRequestParam(2) as DataSet;
                        this.Schema.DSMesaSystem = respMesaUserLogin.GetRequestParam(3) as DataSet;
                        this.isUserAdmin = MesaUtilsBase.ParseBoolean(respMesaUserLogin.GetRequestParam(4), false);
                        this.mailConfigured = MesaUtilsBase.ParseBoolean(respMesaUserLogin.GetRequestParam(6), false);
                        this.serverExpirationDate = MesaUtilsBase.ParseDate(respMesaUserLogin.GetRequestParam(7));

                        // That login opened a server session of its own (slot 0). The client keeps
                        // the session below, so this one is ended: the server's logout ends the
                        // session its request carries.
                        CBRequest reqMesaUserLogout = new CBRequest(RequestType.LoginLogoff, RequestMethodId.UserLogin, 0);
                        reqMesaUserLogout.SessionId = respMesaUserLogin.GetRequestParamGuid(0);
                        Request(reqMesaUserLogout);
                    }

                    // The session and user ids are taken from the shared request manager's user
                    // data. currentUserId is what later inserts send as the creating user.
                    sessionId = OutlookRequestManager.Instance.UserData.SessionId;
                    currentUserId = OutlookRequestManager.Instance.UserData.UserId;
                }
                catch (Exception ex)
                {
                    // A wrong user name or password is returned to the caller without going
                    // through the exception handler. Any other failure is handled and also
                    // returned.
                    if (!ex.Message.ToLower().StartsWith("invalid user name or password"))
                    {
                        string method = string.Format("{0} {1}", "MesaApi", "Login");
                        AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                    }
                    error = ex.Message;
                }
            }

            loginPwd = string.Empty;

            AfterLogin(serverToConnectTo);

            return error;
        }
        #endregion

        #endregion

    }
}
