using System.Collections.Generic;
using System.Data;
using System.Collections;
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Xml;

namespace MesaUtilities
{
	/// <summary>
	/// 	Class that represents the lookup data list indexed by object.<br></br>
	/// 	 -The first table of the dataset represents the current data set being usedfor display.
	/// 	 -The second table of the dataset represents the cached data set beingused for the quick find scroll.
	/// 	 -In either set, theoretically, the first tuple represents the preferred defaultvalue for the selected "this" object within the datalist.
	/// 
	/// 	Additional information attached to the class includes:<br>
	/// 		-parentdata - "local" Name,Guid,Type information to provide context for lookup display eg."this Mailing->Envelope"<br>
	/// 		-position - relative index of the "selected" item within the context of the datalist<br>
	/// 		-objecttype - the designated type of object eg. Contact = 3<br>
	/// 		-showindex - dislay only feature that would differentiate the start offset of extended data contained in the datalist. This feature is very specific.<br>
	/// 		-showobject - represented a a guid that would differentiate the extended data differentiated by show index<br>
	/// 		-originatedFromRelatedList - indicates that the lookup is attached to a datalist that was initiated through a related list, as a result it should likely no longer track new object selections<br>
	/// </summary>
	public class LookupData
	{
		// parent data object
		private NameGuidType parentdata = null;  // "local" Name,Guid,Type information to provide context for lookup display eg."this Mailing->Envelope"

		// current objecttype specified by the datalist
		private int objecttype = 0;

		private bool originatedFromRelatedList = false;

		/// <summary>
		/// Class representation of the data list.
		/// </summary>
		public NameGuidType_List NameGuidTypes
		{
			get { return ConvertToNameGuidTypeCollection(); }
		}

		/// <summary>
		/// Converts the dataset set of objects to an object collection of the same data
		/// </summary>
		/// <returns>the converted object</returns>
		public NameGuidType_List ConvertToNameGuidTypeCollection()
		{
			// The same list instance is cleared and refilled on each call, so earlier results from
			// NameGuidTypes change with it.
			nameGuidTypes.Clear();

			for (int i = 0; i < DSObjects.Tables["objects"].Rows.Count; i++)
			{
				nameGuidTypes.Add(GetNameGuidTypeFromRowIndex(i));
			}

			return nameGuidTypes;
		}

		/// <summary>
		/// Retrieves the object in the <see cref="LookupData"/> of requested index.
		/// Throw ArgumentOutOfRange exception if the index requested is invalid.
		/// </summary>
		/// <value>The object at the specified index.</value>
		public NameGuidType this[int index]
		{
			get
			{
				return Get(index);
			}
		}

		/// <summary>
		/// Retrieves the object in the <see cref="LookupData"/> of requested object guid.
		/// Returns a null value if an object by the specified guid is not found.
		/// </summary>
		/// <value>The object at the specified index.</value>
		public NameGuidType this[Guid objectId]
		{
			get
			{
				return Get(objectId);
			}
		}

		/// <summary>
		/// Returns true if the object is populated with data (has one or more rows).
		/// </summary>
		/// <returns></returns>
		public bool HasItems
		{
			get
			{
				// True when the "objects" table holds one or more rows, or when the "configureditems"
				// table passes the check that GetItem makes.
				return this.Count > 0 || MesaUtilsBase.DSHasTableAndRowCount(this.DSObjects, "configureditems", 4);
			}
		}

		/// <summary>
		/// Get at the item that matches the mesaObjId and itemType given
		/// </summary>
		/// <param name="mesaObjId">the mesa guid of the object to search for it's last known configured item val</param>
		/// <param name="itemType">the item type to retrieve</param>
		/// <param name="val">receives the val contained in the configured item</param>
		/// <returns>returns true if the object was found</returns>
		public bool GetItem(Guid mesaObjId, int itemType, out object val)
		{
			bool found = false;
			val = null;

			try
			{
				if (MesaUtilsBase.DSHasTableAndRowCount(this.DSObjects, "configureditems", 4))
				{
					// The filter formats the id inside quotes and the item type as a bare number,
					// so both go straight into a DataTable.Select expression.
					string filter = String.Format("objectid = '{0}' AND type = {1}", mesaObjId, itemType);
					DataRow[] matches = this.DSObjects.Tables["configureditems"].Select(filter);
					// Only the first matching row is read, and it must have more than three
					// columns.
					if (matches.Length > 0 && matches[0].ItemArray.Length > 3)
					{
						val = matches[0]["val"];
						found = true;
					}
				}
			}
			catch
			{
				found = false;
			}

			return found;
		}

		///<summary>
		///Gets the value indicating whether the show first expanded option is enabled.	
		///</summary>
		public bool ShowFirstExpanded
		{
			get
			{
				return showFirstExpanded;
			}
			set
			{
				showFirstExpanded = value;
			}
		}

		#region Class Members

		/// <summary>
		/// Public member that represents the data set within the <see cref="LookupData"/> that contains the information ( <see cref="DataSet"/>).
		/// This data is important as it is the basis of the <see cref="LookupData"/>
		/// </summary>
		public DataSet DSObjects = new DataSet();

		/// <summary>
		/// Retrieves the data set formated as a collection of named guidtypes
		/// </summary>
		private NameGuidType_List nameGuidTypes = new NameGuidType_List();

		/// <summary>
		/// Private member that represents the absolute position in the <see cref="DataTable"/> contained within the <see cref="DataSet"/> that the <see cref="LookupData"/> represents.
		/// </summary>
		private int positionIndex = -1;

		/// <summary>
		/// Private member that represents rows of data at the beginning of the listing that need to be displayed in separate 
		/// display capacity from the remaining data.
		/// </summary>
		private int showIndex = -1;

		/// <summary>
		/// Private member that corresponds to the <see cref="showIndex"/>. This member contains the token <see cref="Guid"/> that is associated with initial member display.
		/// </summary>
		private Guid showobject = Guid.Empty;

		private bool showIndexOpen = false;
		private bool showFirstExpanded = false;
		private int objectsubtype = 0;
		
		#endregion Class Members
		
		#region Constructor

		private Guid guidLookupDataId = Guid.Empty;

		private Guid guidLookupDataIdSource = Guid.NewGuid();

		/// <summary>
		/// Constructor
		/// </summary>
		[DebuggerStepThrough]
		public LookupData()
		{
			Clear();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dsObjects"></param>
		public LookupData(DataSet dsObjects)
		{
			Clear();
			// Clear runs first to reset the state fields, then the passed DataSet replaces the
			// empty one without being copied.
			this.DSObjects = dsObjects;
			RefreshObjectType();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dtObjects"></param>
		public LookupData(DataTable dtObjects)
		{
			CopyFrom(dtObjects);
			RefreshObjectType();
		}
		#endregion Constructor

		#region Change notification identifier

		/// <summary>
		/// Provides notification indicating the data has been updated
		/// </summary>
		[DebuggerStepThrough]
		private void ChangeId()
		{
			guidLookupDataId = Guid.NewGuid();
		}
		#endregion Change notification identifier

		#region Toolbar Element -- LookupData object initialization value
		/// <summary>
		/// Class representation of local information to provide context for lookup display eg."this Mailing->Envelope"
		/// </summary>
		public NameGuidType ParentData
		{ // "local" information to provide context for lookup display eg."this Mailing->Envelope"
			[DebuggerStepThrough]
			get
			{
				return parentdata;
			}
			[DebuggerStepThrough]
			set
			{
				parentdata = value;
			}
		}

		/// <summary>
		/// Sent parent information over t
		/// </summary>
		/// <param name="objName">mesa parent name provided for initial creation</param>
		/// <param name="mesaObjId">mesa parent object guid provided for initial creation</param>
		/// <param name="mesaObjType">mesa parent object type provided for initial creation</param>
		public void SetParentInfo(string objName, Guid mesaObjId, int mesaObjType)
		{
			parentdata = new NameGuidType(objName, mesaObjId, mesaObjType);
		}

		/// <summary>
		/// Save the parent to a backup copy, includes name, guid, and type
		/// </summary>
		public void SetParentInfo(NameGuidType nameType)
		{
			parentdata = new NameGuidType(nameType);
		}

		/// <summary>
		/// Represents the context object type that is attached to the <see cref="LookupData"/> that is supposed to represent the current context type of the display <see cref="LookupData"/>.
		/// </summary>
		public int ObjectType
		{
			[DebuggerStepThrough]
			get
			{
				return objecttype;
			}
			[DebuggerStepThrough]
			set
			{
				objecttype = value;
			}
		}
		#endregion Toolbar Element -- LookupData object initialization value

		#region Getters and Setters

		/// <summary>
		/// Member that determines if lookup has been opened from a related list
		/// </summary>
		public bool OriginatedFromRelatedList
		{
			get
			{
				return originatedFromRelatedList;
			}
			set
			{
				originatedFromRelatedList = value;
			}
		}

		/// <summary>
		/// Represents the absolute position in the <see cref="DataTable"/> contained within the <see cref="DataSet"/> that the <see cref="LookupData"/> represents.
		/// </summary>
		public int PositionIndex
		{
			get
			{

				return positionIndex;

			}
			set
			{
				// Values are clamped to the range -1 to Count - 1; an invalid table gives Count -1
				// and forces the position to -2 - 1 handling, leaving -2.
				positionIndex = value;
				if (positionIndex < -1)
				{
					positionIndex = -1;
				}
				else
				{
					if (positionIndex >= this.Count)
					{
						positionIndex = this.Count - 1;
					}
				}
			}
		}

		/// <summary>
		/// Represents the index to which point the display <see cref="LookupData"/> should scroll to initially.
		/// </summary>
		public int ShowIndex
		{
			get
			{
				return showIndex;
			}
			set
			{
				showIndex = value;
			}
		}

		/// <summary>
		/// Determines if the displaylookup has been shown inside grid, either by restore, or by scroll.
		/// </summary>
		public bool ShowIndexOpen
		{
			get
			{
				return showIndexOpen;
			}
			set
			{
				showIndexOpen = value;
			}
		}

		/// <summary>
		///  Represents the token identifier <see cref="Guid"/> that is associated with the currently displayed <see cref="LookupData"/> initial member.
		/// </summary>
		public Guid ShowObject
		{
			get
			{
				return showobject;
			}
			set
			{
				showobject = value;
			}
		}

		/// <summary>
		/// Gets and Sets the Objectsubtype selected by user
		/// </summary>
		public int ObjectSubType
		{
			get { return objectsubtype; }
			set { objectsubtype = value; }
		}
		#endregion Getters and Setters

		#region Utility methods related to object data

		/// <summary>
		/// Represents an indivudual std element of the <see cref="LookupData"/> formatted as a <see cref="NameGuidType"/>
		/// </summary>
		/// <param name="cnt"><see cref="int"/> identifier spcified the index to extract.</param>
		/// <returns><see cref="NameGuidType"/> element at the specified index within the <see cref="LookupData"/>.</returns>
		[DebuggerStepThrough]
		public NameGuidType GetNameGuidTypeFromRowIndex(int cnt)
		{
			NameGuidType nameType = new NameGuidType();
			nameType = null;

			// Indices outside 0 to Count - 1 return null instead of throwing.
			if (cnt > -1 && cnt < this.DSObjects.Tables["objects"].Rows.Count)
			{
				if ((nameType = Get(cnt)) == null)
				{
					nameType = null;
				}
			}

			return nameType;
		}

		/// <summary>
		/// Retrieves an <see cref="NameGuidType"/> from the <see cref="LookupData"/> at the specified index.
		/// </summary>
		/// <param name="cnt"><see cref="int"/> identifier spcified the index to extract.</param>
		/// <param name="nameType">The <see cref="NameGuidType"/> that will be written with the specified indexed value.</param>
		/// <returns>Returns a boolean stating if the reading operation succeeded.</returns>
		[DebuggerStepThrough]
		public bool GetNameGuidTypeFromRowIndex(int cnt, ref NameGuidType nameType)
		{
			bool RetVal = false;
			nameType = null;

			if (cnt > -1 && cnt < this.DSObjects.Tables["objects"].Rows.Count)
			{
				DataTable objData = DSObjects.Tables["objects"];
				DataRow row = objData.Rows[cnt];
				nameType = new NameGuidType();
				string name = string.Empty;

				// A null or DBNull name becomes an empty string.
				if ((row[2] != (object)System.DBNull.Value) && (row[2] != null))
				{
					name = row[2].ToString();
				}

				nameType.Name = name;

				// Id and type are set only when both cells hold the expected types; otherwise the
				// item keeps its defaults but the read still reports success.
				if (row[0] is Guid && row[1] is int)
				{
					nameType.GuidId = (Guid)row[0];
					nameType.Type = (int)row[1];
				}

				// A ten-column table keeps subtype and inactive at positions 8 and 9; tables with
				// five to nine columns keep them at 3 and 4; fewer than five columns throws.
				if (objData.Columns.Count == 10)
				{
					nameType.SubType = MesaUtilsBase.ParseInteger(row[8], 0);
					nameType.Inactive = MesaUtilsBase.ParseBoolean(row[9], false);
				}
				else if (objData.Columns.Count >= 5)
				{
					nameType.SubType = MesaUtilsBase.ParseInteger(row[3], 0);
					nameType.Inactive = MesaUtilsBase.ParseBoolean(row[4], false);
				}
				else
				{
					throw new ArgumentOutOfRangeException("GetNameGuidTypeFromRowIndex", "The number of columns in the LookupData dataset is invalid.");
				}
				RetVal = true;
			}

			return RetVal;
		}
		#endregion Utility methods related to object data

		#region Load and Save Methods


		public Guid LookupDataId
		{
			get { return guidLookupDataId; }
		}

		public Guid LookupDataIdSource
		{
			get { return guidLookupDataIdSource; }
		}

		/// <summary>
		/// Clear the lookup data raw table content but avoid resetting all the sacred block values
		/// </summary>
		[DebuggerStepThrough]
		public void Clear()
		{
			// A new DataSet replaces the old one, so any outside reference to the previous
			// DSObjects keeps the old rows.
			this.DSObjects = new DataSet("objects");

			DataTable dt = this.DSObjects.Tables.Add("objects");
			dt.Columns.Add("objectid", typeof(Guid));
			dt.Columns.Add("type", typeof(int));
			dt.Columns.Add("name", typeof(string));
			dt.Columns.Add("subtype", typeof(int));
			dt.Columns.Add("inactive", typeof(bool));

			positionIndex = -1;
			showIndex = -1;
			showobject = Guid.Empty;
			originatedFromRelatedList = false;
			objecttype = 0;

			// Every structural change gets a new LookupDataId so holders can detect that the list
			// changed by comparing ids.
			ChangeId();
		}

		/// <summary>
		/// Determines if the lookup data is absolutely valid as a table anme "objects". 
		/// </summary>
		/// <returns></returns>
		public bool ValidObjectTable()
		{
			return (DSObjects != null) && (DSObjects.Tables.Count > 0) && (DSObjects.Tables["objects"] != null);
		}

		/// <summary>
		/// Populate the lookup with only 1 valid object, while clearing positioning and range indexer states
		/// </summary>
		/// <param name="mesaObjId">mesa object guid of type <see cref="Guid"/> to load as the sole member of the objects</param>
		/// <param name="mesaObjType">mesa object type of type <see cref="int"/> for the first object</param>
		/// <param name="objName">mesa object name representation</param>
		/// <param name="subType">mesa object sub type represenetation</param>
		/// <returns><see cref="bool"/> that states whather or not the lookup table is absolutely valid./></returns>
		public bool PopulateWithSingleObject(Guid mesaObjId, int mesaObjType, string objName, int subType)
		{
			// Clear resets positionIndex to -1, so this position setting is discarded; only
			// showIndex, set after Clear, survives.
			positionIndex = 0;

			Clear();
			this.Add(mesaObjId, mesaObjType, objName, subType);

			showIndex = 0;

			return ValidObjectTable();
		}

		/// <summary>
		/// Populates the lookup with a single object, while clearing the remaining attributes
		/// </summary>
		/// <param name="nameType"><see cref="NameGuidType"/> representation of the object to serve as the sole object in the lookup data</param>
		/// <returns><see cref="bool"/> that states whather or not the lookup table is absolutely valid./></returns>
		public bool PopulateWithSingleObject(NameGuidType nameType)
		{
			positionIndex = 0;

			// As with the overload above, Clear overrides the position set just before it.
			Clear();
			this.Add(nameType);

			showIndex = 0;

			return ValidObjectTable();
		}

		/// <summary>
		/// Retrieves the count of objects stored in the lookup table after validating the table. If the table is not valid the method will return -1 
		/// </summary>
		public int Count
		{
			get
			{
				// -1 signals an invalid table and is distinct from 0, which means a valid empty
				// table.
				int RetVal = -1;
				if (ValidObjectTable())
				{
					RetVal = DSObjects.Tables["objects"].Rows.Count;
				}

				return RetVal;
			}
		}

		/// <summary>
		/// Adds a single object to the end of the lookup table. The method updetes the objecttype to zero if an object was previously added of a different type as the passed object
		/// </summary>
		/// <param name="guidId">mesa guid of the object being added</param>
		/// <param name="mesaObjType">mesa type of the object being added</param>
		/// <param name="objName">mesa name of the object being added</param>
		/// <param name="subType">mesa subtype of the object being added</param>
		public void Add(Guid guidId, int mesaObjType, string objName, int subType)
		{
			Add(guidId, mesaObjType, objName, subType, false);
		}

		/// <summary>
		/// Adds an object's guid to the end of the lookup table
		/// </summary>
		/// <param name="guidId">mesa guid of the object being added</param>
		public void Add(Guid guidId)
		{
			Add(guidId, 0, string.Empty, 0, false);
		}

		/// <summary>
		/// Adds a single object to the end of the lookup table. The method updetes the objecttype to zero if an object was previously added of a different type as the passed object
		/// </summary>
		/// <param name="guidId">mesa guid of the object being added</param>
		/// <param name="mesaObjType">mesa type of the object being added</param>
		/// <param name="objName">mesa name of the object being added</param>
		/// <param name="subType">mesa subtype of the object being added</param>
		/// <param name="inactive">mesa object inactive indicator</param>
		public void Add(Guid guidId, int mesaObjType, string objName, int subType, bool inactive)
		{
			if (ValidObjectTable())
			{
				try
				{
					// The list type stays set only while every row shares one positive type; a
					// mismatch drops it to 0, and only the first row added to an empty list with
					// type 0 sets it.
					if ((objecttype > 0) && (mesaObjType != objecttype))
					{
						objecttype = 0;
					}
					else
						if ((objecttype == 0) && (Count == 0))
					{
						objecttype = mesaObjType;
					}

					DataRow newRow = DSObjects.Tables["objects"].NewRow();
					newRow["objectid"] = guidId;
					newRow["type"] = mesaObjType;
					newRow["name"] = objName;
					newRow["subtype"] = subType;
					newRow["inactive"] = inactive;

					DSObjects.Tables["objects"].Rows.Add(newRow);
					ChangeId();
				}
				catch { }
			}
		}

		/// <summary>
		/// Adds a single object to the end of the lookup table. The method updetes the objecttype to zero if an object was previously added of a different type as the passed object
		/// </summary>
		/// <param name="nametype"></param>
		public void Add(NameGuidType nameType)
		{
			if (null != nameType)
			{
				Add(nameType.GuidId, nameType.Type, nameType.Name, nameType.SubType, nameType.Inactive);
			}
		}

		/// <summary>
		/// Inserts and object at the specified index position in the lookup
		/// </summary>
		/// <param name="nameType">object to insert</param>
		/// <param name="pos">0-based position where the type should be placed</param>
		public void InsertAt(NameGuidType nameType, int pos)
		{
			if (ValidObjectTable() && (null != nameType))
			{
				try
				{
					// An index outside the current rows, including one equal to Count, falls back
					// to Add, which appends at the end.
					if ((pos >= 0) && (pos < DSObjects.Tables["objects"].Rows.Count))
					{
						DataRow newRow = DSObjects.Tables["objects"].NewRow();

						newRow["objectid"] = nameType.GuidId;
						newRow["type"] = nameType.Type;
						newRow["name"] = nameType.Name;
						newRow["subtype"] = nameType.SubType;
						newRow["inactive"] = nameType.Inactive;

						DSObjects.Tables["objects"].Rows.InsertAt(newRow, pos);

						// The row is inserted before this check, so Count is at least one and the
						// branch that sets the type from an empty list cannot be taken here.
						if ((objecttype > 0) && (nameType.Type != objecttype))
						{
							objecttype = 0;
						}
						else if ((objecttype == 0) && (Count == 0))
						{
							objecttype = nameType.Type;
						}

						ChangeId();
					}
					else
					{
						Add(nameType);
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Fully copy the lookup to not only append it but copy mode info
		/// </summary>
		/// <param name="lookupData">lookup being appended.</param>
		public void Append(LookupData lookupData)
		{
			Append(lookupData, false);
		}


		/// <summary>
		/// Append the lookup information to the tail end of the current lookup
		/// </summary>
		/// <param name="lookupData">lookup being appended.</param>
		public void Append(LookupData lookupData, bool checkForDuplicates)
		{
			if ((ValidObjectTable()) && (null != lookupData))
			{
				NameGuidType nameType = null;
				// Reading each row through the indexer also copies its subtype and inactive flag.
				for (int i = 0; i < lookupData.Count; i++)
				{
					nameType = lookupData[i];

					// With duplicate checking on, an id already present, including one added
					// earlier in this loop, is skipped.
					if ((!checkForDuplicates) || (false == Contains(nameType.GuidId)))
					{
						Add(nameType);
					}
				}
			}
		}

		/// <summary>
		/// Removes all instances of an object from the lookup table with the given guid
		/// </summary>
		/// <param name="guidId">object guid of the objects to remove</param>
		/// <returns>True if at least 1 object was removed from the lookup</returns>
		public bool Remove(Guid guidId)
		{
			bool RetVal = false;

			if ((Guid.Empty != guidId) && ValidObjectTable())
			{
				int pos = 0;
				// Each pass removes the first match, so the loop ends once GetPosition returns -1;
				// every duplicate of the id is removed.
				while ((this.Count > 0) && (pos > -1))
				{
					pos = GetPosition(guidId);
					if (pos > -1)
					{
						RemoveAt(pos);
						RetVal = true;
					}
				}
			}

			return RetVal;
		}

		/// <summary>
		/// Removes a single object at the specified index position from the lookup
		/// </summary>
		public void RemoveAt(int position)
		{
			if (ValidObjectTable())
			{
				try
				{
					if ((position > -1) && (position < DSObjects.Tables["objects"].Rows.Count))
					{
						// Removing at or before the selected row shifts the selection back one;
						// the PositionIndex setter then clamps it to the range -1 to Count - 1.
						if (position <= this.PositionIndex)
						{
							this.PositionIndex--;
						}

						DSObjects.Tables["objects"].Rows.RemoveAt(position);
						ChangeId();
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Removes all instances of an object from the lookup table with the given guid
		/// </summary>
		/// <param name="mesaObjId">object guid of the object to preserve within the lookup. The preserved instance will only be shown within the lookup</param>
		public void ClearAllExceptOne(Guid mesaObjId)
		{
			positionIndex = -1;

			if (ValidObjectTable() && (Guid.Empty != mesaObjId))
			{
				try
				{
					for (int i = 0; i < DSObjects.Tables["objects"].Rows.Count; i++)
					{
						// After each removal the scan restarts from the top, so every row whose id
						// differs is removed and every copy of the kept id stays; if the id is
						// absent the table ends empty.
						if ((Guid)DSObjects.Tables["objects"].Rows[i][0] != mesaObjId)
						{
							DSObjects.Tables["objects"].Rows.RemoveAt(i);

							// start over again
							i = -1;
						}
						else
						{
							objecttype = (int)DSObjects.Tables["objects"].Rows[i][1];
						}
					}
				}
				catch { }
			}
			// The position is set to 0 whether or not the kept id was found, so it can point past
			// an empty table.
			positionIndex = 0;
		}

		/// <summary>
		/// Copy the lookup data being passed which possesses all the members associated with that lookup
		/// </summary>
		/// <param name="fromData"><see cref="LookupData"/> being copied from.</param>
		/// <returns></returns>
		public int CopyFrom(LookupData fromData)

		{
			// clear all info first, while sacifying default values
			this.DSObjects = new DataSet("objects");

			DataTable dt = this.DSObjects.Tables.Add("objects");
			dt.Columns.Add("objectid", typeof(Guid));
			dt.Columns.Add("type", typeof(int));
			dt.Columns.Add("name", typeof(string));
			dt.Columns.Add("subtype", typeof(int));
			dt.Columns.Add("inactive", typeof(bool));

			positionIndex = -1;
			showIndex = -1;
			showobject = Guid.Empty;
			originatedFromRelatedList = false;

			// A null or invalid source leaves an empty five-column table with the reset values.
			if ((null != fromData) && fromData.ValidObjectTable())
			{
				// The copy replaces the freshly built table, and it also takes the source's change
				// id and source id, so the two instances report the same ids.
				this.DSObjects = fromData.DSObjects.Copy();

				this.guidLookupDataId = fromData.LookupDataId;
				this.guidLookupDataIdSource = fromData.LookupDataIdSource;
				this.ObjectType = fromData.ObjectType;
				this.positionIndex = fromData.PositionIndex;
				this.showIndex = fromData.ShowIndex;
				this.showIndexOpen = fromData.ShowIndexOpen;
				this.showobject = fromData.ShowObject;
				this.showFirstExpanded = fromData.showFirstExpanded;
				this.originatedFromRelatedList = fromData.originatedFromRelatedList;
			}

			return Count;
		}

		/// <summary>
		/// Method that populates the <see cref="LookupData"/> from a <see cref="DataSet"/> representing the necessary collection of descriptors of the <see cref="LookupData"/>.
		/// </summary>
		/// <param name="dt">DataTable is the sole table providing the necessary data storage mechanism for <see cref="LookupData"/> stored within the <see cref="DataSet"/> under development.</param>
		/// <returns>int response defining the number of entries added to assemle within the <see cref="DataSet"/>.</returns>
		public int CopyFrom(DataTable dt)
		{
			Clear();

			// objid, type, name, subtype, inactive
			if ((null != dt) && (dt.Columns.Count > 4) &&
				(dt.Columns[2].DataType == typeof(System.String)) &&
				(dt.Columns[0].DataType == typeof(System.Guid)) &&
				(dt.Columns[1].DataType == typeof(System.Int32)))
			{
				// The caller's table object itself becomes the "objects" table and is renamed; it
				// is not copied, so it cannot already belong to another DataSet.
				this.DSObjects.Tables.Remove("objects");
				this.DSObjects.Tables.Add(dt);
				dt.TableName = "objects";
			}

			return Count;
		}

		#endregion Load and Save Methods

		#region Methods
		/// <summary>
		/// Retrieves an object position index within the lookup
		/// </summary>
		/// <param name="guidToFind">mesa object guid being sought</param>
		/// <returns>object position index or -1 if lookup does not contain the object</returns>
		public int GetPosition(Guid guidToFind)
		{
			int RetVal = -1;
			if (ValidObjectTable() && (Guid.Empty != guidToFind))
			{
				try
				{
					DataTable objData = DSObjects.Tables["objects"];
					for (int i = 0; i < objData.Rows.Count; i++)
					{
						// Assumes the first column holds a Guid; a null or other value throws and
						// is caught, returning -1.
						if ((Guid)objData.Rows[i][0] == guidToFind)
						{
							RetVal = i;
							break;
						}
					}
				}
				catch { }
			}

			return RetVal;
		}

		/// <summary>
		/// Retrieves an object (with guid, type, name and subData) form the lookup at the specified index
		/// </summary>
		/// <param name="position">object position of lookup list to retrieve</param>
		/// <returns>mesa object representation <see cref="NameGuidType"/></returns>
		[DebuggerStepThrough]
		public NameGuidType Get(int position)
		{
			NameGuidType nameType = null;

			GetNameGuidTypeFromRowIndex(position, ref nameType);
			return nameType;
		}

		/// <summary>
		/// Returns a NameGuidType representation of the LookupData object at the current PositionIndex
		/// </summary>
		/// <returns><see cref="NameGuidType"/> object at the PositionIndex</returns>
		public NameGuidType GetAtPositionIndex()
		{
			NameGuidType nameType = null;
			GetNameGuidTypeFromRowIndex(this.positionIndex, ref nameType);

			return nameType;
		}

		/// <summary>
		/// Retrieves a mesa object guid of a lookup entry
		/// </summary>
		/// <param name="position">position lookup to retrieve</param>
		/// <param name="guidToFind">Gguid representation of object at requested position</param>
		/// <returns>returns true if object at index exists</returns>
		public bool GuidAtPosition(int position, ref Guid guidToFind)
		{
			bool RetVal = false;
			if ((-1 < position) && ValidObjectTable() && (position < DSObjects.Tables["objects"].Rows.Count))
			{
				guidToFind = (Guid)DSObjects.Tables["objects"].Rows[position][0];
				RetVal = true;
			}
			return RetVal;
		}

		/// <summary>
		/// Locates the first row that has an object guid equal to the <see cref="Guid"/> passed in
		/// </summary>
		/// <param name="mesaObjId">mesa object guid of object</param>
		/// <returns>lookup object representation (stored inside <see cref="DataRow"/>)</returns>
		private DataRow GetDataRow(Guid mesaObjId)
		{
			DataRow objRow = null;

			DataRow[] objDataRows = GetAllDataRows(mesaObjId);
			// Only the first row returned by Select is used, so duplicates after it are ignored.
			if ((null != objDataRows) && (objDataRows.Length > 0) && (objDataRows[0].ItemArray.Length > 2))
			{
				objRow = objDataRows[0];
			}

			return objRow;
		}

		/// <summary>
		/// Returns all datarows with the specified object id
		/// </summary>
		/// <param name="mesaObjId"></param>
		/// <returns></returns>
		private DataRow[] GetAllDataRows(Guid mesaObjId)
		{
			DataRow[] RetVal = null;

			if (ValidObjectTable())
			{
				try
				{
					string filter = String.Format("objectid = '{0}'", mesaObjId);
					RetVal = DSObjects.Tables["objects"].Select(filter);
				}
				catch
				{ }
			}

			return RetVal;
		}

		/// <summary>
		/// Used to determine if an object that is specified exists within the actual listing
		/// </summary>
		/// <param name="mesaObjId">the object that is currently being queried in the existing list</param>
		/// <returns><see cref="bool"/> value that defines if the method is a success or not</returns>
		public bool Contains(Guid mesaObjId)
		{
			DataRow row = GetDataRow(mesaObjId);
			return (null != row);
		}

		/// <summary>
		/// Determines if teh lookup data contains an object of the specified objecttype
		/// </summary>
		/// <param name="objectType">objecttype that is currently being queried in the lookupdata (filter is on the type column, not the objecttype element)</param>
		/// <returns><see cref="bool"/> value that defines if the method is a success or not</returns>
		public bool Contains(int objectType)
		{
			bool found = false;

			// The quoted type in the filter is converted by DataTable.Select to compare with the
			// int type column.
			string filter = String.Format("type = '{0}'", objectType);
			DataRow[] matches = DSObjects.Tables[0].Select(filter);
			if ((null != matches) && (matches.Length > 0))
			{
				found = true;
			}

			return found;
		}

		/// <summary>
		/// Method that determines it the object is present within the lookup data
		/// </summary>
		/// <param name="nameType">The NameGuidType object in question</param>
		/// <returns>A boolean flag indicating if the lookup data contains the requested NameGuidType</returns>
		public bool Contains(NameGuidType nameType)
		{
			bool contains = false;

			if ((null != nameType) && nameType.IsValid())
			{
				contains = this.Contains(nameType.GuidId);
			}

			return contains;
		}

		/// <summary>
		/// <para>"Narrows" the range of data in the current lookup by removing any entries 
		/// that do not exist in the <see paramref="lookupDataToNarrowFrom"/> argument</para>
		/// </summary>
		/// <param name="lookupDataToNarrowFrom">The baseline <see cref="LookupData"/> 
		/// used to return a result set containing the objects (if any) that are found in 
		/// both the current object instance and the baseline passed in.  If ZERO objects 
		/// are elligible (null or empty baseline), the processing will terminate with zero entries in until
		///  Add Item is called again to repopulate</param>
		public void NarrowLookup(LookupData lookupDataToNarrowFrom)
		{
			if (!ValidObjectTable() || (this.Count < 1)) { return; }

			// A null baseline is treated as an empty list, so narrowing against it leaves no rows.
			if (null == lookupDataToNarrowFrom) { lookupDataToNarrowFrom = new LookupData(); }

			LookupData origData = new LookupData();
			origData.CopyFrom(this);
			// Clear resets position, show index and related-list flags as well as the rows, and
			// none of these are restored after narrowing.
			this.Clear();

			if ((origData.Count == 0)) { return; }

			if (origData.ValidObjectTable() && (origData.Count > 0))
			{
				LookupData narrowFrom = null;
				LookupData narrowComparedTo = null;

				// get the smaller of the 2 lookup objects
				if (lookupDataToNarrowFrom.Count < origData.Count)
				{
					narrowFrom = lookupDataToNarrowFrom;
					narrowComparedTo = origData;
				}
				else
				{
					narrowFrom = origData;
					narrowComparedTo = lookupDataToNarrowFrom;
				}

				DataTable objData = narrowFrom.DSObjects.Tables["objects"];
				DataRow row = null;

				// The list type starts from the first row of the scanned list and is dropped to 0
				// on the first matching row of another type.
				if ((objData.Rows.Count > 0) && objData.Rows[0]["type"] is int)
				{
					this.objecttype = (int)objData.Rows[0]["type"];
				}

				for (int i = 0; i < objData.Rows.Count; i++)
				{
					row = objData.Rows[i];

					// if the id in the smaller set contains a matching id, 
					// update the data set
					if (narrowComparedTo.Contains((Guid)row["objectid"]))
					{
						// Only id, type and name are copied; subtype and inactive are left null in
						// the narrowed rows.
						object[] data = { row["objectid"], row["type"], row["name"] };
						this.DSObjects.Tables["objects"].Rows.Add(data);

						if ((objecttype > 0) && ((row["type"] is int) &&
							(objecttype != (int)row["type"])))
						{
							objecttype = 0;
						}
					}
				}

				ChangeId();
			}
		}

		/// <summary>
		/// Returns the object guid of the first object within the list or
		/// Guid.Empty if the lookup contains no objects.
		/// </summary>
		/// <returns></returns>
		public Guid GetFirstObjectId()
		{
			Guid objId = Guid.Empty;
			if (ValidObjectTable())
			{
				try
				{
					if (this.DSObjects.Tables["objects"].Rows.Count > 0)
					{
						objId = (Guid)this.DSObjects.Tables["objects"].Rows[0]["objectid"];
					}
				}
				catch { }
			}

			return objId;
		}

		/// <summary>
		/// Method that populates returns a <see cref="NameGuidType"/> from the lookupdata.
		/// </summary>
		/// <param name="mesaObjId">Guid object identifier that is utilized to obtain the desired <see cref="NameGuidType"/> output.</param>
		/// <returns>NameGuidType the object that has been extracted from the collection based upon the queried identifier.</returns>
		public NameGuidType Get(Guid mesaObjId)
		{
			NameGuidType nameType = null;
			if ((Count > 0) && (Guid.Empty != mesaObjId))
			{
				string name = string.Empty;
				int subType = 0;
				bool inactive = false;

				DataRow row = GetDataRow(mesaObjId);
				// The row must hold a Guid id and an int type; otherwise null is returned even
				// though the id matched.
				if ((null != row) && (row[0] is Guid) && (row[1] is int))
				{
					try
					{
						if (row[2] is string)
						{
							name = row[2].ToString();
						}

						if (row[3] is int)
						{
							subType = (int)row[3];
						}

						if (row[4] is bool)
						{
							inactive = MesaUtilsBase.ParseBoolean(row[4], false);
						}

						nameType = new NameGuidType(name, (Guid)row[0], (int)row[1], subType, inactive);
					}
					catch { }
				}
			}

			return nameType;
		}

		/// <summary>
		/// Method that defines the absolute first occurance of a specific object ( object type) within the <see cref="LookupData"/> within the limitation of the search
		/// </summary>
		/// <param name="mesaObjType">The absolute type of object (<see cref="int"/>) that will be used as a differentiator within the search for the <see cref="NameGuidType"/> within the <see cref="LookupData"/>.</param>
		/// <param name="nameType">The value (<see cref="NameGuidType"/>) that will contain the absolute first object with the same <see cref="ParentData.ObjectType"/> identifier as the spefified <see cref="LookupData"/> for the input object (<see cref="int"/>) within the <see cref="NameGuidType"/> output argument.</param>
		/// <returns>A boolean method response to indicate whether or not the Lookup was successful.</returns>
		public bool GetFirstOfType(int mesaObjType, ref NameGuidType nameType)
		{
			bool RetVal = false;

			if (ValidObjectTable() && (mesaObjType > 0))
			{
				try
				{
					DataTable objData = DSObjects.Tables["objects"];
					DataRow row = null;

					for (int i = 0; i < objData.Rows.Count; i++)
					{
						row = objData.Rows[i];
						// A non-int type cell throws and the catch returns false, ending the
						// search early.
						if (mesaObjType == (int)row[1])
						{
							GetNameGuidTypeFromRowIndex(i, ref nameType);
							RetVal = true;
							break;
						}
					}
				}
				catch { }
			}

			return RetVal;
		}
		#endregion Methods

		#region Misc Methods
		/// <summary>
		/// Retrieves a delimited guids.
		/// </summary>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <param name="delimiter">The delimiter.</param>
		/// <param name="guidTextRet">The guid text ret.</param>
		/// <returns></returns>
		public int GetDelimitedGuids(int startIndex, int length, string delimiter, ref string guidTextRet)
		{
			int guidCount = 0;
			if (ValidObjectTable())
			{
				try
				{
					DataTable objData = DSObjects.Tables["objects"];

					// Capacity is sized for length ids of 36 characters plus one delimiter
					// character each; for length 10 that is 370 characters.
					StringBuilder sb = new StringBuilder(37 * length);
					DataRow row = null;

					Guid objectId = Guid.Empty;
					// The loop stops at the row count or at startIndex + length, whichever comes
					// first, so a page past the end yields an empty string and zero; a negative
					// startIndex would throw on the row access and the catch returns zero.
					for (int i = startIndex; (i < objData.Rows.Count) && (i < (startIndex + length)); i++)
					{
						row = objData.Rows[i];
						if (row[0] is Guid)
						{
							objectId = (Guid)row[0];
							if (Guid.Empty != objectId)
							{
								if (sb.Length > 0)
								{
									sb.Append(delimiter);
								}

								sb.Append(objectId.ToString());
								guidCount++;
							}
						}
					}

					guidTextRet = sb.ToString();
				}
				catch
				{
					guidCount = 0;
				}
			}

			return guidCount;
		}

		/// <summary>
		/// Retrieves a delimited list of object Ids of the paginated range of related objects named "Showing" 
		/// based on a begin index and length value both out of the total counted related objects
		/// </summary>
		/// <param name="startIndex">0-based index of the first object to include in the string list (will return the "next" start index)</param>
		/// <param name="length">the length of objects to return for the specified page</param>
		/// <param name="delimiter">the delimiter to use when concatenating the string list</param>
		/// <param name="guidTextRet">the actual output string list that is expected</param>
		/// <returns>returns true if there are objects returned</returns>
		public bool GetDelimitedGuids(ref int startIndex, int length, string delimiter, ref string guidTextRet)
		{
			bool found = false;
			if (ValidObjectTable())
			{
				try
				{
					DataTable objData = DSObjects.Tables["objects"];

					StringBuilder sb = new StringBuilder(37 * length);
					DataRow row = null;

					Guid objectId = Guid.Empty;
					int i = 0;
					// After the loop, i is the first index not yet read, which becomes the next
					// page start; for 25 rows, startIndex 20 and length 10, ids 20 to 24 are
					// returned and startIndex becomes 25.
					for (i = startIndex; (i < objData.Rows.Count) && (i < (startIndex + length)); i++)
					{
						row = objData.Rows[i];
						if (row[0] is Guid)
						{
							objectId = (Guid)row[0];
							if (Guid.Empty != objectId)
							{
								if (sb.Length > 0)
								{
									sb.Append(delimiter);
								}

								sb.Append(objectId.ToString());
							}
						}
					}

					guidTextRet = sb.ToString();
					startIndex = i;
					found = (guidTextRet.Length > 0);
				}
				catch
				{
					found = false;
				}
			}

			return found;
		}

		///<summary>
		///Removes duplicate objects in the LookupData object
		///</summary>
		public int RemoveDuplicates()
		{
			Guid objectId = Guid.Empty;
			Hashtable objectIds = new Hashtable(this.Count);
			int origCount = Count;

			//	remove entries in reverse order so iterator does not jump list
			for (int i = this.Count - 1; i >= 0; i--)
			{
				if (GuidAtPosition(i, ref objectId))
				{
					if (objectIds.ContainsKey(objectId))
					{
						RemoveAt(i);
					}
					else
					{
						objectIds.Add(objectId, null);
					}
				}
			}

			// The return value is the number of rows removed; with 6 rows holding 4 distinct ids
			// it returns 2.
			return origCount - Count;
		}

		/// <summary>
		/// Appends data from another view.
		/// This is used for pagination when the page ranges are space with exceptional non-contiguous boundaries
		/// </summary>
		/// <param name="dataView"></param>
		/// <param name="clearFirst"></param>
		public void AppendData(DataView dataView, bool clearFirst)
		{
			if (clearFirst)
			{
				this.Clear();
			}

			// The view must name its first five columns exactly like this table; otherwise nothing
			// is added.
			if (ValidObjectTable() &&
				(dataView != null) && (dataView.Count > 0) &&
				(dataView.Table.Columns.Count > 4) &&
				dataView.Table.Columns[0].ColumnName == "objectid" &&
				dataView.Table.Columns[1].ColumnName == "type" &&
				dataView.Table.Columns[2].ColumnName == "name" &&
				(dataView.Table.Columns[3].ColumnName == "subtype") &&
				(dataView.Table.Columns[4].ColumnName == "inactive"))
			{
				// One item is reused for every row, so Clear must reset it before each row's
				// values are read.
				NameGuidType item = new NameGuidType();

				for (int i = 0; i < dataView.Count; i++)
				{
					if (
						(dataView[i].Row[0] is Guid) &&
						(dataView[i].Row[1] is int))
					{
						item.Clear();
						item.GuidId = (Guid)dataView[i].Row[0];
						item.Type = (int)dataView[i].Row[1];

						if (dataView[i].Row[2] is string)
						{
							item.Name = dataView[i].Row[2].ToString();
						}

						if (dataView[i].Row[3] is int)
						{
							item.SubType = (int)dataView[i].Row[3];
						}

						if (dataView[i].Row[4] is bool)
						{
							item.Inactive = (bool)dataView[i].Row[4];
						}

						// Each row goes through Add, so the list type follows the same single-type
						// rule.
						this.Add(item);
					}
				}

				ChangeId();
			}
		}
		#endregion // Misc Methods

		#region Object informational methods

		/// <summary>
		/// Removes entries from the beginning of the list to truncate the list to a 
		/// range provided.  Note, this method will not impact entried where the indices 
		/// provided are each greater than -1 and greater than 0.
		/// </summary>
		/// <param name="limit">The limit of the entries to allow in the lookup</param>
		public void VerifyCountLimit(int limit)
		{
			// A limit of 0 or less, or int.MaxValue, leaves the list untouched; otherwise the
			// oldest rows at the front are removed until Count equals the limit.
			if ((limit > 0) && (limit < int.MaxValue))
			{
				while (this.Count > limit)
				{
					this.RemoveAt(0);
				}
			}
		} // VerifyCountLimit

		/// <summary>
		/// Updates an object in the list
		/// </summary>
		/// <param name="nameTypeChange">Object to be updated</param>
		public void Update(NameGuidTypeChange nameTypeChange)
		{
			this.Update(nameTypeChange, false);
		}

		/// <summary>
		/// Updates an object in the list
		/// </summary>
		/// <param name="nameTypeChange">Object to be updated</param>
		/// <param name="acceptChanges">Toggle to determine if the changes should be accepted.</param>
		public void Update(NameGuidTypeChange nameTypeChange, bool acceptChanges)
		{
			if ((null != nameTypeChange) && (null != nameTypeChange.NameType))
			{
				if (nameTypeChange.HasChanged(NameGuidTypeChanges.STATUS_CHANGED))
				{
					Update(nameTypeChange.NameType.GuidId, nameTypeChange.NameType.Inactive, ObjectListColumnsSlim.Inactive, acceptChanges);
				}

				if (nameTypeChange.HasChanged(NameGuidTypeChanges.NAME_CHANGED))
				{
					Update(nameTypeChange.NameType.GuidId, nameTypeChange.NameType.Name, ObjectListColumnsSlim.NameVal, acceptChanges);
				}

				if (nameTypeChange.HasChanged(NameGuidTypeChanges.SUBTYPE_CHANGED))
				{
					Update(nameTypeChange.NameType.GuidId, nameTypeChange.NameType.SubType, ObjectListColumnsSlim.SubType, acceptChanges);
				}

				if (nameTypeChange.HasChanged(NameGuidTypeChanges.TYPE_CHANGED))
				{
					Update(nameTypeChange.NameType.GuidId, nameTypeChange.NameType.Type, ObjectListColumnsSlim.Type, acceptChanges);
				}
			}
		} // Update

		/// <summary>
		/// Updates an object in the list
		/// </summary>
		/// <param name="objectId">The object Id whose values should be updated.</param>
		/// <param name="val">The value that should be updated.</param>
		/// <param name="column">The column index that that them value correlates with.</param>
		/// <param name="acceptChanges">Toggle to determine if the changes should be accepted.</param>
		private void Update(Guid objectId, object val, ObjectListColumnsSlim column, bool acceptChanges)
		{
			if (Guid.Empty != objectId)
			{
				DataRow[] rows = GetAllDataRows(objectId);
				int colInt = (int)column;

				// if we found a row, and the type aligns with the passed type
				if ((rows != null) && (rows.Length > 0) && (rows[0].ItemArray.Length > colInt) &&
					(rows[0].Table.Columns[colInt].DataType == val.GetType()))
				{
					// Every row carrying the id is changed, not just the first.
					foreach (DataRow row in rows)
					{
						row[colInt] = val;
					}

					if (acceptChanges)
					{
						// AcceptChanges commits all pending changes on the whole table, not only
						// the rows changed here.
						this.DSObjects.Tables["objects"].AcceptChanges();
					}
				}
			}
		} // Update

		/// <summary>
		/// Updates the object name in the object list
		/// </summary>
		/// <param name="nameType">The particular object whose name needs to be updated, carrying its new name</param>
		/// <param name="acceptChanges">Toggle to determine if the changes should be accepted.</param>
		public void Rename(NameGuidType nameType, bool acceptChanges)
		{
			Update(nameType.GuidId, nameType.Name, ObjectListColumnsSlim.NameVal, acceptChanges);
		}

		/// <summary>
		/// Updates the object active status
		/// </summary>
		/// <param name="nameType">The particular object whose active status needs to be updated</param>
		public void SetActiveStatus(NameGuidType nameType)
		{
			Update(nameType.GuidId, nameType.Inactive, ObjectListColumnsSlim.Inactive, false);
		}

		/// <summary>
		/// Updates the object sub-type
		/// </summary>
		/// <param name="nameType">The particular object whose sub-type needs to be updated</param>
		public void SetSubType(NameGuidType nameType)
		{
			Update(nameType.GuidId, nameType.SubType, ObjectListColumnsSlim.SubType, false);
		}
		#endregion

		#region Begin Load and Save Settings XML
		/// <summary>
		/// Method to serialize all of the <see cref="LookupData"/> object to a string
		/// </summary>
		/// <param name="saveXml">Serialized string representing all of the <seealso cref="LookupData"/> object</param>
		public void GetSettingsToSave(ref string saveXml)
		{
			try
			{
				saveXml = this.DSObjects.GetXml();
			}
			catch {	}
		}

		/// <summary>
		/// To take a serialized xml representation of a <see cref="LookupData"/> object and populate out class members.
		/// </summary>
		/// <param name="previousXml">Serialized string representing all of the <seealso cref="LookupData"/> object</param>
		public void LoadFromSavedSettings(string previousXml)
		{
			try
			{
				this.Clear();
				// Clear runs before the length check, so an empty string leaves an empty table
				// with its five columns.
				if (previousXml.Length > 0)
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTD processing is prohibited and no resolver is set, so the saved XML cannot
					// pull in external entities or documents.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(new StringReader(previousXml), settings))
					{
						// ReadXml merges into the cleared dataset; on any failure the cleared
						// state stays and the error is swallowed.
						this.DSObjects.ReadXml(reader);
					}
				}
			}
			catch {	}
		}
		#endregion

		///<summary>
		///Gets a clone object of the current lookup data object
		/// </summary>
		public LookupData Clone()
		{
			LookupData lookupData = new LookupData();
			lookupData.CopyFrom(this);
			return lookupData;
		}

		/// <summary>
		/// Loads and returns the type of the object from the current datasource.  
		/// If the data source has definite "uniform" objects, the object type is that of the uniform object.
		/// Otherwise objecttype is set to Zero.
		/// </summary>
		/// <returns>The objecttype of the object.</returns>
		public int RefreshObjectType()
		{
			objecttype = 0;
			// The list type is set only when every row shares the first row's positive type; one
			// row of another type leaves it at 0.
			if (this.Count > 0)
			{
				int resultantObjectType = MesaUtilsBase.ParseInteger(DSObjects.Tables[0].Rows[0]["type"], 0);
				if (resultantObjectType > 0)
				{
					if (this.Count == 1)
					{
						objecttype = resultantObjectType;
					}
					else
					{
						// The type is quoted in the filter, so DataTable.Select converts the text
						// to compare with the int column.
						string filter = String.Format("type = '{0}'", resultantObjectType);
						DataRow[] matches = DSObjects.Tables[0].Select(filter);
						if ((null != matches) && (matches.Length == this.Count))
						{
							objecttype = resultantObjectType;
						}
					}
				}
			}
			return objecttype;
		}

		/// <summary>
		/// Replaces a single NameGuidType object with a different object after removing 
		/// matches for all objects to be replaced that are found in the lookup data
		/// </summary>
		/// <param name="nameType"></param>
		/// <param name="objectsToReplace"></param>
		public void Replace(NameGuidType nameType, params Guid[] objectsToReplace)
		{
			if ((null != nameType) && (nameType.GuidId != Guid.Empty) &&
				(null != objectsToReplace) && (objectsToReplace.Length > 0))
			{
				bool itemWasReplaced = false;
				bool mustAddNewObject = true;
				Guid objectGuid = Guid.Empty;
				for (int i = 0; i < objectsToReplace.Length; i++)
				{
					objectGuid = objectsToReplace[i];
					if (nameType.GuidId == objectGuid)
					{
						// if the new object is also being removed, 
						// there is no need to add a guid that will be removed in the some list
						mustAddNewObject = false;
					}
					// Every listed id is removed, including any copies, before the new item is
					// added.
					if (this.Remove(objectGuid))
					{
						itemWasReplaced = true;
					}
				}

				// If none of the listed ids were present, the list is left unchanged and nameType
				// is not added.
				if (itemWasReplaced)
				{
					// if the Guid to replace with is not already in the list, 
					// remove it first before adding (it may not be there)
					if (mustAddNewObject)
					{
						// Removing the new id first prevents it from appearing twice; the new item
						// always goes to the end of the list.
						this.Remove(nameType.GuidId);
					}
					// Added after the removals, so Add updates the list type against the rows that
					// remain.
					this.Add(nameType);
				}
			}
		} // Replace

		/// <summary>
		/// Creates a list of GUID representations of Dataview objects
		/// </summary>
		/// <returns>returns a GUID list filled with retrieved dataview objects</returns>
		public List<Guid> ToGuidList()
		{
			List<Guid> objList = new List<Guid>(this.Count);

			NameGuidType item = null;
			// Rows whose cells fail to read come back null and are skipped, so the list can be
			// shorter than Count.
			for (int i = 0; i < Count; i++)
			{
				item = this[i];
				if (null != item)
				{
					objList.Add(item.GuidId);
				}
			}

			return objList;
		} // ToGuidList
	}
}
