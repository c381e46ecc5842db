/*
 * Builds the list of object types offered by a picker view and hands it to that view. Initialize
 * stores the UI API object, then loads the list. The request manager returns the internal object
 * types minus a fixed exclusion set, and each becomes an ObjectTypeInfo with its name, id and
 * small image. A few more types are dropped, and the result goes to the view's LoadObjectTypes
 * with -1 as its second argument. The UI API must be set before loading, because building each
 * entry reads its ImageManager.
 */
using System.Collections.Generic;
using System.Linq;
using CBMailMerge;
using Domain;
using Mesa;
using MesaApi;
using MesaUtilities;

namespace CBPresenter
{
    class ObjectTypePickerPresenter
    {
        IObjectTypePickerView _view;
        MesaApiUi _mesaApiUi;
        /// <summary>
        /// Set from OutlookRequestManager.Instance when the presenter is constructed, not passed in
        /// by the caller.
        /// </summary>
        CBRestRequestManager _requestManager = OutlookRequestManager.Instance;
        List<ObjectTypeInfo> _objectTypes = new List<ObjectTypeInfo>();

        public ObjectTypePickerPresenter(IObjectTypePickerView view)
        {
            _view = view;   
        }

        public void Initialize(MesaApiUi mesaApiUi)
        {
            _mesaApiUi = mesaApiUi;
            LoadObjectTypes();
            _view.LoadObjectTypes(_objectTypes, -1);
        }

        private ObjectTypeInfo GetObjectInfo(SchemaObject obj)
        {
            ObjectTypeInfo info = new ObjectTypeInfo();
            info.Name = obj.Name;
            info.Image = _mesaApiUi.ImageManager.GetImage(obj.Id, ImageSize.Small);
            info.ObjectType = obj.Id;
            return info;

        }

        private void LoadObjectTypes()
        {
            // Clearing first lets a repeated load replace the list instead of appending
            // duplicates.
            _objectTypes.Clear();

            ObjectTypeInfo info = null;

            SchemaObject so = null;

            List<SchemaObject> sortedObjects = null;
            // These ids go to GetObjectTypeList as its exclusion list; the loop below drops
            // further types after the call.
            int[] excludeTypes = {ObjectType.ActionPlanType, 
                                    ObjectType.AgreementType,
                                    ObjectType.InventoryType,
                                    ObjectType.RequestForProposalType,
                                    ObjectType.GeneralEventType,
                                    ObjectType.ExpenditureType,
                                    ObjectType.ExpenditureBudgetType,
                                    ObjectType.RevenueBudgetType  
                                 };
                // BUG#119080 - remove object types from list

            sortedObjects = _requestManager.GetObjectTypeList((int)ObjectVisibility.Internal, true, excludeTypes, false).ToList();

            if (sortedObjects != null)
            {
                for (int i = 0; i < sortedObjects.Count; i++)
                {
                    so = sortedObjects[i];
                    info = GetObjectInfo(so);
                    // The DeliverableGroupType branch below is empty, so that type is not added
                    // either; only types matching neither test reach Add.
                    if (info.ObjectType == ObjectType.TallyType || info.ObjectType == ObjectType.WorkflowInstanceType || info.ObjectType == ObjectType.ItemCounterType) // Bug#16749 - remove some
                    {
                        continue;
                    }
                    else if (info.ObjectType == ObjectType.DeliverableGroupType)
                    {
                        // keep going
                    }
                    else
                    {
                        _objectTypes.Add(info);
                    }
                }
            }
        }

    }
}
