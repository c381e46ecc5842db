// Completion arguments of the trial activation web service calls (TrialActivationClient.cs names them).
namespace Mesa.TrialActivation
{
	using System;
	using System.ComponentModel;

	public partial class CreateTrialCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// Being internal, only code in this assembly creates these arguments; the base class keeps
		/// error, cancelled and userState, which a completion handler reads back as Error,
		/// Cancelled and UserState.
		/// </summary>
		internal CreateTrialCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class GetTrialPeriodCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// A handler should check Error and Cancelled before anything else here; the base class's
		/// RaiseExceptionIfNecessary throws when either is set.
		/// </summary>
		internal GetTrialPeriodCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class IsEmailTakenCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// error stays null when the call succeeded, and userState comes back as the caller passed
		/// it, so several pending calls can be told apart.
		/// </summary>
		internal IsEmailTakenCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class IsSubdomainTakenCompletedEventArgs : AsyncCompletedEventArgs
	{
		internal IsSubdomainTakenCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class SubDomainExistsCompletedEventArgs : AsyncCompletedEventArgs
	{
		internal SubDomainExistsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class GetTrialDomainCompletedEventArgs : AsyncCompletedEventArgs
	{
		internal GetTrialDomainCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	public partial class ActivateTrialCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// Like the other six, it adds nothing to the base constructor.
		/// </summary>
		internal ActivateTrialCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}
}
