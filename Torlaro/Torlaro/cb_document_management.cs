/*
 * Declares the response contracts for document-management settings and metadata. The settings
 * response wraps a CBAPITorlaroDocumentManagement, and the metadata response carries an array of
 * CbApiDocumentManagementMetadata items. The metadata items do not inherit CBAPIResponseBase,
 * while the settings object does.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using MesaUtilities;

namespace Torlaro {
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPITorlaroDocumentManagement: CBAPIResponseBase {
        [DataMember(Name="defaultFolders")]
        public string DefaultFolders {get;set;}
        [DataMember(Name="toolTip")]
        public string ToolTip {get;set;}
    }

    /// <summary>
    /// This wrapper nests the settings under "torlaroDocumentManagementSettings", so the settings
    /// also carry base response fields of their own.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiTorlaroDocumentManagementSettingsResponse: CBAPIResponseBase {
        [DataMember(Name="torlaroDocumentManagementSettings")]
        public CBAPITorlaroDocumentManagement TorlaroDocumentManagementSettings {get;set;}
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiDocumentManagementMetadataResponse: CBAPIResponseBase {
        [DataMember(Name="metadata")]
        public CbApiDocumentManagementMetadata[] Metadata {get;set;}
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiDocumentManagementMetadata {
        [DataMember(Name="label")]
        public string Label {get;set;}
        [DataMember(Name="itemType")]
        public int ItemType {get;set;}
        [DataMember(Name="value")]
        public string Value {get;set;}
        [DataMember(Name="displayValue")]
        public string DisplayValue {get;set;}
        /// <summary>
        /// The key is all lower-case ("datatype"), so a client looking for "dataType" will not
        /// match it.
        /// </summary>
        [DataMember(Name="datatype")]
        public string Datatype {get;set;}
        /// <summary>
        /// Serialized as "inUse"; the C# name InUseAsMetadata never appears in the payload, so
        /// clients must read the shorter key.
        /// </summary>
        [DataMember(Name="inUse")]
        public bool InUseAsMetadata {get;set;}
    }
}
