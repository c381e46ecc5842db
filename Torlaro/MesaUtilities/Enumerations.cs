using System;
using System.ComponentModel;

namespace MesaUtilities
{
   /// <summary>
   /// Status of whether or not a field allows public, read/write access
   /// </summary> 
   public enum AccessLevel
   {
      /// <summary>
      /// Public access
      /// </summary> 
      Public = 0,

      /// <summary>
      /// Read Only
      /// </summary> 
      [Description("Read Only")]
      ReadOnly = 1,

      /// <summary>
      /// Private access
      /// </summary> 
      Private = 2,

      /// <summary>
      /// Public, Custom (i.e. use CustomAccess field)
      /// </summary> 
      Custom = 3,

      /// <summary>
      /// The invalid value.
      /// </summary> 
      Invalid = 4,

      /// <summary>
      /// No access level given: the object keeps (inherits) the one it has.
      /// </summary>
      None = -1,
      // Other names the callers use for these levels.
      NotSet = None,
      Unknown = None,
      Unspecified = None,
      unassigned = None,
      Inherit = None,
      Read = ReadOnly,
      View = ReadOnly,
      Locked = ReadOnly,
      Shared = Custom,
      Unique = Custom,
      ViewUnpublished = 5
   }

   /// <summary>
   /// Values to support Billing Flags
   /// </summary> 
   public enum BillingProcessing
   {
      /// <summary>
      /// Record marked as deleted, but not yet removed to allow transaction to have access to the entry.
      /// </summary>    
      Remove = -1,

      /// <summary>
      /// Normal record
      /// </summary>    
      Normal = 0,

      /// <summary>
      /// Make the record available for billing
      /// </summary>    
      DoBilling = 1,
   }

   /// <summary>
   /// Defines where a billing rate comes from
   /// </summary>
   public enum BillingRateTypes
   {
      /// <summary>
      /// SetBillingRateType finds members by these Description texts. Changing a text stops strings
      /// with the old text from matching. Invalid is -1, so the default value 0 is None.
      /// </summary>
      [Description("Invalid")]
      Invalid = -1,

      [Description("None")]
      None = 0,

      [Description("Manual")]
      Manual = 1,

      [Description("Timekeeper Default Rate")]
      DefaultTimekeeperRate = 2,

      [Description("Group Default Rate")]
      DefaultGroupRate = 3,

      [Description("Group on System Table")]
      SystemGroup = 4,

      [Description("Timekeeper on System Table")]
      SystemTimekeeper = 5,

      [Description("Group on Matter Table")]
      MatterGroup = 6,

      [Description("Timekeeper on Matter Table")]
      MatterTimekeeper = 7,

      [Description("Group on Client Table")]
      ClientGroup = 8,

      [Description("Timekeeper on Client Table")]
      ClientTimekeeper = 9,

      /// <summary>
      /// The exception variants (10–13) follow the plain table variants. BillingCode is 14.
      /// </summary>
      [Description("Exception Group on Matter Table")]
      MatterExceptionGroup = 10,

      [Description("Exception Timekeeper on Matter Table")]
      MatterExceptionTimekeeper = 11,

      [Description("Exception Group on Client Table")]
      ClientExceptionGroup = 12,

      [Description("Exception Timekeeper on Client Table")]
      ClientExceptionTimekeeper = 13,

      [Description("Billing Code")]
      BillingCode = 14,

      [Description("Activity Flat Rate")]
      ActivityFlatRate = 15
   }

   /// <summary>
   /// Book-wide processing flag values
   /// </summary> 
   public enum BulkItemProcessing
   {
      /// <summary>
      /// Remove
      /// </summary> 
      Remove = -1,

      /// <summary>
      /// Normal Item
      /// </summary> 
      Normal = 0,

      /// <summary>
      /// Avoid upload
      /// </summary> 
      AvoidUpload = 1,

      /// <summary>
      /// Private item
      /// </summary> 
      MakePrivate = 2,

      /// <summary>
      /// Make the item available for billing
      /// </summary> 
      DoBilling = 3,
   }

   /// <summary>
   /// The custom action steps.
   /// </summary>
   public enum CustomActionStep
   {
      /// <summary>
      /// The invalid value.
      /// </summary>
      Invalid = 0,

      /// <summary>
      /// The user takes ownership to <c>CustomAction.</c>
      /// </summary>
      TakeOwnership = 1,

      /// <summary>
      /// <c>CustomAction</c> step for history entry.
      /// </summary>
      GenerateHistory = 2,

      /// <summary>
      /// <c>CustomAction</c> that sets the "Set This" item,
      /// </summary>
      SetItem = 3,

      /// <summary>
      /// <c>CustomAction</c> step that sets <c>Set This</c> item to inactive.
      /// </summary>
      SetInactive = 5
   }

   /// <summary>
   /// The custom actions.
   /// </summary>
   public enum CustomActions
   {
      /// <summary>
      /// The invalid value.
      /// </summary>
      Invalid = 0,

      /// <summary>
      /// The custom action named Accept.
      /// </summary>
      AcceptOpportunity = 1,

      /// <summary>
      /// <c>CustomAction</c> named Accept.
      /// </summary>
      AcceptCase = 2,

      /// <summary>
      /// <c>CustomAction</c> named Accept.
      /// </summary>
      AcceptLead = 3,


      /// <summary>
      /// <c>CustomAction</c> named Close (as Won).
      /// </summary>
      CloseOpportunity = 4,

      /// <summary>
      /// <c>CustomAction</c> named Close (as Resolved).
      /// </summary>
      CloseCase = 5,

      /// <summary>
      /// <c>CustomAction</c> named Close (as Qualified).
      /// </summary>
      CloseLead = 6,

      // Other names the callers use (Prospect is the case object).
      All = Invalid,
      OppAccept = AcceptOpportunity,
      OPPORTUNITY_ACCEPT = AcceptOpportunity,
      ProspectAccept = AcceptCase,
      CASE_ACCEPT = AcceptCase,
      LeadAccept = AcceptLead,
      LEAD_ACCEPT = AcceptLead,
      OppComplete = CloseOpportunity,
      ProspectComplete = CloseCase,
      LeadComplete = CloseLead,
   }

   /// <summary>
   /// Mail Direction
   /// </summary> 
   public enum EMailDirection
   {
      /// <summary>
      /// Unknown type.
      /// </summary>
      Unknown = 0,

      /// <summary>
      /// Incoming type.
      /// </summary>
      Incoming = 1,

      /// <summary>
      /// Outgoing type.
      /// </summary>
      Outgoing = 2
   }


   /// <summary>
   /// The data types
   /// </summary> 
   public enum FieldType
   {
      /// <summary>
      /// All values are explicit. default(FieldType) is Text (0), not Unknown, Invalid or None.
      /// </summary>
      Text = 0,
      Numeric = 1,
      Date = 2,
      DateTime = 3,
      Button = 4,
      Label = 5,
      PlugIn = 6,
      Selector = 7,
      Memo = 8,

      /// <summary>
      /// The field type URL
      /// </summary> 
      URL = 9,
      YesNo = 10,
      PhoneNumber = 11,
      Address = 12,
      EmailAddress = 13,
      Note = 14,
      History = 15,
      FullText = 16,
      Lookup = 17,
      LookupCollection = 18,
      /// <summary>
      /// Unknown, Invalid and None hold 19, 20 and 21.
      /// </summary>
      Unknown = 19,
      Invalid = 20,
      None = 21,
      Graphic = 22,
      FirstUnique = 23,
      SequenceUnique = 24,
      Splitter = 25,
      LookupNumber = 26,
      /// <summary>
      /// All is a filter value that matches every field type.
      /// </summary>
      All = -1,
      // Other names the callers use.
      Character = Text,
      Number = Numeric,
      Decimal = Numeric,
      TrueFalse = YesNo,
      YesNoField = YesNo,
      Phone = PhoneNumber,
      Email = EmailAddress,
      AddressBlock = Address,
      PopupListDesigner = Selector,
      // The server's search field kinds.
      cbdftDateRange = 27,
      cbdftUser = 28,
      cbdftUsername = 29,
      cbdftVarChar = Text,
      cbdftNumber = Numeric,
      cbdftDate = Date,
      cbdftCheckbox = YesNo,
      cbdftDropdown = Selector,
      cbdftComboValue = Lookup,
      iMESAFIELD_NUMBER = Numeric,
      iMESAFIELD_BOOLEAN = YesNo,
      // The import wizard's field kinds: object property fields, dependent (child) objects.
      ObjectProperty = 30,
      PersonEmailAddress = 31,
      ChildAddress = 32,
      Tag = 33,
      CompanySet = 34,
      Score = 35,
      Rule = 36,
      Num = Numeric,
      ObjectSource = 37
   }

   /// <summary>
   /// The field adjustor.
   /// </summary> 
   public enum FieldAdjustors
   {
      /// <summary>
      /// None is -1, so default(FieldAdjustors) is Percent (0), not None.
      /// </summary>
      None = -1,
      Percent = 0,
      URL = 1,
      DateWithTime = 2,
      Upper = 3,
      Lower = 4,
      Proper = 5,
      Max = 6,
      Min = 7
   }

   /// <summary>
   /// The horizontal alignment type.
   /// </summary> 
   public enum HorizontalAlignment
   {
      /// <summary>
      /// None is 0, so an unset alignment reads as None.
      /// </summary>
      None = 0,
      Left = 1,
      Center = 2,
      Right = 3
   }

   /// <summary>
   /// The active objects
   /// </summary> 
   public enum ActiveObjects
   {
      /// <summary>
      /// Active Objects
      /// </summary>
      Active = 0,

      /// <summary>
      /// Inactive Objects
      /// </summary>
      Inactive = 1,

      /// <summary>
      /// Both Active and Inactive Objects
      /// </summary>
      Both = 2,

      // Other names the callers use.
      ActiveOnly = Active,
      ACTIVE = Active,
      ActiveObjects_Active = Active,
      InactiveOnly = Inactive,
      All = Both,
      ALL = Both,
      all = Both,
      AllObjects = Both,
      BothActiveAndInactive = Both,
      ActiveObjects = Active,
      ActiveOrInactive = Both,
      Concealed = 3
   }

   /// <summary>
   /// The grid filter type (not complete list, just a couple special cases like 
   /// joins).  
   /// </summary>
   public enum GridFilterType
   {
      /// <summary>
      /// Do not change the type of the filter and operator for selected column.
      /// </summary>
      All = 0,

      /// <summary>
      /// Get just the linked items. For a SavedView, this includes the stored 
      /// query as well.
      /// </summary>
      LinkedItems = 1,

      /// <summary>
      /// Keys with lookup type used in grid.
      /// </summary>
      ItemsWithLookup = 2,

      /// <summary>
      /// By using query item as the grid filter.
      /// </summary>
      Query = 3,

      /// <summary>
      /// No filter given, as All.
      /// </summary>
      None = All
   }

   /// <summary>
   /// The audit log change types.
   /// </summary> 
   public enum AuditLogChangeType
   {
      /// <summary>
      /// Item Deleted
      /// </summary>
      Deleted = 0,

      /// <summary>
      /// Item Updated
      /// </summary>
      Updated = 1,

      /// <summary>
      /// Fields replaced
      /// </summary>
      ReplaceFields = 2,

      /// <summary>
      /// Items merged.
      /// </summary>
      Merged = 3,

      /// <summary>
      /// Items imported.
      /// </summary>
      Imported = 4,

      /// <summary>
      /// Items assigned reference.
      /// </summary>
      AutoNamed = 5,

      /// <summary>
      /// Items copied fields.
      /// </summary>
      FieldCopy = 6,
      AUDITLOG_CHANGETYPE_CHG = Updated
   }
}
