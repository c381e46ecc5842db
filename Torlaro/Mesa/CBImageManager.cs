/*
 * Supplies images, icons and ImageList slots for schema object types from GIF resources embedded
 * in the assembly that defines MesaApiUi, through one lazily created shared instance. Each object
 * type resolves to a CBTypeImage that is cached in loadedImages and turns its bitmaps into icons
 * on demand. The resource name comes from the schema object's icon key or the type number, with
 * resource "0" as the fallback. For each requested size, InitializeImageList builds an ImageList
 * with the default image in slot 0 followed by one slot per schema object row. imageIndexes maps
 * "type_size" keys to those slots, and AddObject, UpdateObject and Clear keep the three caches in
 * step when schema objects change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Windows.Forms;


using MesaUtilities;

using Domain;
using MesaApi;

namespace Mesa
{
    public sealed class CBImageManager
    {
        /// <summary>
        /// Volatile so that a thread reading the instance outside the lock in Instance sees a fully
        /// constructed object once it has been published.
        /// </summary>
        private static volatile CBImageManager instance = null;
        /// <summary>
        /// Resources are read from the assembly that defines MesaApiUi, so the embedded GIFs have
        /// to be compiled into that assembly.
        /// </summary>
        private static readonly Assembly curAssembly = Assembly.GetAssembly(typeof(MesaApiUi));
        private static readonly object syncRoot = new Object();

        /// <summary>
        /// One ImageList per size, filled by InitializeImageList and reused by GetImageList once
        /// present.
        /// </summary>
        private Dictionary<ImageSize, ImageList> imageLists = new Dictionary<ImageSize, ImageList>();
        /// <summary>
        /// Per-type image cache keyed by object type; entries leave it only through UpdateObject
        /// and Clear.
        /// </summary>
        private Dictionary<int, CBTypeImage> loadedImages = new Dictionary<int, CBTypeImage>();
        /// <summary>
        /// Maps keys such as "12_32" (type 12 at 32x32) to the slot of that type's image in the
        /// matching ImageList; "0_..." keys point at the default image.
        /// </summary>
        private Dictionary<string, int> imageIndexes = new Dictionary<string, int>();
        /// <summary>
        /// Source of the schema objects whose IconKey decides which embedded resource a type loads
        /// in GetTypeImage.
        /// </summary>
        private CBRestRequestManager _requestManager = OutlookRequestManager.Instance;

        private CBImageManager()
        { }

        public static CBImageManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating one.
                if (instance == null)			
                {  
                    lock (syncRoot)			
                    {
                        if (instance == null)				
                            instance = new CBImageManager();			
                    }
                }
                return instance;
            }
        }

        public Image GetImage(string imageName, ImageSize imageSize)
        {
            // Name-based lookups read the embedded resources directly, bypassing the per-type
            // cache, and fall back to resource "0" when the name has no image.
            return GetEmbeddedImage(imageName, imageSize, true);
        }

        public Image GetImage(int objectType, ImageSize imageSize)
        {
            return this.GetImage(objectType, imageSize, false);
        }

        /// <summary>
        /// Gets the cached type image for the size. With forceSize set, an image of another pixel
        /// size is resized to the exact dimensions, such as the 32x32 fallback returned for a 48x48
        /// request. Returns null when no type image could be built.
        /// </summary>
        public Image GetImage(int objectType, ImageSize imageSize, bool forceSize)
        {
            Image retval = null;
            CBTypeImage typeImage;

            typeImage = GetTypeImage(objectType);

            if (typeImage != null)
            {
                retval = typeImage.GetImage(imageSize);
            }
            
            if (retval != null && forceSize)
            {
                Size imageSizePixels = GetSize(imageSize);
                if (retval.Size != imageSizePixels)
                {
                    retval = retval.ResizeImage(imageSizePixels.Width, imageSizePixels.Height);
                }
            }
            return retval;
        }
        public Image GetDefaultImage(ImageSize imageSize)
        {
            // Type 0 stands for the default image throughout this class.
            return GetImage(0, imageSize);
        }

        public Icon GetDefaultIcon(ImageSize imageSize)
        {
            return GetIcon(0, imageSize);
        }

        /// <summary>
        /// Returns null when no type image can be built; otherwise CBTypeImage converts and caches
        /// the icon, falling back to its 16x16 icon.
        /// </summary>
        public Icon GetIcon(int objectType, ImageSize imageSize)
        {
            Icon retval = null;
            CBTypeImage typeImage;

            typeImage = GetTypeImage(objectType);

            if (typeImage != null)
            {
                retval = typeImage.GetIcon(imageSize);
            }

            return retval;
        }

        public ImageList GetImageList(ImageSize imageSize)
        {
            ImageList retval = null;

            // A missing list is built on first request. If the schema has no object rows,
            // InitializeImageList returns null and nothing is cached, so the next call tries
            // again.
            if (imageLists.ContainsKey(imageSize))
            {
                retval = imageLists[imageSize];
            }
            else
            {
                retval = InitializeImageList(imageSize);
            }
            return retval;
        }

        /// <summary>
        /// Returns the type's slot in the list of this size, the default image's slot when the type
        /// has none, or -1 when neither exists.
        /// </summary>
        public int GetImageIndex(int objectType, ImageSize imageSize)
        {
            int retval = -1;

            // The list is built here only while no index exists for any size. Once one size has
            // been built, another size's indexes exist only after GetImageList has built that
            // size; until then this returns -1.
            if (imageIndexes.Count == 0)
            {
                InitializeImageList(imageSize);
            }

            string key = GetImageIndexKey(objectType, imageSize);
            if (imageIndexes.ContainsKey(key))
            {
                retval = imageIndexes[key];
            }
            else if (objectType != 0)
            {
                // didn't find an image for the object type, so use the default
                retval = GetImageIndex(0, imageSize);
            }
            return retval;
        }

        /// <summary>
        /// Builds the ImageList for one size from the schema's object table, replacing any list and
        /// index entries already held for that size. Returns null and stores nothing when the
        /// schema or its rows are absent.
        /// </summary>
        private ImageList InitializeImageList(ImageSize imageSize)
        {
            ImageList retval = null;

            if (MesaSchema.Instance != null)
            {
                DataTable objects = MesaSchema.Instance.datTblSysObjects;

                if (objects != null && objects.Rows.Count > 0)
                {
                    int curObjectType = 0;

                    retval = new ImageList();
                    // An ImageList stores every image at its ImageSize, so images of another pixel
                    // size are scaled to fit.
                    retval.ImageSize = GetSize(imageSize);
                    retval.ColorDepth = ColorDepth.Depth32Bit;

                    // first create a record for the default image
                    Image defaultImage = GetDefaultImage(imageSize);
                    // The default image is added before any rows so that, when present, it takes
                    // slot 0.
                    if (defaultImage != null)
                    {
                        string key = GetImageIndexKey(curObjectType, imageSize);
                        int index = retval.Images.Count;
                        retval.Images.Add(defaultImage);

                        // Removing first lets a rebuild overwrite a stale key, because
                        // Dictionary.Add throws on a duplicate key.
                        if (imageIndexes.ContainsKey(key))
                        {
                            imageIndexes.Remove(key);
                        }
                        imageIndexes.Add(key, index); // add the default image
                    }

                    // now create a record for each object

                    for (int i = 0; i < objects.Rows.Count; i++)
                    {
                        // Each row is wrapped in a SchemaObject only to read its Id; slots follow
                        // the table's row order.
                        curObjectType = new SchemaObject(objects.Rows[i]).Id;
                        AddObjectToList(curObjectType, imageSize, ref retval);
                    }

                    if (imageLists.ContainsKey(imageSize))
                    {
                        imageLists.Remove(imageSize);
                    }
                    imageLists.Add(imageSize, retval);
                }
            }
            return retval;
        }

        /// <summary>
        /// Appends the type's image and records its slot, taken as the image count just before the
        /// add. For example, a list holding the default plus two objects gives the new image slot
        /// 3. Types of 0 or below are skipped.
        /// </summary>
        private void AddObjectToList(int objectType, ImageSize imageSize, ref ImageList imageList)
        {
            if (objectType > 0)
            {
                // don't create a record for type 0, because that's for the 'default'
                Image curImage = GetImage(objectType, imageSize);
                // A type without its own resource still gets a slot holding the default picture,
                // because the embedded lookup falls back to resource "0" when that resource
                // exists.
                if (curImage != null)
                {
                    string key = GetImageIndexKey(objectType, imageSize);
                    int index = imageList.Images.Count;

                    imageList.Images.Add(curImage);

                    if (imageIndexes.ContainsKey(key))
                    {
                        imageIndexes.Remove(key);
                    }
                    imageIndexes.Add(key, index);
                }
            }
        }

        /// <summary>
        /// Looks up or builds the cached CBTypeImage for a type, returning null and caching nothing
        /// when MesaSchema.Instance is null. The resource key is the schema object's IconKey when
        /// set, otherwise the type number; type 12 with no IconKey loads resources named "12" plus
        /// the size suffix.
        /// </summary>
        private CBTypeImage GetTypeImage(int objectType)
        {
            CBTypeImage retval = null;

            if (loadedImages.ContainsKey(objectType))
            { // get it from the 'cache'
                retval = loadedImages[objectType];
            }
            else if (MesaSchema.Instance != null)
            { // find it and add it to the cache
                string imageKey = "0";
                SchemaObject schemaObject = _requestManager.GetSchemaObject(objectType);

                if (schemaObject != null)
                {
                    if (!string.IsNullOrEmpty(schemaObject.IconKey))
                    {
                        // not all objects have a 'custom' icon...some just use a generic icon
                        // so fall back on the objecttype if there is not a custom one
                        imageKey = schemaObject.IconKey;
                    }
                    else
                    {
                        imageKey = objectType.ToString();
                    }
                }
                else
                {
                    imageKey = objectType.ToString();
                }

                // Each load falls back to resource "0", so a missing picture for this key yields
                // the default picture rather than null.
                Image img16 = GetEmbeddedImage(imageKey, ImageSize.Size16x16, true);
                Image img32 = GetEmbeddedImage(imageKey, ImageSize.Size32x32, true);
                Image img48 = GetEmbeddedImage(imageKey, ImageSize.Size32x32, true);

                retval = new CBTypeImage(objectType, img16, img32, img48);
                // Add cannot hit a duplicate here because the cache check above failed for this
                // type.
                loadedImages.Add(objectType, retval);
            }
            return retval;
        }

        private CBTypeImage GetDefaultTypeImage()
        {
            return GetTypeImage(0);
        }

        /// <summary>
        /// Public entry point that always permits the fallback to resource "0".
        /// </summary>
        public static Image GetEmbeddedImage(string name, ImageSize imageSize)
        {
            return GetEmbeddedImage(name, imageSize, true);
        }

        private static Image GetEmbeddedImage(string name, ImageSize imageSize, bool allowDefault)
        {
            Image retval = null;

            if (!GetEmbeddedImage(name, imageSize, allowDefault, out retval))
            {
                retval = null;
            }
            return retval;
        }

        /// <summary>
        /// Loads resource "Mesa.MesaTypeImages.{name}{size}.gif"; name "12" at 32x32 gives
        /// "Mesa.MesaTypeImages.1232.gif". When the resource is absent and allowDefault is set, it
        /// retries once with name "0" and allowDefault off, so the recursion stops after one step.
        /// Exceptions go to AddinExceptionHandler, and the result is true only when an image was
        /// produced.
        /// </summary>
        private static bool GetEmbeddedImage(string name, ImageSize imageSize, bool allowDefault, out Image iconReturn)
        {
            iconReturn = null;
            try
            {
                string sizeText = GetImageSizeText(imageSize);
                string resourceName = string.Format("Mesa.MesaTypeImages.{0}{1}.gif", name, sizeText);
                using (Stream s = curAssembly.GetManifestResourceStream(resourceName))
                {
                    if (s != null)
                    {
                        using (Image streamImage = Image.FromStream(s))
                        {
                            // Copying into a new Bitmap lets the stream and the decoded image be
                            // disposed here; an Image from FromStream needs its stream to stay
                            // open for its lifetime.
                            iconReturn = new Bitmap(streamImage);
                        }
                    }
                    else if (allowDefault)
                    {
                        return GetEmbeddedImage("0", imageSize, false, out iconReturn);
                    }
                }
            }
            catch (Exception ex)
            {
                string section = string.Format("{0} {1}", "CBImageManager", "GetEmbeddedImage")
                        ;

                AddinExceptionHandler.HandleException(ex, Guid.Empty, section);
            }
            return (iconReturn != null);
        }

        /// <summary>
        /// Joins the type and size text with an underscore; type 7 at 48x48 gives "7_48".
        /// </summary>
        private string GetImageIndexKey(int objectType, ImageSize imageSize)
        {
            return string.Format("{0}_{1}", objectType, GetImageSizeText(imageSize));
        }

        /// <summary>
        /// Any size other than 32x32 or 48x48 maps to "16", which is also the resource name suffix.
        /// </summary>
        private static string GetImageSizeText(ImageSize imageSize)
        {
            string retval = "16";
            switch (imageSize)
            {
                case ImageSize.Size32x32:
                    retval = "32";
                    break;
                case ImageSize.Size48x48:
                    retval = "48";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Same mapping as GetImageSizeText but in pixels, with unrecognised values giving 16x16.
        /// </summary>
        private Size GetSize(ImageSize imageSize)
        {
            Size retval = new Size(16, 16);
            switch (imageSize)
            {
                case ImageSize.Size32x32:
                    retval = new Size(32, 32);
                    break;
                case ImageSize.Size48x48:
                    retval = new Size(48, 48);
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Appends the type's image to every ImageList built so far. Calling it for a type already
        /// listed appends another copy and points the index key at the new slot.
        /// </summary>
        public void AddObject(int objectType)
        {
            ImageList imageList = null;

            foreach(ImageSize imageSize in imageLists.Keys)
            {
                imageList = imageLists[imageSize];
                AddObjectToList(objectType, imageSize,ref imageList);
            }
        }

        /// <summary>
        /// Drops the cached type image so the lookup below reloads it from the schema object's
        /// current icon key. It then writes the reloaded image into the existing slot of each built
        /// list, leaving the slot count unchanged.
        /// </summary>
        public void UpdateObject(int objectType)
        {
            // clean it out of the loaded typeImages
            if (loadedImages.ContainsKey(objectType))
            {
                loadedImages.Remove(objectType);
            }
            if (imageLists.Count > 0)
            {
                CBTypeImage typeImage = GetTypeImage(objectType);
                int imageIndex = -1;
                foreach (ImageSize imageSize in imageLists.Keys)
                {
                    imageIndex = GetImageIndex(objectType, imageSize);
                    if (imageIndex >= 0)
                    {
                        // Replacing in place keeps the slot number, so list items already showing
                        // this index pick up the new picture.
                        imageLists[imageSize].Images[imageIndex] = typeImage.GetImage(imageSize);
                    }
                }
            }
        }

        /// <summary>
        /// Empties all three caches; lists and type images are rebuilt lazily on the next request.
        /// </summary>
        public void Clear()
        {
            imageLists.Clear();
            loadedImages.Clear();
            imageIndexes.Clear();
        }
    }

    /// <summary>
    /// Holds one object type's images keyed by size, plus the icons created from them so far.
    /// </summary>
    internal class CBTypeImage
    {
        private int objectType;
        public int ObjectType
        {
            get
            {
                return objectType; 
            }
            set 
            { 
                objectType = value; 
            }
        }

        /// <summary>
        /// Uses the same image for all three sizes.
        /// </summary>
        public CBTypeImage(int objectType, Image image)
            :this(objectType, image, image, image)
        { }

        private Dictionary<ImageSize, Image> images = new Dictionary<ImageSize, Image>(3);

        private Dictionary<ImageSize, Icon> icons = new Dictionary<ImageSize, Icon>(3);

        /// <summary>
        /// Null images are left out, so GetImage falls back for those sizes.
        /// </summary>
        public CBTypeImage(int objectType, Image image16, Image image32, Image image48)
        {
            this.objectType = objectType;
            if (image16 != null)
            {
                images.Add(ImageSize.Size16x16, image16);
            }
            if (image32 != null)
            {
                images.Add(ImageSize.Size32x32, image32);
            }
            if (image48 != null)
            {
                images.Add(ImageSize.Size48x48, image48);
            }
        }

        /// <summary>
        /// Returns the image of the requested size, otherwise the 32x32 image, otherwise null.
        /// </summary>
        public Image GetImage(ImageSize imageSize)
        {
            Image retval = null;

            if (images.ContainsKey(imageSize))
            {
                retval = images[imageSize];
            }
            else if (images.ContainsKey(ImageSize.Size32x32))
            {
                retval = images[ImageSize.Size32x32];
            }
            return retval;
        }

        /// <summary>
        /// Returns a cached icon, or builds and caches one from the image of the requested size
        /// when that image is a Bitmap. A size that yields no icon falls back to the 16x16 icon;
        /// that call never recurses again.
        /// </summary>
        public Icon GetIcon(ImageSize imageSize)
        {
            Icon retval = null;

            if (icons.ContainsKey(imageSize))
            {
                retval = icons[imageSize];
            }
            else if (images.ContainsKey(imageSize))
            {
                // create the icon
                Bitmap bitmap = images[imageSize] as Bitmap;
                if (bitmap != null)
                {
                    // Only 16x16 icons are forced to their exact size; larger icons take the
                    // bitmap's own size.
                    if (imageSize == ImageSize.Size16x16 && bitmap.Size != new Size(16, 16))
                    {
                        // resize the image down to 16x16
                        bitmap = bitmap.ResizeImage(16, 16) as Bitmap;
                    }

                    retval = Icon.FromHandle(bitmap.GetHicon());
                    icons.Add(imageSize, retval);
                }
            }
            if (retval == null && imageSize != ImageSize.Size16x16)
            {
                retval = GetIcon(ImageSize.Size16x16);
            }
            return retval;
        }
    }
}
