/*
 * Carries a matter's ID, number and SharePoint site and group IDs, serialized under the short
 * member names given here, alongside the fields inherited from CbApiObject.
 */
using System;

namespace Torlaro
{
    [System.Runtime.Serialization.DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatter : CbApiObject
    {
        [System.Runtime.Serialization.DataMember(Name = "matterId")]
        public System.Guid MatterID { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "number")]
        public string MatterNumber { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "siteId")]
        public string SharePointSiteId { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "groupId")]
        public string SharePointGroupId { get; set; }


        public CBAPIMatter()
        {

            Type = 1001;
            // MatterID still holds its default here, so later assignments to MatterID do not
            // change ObjectId.
            ObjectId = MatterID;
        }

        public override string ToString()
        {
            // Displays the inherited Name.
            return Name;
        }
    }


}
