/*
 * Reads, creates and updates Mandator rows through a UnitOfWork built over the given MPPAEntities
 * context, copying fields by hand between the Mandator entity and MandatorModel. Every lookup
 * queries the repository's GetAll, takes the first match and returns null when nothing matches.
 * AddMandator and EditMandator check that the name and short name are unique before they copy the
 * model and call Save. They report the outcome as a ResponseObject with a message key instead of
 * throwing. SendContactEmail builds an SmtpClient from the mandator's own settings and sends the
 * message, and only then stores the request through SaveContactEmail.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Mandators (tenants): reading, adding and editing their settings, and the contact e-mails
    /// sent to them.
    /// </summary>
    public class MandatorClass
    {
        /// <summary>
        /// Handed on to CardImportHistoryClass in GetMandatorDetails; the UnitOfWork built over the
        /// same context serves every other query and save.
        /// </summary>
        private MPPAEntities _context;
        private UnitOfWork _unitOfWork;

        public MandatorClass(MPPAEntities context)
        {
            _context = context;
            _unitOfWork = new UnitOfWork(context);
        }

        /// <summary>
        /// Null when no mandator has this Guid.
        /// </summary>
        public MandatorModel GetMandator(Guid mandatorGuid)
        {
            // If several rows shared a Guid, FirstOrDefault would take whichever one the database
            // returns first; the private mapper adds the country name.
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandatorGuid).FirstOrDefault();
            return mandator != null ? MapToMandatorModel(mandator) : null;
        }

        public MandatorModel GetMandatorByUserId(string userId)
        {
            // Two lookups: the user row gives the MandatorGuid, then GetMandator maps it, so a
            // user whose mandator no longer exists also yields null.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == userId).FirstOrDefault();
            return user != null ? GetMandator(user.MandatorGuid) : null;
        }

        /// <summary>
        /// The mandator whose mobile application has this id, or null.
        /// </summary>
        public MandatorModel GetMandatorByApplicationId(string mobileApplicationId)
        {
            // Matches on MobileApplicationId alone; when two mandators share an id, the first row
            // returned is used.
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == mobileApplicationId).FirstOrDefault();
            return mandator != null ? MapToMandatorModel(mandator) : null;
        }

        public IQueryable<MandatorModel> GetMandators()
        {
            // Every mandator is loaded and mapped in memory with one country lookup each; the
            // result is a list wrapped as IQueryable, not a database query.
            return MapToMandatorModel(_unitOfWork.MandatorRepository.GetAll());
        }

        /// <summary>
        /// Null when the text is no Guid of a mandator.
        /// </summary>
        public string GetMandatorName(string mandatorGuid)
        {
            Guid guid;
            // Null, empty or malformed text returns null without touching the database.
            if (!Guid.TryParse(mandatorGuid, out guid))
                return null;
            // Selects only the Name column; also null when the Guid is well formed but no mandator
            // has it.
            return _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == guid).Select(m => m.Name).FirstOrDefault();
        }

        /// <summary>
        /// The outcome of the mandator's latest card import.
        /// </summary>
        public MandatorDetailsModel GetMandatorDetails(GuidModel mandatorGuid)
        {
            // The details come entirely from CardImportHistoryClass over the same context; only
            // the Guid is set here, to the one that was asked for.
            MandatorDetailsModel details = new CardImportHistoryClass(_context).GetCardImportMessage(mandatorGuid.ModelGuid);
            details.Guid = mandatorGuid.ModelGuid;
            return details;
        }

        /// <summary>
        /// The application name of the mandator with this name, or null.
        /// </summary>
        public string GetApplicationName(MandatorName mandatorName)
        {
            // Matches the exact Name and takes the first row; AddMandator and EditMandator refuse
            // duplicate names, so one match is expected.
            return _unitOfWork.MandatorRepository.GetAll().Where(m => m.Name == mandatorName.Name).Select(m => m.ApplicationName).FirstOrDefault();
        }

        public string GetMandatorCardImportServerPath(Guid mandatorGuid)
        {
            // Null when the mandator is unknown or has no path stored.
            return _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandatorGuid).Select(m => m.CardImportServerPath).FirstOrDefault();
        }

        /// <summary>
        /// Refused when another mandator already has the same name or short name.
        /// </summary>
        public ResponseObject AddMandator(MandatorModel mandatorModel)
        {
            ResponseObject response = new ResponseObject();

            // Either field alone is enough to refuse: with a mandator named Alpha whose short name
            // is AL, a new Beta/AL and a new Alpha/BE are both refused.
            Mandator mandatorExists = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Name == mandatorModel.Name || m.ShortName == mandatorModel.ShortName).FirstOrDefault();
            if (mandatorExists != null)
            {
                response.Success = false;
                response.Message = "mandators.MandatorExists";
                return response;
            }

            Mandator mandator = new Mandator();
            // The Guid is always made here; MapToMandator never copies Guid, so any Guid in the
            // model is ignored.
            mandator.Guid = Guid.NewGuid();
            MapToMandator(mandatorModel, mandator);

            try
            {
                // Add and Save sit inside the try, so a database failure comes back as
                // ErrorAddMessage with the exception text instead of being thrown.
                _unitOfWork.MandatorRepository.Add(mandator);
                _unitOfWork.Save();
                response.Success = true;
                response.Message = "mandators.SuccessAddMessage";
            }
            catch (Exception e)
            {
                response.Success = false;
                response.Message = "mandators.ErrorAddMessage";
                response.Exception = e.Message;
                // Writes a separator, the operation name and the exception message; the stack
                // trace is not logged.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Mandator/AddMandator");
                Log.WebAPI.Error("Message:" + e.Message);
            }

            return response;
        }

        /// <summary>
        /// Refused when the mandator does not exist or another mandator has the same name or short
        /// name.
        /// </summary>
        public ResponseObject EditMandator(MandatorModel mandatorModel)
        {
            ResponseObject response = new ResponseObject();

            // The model's Guid selects the row to change; the Guid itself is never rewritten.
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandatorModel.Guid).FirstOrDefault();
            if (mandator == null)
            {
                response.Success = false;
                response.Message = "mandators.MandatorDoesNotExist";
                return response;
            }

            // The edited mandator is left out of the check, so saving it with its own unchanged
            // name and short name passes; only a clash with another row refuses the edit.
            Mandator mandatorExists = _unitOfWork.MandatorRepository.GetAll().Where(m => (m.Name == mandatorModel.Name || m.ShortName == mandatorModel.ShortName) && m.Guid != mandator.Guid).FirstOrDefault();
            if (mandatorExists != null)
            {
                response.Success = false;
                response.Message = "mandators.MandatorExists";
                return response;
            }

            // Every mapped field is overwritten with the model's value, nulls included, so the
            // caller must send the whole model, SMTP and API passwords too, or those fields are
            // cleared.
            MapToMandator(mandatorModel, mandator);

            try
            {
                // No Update call is made: the row was loaded through the same unit of work and
                // changed in place before Save.
                _unitOfWork.Save();
                response.Success = true;
                response.Message = "mandators.SuccessEditMessage";
            }
            catch (Exception e)
            {
                response.Success = false;
                response.Message = "mandators.ErrorEditMessage";
                response.Exception = e.Message;
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Mandator/EditMandator");
                Log.WebAPI.Error("Message:" + e.Message);
            }

            return response;
        }

        /// <summary>
        /// ToList runs the query once, each mandator is then mapped with its own country query, and
        /// AsQueryable only wraps the list, so any further filtering runs in memory.
        /// </summary>
        public IQueryable<MandatorModel> MapToMandatorModel(IQueryable<Mandator> mandators)
        {
            List<MandatorModel> mandatorModels = new List<MandatorModel>();
            foreach (Mandator mandator in mandators.ToList())
            {
                mandatorModels.Add(MapToMandatorModel(mandator));
            }
            return mandatorModels.AsQueryable();
        }

        /// <summary>
        /// Keeps a contact request; sentTo is the address it was mailed to, empty when no mandator
        /// could take it.
        /// </summary>
        public void SaveContactEmail(ContactModel contactModel, string sentTo)
        {
            ContactUsEmail contactUsEmail = new ContactUsEmail();
            // Each stored request gets a fresh Guid and the server's local time.
            contactUsEmail.Guid = Guid.NewGuid();
            contactUsEmail.FirstName = contactModel.FirstName;
            contactUsEmail.LastName = contactModel.LastName;
            contactUsEmail.Email = contactModel.Email;
            contactUsEmail.Message = contactModel.Message;
            contactUsEmail.MobileApplicationId = contactModel.MobileApplicationId;
            contactUsEmail.SentTo = sentTo;
            contactUsEmail.Date = DateTime.Now;

            _unitOfWork.ContactUsEmailRepository.Add(contactUsEmail);
            // Saved at once; an exception from Save reaches the caller.
            _unitOfWork.Save();
        }

        /// <summary>
        /// Mails a contact request to the mandator's contact address through the mandator's SMTP
        /// server, then keeps it. Sending errors are thrown to the caller.
        /// </summary>
        public void SendContactEmail(MandatorModel mandator, ContactModel contactModel)
        {
            // MailAddress throws on a null, empty or malformed sender or contact address, so such
            // a mandator fails before any connection is made.
            MailAddress fromAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress toAddress = new MailAddress(mandator.ContactEmail);

            // Host, port and credentials come from the mandator; other settings from mailSettings.
            SmtpClient smtp = new SmtpClient();
            smtp.Host = mandator.SmtpHost;
            smtp.Port = mandator.SmtpPort;
            // Credentials are set when either value is present; with only a password, the sender
            // address serves as the user name. When both are empty, the client's default
            // credential settings stay.
            if (!(string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword)))
            {
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? fromAddress.Address : mandator.SmtpUsername, mandator.SmtpPassword);
            }

            using (MailMessage message = new MailMessage(fromAddress, toAddress))
            {
                // The subject is "Contact: " plus first and last name; the body repeats the name
                // with the requester's address in brackets, then a blank line, then the message
                // text.
                message.Subject = "Contact: " + contactModel.FirstName + " " + contactModel.LastName;
                message.Body = contactModel.FirstName + " " + contactModel.LastName + " (" + contactModel.Email + ")" + Environment.NewLine + Environment.NewLine + contactModel.Message;
                // A Reply-To of the requester sends replies to them instead of to the SMTP sender;
                // an empty address skips it, and a malformed one throws before sending.
                if (!string.IsNullOrEmpty(contactModel.Email))
                    message.ReplyToList.Add(new MailAddress(contactModel.Email));
                // Send throws on any SMTP failure, and the record below is then never written, so
                // only mails that went out are stored.
                smtp.Send(message);
            }

            // The mandator's contact address is stored as SentTo.
            SaveContactEmail(contactModel, mandator.ContactEmail);
        }

        /// <summary>
        /// Copies every entity field to the model one by one; CountryName is the only derived
        /// value, fetched by a separate query and null when no country has the CountryGuid.
        /// </summary>
        private MandatorModel MapToMandatorModel(Mandator mandator)
        {
            MandatorModel model = new MandatorModel();
            model.Guid = mandator.Guid;
            model.Name = mandator.Name;
            model.Description = mandator.Description;
            model.Street = mandator.Street;
            model.City = mandator.City;
            model.ZipCode = mandator.ZipCode;
            model.Email = mandator.Email;
            model.HBInterval = mandator.HBInterval;
            model.NumberOfDecimals = mandator.NumberOfDecimals;
            model.CountryGuid = mandator.CountryGuid;
            model.CountryName = _unitOfWork.CountryRepository.GetAll().Where(c => c.Guid == mandator.CountryGuid).Select(c => c.Name).FirstOrDefault();
            model.IsActive = mandator.IsActive;
            model.ChangePasswordEmailBody = mandator.ChangePasswordEmailBody;
            model.ChangePasswordEmailSubject = mandator.ChangePasswordEmailSubject;
            model.RegisterUserEmailBody = mandator.RegisterUserEmailBody;
            model.RegisterUserEmailSubject = mandator.RegisterUserEmailSubject;
            model.SmtpSender = mandator.SmtpSender;
            model.SmtpHost = mandator.SmtpHost;
            model.SmtpPort = mandator.SmtpPort;
            model.SmtpUsername = mandator.SmtpUsername;
            model.SmtpPassword = mandator.SmtpPassword;
            model.RegistrationInProcessEmailBody = mandator.RegistrationInProcessEmailBody;
            model.RegistrationInProcessEmailSubject = mandator.RegistrationInProcessEmailSubject;
            model.ContactEmail = mandator.ContactEmail;
            model.ShortName = mandator.ShortName;
            model.APIurl = mandator.APIurl;
            model.CustomerId = mandator.CustomerId;
            model.Amount = mandator.Amount;
            model.APIusername = mandator.APIusername;
            model.APIpassword = mandator.APIpassword;
            model.CurrencyCode = mandator.CurrencyCode;
            model.Currency = mandator.Currency;
            model.MobileApplicationId = mandator.MobileApplicationId;
            model.RegistrationUsername = mandator.RegistrationUsername;
            model.ApplicationName = mandator.ApplicationName;
            model.APIusernameBlik = mandator.APIusernameBlik;
            model.APIpasswordBlik = mandator.APIpasswordBlik;
            model.MandatorLogo = mandator.MandatorLogo;
            model.ThirdPartyCurrency = mandator.ThirdPartyCurrency;
            model.TaxPercentage = mandator.TaxPercentage;
            model.DecreasingAmount = mandator.DecreasingAmount;
            model.HubjectContractId = mandator.HubjectContractId;
            model.SupportEmails = mandator.SupportEmails;
            model.ReserveStationDistance = mandator.ReserveStationDistance;
            model.AssignUsersTimer = mandator.AssignUsersTimer;
            model.MandatorCurrency = mandator.MandatorCurrency;
            model.ElectricalOperatorIds = mandator.ElectricalOperatorIds;
            model.MerchantLogo = mandator.MerchantLogo;
            model.TwintServiceAgentID = mandator.TwintServiceAgentID;
            model.IsPaymentPage = mandator.IsPaymentPage;
            return model;
        }

        /// <summary>
        /// Writes model fields onto an existing entity, leaving out Guid and CountryName, so
        /// identity stays with the caller and the country is kept only as CountryGuid. Any new
        /// field must be added here and in the reverse mapper.
        /// </summary>
        private void MapToMandator(MandatorModel model, Mandator mandator)
        {
            mandator.Name = model.Name;
            mandator.Description = model.Description;
            mandator.Street = model.Street;
            mandator.City = model.City;
            mandator.ZipCode = model.ZipCode;
            mandator.Email = model.Email;
            mandator.HBInterval = model.HBInterval;
            mandator.NumberOfDecimals = model.NumberOfDecimals;
            mandator.CountryGuid = model.CountryGuid;
            mandator.IsActive = model.IsActive;
            mandator.ChangePasswordEmailBody = model.ChangePasswordEmailBody;
            mandator.ChangePasswordEmailSubject = model.ChangePasswordEmailSubject;
            mandator.RegisterUserEmailBody = model.RegisterUserEmailBody;
            mandator.RegisterUserEmailSubject = model.RegisterUserEmailSubject;
            mandator.SmtpSender = model.SmtpSender;
            mandator.SmtpHost = model.SmtpHost;
            mandator.SmtpPort = model.SmtpPort;
            mandator.SmtpUsername = model.SmtpUsername;
            mandator.SmtpPassword = model.SmtpPassword;
            mandator.RegistrationInProcessEmailBody = model.RegistrationInProcessEmailBody;
            mandator.RegistrationInProcessEmailSubject = model.RegistrationInProcessEmailSubject;
            mandator.ContactEmail = model.ContactEmail;
            mandator.ShortName = model.ShortName;
            mandator.APIurl = model.APIurl;
            mandator.CustomerId = model.CustomerId;
            mandator.Amount = model.Amount;
            mandator.APIusername = model.APIusername;
            mandator.APIpassword = model.APIpassword;
            mandator.CurrencyCode = model.CurrencyCode;
            mandator.Currency = model.Currency;
            mandator.MobileApplicationId = model.MobileApplicationId;
            mandator.RegistrationUsername = model.RegistrationUsername;
            mandator.ApplicationName = model.ApplicationName;
            mandator.APIusernameBlik = model.APIusernameBlik;
            mandator.APIpasswordBlik = model.APIpasswordBlik;
            mandator.MandatorLogo = model.MandatorLogo;
            mandator.ThirdPartyCurrency = model.ThirdPartyCurrency;
            mandator.TaxPercentage = model.TaxPercentage;
            mandator.DecreasingAmount = model.DecreasingAmount;
            mandator.HubjectContractId = model.HubjectContractId;
            mandator.SupportEmails = model.SupportEmails;
            mandator.ReserveStationDistance = model.ReserveStationDistance;
            mandator.AssignUsersTimer = model.AssignUsersTimer;
            mandator.MandatorCurrency = model.MandatorCurrency;
            mandator.ElectricalOperatorIds = model.ElectricalOperatorIds;
            mandator.MerchantLogo = model.MerchantLogo;
            mandator.TwintServiceAgentID = model.TwintServiceAgentID;
            mandator.IsPaymentPage = model.IsPaymentPage;
        }
    }
}
