/*
 * Declares list responses for object types and object type fields. Both hold MesaUtilities types,
 * so their wire shape also depends on how those types serialize.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Torlaro {
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIObjectTypeList: CBAPIResponseBase {
        [DataMember(Name="objectTypes")]
        public List<MesaUtilities.ObjectTypeName> ObjectTypes { get; set; }
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIObjectTypeFieldsList: CBAPIResponseBase {
        [DataMember(Name="fields")]
        public List<MesaUtilities.ObjectTypeField> ObjectFields { get; set; }
    }
    
}
