/*
 * Request identity, output location, notification and operation fields shared by the HTML, model
 * and merge option types.
 */
using System;

namespace Torlaro.Pdf.Contracts.PdfOptions
{
    public interface IPdfOptions
    {
        Guid RequestId { get; set; }
        Guid ObjectId { get; set; }
        Guid UserId { get; set; }
        string TargetFilePath { get; set; }
        string TargetFileName { get; set; }
        string NotificationUrl { get; set; }
        bool IsNotify { get; set; }
        EndPoint Operation { get; set; }
        string CustomerDomain { get; }
    }

}
