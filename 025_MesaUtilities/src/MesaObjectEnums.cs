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
        Low,
        Medium,
        High
    }
}
