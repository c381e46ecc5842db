namespace MesaUtilities
{
	/// <summary>
	/// Object types of stored records that the client and the file store name. Activities (tasks and
	/// appointments) are the activity log; 16 is the e-mail type whose create right the server checks
	/// before it takes an uploaded e-mail, and an e-mail's stored message file is filed under it.
	/// </summary>
	public enum MesaObjectType
	{
		ActivityLog = MesaTypesBase.Activity,
		Attachment = MesaTypesBase.Attachment,
		Email = 16,
		Mail = Email
	}
}
