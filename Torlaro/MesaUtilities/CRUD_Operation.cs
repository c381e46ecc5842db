/*
 * Data operations; Invalid is -1 so Create can be 0, and None, Add and Get are aliases.
 */
namespace MesaUtilities
{
    public enum CRUD_Operation
    {
        Invalid = -1,
        Create = 0,
        Read = 1,
        Update = 2,
        Delete = 3,
        None = Invalid,
        Add = Create,
        Get = Read
    }
}
