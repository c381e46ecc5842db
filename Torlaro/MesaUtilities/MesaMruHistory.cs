/*
 * Keeps two LookupData lists of opened objects: a browser-style history with a movable
 * PositionIndex for back/forward, and a most-recently-used list ordered by when objects were
 * chosen. Adding or selecting updates one or both lists, then raises SelectedObject with an
 * OpenObject MesaWorkEventArgs so a listener opens the object. The maintenance methods at the end
 * apply the same change to both lists so their entries stay consistent.
 */
using System;

namespace MesaUtilities {
    public class MesaMruHistory {
        /// <summary>
        /// This event will pass all selected objects for tone main to open with the normal progress bar process
        /// </summary>
        public event SelectedObjectEventHandler SelectedObject;

        public LookupData LookupDataHistory = new LookupData();

        public LookupData LookupDataMru = new LookupData();

        /// <summary>
        /// The limit is passed to VerifyCountLimit only inside AddHistory and SelectedMRU, so
        /// changing it has no effect on the lists until the next add.
        /// </summary>
        private int maxHistoryItems = 20;
        public int MaxHistoryItems {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxHistoryItems; }
            set { this.maxHistoryItems = value; }
        }

        public MesaMruHistory(int maxHistoryItems) {
            this.maxHistoryItems = maxHistoryItems;
        }

        /// <summary>
        /// Moves the position first, then fires; the nav overload re-reads the entry at the new
        /// position and re-derives the index from its GuidId.
        /// </summary>
        public void BackGo() {
            if (LookupDataHistory.Count > 0 && LookupDataHistory.PositionIndex > -1) {
                this.LookupDataHistory.PositionIndex--;
                this.FireSelectObjectNav();
            }
        }

        public void NextGo() {
            if (LookupDataHistory.PositionIndex < LookupDataHistory.Count - 1) {
                this.LookupDataHistory.PositionIndex++;
                this.FireSelectObjectNav();
            }
        }

        /// <summary>
        /// Requires at least two entries and a position past the first; BackGo itself checks only
        /// PositionIndex &gt; -1.
        /// </summary>
        public bool BackAllowed() {
            return (this.LookupDataHistory.Count > 1 && this.LookupDataHistory.PositionIndex > 0);
        }

        public bool NextAllowed() {
            return (this.LookupDataHistory.Count > 1 && this.LookupDataHistory.PositionIndex < this.LookupDataHistory.Count-1);
        }

        public void AddHistory(Guid guidObjId, int type, string name, int subtype) {
            NameGuidType nameType = new NameGuidType(name, guidObjId, type, subtype);
            AddHistory(nameType);
        }

        /// <summary>
        /// Invalid or null entries are ignored, leaving both lists and the position unchanged.
        /// </summary>
        public void AddHistory(NameGuidType nameType) {
            if (nameType != null && nameType.IsValid()) {
                // Removing by GuidId before inserting keeps the object from appearing twice in the
                // history.
                this.LookupDataHistory.Remove(nameType.GuidId);
                // The entry goes right after the current position rather than at the end. For
                // example, with [A,B,C] at position 1 (B), adding D inserts at index 2, giving
                // [A,B,D,C].
                this.LookupDataHistory.InsertAt(nameType, this.LookupDataHistory.PositionIndex + 1);
                this.LookupDataHistory.VerifyCountLimit(this.maxHistoryItems);
                // The position then moves onto the new entry, index 2 in that example.
                this.LookupDataHistory.PositionIndex = this.LookupDataHistory.PositionIndex + 1;

                // The MRU list is updated the same way, but the entry is appended at the end.
                this.LookupDataMru.Remove(nameType.GuidId);
                this.LookupDataMru.Add(nameType);
                this.LookupDataMru.VerifyCountLimit(this.maxHistoryItems);
            }
        }


        /// <summary>
        /// With mruListClicked, the object is also pushed into the history and opened. Otherwise
        /// the history position only jumps to the object's existing entry. With a listener
        /// attached, an entry that fails IsValid still updates the MRU list.
        /// </summary>
        public void SelectedMRU(NameGuidType nameType, bool mruListClicked) {
            if (nameType != null && (this.SelectedObject != null || nameType.IsValid())) {
                this.LookupDataMru.Remove(nameType.GuidId);
                this.LookupDataMru.Add(nameType);
                this.LookupDataMru.VerifyCountLimit(this.maxHistoryItems);
                if (mruListClicked) {
                    AddHistory(nameType);
                    FireSelectObjectMru(nameType);
                }
                else this.FireSelectObjectNav(nameType);
            }
        }

        private void FireSelectObjectMru(NameGuidType nameType) {
            if (this.SelectedObject != null && this.LookupDataMru.Count > 0) {
                MesaWorkEventArgs mwea = new MesaWorkEventArgs(MesaWorkType.OpenObject, nameType);
                this.SelectedObject(this, mwea);
            }
        }

        /// <summary>
        /// PositionIndex is reset from the object's GuidId. The event fires only when that index
        /// falls within 0..Count-1, so an object missing from the history does not open.
        /// </summary>
        private void FireSelectObjectNav(NameGuidType nameType) {
            if (this.SelectedObject != null && this.LookupDataHistory.Count > 0 && nameType != null && nameType.IsValid()) {
                this.LookupDataHistory.PositionIndex = this.LookupDataHistory.GetPosition(nameType.GuidId);
                if (this.LookupDataHistory.PositionIndex > -1 && this.LookupDataHistory.PositionIndex < this.LookupDataHistory.Count) {
                    MesaWorkEventArgs mwea = new MesaWorkEventArgs(MesaWorkType.OpenObject, nameType);
                    this.SelectedObject(this, mwea);
                }
            }
        }

        private void FireSelectObjectNav() {
            if (this.SelectedObject != null && this.LookupDataHistory.Count > 0) {
                NameGuidType nameType = this.LookupDataHistory.GetAtPositionIndex();
                FireSelectObjectNav(nameType);
            }
        }

        public void Clear() {
            this.LookupDataHistory.Clear();
            this.LookupDataMru.Clear();
        }

        /// <summary>
        /// Update anything with the provided guid id that needs updating such as name and/or type.
        /// </summary>
        /// <param name="nameTypeChange">The change holding the Guid object ID to update the object type/subtype and/or name for.</param>
        public void Update(NameGuidTypeChange nameTypeChange) {
            if (this.LookupDataHistory != null) 
                this.LookupDataHistory.Update(nameTypeChange);
            if (this.LookupDataMru != null) 
                this.LookupDataMru.Update(nameTypeChange);
        }

        /// <summary>
        /// Renames a single NameGuidType for current jump lists.
        /// </summary>
        /// <param name="nameType">The nametype containing the guid id, name, object type, etc.</param>
        /// <param name="acceptChanges">Accept the changes on the datatable.</param>
        public void Rename(NameGuidType nameType, bool acceptChanges) {
            if (this.LookupDataHistory != null) 
                this.LookupDataHistory.Rename(nameType, true);
            if (this.LookupDataMru != null) 
                this.LookupDataMru.Rename(nameType, true);
        }

        public void SetActiveStatus(NameGuidType nameType) {
            if (this.LookupDataHistory != null) 
                this.LookupDataHistory.SetActiveStatus(nameType);           
            if (this.LookupDataMru != null) 
                this.LookupDataMru.SetActiveStatus(nameType);            
        }

        public void SetSubType(NameGuidType nameType) {
            if (this.LookupDataHistory != null) 
                this.LookupDataHistory.SetSubType(nameType);
            if (this.LookupDataMru != null) 
                this.LookupDataMru.SetSubType(nameType);           
        }

        public void Remove(Guid mesaObjId) {           
            if (this.LookupDataHistory != null) 
                this.LookupDataHistory.Remove(mesaObjId);          
            if (this.LookupDataMru != null) 
                this.LookupDataMru.Remove(mesaObjId);            
        }
    }
}
