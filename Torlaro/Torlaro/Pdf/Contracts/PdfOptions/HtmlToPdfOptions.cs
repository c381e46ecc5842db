/*
 * Options for rendering HTML text into a PDF. They add line-item files and the request, routing
 * and notification fields of IPdfOptions to the shared render settings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Torlaro.Pdf.Contracts.PdfOptions
{
    public class HtmlToPdfOptions : PdfRenderOptions, IPdfOptions
    {
        public string HtmlText { get; set; }

        public List<FileInfo> LineItems { get; set; }

        public Guid RequestId { get; set; }

        public Guid ObjectId { get; set; }

        public Guid UserId { get; set; }

        public string TargetFilePath { get; set; }

        public string TargetFileName { get; set; }

        public bool IsNotify { get; set; }

        public EndPoint Operation { get; set; }

        /// <summary>
        /// Computed once from NotificationUrl and cached in SubDomain; an empty result is cached
        /// too, because only null triggers the lookup.
        /// </summary>
        public string CustomerDomain => SubDomain ?? (SubDomain = GetSubDomain());

        /// <summary>
        /// One value per line, ending with Operation and no trailing newline.
        /// </summary>
        public override string ToString()
        {
            return HtmlText
            + Environment.NewLine + $"{RequestId}{Environment.NewLine}"
            + $"{ObjectId}{Environment.NewLine}"
            + $"{UserId}{Environment.NewLine}"
            + NotificationUrl + Environment.NewLine
            + TargetFilePath + Environment.NewLine
            + TargetFileName + Environment.NewLine + $"{IsNotify}{Environment.NewLine}"
            + $"{Operation}";
        }
    }
}
