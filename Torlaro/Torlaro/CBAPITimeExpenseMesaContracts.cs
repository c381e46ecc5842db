/*
 * Contracts for saving a time or expense entry and for fetching related data. The save request
 * stands alone, with camelCase names and no session id. Its response and the info request use the
 * hyphenated base contracts, and the info request names a billable, a product and an entry date
 * string. CBAPIItemResponse returns its items as an array rather than the lists used by the other
 * responses.
 */
using System;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIItemResponse : CBAPIResponseBase
    {
        [DataMember(Name = "items")]
        public CBAPIItem[] Items { get; set; }

    }

    /// <summary>
    /// Does not derive from CBAPIRequestBase, so it carries no session id, and its wire names are
    /// camelCase unlike the hyphenated ones elsewhere.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSaveTimeExpense
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "timeExpenseType")]
        public int TimeExpenseType { get; set; }

        [DataMember(Name = "entryDate")]
        public string EntryDate { get; set; }

        [DataMember(Name = "matterId")]
        public Guid MatterId { get; set; }

        /// <summary>
        /// The billing code, secondary code and timer ids are nullable Guids and can be sent as
        /// null, but the matter, location and timekeeper Guids always carry a value.
        /// </summary>
        [DataMember(Name = "billingCodeId")]
        public Guid? BillingCodeId { get; set; }

        [DataMember(Name = "billingCodeName")]
        public string BillingCodeName { get; set; }

        [DataMember(Name = "secondaryCodeId")]
        public Guid? SecondaryCodeId { get; set; }

        [DataMember(Name = "locationCodeId")]
        public Guid LocationCodeId { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "notes")]
        public string Notes { get; set; }

        [DataMember(Name = "timekeeperId")]
        public Guid TimekeeperId { get; set; }

        [DataMember(Name = "hasTimekeeperChanged")]
        public bool HasTimekeeperChanged { get; set; }

        [DataMember(Name = "isNonBillable")]
        public bool IsNonBillable { get; set; }

        [DataMember(Name = "hideFromInvoice")]
        public bool HideFromInvoice { get; set; }

        [DataMember(Name = "hideRates")]
        public bool HideRates { get; set; }

        [DataMember(Name = "rateType")]
        public MesaUtilities.BillingRateTypes RateType { get; set; }

        [DataMember(Name = "rate")]
        public decimal Rate { get; set; }

        [DataMember(Name = "actualRate")]
        public decimal ActualRate { get; set; }

        [DataMember(Name = "isFlatRate")]
        public bool IsFlatRate { get; set; }

        [DataMember(Name = "isTaxable")]
        public bool IsTaxable { get; set; }

        [DataMember(Name = "actualQuantity")]
        public decimal ActualQuantity { get; set; }

        /// <summary>
        /// DurationHours is an int, unlike the decimal quantity fields, so it cannot hold a
        /// fraction.
        /// </summary>
        [DataMember(Name = "durationHours")]
        public int DurationHours { get; set; }

        [DataMember(Name = "creditQuantity")]
        public decimal CreditQuantity { get; set; }

        [DataMember(Name = "quantity")]
        public decimal Quantity { get; set; }

        [DataMember(Name = "timerId")]
        public Guid? TimerId { get; set; }

        /// <summary>
        /// The property name adds "Hours" but the wire name is rawQuantity, so code that reads the
        /// JSON or XML directly must use the wire name.
        /// </summary>
        [DataMember(Name = "rawQuantity")]
        public decimal RawQuantityHours { get; set; }

        /// <summary>
        /// The initializer matches the bool default; DataContractSerializer does not run
        /// initializers when it deserializes, so a missing member still reads as false.
        /// </summary>
        [DataMember(Name = "userEditedWorkedHours")]
        public bool UserEditedWorkedHours { get; set; } = false;
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSaveTimeExpense : CBAPIResponseBase
    {
        /// <summary>
        /// This wire name is hyphenated, unlike the request's camelCase names, and matches the base
        /// error fields.
        /// </summary>
        [DataMember(Name = "entry-id")]
        public Guid EntryId { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestTimeExpenseInfo : CBAPIRequestBase
    {
        [DataMember(Name = "billable-id")]
        public Guid BillableId { get; set; }

        [DataMember(Name = "product-id")]
        public Guid ProductId { get; set; }

        [DataMember(Name = "entry-date")]
        public string EntryDate { get; set; }
    }
}
