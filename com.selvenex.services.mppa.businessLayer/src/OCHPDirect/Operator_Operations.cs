namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="Operator_OCHP-direct_0.2", Namespace="http://ochp.eu/1.4", ConfigurationName="OCHPDirect.Operator_OCHPdirect_02")]
    public interface Operator_OCHPdirect_02 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/GetEvseStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetEvseStatusResponse GetEvseStatus(GetEvseStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/GetEvseStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<GetEvseStatusResponse> GetEvseStatusAsync(GetEvseStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ReportDiscrepancy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        ReportDiscrepancyResponse ReportDiscrepancy(ReportDiscrepancyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ReportDiscrepancy", ReplyAction="*")]
        System.Threading.Tasks.Task<ReportDiscrepancyResponse> ReportDiscrepancyAsync(ReportDiscrepancyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/SelectEvse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        SelectEvseResponse SelectEvse(SelectEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/SelectEvse", ReplyAction="*")]
        System.Threading.Tasks.Task<SelectEvseResponse> SelectEvseAsync(SelectEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ControlEvse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        ControlEvseResponse ControlEvse(ControlEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ControlEvse", ReplyAction="*")]
        System.Threading.Tasks.Task<ControlEvseResponse> ControlEvseAsync(ControlEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ReleaseEvse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        ReleaseEvseResponse ReleaseEvse(ReleaseEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/ReleaseEvse", ReplyAction="*")]
        System.Threading.Tasks.Task<ReleaseEvseResponse> ReleaseEvseAsync(ReleaseEvseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/InformProviderCPO", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        InformProviderCPOResponse InformProviderCPO(InformProviderCPORequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/InformProviderCPO", ReplyAction="*")]
        System.Threading.Tasks.Task<InformProviderCPOResponse> InformProviderCPOAsync(InformProviderCPORequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Operator_OCHPdirect_02Client : System.ServiceModel.ClientBase<Operator_OCHPdirect_02>, Operator_OCHPdirect_02 {
        
        public Operator_OCHPdirect_02Client() {
        }
        
        public Operator_OCHPdirect_02Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Operator_OCHPdirect_02Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Operator_OCHPdirect_02Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Operator_OCHPdirect_02Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetEvseStatusResponse Operator_OCHPdirect_02.GetEvseStatus(GetEvseStatusRequest request) {
            return base.Channel.GetEvseStatus(request);
        }
        
        public object[] GetEvseStatus(string[] requestedEvseId, out ItemsChoiceType[] ItemsElementName) {
            GetEvseStatusRequest inValue = new GetEvseStatusRequest();
            inValue.requestedEvseId = requestedEvseId;
            GetEvseStatusResponse retVal = ((Operator_OCHPdirect_02)(this)).GetEvseStatus(inValue);
            ItemsElementName = retVal.ItemsElementName;
            return retVal.Items;
        }
        
        public System.Threading.Tasks.Task<GetEvseStatusResponse> GetEvseStatusAsync(GetEvseStatusRequest request) {
            return base.Channel.GetEvseStatusAsync(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ReportDiscrepancyResponse Operator_OCHPdirect_02.ReportDiscrepancy(ReportDiscrepancyRequest request) {
            return base.Channel.ReportDiscrepancy(request);
        }
        
        public void ReportDiscrepancy(string evseId, string report) {
            ReportDiscrepancyRequest inValue = new ReportDiscrepancyRequest();
            inValue.evseId = evseId;
            inValue.report = report;
            ((Operator_OCHPdirect_02)(this)).ReportDiscrepancy(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ReportDiscrepancyResponse> Operator_OCHPdirect_02.ReportDiscrepancyAsync(ReportDiscrepancyRequest request) {
            return base.Channel.ReportDiscrepancyAsync(request);
        }
        
        public System.Threading.Tasks.Task<ReportDiscrepancyResponse> ReportDiscrepancyAsync(string evseId, string report) {
            ReportDiscrepancyRequest inValue = new ReportDiscrepancyRequest();
            inValue.evseId = evseId;
            inValue.report = report;
            return ((Operator_OCHPdirect_02)(this)).ReportDiscrepancyAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        SelectEvseResponse Operator_OCHPdirect_02.SelectEvse(SelectEvseRequest request) {
            return base.Channel.SelectEvse(request);
        }
        
        public DirectResult SelectEvse(string evseId, string contractId, DateTimeType reserveUntil, out string directId, out DateTimeType ttl) {
            SelectEvseRequest inValue = new SelectEvseRequest();
            inValue.evseId = evseId;
            inValue.contractId = contractId;
            inValue.reserveUntil = reserveUntil;
            SelectEvseResponse retVal = ((Operator_OCHPdirect_02)(this)).SelectEvse(inValue);
            directId = retVal.directId;
            ttl = retVal.ttl;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<SelectEvseResponse> SelectEvseAsync(SelectEvseRequest request) {
            return base.Channel.SelectEvseAsync(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ControlEvseResponse Operator_OCHPdirect_02.ControlEvse(ControlEvseRequest request) {
            return base.Channel.ControlEvse(request);
        }
        
        public DirectResult ControlEvse(ref string directId, DirectOperation operation, float maxPower, float maxCurrent, bool onePhase, float maxEnergy, float minEnergy, DateTimeType departure, out DateTimeType ttl) {
            ControlEvseRequest inValue = new ControlEvseRequest();
            inValue.directId = directId;
            inValue.operation = operation;
            inValue.maxPower = maxPower;
            inValue.maxCurrent = maxCurrent;
            inValue.onePhase = onePhase;
            inValue.maxEnergy = maxEnergy;
            inValue.minEnergy = minEnergy;
            inValue.departure = departure;
            ControlEvseResponse retVal = ((Operator_OCHPdirect_02)(this)).ControlEvse(inValue);
            directId = retVal.directId;
            ttl = retVal.ttl;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<ControlEvseResponse> ControlEvseAsync(ControlEvseRequest request) {
            return base.Channel.ControlEvseAsync(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ReleaseEvseResponse Operator_OCHPdirect_02.ReleaseEvse(ReleaseEvseRequest request) {
            return base.Channel.ReleaseEvse(request);
        }
        
        public DirectResult ReleaseEvse(ref string directId, out DateTimeType ttl) {
            ReleaseEvseRequest inValue = new ReleaseEvseRequest();
            inValue.directId = directId;
            ReleaseEvseResponse retVal = ((Operator_OCHPdirect_02)(this)).ReleaseEvse(inValue);
            directId = retVal.directId;
            ttl = retVal.ttl;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<ReleaseEvseResponse> ReleaseEvseAsync(ReleaseEvseRequest request) {
            return base.Channel.ReleaseEvseAsync(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        InformProviderCPOResponse Operator_OCHPdirect_02.InformProviderCPO(InformProviderCPORequest request) {
            return base.Channel.InformProviderCPO(request);
        }
        
        public DirectResult InformProviderCPO(ref string directId, out DirectMessage message, out string evseId, out string contractId, out DateTimeType ttl, out float maxPower, out float maxCurrent, out bool onePhase, out float maxEnergy, out float minEnergy, out DateTimeType departure, out float currentPower, out float chargedEnergy, out MeterReading meterReading, out CdrPeriodType[] chargingPeriods, out float currentCost, out string currency) {
            InformProviderCPORequest inValue = new InformProviderCPORequest();
            inValue.directId = directId;
            InformProviderCPOResponse retVal = ((Operator_OCHPdirect_02)(this)).InformProviderCPO(inValue);
            message = retVal.message;
            evseId = retVal.evseId;
            contractId = retVal.contractId;
            directId = retVal.directId;
            ttl = retVal.ttl;
            maxPower = retVal.maxPower;
            maxCurrent = retVal.maxCurrent;
            onePhase = retVal.onePhase;
            maxEnergy = retVal.maxEnergy;
            minEnergy = retVal.minEnergy;
            departure = retVal.departure;
            currentPower = retVal.currentPower;
            chargedEnergy = retVal.chargedEnergy;
            meterReading = retVal.meterReading;
            chargingPeriods = retVal.chargingPeriods;
            currentCost = retVal.currentCost;
            currency = retVal.currency;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<InformProviderCPOResponse> InformProviderCPOAsync(InformProviderCPORequest request) {
            return base.Channel.InformProviderCPOAsync(request);
        }
    }
}
