/*
 * Holds time and expense entry options as plain properties; nothing in the type reads, checks or
 * derives them. Because it is [Serializable], its backing fields go with it when serialized, so
 * every property type added here must be serializable too.
 */
using System;

namespace MesaUtilities
{
   /// <summary>
   /// The time/expense entry settings of a billable object (or the system), read from its TimeExpenseSettings_* settings.
   /// </summary>
   [Serializable()]
   public class TimeExpenseSettings
   {
      public bool AlwaysShowAllTimeInputFields { get; set; }
      public string BillingCodeDropDownLabel { get; set; }
      public string SecondaryCodeDropDownLabel { get; set; }
      public bool RequireSecondaryCode { get; set; }
      public bool ShowSecondaryCodeDropDown { get; set; }
      public bool ShowBillingCodeDropDown { get; set; }
      public string DefaultTimeCode { get; set; }
      public string DefaultSecondaryCode { get; set; }
      public string DefaultHardCostExpenseCode { get; set; }
      public string DefaultSoftCostExpenseCode { get; set; }
      public int BillingCodeClass { get; set; }
      public int SecondaryCodeClass { get; set; }
      public bool ShowDocument { get; set; }
      /// <summary>
      /// Starts true on a new instance. Every other bool here starts false, the ints start at 0 and
      /// the strings start null.
      /// </summary>
      public bool ShowPrivateNotes { get; set; } = true;
      public int Terms { get; set; }
   }
}
