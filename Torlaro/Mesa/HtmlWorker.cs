using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using HtmlAgilityPack;
using UtilityBase = MesaUtilities.MesaUtilsBase;

namespace Mesa
{
    /// <summary>
    /// This class is used to load an email template and provide useful methods for manipulating it.
    /// </summary>
    public class HtmlWorker
    {
        #region Member Variables

        private MesaUtilities.MergeTemplateInfo _templateInfo = new MesaUtilities.MergeTemplateInfo();
        private string _mailSubject = string.Empty;
        private HtmlAgilityPack.HtmlDocument _htmlDoc = new HtmlAgilityPack.HtmlDocument();
        private HtmlNode _headerNode = null;
        private HtmlNode _bodyNode = null;
        private bool _conversionFailed = false;

        #endregion

        #region Properties

        /// <summary>
        /// Returns information about this template.
        /// </summary>
        /// <returns></returns>
        public MesaUtilities.MergeTemplateInfo GetTemplateInfo()
        {
            // Refreshes the HTML text from the current document before handing out the shared info
            // object. Callers therefore see edits made through this worker.
            _templateInfo.HtmlText = HtmlText;
            return _templateInfo;
        }
        /// <summary>
        /// Gets the type of object this template applies to.
        /// </summary>
        public int ObjectType
        {
            get { return _templateInfo.ObjectType; }
        }
        /// <summary>
        /// Gets the local file path where the the file was loaded, or an empty string.
        /// </summary>
        public string LocalFilePath
        {
            get { return _templateInfo.LocalFilePath; }
        }
        /// <summary>
        /// Gets the type of this template (letter, email, or fax cover).
        /// </summary>
        public MesaUtilities.TemplateType TemplateType
        {
            get { return _templateInfo.TemplateType; }
        }
        /// <summary>
        /// Gets a collection of embedded image information.
        /// </summary>
        public List<MesaUtilities.MergeTemplateImage> Images
        {
            get { return _templateInfo.Images; }
        }
        /// <summary>
        /// Gets or sets an email subject.
        /// </summary>
        public string MailSubject
        {
            get { return _mailSubject; }
            set { _mailSubject = value; }
        }
        /// <summary>
        /// Gets the complete HTML text
        /// </summary>
        public string HtmlText
        {
            get { return _htmlDoc.DocumentNode.OuterHtml; }
            // Setting the HTML re-parses it with the current subject. The document, head and body
            // nodes are all replaced.
            set { LoadFromString(MailSubject, value); }
        }
        /// <summary>
        /// Gets the HTML header.
        /// </summary>
        public string HtmlHeader
        {
            get
            {
                if(_headerNode == null)
                {
                    return string.Empty;
                }
                return _headerNode.OuterHtml;
            }
        }
        /// <summary>
        /// Gets the HTML body.
        /// </summary>
        public string HtmlBody
        {
            get
            {
                if(_bodyNode == null)
                {
                    return string.Empty;
                }
                return _bodyNode.OuterHtml;
            }
        }
        /// <summary>
        /// Returns the node that is the body of the HTML document.
        /// </summary>
        /// <returns></returns>
        public HtmlNode GetBodyNode()
        {
            return _bodyNode;
        }
        /// <summary>
        /// Returns True if the conversion of this letter template failed (this is non-default behavior).
        /// </summary>
        public bool ConversionFailed
        {
            get
            {
                return _conversionFailed;
            }
            set
            {
                _conversionFailed = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlWorker"/> class.
        /// </summary>
        public HtmlWorker()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlWorker"/> class using an object that has information about a template.
        /// </summary>
        public HtmlWorker(MesaUtilities.MergeTemplateInfo templateInfo)
        {
            // Clears the default instance first. A non-null argument is then used as is (not
            // copied), so later edits here change the caller's object.
            _templateInfo.Clear();
            if(templateInfo != null)
                _templateInfo = templateInfo;

            LoadFromString(_templateInfo.Subject, _templateInfo.HtmlText);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlWorker"/> class given a file path.
        /// </summary>
        /// <param name="filePath">a local file containing HTML text</param>
        public HtmlWorker(string filePath)
        {
            LoadFromFile(filePath);
        }

        #endregion

        #region LoadFromFile

        /// <summary>
        /// Loads the specified email or letter (html) file using the file open dialog window to prompt the user.  The default directory for the dialog is read from the registry.
        /// </summary>
        /// <returns>True if the template was loaded successfully, False if no template was selected</returns>
        public bool LoadFromFile()
        {
            return LoadFromFile(string.Empty);
        }
        /// <summary>
        /// Loads the specified email or letter (html) file.
        /// </summary>
        /// <param name="filePath">path of file containing the HTML text.  If left empty, the user will be prompted with an open file dialog.</param>
        /// <returns>True if the template was loaded successfully, False if no template was selected</returns>
        public bool LoadFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                // ask the user to select one
                string directoryPath = string.Empty;
                FileDialog dialog = new OpenFileDialog();
                dialog.Title = "Select a template or cancel for none";
                dialog.Filter = "HTML File (*.htm;*.html)|*.htm;*.html";

                // set a default directory if the user is defining this per template
                if (MesaUtilities.MesaUtils.GetRegistryValue("DefaultPath", "TemplateDirectory", out directoryPath))
                {
                    dialog.InitialDirectory = directoryPath;
                }
                // get the file their want to use
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = dialog.FileName;
                }
            }

            // this is only used if manually calling this API
            MailSubject = string.Empty;

            if (File.Exists(filePath))
            {
                _templateInfo.LocalFilePath = filePath;
                // The document is only replaced after the file is known to exist. Otherwise the
                // previously loaded template is left untouched.
                _htmlDoc.DetectEncodingAndLoad(filePath);

                // parse the HTML sections
                ParseHtml();

                // encode the image path to be relative or keep whatever the user provided?
                StandardizeImageTags(filePath);

                return true;
            }

            return false;
        }
        /// <summary>
        /// Loads the specified email subject and HTML text.
        /// </summary>
        /// <param name="subject">an email subject (can be empty or contain merge fields)</param>
        /// <param name="mergeText">HTML text representing the email (can be empty or contain merge fields)</param>
        public void LoadFromString(string subject, string mergeText)
        {
            if (string.IsNullOrEmpty(mergeText))
            {
                // An empty or null text becomes a single space so LoadHtml always gets a non-empty
                // string. GetNodes can then wrap it in a head and body.
                mergeText = " ";
            }

            _htmlDoc.LoadHtml(mergeText);

            ParseHtml();
            MailSubject = subject;
        }

        #endregion

        #region ParseHtml

        /// <summary>
        /// Determines whether this template needs to be converted to work with all features in CAB.
        /// If it was created with an older version of CAB it may need some scrubbing.
        /// </summary>
        private void ParseHtml()
        {
            // Every parse resets the type to a Word document, whatever was set before.
            _templateInfo.TemplateType = MesaUtilities.TemplateType.WordDocument;

            // find the header and body nodes
            GetNodes();

            // load the old template if it was created from an older version and convert it
            if (TemplateNeedsConversion())
            {
                ConvertLegacyTemplate();
            }
        }
        /// <summary>
        /// Gets the header and body nodes.
        /// </summary>
        private void GetNodes()
        {
            // find the cab body node
            HtmlNode htmlNode = _htmlDoc.DocumentNode.SelectSingleNode("//html");

            if(htmlNode == null)
                htmlNode = _htmlDoc.DocumentNode;

            _bodyNode = _htmlDoc.DocumentNode.SelectSingleNode("//body");
            _headerNode = _htmlDoc.DocumentNode.SelectSingleNode("//head");

            // With neither head nor body present, the whole content is wrapped as a body behind an
            // empty head. The document is then re-parsed and GetNodes runs again to pick up the
            // new nodes.
            if(_bodyNode == null && _headerNode == null)
            {
                // The head holds a single space rather than nothing. The body wraps the existing
                // inner markup unchanged.
                htmlNode.InnerHtml = string.Format("<head> </head> <body>{0}</body>", htmlNode.InnerHtml);
                _htmlDoc.LoadHtml(htmlNode.OuterHtml);
                GetNodes();
            }
            else if(_headerNode == null)
            {
                _headerNode = _htmlDoc.CreateElement("head");

                HtmlNode node = null;
                bool falsePrepend = false;
                // Walks children from last to first so RemoveAt(i) never shifts an index still to
                // be visited. Everything after the body node is skipped; only nodes before it are
                // moved into the new head.
                for(int i=htmlNode.ChildNodes.Count-1; i>=0; i--)
                {
                    node = htmlNode.ChildNodes[i];

                    if (!falsePrepend)
                    {
                        if (node.Name == _bodyNode.Name)
                            falsePrepend = true;
                        continue;
                    }
                
                    // PrependChild while walking backwards keeps the moved nodes in their original
                    // document order inside the head.
                    _headerNode.PrependChild(node);
                    htmlNode.ChildNodes.RemoveAt(i);
                }

                htmlNode.InsertBefore(_headerNode, _bodyNode);

                // Re-parses the rebuilt markup and recurses so both node fields point into the
                // fresh document. Both head and body now exist, so the recursion ends after one
                // more pass.
                _htmlDoc.LoadHtml(htmlNode.OuterHtml);
                GetNodes();
            }
            else if (_bodyNode == null)
            {
                _bodyNode = _htmlDoc.CreateElement("body");
                HtmlNode node = null;
                // Walks backwards from the end and stops at the head node, so only the nodes after
                // the head are moved into the new body, in their original order.
                for(int i=htmlNode.ChildNodes.Count-1; i>=0; i--)
                {
                    node = htmlNode.ChildNodes[i];

                    if(node.Name == _headerNode.Name)
                        break;

                    _bodyNode.PrependChild(node);
                    htmlNode.ChildNodes.RemoveAt(i);
                }

                htmlNode.InsertAfter(_bodyNode, _headerNode);

                _htmlDoc.LoadHtml(htmlNode.OuterHtml);
                GetNodes();
            }
        }
        /// <summary>
        /// Determines whether there was an attribute telling us the version number used when the HTML was created.
        /// </summary>
        /// <returns></returns>
        private bool TemplateNeedsConversion()
        {
            // The version is read from the body only when none is known yet. A version supplied
            // through the template info therefore skips conversion, even when the body has no
            // cbVersion attribute.
            if(_templateInfo.Version == null)
            {
                try
                {
                    string strVersion = _bodyNode.GetAttributeValue("cbVersion", string.Empty);
                    if(!string.IsNullOrEmpty(strVersion))
                        _templateInfo.Version = new Version(strVersion);
                }
                catch(Exception ex)
                {
                    // An unparsable cbVersion is reported and treated as absent. The template is
                    // then converted as a legacy one.
                    CustomExceptionHandler.HandleException(ex);
                    _templateInfo.Version = null;
                }
            }

            // The object type is taken from the body only when it is not already positive. A
            // missing attribute yields -1.
            if(_templateInfo.ObjectType <= 0)
                _templateInfo.ObjectType = _bodyNode.GetAttributeValue("cbObjectType", -1);

            // A null version is the only trigger for legacy conversion. After conversion
            // SetTemplateTag stamps cbVersion, so a reload of the saved HTML is not converted
            // again.
            return _templateInfo.Version == null;
        }
        /// <summary>
        /// Converts the body to be used in CAB by replacing all merge fields with the correct HTML markers.
        /// </summary>
        private void ConvertLegacyTemplate()
        {
            int objectType = -1;
            // The conversion writes its failure flag straight into _conversionFailed. The
            // ConversionFailed property reflects the most recent conversion.
            string convertedHtml = MesaUtilities.MergeTemplateInfo.ConvertLegacyTemplate(MesaSchema.Instance, _bodyNode.InnerHtml, true, out objectType, out _conversionFailed);
            
            _bodyNode.InnerHtml = convertedHtml;
            _templateInfo.ObjectType = objectType;

            // Stamps the current assembly version and the converted object type on the body, which
            // marks the template as converted.
            SetTemplateTag();
        }
        /// <summary>
        /// Adds the appropriate tag value to the HTML text.
        /// </summary>
        private void SetTemplateTag()
        {
            _bodyNode.SetAttributeValue("cbVersion", UtilityBase.GetAssemblyVersion().ToString());
            _bodyNode.SetAttributeValue("cbObjectType", _templateInfo.ObjectType.ToString());
        }
        /// <summary>
        /// When Outlook and cab load a file with relative paths for img tags they load their respective files differently.
        /// To keep this consistent, after loading a file we standardize the src="cid:image...png" to be the full local path.
        /// </summary>
        private void StandardizeImageTags(string htmlFilePath)
        {
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes("//img");
            if (imgNodes != null)
            {
                string src = string.Empty;
                HtmlNode imgNode = null;
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNode = imgNodes[i];

                    // Only images without a cbimageid (read as -1) get their src encoded. Images
                    // that already belong to a stored image keep their src.
                    if (imgNode.GetAttributeValue("cbimageid", -1) < 0)
                    {
                        src = imgNode.GetAttributeValue("src", string.Empty);
                        src = MesaUtilities.MergeTemplateImage.EncodeImagePath(src, htmlFilePath);
                        imgNode.SetAttributeValue("src", src);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlWorker"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public HtmlWorker(DataRow row)
        {
        }
        #region GetMergeFields

        /// <summary>
        /// Gets the merge fields from both the body and subject of this template.
        /// </summary>
        /// <returns>a list of property names</returns>
        public List<string> GetMergeFields()
        {
            List<string> fields = new List<string>();
            Dictionary<string, bool> duplicates = new Dictionary<string, bool>();
            string field = string.Empty;

            // get all merge fields set up by CAB
            HtmlNodeCollection mergeNodes = GetMergeNodes(_bodyNode);
            if (mergeNodes != null)
            {
                for (int i = 0; i < mergeNodes.Count; i++)
                {
                    field = GetFieldId(mergeNodes[i]);

                    if (!string.IsNullOrEmpty(field) && !duplicates.ContainsKey(field))
                    {
                        fields.Add(field);
                        duplicates.Add(field, true);
                    }
                }
            }

            // get all merge fields set up by legacy format
            List<string> basicFields = GetBasicMergeFields(_mailSubject);
            if (basicFields != null)
            {
                for (int i = 0; i < basicFields.Count; i++)
                {
                    field = basicFields[i];

                    if (!string.IsNullOrEmpty(field) && !duplicates.ContainsKey(field))
                    {
                        fields.Add(field);
                        duplicates.Add(field, true);
                    }
                }
            }

            return fields;
        }
        /// <summary>
        /// Returns a collection of nodes flagged as merge fields.
        /// </summary>
        public static HtmlNodeCollection GetMergeNodes(HtmlNode node)
        {
            if (node == null)
            {
                return null;
            }
            // "//" searches the whole document, not just the subtree under the given node.
            return node.SelectNodes("//span[@cbfieldid]");
        }
        /// <summary>
        /// Given a node this method will return the property it will retrieve when used in
        /// a contact template; an empty string if the node had an invalid property identifier.
        /// </summary>
        public static string GetFieldId(HtmlNode node)
        {
            if (node != null)
            {
                string field = node.GetAttributeValue("cbfieldid", string.Empty);
                if (IsValidField(field))
                {
                    return field;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the merge fields from both the body and subject of this template.
        /// </summary>
        public static List<string> GetBasicMergeFields(string mergeText)
        {
            List<string> fields = new List<string>();
            Dictionary<string, bool> duplicates = new Dictionary<string, bool>();
            const string OPEN_BRACE = "<<";
            const string CLOSE_BRACE = ">>";
            string field = string.Empty;

            int openBrace = -1;
            int closeBrace = -1;
            // Scans for << … >> pairs left to right. A field is the text between the braces. For
            // "Dear <<1,2,3>>" the candidate is "1,2,3".
            openBrace = mergeText.IndexOf(OPEN_BRACE);
            while (openBrace >= 0)
            {
                openBrace += OPEN_BRACE.Length;
                closeBrace = mergeText.IndexOf(CLOSE_BRACE, openBrace);
                // An opening << with no later >> ends the scan, and that trailing text is ignored.
                if (closeBrace < 0)
                {
                    // dangling open brace?
                    break;
                }

                // need to remove the OPEN_BRACE and CLOSE_BRACE
                field = mergeText.Substring(openBrace, closeBrace-openBrace);
                if (!duplicates.ContainsKey(field) && IsValidField(field))
                {
                    fields.Add(field);
                    duplicates.Add(field, true);
                }

                // The next search starts at the closing >>, after the field just read. A field
                // text containing another << is taken whole up to the first >>.
                openBrace = mergeText.IndexOf(OPEN_BRACE, closeBrace);
            }

            return fields;
        }
        /// <summary>
        /// Returns True if the specified identifier has the format of a merge field in a contact template.
        /// </summary>
        public static bool IsValidField(string fieldId)
        {
            if (string.IsNullOrEmpty(fieldId))
            {
                return false;
            }

            // A valid field has at least three comma-separated tokens, and the first three must
            // parse as integers. "1,2,3" and "1,2,3,x" pass; "1,2" and "a,2,3" fail.
            string[] fieldTokens = fieldId.Split(',');
            if (fieldTokens == null || fieldTokens.Length < 3)
            {
                return false;
            }

            bool parsedInt = false;
            for (int i = 0; i < 3; i++)
            {
                UtilityBase.ParseInteger(fieldTokens[i], ref parsedInt);
                if (!parsedInt)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Embedded Images

        /// <summary>
        /// Gets a collection of file paths that have not yet been uploaded.  Also, sets src placeholders and updates the
        /// collection of currently uploaded images.
        /// </summary>
        public void ProcessImageChanges(bool newTemplate, out List<string> imagesToUpload, out List<int> deletedImages, out List<int> copyImages)
        {
            imagesToUpload = new List<string>();
            deletedImages = new List<int>();
            copyImages = new List<int>();
            Dictionary<int, bool> processedIds = new Dictionary<int, bool>();

            int imageId = -1;
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes("//img");
            if (imgNodes != null)
            {
                string localPath = string.Empty;
                HtmlNode imgNode = null;
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNode = imgNodes[i];

                    imageId = -1;
                    // A missing or non-numeric cbimageid reads as -1. It means the image has not
                    // been uploaded yet.
                    imageId = imgNode.GetAttributeValue("cbimageid", -1);
                    if (imageId < 0)
                    {
                        // we need to upload this one first
                        if (MesaUtilities.MergeTemplateImage.DecodeImagePath(imgNode.GetAttributeValue("src", string.Empty), _templateInfo.LocalFilePath, out localPath) && File.Exists(localPath))
                        {
                            if (!imagesToUpload.Contains(localPath))
                                imagesToUpload.Add(localPath);

                            // we need to set this attribute so the method uploading this image can set the proper value after it gets the new image id
                            imgNode.SetAttributeValue("cbimageid", "-1");
                        }
                    }
                    else
                    {
                        // For a new template every referenced id is listed for copying, once per
                        // tag, so an id can repeat. For an existing template the ids are only
                        // recorded, for the deletion check below.
                        if(newTemplate)
                            copyImages.Add(imageId);
                        else if(!processedIds.ContainsKey(imageId))
                            processedIds.Add(imageId, true);
                    }
                }
            }

            // Deletions are computed only for existing templates. An image in the collection with
            // a positive id that no img tag references anymore is reported as deleted.
            if(!newTemplate)
            {
                // see which ones have been deleted
                for(int i=0; i<_templateInfo.Images.Count; i++)
                {
                    imageId = _templateInfo.Images[i].ImageId;
                    if(imageId > 0 && !processedIds.ContainsKey(imageId))
                        deletedImages.Add(imageId);
                }
            }
        }
        /// <summary>
        /// Updates the src and cbimageid attribute for the image that was saved from the local file path (sets a -1 temporary value).
        /// </summary>
        /// <param name="filePath">path of file on users system</param>
        /// <param name="imageId">the image id assigned by Mesa</param>
        public void ImageUploaded(string filePath, int imageId)
        {
            MesaUtilities.MergeTemplateImage image = new MesaUtilities.MergeTemplateImage(imageId);
            image.LocalFilePath = filePath;
            image.TemplateId = _templateInfo.TemplateID;
            image.FileName = Path.GetFileName(filePath);

            _templateInfo.Images.Add(image);

            // Only tags still marked -1 are considered. Every such tag whose decoded src equals
            // the uploaded path gets the new id, so shared files are updated together.
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes("//img[@cbimageid='-1']");
            if(imgNodes != null)
            {
                HtmlNode imgNode = null;
                string imgPath = string.Empty;
                string src = string.Empty;
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNode = imgNodes[i];

                    src = imgNode.GetAttributeValue("src", string.Empty);
                    if (MesaUtilities.MergeTemplateImage.DecodeImagePath(src, _templateInfo.LocalFilePath, out imgPath))
                    {
                        if(UtilityBase.StringsAreEqual(imgPath, filePath))
                        {
                            imgNode.SetAttributeValue("cbimageid", imageId.ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Once an image of the specified oldImageId has been copied to an image that belongs to another template record,
        /// we need to update our copy and set the attributes keeping it from being recopied on a subsequent save.
        /// </summary>
        /// <param name="oldImageId">image id copied</param>
        /// <param name="newImageId">the image record of the copy you want this template to reference</param>
        public void ImageCopied(int oldImageId, int newImageId)
        {
            MesaUtilities.MergeTemplateImage image = new MesaUtilities.MergeTemplateImage(oldImageId);
            // Lookup uses a new image built from the old id, so the match relies on
            // MergeTemplateImage equality. If no entry matches, only the HTML tags are changed.
            int iIndx = _templateInfo.Images.IndexOf(image);
            if(iIndx >= 0)
            {
                // update the collection with the new id and file path so Save logic will process it correctly next time
                image = _templateInfo.Images[iIndx];
                image.ImageId = newImageId;
            }

            // also, replace the old image ids with the new one
            string imgPath = $"//img[@cbimageid='{oldImageId}']";
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes(imgPath);
            if(imgNodes != null)
            {
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNodes[i].SetAttributeValue("cbimageid", newImageId.ToString());
                }
            }
        }
        /// <summary>
        /// Updates the local html text with the local file path of the image that was downloaded from the Mesa database.
        /// </summary>
        /// <param name="image">information about the image</param>
        public void ImageDownloaded(MesaUtilities.MergeTemplateImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image), "The downloaded image was not provided.");
            }
            ImageDownloaded(image.ImageId, image.LocalFilePath, false);
        }
        /// <summary>
        /// Updates the local html text with the local file path of the image that was downloaded from the Mesa database.
        /// </summary>
        /// <param name="imageId">image id provided by Mesa</param>
        /// <param name="filePath">local file path of the image</param>
        public void ImageDownloaded(int imageId, string filePath, bool updateCollection)
        {
            MesaUtilities.MergeTemplateImage image = MesaUtilities.MergeTemplateImage.FindById(_templateInfo.Images, imageId);
            if(image != null)
                image.LocalFilePath = filePath;

            // update HTML Text with the newly downloaded image
            string imgPath = $"//img[@cbimageid='{imageId}']";
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes(imgPath);
            if(imgNodes != null)
            {
                HtmlNode imgNode = null;
                // The src is encoded from the file path alone, without the template's file path.
                // Tags for an unknown id still get the new src even when the collection has no
                // matching entry.
                string src = MesaUtilities.MergeTemplateImage.EncodeImagePath(filePath);
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNode = imgNodes[i];
                    imgNode.SetAttributeValue("src", src);
                }
            }
        }
        /// <summary>
        /// Removes the image from the collection, takes no action if not found.
        /// </summary>
        /// <param name="imageId">id of image to remove</param>
        public void ImageDeleted(int imageId)
        {
            MesaUtilities.MergeTemplateImage image = new MesaUtilities.MergeTemplateImage(imageId);
            // Removal depends on MergeTemplateImage equality with an instance that carries only
            // the id. Nothing happens when no entry matches.
            _templateInfo.Images.Remove(image);
        }
        /// <summary>
        /// Finds all embedded Mesa images and updates their src attribute to display inside an email outside of Mesa (no local image paths or image ids).
        /// </summary>
        public void PrepareImagesForEmail()
        {
            HtmlNodeCollection imgNodes = _bodyNode.SelectNodes("//img[@cbimageid]");
            if (imgNodes != null)
            {
                MesaUtilities.MergeTemplateImage image = null;
                HtmlNode imgNode = null;
                int imageId = -1;
                string src = string.Empty;
                for (int i = 0; i < imgNodes.Count; i++)
                {
                    imgNode = imgNodes[i];
                    // Tags whose id is not found in the collection, including the -1 placeholders,
                    // keep their current src.
                    imageId = imgNode.GetAttributeValue("cbimageid", -1);
                    image = MesaUtilities.MergeTemplateImage.FindById(_templateInfo.Images, imageId);
                    if (image != null)
                    {
                        src = $"cid:{image.ContentId}";
                        imgNode.SetAttributeValue("src", src);
                    }
                }
            }
        }

        #endregion

        #region Style Sheets

        /// <summary>
        /// Adds or updates an existing style sheet node and sets the node id so this style can be updated by
        /// calling this method again.  The node is placed in the HTML head and the style settings should not
        /// alter unrelated style settings.  The font family should be set to 'inherit' from the font family of
        /// the marker nearest to where it will be replaced.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="styleSheet"></param>
        public void AddStyleSheet(string id, string styleSheet)
        {
            // The new node is built before the old one is removed. This lets any existing node
            // with the same id be cleared and replaced in a single call.
            HtmlNode styleNode = GetNode(id, styleSheet);

            // remove the style sheet if it exists
            RemoveStyleSheet(id);

            // put it in the header node
            _headerNode.AppendChild(styleNode);
        }
        /// <summary>
        /// Removes an existing style sheet node if one exists with the provided id attribute.
        /// </summary>
        /// <param name="id"></param>
        public void RemoveStyleSheet(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // The id is placed into the XPath literal as given. Only style nodes with this
                // exact id inside the head are removed.
                string xpath = $"//style[@id='{id}']";
                HtmlNodeCollection nodes = _headerNode.SelectNodes(xpath);
                if (nodes != null)
                {
                    // Removes in reverse so that removing a match never changes the positions of
                    // matches not yet removed.
                    for (int i = nodes.Count - 1; i >= 0; i--)
                    {
                        _headerNode.RemoveChild(nodes[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Attempts to convert the existing node into another (can change from HTML element to style element).
        /// </summary>
        /// <param name="id"></param>
        /// <param name="htmlText"></param>
        private HtmlNode GetNode(string id, string htmlText)
        {
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(htmlText);

            // Only the first top-level node of the parsed text is used. Leading whitespace or a
            // comment would become that node instead of the intended element.
            HtmlNode node = doc.DocumentNode.FirstChild;

            // remove or set the id
            if (!string.IsNullOrEmpty(id))
            {
                node.SetAttributeValue("id", id);
            }
            else
            {
                // An empty id strips any id the markup carried. Such a style cannot later be found
                // by RemoveStyleSheet.
                node.Attributes.Remove("id");
            }

            return node;
        }

        #endregion
    }
}
