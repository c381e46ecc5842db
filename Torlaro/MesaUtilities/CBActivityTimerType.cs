namespace MesaUtilities
{
	/// <summary>Tier of an activity timer (ATC timer): 0 - Activity, 1 - Daily Report, 2 - 2 Minute Mark.</summary>
	public enum CBActivityTimerType
	{
		Activity = 0,
		DailyReport = 1,
		TwoMinuteMark = 2
	}
}
