// Field and object types of the linked phone, address and industry code records that duplicate checking reaches.
using MesaUtilities;

namespace Torlaro
{
    /// <summary>
    /// Fields a duplicate check may find on a linked address or phone record. City to country run
    /// in order, so a range check covers them.
    /// </summary>
    internal enum FIELDTYPE
    {
        FIELD_ADDRSTREET2 = AddressFields.Line2,
        FIELD_ADDRCITY = AddressFields.City,
        FIELD_ADDRSTATE = AddressFields.State,
        FIELD_ADDRZIP = AddressFields.Zip,
        FIELD_ADDRCOUNTRY = AddressFields.Country,
        FIELD_PHONENUMBER = PhoneFields.FormattedNumber
    }

    /// <summary>The object types of those linked records.</summary>
    internal enum OBJTYPE
    {
        OBJECT_ADDRESS = AddressFields.ObjectType,
        OBJECT_PHONENUMBERS = PhoneFields.ObjectType,
        /// <summary>No number in the code; numbered above the billing objects (CBObjectType, up to 91).</summary>
        OBJECT_NAICSCODES = 92
    }
}
