namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCDRsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class AddCDRsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("cdrInfoArray")]
        public CDRInfo[] cdrInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCDRsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class AddCDRsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("implausibleCdrsArray")]
        public string[] implausibleCdrsArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDRsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetCDRsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public CdrStatusType cdrStatus;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDRsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetCDRsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("cdrInfoArray")]
        public CDRInfo[] cdrInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckCDRsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class CheckCDRsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public CdrStatusType cdrStatus;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckCDRsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class CheckCDRsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("cdrInfoArray")]
        public CDRInfo[] cdrInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConfirmCDRsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ConfirmCDRsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("approved")]
        public ConfirmCDRsRequestApproved[] approved;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("declined")]
        public ConfirmCDRsRequestDeclined[] declined;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConfirmCDRsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ConfirmCDRsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRoamingAuthorisationListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetRoamingAuthorisationListRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRoamingAuthorisationListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetRoamingAuthorisationListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("roamingAuthorisationInfoArray")]
        public RoamingAuthorisationInfo[] roamingAuthorisationInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRoamingAuthorisationListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SetRoamingAuthorisationListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("roamingAuthorisationInfoArray")]
        public RoamingAuthorisationInfo[] roamingAuthorisationInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRoamingAuthorisationListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SetRoamingAuthorisationListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("refusedRoamingAuthorisationInfo")]
        public RoamingAuthorisationInfo[] refusedRoamingAuthorisationInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRoamingAuthorisationListUpdatesRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetRoamingAuthorisationListUpdatesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DateTimeType lastUpdate;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRoamingAuthorisationListUpdatesResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetRoamingAuthorisationListUpdatesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("roamingAuthorisationInfo")]
        public RoamingAuthorisationInfo[] roamingAuthorisationInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRoamingAuthorisationListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateRoamingAuthorisationListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("roamingAuthorisationInfoArray")]
        public RoamingAuthorisationInfo[] roamingAuthorisationInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRoamingAuthorisationListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateRoamingAuthorisationListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("refusedRoamingAuthorisationInfo")]
        public RoamingAuthorisationInfo[] refusedRoamingAuthorisationInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSingleRoamingAuthorisationRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetSingleRoamingAuthorisationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public EmtId emtId;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSingleRoamingAuthorisationResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetSingleRoamingAuthorisationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public RoamingAuthorisationInfo roamingAuthorisationInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChargePointListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetChargePointListRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChargePointListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetChargePointListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("chargePointInfoArray")]
        public ChargePointInfo[] chargePointInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetChargePointListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SetChargepointListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("chargePointInfoArray")]
        public ChargePointInfo[] chargePointInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetChargePointListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SetChargepointListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("refusedChargePointInfo")]
        public ChargePointInfo[] refusedChargePointInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChargePointListUpdatesRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetChargePointListUpdatesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DateTimeType lastUpdate;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChargePointListUpdatesResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetChargePointListUpdatesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("chargePointInfoArray")]
        public ChargePointInfo[] chargePointInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateChargePointListRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateChargePointListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("chargePointInfoArray")]
        public ChargePointInfo[] chargePointInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateChargePointListResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateChargePointListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("refusedChargePointInfo")]
        public ChargePointInfo[] refusedChargePointInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTariffsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateTariffsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("TariffInfoArray")]
        public TariffInfo[] TariffInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTariffsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateTariffsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("refusedTariffInfo")]
        public TariffInfo[] refusedTariffInfo;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTariffUpdatesRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetTariffUpdatesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DateTimeType lastUpdate;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTariffUpdatesResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetTariffUpdatesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("TariffInfoArray")]
        public TariffInfo[] TariffInfoArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddServiceEndpointsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class AddServiceEndpointsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("providerEndpointArray")]
        public ProviderEndpoint[] providerEndpointArray;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("operatorEndpointArray")]
        public OperatorEndpoint[] operatorEndpointArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddServiceEndpointsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class AddServiceEndpointsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceEndpointsRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetServiceEndpointsRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceEndpointsResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetServiceEndpointsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("providerEndpointArray")]
        public ProviderEndpoint[] providerEndpointArray;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("operatorEndpointArray")]
        public OperatorEndpoint[] operatorEndpointArray;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStatusRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetStatusRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStatusResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetStatusResponse {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateStatusRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateStatusRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateStatusResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class UpdateStatusResponse {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SelectEvseRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SelectEvseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public string evseId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public string contractId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public DateTimeType reserveUntil;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SelectEvseResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class SelectEvseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DirectResult result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public DateTimeType ttl;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ControlEvseRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ControlEvseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public DirectOperation operation;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public float maxPower;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=3)]
        public float maxCurrent;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=4)]
        public bool onePhase;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=5)]
        public float maxEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=6)]
        public float minEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=7)]
        public DateTimeType departure;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ControlEvseResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ControlEvseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DirectResult result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public DateTimeType ttl;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReleaseEvseRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ReleaseEvseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public string directId;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReleaseEvseResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ReleaseEvseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public DirectResult result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public DateTimeType ttl;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEvseStatusRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetEvseStatusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("requestedEvseId")]
        public string[] requestedEvseId;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEvseStatusResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class GetEvseStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("evse", typeof(EvseStatusType))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportDiscrepancyRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ReportDiscrepancyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public string evseId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public string report;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportDiscrepancyResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public partial class ReportDiscrepancyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public Result result;
    }
}
