namespace GartaTec
{
	/// <summary>The "nothing chosen" values the report criteria store for a report's source.</summary>
	public static class AgentDefs
	{
		/// <summary>The stored query of a report: None (-1) when it runs on its criteria alone.</summary>
		public enum QueryOptions
		{
			None = -1
		}

		/// <summary>The activity kinds of an activity report (ReportActivityTypes).</summary>
		public enum ActivityTypes
		{
			None = ReportActivityTypes.None
		}
	}
}
