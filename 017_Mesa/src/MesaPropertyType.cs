namespace Mesa
{
    /// <summary>
    /// Item types the related notes list reads and writes. An e-mail's subject is its name item
    /// (the server files a message's subject as 1026). A note's text is the note type's own first
    /// field: an object type's fields start with its type number (event 5: 501...; e-mail 16:
    /// 1601...), and the note type is 6; history records carry their text in the same field.
    /// </summary>
    public enum MesaPropertyType
    {
        TNOTENOTE = 601,
        TEMAILSUBJECT = 1026
    }
}
