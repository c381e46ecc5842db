using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

using MesaUtilities;

namespace Torlaro
{
    /// <summary>
    /// Time and expense info API response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseTimeExpenseInfo : CBAPIResponseBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CBAPIResponseTimeExpenseInfo() { }

        /// <summary>
        /// This public field is serialized the same way as the properties below. Its wire name
        /// "show-billing-code-dropdown" is the contract, so the C# name can change but the Name
        /// value cannot without breaking clients.
        /// </summary>
        [DataMember(Name = "show-billing-code-dropdown")]
        public bool ShowBillingCodeDropdown;

        /// <summary>
        /// This is also a public field, not a property. When it is not sent, it deserializes to
        /// false.
        /// </summary>
        [DataMember(Name = "show-credit-hours")]
        public bool ShowCreditHours;
        /// <summary>
        /// Propety default-billing-code of type string
        /// </summary>
        [DataMember(Name = "default-billing-code")]
            public string DefaultBillingCode { get; set; }
        /// <summary>
        /// Propety default-rate of type decimal
        /// </summary>
        [DataMember(Name = "default-rate")]
            public decimal DefaultRate { get; set; }
        /// <summary>
        /// Propety rate-type of type string
        /// </summary>
        [DataMember(Name = "rate-type")]
            public string RateType { get; set; }
        /// <summary>
        /// Propety source-rate-table of type Guid
        /// </summary>
        [DataMember(Name = "source-rate-table")]
            public Guid SourceRateTable { get; set; }
        /// <summary>
        /// Propety staff-category of type string
        /// </summary>
        [DataMember(Name = "staff-category")]
            public string StaffCategory { get; set; }
        /// <summary>
        /// Propety default-description of type string
        /// </summary>
        [DataMember(Name = "default-description")]
            public string DefaultDescription { get; set; }
        /// <summary>
        /// Propety billing-code-label of type string
        /// </summary>
        [DataMember(Name = "billing-code-label")]
            public string BillingCodeLabel { get; set; }
        /// <summary>
        /// Propety billing-code-class of type int
        /// </summary>
        [DataMember(Name = "billing-code-class")]
            public int BillingCodeClass { get; set; }
        /// <summary>
        /// Propety secondary-code-class of type int
        /// </summary>
        [DataMember(Name = "secondary-code-class")]
            public int SecondaryCodeClass { get; set; }
        /// <summary>
        /// Propety secondary-billing-code of type string
        /// </summary>
        [DataMember(Name = "secondary-billing-code")]
            public string SecondaryBillingCode { get; set; }
        /// <summary>
        /// Propety require-secondary-code of type bool
        /// </summary>
        [DataMember(Name = "require-secondary-code")]
            public bool RequireSecondaryCode { get; set; }
        /// <summary>
        /// Propety secondary-code-dropdown-label of type string
        /// </summary>
        [DataMember(Name = "secondary-code-dropdown-label")]
            public string SecondaryCodeDropdownLabel { get; set; }
        /// <summary>
        /// Propety show-secondary-code-dropdown of type bool
        /// </summary>
        [DataMember(Name = "show-secondary-code-dropdown")]
            public bool ShowSecondaryCodeDropdown { get; set; }
        /// <summary>
        /// Propety location-code-class of type int
        /// </summary>
        [DataMember(Name = "location-code-class")]
            public int LocationCodeClass { get; set; }
        /// <summary>
        /// Propety location-billing-code of type string
        /// </summary>
        [DataMember(Name = "location-billing-code")]
            public string LocationBillingCode { get; set; }
        /// <summary>
        /// Propety require-location-code of type bool
        /// </summary>
        [DataMember(Name = "require-location-code")]
            public bool RequireLocationCode { get; set; }
        /// <summary>
        /// Propety location-code-dropdown-label of type string
        /// </summary>
        [DataMember(Name = "location-code-dropdown-label")]
            public string LocationCodeDropdownLabel { get; set; }
        /// <summary>
        /// Propety show-location-code-dropdown of type bool
        /// </summary>
        [DataMember(Name = "show-location-code-dropdown")]
            public bool ShowLocationCodeDropdown { get; set; }
        /// <summary>
        /// Propety show-billable-hours of type bool
        /// </summary>
        [DataMember(Name = "show-billable-hours")]
            public bool ShowBillableHours { get; set; }
        /// <summary>
        /// Propety round-all-bills of type bool
        /// </summary>
        [DataMember(Name = "round-all-bills")]
            public bool RoundAllBills { get; set; }
        /// <summary>
        /// Propety round-method of type string
        /// </summary>
        [DataMember(Name = "round-method")]
            public string RoundMethod { get; set; }
        /// <summary>
        /// Propety round-min-hours of type decimal
        /// </summary>
        [DataMember(Name = "round-min-hours")]
            public decimal RoundMinHours { get; set; }
        /// <summary>
        /// Propety non-billable of type bool
        /// </summary>
        [DataMember(Name = "non-billable")]
            public bool IsNonbillable { get; set; }
        /// <summary>
        /// Propety show-private-notes of type bool
        /// </summary>
        [DataMember(Name = "show-private-notes")]
            public bool ShowPrivateNotes { get; set; }
        /// <summary>
        /// When this is absent on the wire it is false, and StopWorkDate then keeps its default
        /// value.
        /// </summary>
        [DataMember(Name = "stop-work")]
            public bool StopWork { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an unset value is DateTime.MinValue, not null.
        /// Callers should check StopWork before reading the date. The CheckARCeiling model carries
        /// the same idea as a string instead.
        /// </summary>
        [DataMember(Name = "stop-work-date")]
            public DateTime StopWorkDate { get; set; }
        /// <summary>
        /// The three hide flags and the can-view flag are independent members. Nothing here keeps
        /// them consistent, so each one has to be set explicitly.
        /// </summary>
        [DataMember(Name = "hide-rates")]
            public bool HideRates { get; set; }
        [DataMember(Name = "hide-rate-totals")]
            public bool HideRateTotals { get; set; }
        [DataMember(Name = "hide-rates-and-totals")]
            public bool HideRatesAndTotals { get; set; }
        [DataMember(Name = "can-view-rates-and-totals")]
            public bool CanViewRatesAndTotals { get; set; }
    }

    /// <summary>
    /// Item Get/Find API request
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestItemFind : CBAPIRequestBase
    {
        /// <summary>
        /// Request item type
        /// </summary>
        [DataMember(Name = "item-type")]
        public string ItemType { get; set; }
        /// <summary>
        /// Filter criteria
        /// </summary>
        [DataMember(Name = "criteria")]
        public List<CBAPIFieldData> Criteria { get; set; }
        /// <summary>
        /// Request Requested Fields
        /// </summary>
        [DataMember(Name = "requested-fields")]
        public List<string> RequestedFields { get; set; }

        /// <summary>
        /// Add Criteria
        /// </summary>
        /// <param name="fieldId">Field ID</param>
        /// <param name="value">Field Value</param>
        public void AddCriteria(string fieldId, string value)
        {
            // Creating the list lazily lets AddCriteria run on a fresh instance or on a
            // deserialized request whose "criteria" member was absent. DataContract
            // deserialization does not run constructors or field initializers, so the list can be
            // null in either case.
            if (Criteria == null)
                Criteria = new List<CBAPIFieldData>();
            // The entry is added to the list before its fields are set. This is fine because the
            // list holds a reference, so the later assignments still show in the stored item. Each
            // call appends, so adding the same field twice sends two criteria.
            CBAPIFieldData criteria = new CBAPIFieldData();
            Criteria.Add(criteria);
            criteria.FieldID = fieldId;
            criteria.Value = value;
        }

        /// <summary>
        /// Add Requested field value to results
        /// </summary>
        /// <param name="fieldId">Field Id</param>
        public void AddRequestedField(string fieldId)
        {
            // This guard is needed for the same reason as in AddCriteria: a deserialized or new
            // request may have a null list. Duplicates are not filtered, so repeated field IDs are
            // sent as often as they are added.
            if (RequestedFields == null)
                RequestedFields = new List<string>();
            RequestedFields.Add(fieldId);
        }

    }

    /// <summary>
    /// Start Timer API Request
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestStartTimer : CBAPIRequestBase
    {
        /// <summary>
        /// The recipient id of the billable event
        /// </summary>
        [DataMember(Name = "billable-id")]
            public Guid BillableId { get; set; }
        /// <summary>
        /// The recipient tier of the billable event
        /// </summary>
        [DataMember(Name = "timer-tier")]
            public int TimerTier { get; set; }
        /// <summary>
        /// The billable timekeeper id for the billable event
        /// </summary>
        [DataMember(Name = "timekeeper-id")]
            public Guid TimekeeperId { get; set; }
        /// <summary>
        /// The timer id for the timer
        /// </summary>
        [DataMember(Name = "timer-id")]
            public Guid TimerId { get; set; }
        /// <summary>
        /// The documentId depending on the timer-type
        /// </summary>
        [DataMember(Name = "document-id")]
            public string DocumentId { get; set; }
        /// <summary>
        /// Whether the timer should save the event when closing
        /// </summary>
        [DataMember(Name = "save-event")]
            public bool SaveEvent { get; set; }
        /// <summary>
        /// Type of event to begin with
        /// </summary>
        [DataMember(Name = "type")]
            public BillableEventType Type { get; set; }
        /// <summary>
        /// True if the request was made by the timer add-in from non-document/non-email screens
        /// Provided for logging purposes only.
        /// </summary>
        [DataMember(Name = "is-atc")]
            public bool IsATCAddin { get; set; }
        /// <summary>
        /// The requested time zone ID for any time calculations
        /// </summary>
        [DataMember(Name = "time-zone-id")]
        public string TimeZoneId { get; set; }
        /// <summary>
        /// Set to true if this timer was started from the Add-in and True Timer is not installed
        /// </summary>
        [DataMember(Name = "started-from-addin")]
        public Boolean StartedFromAddin { get; set; }
    }

    /// <summary>
    /// Stop Timer API Request
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestStopTimer : CBAPIRequestBase
    {
        /// <summary>
        /// The timer id to stop
        /// </summary>
        [DataMember(Name = "timer-id")]
            public Guid TimerId { get; set; }
        /// <summary>
        /// Whether the timer should keep active or close out
        /// If you keep it active, you are creating an inactive timer and it will need cleaned up later
        /// </summary>
        [DataMember(Name = "keep-active")]
            public bool KeepActive { get; set; }
        /// <summary>
        /// Whether the timer should save the event
        /// </summary>
        [DataMember(Name = "save-event")]
            public bool SaveEvent { get; set; }
        /// <summary>
        /// If you are reusing an existing Id/Guid, pass it here
        /// Used mainly for SaveInactive API call
        /// </summary>
        [DataMember(Name = "linked-object-id")]
            public Guid? LinkedObjectId { get; set; }
        /// <summary>
        /// If the end time needs adjusted from the ending event time, pass this paramater
        /// </summary>
        [DataMember(Name = "end-adjust-secs")]
            public int EndTimeAdjustmentSecs { get; set; }

        /// <summary>
        /// The requested time zone ID
        /// </summary>
        [DataMember(Name = "time-zone-id")]
        public string TimeZoneId { get; set; }
    }

    /// <summary>
    /// Create inactive timer API request object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestCreateInactiveTimer
    {
        /// <summary>
        /// This model uses camelCase wire names, unlike the kebab-case names in the start and stop
        /// timer requests. It also does not derive from CBAPIRequestBase, so none of the base
        /// request members travel with it.
        /// </summary>
        [DataMember(Name = "timerTier")]
        public Int32 TimerTier { get; set; }

        [DataMember(Name = "documentId")]
        public String DocumentId { get; set; }

        /// <summary>
        /// The enum is serialized through DataContract rules, so renaming or renumbering
        /// BillableEventType members changes what this member reads and writes.
        /// </summary>
        [DataMember(Name = "type")]
        public BillableEventType Type { get; set; }

        /// <summary>
        /// This is non-nullable, so a missing value arrives as Guid.Empty.
        /// </summary>
        [DataMember(Name = "billableEventId")]
        public Guid BillableEventId { get; set; }
    }

    /// <summary>
    /// Item Get API request
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestItemGet : CBAPIRequestItemFind
    {

    }

    /// <summary>
    /// CB API General Find Response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseItemFind : CBAPIResponseBase
    {
        /// <summary>
        /// Search Results Identifier
        /// </summary>
        [DataMember(Name = "results-id")]
        public Guid ResultsID { get; set; }
        /// <summary>
        /// Number of records found
        /// </summary>
        [DataMember(Name = "results-count")]
        public Int32 ResultsCount { get; set; }
    }

    /// <summary>
    /// CB API Item Get Response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseItemGet : CBAPIResponseBase
    {
        /// <summary>
        /// Search Results Identifier
        /// </summary>
        [DataMember(Name = "results-id")]
        public Guid ResultsID { get; set; }
        /// <summary>
        /// Search Result Set
        /// </summary>
        [DataMember(Name = "results-set")]
        public List<BasicObject> ResultSet { get; set; }
    }

    /// <summary>
    /// CB API Billing Code Response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIBillingCodeResponseItemGet : CBAPIResponseBase
    {
        /// <summary>
        /// Search Results Identifier
        /// </summary>
        [DataMember(Name = "results-id")]
        public Guid ResultsID { get; set; }
        /// <summary>
        /// Search Result Set
        /// </summary>
        [DataMember(Name = "results-set")]
        public List<ProductModel> ResultSet { get; set; }
    }
    /// <summary>
    /// CB API List Timekeepers endpoint response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseListTimekeepers : CBAPIResponseBase
    {
        /// <summary>
        /// Available timekeepers
        /// </summary>
        [DataMember(Name = "timekeepers")]
        public List<NameGuidType> Timekeepers { get; set; }
    }

    #region location code endpoint
    /// <summary>
    ///  <para>
    /// The response model return from the endpoint to get the list of location codes.
    /// </para>
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseLocationCodes : CBAPIResponseBase
    {
        /// <summary>
        /// The list of location codes
        /// </summary>
        [DataMember(Name = "locationCodes")]
        public List<LocationCodeModel> LocationCodes { get; set; }
    }
    #endregion

    /// <summary>
    /// CB API Time &amp; Expense Response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseTimeExpense : CBAPIResponseBase
    {
        /// <summary>
        /// This is null when the response carries no entry, so callers must check it before use.
        /// </summary>
        [DataMember(Name = "timeExpense")]
        public CBAPITimeExpense TimeExpense { get; set; }
    }

    /// <summary>
    /// CBAPI Time Expense Model
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPITimeExpense
    {
        /// <summary>
        /// All Guid members in this model are non-nullable. An omitted ID deserializes to
        /// Guid.Empty, not null.
        /// </summary>
        [DataMember(Name = "timeExpenseId")]
        public Guid TimeExpenseId { get; set; }

        /// <summary>
        /// The entry date is carried as a string, so its format is whatever the sender writes.
        /// Nothing here parses or checks it.
        /// </summary>
        [DataMember(Name = "entryDate")]
        public string EntryDate { get; set; }

        [DataMember(Name = "timekeeperId")]
        public Guid TimekeeperId { get; set; }

        [DataMember(Name = "matterId")]
        public Guid MatterId { get; set; }

        [DataMember(Name = "primaryCodeId")]
        public Guid PrimaryCodeId { get; set; }

        /// <summary>
        /// The secondary and location codes may be optional. Even so, an absent value shows up as
        /// Guid.Empty because the type is not Guid?.
        /// </summary>
        [DataMember(Name = "secondaryCodeId")]
        public Guid SecondaryCodeId { get; set; }

        [DataMember(Name = "locationCodeId")]
        public Guid LocationCodeId { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "internalNotes")]
        public string InternalNotes { get; set; }

        /// <summary>
        /// Worked and billable hours are separate values. Nothing here derives one from the other
        /// or applies rounding.
        /// </summary>
        [DataMember(Name = "workedHours")]
        public Decimal WorkedHours { get; set; }

        [DataMember(Name = "billableHours")]
        public Decimal BillableHours { get; set; }

        [DataMember(Name = "hideRates")]
        public bool HideRates { get; set; }

        /// <summary>
        /// The rate is still sent when hideRates is true. Hiding it is left to the consumer.
        /// </summary>
        [DataMember(Name = "rate")]
        public Decimal Rate { get; set; }

        [DataMember(Name = "isFlatRate")]
        public bool IsFlatRate { get; set; }

        [DataMember(Name = "isNonBillable")]
        public bool IsNonBillable { get; set; }

        [DataMember(Name = "showOnBill")]
        public bool ShowOnBill { get; set; }
    }
    
    /// <summary>
    /// CB API Active Timer Response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseActiveTimer : CBAPIResponseBase
    {
        /// <summary>
        /// This is null when there is no active timer to report.
        /// </summary>
        [DataMember(Name = "activeTimer")]
        public CBAPIActiveTimer ActiveTimer { get; set; }
    }

    /// <summary>
    /// CBAPI ATC Timer Model
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIActiveTimer
    {
        /// <summary>
        /// Timer ID
        /// </summary>
        [DataMember(Name = "timerId")]
        public Guid TimerId { get; set; }

        /// <summary>
        /// Entry GUID
        /// </summary>
        [DataMember(Name = "entryGuid")]
        public Guid EntryGuid { get; set; }

        /// <summary>
        /// Together with KeepActive on the stop request, this flag tells a running timer apart from
        /// one that was left inactive.
        /// </summary>
        [DataMember(Name = "isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Id for the billable tracked
        /// </summary>
        [DataMember(Name = "billableId")]
        public Guid BillableId { get; set; }

        /// <summary>
        /// What tier the timer is : 1 = Matter Level, 2 = Billable Level (Contact Recipient)
        /// </summary>
        [DataMember(Name = "tier")]
        public int Tier { get; set; }

        /// <summary>
        /// Type of event... ie: phone, text, email, document
        /// Needed if the timer was started from a non-document
        /// location -> ie: dashboard, matter list, time entry screen, etc.
        /// </summary>
        [DataMember(Name = "type")]
        public int Type { get; set; }

        /// <summary>
        /// Id of the billable event
        /// </summary>
        [DataMember(Name = "billableEventId")]
        public Guid? BillableEventId { get; set; }

        /// <summary>
        /// Id of the document
        /// </summary>
        [DataMember(Name = "documentId")]
        public Guid? DocumentId { get; set; }

        /// <summary>
        /// Indicates if this is a user of ATC
        /// </summary>
        [DataMember(Name = "isATCUser")]
        public bool IsATCUser { get; set; }
    }
    /// <summary>
    /// CBAPI Response for CheckARCeiling API
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseCheckARCeiling : CBAPIResponseBase
    {
        /// <summary>
        /// This is null if the ceiling check produced no result.
        /// </summary>
        [DataMember(Name = "checkARCeiling")]
        public CBAPIARCeiling CheckARCeiling { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIARCeiling
    {
        /// <summary>
        /// Unlike the time-expense info response, the ceiling date here is a string. An absent flag
        /// deserializes as false.
        /// </summary>
        [DataMember(Name = "stopWork")]
        public Boolean StopWork { get; set; }

        /// <summary>
        /// This is a string, so it is not parsed. It may be null even when StopWork is true.
        /// </summary>
        [DataMember(Name = "stopWorkDate")]
        public String StopWorkDate { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSaveBillableEvent
    {
        /// <summary>
        /// This is a Guid, while timer requests carry the document ID as a string. Callers have to
        /// convert between the two.
        /// </summary>
        [DataMember(Name = "documentId")]
        public Guid DocumentId { get; set; }

        [DataMember(Name = "timeZoneId")]
        public String TimeZoneId { get; set; }

        /// <summary>
        /// This is a plain integer, not the BillableEventType enum used by the timer requests. The
        /// numbers must line up with that enum's values.
        /// </summary>
        [DataMember(Name = "type")]
        public Int32 Type { get; set; }

        /// <summary>
        /// This is non-nullable, so an omitted timekeeper arrives as Guid.Empty.
        /// </summary>
        [DataMember(Name = "timekeeperId")]
        public Guid TimekeeperId { get; set; }

        /// <summary>
        /// The unit of the duration is not stated here. Senders and receivers must agree on it.
        /// </summary>
        [DataMember(Name = "duration")]
        public Decimal Duration { get; set; }

    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSaveBillableEvent : CBAPIResponseBase
    {
        /// <summary>
        /// This is Guid.Empty if the save did not yield an event.
        /// </summary>
        [DataMember(Name = "billableEventId")]
        public Guid BillableEventId { get; set; }
    }

    /// <summary>
    /// Response CBAPI AutoTimeCaptureSettings
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseAutoTimeCaptureSettings : CBAPIResponseBase
    {
        /// <summary>
        /// This is null when no settings are returned. All the settings inside are value types, so
        /// members that are not sent read as false or 0.
        /// </summary>
        [DataMember(Name = "autoTimeCaptureSettings")]
        public CBAPIAutoTimeCaptureSettings AutoTimeCaptureSettings { get; set; }
    }

    /// <summary>
    /// CBAPI AutoTimeCaptureSettings model
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIAutoTimeCaptureSettings
    {
        /// <summary>
        /// Enable Automated Time Capture(ATC/True Timer) which creates automated and
        /// configurable time entries as users work in their documents.
        /// </summary>
        [DataMember(Name = "enableAutomatedTimeCapture")]
        public Boolean EnableAutomatedTimeCapture { get; set; }

        /// <summary>
        /// Enable Secure Chat System
        /// User will be able to fill-in texting gaps in the activity log.
        /// </summary>
        [DataMember(Name = "enableSecureChatSystem")]
        public Boolean EnableSecureChatSystem { get; set; }

        /// <summary>
        /// Seconds the texting window can remain open and idle before the
        /// texting session ends
        /// </summary>
        [DataMember(Name = "secureChatTextMessageClusterTime")]
        public Double SecureChatTextMessageClusterTime { get; set; }

        /// <summary>
        /// BillableEvents (in seconds) that occur on specific matters, such as email and text, are always
        /// whole time units (ie. 6, 360, etc). This is the minimum amount to increment
        /// the BillableEvent when the emailing timer ends.
        /// </summary>
        [DataMember(Name = "emailBillableEventMinimumTime")]
        public Double EmailBillableEventMinimumTime { get; set; }

        /// <summary>
        /// Text billable events minimum time
        /// </summary>
        [DataMember(Name = "textMessageBillableEventMinimumTime")]
        public Double TextMessageBillableEventMinimumTime { get; set; }

        /// <summary>
        /// Phone billable events minimum time
        /// </summary>
        [DataMember(Name = "phoneCallBillableEventMinimumTime")]
        public Double PhoneCallBillableEventMinimumTime { get; set; }

        /// <summary>
        /// Default duration for all-day billable event activities
        /// </summary>
        [DataMember(Name = "billableEventAllDayActivitiesDefaultDuration")]
        public Double BillableEventAllDayActivitiesDefaultDuration { get; set; }
    }

    /// <summary>
    /// API Matter Model
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatterResponse : CBAPIResponseBase
    {
        /// <summary>
        /// This is null when no matter is found.
        /// </summary>
        [DataMember(Name = "matter")]
        public CBAPIMatter Matter { get; set; }
    }

    /// <summary>
    /// CBAPI multi-matter response object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMattersResponse : CBAPIResponseBase
    {
        /// <summary>
        /// This is an array, so it may be null or empty when nothing matches.
        /// </summary>
        [DataMember(Name = "matters")]
        public CBAPIMatter[] Matters { get; set; }
    }

    /// <summary>
    /// This class has no summary. It maps each key under "emails" to the matters matched for it.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatchedMattersResponse : CBAPIResponseBase
    {
        /// <summary>
        /// Under the default WCF JSON serializer, a Dictionary is written as an array of Key/Value
        /// objects, not as a JSON object. Clients must read it in that shape. Duplicate keys cannot
        /// be represented.
        /// </summary>
        [DataMember(Name = "emails")]
        public Dictionary<string, CBAPIMatter[]> EmailMatterXRefs { get; set; }
    }

    /// <summary>
    /// CBAPI Matter Email XRef Identifications
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatterEmailXRef
    {
        /// <summary>
        /// The C# name differs from the wire name "graphId". Keep the Name value when renaming the
        /// property.
        /// </summary>
        [DataMember(Name = "graphId")]
        public string GraphEmailId { get; set; }

        /// <summary>
        /// Matter IDs are strings here, while most of the other models use Guid.
        /// </summary>
        [DataMember(Name = "matterIds")]
        public string[] MatterIds { get; set; }
    }

    /// <summary>
    /// Matter Email XRef request object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatterEmailXRefRequest
    {
        /// <summary>
        /// This array may be null or empty. Nothing here checks for duplicate email IDs.
        /// </summary>
        [DataMember(Name = "emails")]
        public CBAPIMatterEmailXRef[] EmailMatterXRefs { get; set; }
    }

    /// <summary>
    /// The request object to update the sharepoint site
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIMatterUpdateSharepointSiteRequest
    {
        /// <summary>
        /// The new sharepoint site url
        /// </summary>
        [DataMember(Name = "sharepointSite")]
        public string SharepointSite { get; set; }

        /// <summary>
        /// The groupId of the sharepoint site
        /// </summary>
        [DataMember(Name = "groupId")]
        public string GroupId { get; set; }
    }

    /// <summary>
    /// The matter document columns response object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiMatterDocumentColumnsResponse : CBAPIResponseBase
    {
        /// <summary>
        /// The visible columns arrive as one string, not a list. Any splitting is up to the caller.
        /// </summary>
        [DataMember(Name = "visibleColumns")]
        public string VisibleColumns { get; set; }
    }

    /// <summary>
    /// The azure sql docusign documentEnvelope map
    /// </summary>

    [DataContract(Namespace = "www.torlaro.com")]
    public class CBAPIDocumentEnvelopeMap
    {
        /// <summary>
        /// The DataMember attributes here have no Name, so the wire names are the property names
        /// exactly as cased. Renaming a property changes the contract. The contract namespace on
        /// this class is all lowercase, unlike the other classes, and is part of its identity in
        /// XML.
        /// </summary>
        [DataMember]
        public String documentId { get; set; }

        [DataMember]
        public String documentName { get; set; }

        [DataMember]
        public String matterId { get; set; }

        /// <summary>
        /// This is a Guid here, but the envelopeId member on Data is a string. Conversions between
        /// them must allow for both forms.
        /// </summary>
        [DataMember]
        public Guid envelopeId { get; set; }
    }

    /// <summary>
    ///the docusign envelope object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIDocuSignEnvelope
    {
        /// <summary>
        /// This wraps the envelope payload under a "data" member. It is null if that member is
        /// missing.
        /// </summary>
        [DataMember(Name = "data")]
        public Data data { get; set; }
    }

    /// <summary>
    /// The DataContract name defaults to the class name "Data". Renaming the class changes the XML
    /// contract name even though the JSON member names stay the same.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class Data
    {
        /// <summary>
        /// This may be null if the payload has no summary.
        /// </summary>
        [DataMember(Name = "envelopeSummary")]
        public DocuSignEnvelopeSummary envelopeSummary { get; set; }

        /// <summary>
        /// Account and user IDs are kept as strings exactly as received.
        /// </summary>
        [DataMember(Name = "accountId")]
        public String accountId { get; set; }

        [DataMember(Name = "userId")]
        public String userId { get; set; }

        /// <summary>
        /// This is a string here, unlike the Guid in the document map.
        /// </summary>
        [DataMember(Name = "envelopeId")]
        public String envelopeId { get; set; }

    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class DocuSignEnvelopeSummary
    {
        /// <summary>
        /// The status is a free string with no enum, so any value received is accepted.
        /// </summary>
        [DataMember(Name = "status")]
        public String status { get; set; }

        /// <summary>
        /// All date-times in the summary are strings, kept exactly as received and not parsed.
        /// </summary>
        [DataMember(Name = "createdDateTime")]
        public String createdDateTime { get; set; }

        [DataMember(Name = "lastModifiedDateTime")]
        public String lastModifiedDateTime { get; set; }

        [DataMember(Name = "statusChangedDateTime")]
        public String statusChangedDateTime { get; set; }

        [DataMember(Name = "expireDateTime")]
        public String expireDateTime { get; set; }

        /// <summary>
        /// This is false when not sent, which is the same as expiry being disabled.
        /// </summary>
        [DataMember(Name = "expireEnabled")]
        public bool expireEnabled { get; set; }

        /// <summary>
        /// This may be null when the payload has no sender.
        /// </summary>
        [DataMember(Name = "sender")]
        public DocuSignSender sender { get; set; }

        /// <summary>
        /// The type name is used exactly as spelled. Renaming the type changes the XML contract
        /// name.
        /// </summary>
        [DataMember(Name = "recipients")]
        public DocuSignRecepients recipients { get; set; }

    }

    /// <summary>
    /// Only the sender's user name is read from the payload.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class DocuSignSender
    {
        /// <summary>
        /// This may be null if the field is absent.
        /// </summary>
        [DataMember(Name = "userName")]
        public String userName { get; set; }

    }

    /// <summary>
    /// This holds only the signer recipients. Other recipient kinds in the payload are ignored on
    /// deserialization.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class DocuSignRecepients
    {
        /// <summary>
        /// This is null or empty when there are no signers.
        /// </summary>
        [DataMember(Name = "signers")]
        public DocuSignSigner[] signers { get; set; }
    }

    /// <summary>
    /// The string members are kept exactly as received.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class DocuSignSigner
    {
        /// <summary>
        /// This may be null.
        /// </summary>
        [DataMember(Name = "name")]
        public String name { get; set; }

        /// <summary>
        /// This is each signer's own status, separate from the envelope status.
        /// </summary>
        [DataMember(Name = "status")]
        public String status { get; set; }

        /// <summary>
        /// This is a string and may be empty for signers who have not signed.
        /// </summary>
        [DataMember(Name = "signedDateTime")]
        public String signedDateTime { get; set; }

        /// <summary>
        /// This may be null.
        /// </summary>
        [DataMember(Name = "userId")]
        public String userId { get; set; }
    }

    /// <summary>
    /// Query Document sign status cloud service response object
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIDocumentSignedStatusResponse: CBAPIResponseBase
    {
        /// <summary>
        /// Status of the signed document
        /// </summary>
        [DataMember(Name = "status")]
        public DocuSignDocumentStatus Status { get; set; }
    }

    /// <summary>
    /// This is the multi-document form of the signed-status response.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiDocumentsSignedStatusResponse : CBAPIResponseBase
    {
        /// <summary>
        /// Array for status of the signed document
        /// </summary>
        [DataMember(Name = "statuses")]
        public DocuSignDocumentStatus[] Statuses { get; set; }
    }

    /// <summary>
    /// DocuSign authentication token URL response
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIDocuSignAuthTokenResponse : CBAPIResponseBase
    {

        /// <summary>
        /// These wire names follow the OAuth 2.0 token response field names, so they must stay
        /// snake_case.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string Access_token { get; set; }

        /// <summary>
        /// This is usually "Bearer" under OAuth 2.0.
        /// </summary>
        [DataMember(Name = "token_type")]
        public string Token_type { get; set; }

        /// <summary>
        /// This may be null if no refresh token is issued.
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string Refresh_token { get; set; }

        /// <summary>
        /// Under OAuth 2.0 this is a lifetime in seconds, counted from when the token was issued.
        /// For example, 3600 means one hour.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int Expires_in { get; set; }

        /// <summary>
        /// This is not a standard OAuth field. As a non-nullable DateTime, it is DateTime.MinValue
        /// when absent.
        /// </summary>
        [DataMember(Name = "expires_time")]
        public DateTime Expires_time { get; set; }

    }
}
