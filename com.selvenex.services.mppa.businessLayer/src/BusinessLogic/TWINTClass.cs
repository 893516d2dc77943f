/*
 * Keeps a session record with two stages and builds a PDF receipt. GenerateWebShopSession stores a
 * new record with a pairing id and a 15-minute window. GenerateReceiptSession finds that record by
 * its web-shop id and adds a receipt id with a 60-minute window. The two getters match the current
 * request user's identity name against one id or the other, and DeleteSession removes the record
 * by receipt id. Expiry times are stored but not compared by any method here.
 * ExportReceiptToPdfForTWINT uses its own context to render a transaction's receipt text, then
 * drops the transaction's active-status row.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class TWINTClass
    {
        /// <summary>
        /// Shared by all session methods; the PDF export does not use it.
        /// </summary>
        private UnitOfWork _unitOfWork;

        public TWINTClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        public string GenerateWebShopSession(string pairingId)
        {
            // A record created at 10:00 UTC gets an ExpirationWebShopTime of 10:15 UTC.
            var expireTimeMinutes = TimeSpan.FromMinutes(15);
            // The row key and the session id are two separate new GUIDs, so knowing one does not
            // reveal the other.
            var webshopSession = new TWINTSession
            {
                Guid = Guid.NewGuid(),
                CreationWebShopTime = DateTime.UtcNow,
                ExpirationWebShopTime = DateTime.UtcNow.Add(expireTimeMinutes),
                WebShopSessionID = Guid.NewGuid().ToString(),
                PairingID = pairingId
            };
            try
            {
                _unitOfWork.TWINTSessionRepository.Add(webshopSession);
                _unitOfWork.Save();
                // The id is returned only after Save succeeds; any failure is logged and null is
                // returned, so callers must treat null as failure.
                return webshopSession.WebShopSessionID;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINTClass/GenerateWebShopSession");
                Log.WebAPI.Error("There is an error in saving the WebShop session for TWINT.");
                Log.WebAPI.Error("Message:" + e.Message);
                return null;
            }
        }

        public string GenerateReceiptSession(string WebShopSessionID)
        {
            var expireTimeMinutes = TimeSpan.FromMinutes(60);
            // The first record with this web-shop id is used; if none exists, null comes back and
            // nothing is saved.
            var webshopSession = _unitOfWork.TWINTSessionRepository.GetAll().Where(s => s.WebShopSessionID == WebShopSessionID).FirstOrDefault();
            if (webshopSession == null)
            {
                return null;
            }
            // The loaded record is changed in place, and Save below writes the receipt fields onto
            // the same row.
            webshopSession.CreationReceiptTime = DateTime.UtcNow;
            webshopSession.ExpirationReceiptTime = DateTime.UtcNow.Add(expireTimeMinutes);
            webshopSession.ReceiptSessionID = Guid.NewGuid().ToString();
            try
            {
                _unitOfWork.Save();
                return webshopSession.ReceiptSessionID;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINTClass/GenerateReceiptSession");
                Log.WebAPI.Error("There is an error in saving the  Receipt session for TWINT.");
                Log.WebAPI.Error("Message:" + e.Message);
                return null;
            }
        }

        public TWINTSession GetWebshopSession()
        {
            // Needs HttpContext.Current, so it works only inside a request; the user's identity
            // name serves as the session id.
            System.Security.Principal.IPrincipal token = HttpContext.Current.User;
            if (token.Identity.Name != null)
            {
                // Matches only WebShopSessionID, so a receipt id passed as the name finds nothing
                // here.
                var webshopSession = _unitOfWork.TWINTSessionRepository.GetAll().Where(s => s.WebShopSessionID == token.Identity.Name).FirstOrDefault();
                return webshopSession;
            }
            else
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINTClass/GetWebShopSession");
                Log.WebAPI.Error("SessionID " + token.Identity.Name);
                return null;
            }
        }

        public TWINTSession GetReceiptSession()
        {
            System.Security.Principal.IPrincipal token = HttpContext.Current.User;
            if (token.Identity.Name != null)
            {
                // Matches only ReceiptSessionID, the counterpart of GetWebshopSession.
                var webshopSession = _unitOfWork.TWINTSessionRepository.GetAll().Where(s => s.ReceiptSessionID == token.Identity.Name).FirstOrDefault();
                return webshopSession;
            }
            else
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINTClass/GetReceiptSession");
                Log.WebAPI.Error("SessionID " + token.Identity.Name);
                return null;
            }
        }

        public void DeleteSession(string ReceiptSessionID)
        {
            // The lookup is by receipt id; exceptions from Delete or Save are logged and
            // swallowed, so the caller gets no failure signal.
            var webshopSession = _unitOfWork.TWINTSessionRepository.GetAll().Where(s => s.ReceiptSessionID == ReceiptSessionID).FirstOrDefault();
            try
            {
                _unitOfWork.TWINTSessionRepository.Delete(webshopSession);
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINTClass/DeleteSession");
                Log.WebAPI.Error("There is an error in deleting the session for TWINT.");
                Log.WebAPI.Error("Message:" + e.Message);
            }
        }

        public Stream ExportReceiptToPdfForTWINT(Guid transactionGuid)
        {
            try
            {
                // A fresh context, separate from _unitOfWork, and the removal saved further down
                // goes through this one.
                var entities = new MPPAEntities();
                // Each lookup feeds the next: transaction to terminal to station to mandator. Any
                // exception anywhere in the chain lands in the catch and yields null.
                Transaction transaction = entities.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
                Terminal terminal = entities.Terminals.Where(t => t.Guid == transaction.TerminalGuid).FirstOrDefault();
                Station station = entities.Stations.Where(s => s.Guid == terminal.StationGuid).FirstOrDefault();
                Mandator mandator = entities.Mandators.Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();
                TransactionActiveStatu transactionActiveStatus = entities.TransactionActiveStatus.Where(a => a.TransactionGuid == transaction.Guid).FirstOrDefault();
                using (Document document = new Document(PageSize.A4, 50, 50, 25, 25))
                {
                    // The stream is not disposed here; the caller owns it and reads the PDF from
                    // it.
                    MemoryStream memoryStream = new MemoryStream();
                    PdfWriter pdfWriter = PdfWriter.GetInstance(document, memoryStream);
                    // Without this, document.Close would also close the memory stream, and it
                    // could not be rewound and returned.
                    pdfWriter.CloseStream = false;
                    document.Open();
                    if (!String.IsNullOrEmpty(mandator.MerchantLogo))
                    {
                        var assetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
                        var rootPath = HttpContext.Current.Server.MapPath(assetsPath).Replace("//", "/").Replace(@"\", "/");
                        var merchantLogoPath = WebConfigurationManager.AppSettings["MerchantLogoPath"];
                        // Only the last path segment of MerchantLogo is used: "a/b/logo.png" gives
                        // root/MerchantLogoPath/mandator name/logo.png, with all separators turned
                        // into forward slashes.
                        var merchantImagePath = Path.Combine(rootPath, merchantLogoPath, mandator.Name, mandator.MerchantLogo.Split('/').Last()).Replace("//", "/").Replace(@"\", "/");
                        Image img = iTextSharp.text.Image.GetInstance(merchantImagePath);
                        document.Add(img);
                    }

                    // Courier is monospaced, so spacing in the stored receipt text keeps its
                    // alignment; the block is indented 150 points from the left margin.
                    var fontCourier = FontFactory.GetFont("Courier", 10);
                    Paragraph paragraph = new Paragraph();
                    Chunk chunk1 = new Chunk(transaction.Receipt, fontCourier);
                    Phrase phrase = new Phrase(chunk1);
                    paragraph.Add(phrase);
                    paragraph.IndentationLeft = 150f;

                    document.Add(paragraph);

                    // Close finishes writing the PDF into the stream, and the seek rewinds it so
                    // the caller reads from byte zero.
                    document.Close();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    // The active-status row is removed only after the PDF has been built; if
                    // rendering throws first, the row stays.
                    if (transactionActiveStatus != null)
                    {
                        entities.TransactionActiveStatus.Remove(transactionActiveStatus);
                        entities.SaveChanges();
                    }
                    return memoryStream;
                }
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error when saving to pdf: "+ e.Message);
                return null;
            }
        }
    }
}
