/*
 * Keeps a stored Exago configuration XML in step with one requested change to a data object and
 * its reporting fields. SaveExagoDataObjectSettings loads every data object and its field list,
 * applies the change to the matching object, rebuilds the config's entity list from the objects
 * left included, and passes it to ExagoHelper to save. Field lists come from search fields and a
 * stored procedure, and GetObjectNames and FormatObjectNameForExago supply display names and
 * identifier-safe names. Each field's included flag is read back from the XML's column metadata.
 * Database access goes through the MesaDAL handed in by the caller.
 */
namespace Torlaro
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Mime;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;
    using Torlaro.Exago;
    using CBRequestResponse;
    using AlvaNo;
    using MesaUtilities;
    using MesaUtilities.Communication;

    public partial class TorlaroServerData : IDisposable
    {
        internal Mesa.MesaDAL mesaDAL;
        private CBBatchQueue cbBatchQueue;

        private bool disposed;
        private LoggedInUser _systemLoggedInUser;
        private const int BILLINGPOPULATESECTIONS = 18;
        internal VelvoBex.ServerConfigurationConfig serverConfigurationConfig;
        private const string ErrMsgInvalidNumberOfRequestParms = "Invalid number of request parameters.";

        private const int DUPLICATETIMEOUT = 21600;
        private const int DEFAULTMERGEBATCHSIZE = 20000;

        private const int FORMULATIMEOUT = 21600;
        private const int FORMULABATCHSIZE = 1000;

        /// <summary>
        /// Only dataObjects[0] is read, so the array must hold at least one element. When xmlPath
        /// is empty or the file is missing, nothing is changed or saved. Errors while loading or
        /// rebuilding the config are logged and rethrown. A failed save is raised as an exception
        /// carrying the save message.
        /// </summary>
        public void SaveExagoDataObjectSettings(LoggedInUser loggedInUser, ExagoDataObjectModel[] dataObjects, string xmlPath, string parentXmlPath)
        {
            string saveErrMsg = string.Empty;
            ExagoConfigModel exagoConfigModel = null;
            bool shouldSave = false;
            ExagoDataObjectModel[] changesForConfig = null;
            ExagoHelper eh = new ExagoHelper();
            Guid logId = Guid.NewGuid();
            var oDataObject = dataObjects[0];
            // Current state before the change: each object's columns come from
            // GetFieldsForExagoDataObject, whose IncludedInExago flags mirror the entities already
            // present in the XML.
            ExagoDataObjectModel[] eDataObjects = eh.GetListOfExagoDataObjects(loggedInUser.mesaDAL, loggedInUser.Id, xmlPath);
            foreach (var eDataObject in eDataObjects)
            {
                eDataObject.Columns = this.GetFieldsForExagoDataObject(loggedInUser.mesaDAL, loggedInUser.Id, eDataObject.DataObjectName, eDataObject.ObjectType, xmlPath);
            }

            if (!string.IsNullOrEmpty(xmlPath))
            {
                if (File.Exists(xmlPath))
                {
                    try
                    {
                        exagoConfigModel = eh.LoadExagoConfigFromXML(xmlPath);
                        if (exagoConfigModel != null)
                        {
                            // Formatted like FormatObjectNameForExago, so it can be compared with
                            // entity names in the XML. For example, "Cost (USD)" becomes
                            // "Cost_(USD)" and then "Cost_USD". A regex taking longer than 1.5
                            // seconds throws a timeout exception, which the catch below logs and
                            // rethrows.
                            var singularNameFormatted = oDataObject.DataObjectName.Replace(" ", "_").Replace("-", "_");
                            // Remove all characters that aren't a letter, number, underscore or dash
                            singularNameFormatted = Regex.Replace(singularNameFormatted, @"[^\w-]", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));

                            // The existing data object is matched by ObjectType, and also by name
                            // for database-only data objects (type 0).
                            var customDO = eDataObjects.FirstOrDefault(r => r.ObjectType == oDataObject.ObjectType && (oDataObject.ObjectType != 0 || r.DataObjectName == oDataObject.DataObjectName));
                            var doIndex = Array.IndexOf(eDataObjects, customDO);

                            if (customDO != null)
                            {
                                // Three cases follow. A blank formatted name with no fields
                                // selected includes the object with only its read-only column. A
                                // name with no matching entity includes every column. An existing
                                // entity with fields selected turns on only the field whose
                                // FieldId matches the first requested column. A blank name with
                                // fields selected changes nothing.
                                var nameIsBlank = string.IsNullOrEmpty(singularNameFormatted);
                                var hasFieldsSelected = oDataObject.Columns.Count >= 1;

                                var entityDoesntExist = !exagoConfigModel.Entities.Any(r => r.EntityName.Equals(singularNameFormatted));
                                if (nameIsBlank)
                                {
                                    if (!hasFieldsSelected)
                                    {
                                        customDO.IncludedInExago = true;
                                        customDO.Columns.ForEach(dataCol => dataCol.IncludedInExago = false);
                                        // The object must have at least one read-only column,
                                        // because First throws when none exists. For typed objects
                                        // that column is the synthetic "_Id" field added by
                                        // GetFieldsForExagoDataObject.
                                        customDO.Columns.Where(r => r.IsReadonly == true).First().IncludedInExago = true;
                                    }
                                }
                                else if (entityDoesntExist)
                                {
                                    customDO.IncludedInExago = true;
                                    customDO.Columns.ForEach(dataCol => dataCol.IncludedInExago = true);
                                }
                                else if (hasFieldsSelected)
                                {
                                    // The other columns keep the included state read from the XML,
                                    // so a request adds one field at a time.
                                    customDO.Columns.Where(r => r.FieldId == oDataObject.Columns[0].FieldId).First().IncludedInExago = true;
                                }

                                if (doIndex >= 0)
                                {
                                    eDataObjects[doIndex] = customDO;
                                }
                            }

                            // Despite its name, dropClones holds the entities to keep. It starts
                            // with every entity whose ClonedFrom is empty, so cloned entities are
                            // left out here and rebuilt later by ConfigureExagoDataObjectClones.
                            var dropClones = new List<ExagoConfigEntityModel>();

                            ExagoDataObjectModel[] dataObjectsRemoved = eDataObjects?.Where(x => !x.IncludedInExago).ToArray();

                            dropClones = exagoConfigModel.Entities.Where(x => string.IsNullOrEmpty(x.ClonedFrom)).ToList();

                            // Objects whose included flag is off are removed by matching entity
                            // DBName against object name. For example, an excluded "Invoices"
                            // object drops the non-clone entity with DBName "Invoices".
                            if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataObjectsRemoved))
                            {
                                var dropNames = dataObjectsRemoved.Select(x => x.DataObjectName).ToArray();

                                if (!MesaUtilsBase.CollectionIsNullOrEmpty(exagoConfigModel.Entities) && !MesaUtilsBase.CollectionIsNullOrEmpty(dropNames))
                                    dropClones = exagoConfigModel.Entities.Where(x => !dropNames.Contains(x.DBName) && string.IsNullOrEmpty(x.ClonedFrom)).ToList();
                            }

                            changesForConfig = eDataObjects?.Where(x => x.IncludedInExago).ToArray();

                            if (!MesaUtilsBase.CollectionIsNullOrEmpty(changesForConfig))
                            {
                                // This is where we decide what to save and what to remove
                                ExagoDataObjectModel[] dataObjectsFromDb = eh.RequestListOfExagoDataObjectsFromDatabase(loggedInUser.mesaDAL, loggedInUser.UserId);

                                // An object with columns gets a fresh entity that replaces any
                                // kept entity with the same DBName. An object without columns gets
                                // a new entity only when no kept entity already has its name.
                                foreach (var changesForConfigItem in changesForConfig)
                                {
                                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(changesForConfigItem.Columns))
                                    {
                                        // Columns that are not included are dropped, but read-only
                                        // ones stay, so the Id column remains in the rebuilt
                                        // entity.
                                        changesForConfigItem.Columns = changesForConfigItem.Columns?.Where(x => x.IncludedInExago || x.IsReadonly).ToList();
                                        ExagoConfigEntityModel exagoEntity = InitExagoConfigEntityModel(loggedInUser.mesaDAL, changesForConfigItem, exagoConfigModel, dataObjectsFromDb);
                                        dropClones = dropClones?.Where(x => x.DBName != changesForConfigItem.DataObjectName)?.ToList();
                                        if (dropClones == null)
                                        {
                                            dropClones = new List<ExagoConfigEntityModel>();
                                        }
                                        dropClones.Add(exagoEntity);
                                    }
                                    else if (dropClones?.FirstOrDefault(x => x.DBName == changesForConfigItem.DataObjectName) == null)
                                    {
                                        ExagoConfigEntityModel exagoEntity = InitExagoConfigEntityModel(loggedInUser.mesaDAL, changesForConfigItem, exagoConfigModel, dataObjectsFromDb);
                                        dropClones.Add(exagoEntity);
                                    }
                                }

                                // Objects left with no columns are removed from the list passed to
                                // SaveExagoConfiguration, even though an entity may have been
                                // added for them above.
                                changesForConfig = changesForConfig?.Where(x => !MesaUtilsBase.CollectionIsNullOrEmpty(x.Columns)).ToArray();
                            }

                            // Nothing is saved when no entities remain. Otherwise clones and joins
                            // stored in the database are applied to the new list, and the entities
                            // are written back sorted by DBName.
                            if (!MesaUtilsBase.CollectionIsNullOrEmpty(dropClones))
                            {
                                shouldSave = true;

                                ExagoJoinData[] joinsAndClonesFromDb = GetExagoJoinsAndClonesData(loggedInUser.mesaDAL);
                                ConfigureExagoDataObjectClones(joinsAndClonesFromDb, dropClones);
                                exagoConfigModel.Entities = dropClones?.OrderBy(x => x.DBName).ToArray();
                                ConfigureExagoJoins(joinsAndClonesFromDb, exagoConfigModel);
                            }
                        }
                    }
                    catch (Exception err) // Catch xml doc loading issues or elements not being found
                    {
                        Mesa.CustomExceptionHandler.HandleException(err);
                        throw;
                    }

                    // saveErrMsg is still empty at this point. The save reports failure only
                    // through its out parameter, which is turned into an exception.
                    if (shouldSave && string.IsNullOrEmpty(saveErrMsg))
                    {
                        eh.SaveExagoConfiguration(loggedInUser.mesaDAL, exagoConfigModel, changesForConfig, xmlPath, parentXmlPath, out saveErrMsg, loggedInUser.UserId, logId);
                        if (!string.IsNullOrEmpty(saveErrMsg))
                        {
                            throw new Exception(saveErrMsg);
                        }
                    }
                }
            }
        }

        #region Exago

        public JsonResult GetConfigFilePath(string errMsgPrefix, out string xmlPath, out string parentXmlPath)
        {
            xmlPath = string.Empty;
            parentXmlPath = string.Empty;
            try
            {
                string exagoConfigDirectory = this.serverConfigurationConfig.Config.ExagoConfigDirectory;
                Torlaro.Exago.ExagoProcessor exagoProcessor = InitExagoProcessor();
                var xmlFileName = exagoProcessor.ConfigFileName;
                var parentFileName = exagoProcessor.BaseConfigFileName;

                if (!string.IsNullOrEmpty(exagoConfigDirectory))
                {
                    if (!string.IsNullOrEmpty(parentFileName))
                    {
                        parentXmlPath = Path.Combine(exagoConfigDirectory, string.Format("{0}.xml", parentFileName));
                    }

                    if (!string.IsNullOrEmpty(xmlFileName))
                    {
                        xmlPath = Path.Combine(exagoConfigDirectory, string.Format("{0}.xml", xmlFileName));
                    }
                }

                if (string.IsNullOrEmpty(xmlPath))
                {
                    // With errMsgPrefix "Save" the message reads "Save: the configuration file
                    // could not be found."; without a prefix it reads "Error: the configuration
                    // file could not be found."
                    string errMsg = "the configuration file could not be found";
                    if (string.IsNullOrEmpty(errMsgPrefix))
                    {
                        errMsg = string.Format("Error: {0}.", errMsg);
                    }
                    else
                    {
                        errMsg = string.Format("{0}: {1}.", errMsgPrefix, errMsg);
                    }
                    throw new Exception(errMsg);
                }
            }
            catch (Exception)
            {
            }
            // The results are passed back only through xmlPath and parentXmlPath, and the returned
            // JsonResult is null.
            return null;
        }

        /// <summary>
        /// For a nonzero objectType, the list starts with a synthetic read-only Id field, then adds
        /// search-field columns, then adds stored-procedure rows. For type 0 only the
        /// stored-procedure rows are used. Every field's included flag is then set from the
        /// entities in the XML at xmlPath.
        /// </summary>
        public List<ExagoDataObjectFieldModel> GetFieldsForExagoDataObject(Mesa.MesaDAL mesaDAL, Guid loggedInUserId, string dataObjectName, int objectType, string xmlPath)
        {
            List<ExagoDataObjectFieldModel> dataObjectFields = new List<ExagoDataObjectFieldModel>();

            string[] existingFieldNames;

            if (objectType != 0)
            {
                // The fallback "Object" is used when the type has no row in MesaSysObjects, giving
                // the field "Object_Id". A singular name of "Sales Order" gives display "Sales
                // Order Id" and field "Sales_Order_Id".
                string singularObjectName = "Object";
                string singularObjectNameForExago = "Object";
                CBObjectNameModel[] objectNames = GetObjectNames(mesaDAL, new int[] { objectType });
                if (!MesaUtilsBase.CollectionIsNullOrEmpty(objectNames))
                {
                    singularObjectName = objectNames[0].ObjectSingularName;
                    singularObjectNameForExago = FormatObjectNameForExago(objectNames[0]).ObjectSingularName;
                }

                dataObjectFields.Add(new ExagoDataObjectFieldModel
                {
                    DataObjectName = dataObjectName,
                    ExagoFieldType = "guid",
                    FieldDisplayName = singularObjectName + " Id",
                    FieldName = singularObjectNameForExago + "_Id",
                    IncludedInExago = false,
                    IsReadonly = true
                });

                // Get the search fields
                List<SearchField> searchFields = GetSearchFields(mesaDAL, objectType);
                if (!MesaUtilsBase.CollectionIsNullOrEmpty(searchFields))
                {
                    // Be certain to add any fields we added specifically for Exago
                    string tmpFieldName;
                    string tmpFieldDisplayName;
                    string tmpFieldType;

                    foreach (var searchField in searchFields)
                    {
                        tmpFieldName = string.Empty;
                        tmpFieldDisplayName = string.Empty;
                        tmpFieldType = string.Empty;

                        // The names are recomputed on every pass, so names added earlier in this
                        // loop also count when a new name is disambiguated.
                        existingFieldNames = dataObjectFields.Select(f => f.FieldName).ToArray();

                        this.GetFieldNameFromSearchField(searchField, existingFieldNames, out tmpFieldDisplayName, out tmpFieldName);
                        tmpFieldType = GetFieldTypeFromSearchField(searchField);
                        // GetFieldTypeFromSearchField returns a non-empty type in every case, so
                        // this check in practice skips fields that got no name, such as chained
                        // fields.
                        if (!string.IsNullOrEmpty(tmpFieldName) && !string.IsNullOrEmpty(tmpFieldType))
                        {
                            dataObjectFields.Add(new ExagoDataObjectFieldModel
                            {
                                DataObjectName = dataObjectName,
                                ExagoFieldType = tmpFieldType,
                                FieldDisplayName = tmpFieldDisplayName,
                                FieldId = searchField.FieldId,
                                FieldName = tmpFieldName,
                                IncludedInExago = false,
                                IsReadonly = false
                            });
                        }
                    }

                    // Stored-procedure fields are appended only inside this branch, so a typed
                    // object with no search fields gets just its Id field.
                    List<ExagoDataObjectFieldModel> existingExago = GetListOfFieldsForExagoDataObject(mesaDAL, dataObjectName, objectType);
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(existingExago))
                    {
                        dataObjectFields.AddRange(existingExago);
                    }
                }
            }
            else
            {
                dataObjectFields = this.GetListOfFieldsForExagoDataObject(mesaDAL, dataObjectName);
            }

            ExagoHelper eh = new ExagoHelper();
            ExagoConfigModel configModel = eh.LoadExagoConfigFromXML(xmlPath);

            MarkIncludedDataObjectFields(ref dataObjectFields, configModel);
            return dataObjectFields;
        }

        /// <summary>
        /// Each row becomes a field tagged with the requested dataObjectName; FieldId is not set. A
        /// database error is logged, and the rows read before it, possibly none, are returned.
        /// </summary>
        public List<ExagoDataObjectFieldModel> GetListOfFieldsForExagoDataObject(Mesa.MesaDAL dal, string dataObjectName = "", int objectType = 0)
        {
            List<ExagoDataObjectFieldModel> fields = new List<ExagoDataObjectFieldModel>();
            SqlParameter[] procParms = new SqlParameter[] { Mesa.MesaDAL.MakeInParam("@dataObjectName", 100, dataObjectName, true),
                                                            Mesa.MesaDAL.MakeInParam("@objectType", objectType)};
            try
            {
                using (IDataReader reader = dal.RunProcReader("cb_Exago_GetFieldsForDataObject", procParms))
                {
                    while (reader.Read())
                    {
                        var fieldName = MesaUtilsBase.ParseString(reader["fieldName"]);
                        var fieldDisplayName = MesaUtilsBase.ParseString(reader["fieldDisplayName"]);
                        var readonlyObj = MesaUtilsBase.ParseBoolean(reader["readonly"], false);
                        var fieldType = MesaUtilsBase.ParseString(reader["fieldType"]);

                        fields.Add(
                            new ExagoDataObjectFieldModel
                            {
                                FieldName = fieldName,
                                FieldDisplayName = fieldDisplayName,
                                ExagoFieldType = fieldType,
                                IsReadonly = readonlyObj,
                                DataObjectName = dataObjectName
                            });
                    }
                }
            }
            catch (Exception dbErr)
            {
                Mesa.CustomExceptionHandler.HandleException(dbErr);
            }

            return fields;
        }

        private void MarkIncludedDataObjectFields(ref List<ExagoDataObjectFieldModel> dataObjectFields, ExagoConfigModel configModel)
        {
            // Nothing changes when there are no fields, no config or no entities, so the fields
            // keep IncludedInExago as set by their callers.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataObjectFields) &&
                    configModel != null &&
                        !MesaUtilsBase.CollectionIsNullOrEmpty(configModel.Entities)
                      )
            {
                foreach (var field in dataObjectFields)
                {
                    // The entity is matched on EntityName exactly, but column names are compared
                    // after ToLower. For example, "F_12_3" in the metadata matches the field
                    // "f_12_3".
                    ExagoConfigEntityModel entity = configModel.Entities.FirstOrDefault(x => x.EntityName == field.DataObjectName);

                    if (entity != null && !MesaUtilsBase.CollectionIsNullOrEmpty(entity.ColumnMetadata) && entity.ColumnMetadata.Any(x => x.ColumnName.ToLower() == field.FieldName.ToLower()))
                    {
                        field.IncludedInExago = true;
                    }
                }
            }
        }

        /// <summary>
        /// Passing null or an empty array removes the WHERE clause, so every object type is
        /// returned. Rows whose id parses to zero or less are skipped. Errors are logged and
        /// rethrown.
        /// </summary>
        private CBObjectNameModel[] GetObjectNames(Mesa.MesaDAL dal, int[] objectTypes, bool renameActivity = true)
        {
            List<CBObjectNameModel> objectNames = new List<CBObjectNameModel>();

            try
            {
                StringBuilder sqlText = new StringBuilder();

                sqlText.AppendLine("SELECT id, [name], singularname FROM\tdbo.MesaSysObjects");

                if (!MesaUtilsBase.CollectionIsNullOrEmpty(objectTypes))
                {
                    // The ids are integers, so {3, 7} becomes "WHERE id in (3, 7)" and only digits
                    // and minus signs reach the SQL text.
                    sqlText.AppendLine(string.Format("WHERE id in ({0})", string.Join(", ", objectTypes)));
                }
                sqlText.AppendLine("ORDER BY id");

                using (IDataReader reader = dal.RunSqlQueryReader(sqlText.ToString()))
                {
                    while (reader.Read())
                    {
                        CBObjectNameModel cbObjectName = new CBObjectNameModel();
                        cbObjectName.ObjectType = MesaUtilsBase.ParseInteger(reader["id"], 0);
                        cbObjectName.ObjectName = MesaUtilsBase.ParseString(reader["name"]);
                        cbObjectName.ObjectSingularName = MesaUtilsBase.ParseString(reader["singularname"]);

                        // Only the plural name is changed, so a type named "Activity" is listed as
                        // "Activities" unless renameActivity is false.
                        if (renameActivity && string.Equals("Activity", cbObjectName.ObjectName))
                        {
                            cbObjectName.ObjectName = "Activities";
                        }

                        if (cbObjectName.ObjectType > 0)
                        {
                            objectNames.Add(cbObjectName);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Mesa.CustomExceptionHandler.HandleException(err);
                throw;
            }

            return objectNames.ToArray();
        }

        /// <summary>
        /// Returns a new model and leaves the input as it was. Spaces and dashes become
        /// underscores, then anything other than word characters and dashes is removed. For
        /// example, "Work-Order Item" becomes "Work_Order_Item". Because dashes are replaced first,
        /// the result holds only word characters.
        /// </summary>
        public CBObjectNameModel FormatObjectNameForExago(CBObjectNameModel objectNameModel)
        {
            var nameForExago = objectNameModel.ObjectSingularName.Replace(" ", "_").Replace("-", "_");
            // Remove all characters that aren't a letter, number, underscore or dash
            nameForExago = Regex.Replace(nameForExago, @"[^\w-]", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));

            var nameForExagoP = objectNameModel.ObjectName.Replace(" ", "_").Replace("-", "_");
            // Remove all characters that aren't a letter, number, underscore or dash
            nameForExagoP = Regex.Replace(nameForExagoP, @"[^\w-]", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));

            return new CBObjectNameModel()
            {
                ObjectType = objectNameModel.ObjectType,
                ObjectSingularName = nameForExago,
                ObjectName = nameForExagoP
            };
        }

        /// <summary>
        /// Both outputs stay empty for fields whose Chain has more than one entry. If "f_12_3" is
        /// taken, the name becomes "f_12_3_1" and the display name "Amount 1". If that is taken
        /// too, it becomes "f_12_3_2" and "Amount 2".
        /// </summary>
        private void GetFieldNameFromSearchField(SearchField searchField, string[] existingFieldNames, out string fieldDisplayName, out string fieldName)
        {
            fieldDisplayName = string.Empty;
            fieldName = string.Empty;

            // Chained fields need to be handled later
            if (searchField.Chain.Count > 1)
            {
                return;
            }

            fieldDisplayName = searchField.Name;
            fieldName = GetFieldNameFromFieldId(searchField.FieldId);

            // Disambiguate the field name against the names already in use
            string baseFieldName = fieldName;
            int suffix = 0;
            while (existingFieldNames.Contains(fieldName))
            {
                suffix++;
                fieldName = baseFieldName + "_" + suffix.ToString();
            }

            if (suffix > 0)
            {
                fieldDisplayName = fieldDisplayName + " " + suffix.ToString();
            }
        }

        /// <summary>
        /// Colons become underscores behind an "f_" prefix, so "12:3" gives "f_12_3", which is a
        /// usable column name.
        /// </summary>
        public string GetFieldNameFromFieldId(string fieldId)
        {
            return string.Format("f_{0}", fieldId.Replace(":", "_"));
        }

        /// <summary>
        /// Search field types are mapped to Exago type names, and any type not listed falls back to
        /// "string".
        /// </summary>
        private string GetFieldTypeFromSearchField(SearchField searchField)
        {
            switch (searchField.FieldType)
            {
                case FieldType.Date:
                    return "date";

                case FieldType.DateTime:
                    return "datetime";

                case FieldType.TrueFalse:
                    return "boolean";

                case FieldType.Decimal:
                    // Decimal fields are split by their SQL type: BigInt, Int and SmallInt map to
                    // "int", and every other SQL type, TinyInt included, maps to "decimal".
                    SqlDbType sqlDbType = Mesa.MesaSchema.GetSqlType(searchField.ctsType, 0);
                    if (sqlDbType == SqlDbType.BigInt
                            || sqlDbType == SqlDbType.Int
                                || sqlDbType == SqlDbType.SmallInt)
                    {
                        return "int";
                    }
                    else
                    {
                        return "decimal";
                    }

                case FieldType.Splitter:
                    return "guid";

                default:
                    return "string";
            }
        }

        /// <summary>
        /// The processor is built over this instance, and sid is passed through unchanged;
        /// GetConfigFilePath reads its config file names from it.
        /// </summary>
        private ExagoProcessor InitExagoProcessor(Guid? sid = null)
        {
            return new ExagoProcessor(this, sid);
        }

        /// <summary>
        /// Builds the entity from the data object's columns and its database definition. When the
        /// config already holds an entity with the same DBName and non-empty data domains, the
        /// domains of the first such DBName match are copied over, so rebuilding an entity does not
        /// lose them.
        /// </summary>
        private ExagoConfigEntityModel InitExagoConfigEntityModel(Mesa.MesaDAL dal, ExagoDataObjectModel dataObjectModel, ExagoConfigModel configModel, ExagoDataObjectModel[] dataObjectFromDbs)
        {
            ExagoConfigEntityModel exagoEntity = InitFromExagoDataObjectModel(dal, dataObjectModel, dataObjectFromDbs);

            if (exagoEntity != null)
            {
                if (configModel != null && !MesaUtilsBase.CollectionIsNullOrEmpty(configModel.Entities) && configModel.Entities.Any(x => x.DBName == exagoEntity.DBName && !string.IsNullOrEmpty(x.DataDomains)))
                {
                    var dataDomain = configModel.Entities.Where(x => x.DBName == exagoEntity.DBName).Select(x => x.DataDomains).FirstOrDefault();
                    exagoEntity.DataDomains = dataDomain;
                }
            }
            return exagoEntity;
        }
        #endregion Exago
    }
}
