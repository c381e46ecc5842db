namespace MesaUtilities
{
	/// <summary>
	/// Object types of stored records that the client, the server and the file store name. Activities
	/// (tasks and appointments) are the activity log; 16 is the e-mail type whose create right the
	/// server checks before it takes an uploaded e-mail, and an e-mail's stored message file is filed
	/// under it; 18 is the history type (as CbObjectTypes.History).
	/// </summary>
	public enum MesaObjectType
	{
		User = Concepts.User,
		ActivityLog = MesaTypesBase.Activity,
		Attachment = MesaTypesBase.Attachment,
		Email = 16,
		Mail = Email,
		// The names the related notes list uses.
		NOTE = MesaTypesBase.Notes,
		EMAIL = Email,
		HISTORY = 18,
		Entity = MesaTypesBase.Contact,
		Activity = MesaTypesBase.Activity
	}
}
