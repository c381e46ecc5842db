/*
 * Turns a list direction into a set of boolean flags that tell callers how to list objects: which
 * list to fill, whether to clear it first, and whether to open, select or verify by name. Every
 * constructor except the parameterless one goes through Setup, which first calls Clear and then
 * sets the flags for the chosen direction. Name and lookup data are copied in only after Setup,
 * because Clear empties both.
 */
using MesaUtilities;

namespace Mesa
{
    public class FenriNorListDirection
    {
        public bool Select;
        public bool Open;
        public bool ClearFirst;
        public bool OriginatedFromRelatedList;
        public bool VerifyName;
        public bool ListObjects;
        public bool ObjectList;
        public bool RelatedObjectList;
        public bool ReloadObject;
        public bool OriginatedFromTreeView;
        /// <summary>
        /// Stays Unknown with the parameterless constructor, since Clear does not assign it.
        /// </summary>
        public MesaUtilities.ListDirection ListDirectionToPerform { get; set; } = MesaUtilities.ListDirection.Unknown;
        public MesaUtilities.NameGuidType NameType = new MesaUtilities.NameGuidType();
        public MesaUtilities.LookupData LookupDataToList = new MesaUtilities.LookupData();

        public FenriNorListDirection()
        {
            Clear();
        }

        public FenriNorListDirection(MesaUtilities.ListDirection listDirection, bool ReloadObject)
        {
            Setup(listDirection, ReloadObject);
        }

        public FenriNorListDirection(MesaUtilities.ListDirection listDirection, bool ReloadObject, MesaUtilities.NameGuidType nameType,
                                    bool originatedFromTreeView)
        {
            Setup(listDirection, ReloadObject, originatedFromTreeView);
            // Must come after Setup, whose call to Clear would otherwise wipe the copied name; a
            // null name leaves NameType empty.
            if (nameType != null)
                NameType.CopyFrom(nameType);
        }

        public FenriNorListDirection(MesaUtilities.ListDirection listDirection, bool ReloadObject, MesaUtilities.NameGuidType nameType)
        {
            Setup(listDirection, ReloadObject);
            if (nameType != null)
                NameType.CopyFrom(nameType);
        }

        public FenriNorListDirection(MesaUtilities.ListDirection listDirection, bool ReloadObject, MesaUtilities.LookupData lookupData)
        {
            Setup(listDirection, ReloadObject);
            if (lookupData != null)
                LookupDataToList.CopyFrom(lookupData);
        }

        public FenriNorListDirection(MesaUtilities.ListDirection listDirection, bool ReloadObject, MesaUtilities.NameGuidType nameType, MesaUtilities.LookupData lookupData)
        {
            Setup(listDirection, ReloadObject);
            if (nameType != null)
                NameType.CopyFrom(nameType);
            if (lookupData != null)
                LookupDataToList.CopyFrom(lookupData);
        }
        
        /// <summary>
        /// Resets the name, the lookup data and every flag except OriginatedFromTreeView;
        /// ListDirectionToPerform is also left as it was.
        /// </summary>
        public void Clear()
        {
            NameType.Clear();
            LookupDataToList.Clear();
            Select = false;
            Open = false;
            ClearFirst = false;
            VerifyName = false;
            ListObjects = false;
            ObjectList = false;
            OriginatedFromRelatedList = false;
            RelatedObjectList = false;
            ReloadObject = false;
        }

        /// <summary>
        /// Overload for callers that do not come from a tree view; it passes false for
        /// originatedFromTreeView.
        /// </summary>
        public void Setup(MesaUtilities.ListDirection listDirection, bool reloadObject)
        {
            Setup(listDirection, reloadObject, false);
        }
        public void Setup(MesaUtilities.ListDirection listDirection, bool reloadObject, bool originatedFromTreeView)
        {
            // Clearing first makes each call start from all-false flags, so a reused instance
            // carries no flags over from an earlier direction.
            Clear();
            ListDirectionToPerform = listDirection;
            ReloadObject = reloadObject;
            OriginatedFromTreeView = originatedFromTreeView;
            // Directions not handled here, such as Unknown, leave every flag false except
            // ReloadObject and OriginatedFromTreeView.
            switch (listDirection)
            {
                // For example, ByName yields ObjectList, Open, Select and VerifyName true, with
                // ClearFirst, ListObjects and RelatedObjectList false.
                case MesaUtilities.ListDirection.ByName:
                    {
                        ObjectList = true;
                        Open = true;
                        Select = true;
                        OriginatedFromRelatedList = false;
                        VerifyName = true;
                        break;
                    }
                // Like ByName, but it targets the related list, marks the request as coming from
                // it, and sets no name verification.
                case MesaUtilities.ListDirection.ByRelatedByName:
                    {
                        OriginatedFromRelatedList = true;
                        RelatedObjectList = true;
                        Open = true;
                        Select = true;
                        break;
                    }
                // The lookup directions refill a list (ClearFirst and ListObjects) rather than
                // opening or selecting an item.
                case MesaUtilities.ListDirection.FromLookup:
                    {
                        ObjectList = true;
                        ClearFirst = true;
                        ListObjects = true;
                        break;
                    }
                case MesaUtilities.ListDirection.FromRelatedLookup:
                    {
                        RelatedObjectList = true;
                        ClearFirst = true;
                        ListObjects = true;
                        break;
                    }
            }
        }
        
    }
}
