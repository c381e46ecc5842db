/*
 * Options for rendering a PDF from a model given as a string, its type name and a template, plus
 * the shared IPdfOptions request fields.
 */
using System;

namespace Torlaro.Pdf.Contracts.PdfOptions
{
    public class ModelToPdfOptions : PdfRenderOptions, IPdfOptions
    {
        public string Model { get; set; }

        public string ModelType { get; set; }

        public string Template { get; set; }

        public Guid RequestId { get; set; }

        public Guid ObjectId { get; set; }

        public Guid UserId { get; set; }

        public string TargetFilePath { get; set; }

        public string TargetFileName { get; set; }

        public bool IsNotify { get; set; }

        public EndPoint Operation { get; set; }

        /// <summary>
        /// Lazily derived and cached; see GetSubDomain.
        /// </summary>
        public string CustomerDomain => SubDomain ?? (SubDomain = GetSubDomain());
    }

}
