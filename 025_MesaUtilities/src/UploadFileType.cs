using System.ComponentModel;

namespace MesaUtilities
{
    public enum UploadFileType
    {
        Invalid = -1,
        [Description("ACT! 2005-2010 (v7-v12)")]
        ACT,
        [Description("CSV")]
        CSV,
        [Description("Attachments")]
        Attachment,
        [Description("Goldmine 6.X")]
        GoldMine,
        [Description("DBF")]
        DBF,
        [Description("DBT")]
        DBT,
        [Description("Goldmine Fields")]
        GoldMineFields,
        [Description("E-mail Attachment")]
        MailAttachment,
        [Description("Temporal E-mail Attachment")]
        TempMailAttachment,
        [Description("MSG")]
        MSG
    }
}
