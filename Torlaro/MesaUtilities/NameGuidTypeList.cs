/*
 * Provides a bindable list of NameGuidType items that sorts itself in place through SortComparer.
 * After sorting it raises a Reset change so bound controls redraw the whole list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MesaUtilities
{
    [Serializable]
    public class NameGuidType_List : BindingList<NameGuidType>
    {
        public NameGuidType_List() : base() { }

        private void EventHandler_ItemAdded(ListChangedEventArgs e)
        {

        }
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            base.ApplySortCore(prop, direction);
        }

        public void SortAscending()
        {
            IComparer<NameGuidType> sorter = new SortComparer(NameGuidTypeSortField.Name, ListSortDirection.Ascending);
            this.Sort(sorter);
        }

        public void SortDecending()
        {
            IComparer<NameGuidType> sorter = new SortComparer(NameGuidTypeSortField.Name, ListSortDirection.Descending);
            this.Sort(sorter);
        }

        /// <summary>
        /// Sorts the backing List the base class created and fires one Reset notification, since
        /// sorting Items directly raises no per-item events.
        /// </summary>
        private void Sort(IComparer<NameGuidType> comparer)
        {
            (this.Items as List<NameGuidType>).Sort(comparer);
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }


    public class SortComparer : IComparer<NameGuidType>
    {
        private NameGuidTypeSortField _sortField;
        private ListSortDirection _sortDirection;
        public SortComparer(NameGuidTypeSortField sortField, ListSortDirection direction)
        {
            this._sortField = sortField;
            this._sortDirection = direction;
        }

        #region IComparer Members

        public int Compare(NameGuidType x, NameGuidType y)
        {
            // Nulls sort before non-null items, and two nulls compare equal.
            int retVal = 0;

            if (x == null)
            {
                if (y != null)
                    retVal = -1;
            }
            else if (y == null)
            {
                retVal = 1;
            }
            else
            {
                switch (_sortField)
                {
                    case NameGuidTypeSortField.Name:
                        // The Name field orders by Type first and uses Name only to break ties, so
                        // items group by type.
                        retVal = x.Type.CompareTo(y.Type);
                        if (retVal == 0)
                            retVal = string.Compare(x.Name, y.Name);
                        break;
                    case NameGuidTypeSortField.Guid:
                        // Guids are compared by their string forms, using culture-sensitive
                        // string.Compare.
                        retVal = string.Compare(x.GuidId.ToString(), y.GuidId.ToString());
                        break;
                    // An unknown sort field leaves every pair equal.
                    default:
                        break;
                }
            }

            // Descending just negates the ascending result, so nulls then sort last.
            if (this._sortDirection == ListSortDirection.Descending)
                retVal = -retVal;

            return retVal;
        }

        #endregion
    }
}
