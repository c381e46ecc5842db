/*
 * Carries the settings and progress of one batch job: its type, id, state, times, user ids,
 * counts, error text and an optional status DataSet. Finished and ReadyToRun are derived from
 * State and the paused flag. The Paused setter both checks State and changes it, so state changes
 * and pause changes interact. The copy constructor duplicates the fields, and ConvertDates shifts
 * every set DateTime between local and universal time in place.
 */
using System;

namespace MesaUtilities
{
	/// <summary>
	/// This object holds the params for the CB Batch Manager Interface.
	/// </summary>
	[Serializable]
	public class CBBatchJobInfo
	{
		public BatchJobType BatchJobType
		{
			get { return batchJobType; }
			set { batchJobType = value; }
		}

		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public BatchJobState State
		{
			get { return jobState; }
			set { jobState = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Only Terminated and Completed count as finished.
		/// </summary>
		public bool Finished
		{
			get { return State == BatchJobState.Terminated || State == BatchJobState.Completed; }
		}

		/// <summary>
		/// A job can run only when it is not paused and its state is Ready or Running, so a paused
		/// Running job yields false.
		/// </summary>
		public bool ReadyToRun
		{
			get { return (!paused) && (State == BatchJobState.Ready || State == BatchJobState.Running); }
		}

		public bool Paused
		{
			get { return paused; }
			set 
			{ 
				// the paused flag can only change while the job is not finished
				if (!Finished)
				{
					// a job that was paused goes back to ready
					if (paused)
					{
						// This runs on any assignment made while paused, whether the new value is
						// true or false. Example: pausing a Running job keeps it Running, and any
						// later assignment to Paused moves it to Ready.
						jobState = BatchJobState.Ready;
					}
					paused = value;
				}
			}
		}

		public Guid MesaUserId
		{
			get { return mesaUserId; }
			set { mesaUserId = value; }
		}

		public DateTime SubmitTime
		{
			get { return submitTime; }
			set { submitTime = value; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public DateTime StopTime
		{
			get { return stopTime; }
			set { stopTime = value; }
		}

		public DateTime StartTimeScheduled
		{
			get { return startTimeScheduled; }
			set { startTimeScheduled = value; }
		}

		public DateTime StopTimeScheduled
		{
			get { return stopTimeScheduled; }
			set { stopTimeScheduled = value; }
		}

		public TimeSpan MaximumTimeToRun
		{
			get { return maximumTimeToRun; }
			set { maximumTimeToRun = value; }
		}

		public DateTime PauseTimeScheduled
		{
			get { return pauseTimeScheduled; }
			set { pauseTimeScheduled = value; }
		}

		public Guid HistoryRecordId
		{
			get { return historyRecordId; }
			set { historyRecordId= value; }
		}
		
		public Guid MesaUserIdThatStoppedJob
		{
			get { return mesaUserIdThatStoppedJob; }
			set { mesaUserIdThatStoppedJob = value; }
		}

		public string ErrorText
		{
			get { return errorText; }
			set { errorText = value; }
		}

		public int TotalCount
		{
			get { return totalCount; }
			set { totalCount = value; }
		}

		public int ProcessedCount
		{
			get { return processedCount; }
			set { processedCount = value; }
		}

		/// <summary>
		/// The copy constructor gives a copy its own DataSet through DataSet.Copy instead of
		/// sharing this reference.
		/// </summary>
		public System.Data.DataSet DsBatchStatus = null;

		/// <summary>
		/// The defaults mark an unset job: Invalid type and state, empty Guids, DateTime.MinValue
		/// for times (which ConvertDates skips), and a zero span and zero counts.
		/// </summary>
		protected BatchJobType batchJobType = BatchJobType.Invalid;
		protected Guid id = Guid.Empty;
		protected BatchJobState jobState = BatchJobState.Invalid;
		protected string description = string.Empty;
		protected bool paused = false;
		protected Guid mesaUserId = Guid.Empty;
		protected DateTime submitTime = DateTime.MinValue;
		protected DateTime startTime = DateTime.MinValue;
		protected DateTime stopTime = DateTime.MinValue;
		protected DateTime startTimeScheduled = DateTime.MinValue;
		protected DateTime stopTimeScheduled = DateTime.MinValue;
		protected TimeSpan maximumTimeToRun = TimeSpan.Zero;
		protected DateTime pauseTimeScheduled = DateTime.MinValue;
		protected Guid historyRecordId = Guid.Empty;
		protected Guid mesaUserIdThatStoppedJob = Guid.Empty;
		protected string errorText = string.Empty;
		protected int totalCount = 0;
		protected int processedCount = 0;

		public CBBatchJobInfo()
		{
		}

		/// <summary>
		/// Copy this object
		/// </summary>
		/// <param name="copyFrom">The CBBatchJobInfo object that contains the information from which to copy</param>
		public CBBatchJobInfo(CBBatchJobInfo copyFrom)
		{
			// State is assigned before Paused, so the Paused setter sees the copied state. For a
			// Terminated or Completed source the setter ignores the value and the copy stays
			// unpaused. Otherwise this new object's paused flag starts false, so the setter keeps
			// State as copied.
			batchJobType		= copyFrom.batchJobType;
			Id					= copyFrom.Id;
			State				= copyFrom.State;
			Description			= copyFrom.Description;
			Paused				= copyFrom.Paused;
			MesaUserId			= copyFrom.MesaUserId;
			SubmitTime			= copyFrom.SubmitTime;
			StartTime			= copyFrom.StartTime;
			StopTime			= copyFrom.StopTime;
			StartTimeScheduled	= copyFrom.StartTimeScheduled;
			StopTimeScheduled	= copyFrom.StopTimeScheduled;
			maximumTimeToRun	= copyFrom.maximumTimeToRun;
			PauseTimeScheduled	= copyFrom.PauseTimeScheduled;
			HistoryRecordId		= copyFrom.historyRecordId;
			MesaUserIdThatStoppedJob = copyFrom.MesaUserIdThatStoppedJob;
			TotalCount			= copyFrom.totalCount;
			ProcessedCount		= copyFrom.processedCount;
			errorText			= copyFrom.ErrorText;

			// A null source DataSet leaves DsBatchStatus null; otherwise the copy holds its own
			// DataSet with the same structure and data.
			if (copyFrom.DsBatchStatus != null)
				DsBatchStatus	= copyFrom.DsBatchStatus.Copy();
		}

		/// <summary>
		/// Passing true converts to local time and false converts to UTC. DateTime.MinValue marks
		/// an unset time and is skipped, so it remains a sentinel instead of being shifted, and
		/// MaximumTimeToRun is a span and is left alone. ToLocalTime treats an Unspecified value as
		/// UTC and ToUniversalTime treats it as local. After one call each converted value carries
		/// a Kind, so a second call in the same direction changes nothing.
		/// </summary>
		public void ConvertDates(bool local)
		{
			if (local)
			{
				if (SubmitTime != DateTime.MinValue)
					SubmitTime = SubmitTime.ToLocalTime();
				if (StartTime != DateTime.MinValue)
					StartTime = StartTime.ToLocalTime();
				if (StopTime != DateTime.MinValue)
					StopTime = StopTime.ToLocalTime();
				if (StartTimeScheduled != DateTime.MinValue)
					StartTimeScheduled = StartTimeScheduled.ToLocalTime();
				if (StopTimeScheduled != DateTime.MinValue)
					StopTimeScheduled = StopTimeScheduled.ToLocalTime();
				if (PauseTimeScheduled != DateTime.MinValue)
					PauseTimeScheduled = PauseTimeScheduled.ToLocalTime();
			}
			else
			{
				if (SubmitTime != DateTime.MinValue)
					SubmitTime = SubmitTime.ToUniversalTime();
				if (StartTime != DateTime.MinValue)
					StartTime = StartTime.ToUniversalTime();
				if (StopTime != DateTime.MinValue)
					StopTime = StopTime.ToUniversalTime();
				if (StartTimeScheduled != DateTime.MinValue)
					StartTimeScheduled = StartTimeScheduled.ToUniversalTime();
				if (StopTimeScheduled != DateTime.MinValue)
					StopTimeScheduled = StopTimeScheduled.ToUniversalTime();
				if (PauseTimeScheduled != DateTime.MinValue)
					PauseTimeScheduled = PauseTimeScheduled.ToUniversalTime();
			}
		}
	}
}
