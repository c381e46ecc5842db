/*
 * Request that links each Guid in the item list to one parent item, with the session id inherited
 * from the base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestItemLink : CBAPIRequestBase
    {
        [DataMember(Name = "parent-id")]
        public Guid ParentID { get; set; }

        [DataMember(Name = "item-list")]
        public List<Guid> ItemsToLink { get; set; }
    }
    
}
