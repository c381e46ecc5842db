/*
 * Wraps CbApiObject in a single-object response and an array response, both of which carry the
 * base response members, and defines a request whose only member is a drive item id.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using MesaUtilities;

namespace Torlaro {
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CbApiObjectResponse: CBAPIResponseBase {
		[DataMember(Name="object")]
		public CbApiObject Object {get;set;}
	}
	
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CbApiObjectsResponse: CBAPIResponseBase {
		[DataMember(Name="objects")]
		public CbApiObject[] Objects {get;set;}
	}
    
	/// <summary>
	/// This is a plain request contract rather than a response, so it carries no base members.
	/// </summary>
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBUpdateSharepointDriveItemRequest {
	    [DataMember(Name="driveItemId")]
	    public string DriveItemId {get;set;}
	}
}
