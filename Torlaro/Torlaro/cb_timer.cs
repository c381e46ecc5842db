/*
 * Declares the timer start and stop responses. The stop-status contract extends the stop contract,
 * so it serializes the elapsed time and timer id together with is-stopped.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;

namespace Torlaro {
    [DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIResponseStartTimer: CBAPIResponseBase {
        /// <summary>
        /// These keys are hyphenated, unlike the camelCase keys in the other contracts, so clients
        /// must read "timer-id" and "start-time" exactly as written.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "timer-id")]
        public Guid TimerId { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "start-time")]
        public string StartTime { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIResponseStopTimer: CBAPIResponseBase {
        [System.Runtime.Serialization.DataMember(Name = "elapsed-time")]
        public decimal ElapsedTime { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "timer-id")]
        public Guid TimerId { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseStopTimerStatus: CBAPIResponseStopTimer {
        [System.Runtime.Serialization.DataMember(Name="is-stopped")]
        public bool IsStopped {get;set;}
    }
}
