/*
 * Four small enums for object item fields, list alignment and priority. The field enums number
 * from 0, while MesaObjectPriority starts with None at -1, so Low is 0.
 */
using System;

namespace MesaUtilities
{
    public enum MesaObjectItemBulkField
    {
        Type,
        ValImage,
        ValText
    }

    public enum MesaObjectItemField
    {
        Type,
        Val
    }

    public enum MesaObjectListHAlign
    {
        Left,
        Center,
        Right
    }

    public enum MesaObjectPriority
    {
        None = -1,
        Low,
        Medium,
        High
    }
}
