/*
 * Data contracts that tell a client whether a PDF operation finished. The request carries the
 * request, object and user ids, the blob URL, a message and a notify flag, and the response
 * reports success. DataMember names set the hyphenated wire names.
 */
using System;
using Torlaro.Pdf.Contracts;
using Newtonsoft.Json;
using Torlaro.Pdf.Contracts.PdfOptions;
using System.Runtime.Serialization;

namespace Torlaro.Pdf.Contracts
{
    [DataContract(Namespace = "www.Torlaro.example")]
    public class PdfOperationStatusNotificationRequest
    {
        [DataMember(Name = "request-id")]
        public Guid RequestId { get; set; }

        [DataMember(Name = "pdf-blob-url")]
        public string PdfBlobUrl { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "object-id")]
        public Guid ObjectId { get; set; }

        [DataMember(Name = "user-id")]
        public Guid UserId { get; set; }

        [DataMember(Name = "notify")]
        public bool IsNotify { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.example")]
    public class PdfOperationStatusNotificationResponse
    {
        [DataMember(Name = "operation-success")]
        public bool OperationSuccess { get; set; }
    }

}
