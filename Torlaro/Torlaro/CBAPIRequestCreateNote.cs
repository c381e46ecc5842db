/*
 * Request that attaches note text to a parent named by Guid, under the session id inherited from
 * the base.
 */
using System;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace ="www.Torlaro.com")]
    public class CBAPIRequestCreateNote : CBAPIRequestBase
    {
        [DataMember(Name = "parent-id")]
        public Guid ParentID { get; set; }

        [DataMember(Name = "note-text")]
        public string NoteText { get; set; }
    }
}
