/*
 * Review-list event payloads are passed around as untyped ArrayLists whose element 0 is a
 * ReviewListAction and whose later elements carry that action's data. These static helpers create
 * such a list, recognise one, check that its payload matches the action, and compare single
 * elements. A list from GetNew holds only the action, so IsValid stays false until the caller
 * appends the payload.
 */
using System;
using System.Collections;

namespace MesaUtilities {
    public class MesaEventInfo {

        public MesaEventInfo() { }

        /// <summary>
        /// Returns null for every action except RelatedChanged; the list is sized for the action
        /// plus the three payload items IsValid expects.
        /// </summary>
        public static ArrayList GetNew(ReviewListAction reviewListAction) {
            ArrayList arlstEventInfo = null;
            if (reviewListAction == ReviewListAction.RelatedChanged) {
                arlstEventInfo = new ArrayList(4);
                arlstEventInfo.Add(ReviewListAction.RelatedChanged);
            }
            return arlstEventInfo;
        }

        public static bool IsReviewList(ArrayList arlst) {
            bool isReview = false;
            if (arlst != null && arlst.Count > 0) 
                isReview = arlst[0] is ReviewListAction;
            return isReview;
        }

        /// <summary>
        /// Only the first element's type decides whether this counts as a review list.
        /// </summary>
        public static bool IsValid(ArrayList arlst) {
            bool isOk = false;
            ReviewListAction reviewType;
            if (arlst != null && arlst.Count > 0 && arlst[0] is ReviewListAction) {
                reviewType = (ReviewListAction)arlst[0];
                // Actions without a case here are never valid.
                switch (reviewType) {
                    case ReviewListAction.UpdatedProductLineItemsTotals: {
                            // Expects action, Guid, double, double, double; extra trailing
                            // elements are allowed.
                            if (arlst.Count > 4 && arlst[1] is Guid && arlst[2] is double && arlst[3] is double && arlst[4] is double)
                                isOk = true;
                            break;
                        }
                    case ReviewListAction.RelatedChanged: {
                            // Expects action, Guid, Guid, bool.
                            if (arlst.Count > 3 && arlst[1] is Guid && arlst[2] is Guid && arlst[3] is bool)
                                isOk = true;
                            break;
                        }
                }
            }
            return isOk;
        }

        public static bool EventValEquals(ArrayList arlst, int index, object val) {
            bool isOk = false;

            // Equals on boxed values also compares their types, so a stored int 1 does not match a
            // passed double 1.0.
            if (arlst != null && index > -1 && arlst.Count > index && arlst[index].Equals(val))
                isOk = true;
            return isOk;
        }
    }
}
