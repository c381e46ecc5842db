/*
 * Navigation actions for object lists, with explicit values 0 to 10 and 12; no member has 11.
 */
namespace MesaUtilities
{
       public enum ListDirection
       {
           OpenObjectFromObjectList = 0,
           OpenObjectFromRelatedObjectList = 1,
           MoveObjectToObjectList = 2,
           OpenObjectAndSelect = 3,
           NewObject = 4,
           ClearAllLists = 5,
           SelectInObjectList = 6,
           SelectInRelatedObjectList = 7,
           ListObjectsInRelatedObjectList = 8,
           ListObjectsInObjectList = 9,
           Invalid = 10,
           History = 12,

           // Other names the callers use.
           ByName = OpenObjectFromObjectList,
           ByRelatedByName = OpenObjectFromRelatedObjectList,
           FromLookup = ListObjectsInObjectList,
           FromRelatedLookup = ListObjectsInRelatedObjectList,
           ListAll = ListObjectsInObjectList,
           ListItem = ListObjectsInObjectList,
           ClearAll = ClearAllLists,
           Unknown = Invalid
       }
}
