/*
 * Declares the e-signature settings: an info contract with two flags and a web base URL, which an
 * outer response nests under "eSignatureSettings".
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;

namespace Torlaro {
    /// <summary>
    /// This class also inherits CBAPIResponseBase, so when it is nested, the base members appear
    /// both on the outer response and inside eSignatureSettings.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseESignatureSettingsInfo: CBAPIResponseBase {
        [DataMember(Name="isSettingESign")]
        public bool IsSettingESign {get;set;}

        [DataMember(Name="enableSigWithCBSign")]
        public bool EnableSigWithCBSign {get;set;}

        [DataMember(Name="webBaseUrl")]
        public string WebBaseUrl {get;set;}
    }
    
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIESignatureSettingsResponse: CBAPIResponseBase {
        [DataMember(Name="eSignatureSettings")]
        public CBAPIResponseESignatureSettingsInfo ESignatureSettings {get;set;}
    }
}
