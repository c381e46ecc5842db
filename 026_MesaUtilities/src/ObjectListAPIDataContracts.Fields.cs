using System.Collections.Generic;

namespace MesaUtilities
{
    public partial class ObjectListRequest
    {
        /// <summary>
        /// Full field ids ("objectType:itemType" or lookup chains) to return, for fields the
        /// item types of <see cref="Fields"/> cannot name.
        /// </summary>
        public List<string> FieldIds { get; set; }
    }

    public partial class BasicField
    {
        /// <summary>The field's full id ("objectType:itemType", lookup chains joined by commas).</summary>
        public string FieldId { get; set; }

        /// <summary>The object type the field is looked up through.</summary>
        public int LookupType { get; set; }

        /// <summary>The date value is stored in UTC.</summary>
        public bool IsUTC { get; set; }
    }
}
