/*
 * Declares the wire shapes for a list of global documents, each of which carries only a name, and
 * for a page-size setting; both response classes inherit the base response members.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;

namespace Torlaro {
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIGlobalDocument {
        /// <summary>
        /// Serialized as "name", although the property is called DocumentName.
        /// </summary>
        [DataMember(Name="name")]
        public string DocumentName {get;set;}
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIGlobalDocumentsResponse: CBAPIResponseBase {
        [DataMember(Name="globalDocuments")]
        public CBAPIGlobalDocument[] GlobalDocuments {get;set;}
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIPageSizeSettings: CBAPIResponseBase {
        [System.Runtime.Serialization.DataMember(Name="pageSizeSelected")]
        public int PageSizeSelected {get;set;}
    }
}
