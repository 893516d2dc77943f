/*
 * Declares the WCF service contract through which clients reach the MPPA core: pump and indoor
 * reservation, card authorization, transaction abort, Veltatro sessions, stored card aliases,
 * CarEWallet steps, certificate upkeep and cash-register ordering. Most operations return a Task
 * of ResponseStatus or a related status type, so the service can finish them asynchronously while
 * clients still see ordinary request-reply calls. The third-party variants identify a transaction
 * by cardAcceptorID, workstationID and pumpID plus a transaction or correlation identifier, where
 * the user variants take a user identifier instead.
 */
namespace com.selvenex.services.mppa.core.WCFServices
{
    using com.selvenex.services.mppa.businessLayer.Models.SaferPay.SecureCardData;
    using com.selvenex.services.mppa.core.FleetNetHandler;
    using com.selvenex.services.mppa.datamodel.API.FleetNet;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// No Name or Namespace is set, so WCF uses the interface name and its default namespace;
    /// renaming the interface or any method changes the contract that existing clients bind to.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute()]
    public interface IMPPAServices
    {
        /// <summary>
        /// Returning a Task makes this the task-based form of the operation, but WCF still exposes
        /// it under the method name, so a client proxy may call it either synchronously or
        /// asynchronously.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> ReservePump(string userGuid, string cardAcceptorID, string workstationID, int pumpID, string preAuthAmount, string cewTransactionID, string cewVehicleID, string cewFuelType);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> ReservePumpAcq(string cardAcceptorID, string workstationID, int pumpID, string Correlation_ID, string ThirdParty);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizCard(string userGuid, string PIN, int mileage, string productGuid);

        /// <summary>
        /// PaymentModel and the AllowedProducts list pass through the default
        /// DataContractSerializer, since no XmlSerializerFormat is applied in this contract, so any
        /// member added to those types must be serializable by it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizCardAcq(
            string cardAcceptorID,
            string workstationID,
            int pumpID,
            string PIN,
            int mileage,
            string ThirdParty,
            string TransactionGuid,
            PaymentModel payment,
            List<AllowedProducts> allowedProducts,
            string correlationId);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeMileageCard(string userID);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AbortTransaction(string userID, string cardAcceptorID, string workstationID, int pumpID);

        /// <summary>
        /// Takes the same cardAcceptorID, workstationID and pumpID as ReservePumpAcq and
        /// AuthorizCardAcq, plus the TransactionGuid, so a caller can target the exact transaction
        /// it opened.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AbortTransactionAcq(string cardAcceptorID, string workstationID, int pumpID, string TransactionGuid, string thirdParty);

        /// <summary>
        /// Synchronous and parameterless, unlike most operations in this contract, so the call
        /// completes on the service thread.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        ResponseStatus RenewCertificate();

        [System.ServiceModel.OperationContractAttribute()]
        GetCertificateResponse GetCertificateInfo();

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<IndoorResponseStatus> ReserveIndoor(string userID, string cardAcceptorID, string stationGuid, string thirdParty);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoor(string userID, string PIN, int mileage);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AuthorizeIndoorThirdParty(string CardAcceptorId, string MobileApplicationId, string TransactionGuid);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> AcquirePump(string popID, int pumpID, string Correlation_ID);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> PetroPointAuth(string CardAcceptorId, string workstationId, System.Guid cardGuid);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSession(string TSNumber, string AuthToken, string userId, int pumpNumber, string preAuthAmount);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> StartVeltatroSessionForThirdParty(string TSNumber, string AuthToken, int PumpNumber, string ThirdParty);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPayment(int PumpNo, string userId, string PIN);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> SendVeltatroPaymentForThirdParty(int PumpNo, string TSNumber, string ThirdParty);
   
        // Secure card data APIs

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> AliasDelete(Guid UserId, string CardAlias);

        [System.ServiceModel.OperationContractAttribute()]
        Task<AliasInsertResponseStatus> AliasInsert(string UserId);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> AliasAssertInsert(string UserId, string Token, bool isDefault);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> AliasUpdate(string UserId, string AliasId, int ExpMonth, int ExpYear);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> AboveSiteAuth(string userID, string PIN, int mileage, string ProductGuid);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> AboveSiteAuthIndoor(string userID, string PIN, int mileage);

        /// <summary>
        /// Returns ConnectionResponse rather than ResponseStatus, so clients of this operation read
        /// a different result shape.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        Task<ConnectionResponse> ConnectToHost(Guid HostGuid, string track, string amount);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> StartCarEWalletTransaction(string provider_id, string ppoi_id, string vehicle_id, string pump_nr);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> CarEWalletAuthCard(string userId);

        /// <summary>
        /// Returns void but is not marked IsOneWay, so the caller still waits for the reply and
        /// receives any fault raised.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void ExportStations(Guid mandatorGuid);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> CeWAuthorizCard(string userID);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> CeWWaitingToStartAuthorization(string userID);

        [System.ServiceModel.OperationContractAttribute()]
        Task<ResponseStatus> CeWAbortTransactionMobile(string userID);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> EnrollCashRegister(string MerchantId, string CashRegisterId);

        /// <summary>
        /// Amount arrives as a decimal and TransationGuid as a Guid, so clients send typed values
        /// here, whereas ReservePump takes its pre-authorization amount as a string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> StratOrder(string MerchantId, string CashRegisterId, decimal Amount, string PairingUuid, System.Guid TransationGuid, string OrderURL);

        /// <summary>
        /// All six arguments are strings; the loyalty fields have no typed form in this contract.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ResponseStatus> RequestCheckin(string MerchantId, string CashRegisterId, string CustomerRelationId, string LoyaltyProgram, string LoyaltyReference, string LoyaltyExtendedReference);
    }
}
