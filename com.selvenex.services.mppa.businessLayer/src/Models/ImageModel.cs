/*
 * Lists, deletes and serves image files for a web API. ImagesClass lists the files in a directory
 * as name and size entries, deletes single files, and returns an image as PNG bytes, shrunk to
 * 70x70 when it is larger. Mandator-scoped calls look up the mandator's name through MandatorClass
 * and use it as a subfolder under the given root. Delete and thumbnail requests first pass the
 * combined path through IsWithinFolder, which rejects any path that resolves outside the folder it
 * was built from. Failures are logged through Log.WebAPI and reported as Success false or a
 * BadRequest response; they are not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Configuration;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    /// <summary>
    /// One listed file: the bare file name, the fixed type marker "f" set by Read, and the file's
    /// length in bytes.
    /// </summary>
    public class ImageModel
    {
        public String name { get; set; }
        public String type { get; set; }
        public long size { get; set; }
    }
    /// <summary>
    /// Names a file to delete inside the folder of the mandator whose GUID is ModelGuid.
    /// </summary>
    public class DestroyImageModel
    {
        public Guid ModelGuid { get; set; }
        public String name { get; set; }
    }
    /// <summary>
    /// When Success is false a listing or directory step failed, and Images holds an empty list.
    /// </summary>
    public class ReadImagesModel
    {
        public bool Success { get; set; }
        public List<ImageModel> Images { get; set; }
    }

    #region CLASSES
    public class ImagesClass
    {
        /// <summary>
        /// Each method that needs a mandator name creates this again with a new MPPAEntities
        /// context, so the field carries no state from one call to the next.
        /// </summary>
        MandatorClass _mandator;

        /// <summary>
        /// Thumbnail bounds: GetImage scales an image that exceeds either limit to exactly this
        /// size.
        /// </summary>
        private const int imageHeight = 70;
        private const int imageWidth = 70;

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Lists the files in root, then the NewsImagesPath setting, then the mandator name. The
        /// base directory is created when it is absent, but the mandator subfolder is not, so a
        /// missing subfolder gives Success true with no images, by way of Read. If creating the
        /// base directory throws, path stays null and Read is skipped, so the method returns
        /// Success false with an empty list.
        /// </summary>
        public ReadImagesModel ReadImages(GuidModel MandatorGuid, string root)
        {
            ReadImagesModel result = new ReadImagesModel() { Success = true, Images = new List<ImageModel>() };
            _mandator = new MandatorClass(new MPPAEntities());
            string dir = Path.Combine(root, WebConfigurationManager.AppSettings["NewsImagesPath"]);
            string path = null;
            string name = _mandator.GetMandatorName(MandatorGuid.ModelGuid.ToString());
            if (Directory.Exists(dir))
            {
                path = Path.Combine(dir, name);
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    path = Path.Combine(dir, name);
                }
                catch (Exception ex)
                {
                    Log.WebAPI.Error(String.Concat("The NewsImages couldn't be created", ex));
                    result.Success = false;
                }
            }

            if (path != null)
            {
                result = Read(path);
            }

            return result;
        }

        /// <summary>
        /// Lists the template image folder directly, with no mandator subfolder.
        /// </summary>
        public ReadImagesModel ReadImageTemplateImages(string root)
        {
            ReadImagesModel result = Read(root);
            return result;
        }

        /// <summary>
        /// Each file is opened only to read its name and length; its contents are not read. A
        /// missing root is not an error and gives Success true with an empty list. An exception on
        /// any file ends the loop and returns Success false with the empty list set at the start,
        /// not the partial list.
        /// </summary>
        public ReadImagesModel Read(string root)
        {
            ReadImagesModel result = new ReadImagesModel() { Success = true, Images = new List<ImageModel>() };
            try
            {
                List<ImageModel> resultList = new List<ImageModel>();
                if (Directory.Exists(root))
                {
                    string[] files = Directory.GetFiles(root);
                    foreach (var item in files)
                    {
                        var fs = new FileStream(item, FileMode.Open, System.IO.FileAccess.Read);

                        if (fs.CanRead)
                        {
                            // Type is the literal "f" for every file, and size is the length at
                            // the moment the file is opened.
                            resultList.Add(new ImageModel() { name = Path.GetFileName(fs.Name), type = "f", size = fs.Length });
                        }
                        fs.Close();
                    }

                }
                result.Success = true;
                result.Images = resultList;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("There was an error at reading the images for mandator " + e.Message);
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Deletes the named file in root under the mandator's name. If the combined path leaves
        /// that mandator folder, for example with the name "../Other/a.png", nothing is deleted and
        /// a new ResponseObject is returned without Success being set.
        /// </summary>
        public ResponseObject DestroyImage(DestroyImageModel ImageModel, string root)
        {
            ResponseObject result = new ResponseObject();
            _mandator = new MandatorClass(new MPPAEntities());
            String mandatorName = _mandator.GetMandatorName(ImageModel.ModelGuid.ToString());
            string mandatorPath = Path.Combine(root, mandatorName);
            string ImagePath = Path.Combine(mandatorPath, ImageModel.name);
            if (!IsWithinFolder(mandatorPath, ImagePath))
            {
                return result;
            }
            return DeleteImage(ImagePath);
        }

        /// <summary>
        /// Applies the same containment rule, using root itself as the folder, to template images.
        /// </summary>
        public ResponseObject DeleteImageTemplateImage(string root, string name)
        {
            string ImagePath = Path.Combine(root, name);
            if (!IsWithinFolder(root, ImagePath))
            {
                return new ResponseObject();
            }
            return DeleteImage(ImagePath);
        }

        /// <summary>
        /// Success is set only when the file exists: true after the delete, false when File.Delete
        /// throws. A missing file returns the ResponseObject untouched.
        /// </summary>
        public ResponseObject DeleteImage(string ImagePath)
        {
            ResponseObject result = new ResponseObject();
            if (File.Exists(ImagePath))
            {
                try
                {
                    File.Delete(ImagePath);
                    result.Success = true;
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("There was an error at deleting an image " + e.Message);
                    result.Success = false;
                }

            }
            return result;

        }

        /// <summary>
        /// Serves the file at path in root under the mandator's name, through GetImage.
        /// Path.Combine returns path unchanged when path is rooted, so an absolute path would point
        /// outside dir; IsWithinFolder catches that case and any ".." segments, and the method then
        /// answers 400.
        /// </summary>
        public HttpResponseMessage Thumbnail(string MandatorGuid, string path, string root)
        {
            _mandator = new MandatorClass(new MPPAEntities());
            string name = _mandator.GetMandatorName(MandatorGuid);
            string dir = Path.Combine(root, name);
            string ImagePath = Path.Combine(dir, path);
            if (!IsWithinFolder(dir, ImagePath))
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            return GetImage(ImagePath);
        }

        /// <summary>
        /// Works like Thumbnail, but resolves path against root with no mandator lookup.
        /// </summary>
        public HttpResponseMessage ThumbnailMandator(string root, string path)
        {

            string ImagePath = Path.Combine(root, path);
            if (!IsWithinFolder(root, ImagePath))
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            return GetImage(ImagePath);
        }

        /// <summary>
        /// GetFullPath expands both sides, so ".." and relative parts are resolved before the
        /// comparison. The base path gets exactly one trailing separator, so a base of C:\img
        /// matches C:\img\a.png but not C:\img2\a.png. A null or empty baseDir means the current
        /// directory. The comparison ignores case, and any exception from invalid path text gives
        /// false.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string filePath)
        {
            try
            {
                string basePath = Path.GetFullPath(String.IsNullOrEmpty(baseDir) ? "." : baseDir)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(filePath);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes the file with System.Drawing and answers with PNG bytes whatever the source
        /// format was. Any failure, such as a missing file or data that is not an image, is logged
        /// and answered with 400.
        /// </summary>
        public HttpResponseMessage GetImage(string ImagePath)
        {
            try
            {
                using (FileStream fs = new FileStream(ImagePath,
                                         FileMode.Open,
                                         System.IO.FileAccess.Read))
                {
                    var Image = System.Drawing.Image.FromStream(fs);
                    int width = Image.Width;
                    int height = Image.Height;
                    // If either side is over 70 the image is resized to exactly 70x70, without
                    // keeping its proportions. A 140x35 image is within the height limit (35) but
                    // over the width limit (140), so it becomes 70x70. A 50x60 image is copied at
                    // its own size.
                    if (height > imageHeight || width > imageWidth)
                    {
                        using (var img = new System.Drawing.Bitmap(Image, imageWidth, imageHeight))
                        {
                            using (var ms = new MemoryStream())
                            {
                                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                var response = new HttpResponseMessage(HttpStatusCode.OK);
                                response.Content = new ByteArrayContent(ms.ToArray());
                                return response;
                            }
                        }
                    }
                    else
                    {
                        // The copy is made while fs is still open, because an Image created by
                        // FromStream needs its stream for as long as it is used.
                        using (var img = new System.Drawing.Bitmap(Image))
                        {
                            using (var ms = new MemoryStream())
                            {
                                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                var response = new HttpResponseMessage(HttpStatusCode.OK);
                                response.Content = new ByteArrayContent(ms.ToArray());
                                return response;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("There was an error at retrieving an image " + e.Message);
                var response2 = new HttpResponseMessage(HttpStatusCode.BadRequest);
                return response2;
            }

        }
        #endregion

    }

    #endregion
}
