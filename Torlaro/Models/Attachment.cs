/*
 * Carries the inputs for completing an activity (status choices, dates, notes and follow-up
 * options) and the result of turning an activity into a billing entry.
 */
using System;
using MesaUtilities;
using Newtonsoft.Json.Linq;

namespace Models
{
    public class ActivityCompleteModel {
        public Guid ActivityId { get; set; }
        public string CompleteDate { get; set; }
        public string Status { get; set; }
        public string[] StatusList { get; set; }
        public bool AddHistory { get; set; }
        public string Notes { get; set; }
        public string FollowUpPrefix { get; set; }
        public bool AddFollowup { get; set; }
        public string OccurrenceDate { get; set; }
    }
    
    public class ActivityToBillingModel
    {
        public bool Success { get; set; }
        public Guid ObjectId { get; set; }
        public int ObjectType { get; set; }
        public string Name { get; set; }
        public decimal Duration { get; set; }
        /// <summary>
        /// Starts every instance unsuccessful, with Guid.Empty, an object type of -1, an empty name
        /// and zero duration, so unfilled results never hold a null Name.
        /// </summary>
        public ActivityToBillingModel()
        {
            this.Success = false;
            this.ObjectId = Guid.Empty;
            this.ObjectType = -1;
            this.Name = "";
            this.Duration = 0;
        }
    }
}
