namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="OCHP_1.4", Namespace="http://ochp.eu/1.4", ConfigurationName="OCHPDirect.OCHP_14")]
    public interface OCHP_14 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/AddCDRs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        AddCDRsResponse AddCDRs(AddCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/AddCDRs", ReplyAction="*")]
        System.Threading.Tasks.Task<AddCDRsResponse> AddCDRsAsync(AddCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetCDRs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetCDRsResponse GetCDRs(GetCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetCDRs", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCDRsResponse> GetCDRsAsync(GetCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/CheckCDRs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        CheckCDRsResponse CheckCDRs(CheckCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/CheckCDRs", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckCDRsResponse> CheckCDRsAsync(CheckCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/ConfirmCDRs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        ConfirmCDRsResponse ConfirmCDRs(ConfirmCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/ConfirmCDRs", ReplyAction="*")]
        System.Threading.Tasks.Task<ConfirmCDRsResponse> ConfirmCDRsAsync(ConfirmCDRsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetRoamingAuthorisationList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetRoamingAuthorisationListResponse GetRoamingAuthorisationList(GetRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetRoamingAuthorisationList", ReplyAction="*")]
        System.Threading.Tasks.Task<GetRoamingAuthorisationListResponse> GetRoamingAuthorisationListAsync(GetRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/SetRoamingAuthorisationList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        SetRoamingAuthorisationListResponse SetRoamingAuthorisationList(SetRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/SetRoamingAuthorisationList", ReplyAction="*")]
        System.Threading.Tasks.Task<SetRoamingAuthorisationListResponse> SetRoamingAuthorisationListAsync(SetRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetRoamingAuthorisationListUpdates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetRoamingAuthorisationListUpdatesResponse GetRoamingAuthorisationListUpdates(GetRoamingAuthorisationListUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetRoamingAuthorisationListUpdates", ReplyAction="*")]
        System.Threading.Tasks.Task<GetRoamingAuthorisationListUpdatesResponse> GetRoamingAuthorisationListUpdatesAsync(GetRoamingAuthorisationListUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateRoamingAuthorisationList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        UpdateRoamingAuthorisationListResponse UpdateRoamingAuthorisationList(UpdateRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateRoamingAuthorisationList", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateRoamingAuthorisationListResponse> UpdateRoamingAuthorisationListAsync(UpdateRoamingAuthorisationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetSingleRoamingAuthorisation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetSingleRoamingAuthorisationResponse GetSingleRoamingAuthorisation(GetSingleRoamingAuthorisationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetSingleRoamingAuthorisation", ReplyAction="*")]
        System.Threading.Tasks.Task<GetSingleRoamingAuthorisationResponse> GetSingleRoamingAuthorisationAsync(GetSingleRoamingAuthorisationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetChargePointList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetChargePointListResponse GetChargePointList(GetChargePointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetChargePointList", ReplyAction="*")]
        System.Threading.Tasks.Task<GetChargePointListResponse> GetChargePointListAsync(GetChargePointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/SetChargePointList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        SetChargepointListResponse SetChargepointList(SetChargepointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/SetChargePointList", ReplyAction="*")]
        System.Threading.Tasks.Task<SetChargepointListResponse> SetChargepointListAsync(SetChargepointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetChargePointListUpdates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetChargePointListUpdatesResponse GetChargePointListUpdates(GetChargePointListUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetChargePointListUpdates", ReplyAction="*")]
        System.Threading.Tasks.Task<GetChargePointListUpdatesResponse> GetChargePointListUpdatesAsync(GetChargePointListUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateChargePointList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        UpdateChargePointListResponse UpdateChargePointList(UpdateChargePointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateChargePointList", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateChargePointListResponse> UpdateChargePointListAsync(UpdateChargePointListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateTariffs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        UpdateTariffsResponse UpdateTariffs(UpdateTariffsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/UpdateTariffs", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateTariffsResponse> UpdateTariffsAsync(UpdateTariffsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetTariffUpdates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetTariffUpdatesResponse GetTariffUpdates(GetTariffUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.e-clearing.net/service/GetTariffUpdates", ReplyAction="*")]
        System.Threading.Tasks.Task<GetTariffUpdatesResponse> GetTariffUpdatesAsync(GetTariffUpdatesRequest request);
    }
}
