/*
 * File kinds accepted for upload, with Description attributes giving their display labels. Invalid
 * is -1, so the real kinds run from ACT at 0 to cbfutObjectAttachmentURL at 19 in declaration
 * order. Each alias below equals one of those values, and none carries a Description, so reading
 * the attribute from an alias's own field finds nothing.
 */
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
        MSG,
        [Description("ZIP")]
        ZIP,
        [Description("Account CSV")]
        AccountCSV,
        [Description("OG Format")]
        OGFormat,
        [Description("Restore from Backup")]
        RestoreFromBackup,
        [Description("Cobra")]
        Cobra,
        [Description("Access Files")]
        AccessFiles,
        [Description("Groups")]
        Groups,
        [Description("Goldmine History")]
        GoldmineHistory,
        [Description("Template")]
        cbfutTemplate,
        [Description("Attachment URL")]
        cbfutObjectAttachmentURL,

        // Other names the callers use for the values above.
        INVALID = Invalid,
        NONE = Invalid,
        None = Invalid,
        UNKNOWN = Invalid,
        Unknown = Invalid,
        /// <summary>
        /// ActAccount equals CSV, 1, not AccountCSV, 11.
        /// </summary>
        ActAccount = CSV,
        Csv = CSV,
        SalesperformaCsv = CSV,
        cbfutObjectAttachment = Attachment,
        /// <summary>
        /// Goldmine and GoldmineFields differ from GoldMine and GoldMineFields only in letter case,
        /// which C# treats as separate names; each pair holds the same value.
        /// </summary>
        Goldmine = GoldMine,
        GoldmineContacts = GoldMine,
        /// <summary>
        /// GOLDMINE_START is GoldMine, 3, and GOLDMINE_END is GoldMineFields, 6. A range from one
        /// to the other covers GoldMine, DBF, DBT and GoldMineFields, but not GoldmineHistory at
        /// 17.
        /// </summary>
        GOLDMINE_START = GoldMine,
        dBase = DBF,
        Dbf = DBF,
        GoldmineContactsMemo = DBT,
        GoldmineFields = GoldMineFields,
        GOLDMINE_END = GoldMineFields,
        cbfutEmailAttachment = MailAttachment,
        EmailAttachment = MailAttachment,
        CONTACTMAIL = MSG,
        EmailMsg = MSG,
        cbfutMail = MSG,
        ActIdx = ZIP,
        SalesperformaZip = ZIP,
        Backup = RestoreFromBackup
    }
}
