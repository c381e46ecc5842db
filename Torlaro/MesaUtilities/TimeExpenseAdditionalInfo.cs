using System;
using System.Xml.Serialization;

namespace MesaUtilities
{
   /// <summary>
   /// TimeExpenseAdditionalInfo2 contains expanded data about a time/expense entry, such as the
   /// billing rate applied and where that rate came from.
   /// </summary>
   [Serializable()]
   public class TimeExpenseAdditionalInfo2
   {
      #region Public Properties

      /// <summary>
      /// The rate applied to the time/expense entry
      /// </summary>
      public decimal BillingRate { get; set; }

      /// <summary>
      /// The billing rate type for the time/expense entry
      /// </summary>
      public BillingRateTypes RateType { get; set; }

      /// <summary>
      /// The source rate table id for the time/expense entry
      /// </summary>
      public Guid SourceRateTableId { get; set; }

      /// <summary>
      /// The staff category associated with the source rate table
      /// </summary>
      public string StaffCategory { get; set; }

      /// <summary>
      /// TimeExpenseSettings contain various fields that are associated with a time/expense entry
      /// </summary>
      public TimeExpenseSettings TimeExpenseSettings { get; set; }

      #endregion
   }

   /// <summary>
   /// BillingRateModel holds the billing rate data determined for a time/expense entry.
   /// </summary>
   public class BillingRateModel
   {
      #region Constructor

      /// <summary>
      /// Instantiates a new BillingRateModel
      /// </summary>
      public BillingRateModel()
      {
         // RateType is not set, so it stays default(BillingRateTypes), which is None (0), not
         // Invalid (-1).
         UserId = Guid.Empty;
         BillableId = Guid.Empty;
         ProductId = Guid.Empty;
         Date = string.Empty;
         BillingRate = 0.0M;
         SourceRateTableId = Guid.Empty;
      }

      /// <summary>
      /// Instantiates a instance of BillingRateModel
      /// </summary>
      /// <param name="productId">The associated product id</param>
      /// <param name="userId">The associated user id</param>
      /// <param name="billableId">The associated billable id</param>
      /// <param name="date">The time/expense entry date</param>
      public BillingRateModel(Guid productId, Guid userId, Guid billableId, string date)
      {
         // Date is kept as the caller's string. No format is checked here. RateType stays None
         // until SetBillingRateType matches a description.
         ProductId = productId;
         UserId = userId;
         BillableId = billableId;
         Date = date;
         BillingRate = 0.0M;
         SourceRateTableId = Guid.Empty;
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// The user id associated with the time/expense entry
      /// </summary>
      public Guid UserId { get; set; }

      /// <summary>
      /// The billable id associated with the time/expense entry
      /// </summary>
      public Guid BillableId { get; set; }

      /// <summary>
      /// The product id associated with the time/expense entry
      /// </summary>
      public Guid ProductId { get; set; }

      /// <summary>
      /// The rate type applied to the time/expense entry
      /// </summary>
      public BillingRateTypes RateType { get; set; }

      /// <summary>
      /// The rate applied to the time/expense entry
      /// </summary>
      public decimal BillingRate { get; set; }

      /// <summary>
      /// The source rate table selected for the time/expense entry
      /// </summary>
      public Guid SourceRateTableId { get; set; }

      /// <summary>
      /// The date of the time/expense entry
      /// </summary>
      public string Date { get; set; }

      #endregion

      #region Public Methods

      /// <summary>
      /// Converts a string to a BillingRateTypes enum and sets the result to the RateType property.
      /// RateType is used to determine what kind of rate is applied to the time/expense entry.
      /// </summary>
      /// <param name="rateSource">The BillingRateTypes string</param>
      public void SetBillingRateType(string rateSource)
      {
         BillingRateTypes type;

         // A null or empty source leaves RateType unchanged, as does a string that matches no
         // description.
         if (!string.IsNullOrEmpty(rateSource))
         {
            // Matching uses the [Description] text, not the member name. For example, "Group on
            // Matter Table" gives MatterGroup.
            if (MesaUtilsBase.GetEnumValueByDescription<BillingRateTypes>(rateSource, out type))
            {
               // A description was found, so set the RateType
               RateType = type;
            }
         }
      }

      #endregion
   }
}
