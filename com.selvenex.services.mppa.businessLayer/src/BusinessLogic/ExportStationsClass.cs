/*
 * Exports stations and their pumps with TWINT QR codes to an Excel sheet and mails the file to a
 * given address using the mandator's SMTP settings. ExportTwintQRCodeToExcel drives the flow.
 * ToDataTableForTwint flattens the stations into rows, and the table is loaded into a worksheet
 * with its column names as the first row. Styling then formats the sheet, the package is saved in
 * the given folder, and SendEmail attaches the saved file. The export and mail methods log errors
 * instead of throwing, while Styling has no handler of its own and relies on the export's catch.
 */
using System;
using System.Linq;
using OfficeOpenXml;
using System.Drawing;
using System.Data;
using OfficeOpenXml.Style;
using System.Configuration;
using System.IO;
using System.Net.Mail;
using System.Net.Configuration;
using com.selvenex.services.mppa.logger;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Net;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.businessLayer.Models.Models;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class ExportStationsClass
    {
        /// <summary>
        /// Produces one row per station, each followed by one row per pump of that station's
        /// terminals. A station row carries the terminal count. A pump row leaves Terminals empty
        /// and puts the pump identifier and number, joined by an underscore, into Station. Example:
        /// a station with two terminals, the first with three pumps and the second with null Pumps,
        /// gives 1 + 3 = 4 rows. Every row gets the same service agent UUID in its first column. On
        /// any exception the error is logged and null is returned.
        /// </summary>
        public DataTable ToDataTableForTwint(IQueryable<StationModel> data, string twintServiceAgentUUID)
        {
            try
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Legal Entity UUID", typeof(string));
                dataTable.Columns.Add("Merchant UUID", typeof(string));
                dataTable.Columns.Add("Station", typeof(string));
                dataTable.Columns.Add("Terminals", typeof(string));
                dataTable.Columns.Add("QR-Code", typeof(string));

                foreach (var item in data)
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["Legal Entity UUID"] = twintServiceAgentUUID;
                    dataRow["Merchant UUID"] = item.MerchantID;
                    dataRow["Station"] = item.Name;
                    // Counts every terminal, including those without pumps, so this number can
                    // differ from the number of pump rows that follow.
                    dataRow["Terminals"] = item.Terminals.Count();
                    dataRow["QR-Code"] = item.TwintStationQRCode;
                    dataTable.Rows.Add(dataRow);

                    foreach (var terminal in item.Terminals)
                    {
                        if (terminal.Pumps != null)
                        {
                            foreach (var pump in terminal.Pumps)
                            {
                                DataRow dataRowPump = dataTable.NewRow();
                                dataRowPump["Legal Entity UUID"] = twintServiceAgentUUID;
                                dataRowPump["Merchant UUID"] = item.MerchantID;
                                dataRowPump["Station"] = pump.PumpIdentifier + "_" + pump.PumpNumber;
                                dataRowPump["QR-Code"] = pump.TwintPumpQRCode;
                                dataTable.Rows.Add(dataRowPump);
                            }
                        }
                    }
                }
                return dataTable;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("TWINT - Error at converting to DataTable: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Treats row 1 as the heading and sets it in bold Calibri 12 on a solid light grey fill.
        /// It then centres every used cell and auto-fits the columns. It must run after data is
        /// loaded, since Dimension is null on an empty worksheet and reading its End would throw.
        /// </summary>
        public static void Styling(ExcelWorksheet worksheet)
        {
            //* Worksheet styling
            int totalCols = worksheet.Dimension.End.Column;
            int totalRows = worksheet.Dimension.End.Row;

            // for rows heading
            ExcelRange headingRange = worksheet.Cells[1, 1, 1, totalCols];
            ExcelFont font = headingRange.Style.Font;
            font.SetFromFont(new Font("Calibri", 12));
            font.Bold = true;
            ExcelFill fill = headingRange.Style.Fill;
            fill.PatternType = ExcelFillStyle.Solid;
            fill.BackgroundColor.SetColor(Color.LightGray);

            // for other rows
            ExcelRange range = worksheet.Cells[1, 1, totalRows, totalCols];
            // Sizes each column to its widest used cell, header text included.
            range.AutoFitColumns();
            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            //* Worksheet styling
        }

        /// <summary>
        /// Sends the exported file as an attachment to one address, from the mandator's SMTP sender
        /// shown with the mandator's name. Subject and body come from app settings, and the body is
        /// sent as HTML. Host and port come from the mandator, while SSL and delivery method come
        /// from the system.net/mailSettings section of the /MPPAWebAPI web configuration. Any error
        /// is only logged, so the caller cannot tell whether the mail was sent.
        /// </summary>
        public void SendEmail(string email, string path, Guid mandatorGuid)
        {
            try
            {
                MandatorClass mandatorClass = new MandatorClass(new MPPAEntities());
                MandatorModel mandator = mandatorClass.GetMandator(mandatorGuid);
                string emailSubject = WebConfigurationManager.AppSettings["EmailSubjectForExportTwintQRCodes"];
                string emailBody = WebConfigurationManager.AppSettings["EmailBodyForExportTwintQRCodes"];

                System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("/MPPAWebAPI");
                MailSettingsSectionGroup settings = config.GetSectionGroup("system.net/mailSettings") as MailSettingsSectionGroup;
                // MailAddress throws when SmtpSender is not a valid address, and the mail is then
                // not sent.
                var fromAddress = new MailAddress(mandator.SmtpSender, mandator.Name);

                MailAddress toAddress = new MailAddress(email);
                string fromPassword = mandator.SmtpPassword;

                SmtpClient smtp = new SmtpClient();
                // Default credentials from the configuration are used only when both the mandator
                // username and password are empty. Otherwise it logs in with SmtpUsername, or the sender
                // address when SmtpUsername is empty, and the mandator password.
                if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
                {
                    smtp = new SmtpClient
                    {
                        Host = mandator.SmtpHost,
                        Port = mandator.SmtpPort,
                        EnableSsl = settings.Smtp.Network.EnableSsl,
                        DeliveryMethod = settings.Smtp.DeliveryMethod,
                        UseDefaultCredentials = settings.Smtp.Network.DefaultCredentials,
                        DeliveryFormat = settings.Smtp.DeliveryFormat
                    };
                }
                else
                {
                    smtp = new SmtpClient
                    {
                        Host = mandator.SmtpHost,
                        Port = mandator.SmtpPort,
                        EnableSsl = settings.Smtp.Network.EnableSsl,
                        DeliveryMethod = settings.Smtp.DeliveryMethod,
                        UseDefaultCredentials = false,
                        Credentials = new NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? fromAddress.Address : mandator.SmtpUsername, fromPassword)
                    };
                }

                MailMessage message = new MailMessage(fromAddress, toAddress)
                {
                    Subject = emailSubject,
                    Body = emailBody
                };
                // Disposing the message also disposes its attachment, which releases the exported
                // file after sending.
                using (message)
                {
                    message.IsBodyHtml = true;
                    Attachment data = new Attachment(path);
                    message.Attachments.Add(data);
                    smtp.Send(message);
                }
            }
            catch (Exception exception)
            {
                Log.WebAPI.Error("Error when sending the email: " + exception.Message);
            }
        }

        /// <summary>
        /// The path argument is a folder. The workbook is written there as
        /// ExportedTwintStations.xls, and that same file is mailed. Mail goes out only after the
        /// save succeeds, and a failure before that point is logged with nothing sent.
        /// </summary>
        public async Task ExportTwintQRCodeToExcel(IQueryable<StationModel> stations, string path, string email, Guid mandatorGuid, string twintServiceAgentUUID)
        {
            try
            {
                DataTable dt = ToDataTableForTwint(stations, twintServiceAgentUUID);
                ExcelPackage excelPackage = new ExcelPackage();
                FileInfo excelFile = new FileInfo(path + "\\ExportedTwintStations.xls");

                ExcelWorksheet worksheet;
                if (!File.Exists("ExportedTwintStations.xls"))
                {
                    worksheet = excelPackage.Workbook.Worksheets.Add("TwintStations");
                }
                else
                {
                    worksheet = excelPackage.Workbook.Worksheets.First();
                }

                // With the header flag set, the DataTable's column names fill row 1 and the data
                // starts in row 2, which is the layout Styling expects.
                worksheet.Cells["A1"].LoadFromDataTable(dt, true);
                Styling(worksheet);
                excelPackage.SaveAs(excelFile);
                string file = path + "\\ExportedTwintStations.xls";
                SendEmail(email, file, mandatorGuid);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("TWINT - Error when exporting to TWINT excel: " + ex.Message);
            }
        }
    }
}
