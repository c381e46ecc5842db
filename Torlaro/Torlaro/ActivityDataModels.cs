/*
 * Wire contracts for creating an activity: the request adds a type, subject, location, start and
 * end dates, an all-day flag, the scheduling user and the scheduled users to the inherited session
 * id. The response returns the new activity's Guid alongside the inherited error code and text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestActivityCreate : CBAPIRequestBase
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "location")]
        public string Location { get; set; }

        /// <summary>
        /// The dates are plain strings, so their format is whatever the caller writes; nothing here
        /// parses or checks them.
        /// </summary>
        [DataMember(Name = "start-date")]
        public string StartDate { get; set; }

        [DataMember(Name = "end-date")]
        public string EndDate { get; set; }

        [DataMember(Name = "all-day-event")]
        public bool AllDayEvent { get; set; }

        [DataMember(Name = "schedule-by")]
        public Guid ScheduleBy { get; set; }

        [DataMember(Name = "schedule-for")]
        public List<Guid> ScheduleFor { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseActivityCreate : CBAPIResponseBase
    {
        [DataMember(Name = "activity-id")]
        public Guid ActivityID { get; set; }
    }
}
