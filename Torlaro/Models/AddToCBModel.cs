/*
 * Data carriers for adding a scraped contact or company record, with no behavior beyond the
 * computed Name. The main model holds the record's details, often twice: as a raw string and as
 * parsed arrays of Phone, Experience, Skill and School. It also holds matches against existing
 * records, each with its call records, plus status messages and flags for which objects to create
 * or link. The caller fills every value; nothing here derives one property from another, except
 * Name.
 */
using MesaUtilities;
using System;
using System.Web;

namespace Models
{
    public class AddToCBModel
    {
        public CB_selvavan_dataType DataType { get; set; }
        public CB_Scrapper_Type ScrapperType { get; set; }
        
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string CompanyName { get; set; }

        public string Summary { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Each phone kind comes as a display string plus a Clean counterpart. Both are supplied by
        /// the caller, and nothing here derives one from the other.
        /// </summary>
        public string CleanPhone { get; set; }
        public string PhoneHome { get; set; }
        public string CleanPhoneHome { get; set; }
        public string PhoneMobile { get; set; }
        public string CleanPhoneMobile { get; set; }

        public string Fax { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// PhoneString and Phones, like the other string and array pairs below, are set
        /// independently and are not kept in sync by this model.
        /// </summary>
        public string PhoneString { get; set; }
        public Phone[] Phones { get; set; }

        public string EmailString { get; set; }
        public string[] Emails { get; set; }
        public string Picture { get; set; }
        public string ProfileUrl { get; set; }

        public string Locality { get; set; }
        public string ExperiencesString { get; set; }
        public Experience[] Experiences { get; set; }
        public string SkillsString { get; set; }
        public Skill[] Skills { get; set; }
        public string SchoolsString { get; set; }
        public School[] Schools { get; set; }

        public string Url { get; set; }
        public string Industry { get; set; }
        public string Employees { get; set; }
        public string Revenue { get; set; }
        public string Ownership { get; set; }
        public string Accountsite { get; set; }

        /// <summary>
        /// MatchedCount is a plain settable number and is not computed from the three match arrays.
        /// </summary>
        public int MatchedCount { get; set; }
        public EachMatchedItem[] MatchedContacts { get; set; }
        public EachMatchedItem[] MatchedCompanies { get; set; }
        public EachMatchedItem[] MatchedCandidates { get; set; }

        public bool IsError { get; set; }
        public string ErrorMsg { get; set; }
        public string SuccessMsg { get; set; }

        public string DataTypeTitle { get; set; }

        #region Build Data
        /// <summary>
        /// Read-only. The COMPANY data type uses CompanyName, and every other data type uses
        /// ContactName. The result is null if that property was never set.
        /// </summary>
        public string Name { get => DataType == CB_selvavan_dataType.COMPANY ? this.CompanyName : this.ContactName; }

        /// <summary>
        /// The main and linked objects each come as an id plus a Create flag. Nothing in this model
        /// checks that an id is present when its flag is false.
        /// </summary>
        public Guid MainObjectId { get; set; }
        public bool CreateMainObject { get; set; }
        public Guid LinkedObjectId { get; set; }
        public bool CreateLinkedObject { get; set; }

        public CB_selvavan_dataType MainObjectType { get; set; }
        #endregion

        #region TEST
        public bool Test { get; set; }
        #endregion

        #region CallRecord
        public CallRecord CallRecord { get; set; }
        #endregion

        #region Additional Data
        public bool SearchCandidate { get; set; }
        public bool CandidateIsContact { get; set; }
        #endregion

        #region ShowAddAsCandidate
        public bool ShowAddAsCandidate { get; set; }
        public bool AddAsCandidate { get; set; }
        public bool AddAsCandidateDefault { get; set; }

        #endregion
    }

    public class EachMatchedItem
    {
        public Guid ObjectId { get; set; }
        public int ObjectType { get; set; }
        public bool Inactive { get; set; }
        public string ContactName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CleanPhone { get; set; }
        /// <summary>
        /// Each matched record carries its own call records.
        /// </summary>
        public CallRecord[] CallRecords { get; set; }
    }

    public class CallRecord
    {
        public bool CreateCallRecord { get; set; }
        public Guid CallRecordId { get; set; }
        public int ObjectType { get; set; }
        public Guid CalleeId {get;set;}
        public int CalleeType {get;set;}
        public string Name {get;set;}
        public string PhoneNumber {get;set;}
        public string Note {get;set;}
        public string Result {get;set;}
        /// <summary>
        /// These dates are strings, so their format is whatever the producer writes.
        /// </summary>
        public string CallbackDate { get; set; }
        /// <summary>
        /// An int of milliseconds tops out at 2,147,483,647, roughly 24.8 days.
        /// </summary>
        public int DurationInMilliseconds { get; set; }
        public string CreationDate { get; set; }
    }

    public class Phone
    {
        public string Formatted { get; set; }
        public string Clean { get; set; }
        public CB_Scrapper_PhoneType Type { get; set; }
    }
    public class Experience
    {
        public string Title { get; set; }
        public string Company { get; set; }
        /// <summary>
        /// From and To are non-nullable DateTime values, so an absent date stays DateTime.MinValue.
        /// School keeps its dates as strings instead.
        /// </summary>
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string Locality { get; set; }
        public string Description { get; set; }
    }
    public class Skill
    {
        public string Name { get; set; }
        public string EndorseCount { get; set; }
    }


    public class School
    {
        public string Name { get; set; }
        public string Degree { get; set; }
        public string[] Majors { get; set; }
        public string To { get; set; }
        public string From { get; set; }
    }
}
