/*
 * Declares file explorer operations over folders and files reached either by collection path
 * strings or by numeric item ids, together with lookups that link items to object Guids and client
 * portal copies. Most operations report through a FileExplorerResponse, while downloads return a
 * FileExplorerDownload and lookups return Guids, ids or flags.
 */
using MesaUtilities;
using Models;
using System;
using System.Collections.Generic;

namespace Domain
{
    public interface IFileExplorerService
    {
        List<FileExplorerItem> QuickSearch(string currentCollectionPath, string searchString);
        FileExplorerItem FindMappedTypeFolder(int objectType);
        FileExplorerResponse GetClientPortalCopyByOriginalObjectId(Guid objectId);
        /// <summary>
        /// Both arguments default to null, so the method can be called with none, one or both of
        /// them.
        /// </summary>
        FileExplorerResponse GetCollectionItems(string targetPath = null, string specified = null);
        FileExplorerResponse AutoGenerateFolder(Guid objectId);
        FileExplorerResponse AssociateDocuments(string collectionPath, List<DocumentsFile> documentFiles);
        FileExplorerResponse AssociateExistingFolder(string folderPath, int objType, Guid objId);
        FileExplorerResponse UpdateRelatedItemId(long portalCopyItemId, long originalItemId);
        FileExplorerResponse UpdateItemName(long itemId, string newName);
        FileExplorerResponse CreateFolder(string collectionPath, string folderName);
        /// <summary>
        /// This overload takes the parent item id instead of a collection path; RenameItem,
        /// DeleteItem and DeleteItemList offer the same path-or-id pairing.
        /// </summary>
        FileExplorerResponse CreateFolder(long collectionItemId, string folderName);
        /// <summary>
        /// objType is a nullable int that defaults to null, so a caller may create the folder
        /// without giving a type.
        /// </summary>
        FileExplorerResponse CreateTopLevelFolder(string folderName, int? objType = null);
        FileExplorerResponse CopyItem(string originPath, string destinationCollectionPath);
        FileExplorerResponse CopyItemList(string destinationCollectionPath, List<string> itemPaths);
        FileExplorerResponse MoveItem(string originPath, string destinationCollectionPath);
        FileExplorerResponse MoveItemList(string destinationCollectionPath, List<string> itemPaths);
        FileExplorerResponse RenameItem(long itemId, string newName);
        FileExplorerResponse RenameItem(string itemPath, string newName);
        FileExplorerResponse DeleteItem(string itemPath);
        FileExplorerResponse DeleteItem(long itemId);
        FileExplorerResponse DeleteItemList(long[] itemIds);
        FileExplorerResponse DeleteItemList(string[] itemPaths);
        /// <summary>
        /// Both flags default to false, so a call that omits them passes false for overwriting and
        /// for the client portal copy.
        /// </summary>
        FileExplorerResponse Upload(string collectionPath, MesaFile uploadedFile, bool overwriteExisting = false, bool isClientPortalCopy = false);
        /// <summary>
        /// The token is a nullable Guid, so a caller may pass null instead of a token value.
        /// </summary>
        FileExplorerResponse UnlockFile(string path, Guid? token);
        FileExplorerDownload Download(string targetItemPath);
        /// <summary>
        /// Unlike Download, which takes one item path, this method takes a list of file paths.
        /// </summary>
        FileExplorerDownload DownloadArchive(List<string> filePathList);
        Guid GetObjectIdFromPath(string path, bool getClientPortalCopy = false);
        Guid GetObjectParentId(string path);
        /// <summary>
        /// The flag defaults to false, so a call that omits it passes false for getting the
        /// original id.
        /// </summary>
        Guid GetObjectIdFromItemId(long itemId, bool getOriginalIdForClientPortalCopy = false);
        long GetItemIdFromObjectId(Guid objectId);
        bool IsUniqueVirtualPath(string folder, string filename);
        long GetMaxAllowedFileUploadSizeBytes();
    }

}
