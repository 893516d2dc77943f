using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Web API controller whose actions return either IHttpActionResult values, where failures are
    /// 400 responses whose body is a translation key string such as "messages.ReadFailed", or raw
    /// HttpResponseMessage objects built by ImagesClass for thumbnails.
    /// </summary>
    public class ImagesController : ApiController
    {
        /// <summary>
        /// Set only by UploadNewsImages, where it resolves the mandator name that becomes the news
        /// image subfolder.
        /// </summary>
        private MandatorClass _mandator;
        /// <summary>
        /// Created at the start of each logo and video upload action over a new MPPAEntities
        /// context; its MandatorRepository turns the posted mandator Guid into a Mandator whose
        /// Name names the per-mandator folder.
        /// </summary>
        private UnitOfWork _unitOfWork;
        /// <summary>
        /// Recreated by every non-upload action before it delegates listing, deletion or thumbnail
        /// work to ImagesClass.
        /// </summary>
        private ImagesClass _images;
        /// <summary>
        /// Inclusive pixel limits for news image uploads: a 350x350 image is accepted, while
        /// 351x200 or 200x351 is rejected with "messages.ImageSizeError".
        /// </summary>
        const int maxWidth = 350;
        const int maxHeight = 350;

        /// <summary>
        /// Inclusive pixel limits shared by UploadLogo and UploadVehicleLogo; 64x64 passes, 65x64
        /// fails.
        /// </summary>
        const int maxLogoWidth = 64;
        const int maxLogoHeight = 64;

        /// <summary>
        /// Inclusive limits shared by UploadStationProviderLogo and UploadChargingPointLogo; the
        /// box is not square, so 120x126 passes but 126x120 fails on width.
        /// </summary>
        const int maxProviderLogoWidth = 120;
        const int maxProviderLogoHeight = 126;

        /// <summary>
        /// Inclusive limits for UploadMerchantLogo only, a wide box: 94x56 passes, 56x94 fails on
        /// height.
        /// </summary>
        const int maxMerchLogoWidth = 94;
        const int maxMerchLogoHeight = 56;

        /// <summary>
        /// Lists news images for one mandator: the physical assets root and the posted Guid model
        /// go to ImagesClass.ReadImages, and on success only its Images collection is sent back,
        /// not the whole ReadImagesModel.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult ReadImages(GuidModel MandatorGuid)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            // The session check runs before any configuration or filesystem access, and the same
            // three-line prologue opens every action in this controller.
            Utils.CheckSessionValidity(_users, userinfo);

            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            // MapPath turns the configured application-relative AssetsPath into the physical
            // folder that ImagesClass reads from.
            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            
            // Gets the assets root rather than the news images subfolder that DestroyImage and
            // Thumbnail compute, so ImagesClass.ReadImages is responsible for locating the folder
            // below it.
            ReadImagesModel response = _images.ReadImages(MandatorGuid, Assets);

            if (response.Success)
            {
                return Ok(response.Images);
            }
            else
            {
                // Failure details from ImagesClass are dropped; the client only receives the
                // translation key.
                return BadRequest("messages.ReadFailed");
            }
        }

        /// <summary>
        /// Lists the images stored in the single email templates folder; it takes no mandator, so
        /// every caller sees the same set.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult ReadMandatorImages()
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            // Path.Combine appends the EmailTemplatesPath setting to the mapped assets root; if
            // that setting were an absolute path, Path.Combine would return it unchanged and
            // ignore the assets root.
            string EmailPath = Path.Combine(Assets,WebConfigurationManager.AppSettings["EmailTemplatesPath"]);

            ReadImagesModel response = _images.ReadImageTemplateImages(EmailPath);

            if (response.Success)
            {
                return Ok(response.Images);
            }
            else
            {
                return BadRequest("messages.ReadFailed");
            }
        }

        /// <summary>
        /// Deletes a news image: the posted DestroyImageModel and the news images root go to
        /// ImagesClass.DestroyImage, which decides which file under that root is removed.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DestroyImage(DestroyImageModel ImageModel)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            
            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            string NewsImagesPath = WebConfigurationManager.AppSettings["NewsImagesPath"];

            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            string ImagesDirectory = Path.Combine(Assets, NewsImagesPath);

            // On success the whole ResponseObject is echoed back as the 200 body rather than a
            // bare status.
            ResponseObject response = _images.DestroyImage(ImageModel, ImagesDirectory);

            if (response.Success)
            {
                return Ok(response);
            }
            else
            {
                return BadRequest("messages.DeleteFailed");
            }
        }

        /// <summary>
        /// Deletes an email template image by name; only ImageModel.name is forwarded, so any other
        /// fields of the posted model have no effect here.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DestroyMandatorImage(DestroyImageModel ImageModel)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            string EmailTemplatesDirectory = Path.Combine(Assets,WebConfigurationManager.AppSettings["EmailTemplatesPath"]);
            
            ResponseObject response = _images.DeleteImageTemplateImage(EmailTemplatesDirectory, ImageModel.name);

            if (response.Success)
            {
                return Ok(response);
            }
            else
            {
                return BadRequest("messages.DeleteFailed");
            }
        }

        /// <summary>
        /// Returns a thumbnail of a news image as a ready-made HttpResponseMessage from
        /// ImagesClass.Thumbnail, so status code, content type and body are entirely decided there.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public HttpResponseMessage Thumbnail(string MandatorGuid, string path)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            string NewsImagesPath = WebConfigurationManager.AppSettings["NewsImagesPath"];

            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            string ImagesDirectory = Path.Combine(Assets, NewsImagesPath);

            // Argument order here is mandator Guid, relative path, then root folder;
            // ThumbnailMandator passes root first and path second, so the two calls are not
            // interchangeable.
            HttpResponseMessage response = _images.Thumbnail(MandatorGuid, path, ImagesDirectory);

            return response;
        }

        /// <summary>
        /// Thumbnail variant for email template images; it needs no mandator because the template
        /// folder is shared.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public HttpResponseMessage ThumbnailMandator(string path)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            _images = new ImagesClass();
            string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            
            string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
            string ImagesDirectory = Path.Combine(Assets, WebConfigurationManager.AppSettings["EmailTemplatesPath"]);

            HttpResponseMessage response = _images.ThumbnailMandator(ImagesDirectory, path);

            return response;
        }


        #region Assets Operations 

        /// <summary>
        /// Uploads a news image for the mandator given in the query string into a subfolder named
        /// after that mandator, accepting only images within maxWidth by maxHeight.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadNewsImages(string MandatorGuid)
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            _mandator = new MandatorClass(new MPPAEntities());
            // The name is looked up before the body is read and before the try block, so a failure
            // here is not caught by the handlers below.
            string mandatorName = _mandator.GetMandatorName(MandatorGuid);
            var RequestContent = Request.Content;
            // Temporary landing folder for multipart file parts; each part is written there under
            // a generated name that MultipartFileData.LocalFileName reports.
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                // The captured context is what lets the later HttpContext.Current.Server.MapPath
                // calls in the loop work after the await.
                HttpContext context = HttpContext.Current;
                // Reads the whole multipart body and writes every file part to disk before the
                // loop runs, so size and type checks happen on files already saved under
                // ~/Uploads.
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                foreach (MultipartFileData file in provider.FileData)
                {
                    // The Content-Disposition filename usually arrives as a quoted string, for
                    // example "\"photo.png\"" including the quote characters.
                    string fileName = file.Headers.ContentDisposition.FileName;

                    // Quotes are trimmed only when both ends carry one, so "\"photo.png\"" becomes
                    // photo.png while a name quoted on one side only is kept as is.
                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    // Some clients send a full client-side path; Path.GetFileName keeps just the
                    // last segment, so "dir/photo.png" becomes photo.png before it is joined to
                    // the target folder.
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    // Settings and the mapped folder are resolved inside the loop, once per file
                    // part.
                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string NewsImagesPath = WebConfigurationManager.AppSettings["NewsImagesPath"];

                    string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
                    string NewsImagesDirectory = Path.Combine(Assets, NewsImagesPath);
                    string imagesFolderForMandator = Path.Combine(NewsImagesDirectory, mandatorName);
                    
                    try
                    {
                        string newFile;
                        // Both branches build the same target path; the only difference is that a
                        // missing mandator folder is created first.
                        if (Directory.Exists(imagesFolderForMandator))
                        {
                            newFile = Path.Combine(imagesFolderForMandator, fileName);
                        }
                        else
                        {
                            var directory = Directory.CreateDirectory(imagesFolderForMandator);
                            newFile = Path.Combine(imagesFolderForMandator, fileName);
                        }

                        // An existing file with the same name is never replaced: the else branch
                        // reports the stored file's size and skips the dimension check.
                        if (!File.Exists(newFile))
                        {
                            using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                            {
                                // Image.FromStream throws for data it cannot decode as an image,
                                // which sends non-image uploads to the inner catch, where the
                                // temporary file is deleted.
                                Image image = Image.FromStream(fileStream);
                                int imageWidth = image.Width;
                                int imageHeight = image.Height;

                                // Both dimensions must fit; a single oversized side rejects the
                                // upload.
                                if (imageWidth <= maxWidth && imageHeight <= maxHeight)
                                {
                                    // The length is read while the stream is still open, because
                                    // it is closed on the next line.
                                    long imageSize = fileStream.Length;
                                    // The stream keeps the temporary file open, so it is closed
                                    // explicitly before File.Move instead of waiting for the using
                                    // block to end.
                                    fileStream.Close();
                                    File.Move(file.LocalFileName, newFile);

                                    // Response shape shared with the duplicate-name branch: the
                                    // cleaned file name, the fixed type value "f" and the size in
                                    // bytes.
                                    var response = new ImageModel
                                    {
                                        name = fileName,
                                        type = "f",
                                        size = imageSize
                                    };

                                    // Returning here ends the action after the first file part, so
                                    // any further parts in the same request are not moved.
                                    return Ok(response);
                                }
                                else
                                {
                                    fileStream.Close();
                                    File.Delete(file.LocalFileName);
                                    return BadRequest("messages.ImageSizeError");
                                }
                            }
                        }
                        else
                        {
                            // Opened only to read the stored file's length; the returned model
                            // describes the file already on disk, not the new upload.
                            using (FileStream fileStream = new FileStream(newFile, FileMode.Open, FileAccess.Read))
                            {
                                long size = fileStream.Length;
                                fileStream.Close();
                                var response = new ImageModel
                                {
                                    name = fileName,
                                    type = "f",
                                    size = size
                                };
                                return Ok(response);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Handles failures per file, such as undecodable images or filesystem
                        // errors, by logging with the mandator name and then removing the
                        // temporary file.
                        Log.WebAPI.Error("There was an error at uploading an image for mandator " + mandatorName + " "  + exception.Message);

                        File.Delete(file.LocalFileName);
                        return BadRequest("messages.UploadFailed");
                    }
                }

                // Reached only when the request contained no file parts at all.
                return Ok();

            }
            catch (Exception exception)
            {
                // Catches failures from reading the multipart body or from the per-file steps that
                // sit outside the inner try, such as file name handling or path building.
                Log.WebAPI.Error("There was an error at uploading an image for mandator " + mandatorName + " " + exception.Message);
                return BadRequest("messages.UploadFailed");
            }
        }

        /// <summary>
        /// Uploads an image into the shared email templates folder; unlike news images there is no
        /// pixel limit, and decoding only confirms that the data is an image.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadImageTemplate()
        {
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                // Same file name clean-up as the news upload: surrounding quotes are stripped and
                // any client path is cut down to the last segment.
                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string emailTemplatesPath = WebConfigurationManager.AppSettings["EmailTemplatesPath"];

                    string Assets = HttpContext.Current.Server.MapPath(AssetsPath);
                    string EmailTemplates = Path.Combine(Assets, emailTemplatesPath);

                    try
                    {
                        string newFile;
                        // Creates the templates folder on the first upload; both branches end with
                        // the same target path.
                        if (Directory.Exists(EmailTemplates))
                        {
                            newFile = Path.Combine(EmailTemplates, fileName);
                        }
                        else
                        {
                            var directory = Directory.CreateDirectory(EmailTemplates);
                            newFile = Path.Combine(EmailTemplates, fileName);
                        }

                        // An existing template of the same name is kept, and its stored size is
                        // returned instead.
                        if (!File.Exists(newFile))
                        {
                            using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                            {
                                // Decoding the stream makes a non-image part throw into the catch
                                // below; the image's width and height are not checked for
                                // templates.
                                Image image = Image.FromStream(fileStream);
                                
                                long imageSize = fileStream.Length;
                                // Closed before the move so the temporary file is not held open
                                // while it is renamed.
                                fileStream.Close();
                                File.Move(file.LocalFileName, newFile);

                                var response = new ImageModel
                                {
                                    name = fileName,
                                    type = "f",
                                    size = imageSize
                                };
                                // Returns after the first file part, so only one template is
                                // stored per request.
                                return Ok(response);
                            }
                        }
                        else
                        {
                            using (FileStream fileStream = new FileStream(newFile, FileMode.Open, FileAccess.Read))
                            {
                                long size = fileStream.Length;
                                fileStream.Close();
                                var response = new ImageModel
                                {
                                    name = fileName,
                                    type = "f",
                                    size = size
                                };
                                return Ok(response);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Per-file failure: logged without a mandator name, then the temporary
                        // file is deleted.
                        Log.WebAPI.Error("There was an error at uploading an image " + exception.Message);

                        File.Delete(file.LocalFileName);
                        return BadRequest("messages.UploadFailed");
                    }
                }

                // Reached only when no file parts were posted.
                return Ok();

            }
            catch (Exception exception)
            {
                // Catches failures in reading the multipart body or outside the inner try.
                Log.WebAPI.Error("There was an error at uploading an image " + exception.Message);
                return BadRequest("messages.UploadFailed");
            }
        }

        /// <summary>
        /// Uploads a mandator logo of at most 64x64 pixels into a folder named after the mandator
        /// and returns its public URL; callers need the "Mandators/Update" permission.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadLogo()
        {
            // Supplies the mandator lookup used once the form field MandatorGuid has been read
            // from the body.
            _unitOfWork = new UnitOfWork(new MPPAEntities());

            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            // The permission list is loaded for the logged-in user's Id, which the session check
            // has just validated.
            var userPermissions = _users.GetUserPermissions(userinfo.Id);

            #region check permissions

            // The permission check runs before the request body is read, so a forbidden caller's
            // file is never written to ~/Uploads.
            if (!userPermissions.Contains("Mandators/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/GetMandators");
                Log.WebAPI.Error("Invalid permissions for user: " + userinfo.UserName + " - " + userinfo.Id);

                // HttpResponseException bypasses the try blocks below, because it is thrown before
                // them, and the client receives 403.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            #endregion


            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string MandatorsLogoPath = WebConfigurationManager.AppSettings["MandatorsLogoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string MandatorLogoDirectory = Path.Combine(AssetsDirectory, MandatorsLogoPath);                    

                    try
                    {
                        // The Guid comes from the named form field MandatorGuid.
                        // NameValueCollection.GetValues returns null for a missing key, so
                        // indexing it throws into the inner catch, which removes the temporary
                        // file and returns "mandators.UploadFailed"; a malformed Guid fails the
                        // same way through Guid.Parse.
                        string mandatorGuid = provider.FormData.GetValues("MandatorGuid")[0];
                        Mandator mandator = _unitOfWork.MandatorRepository.Find(Guid.Parse(mandatorGuid));
                        // The mandator's Name, not its Guid, names the logo subfolder, and the
                        // same Name appears in the returned URL.
                        string MandatorDirectory = Path.Combine(MandatorLogoDirectory, mandator.Name);

                        string newFile;
                        if (!Directory.Exists(MandatorDirectory))
                        {
                            var directory = Directory.CreateDirectory(MandatorDirectory);
                            newFile = Path.Combine(MandatorDirectory, fileName);
                        }
                        else
                        {
                            newFile = Path.Combine(MandatorDirectory, fileName);
                        }

                        // Directory.GetFiles returns full paths, so each entry can be compared
                        // directly with newFile, which was also built from MandatorDirectory.
                        string[] files = Directory.GetFiles(MandatorDirectory);

                        foreach (string f in files)
                        {
                            // Plain ordinal string equality: only an entry whose path text exactly
                            // matches newFile is deleted, which clears the way for the File.Move
                            // below, which would fail if the destination existed.
                            if (f == newFile)
                            {
                                File.Delete(f);
                            }
                        }

                        using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                        {
                            Image image = Image.FromStream(fileStream);
                            int imageWidth = image.Width;
                            int imageHeight = image.Height;
                            // Closed right after reading the dimensions so that both the move and
                            // the delete branches can act on the temporary file.
                            fileStream.Close();

                            // Inclusive 64x64 limit, the same one UploadVehicleLogo uses.
                            if (imageWidth <= maxLogoWidth && imageHeight <= maxLogoHeight)
                            {
                                File.Move(file.LocalFileName, newFile);

                                string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                                // Path.Combine inserts the platform separator, and Replace turns
                                // any backslashes into forward slashes; with AssetsUrl u,
                                // MandatorsLogoPath logos, mandator M1 and file a.png, a Windows
                                // host yields u\logos\M1\a.png, which becomes u/logos/M1/a.png.
                                string ImagePath = Path.Combine(UrlRoot, MandatorsLogoPath, mandator.Name, fileName).Replace("\\", "/");

                                // The 200 body is the URL string, not an ImageModel as the news
                                // and template uploads return.
                                return Ok(ImagePath);
                            }
                            else
                            {
                                File.Delete(file.LocalFileName);

                                return BadRequest("mandators.ImageSizeError");
                            }
                        }

                    }
                    catch (Exception exception)
                    {
                        // Per-file failure, including a missing or unparseable MandatorGuid or an
                        // undecodable image: logged, then the temporary file is removed.
                        Log.WebAPI.Error("There was an error at uploading the mandator logo " + exception.Message);

                        File.Delete(file.LocalFileName);
                        return BadRequest("mandators.UploadFailed");
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures in reading the body or in the file name handling that runs
                // outside the inner try.
                Log.WebAPI.Error("There was an error at uploading the mandator logo " + exception.Message);

                return BadRequest("mandators.UploadFailed");
            }

            // Reached only when the request had no file parts.
            return Ok();
        }

        /// <summary>
        /// Uploads a vehicle logo of at most 64x64 pixels into one shared folder with no mandator
        /// subfolder, and returns its public URL.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadVehicleLogo()
        {
            _unitOfWork = new UnitOfWork(new MPPAEntities());

            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            // There is no permission check beyond the session check, unlike UploadLogo and
            // UploadMerchantLogo.
            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                // There is no inner try here, so any failure inside the loop, for example an
                // undecodable image, goes straight to the outer catch.
                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string VehicleLogos = WebConfigurationManager.AppSettings["VehicleLogoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string VehicleLogosDirectory = Path.Combine(AssetsDirectory, VehicleLogos);
                    
                    string newFile;
                    // Both branches give the same target path; the folder is created only when it
                    // is missing.
                    if (!Directory.Exists(VehicleLogosDirectory))
                    {
                        var directory = Directory.CreateDirectory(VehicleLogosDirectory);
                        newFile = Path.Combine(VehicleLogosDirectory, fileName);
                    }
                    else
                    {
                        newFile = Path.Combine(VehicleLogosDirectory, fileName);
                    }
                   

                    using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                    {
                        Image image = Image.FromStream(fileStream);
                        int imageWidth = image.Width;
                        int imageHeight = image.Height;
                        // Closed before the branch so the temporary file can be moved or deleted.
                        fileStream.Close();

                        if (imageWidth <= maxLogoWidth && imageHeight <= maxLogoHeight)
                        {
                            // When a logo of that name already exists it is kept and the upload is
                            // not moved, yet the URL for the stored file is still returned as
                            // success.
                            if (!File.Exists(newFile))
                            {
                                File.Move(file.LocalFileName, newFile);

                            }

                            string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                            // The URL has no mandator segment: with AssetsUrl u, VehicleLogoPath v
                            // and file a.png the result is u/v/a.png.
                            string ImagePath = Path.Combine(UrlRoot, VehicleLogos, fileName).Replace("\\", "/");

                            return Ok(ImagePath);
                        }
                        else
                        {

                            File.Delete(file.LocalFileName);

                            // Rejection uses the stations translation namespace rather than
                            // mandators.
                            return BadRequest("stations.ImageSizeError");
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Logs and returns a generic failure key for anything thrown while reading or
                // handling the upload.
                Log.WebAPI.Error("There was an error at uploading the vehicle logo " + ex.Message);

                return BadRequest("stations.UploadFailed");
            }

            // Reached only when no file parts were posted.
            return Ok();
        }

        /// <summary>
        /// Stores one or more vehicle videos under a mandator folder and a lower-cased second-level
        /// folder taken from the form, replacing files of the same name, and returns every stored
        /// URL in one semicolon-separated string.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadVehicleVideo()
        {
            _unitOfWork = new UnitOfWork(new MPPAEntities());
            
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            // Stays null until the first part is stored, so a request without file parts returns
            // 200 with a null body.
            string CombinedPath = null;

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                // Unlike the other uploads this loop does not return on success, so every file
                // part is processed before the combined result is sent.
                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }


                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string VehicleVideos = WebConfigurationManager.AppSettings["VehicleVideoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string VehicleVideosDirectory = Path.Combine(AssetsDirectory, VehicleVideos);

                    try
                    {

                        // Creates the shared video root on the first upload.
                        if (!Directory.Exists(VehicleVideosDirectory))
                        {
                            var directory = Directory.CreateDirectory(VehicleVideosDirectory);
                          
                        }

                        // The mandator Guid is read by position as the first form field, not by
                        // name, so clients must send it before the second field.
                        Mandator mandator = _unitOfWork.MandatorRepository.Find(Guid.Parse(provider.FormData[0]));

                        //create mandator directory
                        var mandatorDirectory = Path.Combine(VehicleVideosDirectory, mandator.Name);

                        if (!Directory.Exists(mandatorDirectory))
                        {
                            var directory = Directory.CreateDirectory(mandatorDirectory);
                        }

                        //create make directory
                        var vehicleDirectory = Path.Combine(mandatorDirectory, provider.FormData[1].ToLower());

                        // Rejects a second field that resolves outside the mandator folder, such
                        // as "..\\x" or "../x". An empty field also fails, because Path.Combine
                        // then returns the mandator folder itself, which lacks the trailing
                        // separator IsInsideDirectory requires.
                        if (!IsInsideDirectory(mandatorDirectory, vehicleDirectory))
                        {
                            File.Delete(file.LocalFileName);
                            return BadRequest("stations.VideoUploadFailed");
                        }

                        if (!Directory.Exists(vehicleDirectory))
                        {
                            var directory = Directory.CreateDirectory(vehicleDirectory);
                        }


                        // MimeMapping looks only at the file extension: clip.mp4 maps to video/mp4
                        // and passes, while clip.txt does not start with "video/" and is rejected;
                        // the file content is not inspected.
                        if (!MimeMapping.GetMimeMapping(fileName).StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                        {
                            File.Delete(file.LocalFileName);
                            return BadRequest("stations.VideoUploadFailed");
                        }

                        // The cleaned file name is combined under the checked folder and then
                        // checked again, since the name itself is client-supplied.
                        string newFile = Path.Combine(vehicleDirectory, fileName);

                        if (!IsInsideDirectory(vehicleDirectory, newFile))
                        {
                            File.Delete(file.LocalFileName);
                            return BadRequest("stations.VideoUploadFailed");
                        }

                        // File.Move will not overwrite an existing destination, so a same-name
                        // video is deleted first and the new upload takes its place.
                        if (!File.Exists(newFile))
                        {
                            File.Move(file.LocalFileName, newFile);

                        }
                        else
                        {
                            File.Delete(newFile);
                            File.Move(file.LocalFileName, newFile);
                        }

                        string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                        // The URL repeats the same lower-cased second field as the folder, so the
                        // URL path matches where the file was stored.
                        var vehicleVideoUrl = Path.Combine(UrlRoot, VehicleVideos, mandator.Name, provider.FormData[1].ToLower(), fileName);
                        string VideoPath = vehicleVideoUrl.Replace("\\", "/");

                        // Joins URLs in upload order: two parts a.mp4 and b.mp4 give
                        // u/v/M1/abc/a.mp4;u/v/M1/abc/b.mp4.
                        if (CombinedPath == null)
                        {
                            CombinedPath = VideoPath;
                        }
                        else
                        {
                            CombinedPath = CombinedPath + ";" + VideoPath;
                        }

                    }
                    catch (Exception exception)
                    {

                        // A failure on any part returns at once; files from earlier parts that
                        // were already moved stay in place, but their URLs are not returned.
                        Log.WebAPI.Error("There was an error at uploading the vehicle video " + exception.Message);

                        File.Delete(file.LocalFileName);
                        return BadRequest("stations.VideoUploadFailed");
                    }
                }

                // Returns the semicolon-joined URLs of every stored video.
                return Ok(CombinedPath);
            }
            catch (Exception ex)
            {

                // Catches failures in reading the multipart body or in the file name handling that
                // runs outside the inner try.
                Log.WebAPI.Error("There was an error at uploading the vehicle video " + ex.Message);

                return BadRequest("stations.VideoUploadFailed");
            }
        }

        /// <summary>
        /// Uploads a station provider logo of at most 120x126 pixels into a folder per mandator,
        /// replacing any file with the same name, and returns its public URL.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadStationProviderLogo()
        {
            _unitOfWork = new UnitOfWork(new MPPAEntities());

            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                // Everything after this point runs inside the single outer try, so any failure
                // returns "stations.UploadFailed".
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }


                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string StationProviderLogo = WebConfigurationManager.AppSettings["StationProviderLogoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string StationProviderLogoDirectory = Path.Combine(AssetsDirectory, StationProviderLogo);

                    if (!Directory.Exists(StationProviderLogoDirectory))
                    {
                        var directory = Directory.CreateDirectory(StationProviderLogoDirectory);

                    }

                    // As in the video upload, the mandator Guid is the first form field by
                    // position; a missing field or an invalid Guid throws into the outer catch.
                    Mandator mandator = _unitOfWork.MandatorRepository.Find(Guid.Parse(provider.FormData[0]));

                    //create mandator directory
                    var mandatorDirectory = Path.Combine(StationProviderLogoDirectory, mandator.Name);

                    if (!Directory.Exists(mandatorDirectory))
                    {
                        var directory = Directory.CreateDirectory(mandatorDirectory);
                    }

                    // Built from the cleaned file name under the mandator's folder; no further
                    // containment check is made here.
                    string newFile = Path.Combine(mandatorDirectory, fileName);


                    using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                    {
                        Image image = Image.FromStream(fileStream);
                        int imageWidth = image.Width;
                        int imageHeight = image.Height;
                        // Closed before the size decision so the temporary file can be moved or
                        // deleted.
                        fileStream.Close();

                        // Uses the provider limits, which are wider than the mandator and vehicle
                        // logo limits.
                        if (imageWidth <= maxProviderLogoWidth && imageHeight <= maxProviderLogoHeight)
                        {
                            if (!File.Exists(newFile))
                            {
                                File.Move(file.LocalFileName, newFile);
                            }
                            else
                            {
                                // Delete and then move, because File.Move will not replace an
                                // existing destination.
                                File.Delete(newFile);

                                File.Move(file.LocalFileName, newFile);
                            }

                            string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                            // The URL includes the mandator Name segment, mirroring the folder
                            // layout on disk.
                            string ImagePath = Path.Combine(UrlRoot, StationProviderLogo, mandator.Name, fileName).Replace("\\", "/");

                            return Ok(ImagePath);
                        }
                        else
                        {

                            File.Delete(file.LocalFileName);

                            // An oversized provider logo gets its own translation key, distinct
                            // from the generic image size error.
                            return BadRequest("stations.ProviderLogoSizeError");
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Catches failures in the body read, the mandator lookup, decoding or moving the
                // file, all in this one handler.
                Log.WebAPI.Error("There was an error at uploading the provider logo  " + ex.Message);

                return BadRequest("stations.UploadFailed");
            }



            // Reached only when no file parts were posted.
            return Ok();
        }

        /// <summary>
        /// Uploads a charging point logo into one shared folder with no mandator subfolder,
        /// replacing any same-name file, and returns its public URL.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadChargingPointLogo()
        {
            _unitOfWork = new UnitOfWork(new MPPAEntities());

            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string ChargingPointLogos = WebConfigurationManager.AppSettings["ChargingPointLogoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string ChargingPointLogosDirectory = Path.Combine(AssetsDirectory, ChargingPointLogos);

                    string newFile;
                    // The folder is created when missing; both branches produce the same target
                    // path.
                    if (!Directory.Exists(ChargingPointLogosDirectory))
                    {
                        var directory = Directory.CreateDirectory(ChargingPointLogosDirectory);
                        newFile = Path.Combine(ChargingPointLogosDirectory, fileName);
                    }
                    else
                    {
                        newFile = Path.Combine(ChargingPointLogosDirectory, fileName);
                    }

                    using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                    {
                        Image image = Image.FromStream(fileStream);
                        int imageWidth = image.Width;
                        int imageHeight = image.Height;
                        // Closed before the branch so the temporary file can be moved or deleted.
                        fileStream.Close();

                        // Reuses the station provider limits of 120x126 rather than a separate
                        // pair of constants.
                        if (imageWidth <= maxProviderLogoWidth && imageHeight <= maxProviderLogoHeight)
                        {
                            if (!File.Exists(newFile))
                            {
                                File.Move(file.LocalFileName, newFile);

                            }
                            else
                            {
                                // A stored logo of the same name is removed first so File.Move can
                                // succeed.
                                File.Delete(newFile);

                                File.Move(file.LocalFileName, newFile);
                            }
                            string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                            // The URL has no mandator segment: with AssetsUrl u,
                            // ChargingPointLogoPath c and file a.png it is u/c/a.png.
                            string ImagePath = Path.Combine(UrlRoot, ChargingPointLogos, fileName).Replace("\\", "/");

                            return Ok(ImagePath);
                        }
                        else
                        {

                            File.Delete(file.LocalFileName);

                            // Errors in this action use the settingsPage translation namespace.
                            return BadRequest("settingsPage.ImageSizeError");
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure in reading, decoding or moving lands here; there is no per-file
                // handler in this action.
                Log.WebAPI.Error("There was an error at uploading the chargging point logo " + ex.Message);

                return BadRequest("settingsPage.UploadFailed");
            }

            // Reached only when no file parts were posted.
            return Ok();
        }

        /// <summary>
        /// Uploads a merchant logo of at most 94x56 pixels into a folder per mandator and returns
        /// its public URL; the flow follows UploadLogo apart from its folder setting, limits and
        /// error keys.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadMerchantLogo()
        {
            _unitOfWork = new UnitOfWork(new MPPAEntities());

            UserClass _users = new UserClass(new MPPAEntities());
            UserModel userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            // Requires the same "Mandators/Update" permission as UploadLogo, checked before the
            // body is read so a forbidden request writes nothing to ~/Uploads.
            var userPermissions = _users.GetUserPermissions(userinfo.Id);

            if (!userPermissions.Contains("Mandators/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Images/UploadMerchantLogo");
                Log.WebAPI.Error("Invalid permissions for user: " + userinfo.UserName + " - " + userinfo.Id);

                // Thrown before the try blocks, so the client receives 403 rather than one of the
                // upload failure keys.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var RequestContent = Request.Content;
            string root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                HttpContext context = HttpContext.Current;
                await RequestContent.ReadAsMultipartAsync(provider);
                HttpContext.Current = context; // Mono: HttpContext.Current does not flow across an await

                foreach (MultipartFileData file in provider.FileData)
                {
                    string fileName = file.Headers.ContentDisposition.FileName;

                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Trim('"');
                    }
                    if (fileName.Contains(@"/") || fileName.Contains(@"\"))
                    {
                        fileName = Path.GetFileName(fileName);
                    }

                    string AssetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                    string MerchantLogoPath = WebConfigurationManager.AppSettings["MerchantLogoPath"];

                    string AssetsDirectory = HttpContext.Current.Server.MapPath(AssetsPath);
                    string MerchantLogoDirectory = Path.Combine(AssetsDirectory, MerchantLogoPath);

                    try
                    {
                        // The Guid comes from the named form field MandatorGuid; a missing field
                        // or bad Guid throws into the inner catch, which removes the temporary
                        // file.
                        string mandatorGuid = provider.FormData.GetValues("MandatorGuid")[0];
                        Mandator mandator = _unitOfWork.MandatorRepository.Find(Guid.Parse(mandatorGuid));
                        string MandatorDirectory = Path.Combine(MerchantLogoDirectory, mandator.Name);

                        string newFile;
                        if (!Directory.Exists(MandatorDirectory))
                        {
                            var directory = Directory.CreateDirectory(MandatorDirectory);
                            newFile = Path.Combine(MandatorDirectory, fileName);
                        }
                        else
                        {
                            newFile = Path.Combine(MandatorDirectory, fileName);
                        }

                        // Full-path entries from GetFiles are compared with newFile; an exact
                        // textual match is deleted so the later File.Move does not find an
                        // existing destination.
                        string[] files = Directory.GetFiles(MandatorDirectory);

                        foreach (string f in files)
                        {
                            if (f == newFile)
                            {
                                File.Delete(f);
                            }
                        }

                        using (FileStream fileStream = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                        {
                            Image image = Image.FromStream(fileStream);
                            int imageWidth = image.Width;
                            int imageHeight = image.Height;
                            // Closed right after the dimensions are read so the move or delete
                            // below can act on the file.
                            fileStream.Close();

                            // The merchant limit is a wide box: width up to 94 and height up to
                            // 56, both inclusive.
                            if (imageWidth <= maxMerchLogoWidth && imageHeight <= maxMerchLogoHeight)
                            {
                                File.Move(file.LocalFileName, newFile);

                                string UrlRoot = WebConfigurationManager.AppSettings["AssetsUrl"];

                                // The URL mirrors the disk layout: merchant logo folder, mandator
                                // Name, then the file name, with backslashes turned into forward
                                // slashes.
                                string ImagePath = Path.Combine(UrlRoot, MerchantLogoPath, mandator.Name, fileName).Replace("\\", "/");

                                return Ok(ImagePath);
                            }
                            else
                            {
                                File.Delete(file.LocalFileName);

                                return BadRequest("mandators.MerchantLogoSizeError");
                            }
                        }

                    }
                    catch (Exception exception)
                    {
                        // Per-file failure: logged, the temporary file removed, and the
                        // merchant-specific failure key returned.
                        Log.WebAPI.Error("There was an error at uploading the merchant logo " + exception.Message);

                        File.Delete(file.LocalFileName);
                        return BadRequest("mandators.UploadMerchantLogoFailed");
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures in reading the body or outside the inner try.
                Log.WebAPI.Error("There was an error at uploading the merchant logo " + exception.Message);

                return BadRequest("mandators.UploadMerchantLogoFailed");
            }

            // Reached only when no file parts were posted.
            return Ok();
        }

        /// <summary>
        /// Tells whether path resolves strictly below baseDirectory after both are expanded with
        /// Path.GetFullPath, so ".." segments are resolved before the comparison is made.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            // Trailing separators are trimmed and exactly one is added back, so a base of /v/m
            // accepts /v/m/f but rejects the sibling /v/mx/f, and path equal to the base itself,
            // /v/m, also fails because it lacks the trailing separator.
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The prefix test ignores case: with base /v/m, a path /v/M/f passes, while /v/m/../x
            // expands to /v/x and fails.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
