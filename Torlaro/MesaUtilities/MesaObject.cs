using System;
using System.Xml.Serialization;
using System.Data;
namespace MesaUtilities
{
	/// <summary>
	/// Objects in this class represent a Mesa Object on the local side.  There is usually a 
	/// corresponding Mesa Object on the remote side.
	/// </summary>
	[Serializable()]
	public class MesaObject
	{
		/// <summary>
		/// Public so callers can reach the tables directly. Whenever it is replaced,
		/// VerifyPropertiesTable must run again so tblProps points at the new "properties" table;
		/// otherwise property reads and writes go to the old one.
		/// </summary>
		public DataSet DSMesaObject = null;
		/// <summary>
		/// Null until VerifyPropertiesTable succeeds. While it is null, every property getter
		/// returns its default and every setter does nothing.
		/// </summary>
		private DataTable tblProps = null;  //object properties will go here

		/// <summary>
		/// These are cached copies of row values. A cache holding its empty value (empty name,
		/// Guid.Empty, 0 or less) is treated as unset, and the getter reads the row again.
		/// </summary>
		private string mesaObjName = string.Empty;
		private int objectType = 0;
		private int subType = 0;
		private int oldSubType = 0;

		public AccessLevel OldAccess = AccessLevel.Locked;
		public Guid OldOwnerId = Guid.Empty;
		/// <summary>
		/// Returns the type of object we're dealing with 
		/// </summary>
		public int ObjectType
		{
			get
			{
				// Zero or negative counts as not cached, so a type of 0 is looked up in the row on
				// every read.
				if( objectType < 1 )
				{
					object valObj = this.GetPropertyColumn( "type" );
					// An unset column holds DBNull, which fails this test and leaves the cached
					// value at 0.
					if(valObj is int)
						objectType = (int) valObj;
				}
				return objectType;
			}
			set
			{					
				// The row is written first, then the cache. SetPropertyColumn does nothing when
				// tblProps has no row, so in that case only the cache changes.
				this.SetPropertyColumn( "type", value );
				objectType = value;
			}
		}
		/// <summary>
		/// Returns the subtype for this object.  
		/// </summary>
		public int SubType
		{
			get
			{
				if( subType < 1 )
				{
					object valObj = this.GetPropertyColumn( "subtype" );
					if(valObj is int)
						subType = (int) valObj;
				}
				return subType;
			}
			set
			{					
				this.SetPropertyColumn( "subtype", value );
				subType = value;
			}
		}

		private bool oldInactive = false;

		/// <summary>
		/// Returns whether the object is inactive
		/// </summary>
		public bool Inactive
		{
			get
			{					
				// false is passed as the fallback used when the column is unset.
				return MesaUtilsBase.ParseBoolean( this.GetPropertyColumn( "inactive" ), false ); 
			}
			set
			{
				this.SetPropertyColumn( "inactive", value );
			}
		}

		/// <summary>
		/// Returns when the object was created 
		/// </summary>
		public DateTime Created
		{
			get
			{					
				DateTime createdTime = DateTime.MinValue;
				object createdTimeObj = this.GetPropertyColumn( "created" );
				// The "is" test maps DBNull, and a missing table or row, to DateTime.MinValue.
				if( createdTimeObj is DateTime )
				{
					createdTime = Convert.ToDateTime( createdTimeObj );
				}
				return  createdTime; 
			}
			set
			{
				this.SetPropertyColumn( "created", value );
			}
		}
		/// <summary>
		/// Returns when the object was last modified.
		/// </summary>
		public DateTime Modified
		{
			get
			{					
				DateTime modifiedTime = DateTime.MinValue;
				object modifiedTimeObj = this.GetPropertyColumn( "modified" );
				if( modifiedTimeObj is DateTime )  
				{
					modifiedTime = Convert.ToDateTime( modifiedTimeObj );
				}
				return  modifiedTime; 
			}
			set
			{
				this.SetPropertyColumn( "modified", value );
			}
		}
		/// <summary>
		/// Returns the current id for the owner of the object.
		/// </summary>
		public Guid OwnerId
		{
			get
			{
				Guid ownerId = Guid.Empty;
				// The column is created as "ownerid". Column lookups ignore case when only one
				// column matches, so "OwnerId" resolves to it.
				object ownerIdObj = this.GetPropertyColumn( "OwnerId" );
				if( ownerIdObj is Guid )  
				{
					ownerId = (Guid) ownerIdObj;
				}
				return  ownerId;
			}
			set
			{
				this.SetPropertyColumn( "OwnerId", value );
			}
		}
		/// <summary>
		/// Returns the Creator id for the object.
		/// </summary>
		public Guid CreatorId
		{
			get
			{
				return MesaUtilsBase.ParseGuid( this.GetPropertyColumn( "CreatorId" ) );
			}
		}
		/// <summary>
		/// Returns the name of the current Owner of the object.
		/// </summary>
		public string OwnerName
		{
			get
			{
				string ownerName = string.Empty;
				object ownerNameObj = this.GetPropertyColumn( "OwnerName" );
				if( ownerNameObj is string )  
				{
					ownerName = ownerNameObj.ToString();
				}
				return  ownerName; 
			}
			set
			{
				this.SetPropertyColumn( "OwnerName", value );
			}
		}
		/// <summary>
		/// Returns the current access level for the object.  Private, Shared, or Locked.
		/// </summary>
		public AccessLevel Access
		{
			get
			{
				AccessLevel accessValue = AccessLevel.Locked;
				object accessObj = this.GetPropertyColumn( "access" );
				// Access is stored as an int in the row. An unset column reads back as Locked.
				if( accessObj is int )  
				{
					accessValue = (AccessLevel) (int) accessObj;
				}
				return accessValue; 
			}
			set
			{
				// The cast keeps the row value an int, so the getter's "is int" test matches.
				this.SetPropertyColumn( "access", (int) value );
			}
		}

		private string oldName = string.Empty;
		/// <summary>
		/// To be used to temporarily hold the prior name in case the name is changed.
		/// </summary>
		public string OldName
		{
			get{ return oldName; }
			set{ oldName = value; }
		}
		/// <summary>
		/// To be used to temporarily hold the prior subtype in case a change is being made.. 
		/// Getting the oldSubType will give the subtype when the MesaObject is first retrieved
		/// or before setting the SubType property.
		/// </summary>
		public int OldSubType
		{
			get{ return oldSubType; }
			set{ oldSubType = value; }
		}
		/// <summary>
		/// To be used to temporarily hold the prior inactive setting in case a change is being made.. 
		/// Getting the oldInactive will give the active/inactive state of theobject when the MesaObject is first retrieved
		/// or before setting the Inactive property.
		/// </summary>
		public bool OldInactive
		{
			get{ return oldInactive; }
			set{ oldInactive = value; }
		}

		/// <summary>
		/// Returns the priority for the object.  Can be low, medium or high..
		/// </summary>
		public MesaObjectPriority Priority
		{
			get
			{
				MesaObjectPriority priority = MesaObjectPriority.Low;
				object priorityObj = this.GetPropertyColumn( "priority" );
				if( priorityObj is int )  
				{
					priority = (MesaObjectPriority) (int) priorityObj;
				}
				return priority; 
			}
			set
			{
				this.SetPropertyColumn( "priority", (int) value );
			}
		}
		/// <summary>
		/// To be used to temporarily hold the prior priority in case a change is being made.. 
		/// Getting the oldPriority will give the prority when the MesaObject is first retrieved
		/// or before setting the Priority property.
		/// </summary>
		public MesaObjectPriority OldPriority
		{
			get{ return oldPriority; }
			set{ oldPriority = value; }
		}

		private MesaObjectPriority oldPriority;

		private Guid objectId = Guid.Empty;
		/// <summary>
		/// Returns the ObjectId for the object.
		/// </summary>
		public Guid ObjectId
		{
			get
			{
				// Guid.Empty means not cached, so an object whose id is empty reads the row every
				// time.
				if( Guid.Empty == objectId )
				{
					object valObj = this.GetPropertyColumn( "objectid" );
					if(valObj is Guid)
						objectId = (Guid) valObj;
				}
				return objectId;
			}
			set
			{					
				this.SetPropertyColumn( "objectid", value );
				objectId = value;
			}
		}

		public DateTime NewCreateDate = DateTime.MinValue;
		public DateTime NewModifiedDate = DateTime.MinValue;
		public int NewSubType = -1;
		/// <summary>
		/// Returns the current object name.
		/// </summary>
		public string Name
		{
			get
			{
				// An empty name is never cached, so an unnamed object goes to the row on each
				// read.
				if( mesaObjName.Length == 0 )
				{
					object valObj = this.GetPropertyColumn( "name" );
					if( valObj is string )
						mesaObjName = valObj.ToString();
				}
				return mesaObjName;
			}
			set
			{
				// A null value throws here. Longer names are cut to 255 characters; for example, a
				// 300-character name is stored as its first 255.
				if( value.Length > 255 )
					value = value.Substring( 0, 255);
				this.SetPropertyColumn( "name", value );
				mesaObjName = value;
			}
		}

		/// <summary>
		/// The Id property returns the ObjectId, both are correct and can be used interchangeably.
		/// </summary>
		public Guid Id
		{
			get
			{
				return ObjectId;
			}
		}

		/// <summary>
		/// Returns whether the name has been changed or not.
		/// </summary>
		public bool NameChanged
		{
			get
			{
				bool nameIsChanged = false;
				object nameIsChangedObj = this.GetPropertyColumn( "NameChanged" );
				if( nameIsChangedObj is bool )  
				{
					nameIsChanged = Convert.ToBoolean( nameIsChangedObj );
				}
				return  nameIsChanged; 
			}
			set
			{
				this.SetPropertyColumn( "NameChanged", value );
			}
		}

		/// <summary>
		/// Extra parameter for use by users to store maintenance audit fields
		/// </summary>
		public object MaintenanceParm1
		{
			get
			{
				return this.GetPropertyColumn( "MaintenanceParm1" );
			}
			set
			{					
				this.SetPropertyColumn("MaintenanceParm1", value );
			}
		}
		/// <summary>
		/// Extra parameter for use by users to store maintenance audit fields
		/// </summary>
		public object MaintenanceParm2
		{
			get
			{
				return this.GetPropertyColumn( "MaintenanceParm2" );
			}
			set
			{					
				this.SetPropertyColumn("MaintenanceParm2", value );
			}
		}
		/// <summary>
		/// Extra parameter for use by users to store maintenance audit fields
		/// </summary>
		public object MaintenanceParm3
		{
			get
			{
				return this.GetPropertyColumn( "MaintenanceParm3" );
			}
			set
			{					
				this.SetPropertyColumn("MaintenanceParm3", value );
			}
		}

		/// <summary>
		/// Returns the object properties column of the given name.
		/// </summary>
		/// <param name="columnName">The name of the column to return the data for.</param>
		/// <returns>The property loaded in the given column, or null if not found.</returns>
		private object GetPropertyColumn( string columnName )
		{
			// Returns null when the table, row or column is missing. Returns DBNull.Value when the
			// column exists but was never set, so callers type-test rather than compare to null.
			object returnVal = null;
			if( columnName.Length > 0 )
			{
				if( tblProps != null )
				{
					if( tblProps.Rows.Count > 0 )
					{
						if( tblProps.Columns.Contains( columnName ) )
						{
							returnVal = tblProps.Rows[0][ columnName ];
						}
					}
				}
			}
			return returnVal;
		}

		/// <summary>
		/// Sets the property for the given column.  Only sets the table value if it
		/// differs from the table value.
		/// </summary>
		/// <param name="columnName">Name of the column to set the data for.</param>
		/// <param name="propertyValue">The new value for the column.</param>
		private void SetPropertyColumn( string columnName, object propertyValue )
		{
			if( columnName.Length > 0 )
			{
				if( tblProps != null )
				{
					if( tblProps.Rows.Count > 0 )
					{
						// There is no Contains check, so an unknown column name makes the indexer
						// throw. Writing only on a real difference keeps an unchanged row in
						// Unchanged state, so HasChanges and GetChanges don't report it.
						if( !tblProps.Rows[0][ columnName ].Equals( propertyValue ) )
						{
							tblProps.Rows[ 0 ][ columnName ] = propertyValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Public parameterless constructor for the object (required for serialization).
		/// Sets up the empty DataSet.
		/// </summary>
		public MesaObject()
		{
			// This DataSet has no "properties" table, so tblProps stays null and the property
			// setters have no effect until VerifyPropertiesTable is called.
			DSMesaObject = new DataSet( "MesaObject" );
			SetClassMembersFromDataSet();
		}

		/// <summary>
		/// Constructor for a populated MesaObject.  Sets up the MesaObject with the properties
		/// of MesaObject, including the name and guid and populates the necessary dataset
		/// to correspond to that object.
		/// </summary>
		/// <param name="dsPopulatedMesaObj">DataSet that represents this MesaObject.</param>
		public MesaObject( DataSet dsPopulatedMesaObj )
		{
			if( DSMesaObject != null )
				DSMesaObject.Tables.Clear();
			// Works on a copy, so later edits don't touch the caller's DataSet.
			DSMesaObject = dsPopulatedMesaObj.Copy();
			// Must come before SetClassMembersFromDataSet so tblProps points at the copied table
			// when the fields are read.
			VerifyPropertiesTable();
			SetClassMembersFromDataSet();
			// Any column or row that VerifyPropertiesTable had to add, and any pending changes in
			// the passed DataSet, become the baseline here. GetChanges later returns only edits
			// made after construction.
			DSMesaObject.AcceptChanges();
		}
		
		/// <summary>
		/// Constructor to create a new MesaObject with the name and guid, populates the necessary 
		/// dataset, leaving these items empty.
		/// </summary>
		/// <param name="objName">Name of the new object to create.</param>
		/// <param name="mesaObjId">ObjectId of the object to create.</param>
		/// <param name="mesaObjType">Object type of object to create.</param>
		/// <param name="subType">SubType of the object to create.</param>
		/// <param name="inactive">Specifies whether the object is inactive or not.</param>
		/// <param name="initItemsTables">Specifies whether the items and itemsbulk table should be initialized.</param>
		public MesaObject( Guid mesaObjId, string objName, int mesaObjType, int subType, bool inactive, 
			bool initItemsTables )
		{
			Init( mesaObjId, objName, mesaObjType, subType, inactive, initItemsTables );
			SetClassMembersFromDataSet();
		}
		/// <summary>
		/// Constructor to create a new MesaObject with the name and guid, populates the necessary 
		/// dataset, leaving these items empty.  Sets the Inactive property to false.
		/// </summary>
		/// <param name="objName">Name of the new object to create.</param>
		/// <param name="mesaObjId">ObjectId of the object to create.</param>
		/// <param name="mesaObjType">Object type of object to create.</param>
		/// <param name="subType">SubType of the object to create.</param>
		/// <param name="initItemsTables">Specifies whether the items and itemsbulk table should be initialized.</param>
		public MesaObject( Guid mesaObjId, string objName, int mesaObjType, int subType, bool initItemsTables )
		{
			Init( mesaObjId, objName, mesaObjType, subType, false, initItemsTables );
			SetClassMembersFromDataSet();
		}
		/// <summary>
		/// Constructor to create a new MesaObject with the name and guid, populates the necessary 
		/// dataset, leaving these items empty.  Sets the Inactive property to false and initializes
		/// the itemsTable and itemsbulk table.
		/// </summary>
		/// <param name="objName">Name of the new object to create.</param>
		/// <param name="mesaObjId">ObjectId of the object to create.</param>
		/// <param name="mesaObjType">Object type of object to create.</param>
		/// <param name="subType">SubType of the object to create.</param>
		public MesaObject( Guid mesaObjId, string objName, int mesaObjType, int subType )
		{
			Init( mesaObjId, objName, mesaObjType, subType, false, true );
			SetClassMembersFromDataSet();
		}
		/// <summary>
		/// Makes a copy of this MesaObject
		/// </summary>
		/// <returns>The new copy of the MesaObject</returns>
		public MesaObject Copy()
		{
			// The constructor copies the DataSet again and accepts all its changes, so changes
			// pending on this object are not pending on the copy.
			MesaObject mesaObj = new MesaObject( DSMesaObject.Copy() );
			mesaObj.ObjectId = objectId;
            mesaObj.Name = Name;
            mesaObj.ObjectType = ObjectType;
            mesaObj.SubType = SubType;
            mesaObj.Inactive = Inactive;
            return mesaObj;
        }

		/// <summary>
		/// Makes this MesaObject a copy of the MesaObject passed in.
		/// </summary>
		/// <param name="mesaObjSrc">The source object for this copy.</param>
		public void Copy( MesaObject mesaObjSrc )
		{
			if( mesaObjSrc != null )
			{
				// DataSet.Copy carries the rows (items, itemsbulk and the properties row) with them.
				DSMesaObject = mesaObjSrc.DSMesaObject.Copy();
				// Points tblProps at the copied table first, so the setters below write its row.
				VerifyPropertiesTable();
				this.objectId = mesaObjSrc.ObjectId;
				Name = mesaObjSrc.Name;
				objectType = mesaObjSrc.ObjectType;
				SubType = mesaObjSrc.SubType;
				Inactive = mesaObjSrc.Inactive;
				SetClassMembersFromDataSet();
				// Only this copy's snapshot is reset; the source keeps its pending changes.
				SetOldValues();
				DSMesaObject.AcceptChanges();
			}
		}
		/// <summary>
		/// Initializes the basic properties of the MesaObject.
		/// </summary>
		/// <param name="mesaObjId">ObjectId of the object to create.</param>
		/// <param name="objName">Name of the new object to create.</param>
		/// <param name="mesaObjType">Object type of object to create.</param>
		/// <param name="subType">SubType of the object to create.</param>
		/// <param name="inactive">Specifies whether the object is inactive or not.</param>
		/// <param name="initializeItemsTables">Specifies whether the items and itemsbulk table should be initialized.</param>
		public void  Init( Guid mesaObjId, string objName, int mesaObjType, 
			int subType, bool inactive, bool initializeItemsTables )
		{
			// Must run first: it replaces the DataSet and makes tblProps valid, so the setters
			// below have a row to write.
			InitTables( initializeItemsTables );
			// Id and type go to the cached fields only; their columns in the properties row stay
			// unset.
			this.objectId = mesaObjId;
			Name = objName;
			objectType = mesaObjType;
			SubType = subType;
			Inactive = inactive;
			// Makes the initial values the baseline, so a new object has no pending DataSet
			// changes.
			DSMesaObject.AcceptChanges();
		}

		/// <summary>
		/// Sets the old values for any member variables that may be altered by the user.  Just in
		/// case the value needs to be referenced in the future.  Not to be confused with the
		/// XmlDiffContents which is the old values of changed data items and not important class
		/// members.
		/// </summary>
		public void SetOldValues()
		{
			// This is the snapshot that HasChanges and GetNewUpdateResults compare against.
			// NewSubType is not reset here, so it keeps HasChanges true while it is 0 or more.
			oldSubType = SubType;
			oldPriority = Priority;
			oldInactive = Inactive;
			oldName = Name;
			OldAccess = Access;
			OldOwnerId = OwnerId;
			securityTable = null;
			NewModifiedDate = DateTime.MinValue;
			NewCreateDate = DateTime.MinValue;
		}

		/// <summary>
		/// Clears the contents of the MesaObject.  Clears the copy of the origianl XmlDiffContents
		/// and the MesaObject dataset.
		/// </summary>
		public void Clear()
		{
			//Clear Member variables
			Name = string.Empty;
			// Setting through the properties keeps row and cache in step. These row writes are
			// then removed along with every row by DSMesaObject.Clear below.
			ObjectId = Guid.Empty;
			ObjectType = 0;
			SubType = 0;
			Access = AccessLevel.Locked;
			Priority =  MesaObjectPriority.Low;
			OldSubType = 0;
			OldPriority = MesaObjectPriority.Low;
			OldInactive = false;
			OldName = string.Empty;
			OldAccess = AccessLevel.Locked;
			OldOwnerId = Guid.Empty;
			securityTable = null;

			// Clear removes all rows, including the properties row. Afterwards setters do nothing
			// and getters return defaults until VerifyPropertiesTable adds a row. Inactive and the
			// New fields are not reset here.
			if( DSMesaObject != null )
				DSMesaObject.Clear();

			DSMesaObject.AcceptChanges();
		}

		/// <summary>
		/// Uses the data from the DataSet to populate the update date and time.
		/// The SubType will be 0 if there's no valid value in the DataSet.
		/// </summary>
		private void SetClassMembersFromDataSet()
		{
			SetClassMembersFromDataSet( true );
		}
		/// <summary>
		/// Uses the data from the DataSet to populate the update date and time.
		/// The SubType will be 0 if there's no valid value in the DataSet.
		/// </summary>
		/// <param name="updateOldValues">If true, the old values will be updated to the
		/// same values as the new ones.</param>
		private void SetClassMembersFromDataSet( bool updateOldValues )
		{
			//Initialize the member variables that we want to set from the Mesa object data set.
			object mesaObjData = null;

			// Each cache is overwritten only when the column holds a value of the expected type;
			// DBNull leaves the current field value.
			mesaObjData = this.GetPropertyColumn( "type" );
			if( mesaObjData is int )
				objectType = (int) mesaObjData;

			mesaObjData = this.GetPropertyColumn( "subtype" );
			if( mesaObjData is int )
				subType = (int) mesaObjData;

			mesaObjData = this.GetPropertyColumn( "objectid" );
			if( mesaObjData is Guid )
				this.objectId = (Guid) mesaObjData;

			mesaObjData = this.GetPropertyColumn( "name" );
			if( mesaObjData is string )
				mesaObjName = mesaObjData.ToString();

			// Callers pass false to keep the snapshot, which GetNewUpdateResults needs to diff
			// against.
			if( updateOldValues )
			{
			//set the values for the "OldXX" variables that are used to hold the previous values
			//prior to changing them that are used to check for updates
				this.SetOldValues();
			}

		}

		/// <summary>
		/// Returns the mesa object's name.
		/// </summary>
		/// <returns>The name of the mesa object.</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Returns the count of the items found in the items and itemsbulk tables.
		/// </summary>
		public int ItemCount
		{
			get
			{
				int rowCount = 0;
				// Rows.Count includes rows marked Deleted until AcceptChanges, so removed items
				// are still counted until then.
				if( DSMesaObject.Tables.Contains( "items" ) )
					rowCount = DSMesaObject.Tables[ "items" ].Rows.Count;
				if( DSMesaObject.Tables.Contains( "itemsbulk" ) )
					rowCount += DSMesaObject.Tables[ "itemsbulk" ].Rows.Count;
				return rowCount;
			}
		}

		/// <summary>
		/// Returns the count of the items found in the items and itemsbulk tables, excluding the
		/// name field.
		/// </summary>
		public int ItemCountNonName
		{
			get
			{
				int rowCount = 0;
				if( DSMesaObject != null )
				{
					if( DSMesaObject.Tables.Count > 0 )
					{
						if( DSMesaObject.Tables.Contains( "items" ) )
						{
							rowCount = DSMesaObject.Tables[ "items" ].Rows.Count;
							// 1026 is left out only when it is the sole row; with other rows
							// present it is counted. Rows[0][0] is the "type" column by position.
							if( rowCount == 1 )
							{
								if( DSMesaObject.Tables[ "items" ].Rows[0][0] is int )
								{
									if( 1026 == (int) DSMesaObject.Tables[ "items" ].Rows[0][0] )
									{
										//the only item is the name, so return 0
										rowCount = 0;
									}
								}
							}
						}
						if( DSMesaObject.Tables.Contains( "itemsbulk" ) )
							rowCount += DSMesaObject.Tables[ "itemsbulk" ].Rows.Count;
					}
				}
				return rowCount;
			}
		}


		/// <summary>
		/// Initializes the MesaObject tables.
		/// </summary>
		public void InitTables( bool initializeItemsTables )
		{
			// Replaces the whole DataSet, discarding any rows it held. SetAllItemsToSave relies on
			// the table order here (properties, items, itemsbulk) through Tables[1] and Tables[2].
			DSMesaObject = new DataSet( "MesaObject" );
			VerifyPropertiesTable();
			if( initializeItemsTables )
			{
				DataTable tbl = DSMesaObject.Tables.Add( "items" );
				if( tbl != null )
				{
					// Column positions matter: GetDataRowVal reads "val" as index 1.
					tbl.Columns.Add( "type", typeof(int) );
					tbl.Columns.Add( "val", typeof(Object) );
				}
				
				DataTable serverValuesTable = DSMesaObject.Tables.Add( "itemsbulk" );
				if( serverValuesTable != null )
				{
					// Column positions matter: GetDataRowBulkValText reads "valtext" as index 2.
					serverValuesTable.Columns.Add( "type", typeof(int) );
					serverValuesTable.Columns.Add( "valimage", typeof(Byte[]) );
					serverValuesTable.Columns.Add( "valtext", typeof(string) );
				}
			}
			DSMesaObject.AcceptChanges();
		}

		/// <summary>
		/// Makes sure the MesaObject tables are defined.
		/// </summary>
		public void VerifyTables()
		{
			// A null DataSet is rebuilt in full, including both item tables.
			if( DSMesaObject == null )
            {
				InitTables( true );
				return;
            }

			// Adding tables changes no row state. VerifyPropertiesTable may still add an empty
			// properties row in Added state, which makes HasChanges true.
			VerifyPropertiesTable();
			if( !DSMesaObject.Tables.Contains( "items" ) )
			{
				DataTable tbl = DSMesaObject.Tables.Add( "items" );
				if( tbl != null )
				{
					tbl.Columns.Add( "type", typeof(int) );
					tbl.Columns.Add( "val", typeof(Object) );
				}
			}
			if( !DSMesaObject.Tables.Contains( "itemsbulk" ) )
			{
				DataTable serverValuesTable = DSMesaObject.Tables.Add( "itemsbulk" );
				if( serverValuesTable != null )
				{
					serverValuesTable.Columns.Add( "type", typeof(int) );
					serverValuesTable.Columns.Add( "valimage", typeof(Byte[]) );
					serverValuesTable.Columns.Add( "valtext", typeof(string) );
				}
			}
		}

		/// <summary>
		/// Returns the number of fields that this object contains.
		/// </summary>
		public int FieldCount
		{
			get
			{
				int fieldCount = 0;
				// ValidItemTable and ValidItemBulkTable call VerifyTables, so reading this
				// property creates any missing tables.
				if( ValidItemTable )
					fieldCount += DSMesaObject.Tables[ "items" ].Rows.Count;
				if( ValidItemBulkTable )
					fieldCount += DSMesaObject.Tables[ "itemsbulk" ].Rows.Count;
				return fieldCount;
			}
		}

		/// <summary>
		/// Returns if this MesaObject contains a valid items table.
		/// </summary>
		public bool ValidItemTable
		{
			get
			{
				bool validTbl = false;
				try
				{
					// Side effect: creates any missing table, so this is true unless VerifyTables
					// throws or DSMesaObject stays null. Exceptions are swallowed and reported as
					// false.
					this.VerifyTables();
					if( DSMesaObject != null )
					{
						if( DSMesaObject.Tables.Count > 0 )
						{
							validTbl = (null != DSMesaObject.Tables[ "items" ] );
						}
					}
				}
				catch{}
				return validTbl;
			}
		}
		/// <summary>
		/// Returns if this MesaObject contains a valid itemsbulk table.
		/// </summary>
		public bool ValidItemBulkTable
		{
			get
			{
				bool validTbl = false;
				try
				{
					this.VerifyTables();
					if( DSMesaObject != null )
					{
						if( DSMesaObject.Tables.Count > 0 )
						{
							validTbl = (null != DSMesaObject.Tables[ "itemsbulk" ] );
						}
					}
				}
				catch{}
				return validTbl;
			}
		}

		/// <summary>
		/// Returns if this MesaObject contains the passed in itemType.
		/// </summary>
		/// <returns>True if the item is found in the items table, false if not found.</returns>
		public bool ContainsItem( int itemType )
		{
			bool foundItem = false;
			if( ValidItemTable )
			{
				try
				{
					// Select(string) returns only current rows, so rows marked Deleted are not
					// matched.
					string strColumnVal = string.Format( "type = {0}", itemType );

					DataRow[] drs = DSMesaObject.Tables[ "items" ].Select( strColumnVal );
					foundItem = (drs.Length > 0);
				}
				catch{}
			}
			return foundItem;
		}
		/// <summary>
		/// Returns the DataRow that has an item type value that matches the passed in value.
		/// </summary>
		/// <param name="itemType">The value to select the DataRow by.</param>
		/// <returns>The DataRow in the items table with the first match of item type or null</returns>
		public DataRow GetDataRow( int itemType )
		{
			DataRow returnedDr = null;
			if( ValidItemTable )
			{
				try
				{
					string strColumnVal = string.Format( "type = {0}", itemType );

					// Only the first match is returned; other rows with the same type are ignored.
					DataRow[] drs = DSMesaObject.Tables[ "items" ].Select( strColumnVal );
					if( drs.Length > 0 )
						return drs[0];
				}
				catch{}
			}
			return returnedDr;
		}

		/// <summary>
		/// Returns the value for the row(s) in the items table that have an item type value that
		/// matches the passed in value.
		/// </summary>
		/// <param name="itemType">The value to select the DataRow by.</param>
		/// <returns>The Object value of the array found in the DataRow for the item of the given
		/// value.</returns>
		public Object GetDataRowVal( int itemType )
		{
			Object returnedVal = null;
			try
			{
				// Returns DBNull.Value, not null, when the row exists but "val" is unset. Null
				// means there is no row.
				DataRow dr = GetDataRow( itemType );
				if( dr != null )
					returnedVal = dr[1];
			}
			catch{}
			return returnedVal;
		}

		/// <summary>
		/// Returns the value for the row(s) in the items table that have an item type value that
		/// matches the passed in value.
		/// </summary>
		/// <param name="itemType">The value to select the DataRow by.</param>
		/// <returns>The Object value of the array found in the DataRow for the item of the given
		/// value.</returns>
		public string GetDataRowBulkValText( int itemType )
		{
			string returnedVal = string.Empty;
			if( ValidItemBulkTable )
			{
				try
				{
					DataRow dr = GetDataRowBulk( itemType );
					if( dr != null )
					{
						// Index 2 is "valtext". DBNull or a non-string value yields string.Empty,
						// and "valimage" is never read here.
						Object obj = dr[2];
						if( obj != null )
							if( obj is string )
								returnedVal = (string) obj;
					}
				}
				catch{}
			}
			return returnedVal;
		}

		/// <summary>
		/// Removes the passed in DataRow from this MesaObject.
		/// </summary>
		/// <param name="dr">DataRow to remove from this object.</param>
		/// <param name="bulkTable">True if the passed in DataRow came from the itemsbulk table.</param>
		/// <returns>True if succeeded in removing, false if not.</returns>
		public bool RemoveDataRow( DataRow dr, bool bulkTable )
		{
			bool removedOk = false;
			if( dr != null )
			{
				try
				{
					// bulkTable only picks which validity check runs; Delete acts on whichever
					// table the row belongs to. A row in Added state is removed outright; any
					// other row is marked Deleted so GetChanges carries the deletion.
					if( bulkTable && ValidItemBulkTable )
					{
						dr.Delete();
						removedOk = true;
					}
					else if( ValidItemTable )
					{
						dr.Delete();
						removedOk = true;
					}
				}
				catch{}
			}
			return removedOk;
		}

		/// <summary>
		/// Returns the value for the row(s) in the itemsbulk table that have an item type value that
		/// matches the passed in value.
		/// </summary>
		/// <param name="itemType">The value to select the DataRow by.</param>
		/// <returns>The Object value of the array found in the DataRow for the item of the given
		/// value.</returns>
		public DataRow GetDataRowBulk( int itemType )
		{
			DataRow returnedDr = null;
			if( ValidItemBulkTable )
			{
				try
				{
					string strColumnVal = string.Format( "type = {0}", itemType );

					DataRow[] drs = DSMesaObject.Tables[ "itemsbulk" ].Select( strColumnVal );
					if( drs.Length > 0 )
						return drs[0];
				}
				catch{}
			}
			return returnedDr;
		}

		/// <summary>
		/// Changes the itemid of an existing item to the new value.  This is used when making
		/// changes that do not result in an actual update to the DataRow object.  This
		/// marks the Datarow as "safe" to send to the remote side to make these changes.
		/// </summary>
		/// <param name="itemIdFrom">The current item Id of the item to change.</param>
		/// <param name="itemIdTo">The new value for the item Id.</param>
		public void ChangeItemId( int itemIdFrom, int itemIdTo )
		{
			// The bulk table is searched first, so when both tables hold the type, only the
			// itemsbulk row is changed.
			DataRow dr = GetDataRowBulk( itemIdFrom );
			if( null == dr )
				dr = GetDataRow( itemIdFrom );
			if( null != dr )
			{
				//change it, this effectively forces it to an update so that
				//the changes with this item will get sent to the remote side.
				dr["type"] = itemIdTo;
			}
		}

		/// <summary>
		/// Returns the created date as a string.  Uses the format string in CBDateFormat.GeneralDateAndTime
		/// </summary>
		/// <returns>Created date as string.</returns>
		public String GetCreatedDateString()
		{
			return Created.ToString( Mesa.CBDateFormat.GeneralDateAndTime.FormatString );
		}
		/// <summary>
		/// Returns the modified date as a string.  Uses the format string in CBDateFormat.GeneralDateAndTime
		/// </summary>
		/// <returns>Modified date as string.</returns>
		public String GetModifiedDateString()
		{
			return Modified.ToString( Mesa.CBDateFormat.GeneralDateAndTime.FormatString );
		}

		/// <summary>
		/// Returns a string representing the dump of the mesa object as text.  If it is unable to
		/// convert the object to text, an error message is returned and the passed in byte array
		/// is left unchanged.
		/// </summary>
		/// <returns>If ByRef passed string is null, returns error message, if the byte array is
		/// populated, returns string.empty, if record updated, returns string.empty.</returns>
		public string GetDump( ref string dumpText )
		{
			// dumpText is left as passed in when DSMesaObject is null or GetXml throws. An empty
			// return means success or no DataSet.
			string errMsg = string.Empty; 
			if( DSMesaObject != null )
			{
				try
				{
					dumpText = DSMesaObject.GetXml();
				}
				catch (Exception exc)
				{
					errMsg = "ERROR:  Unable to retrieve the a dump of the Mesa object.\r\n\r\nReason: " 
						+ exc.Message;
				}
			}
			return errMsg;
		}

		/// <summary>
		/// Verifies whether the table for the properties exists.  Creates the dataset if needed, but
		/// just returns false if this fails.  Also, it sets the tblProps member variable in this object.
		/// </summary>
		/// <returns>True if the table is good, false if it is not good and could not be made.</returns>
		public bool VerifyPropertiesTable()
		{
			try
			{
				// Table and column lookups ignore case when only one name matches, so a DataSet
				// built elsewhere with differently cased names is reused rather than given
				// duplicates.
				if( !DSMesaObject.Tables.Contains( "properties" ) )
					tblProps = DSMesaObject.Tables.Add( "properties" );
				if( DSMesaObject.Tables.Contains( "properties" ) )
					tblProps = DSMesaObject.Tables[ "properties" ];
				else
					tblProps = null;

				if( tblProps != null )
				{
					if( !tblProps.Columns.Contains( "objectid" ) )
						tblProps.Columns.Add( "objectid", typeof( Guid ) );

					if( !tblProps.Columns.Contains( "type" ) )
						tblProps.Columns.Add( "type", typeof( int ) );

					if( !tblProps.Columns.Contains( "name" ) )
						tblProps.Columns.Add( "name", typeof( string ) );

					if( !tblProps.Columns.Contains( "created" ) )
						tblProps.Columns.Add( "created", typeof( DateTime ) );

					if( !tblProps.Columns.Contains( "modified" ) )
						tblProps.Columns.Add( "modified", typeof( DateTime ) );

					if( !tblProps.Columns.Contains( "ownerid" ) )
						tblProps.Columns.Add( "ownerid", typeof( Guid ) );

					if( !tblProps.Columns.Contains( "access" ) )
						tblProps.Columns.Add( "access", typeof( int ) );

					if( !tblProps.Columns.Contains( "priority" ) )
						tblProps.Columns.Add( "priority", typeof( int ) );

					if( !tblProps.Columns.Contains( "subtype" ) )
						tblProps.Columns.Add( "subtype", typeof( int ) );

					if( !tblProps.Columns.Contains( "inactive" ) )
						tblProps.Columns.Add( "inactive", typeof( bool ) );

					if( !tblProps.Columns.Contains( "NameChanged" ) )
						tblProps.Columns.Add( "NameChanged", typeof( bool ) );

					if( !tblProps.Columns.Contains( "OwnerName" ) )
						tblProps.Columns.Add( "OwnerName", typeof( string ) );

					//maintenance column parameters
					if( !tblProps.Columns.Contains( "MaintenanceParm1" ) )
						tblProps.Columns.Add( "MaintenanceParm1", typeof( object ) );

					if( !tblProps.Columns.Contains( "MaintenanceParm2" ) )
						tblProps.Columns.Add( "MaintenanceParm2", typeof( object ) );

					if( !tblProps.Columns.Contains( "MaintenanceParm3" ) )
						tblProps.Columns.Add( "MaintenanceParm3", typeof( object ) );
				}

				if( tblProps != null )
				{
					// Every property getter and setter works on Rows[0], so an empty row is added.
					// It stays in Added state until AcceptChanges.
					if( tblProps.Rows.Count == 0 )
						tblProps.Rows.Add( tblProps.NewRow() );
				}
			}
			catch
			{
				// Any failure, including a null DSMesaObject, leaves tblProps null and returns
				// false.
				tblProps = null;
			}
			return (tblProps != null);
		}

		/// <summary>
		/// Returns whether this object has any changes in it.
		/// </summary>
		/// <returns>True if the object has changes in it. False if not.</returns>
		public bool HasChanges()
		{
			bool changesPresent = false;
			if( null != DSMesaObject  )
			{
				// The checks run in order and stop at the first change found.
				changesPresent = DSMesaObject.HasChanges();
			}
			if( !changesPresent )
				changesPresent = (OldOwnerId != OwnerId);
			if( !changesPresent )
				changesPresent = !(OldAccess == Access);
			if( !changesPresent )
				changesPresent = !(oldSubType == SubType);
			if( !changesPresent )
				changesPresent = !(oldPriority == Priority);
			if( !changesPresent )
				changesPresent = !(oldInactive == Inactive);
			if( !changesPresent )
				changesPresent = (oldName != Name);
			// -1 is the "no new subtype" value.
			if( !changesPresent )
				changesPresent = (NewSubType >= 0);
			if( !changesPresent )
				changesPresent = (NewCreateDate > DateTime.MinValue);
			if( !changesPresent )
				changesPresent = (NewModifiedDate > DateTime.MinValue);
			//another check for ownership changes... this hopefully covers it better
			if( !changesPresent && AccessLevel.Shared == Access )
				changesPresent = (null != securityTable);
			return changesPresent;
		}

		/// <summary>
		/// Aborts the changes made to the object.
		/// </summary>
		public void AbortChanges()
		{
			if( null != DSMesaObject  )
			{
				// Only the rows are restored. Cached fields, the old-value snapshot, the security
				// table and the New fields keep their current values.
				DSMesaObject.RejectChanges();
			}
		}

		/// <summary>
		/// Returns the results of the update to the MesaObject.  Returns what has changed on the
		/// object instance, and has any changes to the Datasets.  To be used to update the server
		/// with the changed Mesa object.
		/// </summary>
		/// <returns>MesaObjectUpdateResults object containing the changed data.</returns>
		public MesaObjectUpdateResults GetNewUpdateResults()
		{
			return GetNewUpdateResults( NewModifiedDate );
		}
		/// <summary>
		/// Returns the results of the update to the MesaObject.  Returns what has changed on the
		/// object instance, and has any changes to the Datasets.  To be used to update the server
		/// with the changed Mesa object.
		/// </summary>
		/// <param name="forcedModifiedTime">The time that this object was last modified, prior to the changes
		/// being made here.  Only valid if different than the local timestamp.</param>
		/// <returns>MesaObjectUpdateResults object containing the changed data.</returns>
		public MesaObjectUpdateResults GetNewUpdateResults( DateTime forcedModifiedTime )
		{
			// Refreshes the cached fields from the row without touching the snapshot, since the
			// checks below diff against it.
			SetClassMembersFromDataSet( false );
			MesaObjectUpdateResults results = 
				new MesaObjectUpdateResults( objectType, subType, objectId, forcedModifiedTime );

			results.NewCreateTime = NewCreateDate;
			results.NewSubType = NewSubType;

			// With no pending DataSet changes, no flags are set and the snapshot is kept. This
			// holds even when HasChanges is true only because of a security table or NewSubType.
			DataSet changedValuesDS = DSMesaObject.GetChanges();
			if( null != changedValuesDS )
			{
				results.ChangesToApplyTransferXml = MesaUtils.DataSetToXmlWithSchema( changedValuesDS );
			
				if( oldSubType != SubType )
				{
					results.SubTypeChanged = true;
					results.MesaObjSubType = SubType;
				}
				if( oldPriority != Priority )
				{
					results.PriorityChanged = true;
					results.MesaObjPriority = (int) Priority;
				}
				if( oldInactive != Inactive )
				{
					results.InactiveChanged = true;
					results.MesaObjInactive = Inactive;
				}
				if( oldName != Name )
				{
					results.NameChanged = true;
					results.MesaObjName = Name;
				}
				if( OldAccess != Access )
				{
					results.SecurityChanged = true;
					results.MesaObjAccess = Access;
				}
				// SecuritySettings is filled only for Shared access with a table set through
				// SetSecurity. SetOldValues below clears that table.
				if( AccessLevel.Shared == Access )
				{
					//verify the security table, it could have been changed as well
					if( null != securityTable )
					{
						results.SecurityChanged = true;
						results.MesaObjAccess = Access;
						results.SecuritySettings = SecurityProcessor.ConvertSecurityTableToString( securityTable );
					}
				}
				if( OldOwnerId != OwnerId )
				{
					results.SecurityChanged = true;
					results.MesaObjOwnerId = OwnerId;
				}
				// Resets the snapshot but leaves the DataSet changes pending until
				// UpdateFromUpdateResults accepts them. A second call therefore sends the same XML
				// with no change flags.
				SetOldValues();
			}
			return results;
		}

		/// <summary>
		/// Updates changes for this MesaObject based on the returned update results.
		/// </summary>
		/// <param name="mesaObjUpdResults">The results of a put, containing the update time,
		/// changed RemotePermissionsXml, etc.</param>
		/// <returns>String containing the error message of the update or string.empty if okay.</returns>
		public string UpdateFromUpdateResults( MesaObjectUpdateResults mesaObjUpdResults )
		{
			string returnStr = string.Empty;
			// Null results are ignored. The return value is always string.Empty.
			if( mesaObjUpdResults == null ) return returnStr;

			// Set before AcceptChanges so the new modified time joins the baseline instead of
			// becoming a pending change.
			Modified = mesaObjUpdResults.NewModifiedTime;
			// The returned name goes into the cache only; the "name" column keeps its local value.
			// SetOldValues below takes the cached name as the old name.
			if( mesaObjUpdResults.NameChanged )
				mesaObjName = mesaObjUpdResults.MesaObjName;

			SetOldValues();
			if( null != DSMesaObject  )
			{
				DSMesaObject.AcceptChanges();
			}

			return returnStr;
		}

		/// <summary>
		/// Returns an object that has all of the names, subtypes and Guids of this object in it.
		/// </summary>
		public NameGuidType GetNameGuidType()
		{
			return new NameGuidType( Name, ObjectId, ObjectType, SubType, Inactive );
		}

		public MesaObject Clone() 
		{ 
			// The new object starts with no properties table; Copy supplies it.
			MesaObject mesaObj = new MesaObject();
			mesaObj.Copy( this );
			return mesaObj;
		}

		/// <summary>
		/// Sets all items to save even if the source is the server.  This is useful if for are 
		/// reason all of the
		/// items should be saved after a Select.
		/// </summary>
		public void SetAllItemsToSave()
		{
			// Tables[1] and Tables[2] are items and itemsbulk only when the DataSet was built by
			// InitTables or VerifyTables in that order.
			if( MesaUtilsBase.DSHasTableAndRowCount( DSMesaObject, 1, 1 ) )
			{
				// SetModified throws for rows not in Unchanged state, so Added, Modified and
				// Deleted rows keep their state.
				for( int i = 0; i < DSMesaObject.Tables[1].Rows.Count; i++ )
				{
					//force the status to modified if not modified
					//else let it pass through and keep the row as is
					if( DSMesaObject.Tables[1].Rows[i].RowState == DataRowState.Unchanged )
						DSMesaObject.Tables[1].Rows[i].SetModified();
				}
			}
			if( MesaUtilsBase.DSHasTableAndRowCount( DSMesaObject, 2, 1 ) )
			{
				for( int i = 0; i < DSMesaObject.Tables[2].Rows.Count; i++ )
				{
					//force the status to modified if not modified
					//else let it pass through and keep the row as is
					if( DSMesaObject.Tables[2].Rows[i].RowState == DataRowState.Unchanged )
						DSMesaObject.Tables[2].Rows[i].SetModified();
				}
			}
		}

		private DataTable securityTable = null;
		/// <summary>
		/// Sets the security settings for the object.
		/// </summary>
		/// <param name="access">The new access setting for the object.</param>
		/// <param name="ownerId">The owner id of the object.</param>
		/// <param name="dtSecurity">A data table containing column 0 with an identifier value,
		/// which is the value of the named UserOrGroup in a List database and a column 1 which 
		/// is a bool value.  Will not be used if access is AccessLevel.None.</param>
		public void SetSecurity( AccessLevel access, Guid ownerId, DataTable dtSecurity )
		{
			// Locked leaves access and any stored security table untouched.
			if( access != AccessLevel.Locked )
			{
				Access = access; //don't save the security change until the row is or can be updated
				if( AccessLevel.Shared == access )
				{
					// Kept by reference until SetOldValues clears it. HasChanges and
					// GetNewUpdateResults read it only while Access is Shared.
					securityTable = dtSecurity;
				}
				else
				{
					securityTable = null;
				}
			}
			// Guid.Empty leaves the owner unchanged, so this call cannot make an object globally
			// owned.
			if( ownerId != Guid.Empty )
			{
				//globally owned would be Guid.Empty 
				OwnerId = ownerId;
			}
		}
	}

	/// <summary>
	/// The results of an update of a single MesaObject.
	/// </summary>
	[Serializable()]
	public class MesaObjectUpdateResults
	{
		/// <summary>
		/// Item contained by the mesaobject
		/// </summary>
		public Guid MesaObjId = Guid.Empty;
		public int MesaObjType = 0;
		public int MesaObjSubType = 0;
		public bool MesaObjInactive = false;
		public int MesaObjPriority = 0;
		/// <summary>
		/// Item contained by the mesaobject
		/// </summary>
		public string MesaObjName = string.Empty;
		/// <summary>
		/// Item contained by the mesaobject
		/// </summary>
		public AccessLevel MesaObjAccess = AccessLevel.Locked;
		/// <summary>
		/// Item contained by the mesaobject
		/// </summary>
		public Guid MesaObjOwnerId = Guid.Empty;
		/// <summary>
		/// Contains a serialized string containing all of the security info.
		/// </summary>
		public string SecuritySettings = string.Empty;


		public bool ErroredDuringUpdate = false;
		public bool ModifiedOnUpdate = false;
		public DateTime NewModifiedTime = DateTime.MinValue;
		public DateTime NewCreateTime = DateTime.MinValue;
		/// <summary>
		/// -1 means no new subtype. DateTime.MinValue in the two times above means unset.
		/// </summary>
		public int NewSubType = -1;
		public bool NameChanged = false;
		public bool SubTypeChanged = false;
		public bool InactiveChanged = false;
		public bool PriorityChanged = false;
		public bool SecurityChanged = false;
		/// <summary>
		/// Holder object for the differences between a get and a put for a MesaObject to transfer 
		/// to remote objects.
		/// </summary>
		public string ChangesToApplyTransferXml = string.Empty;
		public string UpdateErrorMessage = string.Empty;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public MesaObjectUpdateResults()
		{
		}

		/// <summary>
		/// Constructor that takes the results of a get for this MesaObject.
		/// </summary>
		/// <param name="mesaObjType">The MesaObject type.</param>
		/// <param name="mesaObjSubType">The MesaObject subtype.</param>
		/// <param name="mesaObjId">The Mesaobject Id.</param>
		/// <param name="newModifiedTime">The most recent modified time of the object.</param>
		public MesaObjectUpdateResults( int mesaObjType, int mesaObjSubType, Guid mesaObjId, 
			DateTime newModifiedTime )
		{
			MesaObjType = mesaObjType;
			MesaObjSubType = mesaObjSubType;
			MesaObjId = mesaObjId;
			// This carries the time passed to GetNewUpdateResults. UpdateFromUpdateResults writes
			// whatever is here into Modified.
			NewModifiedTime = newModifiedTime;
		}

		/// <summary>
		/// Returns the dataset that contains the changes to apply.
		/// </summary>
		/// <returns></returns>
		public DataSet GetChangesToApply()
		{
			return MesaUtils.XmlToDataSet( ChangesToApplyTransferXml );
		}

		/// <summary>
		/// Converts the dates in this object.
		/// </summary>
		/// <param name="local">Determines whether to convert to local.  If false, converts to universal
		/// time.</param>
		public void ConvertDates( bool local )
		{
			if( local )
			{
				// DateTime.MinValue marks an unset time and is skipped so it stays exactly
				// MinValue, since converting it could shift or clamp it. A time of Unspecified
				// kind is taken as UTC by ToLocalTime and as local by ToUniversalTime.
				if( NewModifiedTime != DateTime.MinValue )
					NewModifiedTime = NewModifiedTime.ToLocalTime();
				if( NewCreateTime != DateTime.MinValue )
					NewCreateTime = NewCreateTime.ToLocalTime();
			}
			else
			{
				if( NewModifiedTime != DateTime.MinValue )
					NewModifiedTime = NewModifiedTime.ToUniversalTime();
				if( NewCreateTime != DateTime.MinValue )
					NewCreateTime = NewCreateTime.ToUniversalTime();
			}

		}
	}
}
