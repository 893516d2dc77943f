/*
 * Turns a query of transaction view rows into a table of text cells, writes that table as a PDF or
 * Excel file in a given folder, and emails the file as an attachment through the mandator's SMTP
 * settings. Two table builders feed four exporters: a short layout, and a report layout that adds
 * product, quantity, terminal type and transaction type, with the product found through the
 * terminal's pumps and their product links. Each exporter builds the table, then writes and closes
 * the file, and only then calls SendEmail with its path, so the mail carries the finished file.
 * The table builders, exporters and SendEmail catch their exceptions and log them through
 * Log.WebAPI rather than throwing.
 */
using com.selvenex.services.mppa.datamodel;
using iTextSharp.text.pdf;
using iTextSharp.text;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Configuration;
using System.Data;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web;
using System.Drawing;
using System.Net.Mime;

using Log = com.selvenex.services.mppa.logger.Log;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Has no fields, so calls share no in-memory state; each export kind writes a fixed file name
    /// inside the given folder, so a later export of the same kind replaces the earlier file.
    /// </summary>
    public class ExportTransactionsClass
    {
        #region ExportArrays
        /// <summary>
        /// Builds the short export table: one row per view item with the start time shifted from
        /// UTC into the given zone, the view's station, amount, currency, dispenser and customer,
        /// and card data looked up per transaction. All nine columns are typed String, so every
        /// value is stored as its text form.
        /// </summary>
        public DataTable ToDataTable(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> data, string timezone)
        {
            try
            {
                // One context serves every lookup in the loop: one Transactions query per item,
                // plus a PaymentTransactions query for items without a card.
                MPPAEntities dc = new MPPAEntities();
                DataTable dataTable = new DataTable();

                dataTable.Columns.Add("Date Time", typeof(String));
                dataTable.Columns.Add("Station", typeof(String));
                dataTable.Columns.Add("Amount", typeof(String));
                dataTable.Columns.Add("Currency", typeof(String));
                dataTable.Columns.Add("Dispenser Number", typeof(String));
                dataTable.Columns.Add("Customer", typeof(String));
                dataTable.Columns.Add("PAN", typeof(String));
                dataTable.Columns.Add("GroupCode", typeof(String));
                dataTable.Columns.Add("Information", typeof(String));



                foreach (var item in data)
                {
                    var row = dataTable.NewRow();
                    // The zone is resolved by system zone id on each item; an unknown id throws,
                    // which ends the whole conversion in the catch below.
                    var usaEasternStandardZone = TimeZoneInfo.FindSystemTimeZoneById(timezone);
                    // The parsed value has an unspecified kind, which ConvertTimeFromUtc treats as
                    // UTC; items without a start time use DateTime.MinValue.
                    DateTime dateTimeToConvert = item.StartDateTime.HasValue ? DateTime.Parse(item.StartDateTime.ToString()) : DateTime.MinValue;
                    // For a zone at UTC-5 with no daylight saving in effect, 14:00 UTC becomes
                    // 09:00.
                    DateTime dateTimeTranslated = TimeZoneInfo.ConvertTimeFromUtc(dateTimeToConvert, usaEasternStandardZone);

                    row["Date Time"] = dateTimeTranslated;
                    row["Station"] = item.Name;
                    row["Amount"] = item.TotalAmount;
                    row["Currency"] = item.Currency;
                    row["Dispenser Number"] = item.PumpNumber;
                    row["Customer"] = item.Customer;

                    // Looked up by the view row's Guid to reach the card, payment and correlation
                    // fields used below.
                    var transaction = dc.Transactions.Where(t => t.Guid == item.Guid).FirstOrDefault();

                    // PAN, GroupCode and Information come from the first source that applies: the
                    // linked card, else the PaymentTransaction for this transaction, else the
                    // transaction's own fields; a null field in the chosen source shows as "-".
                    if (transaction.CardGuid.HasValue)
                    {
                        row["PAN"] = transaction.Card.PAN != null ? transaction.Card.PAN : "-";
                        row["GroupCode"] = transaction.Card.CardLayout.GroupCode != null ? transaction.Card.CardLayout.GroupCode : "-";
                        row["Information"] = transaction.Card.CardSystemType.Description != null ? transaction.Card.CardSystemType.Description : "-";
                    }
                    else
                    {
                        // SingleOrDefault throws when two payment rows share this TransactionGuid,
                        // which discards the whole table rather than just this row.
                        PaymentTransaction payment = dc.PaymentTransactions.Where(pT => pT.TransactionGuid == transaction.Guid).SingleOrDefault();
                        if (null != payment)
                        {
                            row["PAN"] = payment.MaskedNumber != null ? payment.MaskedNumber : "-";
                            row["GroupCode"] = payment.PaymentMeans != null ? payment.PaymentMeans : "-";
                            row["Information"] = "-";
                        }
                        else
                        {
                            row["PAN"] = transaction.PaymentToken != null ? transaction.PaymentToken : "-";
                            row["GroupCode"] = transaction.GroupCode != null ? transaction.GroupCode : "-";
                            row["Information"] = transaction.Information != null ? transaction.Information : "-";

                            // A transaction with a Correlation_ID but no UserId overrides the
                            // fallback values just set: CardId becomes the PAN and GroupCode and
                            // Information both get the fixed label.
                            if (!string.IsNullOrEmpty(transaction.Correlation_ID) && string.IsNullOrEmpty(transaction.UserId))
                            {
                                row["PAN"] = (transaction.CardId != null) ? transaction.CardId : "-";
                                row["GroupCode"] = "RYD";
                                row["Information"] = "RYD";
                            }
                        }
                    }

                    dataTable.Rows.Add(row);
                }

                return dataTable;
            }
            catch(Exception e)
            {
                // Only the message is logged and null is returned; the exporters here pass the
                // result on unchecked, so a failed conversion stops their export in their own
                // catch before any mail is sent.
                Log.WebAPI.Error($"Error at converting to DataTable: {e.Message}");
                return null;
            }

        }
        /// <summary>
        /// Builds the report table: the date, station, amount, currency, dispenser, customer and
        /// card columns of ToDataTable, plus product, quantity, terminal type and transaction type.
        /// Card data follows the same three-source order, but with no override for Correlation_ID
        /// transactions.
        /// </summary>
        public DataTable ToDataTableForReports(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> data, string timezone)
        {
            try
            {
                MPPAEntities dc = new MPPAEntities();
                DataTable dataTable = new DataTable();

                dataTable.Columns.Add("Date Time", typeof(String));
                dataTable.Columns.Add("Station", typeof(String));
                dataTable.Columns.Add("Total amount", typeof(String));
                dataTable.Columns.Add("Currency", typeof(String));
                dataTable.Columns.Add("Dispenser Number", typeof(String));
                dataTable.Columns.Add("Customer", typeof(String));
                dataTable.Columns.Add("Product", typeof(String));
                dataTable.Columns.Add("Quantity", typeof(String));
                dataTable.Columns.Add("Terminal Type", typeof(String));
                dataTable.Columns.Add("Transaction Type", typeof(String));
                dataTable.Columns.Add("PAN", typeof(String));
                dataTable.Columns.Add("GroupCode", typeof(String));
                dataTable.Columns.Add("Information", typeof(String));


                foreach (var item in data)
                {

                    // The terminal is used only in the PumpNumber -1 branch, to list all of its
                    // pumps.
                    var terminal = dc.Terminals.Where(t => t.Guid == item.TerminalGuid).FirstOrDefault();
                    // Starts as an empty Product, so when no match is found AdditionalProductInfo
                    // stays null and the Product cell shows "-".
                    Product product = new Product();

                    // With no known dispenser, every pump of the terminal is searched for a linked
                    // product whose ProductCode equals the item's.
                    if (item.PumpNumber == -1)//this means that the station has been added from the SalesApp after the trasaction occured
                    {
                        var pumpZero = dc.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                        foreach (var pmp in pumpZero)
                        {
                            var productPumpLinks = dc.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                            foreach (var prod in productPumpLinks)
                            {
                                var prd = dc.Products.Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                                if (prd.ProductCode == item.ProductCode)
                                {
                                    product = prd;
                                    break;
                                }
                            }
                            // The pump search stops at the first match that has
                            // AdditionalProductInfo; a match without it lets the search go on, and
                            // a later pump's match replaces it. Example: pump A links code 3 with
                            // no info and pump B links code 3 with info set, so B's product is
                            // used.
                            if (product.AdditionalProductInfo != null)
                                break;

                        }
                    }
                    else
                    {
                        // With a known dispenser only the pump with that number on the item's
                        // terminal is searched; when there is no such pump the empty Product is
                        // kept.
                        var pump = dc.Pumps.Where(p => p.TerminalGuid == item.TerminalGuid && p.PumpNumber == item.PumpNumber).FirstOrDefault();

                        if (null != pump)
                        {
                            var productPumpLinks = dc.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                            foreach (var prod in productPumpLinks)
                            {
                                var prd = dc.Products.Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();

                                if (prd.ProductCode == item.ProductCode)
                                {
                                    product = prd;
                                    break;
                                }
                            }
                        }

                    }

                    var row = dataTable.NewRow();
                    var usaEasternStandardZone = TimeZoneInfo.FindSystemTimeZoneById(timezone);
                    DateTime dateTimeToConvert = item.StartDateTime.HasValue ? DateTime.Parse(item.StartDateTime.ToString()) : DateTime.MinValue;
                    DateTime dateTimeTranslated = TimeZoneInfo.ConvertTimeFromUtc(dateTimeToConvert, usaEasternStandardZone);

                    row["Date Time"] = dateTimeTranslated;
                    row["Station"] = item.Name;
                    row["Total amount"] = item.TotalAmount;
                    row["Currency"] = item.Currency;
                    row["Dispenser Number"] = item.PumpNumber;
                    row["Customer"] = item.Customer;

                    if (product.AdditionalProductInfo != null)
                    {
                        row["Product"] = product.AdditionalProductInfo;
                    }
                    else
                    {
                        row["Product"] = "-";
                    }
                    row["Quantity"] = item.Quantity;
                    // Any Environment other than the Indoor name, null included, is reported as
                    // Outdoor.
                    row["Terminal Type"] = item.Environment == TransactionTypeEnum.Indoor.ToString() ? TransactionTypeEnum.Indoor.ToString().ToString() : TransactionTypeEnum.Outdoor.ToString();
                    // IsPSP equal to true gives DebitCard; any other value gives FleetCard.
                    row["Transaction Type"] = item.IsPSP == true ? "DebitCard" : "FleetCard";

                    // The card data below follows the same three-source order as ToDataTable.
                    var transaction = dc.Transactions.Where(t => t.Guid == item.Guid).FirstOrDefault();

                    if (transaction.CardGuid.HasValue)
                    {
                        row["PAN"] = transaction.Card.PAN != null ? transaction.Card.PAN : "-";
                        row["GroupCode"] = transaction.Card.CardLayout.GroupCode != null ? transaction.Card.CardLayout.GroupCode : "-";
                        row["Information"] = transaction.Card.CardSystemType.Description != null ? transaction.Card.CardSystemType.Description : "-";
                    }
                    else
                    {
                        PaymentTransaction payment = dc.PaymentTransactions.Where(pT => pT.TransactionGuid == transaction.Guid).SingleOrDefault();
                        if (null != payment)
                        {
                            row["PAN"] = payment.MaskedNumber != null ? payment.MaskedNumber : "-";
                            row["GroupCode"] = payment.PaymentMeans != null ? payment.PaymentMeans : "-";
                            row["Information"] = "-";
                        }
                        else
                        {
                            row["PAN"] = transaction.PaymentToken != null ? transaction.PaymentToken : "-";
                            row["GroupCode"] = transaction.GroupCode != null ? transaction.GroupCode : "-";
                            row["Information"] = transaction.Information != null ? transaction.Information : "-";
                        }
                    }

                    dataTable.Rows.Add(row);
                }

                return dataTable;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error($"Error at converting to DataTable: {e.Message}");
                return null;
            }

        }
        #endregion ExportArrays

        #region ExportToPdf
        /// <summary>
        /// Writes the short table as ExportedTransactions.pdf in the given folder and mails it to
        /// the given address with the mandator's mail settings.
        /// </summary>
        public async Task ExportToPdf(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> transactions, string path, string email, Guid mandatorGuid, string timezone)
        {
            try
            {
                DataTable dt = ToDataTable(transactions, timezone);

                //File where the pdf will be exported
                string file = Path.Combine(path, "ExportedTransactions.pdf");

                //Creation of the Document
                Document document = new Document();

                PdfWriter writer;
                // FileMode.Truncate needs an existing file, so a new file is created with
                // OpenOrCreate and an existing one is cut to zero length before the new document
                // is written into it.
                if (!File.Exists(file))
                {
                    writer = PdfWriter.GetInstance(document, new FileStream(file, FileMode.OpenOrCreate));
                }
                else
                {
                    writer = PdfWriter.GetInstance(document, new FileStream(file, FileMode.Truncate));
                }

                // The document has to be open before the table can be added; the page size is the
                // Document default.
                document.Open();

                //Fonts used in the document
                iTextSharp.text.Font Columnfont = FontFactory.GetFont(FontFactory.HELVETICA, 6, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
                iTextSharp.text.Font RowFont = FontFactory.GetFont(FontFactory.HELVETICA, 5);

                //Create number of columns
                PdfPTable table = new PdfPTable(dt.Columns.Count);
                // Equal relative widths give each column the same share of the full page width;
                // with nine columns each gets one ninth.
                float[] widths = new float[dt.Columns.Count];

                for (int i = 0; i < dt.Columns.Count; i++)
                    widths[i] = 4f;

                table.SetWidths(widths);
                table.WidthPercentage = 100;
                PdfPCell cell = new PdfPCell(new Phrase("Transactions"));

                cell.Colspan = dt.Columns.Count;

                cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;

                //Header 
                foreach (DataColumn c in dt.Columns)
                {
                    // The header row is one bold, light-gray cell per column name, in table column
                    // order.
                    PdfPCell cell1 = new PdfPCell(new Phrase(c.ColumnName, Columnfont));
                    cell1.BackgroundColor = iTextSharp.text.BaseColor.LightGray;
                    table.AddCell(cell1);
                }

                // Rows
                foreach (DataRow r in dt.Rows)
                {
                    if (dt.Rows.Count > 0)
                    {
                        for (int h = 0; h < dt.Columns.Count; h++)
                        {
                            // Cells go in left to right, and PdfPTable starts a new row after
                            // every dt.Columns.Count cells, so each DataRow fills exactly one
                            // table row.
                            table.AddCell(new Phrase(r[h].ToString(), RowFont));
                        }
                    }
                }

                //Adding the rows to the document
                document.Add(table);

                //Closing the PDF document
                document.Close();

                // Called only after Close, which finishes and closes the PDF, so the attachment
                // reads the complete file.
                SendEmail(email, file, mandatorGuid);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error($"Error when saving to pdf: {ex.Message}");
            }
        }
        /// <summary>
        /// Same steps as ExportToPdf, but with the report table, the file name
        /// ExportedTransactionsForReports.pdf and fonts one point smaller (5 bold header, 4 body).
        /// </summary>
        public async Task ExportToPdfForReports(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> transactions, string path, string email, Guid mandatorGuid, string timezone)
        {
            try
            {
                DataTable dt = ToDataTableForReports(transactions, timezone);

                //File where the pdf will be exported
                string file = Path.Combine(path, "ExportedTransactionsForReports.pdf");

                //Creation of the Document
                Document document = new Document();

                PdfWriter writer;
                if (!File.Exists(file))
                {
                    writer = PdfWriter.GetInstance(document, new FileStream(file, FileMode.OpenOrCreate));
                }
                else
                {
                    writer = PdfWriter.GetInstance(document, new FileStream(file, FileMode.Truncate));
                }

                document.Open();

                //Fonts used in the document
                iTextSharp.text.Font Columnfont = FontFactory.GetFont(FontFactory.HELVETICA, 5, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
                iTextSharp.text.Font RowFont = FontFactory.GetFont(FontFactory.HELVETICA, 4);

                //Create number of columns
                PdfPTable table = new PdfPTable(dt.Columns.Count);
                // Thirteen equal relative widths: each report column gets one thirteenth of the
                // page width.
                float[] widths = new float[dt.Columns.Count];

                for (int i = 0; i < dt.Columns.Count; i++)
                    widths[i] = 4f;

                table.SetWidths(widths);
                table.WidthPercentage = 100;
                PdfPCell cell = new PdfPCell(new Phrase("Transactions"));

                cell.Colspan = dt.Columns.Count;

                cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;

                //Header 
                foreach (DataColumn c in dt.Columns)
                {
                    PdfPCell cell1 = new PdfPCell(new Phrase(c.ColumnName, Columnfont));
                    cell1.BackgroundColor = iTextSharp.text.BaseColor.LightGray;
                    table.AddCell(cell1);
                }

                // Rows
                foreach (DataRow r in dt.Rows)
                {
                    if (dt.Rows.Count > 0)
                    {
                        for (int h = 0; h < dt.Columns.Count; h++)
                        {
                            table.AddCell(new Phrase(r[h].ToString(), RowFont));
                        }
                    }
                }

                //Adding the rows to the document
                document.Add(table);

                //Closing the PDF document
                document.Close();

                SendEmail(email, file, mandatorGuid);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error($"Error when saving to pdf: {ex.Message}");
            }
        }
        #endregion ExportToPdf

        #region ExportToExcel
        /// <summary>
        /// Writes the short table into a new workbook saved as ExportedTransactions.xls under the
        /// folder, styles it, and mails the saved file.
        /// </summary>
        public async Task ExportToExcel(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> transactions, string path, string email, Guid mandatorGuid, string timezone)
        {
            try
            {
                DataTable dt = ToDataTable(transactions, timezone);

                // The package starts empty in memory and reads nothing from disk; SaveAs below
                // writes the target file.
                ExcelPackage excelPackage = new ExcelPackage();

                FileInfo excelFile = new FileInfo(path + "\\ExportedTransactions.xls");
                ExcelWorksheet worksheet;

                if (!File.Exists("ExportedTransactions.xls"))
                {
                    worksheet = excelPackage.Workbook.Worksheets.Add("Transactions");
                }
                else
                {
                    worksheet = excelPackage.Workbook.Worksheets.First();
                }

                // With true, row 1 holds the column names and data starts in row 2, so the sheet
                // has at least a header row for Styling to measure.
                worksheet.Cells["A1"].LoadFromDataTable(dt, true);
                Styling(worksheet);
                // Saved before SendEmail so the attachment opens the written file.
                excelPackage.SaveAs(excelFile);

                string file = path + "\\ExportedTransactions.xls";

                SendEmail(email, file, mandatorGuid);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error($"Error when exporting to excel: {ex.Message}");
            }
        }
        /// <summary>
        /// Same steps as ExportToExcel, but with the report table and the file name
        /// ExportedTransactionsForReports.xls.
        /// </summary>
        public async Task ExportToExcelForReports(IQueryable<com.selvenex.services.mppa.datamodel.TransactionView> transactions, string path, string email, Guid mandatorGuid, string timezone)
        {
            try
            {
                DataTable dt = ToDataTableForReports(transactions, timezone);

                ExcelPackage excelPackage = new ExcelPackage();

                FileInfo excelFile = new FileInfo(path + "\\ExportedTransactionsForReports.xls");
                ExcelWorksheet worksheet;

                if (!File.Exists("ExportedTransactionsForReports.xls"))
                {
                    worksheet = excelPackage.Workbook.Worksheets.Add("Transactions");
                }
                else
                {
                    worksheet = excelPackage.Workbook.Worksheets.First();
                }

                worksheet.Cells["A1"].LoadFromDataTable(dt, true);
                Styling(worksheet);
                excelPackage.SaveAs(excelFile);

                string file = path + "\\ExportedTransactionsForReports.xls";

                SendEmail(email, file, mandatorGuid);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error($"Error when exporting to excel: {ex.Message}");
            }
        }

        //Styling of the Excel file
        public static void Styling(ExcelWorksheet worksheet)
        {
            //Gets the dimension of the worksheet
            int totalCols = worksheet.Dimension.End.Column;
            // Dimension spans the used cells; after LoadFromDataTable with headers, 9 columns and
            // 20 items give End.Column 9 and End.Row 21.
            int totalRows = worksheet.Dimension.End.Row;

            //Setting the style of the header
            ExcelRange header = worksheet.Cells[1, 1, 1, totalCols];
            // Only row 1 gets the bold 12-point Calibri font and the solid light-gray fill.
            var headerFont = header.Style.Font;
            headerFont.SetFromFont(new System.Drawing.Font("Calibri", 12));
            headerFont.Bold = true;
            var headerFill = header.Style.Fill;
            headerFill.PatternType = ExcelFillStyle.Solid;
            headerFill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

            //Styling of whole file
            ExcelRange all = worksheet.Cells[1, 1, totalRows, totalCols];
            // Column widths fit every used cell, header included, and then all used cells are
            // centered horizontally.
            all.AutoFitColumns();
            all.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
        }
        #endregion ExportToExcel

        #region SendEmail
        /// <summary>
        /// Mails the file at path to one recipient with the mandator's sender, host, port and
        /// credentials, the subject and body from app settings, and SSL and delivery options from
        /// the mailSettings section. Failures are logged and not rethrown, so callers can't tell
        /// whether the mail went out.
        /// </summary>
        public void SendEmail(string email, string path, Guid mandatorGuid)
        {
            try
            {
                MandatorClass mandatorClass = new MandatorClass(new MPPAEntities());
                // The mandator supplies the sender address, host, port and credentials, and its
                // Name becomes the sender's display name.
                MandatorModel mandator = mandatorClass.GetMandator(mandatorGuid);

                string subject = WebConfigurationManager.AppSettings["EmailSubjectForExportTrans"];
                string body = WebConfigurationManager.AppSettings["EmailBodyForExportTrans"];

                // Mail options come from the web configuration at the /MPPAWebAPI virtual path.
                Configuration configurationFile = WebConfigurationManager.OpenWebConfiguration("/MPPAWebAPI");
                // The cast uses as, so a missing section gives null and the first use of
                // mailSettings.Smtp below throws into the catch.
                MailSettingsSectionGroup mailSettings = configurationFile.GetSectionGroup("system.net/mailSettings") as MailSettingsSectionGroup;

                // MailAddress throws on an empty or malformed address, which sends control to the
                // catch, and no mail is sent.
                MailAddress FromAddr = new MailAddress(mandator.SmtpSender, mandator.Name);
                MailAddress ToAddr = new MailAddress(email);
                string password = mandator.SmtpPassword;

                SmtpClient client = new SmtpClient();

                //When the smtp username and password are empty the default smtp settings from web.config are used.
                if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
                {
                    // Host and port still come from the mandator here; only SSL, delivery method,
                    // default-credential use and delivery format are taken from the configuration.
                    client = new SmtpClient
                    {
                        Host = mandator.SmtpHost,
                        Port = mandator.SmtpPort,
                        EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                        DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                        UseDefaultCredentials = mailSettings.Smtp.Network.DefaultCredentials,
                        DeliveryFormat = mailSettings.Smtp.DeliveryFormat
                    };
                }
                else
                {
                    // The credential user name is SmtpUsername, or the sender address when
                    // SmtpUsername is empty.
                    client = new SmtpClient
                    {
                        Host = mandator.SmtpHost,
                        Port = mandator.SmtpPort,
                        EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                        DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                        UseDefaultCredentials = false,
                        Credentials = new NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? FromAddr.Address : mandator.SmtpUsername, password)
                    };
                }

                // Disposing the message also disposes its attachments, which releases the file
                // opened by Attachment(path).
                using (var message = new MailMessage(FromAddr, ToAddr)
                {
                    Subject = subject,
                    Body = body
                })
                {
                    // The body from app settings is sent as HTML.
                    message.IsBodyHtml = true;
                    Attachment attachment = new Attachment(path);
                    message.Attachments.Add(attachment);
                    // Send is synchronous and throws on delivery failure, which the catch below
                    // logs.
                    client.Send(message);
                }
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error($"Error when sending the email: {ex.Message}");
            }
        }
        /// <summary>
        /// Wraps workbook bytes held in memory as an attachment named ExportedTransactions.xls with
        /// the Excel MIME type, returning null if that fails.
        /// </summary>
        private Attachment WrapExcelBytesInAttachment(byte[] excelContent)
        {
            try
            {
                // The stream stays open for the attachment to read; disposing the attachment
                // disposes the stream.
                Stream stream = new MemoryStream(excelContent);
                Attachment attachment = new Attachment(stream, "ExportedTransactions.xls")
                {

                    ContentType = new ContentType("application/vnd.ms-excel")
                };

                return attachment;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion SendEmail
    }
}
