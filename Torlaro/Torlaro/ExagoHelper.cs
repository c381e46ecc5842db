using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using MesaUtilities;

namespace Torlaro
{
    public class ExagoHelper
    {
        /// <summary>
        /// Constructs and returns the ExagoDataObjectModel list based on the DB objects and the marked included objects from the configuration xml 
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="loggedInUserId"></param>
        /// <param name="xmlPath">The xml path of the file that holds the cb exago configuration for the site</param>
        /// <returns></returns>
        public ExagoDataObjectModel[] GetListOfExagoDataObjects(Mesa.MesaDAL dal, Guid loggedInUserId, string xmlPath)
        {
            // Database errors are swallowed and yield an empty array, while config read errors are
            // rethrown from LoadExagoConfigFromXML and propagate to the caller.
            ExagoDataObjectModel[] exagoDataObjects = RequestListOfExagoDataObjectsFromDatabase(dal, loggedInUserId);
            ExagoConfigModel exagoConfig = LoadExagoConfigFromXML(xmlPath);

            //mark the dataObjects that are already in the config:
            MarkIncludedDataObjects(exagoDataObjects, exagoConfig);

            return exagoDataObjects;
        } //end method GetListOfExagoDataObjects

        /// <summary>
        /// Loads and returns the ExagoConfigModel
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public ExagoConfigModel LoadExagoConfigFromXML(string xmlPath)
        {
            ExagoConfigModel model = new ExagoConfigModel();

            try
            {
                string xml = File.ReadAllText(xmlPath);
                XmlSerializer serializer = new XmlSerializer(typeof(ExagoConfigModel));

                using (StringReader reader = new StringReader(xml))
                {
                    model = (ExagoConfigModel)serializer.Deserialize(reader);
                } //end using
            }
            catch (Exception ex)
            {
                //handle the exception and log it
                string exMessage = "There was an error reading the custom reports configuration";
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    exMessage = string.Format("{0}: {1}", exMessage, ex.Message);
                }
                else
                {
                    exMessage += ".";
                }

                // The original exception is kept as the inner exception, and the message carries
                // the prefix, for example "There was an error reading the custom reports
                // configuration: <reason>".
                Exception e = new Exception(exMessage, ex);
                throw e;
            } //end try-catch

            return model;
        } //end method LoadExagoConfigFromXML

        /// <summary>
        /// Saves the changes to the configuration.
        /// Also updates the Data Objects with new stored procedures.
        /// </summary>
        /// <param name="configModel">The configuration model</param>
        /// <param name="changesForConfig">The data object changes to be saved to the configuration</param>
        /// <param name="xmlPath">The xml path of the file that holds the cb exago configuration</param>
        /// <param name="parentXmlPath">The xml path of the file that holds the parent (default) cb exago configuration</param>
        /// <param name="errorMessage">An error message in the event that the saving fails</param>
        /// <returns>Returns true if saving was successful</returns>
        public bool SaveExagoConfiguration(Mesa.MesaDAL dal, ExagoConfigModel configModel, ExagoDataObjectModel[] changesForConfig, string xmlPath, string parentXmlPath, out string errorMessage, Guid loggedInUserId = new Guid(), Guid logTransactionId = new Guid())
        {
            errorMessage = string.Empty;
            bool result;
            // A missing or unset parent path leaves the child's Parameters, Functions and
            // QuickFunctions as they are.
            if (!string.IsNullOrEmpty(parentXmlPath) && File.Exists(parentXmlPath))
            {
                ExagoConfigModel parentConfigModel = LoadExagoConfigFromXML(parentXmlPath);
                // LoadExagoConfigFromXML throws instead of returning null on a bad file, so an
                // unreadable parent file throws out of this method before anything is saved.
                if (parentConfigModel != null)
                {
                    //Save the childs Parameters, Functions, and QuickFunctions from parent instead.
                    configModel.Parameters = parentConfigModel.Parameters;
                    configModel.Functions = parentConfigModel.Functions;
                    configModel.QuickFunctions = parentConfigModel.QuickFunctions;
                }
            }

            if (configModel.General == null)
                configModel.General = new ExagoConfigGeneralModel();

            // This is forced to "True" on every save, whatever the incoming model holds.
            configModel.General.EnableSpecialCartesianProcessing = "True";

            //save the configuration
            errorMessage = SaveExagoConfigXML(xmlPath, configModel, loggedInUserId, logTransactionId);
            result = string.IsNullOrEmpty(errorMessage);

            //Update the Data Objects with new stored procedures.
            if (result)
            {
                // Stored procedures are generated only after the XML is written. If generation
                // fails, the new XML stays on disk.
                errorMessage = GenerateExagoDataObjectStoredProcedures(dal, changesForConfig, loggedInUserId, logTransactionId);
                if (!string.IsNullOrEmpty(errorMessage))
                    result = false;
            } //end if

            return result;
        } //end method SaveExagoConfiguration

        /// <summary>
        /// Saves Exago Config XML
        /// </summary>
        /// <param name="xmlPath">The xml path of the file that holds the cb exago configuration for the site</param>
        /// <param name="exagoConfig">The ExagoConfigModel to save to the config file</param>
        /// <returns>Empty string, or an error message (called can return the param errorMessage if there was an error)</returns>
        public string SaveExagoConfigXML(string xmlPath, ExagoConfigModel exagoConfig, Guid loggedInUserId = new Guid(), Guid logTransactionId = new Guid())
        {
            string errorMessage = string.Empty;
            string fileContents = string.Empty;

            // The file is re-read from disk here, so this logs the state before the write. Logging
            // errors are swallowed and never stop the save.
            LogConfig(xmlPath, "Before XML serialization", loggedInUserId, logTransactionId);

            try
            {
                //read the contents of the config for restoration later
                fileContents = File.ReadAllText(xmlPath);

                XmlSerializer serializer = new XmlSerializer(typeof(ExagoConfigModel));
                // Truncate needs an existing file and empties it on open, so a failure during
                // Serialize leaves a partial file. That is why the snapshot is restored below.
                using (FileStream objStream = new FileStream(xmlPath, FileMode.Truncate))
                {
                    serializer.Serialize(objStream, exagoConfig);
                } //end using

                LogConfig(xmlPath, "After XML serialization", loggedInUserId, logTransactionId);

                return string.Empty;
            }
            catch (Exception ex)
            {
                errorMessage = "There was an error saving the custom reports configuration";
                Mesa.ExagoException exagoEx = null;
                // The type comparison is exact, so derived exception types fall to the last
                // branch. Only that branch keeps the original exception as inner.
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    exagoEx = new Mesa.ExagoException(string.Format("{0}: Access is denied.", errorMessage), logTransactionId);
                }
                else if (ex.GetType() == typeof(FileNotFoundException))
                {
                    exagoEx = new Mesa.ExagoException(string.Format("{0}: File does not exist.", errorMessage), logTransactionId);
                }
                else
                {
                    exagoEx = new Mesa.ExagoException(errorMessage, ex, logTransactionId);
                }

                Mesa.CustomExceptionHandler.HandleException(exagoEx);

                if (!string.IsNullOrEmpty(exagoEx.Message))
                    errorMessage = exagoEx.Message;
                else
                    errorMessage = exagoEx.ToString();

                //try to restore any changes in the event that the save was unsuccessful:
                try
                {
                    // An originally empty file is not rewritten.
                    if (!string.IsNullOrEmpty(fileContents))
                    {
                        File.WriteAllText(xmlPath, fileContents, Encoding.UTF8);
                    } //end if
                }
                catch (Exception ex2)
                {
                    // A failed restore is only logged, and the caller still receives the save
                    // error.
                    Mesa.ExagoException exagoException2 = new Mesa.ExagoException("Error during file backup restoration.", ex2, logTransactionId);
                    Mesa.CustomExceptionHandler.HandleException(exagoException2);
                } //end try-catch

                return errorMessage;
            }
        } //end method SaveExagoConfigXML

        /// <summary>
        /// Builds a log entry for each entity of the current configuration that is not a clone.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <param name="prefix"></param>
        /// <param name="loggedInUserId"></param>
        /// <param name="logTransactionId"></param>
        private void LogConfig(string xmlPath, string prefix, Guid loggedInUserId = new Guid(), Guid logTransactionId = new Guid())
        {
            try
            {
                ExagoConfigModel currentConfig = LoadExagoConfigFromXML(xmlPath);

                if (currentConfig != null)
                {
                    Mesa.DbTableTypes.CbExagoLogEntryTable table = new Mesa.DbTableTypes.CbExagoLogEntryTable();

                    string logTableData = string.Empty;
                    //loop through each structure in config
                    foreach (ExagoConfigEntityModel structure in currentConfig.Entities)
                    {
                        // One log row is added per entity that is not a clone.
                        if (structure != null && string.IsNullOrEmpty(structure.ClonedFrom))
                        {
                            logTableData = string.Format("{0}, config data: {1}", prefix, structure.ToString());

                            table.Add(DateTime.UtcNow, logTransactionId, loggedInUserId, logTableData, "Info", string.Empty);
                        } //end if
                    } //end foreach
                } //end if
            } //end try
            catch (Exception ex)
            {
                Mesa.ExagoException exagoEx = new Mesa.ExagoException(ex, logTransactionId);

                Mesa.CustomExceptionHandler.HandleException(exagoEx);
            } //end try-catch
        } //end method LogConfig

        public ExagoDataObjectModel[] RequestListOfExagoDataObjectsFromDatabase(Mesa.MesaDAL dal, Guid loggedInUserId)
        {
            List<ExagoDataObjectModel> dataObjectsList = new List<ExagoDataObjectModel>();

            try
            {
                //using reader, populate the list of Exago Db objects:
                using (IDataReader reader = dal.RunProcReader("cb_Exago_GetListOfDataObjects", null))
                {
                    while (reader.Read())
                    {
                        // A missing or unparseable objectType becomes 0.
                        int objectType = MesaUtilsBase.ParseInteger(reader["objectType"], 0);
                        //filter out the ExagoRole objecttype 
                        if (objectType == 53) // ExagoRole
                            continue;

                        string objectName = MesaUtilsBase.ParseString(reader["objectName"]);
                        string objectDisplayName = MesaUtilsBase.ParseString(reader["objectDisplayName"]);

                        dataObjectsList.Add(new ExagoDataObjectModel() { DataObjectName = objectName, ObjectType = objectType, DataObjectDisplayName = objectDisplayName });
                    } //end while
                } //end using
            }
            catch (Exception ex)
            {
                // Rows read before the failure are still returned.
                Mesa.ExagoException exagoEx = new Mesa.ExagoException("Error getting the list of Exago Data Objects from the database.", ex, Guid.Empty);
                Mesa.CustomExceptionHandler.HandleException(exagoEx);
            } //end try-catch

            return dataObjectsList.ToArray();
        } //end method RequestListOfExagoDataObjectsFromDatabase

        /// <summary>
        /// Marks the included DataObjects into the configModel
        /// </summary>
        /// <param name="dataObjects">The array of ExagoDataObjectModels</param>
        /// <param name="configModel">The ExagoConfigModel with the included objects</param>
        private void MarkIncludedDataObjects(ExagoDataObjectModel[] dataObjects, ExagoConfigModel configModel)
        {
            // If either side is null or empty, no object is marked, and IncludedInExago keeps its
            // default.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataObjects) 
                && configModel != null
                && !MesaUtilsBase.CollectionIsNullOrEmpty(configModel.Entities))
            {
                foreach (ExagoDataObjectModel dataObject in dataObjects)
                {
                    if (configModel.Entities.Any(x => x.EntityName == dataObject.DataObjectName))
                    {
                        dataObject.IncludedInExago = true;
                        ExagoConfigEntityModel entity = 
                            configModel.Entities.Where(x => x.EntityName.ToLower() == dataObject.DataObjectName.ToLower()).First();
                        if(entity != null && !string.IsNullOrEmpty(entity.DataDomains))
                        {
                            // Domains are comma separated and trimmed, so "Sales, HR" adds "Sales"
                            // and "HR". Empty pieces from input like "a,,b" are added as empty
                            // strings. Nothing clears DataDomains first.
                            string[] domains = entity.DataDomains.Split(',').Select(c => c.Trim()).ToArray();
                            foreach (string domain in domains)
                            {
                                dataObject.DataDomains.Add(domain);
                            } //end foreach
                        } //end if
                    } //end if
                } //end foreach
            } //end if
        } //end method MarkIncludedDataObjects

        private string GenerateExagoDataObjectStoredProcedures(Mesa.MesaDAL dal, ExagoDataObjectModel[] dataObjects, Guid loggedInUserId, Guid logTransactionId)
        {
            string message = string.Empty;
            int objectType = 0;
            string objectName = string.Empty;
            List<string> failedObjects = new List<string>();

            // Null or empty input counts as success.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(dataObjects))
                return string.Empty;

            //get objectTypes with modified columns to log:
            int[] objectTypes = dataObjects.Where(x => x.ObjectType > 0).Select(x => x.ObjectType).Distinct().OrderBy(x => x).ToArray();
            if (MesaUtilsBase.CollectionIsNullOrEmpty(objectTypes))
            {
                message = "No object type needs to generate a procedure";
            }
            else
            {
                message = string.Format("Will attempt to run the Generate procedure for these object types: {0}", string.Join(", ", objectTypes));
            } //end if

            foreach (ExagoDataObjectModel dataObject in dataObjects)
            {
                objectType = dataObject.ObjectType;
                objectName = dataObject.DataObjectName;

                //skip objects with object type of 0, no need to generate a procedure
                if (objectType <= 0)
                    continue;

                //for each data object modified, files in a CbFieldIDs table parameter to record
                try
                {
                    List<Tuple<int, int>> fields = new List<Tuple<int, int>>();
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataObject.Columns))
                    {
                        foreach (ExagoDataObjectFieldModel field in dataObject.Columns)
                        {
                            if (!string.IsNullOrEmpty(field.FieldId))
                            {
                                // Only the last comma-separated piece is used, and within it the
                                // text after the last colon. For example, "12:5,12:7" gives
                                // "12:7", then "7", then 7. Unparseable text gives -1, which is
                                // still added.
                                int fieldIdValue = MesaUtilsBase.ParseInteger(field.FieldId.Split(',').Last().Split(':').Last(), -1);
                                fields.Add(Tuple.Create(objectType, fieldIdValue));
                            }//end if
                        }//end foreach
                    }//end if

                    if (fields.Count > 0)
                    {
                        // Each data object with at least one field gets its own procedure call,
                        // with (objectType, fieldId) pairs.
                        Mesa.DbTableTypes.CbFieldIdsTable cbFieldIdsTable = new Mesa.DbTableTypes.CbFieldIdsTable(fields);
                        message = string.Format("Object type {0} ({1}) will run Generate sproc with these fields: {2}", objectType, objectName, cbFieldIdsTable.ToString());
                        SqlParameter[] parameters = {
                                                        Mesa.MesaDAL.MakeInParam("@objectType", objectType),
                                                        Mesa.MesaDAL.MakeInParam("@fields", (Mesa.DbTableTypes.ITableSqlParameter)cbFieldIdsTable)
                                                    };
                        dal.RunProc("cb_Exago_GenerateExagoDataObjectStoredProcedure", parameters);

                        message = string.Format("Object type {0} ({1}) finished running the Generate sproc", objectType, objectName);
                    }
                    else
                    {
                        message = string.Format("Object type {0} ({1}) has no fields and will not run sproc generation", objectType, objectName);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is recorded and the loop continues with the remaining objects.
                    failedObjects.Add(objectName);
                    message = string.Format("Object type {0} ({1}) failed while running the Generate sproc", objectType, objectName);
                    Mesa.ExagoException exagoEx = new Mesa.ExagoException(message, ex, logTransactionId);
                    Mesa.CustomExceptionHandler.HandleException(exagoEx);
                }//end try-catch
            }//end foreach

            // Progress messages are discarded. Only failed object names are returned, for example
            // "The following data objects failed to generate: A, B". An empty string means no
            // object failed.
            message = string.Empty;
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(failedObjects))
                message = string.Format("The following data objects failed to generate: {0}", string.Join(", ", failedObjects));

            return message;
        } //end method GenerateExagoDataObjectStoredProcedures
    } //end class ExagoHelper
} //end namespace Torlaro
