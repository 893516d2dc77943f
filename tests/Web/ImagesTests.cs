/*
 * Uploads generated bitmaps as multipart forms through an admin client. It checks the size limits,
 * the listings, the PNG thumbnails and the public URLs of the stored files. Bitmap builds each
 * image byte by byte so its width and height are exact, and PngSize reads the size of a thumbnail
 * back from its header.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>News, e-mail template and branding images under the AssetsPath folder of the settings.</summary>
    [Collection("Web")]
    public class ImagesTests
    {
        private readonly HttpClient _admin;

        public ImagesTests(HostFixture host) { _admin = host.Client(host.LogIn()); }

        /// <summary>An uncompressed 24-bit BMP of the given size.</summary>
        private static byte[] Bitmap(int width, int height)
        {
            // BMP rows are padded to a multiple of four bytes: width 100 gives 300 bytes, width
            // 351 gives 1053, which rounds up to 1056. The 54-byte header comes first, and the
            // pixel rows are all left zero.
            int row = (width * 3 + 3) & ~3, size = 54 + row * height;
            var bytes = new byte[size];
            // Byte 26 is the plane count and byte 28 the bits per pixel.
            bytes[0] = (byte)'B'; bytes[1] = (byte)'M'; bytes[26] = 1; bytes[28] = 24;
            // Writes the 32-bit fields with BitConverter: file size at 2, pixel data offset at 10,
            // info header size at 14, width at 18 and height at 22.
            foreach (var field in new[] { Tuple.Create(2, size), Tuple.Create(10, 54), Tuple.Create(14, 40), Tuple.Create(18, width), Tuple.Create(22, height) })
                BitConverter.GetBytes(field.Item2).CopyTo(bytes, field.Item1);
            return bytes;
        }

        private HttpResponseMessage Upload(string path, string fileName, byte[] file, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            // fields alternates names and values, so passing "MandatorGuid", guid adds one form
            // field; the file part always comes last, under the name file.
            for (var i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            form.Add(new ByteArrayContent(file), "file", fileName);
            return _admin.PostAsync(path, form).Result;
        }

        private static string Name(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8) + ".bmp";

        /// <summary>Width and height of a PNG answer.</summary>
        private static int[] PngSize(HttpResponseMessage response)
        {
            var png = response.Content.ReadAsByteArrayAsync().Result;
            // A PNG stores width and height as big-endian 32-bit values at bytes 16 and 20, in the
            // IHDR chunk that follows the 8-byte signature.
            return new[] { 16, 20 }.Select(o => (png[o] << 24) | (png[o + 1] << 16) | (png[o + 2] << 8) | png[o + 3]).ToArray();
        }

        [Fact]
        public void NewsImagesOfAMandatorAreUploadedListedThumbnailedAndDeleted()
        {
            var mandator = (string)AdminApi.NewMandator(_admin)["Guid"];
            var name = Name("news");
            var uploaded = Upload("api/Images/UploadNewsImages?MandatorGuid=" + mandator, name, Bitmap(100, 50));
            Assert.Equal(HttpStatusCode.OK, uploaded.StatusCode);
            Assert.Equal(name, (string)JToken.Parse(uploaded.Content.ReadAsStringAsync().Result)["name"]);
            // A 351-pixel-wide news image is refused with 400, while the 100 by 50 one is
            // accepted.
            Assert.Equal(HttpStatusCode.BadRequest, Upload("api/Images/UploadNewsImages?MandatorGuid=" + mandator, Name("big"), Bitmap(351, 10)).StatusCode);
            Assert.Equal(new[] { name }, AdminApi.Post(_admin, "api/Images/ReadImages", new { ModelGuid = mandator }).Select(i => (string)i["name"]));

            // The 100 by 50 upload comes back as a 70 by 70 thumbnail.
            Assert.Equal(new[] { 70, 70 }, PngSize(_admin.GetAsync("api/Images/Thumbnail?MandatorGuid=" + mandator + "&path=" + name).Result));

            AdminApi.Post(_admin, "api/Images/DestroyImage", new { ModelGuid = mandator, name });
            Assert.Empty(AdminApi.Post(_admin, "api/Images/ReadImages", new { ModelGuid = mandator }));
        }

        [Fact]
        public void EmailTemplateImagesAreUploadedListedThumbnailedAndDeleted()
        {
            var name = Name("template");
            Assert.Equal(HttpStatusCode.OK, Upload("api/Images/UploadImageTemplate", name, Bitmap(40, 30)).StatusCode);
            Assert.Contains(AdminApi.Post(_admin, "api/Images/ReadMandatorImages", new { }), i => (string)i["name"] == name);
            // Unlike the news thumbnail, the template thumbnail keeps the 40 by 30 size of the
            // upload.
            Assert.Equal(new[] { 40, 30 }, PngSize(_admin.GetAsync("api/Images/ThumbnailMandator?path=" + name).Result));

            AdminApi.Post(_admin, "api/Images/DestroyMandatorImage", new { name });
            Assert.DoesNotContain(AdminApi.Post(_admin, "api/Images/ReadMandatorImages", new { }), i => (string)i["name"] == name);
        }

        [Fact]
        public void BrandingMediaAreStoredAndServedAtTheirPublicUrls()
        {
            var mandator = AdminApi.NewMandator(_admin);
            var guid = (string)mandator["Guid"];
            var logo = Bitmap(64, 64);
            var url = JToken.Parse(Upload("api/Images/UploadLogo", Name("logo"), logo, "MandatorGuid", guid).Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("http://127.0.0.1:" + HostFixture.Settings["MPPA_HTTP_PORT"] + "/Assets/MandatorsLogo/" + mandator["Name"] + "/", url);
            // The public URL must serve exactly the uploaded bytes, fetched by a client with no
            // session.
            Assert.Equal(logo, new HttpClient().GetByteArrayAsync(url).Result);
            // A 64 by 64 logo is accepted, and a width of 65 is refused.
            Assert.Equal(HttpStatusCode.BadRequest, Upload("api/Images/UploadLogo", Name("logo"), Bitmap(65, 64), "MandatorGuid", guid).StatusCode);

            var videos = Upload("api/Images/UploadVehicleVideo", "v.mp4", new byte[] { 1, 2, 3 }, "MandatorGuid", guid, "Make", "BMW").Content.ReadAsStringAsync().Result;
            // The Make value becomes a lower-case folder under the mandator's name.
            Assert.EndsWith("/Assets/VehicleVideos/" + mandator["Name"] + "/bmw/v.mp4", JToken.Parse(videos).ToString());

            // Each tuple holds a route, a width the route must accept and a height it must refuse;
            // the other side of each test image is 10 pixels.
            foreach (var upload in new[] { Tuple.Create("UploadVehicleLogo", 64, 65), Tuple.Create("UploadStationProviderLogo", 120, 127), Tuple.Create("UploadChargingPointLogo", 120, 127), Tuple.Create("UploadMerchantLogo", 94, 57) })
            {
                Assert.Equal(HttpStatusCode.OK, Upload("api/Images/" + upload.Item1, Name("b"), Bitmap(upload.Item2, 10), "MandatorGuid", guid).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Upload("api/Images/" + upload.Item1, Name("b"), Bitmap(10, upload.Item3), "MandatorGuid", guid).StatusCode);
            }
        }
    }
}
