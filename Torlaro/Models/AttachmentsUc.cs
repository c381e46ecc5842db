/*
 * Request and result models for uploading attachments. The upload models name the target object by
 * a string and a type number, and carry the upload kind, the posted files, optional resume text, a
 * candidate flag and form fields. The multi variant gives each entry its own field set, and the
 * result type returns a message with an error flag.
 */
using MesaUtilities;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;

namespace Models
{
    public class AddThirdPartyHtmlResumeDocument_SubmissionResult
    {
        public string Message { get; set; }
        public bool IsError { get; set; }
    }

    public class AttachmentData
    {
        public string linkedObject { get; set; }
        public int linkedType { get; set; }
        public MesaUtilities.UploadFileType AttachmentType { get; set; }

        public IEnumerable<HttpPostedFileBase> fileupload { get; set; }
        public string resumeText { get; set; }
        public bool markAsCandidate { get; set; }
        public CBFormField[] fields { get; set; }
    }

    public class AttachmentDataFields
    {
        public string linkedObject { get; set; }
        public int linkedType { get; set; }
        public CBFormField[] fields { get; set; }
    }
    
    public class AttachmentDataMulti
    {
        public string linkedObject { get; set; }
        public int linkedType { get; set; }
        public MesaUtilities.UploadFileType AttachmentType { get; set; }

        public IEnumerable<HttpPostedFileBase> fileupload { get; set; }
        public string resumeText { get; set; }
        public bool markAsCandidate { get; set; }

        /// <summary>
        /// Replaces the single fields array with an array of AttachmentDataMultiFields wrappers,
        /// each holding its own fields.
        /// </summary>
        public AttachmentDataMultiFields[] EachFileFields { get; set; }
    }
    public class AttachmentDataMultiFields
    {
        public CBFormField[] fields { get; set; }
    }
}
