/*
 * Declares a delegate taking an object's Guid and two enums listing org chart child policies and
 * item event kinds.
 */
using System;
namespace MesaUI
{
    public delegate void OpenObjectHandler(Guid objectID);

    public enum OrgChartChildPolicy
    {
        Normal = 0,
        AutoExpand = 1,
        LoadOnExpand = 2,
    }

    public enum ProcessItemEventType
    {
        MouseClick = 0,
        KeyUp = 1,
        DoubleClick = 2,
        TabSelected = 3,
    }
}
