using System;

namespace MesaUtilities
{
    /// <summary>
    /// Marks a field as being a virtual field, meaning that it will be available in the
    /// default record view, but will not be reported in the metadata of the object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VirtualFieldAttribute : Attribute
    {
    } // VirtualFieldAttribute
}
