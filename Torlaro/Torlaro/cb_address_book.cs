/*
 * Defines the data contracts for mail-merge calls: responses that list object types and sections,
 * list templates, return a saved template's id, and return template content, plus one request that
 * carries template content in. The response classes inherit CBAPIResponseBase, so its members
 * serialize alongside the ones declared here; the request class does not inherit it.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using MesaUtilities;

namespace Torlaro {
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMailMergeObjectTypesAndSectionsResponse: CBAPIResponseBase {
        [DataMember(Name="objectTypes")]
        public CBKeyValuePairCollection ObjectTypes {get;set;}
        [DataMember(Name="sections")]
        public string[] Sections {get;set;}
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMailMergeTemplatesResponse: CBAPIResponseBase {
	    [DataMember(Name="templates")]
	    public MailMergeTemplate[] Templates {get;set;}
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMailMergeTemplateSaveResponse: CBAPIResponseBase {
	    [DataMember(Name="templateId")]
	    public Int32 TemplateId {get;set;}
    }

	[DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMailMergeTemplateUploadRequest {
	    [DataMember(Name="templateId")]
	    public Int32 TemplateId {get;set;}

	    [DataMember(Name="byteString")]
	    public string ByteString {get;set;}

	    [DataMember(Name="append")]
	    public bool Append {get;set;}
    }

	[DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMailMergeTemplateContentResponse: CBAPIResponseBase {
	    [DataMember(Name="templateId")]
	    public Int32 TemplateId {get;set;}

	    [DataMember(Name="byteString")]
	    public string ByteString {get;set;}

	    /// <summary>
	    /// This is Int64, unlike the Int32 template id, so the count it holds can go past
	    /// Int32.MaxValue.
	    /// </summary>
	    [DataMember(Name="bytesRead")]
	    public Int64 BytesRead {get;set;}
    }
}
