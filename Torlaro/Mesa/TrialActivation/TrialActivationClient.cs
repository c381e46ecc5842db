namespace Mesa.TrialActivation
{
	using System.CodeDom.Compiler;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.Services;
	using System.Web.Services.Description;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void CreateTrialCompletedEventHandler(object sender, CreateTrialCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void GetTrialPeriodCompletedEventHandler(object sender, GetTrialPeriodCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void IsEmailTakenCompletedEventHandler(object sender, IsEmailTakenCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void IsSubdomainTakenCompletedEventHandler(object sender, IsSubdomainTakenCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void SubDomainExistsCompletedEventHandler(object sender, SubDomainExistsCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void GetTrialDomainCompletedEventHandler(object sender, GetTrialDomainCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
	public delegate void ActivateTrialCompletedEventHandler(object sender, ActivateTrialCompletedEventArgs e);
}
