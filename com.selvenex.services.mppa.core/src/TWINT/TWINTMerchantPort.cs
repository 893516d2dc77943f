namespace com.selvenex.services.mppa.core.TWINT {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.twint.ch/merchant/v5", ConfigurationName="TWINT.TWINTMerchantPort")]
    public interface TWINTMerchantPort {
        
        [System.ServiceModel.OperationContractAttribute(Action="RequestCheckIn", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RequestCheckIn", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RequestCheckIn", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RequestCheckIn", Name="InvalidOfflineAuthorization", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RequestCheckIn", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestCheckInResponse RequestCheckIn(RequestCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="RequestCheckIn", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestCheckInResponse> RequestCheckInAsync(RequestCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="MonitorCheckIn", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorCheckIn", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorCheckIn", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorCheckIn", Name="InvalidCustomerRelationKey", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorCheckIn", Name="UnspecifiedPairingError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorCheckIn", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MonitorCheckInResponse MonitorCheckIn(MonitorCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="MonitorCheckIn", ReplyAction="*")]
        System.Threading.Tasks.Task<MonitorCheckInResponse> MonitorCheckInAsync(MonitorCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CancelCheckIn", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelCheckIn", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelCheckIn", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelCheckIn", Name="UnspecifiedPairingError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelCheckIn", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CancelCheckInResponse CancelCheckIn(CancelCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CancelCheckIn", ReplyAction="*")]
        System.Threading.Tasks.Task<CancelCheckInResponse> CancelCheckInAsync(CancelCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="StartOrder", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidAmount", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidCurrency", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidOrder", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidOfflineAuthorization", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidCustomerRelationKey", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="ExpressConnectionCanceled", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="ExpressCheckoutCredentialsInvalid", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="InvalidParameter", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="StartOrder", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartOrderResponse StartOrder(StartOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="StartOrder", ReplyAction="*")]
        System.Threading.Tasks.Task<StartOrderResponse> StartOrderAsync(StartOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="MonitorOrder", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorOrder", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorOrder", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorOrder", Name="InvalidOrder", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="MonitorOrder", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MonitorOrderResponse MonitorOrder(MonitorOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="MonitorOrder", ReplyAction="*")]
        System.Threading.Tasks.Task<MonitorOrderResponse> MonitorOrderAsync(MonitorOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="ConfirmOrder", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="ConfirmOrder", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="ConfirmOrder", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="ConfirmOrder", Name="InvalidAmount", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="ConfirmOrder", Name="InvalidCurrency", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="ConfirmOrder", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConfirmOrderResponse ConfirmOrder(ConfirmOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="ConfirmOrder", ReplyAction="*")]
        System.Threading.Tasks.Task<ConfirmOrderResponse> ConfirmOrderAsync(ConfirmOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CancelOrder", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelOrder", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelOrder", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelOrder", Name="StatusTransitionError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CancelOrder", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CancelOrderResponse CancelOrder(CancelOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CancelOrder", ReplyAction="*")]
        System.Threading.Tasks.Task<CancelOrderResponse> CancelOrderAsync(CancelOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="FindOrder", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="FindOrder", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="FindOrder", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="FindOrder", Name="InvalidParameter", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="FindOrder", Name="CashregisterAccessError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="FindOrder", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FindOrderResponse FindOrder(FindOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="FindOrder", ReplyAction="*")]
        System.Threading.Tasks.Task<FindOrderResponse> FindOrderAsync(FindOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="EnrollCashRegister", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="EnrollCashRegister", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="EnrollCashRegister", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EnrollCashRegisterResponse EnrollCashRegister(EnrollCashRegisterRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="EnrollCashRegister", ReplyAction="*")]
        System.Threading.Tasks.Task<EnrollCashRegisterResponse> EnrollCashRegisterAsync(EnrollCashRegisterRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CheckSystemStatus", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CheckSystemStatus", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CheckSystemStatus", Name="InvalidCashRegister", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="CheckSystemStatus", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CheckSystemStatusResponse CheckSystemStatus(CheckSystemStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="CheckSystemStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckSystemStatusResponse> CheckSystemStatusAsync(CheckSystemStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetCertificateValidity", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="GetCertificateValidity", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="GetCertificateValidity", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCertificateValidityResponse GetCertificateValidity(GetCertificateValidityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetCertificateValidity", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCertificateValidityResponse> GetCertificateValidityAsync(GetCertificateValidityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="RenewCertificate", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RenewCertificate", Name="InvalidMerchant", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RenewCertificate", Name="CertificateRenewalRefused", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.FaultContractAttribute(typeof(BaseFault), Action="RenewCertificate", Name="SystemError", Namespace="http://service.twint.ch/fault/types/v5")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RenewCertificateResponse RenewCertificate(RenewCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="RenewCertificate", ReplyAction="*")]
        System.Threading.Tasks.Task<RenewCertificateResponse> RenewCertificateAsync(RenewCertificateRequest request);
    }
}
