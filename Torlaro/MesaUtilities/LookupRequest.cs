using System;
using System.Collections;
using System.Text;

namespace MesaUtilities {
    /// <summary>
    /// This class holds the request for a file lookup (file type, name, etc.) and the object's name and type that are found in
    /// response to the request.
    /// </summary>
    public class LookupRequest {
        /// <summary>
        /// Every constructor replaces this default, so it is discarded right away; the LookupData
        /// overload shares the caller's instance instead of copying it.
        /// </summary>
        public LookupData LookupDataRet = new LookupData();
        /// <summary>
        /// Typed array list for define the Object type/subtype to search the database for a file.
        /// </summary>
        public Hashtable hshTblSearchObjects = new Hashtable();
        /// <summary>
        /// List of possibly forced object types for the lookup result.
        /// </summary>
        public Hashtable forcedObjectTypes = new Hashtable();
        private LookupType _lookupType = LookupType.Find;

        private bool _showHistory = false;
        /// <summary>
        /// Show file history, if present.
        /// </summary>
        public bool ShowHistory {
            get { return _showHistory; }
            set { _showHistory = value; }
        }

        private int _historyObjectType = 0;
        /// <summary>
        /// The object type to search for when ShowHistory is true.
        /// </summary>
        public int HistoryObjectType {
            get { return _historyObjectType; }
            set { _historyObjectType = value; }
        }

        /// <summary>
        /// File name (specific name, *, or *.extension), name,
        /// phone, address, people, pur. order, job, receipt,
        /// something of these types to lookup: saved export, saved
        /// import, post form, mail merge letter)
        /// </summary>
        public Guid ShowObject {
            get {
                Guid retObj = Guid.Empty;
                if (LookupDataRet != null)
                    retObj = LookupDataRet.ShowObject;
                return retObj;
            }
            set {
                if (LookupDataRet != null)
                    LookupDataRet.ShowObject = value;
            }
        }

        /// <summary>
        /// Number of file types to lookup.  If any are found before
        /// finishing lookup, stop and return file.
        /// </summary>
        public int SearchObjectCount {
            get {
                return (hshTblSearchObjects == null) ? 0 : hshTblSearchObjects.Count;
            }
        }

        /// <summary>
        /// Initial object type to fill the screen with when lookup is initiated.
        /// </summary>
        private int _initialItemType = 0;
        /// <summary>
        /// Initial item type to fill the screen with when lookup is initiated.
        /// </summary>
        public int InitialItemType {
            get { return _initialItemType; }
            set { _initialItemType = value; }
        }

        public LookupType LookupType {
            get { return _lookupType; }
            set { _lookupType = value; }
        }

        /// <summary>
        /// Maximum number of results.  Zero ignores.
        /// </summary>
        private int _maxCount = 0;
        /// <summary>
        /// Maximum number of results.  Zero ignores.
        /// </summary>
        public int MaxCount {
            get { return _maxCount; }
            set { _maxCount = value; }
        }

        private int _maxSelections = 0;
        /// <summary>
        /// Maximum number of items that can be selected.  Zero ignores.
        /// </summary>
        public int MaxSelections {
            get { return _maxSelections; }
            set { _maxSelections = value; }
        }

        /// <summary>
        /// Initial object type to fill the screen with when lookup is initiated.
        /// </summary>
        private int _initialObjectType = 0;
        /// <summary>
        /// Initial object type to fill the screen with when lookup is initiated.
        /// </summary>
        public int InitialObjectType {
            get { return _initialObjectType; }
            set { _initialObjectType = value; }
        }

		private int _initialSubType = -1;
		/// <summary>
		/// The ObjectSubType to search only objects of, or -1 to include all subtypes.
		/// </summary>
		public int InitialSubType {
			get { return _initialSubType; }
			set { _initialSubType = value; }
		}

        /// <summary>
        /// Forced object type used only with Lookup/Select.  Only accept this one type.
        /// </summary>
        private int _forcedObjectType = 0;
        /// <summary>
        /// Forced object type used only with Lookup/Select.  Only accept this one type.
        /// </summary>
        public int ForcedObjectType {
            get { return _forcedObjectType; }
            set { _forcedObjectType = value; }
        }

        /// <summary>
        /// Forced return type used only with Lookup/Select.  Only return this one type (must be within ForcedObjectType).
        /// </summary>
        private int _forcedReturnType = 0;
        /// <summary>
        /// Forced return type used only with Lookup/Select.  Only return this one type (must be within ForcedObjectType).
        /// </summary>
        public int ForcedReturnType {
            get { return _forcedReturnType; }
            set { _forcedReturnType = value; }
        }

        /// <summary>
        /// How many results did the most recent lookup request return?
        /// </summary>
        private int _lastResultCount = 0;
        /// <summary>
        /// How many results did the most recent lookup request return?
        /// </summary>
        public int LastResultCount {
            get { return _lastResultCount; }
            set { _lastResultCount = value; }
        }

        private string _findText = string.Empty;

        /// <summary>
        /// Text to show in the find box.
        /// </summary>
        public string FindText {
            get { return _findText; }
            set { _findText = value; }
        }

        private bool _findInactive = false;
        /// <summary>
        /// True to find inactive objects as well.
        /// </summary>
        public bool FindInactive {
            get { return _findInactive; }
            // Setting the property, even to false, marks it as specified; writing
            // FindInactiveSpecified directly does not change the flag value.
            set { _findInactive = value; FindInactiveSpecified = true; }
        }
        public bool FindInactiveSpecified = false;

        private bool _displayLookup = false;
        /// <summary>
        /// Should the lookup be displayed by default or not.
        /// </summary>
        public bool DisplayLookup {
            get { return _displayLookup; }
            set { _displayLookup = value; }
        }

        public System.DateTime StartDate = System.DateTime.MinValue;
        public System.DateTime EndDate = System.DateTime.MinValue;
        public int Month = 0;
        public int Day = 0;
        public int Year = 0;

        private CustomDateDirection _customDateDirection = CustomDateDirection.Invalid;
        public CustomDateDirection CustomDateDirection {
            get { return _customDateDirection; }
            set { 
                _customDateDirection = value;
            }
        }

        private int _customDateAmount = 0;
        public int CustomDateAmount {
            get { return _customDateAmount; }
            set { 
                _customDateAmount = value;
            }
        }

        private DateUnits _customDateUnit = DateUnits.None;
        public DateUnits CustomDateUnit {
            get { return _customDateUnit; }
            set { 
                _customDateUnit = value;
            }
        }

        public bool IsCustomDate {
            // A custom date needs both a direction and a unit; CustomDateAmount is not checked, so
            // an amount of zero still counts as custom.
            get { return (_customDateDirection != CustomDateDirection.Invalid && _customDateUnit != DateUnits.None); }
        }

        public LookupRequest() {
            LookupDataRet = new LookupData();
        }

        public LookupRequest(LookupRequest lookupRequest) {
            LookupDataRet = new LookupData();
            this.CopyFrom(lookupRequest);
        }

        public LookupRequest(LookupData lookupDataToFill) {
            LookupDataRet = lookupDataToFill;
        }

        /// <summary>
        /// Only some fields are reset; forced return type, selections, dates, find-inactive and the
        /// display flag keep their values.
        /// </summary>
        public void Clear() {
            hshTblSearchObjects.Clear();
            _initialObjectType = 0;
            _initialItemType = 0;
            _lastResultCount = 0;
            _forcedObjectType = 0; 
            // default(LookupType) is the enum's zero value, which may differ from the Find the
            // field starts with.
            _lookupType = default(LookupType);
            _findText = string.Empty;
            LookupDataRet.Clear();
        }

        private int sysItemTypeSet = 0;
        public int SysItemTypeSet {
            get { return sysItemTypeSet; }
            set { 
                sysItemTypeSet = value;
                // Negative values are clamped to zero.
                if (sysItemTypeSet < 0)
                    sysItemTypeSet = 0; 
            }
        }

        public void CopyFrom(LookupData lookupData) {
            LookupDataRet.CopyFrom(lookupData);
        }        
  
        public void LookupObjectType(int mesaObjType) {
            LookupObjectType(mesaObjType, true);
        }

        public void LookupObjectType(int mesaObjType, bool clearFirst) {
            if (clearFirst) {
                this.hshTblSearchObjects.Clear();
                this._initialObjectType = 0;
            }
            AddObjectType(mesaObjType);
        }

        public void LookupObjectType(int mesaObjType, bool clearFirst, params int[] objSubTypes) {
            // This overload clears the whole request, while the two-argument one only clears the
            // type table and initial object type.
            if (clearFirst)
                this.Clear();
            if (mesaObjType < 1)
                return;
            AddObjectType(mesaObjType);
            if (objSubTypes != null) {
                if (objSubTypes.Length == 1)
                    AddObjectSubType(mesaObjType, objSubTypes[0]);
                else if (objSubTypes.Length > 1) {
					// With several subtypes, negatives are dropped and duplicates skipped;
					// GetSubTypes turns a null entry into a list first.
					ArrayList arlstSubTypes = GetSubTypes(mesaObjType);
					if (arlstSubTypes != null) {
						for (int i = 0; i < objSubTypes.Length; i++)
							if (objSubTypes[i] >= 0 &&
								!arlstSubTypes.Contains(objSubTypes[i]))
								arlstSubTypes.Add(objSubTypes[i]);
					}
                }
            }
        }

        public void LookupItemType(int itemType) {
            this._initialItemType = itemType;
        }

        public void AddObjectType(int mesaObjType) {
            if (mesaObjType == 0)
                return;
            if (!hshTblSearchObjects.Contains(mesaObjType)) {
                // LookupDataRet.ObjectType holds the type only while exactly one is registered; a
                // second distinct type resets it to 0.
                if (hshTblSearchObjects.Count == 0)
                    LookupDataRet.ObjectType = mesaObjType;
                else if (hshTblSearchObjects.Count > 0)
                    LookupDataRet.ObjectType = 0;
                hshTblSearchObjects.Add(mesaObjType, null);
            }
        }

        public void AddObjectSubType(int mesaObjType, int mesaObjSubType) {
            if (mesaObjType < 0)
                return;
            AddObjectType(mesaObjType);
			// A negative subtype still registers the object type, but adds no subtype filter.
			if (mesaObjSubType >= 0) {
				ArrayList arlst = this.GetSubTypes(mesaObjType);
				if (arlst != null && !arlst.Contains(mesaObjSubType))
					arlst.Add(mesaObjSubType);
			}
        }

        public void LoadObjectTypes(string typeString) {
            if (hshTblSearchObjects != null)
                hshTblSearchObjects.Clear();
            else hshTblSearchObjects = new Hashtable();

            if (typeString != null && typeString.Length > 0) {
                // Format is "type,sub,sub;type,sub"; for example "5,1,2;7" gives type 5 with
                // subtypes 1 and 2, plus type 7 with no subtypes.
                string[] lstTypeSemi = typeString.Split(';');
                string[] lstItems = null;
                int objType = 0;
                int objSubType = 0;
                int ix = 0;
                for (int i = 0; i < lstTypeSemi.Length; i++) {
                    lstItems = lstTypeSemi[i].Split(',');
                    if (lstItems.Length > 0) {
                        // Unparsable parts become 0; a type of 0 is skipped by AddObjectType, but
                        // a subtype of 0 is stored as a real subtype.
                        objType = MesaUtilsBase.ParseInteger(lstItems[0], 0);
                        AddObjectType(objType);
                        for (ix = 1; ix < lstItems.Length; ix++) {
                            objSubType = MesaUtilsBase.ParseInteger(lstItems[ix], 0);
                            AddObjectSubType(objType, objSubType);
                        }
                    }
                }
            }            
        }

        private ArrayList GetSubTypes(int mesaObjType) {
			object objSubTypes = null;
			if (hshTblSearchObjects.Contains(mesaObjType)) {
				// Returns null when the type is not registered, so callers cannot add subtypes for
				// an unknown type.
				objSubTypes = hshTblSearchObjects[(int)mesaObjType];
				if (objSubTypes == null) {
					hshTblSearchObjects[mesaObjType] = new ArrayList(4);
					objSubTypes = hshTblSearchObjects[mesaObjType];
				}
			}
			return objSubTypes as ArrayList;
        }

        public void CopyFrom(LookupRequest from) {
            this.Clear();
            this._initialObjectType = from.InitialObjectType;
            this._initialItemType = from.InitialItemType;
            this._lastResultCount = from.LastResultCount;
            this._forcedObjectType = from.ForcedObjectType;
            this._lookupType = from.LookupType;
            this._displayLookup = from.DisplayLookup;
            this._findText = from.FindText;
            // Each subtype ArrayList is cloned as well, so the two requests do not share them.
            this.hshTblSearchObjects = (Hashtable)from.hshTblSearchObjects.Clone();
            foreach (object key in from.hshTblSearchObjects.Keys) {
                ArrayList arlstFrom = from.hshTblSearchObjects[key] as ArrayList;
                if (arlstFrom != null)
                    this.hshTblSearchObjects[key] = arlstFrom.Clone();
            }
            // Goes through LookupDataRet.CopyFrom, so this request keeps its own LookupData
            // object.
            CopyFrom(from.LookupDataRet);
        }

        /// <summary>
		/// Builds a string of object type/subtype numbers in the following format:
		/// (ObjectType = ?) OR (OR (ObjectSubType = ?);
		/// </summary>
		/// <returns>The string</returns>
		public string GetSearchObjectTypeString() {
			string objTypeString = string.Empty;
			int objType = 0;
			StringBuilder sbObjType = new StringBuilder(64);
			StringBuilder sbObjSubType = new StringBuilder(64);
			ArrayList arlstObjSubTypes = null;
			int objSubType = 0;
			// Hashtable order is not defined, so the order of the OR terms can change between
			// runs.
			IDictionaryEnumerator ide = this.hshTblSearchObjects.GetEnumerator();
			while (ide.MoveNext()) {
				if (ide.Key is int) {
					objType = (int)ide.Key;
					if (objType > 0) {
						if (sbObjType.Length > 0)
							sbObjType.Append(" OR ");
						sbObjType.AppendFormat(" ( O.type = {0} ", objType);
						// Get sub types to search for
						arlstObjSubTypes = ide.Value as ArrayList;
						if (arlstObjSubTypes != null) {
							sbObjSubType.Length = 0;
							if (arlstObjSubTypes.Count > 0)
								sbObjType.Append(" AND ( ");
							for (int i = 0; i < arlstObjSubTypes.Count; i++) {
								if (arlstObjSubTypes[i] is int) {
									objSubType = (int)arlstObjSubTypes[i];
									if (sbObjSubType.Length > 0)
										sbObjSubType.Append(" OR ");
                                    // Subtype 0 also matches NULL; e.g. subtypes {0,3} give "
                                    // O.subtype IS NULL OR O.subtype = 0 OR O.subtype = 3 ".
                                    if (objSubType == 0)
                                        sbObjSubType.Append(" O.subtype IS NULL OR ");
									sbObjSubType.AppendFormat(" O.subtype = {0} ", objSubType);
								}
							}
							// If we have subtypes to search for, add them...
							if (sbObjSubType.Length > 0) {
                                sbObjSubType.Append(" ) ");
								sbObjType.Append(sbObjSubType.ToString());
							}
						}
                        sbObjType.Append(" ) ");
					}
				}
			}
			// Add it all up and return a string for the SQL Where statement
			if (sbObjType.Length > 0) {
                sbObjType.Insert(0, " ( ");
                sbObjType.Append(" ) ");
				objTypeString = sbObjType.ToString();
            }
			return objTypeString;
        }

        /// <summary>
        /// Produces the same "type,sub;type" text that LoadObjectTypes reads, except that subtypes
        /// of 0 or less are left out and not kept on reload.
        /// </summary>
        public string GetObjectTypeString() {
			string objTypeString = string.Empty;
			int objType = 0;
			StringBuilder sbObjType = new StringBuilder(64);
			StringBuilder sbObjSubType = new StringBuilder(64);
			ArrayList arlstObjSubTypes = null;
			int objSubType = 0;
			IDictionaryEnumerator ide = this.hshTblSearchObjects.GetEnumerator();
			while (ide.MoveNext()) {
				if (ide.Key is int) {
					objType = (int)ide.Key;
					if (objType > 0) {
						if (sbObjType.Length > 0)
							sbObjType.Append(";");
						sbObjType.Append(objType);
						// Get sub types to search for
						arlstObjSubTypes = ide.Value as ArrayList;
						if (arlstObjSubTypes != null) {
							sbObjSubType.Length = 0;
							for (int i = 0; i < arlstObjSubTypes.Count; i++) {
								if (arlstObjSubTypes[i] is int) {
									objSubType = (int)arlstObjSubTypes[i];
									if (objSubType > 0) {
										sbObjSubType.AppendFormat(",{0}", objSubType);
									}
								}
							}
							// If we have subtypes to search for, add them...
							if (sbObjSubType.Length > 0) {
								sbObjType.Append(sbObjSubType.ToString());
							}
						}
					}
				}
			}
            return sbObjType.ToString();
        }

        /// <summary>
        /// Returns a Hashtable entry, so with several types this is any one of them, not
        /// necessarily the first one added; 0 when empty.
        /// </summary>
        public int GetFirstObjectType() {
            int objType = 0;
            IDictionaryEnumerator ide = this.hshTblSearchObjects.GetEnumerator();
            while (ide.MoveNext()) {
                if (ide.Key is int) {
                    objType = (int)ide.Key;
                    break;
                }
            }
            return objType;
        }
    }
}
