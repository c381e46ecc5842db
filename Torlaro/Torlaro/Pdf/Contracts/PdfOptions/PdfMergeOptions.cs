/*
 * Options for merging existing PDFs named in one FilePaths string, with the shared request and
 * notification fields.
 */
using System;

namespace Torlaro.Pdf.Contracts.PdfOptions
{
    public class PdfMergeOptions : PdfRenderOptions, IPdfOptions
    {
        public string FilePaths { get; set; }

        public Guid RequestId { get; set; }

        public Guid ObjectId { get; set; }

        public Guid UserId { get; set; }

        public string TargetFilePath { get; set; }

        public string TargetFileName { get; set; }

        public bool IsNotify { get; set; }

        public EndPoint Operation { get; set; }

        /// <summary>
        /// Same lazy, cached subdomain lookup as the other option types.
        /// </summary>
        public string CustomerDomain => SubDomain ?? (SubDomain = GetSubDomain());
    }
}
