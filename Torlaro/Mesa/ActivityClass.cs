using System;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The image keys of the two classes of activity: appointments have their own image, tasks show the
	/// activity type's image.
	/// </summary>
	public static class ActivityClass
	{
		public const string Appointment = "Appointment";
		public const int Task = MesaTypesBase.Activity;
	}

	/// <summary>
	/// The object types of the lists the calendar works with, by the list's name.
	/// </summary>
	public enum ListType
	{
		Activity = MesaTypesBase.Activity
	}

	/// <summary>
	/// The lists told to pack their results after the calendar deletes activities: Next, the list of the
	/// coming activities, lists object type Activity.
	/// </summary>
	public enum ListId
	{
		Next = MesaTypesBase.Activity
	}
}
