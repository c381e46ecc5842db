/*
 * Field positions of a visibility record, from Id at 0 through ViewRights at 7.
 */
using System;
namespace MesaUtilities
{
    public enum VisibilityListField
    {
        Id,
        Type,
        Name,
        CreateRights,
        DeleteRights,
        EditRights,
        RelateRights,
        ViewRights
    }
}
