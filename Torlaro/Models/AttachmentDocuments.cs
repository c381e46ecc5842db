/*
 * Describes a stored attachment: its parent link, creator, dates, size, revision, related matter
 * and client, and extra fields. It also defines the filter and grid settings objects used for
 * listing attachments. GetFieldValue turns a raw value into display text in three steps. It picks
 * a default format from the data type name, parses the value to that type through MesaUtilsBase,
 * then formats it. It falls back to MesaUtilsBase.ParseString whenever a step does not apply.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Models
{
    public class Attachment
    {
        public Guid AttachmentId { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
        public NameGuidType LinkedParent { get; set; }
        public Guid CreatorId { get; set; }
        public string CreatorName { get; set; }
        public DateTime FileCreateDate { get; set; }
        /// <summary>
        /// Each date appears both as a DateTime and as a separate Js string, and the two are set
        /// independently.
        /// </summary>
        public string JsFileCreateDate { get; set; }
        public DateTime FileModifiedDate { get; set; }
        public string JsFileModifiedDate { get; set; }
        public string Category { get; set; }
        public int FileSize { get; set; }
        public decimal RevisionNumber { get; set; }
        public Guid MatterId { get; set; }
        public string MatterName { get; set; }
        public Guid ClientContactId { get; set; }
        public string ClientContactName { get; set; }
        public Guid ClientCompanyId { get; set; }
        public string ClientCompanyName { get; set; }
        public List<BasicField> AdditionalFields { get; set; }

        /// <summary>
        /// Uses only its arguments, not this attachment's properties. With no format given, the
        /// data types DateTime, Decimal and Int32 get "d", "C2" and "N0". Other types, such as
        /// Double, are formatted only when a format is passed. Example: 1234.5 with dataType
        /// Decimal and no format becomes a two-decimal currency string in the current culture, such
        /// as $1,234.50 under en-US.
        /// </summary>
        public string GetFieldValue(object value, string dataType, string format)
        {
            if (value != null && string.IsNullOrEmpty(format))
            {
                if (MesaUtilities.MesaUtilsBase.StringsAreEqual(dataType, "DateTime"))
                {
                    format = "d";
                }else if (MesaUtilities.MesaUtilsBase.StringsAreEqual(dataType, "Decimal"))
                {
                    format = "C2";
                }
                else if (MesaUtilities.MesaUtilsBase.StringsAreEqual(dataType, "Int32"))
                {
                    format = "N0";
                }
            }
            if (value != null && !string.IsNullOrEmpty(format) && !string.IsNullOrEmpty(dataType))
            {
                // Starts true because ParseDate and ParseInteger take it by ref, which requires an
                // assigned variable.
                bool out_Status = true;
                // The data type name is resolved to a TypeCode. Only DateTime, Decimal, Int16,
                // Int32 and Double are formatted, and Int16 goes through the integer parser.
                TypeCode typeCode = Type.GetTypeCode(MesaUtilsBase.GetType(dataType));
                switch (typeCode)
                {
                    case TypeCode.DateTime:
                        DateTime dateValue = MesaUtilsBase.ParseDate(value, ref out_Status);
                        if (out_Status)
                        {
                            return dateValue.ToString(format);
                        }
                        break;
                    case TypeCode.Decimal:
                        decimal decimalValue = MesaUtilsBase.ParseDecimal(value, out out_Status);
                        if (out_Status)
                        {
                            return decimalValue.ToString(format);
                        }
                        break;
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                        int intValue = MesaUtilsBase.ParseInteger(value, ref out_Status);
                        if (out_Status)
                        {
                            return intValue.ToString(format);
                        }
                        break;
                    case TypeCode.Double:
                        double doubleValue = MesaUtilsBase.ParseDouble(value, out out_Status);
                        if (out_Status)
                        {
                            return doubleValue.ToString(format);
                        }
                        break;
                }
            }
            // Reached for a null value, a missing format or data type, an unhandled type code or a
            // failed parse.
            return MesaUtilsBase.ParseString(value);
        }
    }

    public class AttachmentFilter
    {
        public int ParentType { get; set; }
        public int ParentField { get; set; }
        public string ParentName { get; set; }
        public Guid ParentId { get; set; }
        public string Category { get; set; }
    }

    public class Attachment_GridSettings
    {
        public Attachment_GridSortSettings SortBy { get; set; }
        public string[] Groups { get; set; }
        public int Timer { get; set; }
        public string RegistryKey { get; set; }
    }

    public class Attachment_GridSortSettings
    {
        public string DataField { get; set; }
        public string Direction { get; set; }
    }
}
