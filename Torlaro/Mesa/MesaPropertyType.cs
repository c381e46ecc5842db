namespace Mesa
{
    /// <summary>
    /// Item types the related notes list reads and writes. An e-mail's subject is its name item
    /// (the server files a message's subject as 1026). A note's text is the description item
    /// (1211), where history records carry their text too.
    /// </summary>
    public enum MesaPropertyType
    {
        TNOTENOTE = 1211,
        TEMAILSUBJECT = 1026
    }
}
