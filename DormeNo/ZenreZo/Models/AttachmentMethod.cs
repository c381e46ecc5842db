namespace ZenreZo.Models
{
    /// <summary>
    /// How queued mails reach the server: Automatic shares the root queue and links by address;
    /// ManualForceRelationship is the user's choice, uploaded from its own batch and linked to the
    /// item given (or picked afterwards).
    /// </summary>
    public enum AttachmentMethod
    {
        Automatic = 0,
        ManualForceRelationship = 1
    }
}
