namespace Mesa
{
	/// <summary>How clients may pay online (GeneralPaymentObjectSettings.PermittedTender holds the name).</summary>
	public enum PermittedTender
	{
		CreditCard,
		eCheckACH,
		Both
	}
}
