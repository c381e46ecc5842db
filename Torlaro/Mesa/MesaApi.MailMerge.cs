/*
 * Client-side calls for mail merge batches, template images, auto-naming, mobile settings, quick
 * forms, related tabs and reporting recordsets. Most methods build a CBRequest from a request
 * type, a method id and typed parameter slots, send it through Request, and read typed values back
 * from the CBResponse. Many catch exceptions, pass them to AddinExceptionHandler and return a
 * default such as -1, null or an empty list, while a few let exceptions reach the caller. Image
 * transfer is chunked: an info call first yields a byte-array pointer, then 32K chunks move
 * addressed by byte offset. QuickViewGetFields stores the object type in _objectType, which
 * VerifyRequiredFields then reads, so that call must come first.
 */
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using CBRequestResponse;
using Domain;
using MesaApi;
using MesaUtilities;
using MesaUtilitiesBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Mesa
{
  public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
  {
    #region Mail Merge Stuff

    /// <summary>
    /// Have the MobileAdmin run a mailmerge batch to be done later
    /// </summary>
    /// <param name="batchDesc"></param>
    /// <param name="resultSetId"></param>
    /// <param name="template"></param>
    /// <param name="batchId"></param>
    /// <returns></returns>
    public Int32 RunBatchMailMergeFile(
        String batchDesc,
        Guid resultSetId,
        MergeTemplateInfo template,
        out Guid batchId)
    {
      // Both out values start at their failure defaults, so a failed or throwing request leaves
      // the caller with -1 and Guid.Empty.
      Int32 batchRecordCount = -1;
      batchId = Guid.Empty;

      try
      {
        // Every batch queued here is a MailMerge job with a Local destination; only the
        // description, result set and template vary per call.
        CBRequest request = BuildRequest(Torlaro.RequestResponseParameters.RequestType.Add,
          Torlaro.RequestResponseParameters.RequestMethodId.BatchJob_Add, 10);
        request.SetRequestParam((Int32)Torlaro.RequestResponseParameters.RequestParams_Add_BatchJob.JobType, BatchJobType.MailMerge);
        request.SetRequestParam((Int32)Torlaro.RequestResponseParameters.RequestParams_Add_BatchJob.Description, batchDesc);
        request.SetRequestParam((Int32)Torlaro.RequestResponseParameters.RequestParams_Add_BatchJob.JobDestination, MergeDestination.Local);
        request.SetRequestParam((Int32)Torlaro.RequestResponseParameters.RequestParams_Add_BatchJob.ResultSetId, resultSetId);
        request.SetRequestParam((Int32)Torlaro.RequestResponseParameters.RequestParams_Add_BatchJob.TemplateInfo, template);

        CBResponse response = null;
        // Values are read back only when Request reports success; otherwise the -1 and Guid.Empty
        // defaults stand.
        if (Request(request, 2, out response))
        {
          // A missing record count falls back to -1, the same value the caller sees on failure.
          batchRecordCount = response.GetRequestParamInt(
              (Int32)Torlaro.RequestResponseParameters.ResponseParms_Run_RunBatchMailMerge.RecordCount,
              -1);
          // The batch id comes from the Thread response slot, and it is the id the caller uses to
          // track the queued job.
          batchId = response.GetRequestParamGuid(
              (Int32)Torlaro.RequestResponseParameters.ResponseParms_Run_RunBatchMailMerge.Thread);
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "RunBatchMailMergeFile");
        // The exception is handled here and not rethrown, so the caller learns of failure only
        // from the -1 return value.
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      return batchRecordCount;
    }

    public DataSet GetMailMergeStatus(Int32 mailMergeId)
    {
      // Convenience overload that forwards -1 as lastStatusRowId.
      return this.GetMailMergeStatus(mailMergeId, -1);
    }
    /// <summary>
    /// Have the MobileAdmin get the latest status of the mailmerge thread
    /// </summary>
    /// <param name="mailMergeId"></param>
    /// <param name="lastStatusRowId"></param>
    /// <returns></returns>
    public DataSet GetMailMergeStatus(Int32 mailMergeId, Int32 lastStatusRowId)
    {
      // Stays null when the request fails or throws, so callers must check for null.
      DataSet ds = null;

      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_Status, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeStatus.MailMergeId, mailMergeId);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeStatus.LastStatusRowId, lastStatusRowId);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // The first response value is cast with as, so a value of any other type also yields
          // null.
          ds = response.GetRequestParam(0) as DataSet; 
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "GetMailMergeStatus");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      return ds;
    }

    #region Download
    /// <summary>
    /// Get a chucnk of the mailmerge file back from the MobileAdmin (8K blocks)
    /// </summary> 
    /// <param name="mailMergeId"></param>
    /// <param name="nextByteToRead"></param>
    /// <returns></returns>
    public MesaFile MailMergeDownloadFile(Int32 mailMergeId, Int64 nextByteToRead)
    {
      // Null is returned when the request fails or throws.
      MesaFile mesaFile = null;

      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_ReadFile, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeReadFile.MailMergeId, mailMergeId);
        // The caller pages through the file by passing a new offset each call, advancing it by the
        // BytesRead of the previous chunk.
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeReadFile.NextByteToRead, nextByteToRead);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          mesaFile = response.GetRequestParam(0) as MesaFile;
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeDownloadFile");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      return mesaFile;
    }

    /// <summary>
    /// Get the information about the image from the MobileAdmin (image name, image size, image pointer)
    /// </summary>
    /// <param name="imageId"></param>
    /// <param name="imageName"></param>
    /// <param name="imageSize"></param>
    /// <returns></returns>
    public Byte[] MailMergeGetImageInfo(Int32 templateId, Int32 imageId, out String imageName, out Int64 imageSize)
    {
      // The out values are preset so they hold defined values even when the request fails.
      imageName = String.Empty;
      imageSize = 0;
      Byte[] imagePointer = null;

      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_DownloadImageInfo, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.TemplateId, templateId);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.ImageId, imageId);

        CBResponse response = null;
        // Three values are read back: the name, the size and the pointer.
        if (Request(request, 3, out response))
        {
          imageName = response.GetRequestParamString((Int32)RequestResponseParameters.ResponseParms_Get_MailMergeImageInfo.ImageName);
          // The size is unboxed directly. If the slot does not hold a boxed Int64, the cast throws
          // and is caught below, leaving imageName set while imageSize stays 0 and the pointer
          // stays null.
          imageSize = (Int64)response.GetRequestParam((Int32)RequestResponseParameters.ResponseParms_Get_MailMergeImageInfo.ImageSize);
          imagePointer = response.GetRequestParam((Int32)RequestResponseParameters.ResponseParms_Get_MailMergeImageInfo.ImagePointer) as Byte[];
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeGetImageInfo");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      // The pointer is opaque to this client and is passed back unchanged to
      // MailMergeDownloadImage for each chunk.
      return imagePointer;
    }

    /// <summary>
    /// Get a chunk of the mailmerge image back from the MobileAdmin(8K blocks)
    /// </summary> 
    /// <param name="imagePtr"></param>
    /// <param name="nextByteToRead"></param>
    /// <param name="bytesToRead"></param>
    /// <returns></returns>
    public MesaFile MailMergeDownloadImage(Byte[] imagePtr, Int64 nextByteToRead, Int32 bytesToRead)
    {
      MesaFile mesaFile = null;

      try
      {
        // Unlike MailMergeDownloadFile, this call lets the caller choose the chunk length through
        // bytesToRead.
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_DownloadImage, 3);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeDownloadImage.ImagePointer, imagePtr);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeDownloadImage.NextByteToRead, nextByteToRead);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeDownloadImage.BytesToRead, bytesToRead);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // Null is returned when the request fails or throws.
          mesaFile = response.GetRequestParam<MesaFile>((Int32)RequestResponseParameters.ResponseParms_Get_MailMergeDownloadImage.Image);
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeDownloadImage");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      return mesaFile;
    }

    /// <summary>
    /// Download a MailMerge image to a temp file
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="imageId"></param>
    /// <returns>File path to saved temp file</returns>
    public String MailMergeDownloadImage(Int32 templateId, Int32 imageId)
    {
      // Flow of this overload: get the image info and pointer, fetch the first chunk, create a
      // temp path with the image's extension, then write chunks at increasing offsets until the
      // reported size is used up.
      String imageName = null;
      Int64 imageSize = 0;

      // Get ready to download image
      Byte[] imagePointer = MailMergeGetImageInfo(templateId, imageId, out imageName, out imageSize);

      Int64 imageBytes = imageSize;
      Int64 nextByteToRead = 0;
      Int32 bufferSize = 32 * 1024;       // 32K
      // The first chunk is the smaller of 32K and the image size. A 70000-byte image is fetched as
      // 32768, then 32768, then 4464 bytes.
      Int32 bytesInChunk = (Int32)Math.Min(bufferSize, imageBytes);


      // Get first mesafile chunk
      MesaFile mesaFile = MailMergeDownloadImage(imagePointer, nextByteToRead, bytesInChunk);
      // Only the first chunk is checked for null here. This method has no try block, so the
      // exception reaches the caller.
      if (mesaFile == null ||
          mesaFile.BytesRead <= 0)
      {
        throw new Exception("Unable to find the template image on the server");
      }

      // Save image with proper file name
      String imageFileExt = Path.GetExtension(imageName);

      // Create temp file in the process's temp area
      String imagePath = Path.GetTempFileName(); 
      // ChangeExtension only builds a new path string. File.Open with FileMode.Create then creates
      // that file, or truncates it if it already exists.
      imagePath = Path.ChangeExtension(imagePath, imageFileExt);

      using (FileStream fs = File.Open(imagePath, FileMode.Create))
      {
        if (fs == null)
        {
          throw new Exception("Could not save template image to directory");
        }

        // Each chunk is written at the same offset that was requested from the server, which keeps
        // the file positions aligned with the server's byte positions.
        fs.Position = nextByteToRead;
        fs.Write(mesaFile.FileContents_Bytes, 0, (Int32)mesaFile.BytesRead);
        nextByteToRead += mesaFile.BytesRead;
        // imageBytes counts the bytes still expected. The loop below runs until it reaches zero.
        imageBytes -= mesaFile.BytesRead;

        // Keep getting next chunks until done
        while (imageBytes > 0)
        {
          // With 37232 bytes left after the first 32768-byte chunk, this requests 32768, and then
          // 4464 on the next pass.
          bytesInChunk = (Int32)Math.Min(bufferSize, imageBytes);
          mesaFile = MailMergeDownloadImage(imagePointer, nextByteToRead, bytesInChunk);
          // A chunk with no bytes ends the loop early, in which case the returned file is shorter
          // than the reported image size.
          if (mesaFile.BytesRead <= 0)
          {
            break;
          }

          fs.Position = nextByteToRead;
          fs.Write(mesaFile.FileContents_Bytes, 0, (Int32)mesaFile.BytesRead);
          nextByteToRead += mesaFile.BytesRead;
          imageBytes -= mesaFile.BytesRead;
        }
      }

      // The path points to the newly written file and carries the server image's extension.
      return imagePath;
    }

    /// <summary>
    /// Show a list of sections available for the given object type
    /// </summary>
    /// <param name="objectType"></param>
    /// <returns></returns>
    public List<String> MailMergeGetTemplateSections(Int32 objectType)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_GetSections, 1);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplateSections.ObjectType, objectType);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // The server's list is returned directly on success.
          return response.GetRequestParam<List<String>>(
            (Int32)RequestResponseParameters.ResponseParms_Get_MailMergeGetTemplateSections.Sections);
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeGetTemplateSections");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      // A new empty list is returned when the request fails or throws, so this path never returns
      // null.
      return new List<String>();
    }
    #endregion

    #endregion

    #region Mail Merge Template Images
    /// <summary>
    /// Remove an image from a mailmerge template on the server
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="imageId"></param>
    public void MailMergeDeleteImage(Int32 templateId, Int32 imageId)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MailMerge_DeleteImage, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeDeleteImage.TemplateId, templateId);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeDeleteImage.ImageId, imageId);

        CBResponse response = null;
        // The response is not inspected, and any exception is handled below and not rethrown.
        Request(request, out response);
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeDeleteImage");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }
    }

    /// <summary>
    /// Copy an image of a mailmerge template on the server
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="imageId"></param>
    /// <returns>Id of the new image or -1</returns>
    public Int32 MailMergeCopyImage(Int32 templateId, Int32 imageId)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MailMerge_CopyImage, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeCopyImage.TemplateId, templateId);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeCopyImage.ImageId, imageId);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // The new image id falls back to -1 when absent from the response.
          return response.GetRequestParamInt(
            (Int32)RequestResponseParameters.ResponseParms_Set_MailMergeCopyImage.ImageId, -1);
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeCopyImage");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      // Reached on request failure or exception, giving the -1 documented in the summary.
      return -1;
    }

    /// <summary>
    /// Remove a mailmerge template from the server
    /// </summary>
    /// <param name="templateId"></param>
    public void MailMergeDeleteTemplate(Int32 templateId)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MailMerge_DeleteTemplate, 1);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeDeleteTemplate.TemplateId, templateId);

        CBResponse response = null;
        // The result is ignored, so a failed delete is not reported to the caller apart from what
        // the exception handler does.
        Request(request, out response);
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeDeleteTemplate");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }
    }

    /// <summary>
    /// Send a local image file to the server in chunks (32K blocks) for the given template
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="filePath"></param>
    /// <returns>Id of the uploaded image</returns>
    public Int32 MailMergeUploadImage(Int32 templateId, String filePath)
    {
      // The existence check runs before anything is sent, so no image is registered on the server
      // for a missing file.
      if (!File.Exists(filePath))
      {
        throw new FileNotFoundException("Unable to find the image file to upload", filePath);
      }

      String imageName = Path.GetFileName(filePath);
      Int32 imageId = -1;

      // Register the image on the server and get the pointer to write to
      Byte[] imagePointer = MailMergeUploadImageInfo(templateId, imageName, out imageId);

      Int32 bytesRead = 0;
      using (FileStream fs = File.OpenRead(filePath))
      {
        if (fs == null)
        {
          throw new Exception(String.Format("Could not read file:{0}{1}", Environment.NewLine, filePath));
        }

        Int64 nextByte = 0;
        Int64 bytesLeft = fs.Length;
        // Chunks are 32K. A 70000-byte file goes up as 32768, 32768 and 4464 bytes at offsets 0,
        // 32768 and 65536.
        Int32 bufferSize = 32 * 1024;       // 32K
        Byte[] buffer = new Byte[bufferSize];

        // Keep sending chunks until done
        while (bytesLeft > 0)
        {
          // The buffer is reallocated to the exact remaining length for the final chunk, so the
          // array sent carries only file bytes.
          if (bytesLeft < bufferSize)
          {
            buffer = new Byte[bytesLeft];
          }

          bytesRead = fs.Read(buffer, 0, buffer.Length);
          // The whole buffer is sent with nextByte as its write offset on the server.
          MailMergeUploadImage(imagePointer, buffer, nextByte);
          // The offset and remaining count advance by the bytes actually read from the file.
          nextByte += bytesRead;
          bytesLeft -= bytesRead;
        }
      }

      // Returns the id the server assigned at registration, or -1 if registration failed.
      return imageId;
    }

    /// <summary>
    /// Tell the server about an image that is going to be uploaded
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="imageName"></param>
    /// <param name="imageId"></param>
    /// <returns>Pointer to the image on the server</returns>
    private Byte[] MailMergeUploadImageInfo(Int32 templateId, String imageName, out Int32 imageId)
    {
      // Preset so the caller gets -1 when the request fails or throws.
      imageId = -1;

      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MailMerge_SaveImageInfo, 2);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeSaveImageInfo.TemplateId, templateId);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeSaveImageInfo.ImageName, imageName);

        CBResponse response = null;
        if (Request(request, 2, out response))
        {
          // The image id falls back to -1 when it is absent from the response.
          imageId = response.GetRequestParamInt(
            (Int32)RequestResponseParameters.ResponseParms_Set_MailMergeSaveImageInfo.ImageId, -1);
          // The pointer is cast with as, so a non-byte-array value yields null.
          return response.GetRequestParam((Int32)RequestResponseParameters.ResponseParms_Set_MailMergeSaveImageInfo.ImagePointer) as Byte[];
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeUploadImageInfo");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      // Null marks a failed registration. The public upload method does not check it.
      return null;
    }

    /// <summary>
    /// Send one chunk of an image to the server
    /// </summary>
    /// <param name="imagePointer"></param>
    /// <param name="imageBuffer"></param>
    /// <param name="nextByte"></param>
    private void MailMergeUploadImage(Byte[] imagePointer, Byte[] imageBuffer, Int64 nextByte)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MailMerge_UploadImage, 3);
        // The pointer, the chunk bytes and the offset together let the server place each chunk
        // independently of the others.
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeUploadImage.ImagePointer, imagePointer);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeUploadImage.ImageBuffer, imageBuffer);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MailMergeUploadImage.NextByte, nextByte);

        CBResponse response = null;
        // The response is ignored, and exceptions are handled below, so a failed chunk does not
        // stop the upload loop.
        Request(request, out response);
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeUploadImage");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }
    }

    /// <summary>
    /// Get the list of creatable objects from the object factory (order is same as object factory)
    /// </summary>
    /// <returns>List of SchemaObjects</returns>
    public List<SchemaObject> MailMergeGetObjectTypes()
    {
      // The list is created before the request, so failures return an empty list rather than null.
      List<SchemaObject> list = new List<SchemaObject>();
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MailMerge_GetObjectTypes, 0);

        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // The server returns only object type ids, which are resolved locally to SchemaObjects.
          List<Int32> otIds = response.GetRequestParam<List<Int32>>((Int32)RequestResponseParameters.ResponseParms_Get_MailMergeGetObjectTypes.ObjectTypes);
          if (otIds != null && otIds.Count > 0)
          {
            SchemaObject schemaObj = null;
            for (Int32 i = 0; i < otIds.Count; i++)
            {
              // Ids for which _requestManager finds no schema object are skipped, so the result
              // can be shorter than the id list while keeping the server's order.
              schemaObj = _requestManager.GetSchemaObject(otIds[i]);
              if (schemaObj != null)
              {
                list.Add(schemaObj);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MailMergeGetObjectTypes");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      return list;
    }

    #region Auto Naming

    /// <summary>
    /// Used for getting the automatic naming (formula) format from the database.
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="enabled"></param>
    /// <returns></returns>
    public String AutoNamingGetText(Int32 objectType, out Boolean enabled)
    {
      // Defaults to false so a failed request reports auto-naming as disabled.
      enabled = false;

      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.AutoNaming_GetText, 1);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_AutoNamingGetText.ObjectType, objectType);

        CBResponse response = null;
        if (Request(request, 2, out response))
        {
          // A missing Enabled value is treated as false.
          enabled = response.GetRequestParamBool(
            (Int32)RequestResponseParameters.ResponseParms_Get_AutoNamingGetText.Enabled, false);

          return response.GetRequestParamString(
            (Int32)RequestResponseParameters.ResponseParms_Get_AutoNamingGetText.Formula);
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "AutoNamingGetText");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }

      // An empty formula is returned when the request fails or throws.
      return String.Empty;
    }
    #endregion

    #endregion

    #region Quick Forms and Mobile Forms

    #region Mobile form

    public String MobileFormRead(Guid userID, Int32 objecttype, ref CBFieldCollection results)
    {
      String error = String.Empty;
      return error;
    }

    public String MobileFormUpdate(Guid userID, Int32 objecttype, CBFieldCollection results)
    {
      String error = String.Empty;
      return error;
    }

    /// <summary>
    /// Reads a mobile setting for a specific objecttype from the server
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public string MobileSettingsRead(Int32 objectType, String key, String defaultValue, ref String value)
    {
      // value starts as the default and is replaced only when the server returns a non-null
      // setting, so the default survives failures and missing keys.
      value = defaultValue;
      String error = String.Empty;

      try
      {
        CBRequest request = null;
        CBResponse response = null;
        BuildRequest(ref request,
          RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MobileSettings_Read,
          2);

        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MobileSettingsRead.ObjectType, objectType);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_MobileSettingsRead.Key, key);

        if (Request(request, 1, out response))
        {
          Object resultValue = response.GetRequestParam((Int32)RequestResponseParameters.ResponseParms_Get_MobileSettingsRead.Value);
          if (resultValue != null)
          {
            // The returned object is converted to a string through MesaUtilsBase.ParseString.
            value = MesaUtilsBase.ParseString(resultValue, false);
          }
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "MobileSettingsRead");
        // Unlike most methods here, the exception message is also returned to the caller as the
        // error string. An empty string means success.
        AddinExceptionHandler.HandleException(ex, Guid.Empty, exptionId, null);
        error = ex.Message;
      }

      return error;
    }

    /// <summary>
    /// Save a mobile setting for a specific objecttype in the server database
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="key"></param>
    /// <param name="value"></param> 
    public void MobileSettingsSave(Int32 objectType, String key, String value)
    {
      // There is no try block, so any exception from building or sending reaches the caller.
      CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
        RequestResponseParameters.RequestMethodId.MobileSettings_Save, 3);

      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MobileSettingsSave.ObjectType, objectType);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MobileSettingsSave.Key, key);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_MobileSettingsSave.Value, value);

      Request(request);
    }
    #endregion

    #region Quick Form and Views

    /// <summary>
    /// Get results from a saved quick view/form from server database
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="type"></param>
    /// <returns>DataSet of quick view/form fields</returns>
    public DataSet QuickViewGetFields(Int32 objectType, QuickFormType type)
    {
      #region Locals

      Int32 resultRowID = -1;
      Guid dispositionID = Guid.Empty;
      DateTime dispositionDate = DateTime.MinValue;
      String parentID = string.Empty;
      DataSet dsResults = null;

      #endregion

      // Stored for VerifyRequiredFields, which reads _objectType rather than taking it as a
      // parameter.
      _objectType = objectType;

      // The output values other than dsResults are not used afterwards. Only the fetched DataSet
      // matters here.
      QuickViewOperation((Int32)DataAccessProcedure.QuickFormGetFields,
       objectType,
       (Int32)type,
       Guid.Empty,
       Guid.Empty,
       DateTime.MinValue,
       DateTime.MinValue,
       String.Empty,
       String.Empty,
       ref dsResults,
       ref resultRowID,
       ref dispositionID,
       ref dispositionDate,
       ref parentID);

      // Required fields are appended only for mobile quick forms; other form types return the
      // saved fields as they are.
      if (type == QuickFormType.QuickFormMobile)
      {
        this.VerifyRequiredFields(ref dsResults);
      }

      return dsResults;
    }

    /// <summary>
    /// Used by mobile to make sure all required fields are added to the settings
    /// </summary>
    /// <param name="dsResults"></param>
    void VerifyRequiredFields(ref DataSet dsResults)
    {
      // New rows are numbered after the existing ones. With 4 saved rows, the first added row gets
      // rownbr "5". This assumes dsResults holds at least one table.
      Int32 rowNumber = dsResults.Tables[0].Rows.Count + 1;

      // _objectType must already be set, as QuickViewGetFields does before calling this method.
      DataTable dtFields = GetFieldInformation(_objectType);
      for (Int32 index = 0; index < dtFields.Rows.Count; index++)
      {
        DataRow row = dtFields.Rows[index];
        DataRow newRow = dsResults.Tables[0].NewRow();

        // A missing or unparseable required value counts as false, so such fields are never added.
        Boolean required = MesaUtilsBase.ParseBoolean(row["required"], false);
        if (required)
        {
          // For object type 5 and item type 1026, fieldId is "[5],1026", and the filter becomes
          // fieldid = '[5],1026'.
          String fieldId = String.Format("[{0}],{1}", _objectType, row["itemtype"]);

          String filter = String.Format("fieldid = '{0}'", fieldId);

          // A row is added only when no saved row has this field id, so a required field is never
          // added twice.
          if (dsResults.Tables[0].Select(filter).Length == 0)
          {
            // Set up new rown
            newRow["rownbr"] = MesaUtilsBase.ParseString(rowNumber, false);
            // Only the row number, field id and alignment 0 are set. Other columns keep their
            // defaults.
            newRow["fieldid"] = fieldId;
            newRow["align"] = 0;
            dsResults.Tables[0].Rows.Add(newRow);
            rowNumber++;
          }
        }
      }
    }

    /// <summary>
    /// Save a quick view/form in the server database
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="type">Quick View or Quick Form</param>
    /// <param name="fields">list of fields in format: 1,1025;1,1058;5,1026;</param>
    public void QuickViewSaveFields(Int32 objectType, QuickFormType type, List<String> fields)
    {
      StringBuilder sbFields = new StringBuilder();

      foreach (String field in fields)
      {
        // Each field gets a trailing semicolon, so ["1,1025", "5,1026"] becomes "1,1025;5,1026;"
        // and an empty list sends an empty string.
        sbFields.AppendFormat("{0};", field);
      }

      Int32 resultRowID = -1;
      Guid dispositionID = Guid.Empty;
      DateTime dispositionDate = DateTime.MinValue;
      String parentID = string.Empty;
      DataSet dsResults = null;

      // The joined string goes in the first string slot, and the output values are ignored.
      QuickViewOperation((Int32)DataAccessProcedure.QuickFormSaveFields,
        objectType,
        (Int32)type,
        Guid.Empty,
        Guid.Empty,
        DateTime.MinValue,
        DateTime.MinValue,
        sbFields.ToString(),
        String.Empty,
        ref dsResults,
        ref resultRowID,
        ref dispositionID,
        ref dispositionDate,
        ref parentID); 
    }

    #endregion
    #endregion

    #region Tabs

    public void RelatedTabsRead(Int32 formObjectType, List<ItemTypeOption> list)
    {
      // The list is cleared first, so the caller gets an empty list when the request fails or
      // returns no DataSet.
      list.Clear();
      try
      {
        // Get the list of tabs that are saved for this formObjectType
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
          RequestResponseParameters.RequestMethodId.MobileRelatedTabs_Read, 1);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_RelatedTabsRead.ObjectType, formObjectType);
        
        CBResponse response = null;
        if (Request(request, 1, out response))
        {
          // Use the list of ObjectTypes and creata a table of ItemTypeOptions
          DataSet ds = response.GetRequestParam<DataSet>((Int32)RequestResponseParameters.ResponseParms_Get_RelatedTabsRead.ObjectTypes);
          if (ds != null)
          {
            // ItemTypeOptionAdapter turns the returned DataSet into ItemTypeOption entries in the
            // caller's list.
            ItemTypeOptionAdapter adapter = new ItemTypeOptionAdapter();
            adapter.Fill(list, ds);
          }
        }
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "RelatedTabsRead");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }
    }

    /// <summary>
    /// Save the related tabs of a form in the server database
    /// </summary>
    /// <param name="formObjectType">Object type of the form</param>
    /// <param name="list">Tabs in display order</param>
    public void RelatedTabsSave(Int32 formObjectType, List<ItemTypeOption> list)
    {
      try
      {
        CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Update,
          RequestResponseParameters.RequestMethodId.MobileRelatedTabs_Save, 2);

        // Make a string of all the tabs (i.e. "21,0;1,1;3,2;4,3;15,4")
        StringBuilder sb = new StringBuilder();
        for (Int32 i = 0; i < list.Count; i++)
        {
          ItemTypeOption iTypeOption = list[i];
          // Each tab becomes "objectType,position;" with the zero-based list index as its
          // position, so tabs for types 7 then 3 give "7,0;3,1;".
          sb.AppendFormat("{0},{1};", iTypeOption.ObjectType, i);
        }

        // Save the string in the database with a particular form (object type) that it is for
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_RelatedTabsSave.ObjectType, formObjectType);
        request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Set_RelatedTabsSave.ObjectTypes, sb.ToString());

        CBResponse response = null;
        // No response values are expected, and the result is not checked.
        Request(request, 0, out response);
      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "RelatedTabsSave");
        AddinExceptionHandler.HandleException(ex, true, Guid.Empty, exptionId);
      }
    }

    #endregion

    #region DD lists

    /// <summary>
    /// Create a saved list for the given ObjectType and filter the list
    /// </summary>
    /// <param name="objectType"></param>
    /// <param name="activeStatus"></param>
    /// <param name="rowCount"></param>
    /// <returns></returns>
    public Guid FilterItemList(Int32 objectType, ActiveObjects activeStatus, out Int32 rowCount, Int32 subType)
    {
      rowCount = 0;
      Guid recordSetId = Guid.Empty;

      // Build minimal information (just object type)
      String itemList = String.Format("{0},-1,1026;{0},-1,0;", objectType);

      // The item list built above asks only for fixed columns of the object type; object type 7
      // gives "7,-1,1026;7,-1,0;".
      DataSet ds = null;
      // Rows start at 0 with page size 0, the dates span DateTime.MinValue to MaxValue, and the
      // sort order is "0;". The reporting method replaces only a MinValue start date.
      String error = ReportingGetRecordset(ref recordSetId, Guid.Empty, objectType, itemList, 0, 0, ref ds, ref rowCount,
              Guid.Empty, String.Empty, String.Empty, Guid.Empty, Guid.Empty, DateTime.MinValue, DateTime.MaxValue,
              activeStatus, String.Empty, "0;", subType);

      // An error message from the reporting call is turned into a thrown exception, so this method
      // reports failure by throwing.
      if (!String.IsNullOrEmpty(error))
      {
        throw new Exception(error);
      }

      // A recordset id is returned only when it has rows. An empty result yields Guid.Empty, just
      // as if no set existed.
      if (rowCount > 0)
      {
        return recordSetId;
      }
      else
      {
        return Guid.Empty;
      }
    }

    /// <summary>
    /// Used to have the server make the changes for an ObjectList
    /// </summary>
    /// <param name="listRequest"></param>
    /// <returns></returns>
    public ObjectListResult ObjectListRequest(ObjectListRequest listRequest)
    {
      // There is no try block, so exceptions reach the caller.
      CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
        RequestResponseParameters.RequestMethodId.ObjectList_Create, 1);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_ObjectListCreate.ListRequest, listRequest);

      CBResponse response = null;
      Request(request, 1, out response);
      // The first response value is cast with as, so any other type gives null.
      return response.GetRequestParam(0) as ObjectListResult;
    }
    #endregion

    #region Get Billable

    /// <summary>
    /// Get all of the billable object in a list
    /// </summary>
    /// <param name="plural">Use plural of object names</param>
    /// <returns></returns>
    public CBKeyValuePair[] GetBillableObject(Boolean plural)
    {
      CBRequest request = BuildRequest(RequestResponseParameters.RequestType.Get,
        RequestResponseParameters.RequestMethodId.BillableObjectsList_Get, 1);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_BillableObjectsList.Plural, plural);

      CBResponse response = null;
      Request(request, 1, out response);
      // A non-collection or missing result yields null rather than an empty array.
      CBKeyValuePairCollection resultValue = response.GetRequestParam(0) as CBKeyValuePairCollection;
      if (resultValue != null)
      {
        return resultValue.ToArray();
      }
      return null;
    }
    #endregion

    #region Field Information

    /// <summary>
    /// Used to get the any field's value given the fields DataItemTypes
    /// </summary>
    /// <param name="objectId"></param>
    /// <param name="objectType"></param>
    /// <param name="itemType"></param>
    /// <returns></returns>
    public Object GetFieldValue(Guid objectId, Int32 objectType, Int32 itemType)
    {
      CBRequest request = null;
      CBResponse response = null;
      // This uses the BuildRequest overload that fills the request through a ref parameter.
      BuildRequest(ref request, RequestResponseParameters.RequestType.Get,
        RequestResponseParameters.RequestMethodId.Field_Value, 3);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_Field_Value.ObjectId, objectId);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_Field_Value.ObjectType, objectType);
      request.SetRequestParam((Int32)RequestResponseParameters.RequestParams_Get_Field_Value.ItemType, itemType);

      if (Request(request, 1, out response))
      {
        // The raw value is returned untyped, so the caller must cast it to the field's type.
        return response.GetRequestParam(0);
      }
      // Null means the request failed. No exception handling is done here.
      return null;
    }

    #endregion

    #region Reporting

    /// <summary>
    /// Get the data from the server for the given objects as they are filtered and sorted in list format
    /// </summary>
    /// <param name="recordsetID"></param>
    /// <param name="objectType"></param>
    /// <param name="itemList"></param>
    /// <param name="startRow"></param>
    /// <param name="pageSize"></param>
    /// <param name="rowCount"></param>
    /// <returns></returns>
    public DataSet ReportingGetRecordset(Guid recordsetID, Int32 objectType, String itemList,
        Int32 startRow, Int32 pageSize, out Int32 rowCount)
    {
      rowCount = 0;
      DataSet dsObjects = null; 

      // Both dates are filled by GetDateRange for DateRange.Any before use, and their values are
      // taken without a null check.
      DateTime? startDate = DateTime.MinValue;
      DateTime? endDate = DateTime.MinValue;

      MesaUtilsBase.GetDateRange(DateRange.Any,
          DayOfWeek.Sunday,
          out startDate,
          out endDate);
      
      // This overload fixes most filters: no object, relation, filter ids or sort, both active and
      // inactive objects, and subType -1.
      String error= ReportingGetRecordset(
        ref recordsetID,
        Guid.Empty,
        objectType,
        itemList,
        startRow,
        pageSize,
        ref dsObjects,
        ref rowCount,
        Guid.Empty,
        String.Empty,
        String.Empty,
        Guid.Empty,
        Guid.Empty,
        startDate.Value,
        endDate.Value,
        ActiveObjects.BothActiveAndInactive,
        String.Empty,
        String.Empty,
        -1);

      // The error string from the full overload becomes a thrown exception here.
      if (!String.IsNullOrEmpty(error))
      {
        throw new Exception(error);
      }

      return dsObjects;
    }

    /// <summary>
    /// Get the reporting recordset from the database
    /// </summary>
    /// <param name="recordsetID"></param>
    /// <param name="objectID"></param>
    /// <param name="objectType"></param>
    /// <param name="itemList"></param>
    /// <param name="startRow"></param>
    /// <param name="pageSize"></param>
    /// <param name="dsObjects"></param>
    /// <param name="rowCount"></param>
    /// <param name="relatedTo"></param>
    /// <param name="parentChain"></param>
    /// <param name="fromLinked"></param>
    /// <param name="filterID"></param>
    /// <param name="filterID2"></param>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    /// <param name="status"></param>
    /// <param name="sortByArgs"></param>
    /// <param name="sortOrderArgs"></param>
    /// <param name="subType"></param>
    /// <returns></returns>
    public String ReportingGetRecordset(ref Guid recordsetID, 
        Guid objectID, 
        Int32 objectType, 
        String itemList,
        Int32 startRow, 
        Int32 pageSize, 
        ref DataSet dsObjects, 
        ref Int32 rowCount,
        Guid relatedTo, 
        String parentChain, 
        String fromLinked, 
        Guid filterID, 
        Guid filterID2,
        DateTime startDate, 
        DateTime endDate, 
        ActiveObjects status, 
        String sortByArgs, 
        String sortOrderArgs, 
        Int32 subType)
    {
      // Both outputs are reset first, so a failure leaves the caller with rowCount 0 and a null
      // DataSet.
      String error = String.Empty;
      rowCount = 0;
      dsObjects = null;

      try
      {
        // A DateTime.MinValue start is replaced with the fixed lower bound 1/1/1753.
        if (startDate == DateTime.MinValue)
        {
          startDate = MesaUtilsBase.ParseDate("1/1/1753");
        }

        // Only a DateTime.MinValue end date is replaced, with 12/31/9999. Any other end date,
        // including DateTime.MaxValue, passes through unchanged.
        if (endDate == DateTime.MinValue)
        {
          endDate = MesaUtilsBase.ParseDate("12/31/9999");
        }

        // Only this exact sort string is rewritten, to "4,-1,-1". All other values pass through as
        // given.
        if (sortByArgs == "4,-1,1026,;")
        {
          sortByArgs = "4,-1,-1";
        }

        // recordsetID and rowCount are passed by ref, so the id of the created or reused set and
        // the total row count come back to the caller through them.
        dsObjects = _requestManager.Get_Recordset(
          ref recordsetID,
          objectID,
          objectType,
          itemList,
          startRow,
          pageSize,
          ref rowCount,
          relatedTo,
          parentChain,
          fromLinked,
          filterID,
          filterID2,
          startDate,
          endDate,
          (Int32)status,
          sortByArgs,
          sortOrderArgs
        );

      }
      catch (Exception ex)
      {
        String exptionId = String.Format("{0} {1}", "MesaApi", "ReportingGetRecordset");
        AddinExceptionHandler.HandleException(ex, Guid.Empty, exptionId);
        // The message is kept as the return value so callers such as FilterItemList can rethrow
        // it.
        error = ex.Message;
      }

      // An empty string means success; anything else is the exception message.
      return error;
    }

    #endregion

  }
}
