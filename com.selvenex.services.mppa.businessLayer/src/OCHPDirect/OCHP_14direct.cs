namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OCHP_14Client : System.ServiceModel.ClientBase<OCHP_14>, OCHP_14 {
        
        public OCHP_14Client() {
        }
        
        public OCHP_14Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OCHP_14Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OCHP_14Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OCHP_14Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsResponse OCHP_14.AddCDRs(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsRequest request) {
            return base.Channel.AddCDRs(request);
        }
        public Result AddCDRs(CDRInfo[] cdrInfoArray, out string[] implausibleCdrsArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsRequest();
            inValue.cdrInfoArray = cdrInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsResponse retVal = ((OCHP_14)(this)).AddCDRs(inValue);
            implausibleCdrsArray = retVal.implausibleCdrsArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsResponse> AddCDRsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddCDRsRequest request) {
            return base.Channel.AddCDRsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsResponse OCHP_14.GetCDRs(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsRequest request) {
            return base.Channel.GetCDRs(request);
        }
        
        public Result GetCDRs(CdrStatusType cdrStatus, out CDRInfo[] cdrInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsRequest();
            inValue.cdrStatus = cdrStatus;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsResponse retVal = ((OCHP_14)(this)).GetCDRs(inValue);
            cdrInfoArray = retVal.cdrInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsResponse> GetCDRsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetCDRsRequest request) {
            return base.Channel.GetCDRsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsResponse OCHP_14.CheckCDRs(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsRequest request) {
            return base.Channel.CheckCDRs(request);
        }
        
        public Result CheckCDRs(CdrStatusType cdrStatus, out CDRInfo[] cdrInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsRequest();
            inValue.cdrStatus = cdrStatus;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsResponse retVal = ((OCHP_14)(this)).CheckCDRs(inValue);
            cdrInfoArray = retVal.cdrInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsResponse> CheckCDRsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CheckCDRsRequest request) {
            return base.Channel.CheckCDRsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListResponse OCHP_14.GetRoamingAuthorisationList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListRequest request) {
            return base.Channel.GetRoamingAuthorisationList(request);
        }
        
        public Result GetRoamingAuthorisationList(out RoamingAuthorisationInfo[] roamingAuthorisationInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListRequest();
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListResponse retVal = ((OCHP_14)(this)).GetRoamingAuthorisationList(inValue);
            roamingAuthorisationInfoArray = retVal.roamingAuthorisationInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListResponse> GetRoamingAuthorisationListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListRequest request) {
            return base.Channel.GetRoamingAuthorisationListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListResponse OCHP_14.SetRoamingAuthorisationList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListRequest request) {
            return base.Channel.SetRoamingAuthorisationList(request);
        }
        
        public Result SetRoamingAuthorisationList(RoamingAuthorisationInfo[] roamingAuthorisationInfoArray, out RoamingAuthorisationInfo[] refusedRoamingAuthorisationInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListRequest();
            inValue.roamingAuthorisationInfoArray = roamingAuthorisationInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListResponse retVal = ((OCHP_14)(this)).SetRoamingAuthorisationList(inValue);
            refusedRoamingAuthorisationInfo = retVal.refusedRoamingAuthorisationInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListResponse> SetRoamingAuthorisationListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetRoamingAuthorisationListRequest request) {
            return base.Channel.SetRoamingAuthorisationListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListResponse OCHP_14.GetChargePointList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListRequest request) {
            return base.Channel.GetChargePointList(request);
        }
        
        public Result GetChargePointList(out ChargePointInfo[] chargePointInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListRequest();
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListResponse retVal = ((OCHP_14)(this)).GetChargePointList(inValue);
            chargePointInfoArray = retVal.chargePointInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListResponse> GetChargePointListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListRequest request) {
            return base.Channel.GetChargePointListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListResponse OCHP_14.SetChargepointList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListRequest request) {
            return base.Channel.SetChargepointList(request);
        }
        
        public Result SetChargepointList(ChargePointInfo[] chargePointInfoArray, out ChargePointInfo[] refusedChargePointInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListRequest();
            inValue.chargePointInfoArray = chargePointInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListResponse retVal = ((OCHP_14)(this)).SetChargepointList(inValue);
            refusedChargePointInfo = retVal.refusedChargePointInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListResponse> SetChargepointListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.SetChargepointListRequest request) {
            return base.Channel.SetChargepointListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesResponse OCHP_14.GetRoamingAuthorisationListUpdates(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesRequest request) {
            return base.Channel.GetRoamingAuthorisationListUpdates(request);
        }
        
        public Result GetRoamingAuthorisationListUpdates(DateTimeType lastUpdate, out RoamingAuthorisationInfo[] roamingAuthorisationInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesRequest();
            inValue.lastUpdate = lastUpdate;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesResponse retVal = ((OCHP_14)(this)).GetRoamingAuthorisationListUpdates(inValue);
            roamingAuthorisationInfo = retVal.roamingAuthorisationInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesResponse> GetRoamingAuthorisationListUpdatesAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetRoamingAuthorisationListUpdatesRequest request) {
            return base.Channel.GetRoamingAuthorisationListUpdatesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListResponse OCHP_14.UpdateRoamingAuthorisationList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListRequest request) {
            return base.Channel.UpdateRoamingAuthorisationList(request);
        }
        
        public Result UpdateRoamingAuthorisationList(RoamingAuthorisationInfo[] roamingAuthorisationInfoArray, out RoamingAuthorisationInfo[] refusedRoamingAuthorisationInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListRequest();
            inValue.roamingAuthorisationInfoArray = roamingAuthorisationInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListResponse retVal = ((OCHP_14)(this)).UpdateRoamingAuthorisationList(inValue);
            refusedRoamingAuthorisationInfo = retVal.refusedRoamingAuthorisationInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListResponse> UpdateRoamingAuthorisationListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateRoamingAuthorisationListRequest request) {
            return base.Channel.UpdateRoamingAuthorisationListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsResponse OCHP_14.ConfirmCDRs(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest request) {
            return base.Channel.ConfirmCDRs(request);
        }
        
        public Result ConfirmCDRs(ConfirmCDRsRequestApproved[] approved, ConfirmCDRsRequestDeclined[] declined) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest();
            inValue.approved = approved;
            inValue.declined = declined;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsResponse retVal = ((OCHP_14)(this)).ConfirmCDRs(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsResponse> OCHP_14.ConfirmCDRsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest request) {
            return base.Channel.ConfirmCDRsAsync(request);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsResponse> ConfirmCDRsAsync(ConfirmCDRsRequestApproved[] approved, ConfirmCDRsRequestDeclined[] declined) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.ConfirmCDRsRequest();
            inValue.approved = approved;
            inValue.declined = declined;
            return ((OCHP_14)(this)).ConfirmCDRsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesResponse OCHP_14.GetChargePointListUpdates(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesRequest request) {
            return base.Channel.GetChargePointListUpdates(request);
        }
        
        public Result GetChargePointListUpdates(DateTimeType lastUpdate, out ChargePointInfo[] chargePointInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesRequest();
            inValue.lastUpdate = lastUpdate;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesResponse retVal = ((OCHP_14)(this)).GetChargePointListUpdates(inValue);
            chargePointInfoArray = retVal.chargePointInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesResponse> GetChargePointListUpdatesAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetChargePointListUpdatesRequest request) {
            return base.Channel.GetChargePointListUpdatesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListResponse OCHP_14.UpdateChargePointList(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListRequest request) {
            return base.Channel.UpdateChargePointList(request);
        }
        
        public Result UpdateChargePointList(ChargePointInfo[] chargePointInfoArray, out ChargePointInfo[] refusedChargePointInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListRequest();
            inValue.chargePointInfoArray = chargePointInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListResponse retVal = ((OCHP_14)(this)).UpdateChargePointList(inValue);
            refusedChargePointInfo = retVal.refusedChargePointInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListResponse> UpdateChargePointListAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateChargePointListRequest request) {
            return base.Channel.UpdateChargePointListAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsResponse OCHP_14.UpdateTariffs(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsRequest request) {
            return base.Channel.UpdateTariffs(request);
        }
        
        public Result UpdateTariffs(TariffInfo[] TariffInfoArray, out TariffInfo[] refusedTariffInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsRequest();
            inValue.TariffInfoArray = TariffInfoArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsResponse retVal = ((OCHP_14)(this)).UpdateTariffs(inValue);
            refusedTariffInfo = retVal.refusedTariffInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsResponse> UpdateTariffsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.UpdateTariffsRequest request) {
            return base.Channel.UpdateTariffsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesResponse OCHP_14.GetTariffUpdates(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesRequest request) {
            return base.Channel.GetTariffUpdates(request);
        }
        
        public Result GetTariffUpdates(DateTimeType lastUpdate, out TariffInfo[] TariffInfoArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesRequest();
            inValue.lastUpdate = lastUpdate;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesResponse retVal = ((OCHP_14)(this)).GetTariffUpdates(inValue);
            TariffInfoArray = retVal.TariffInfoArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesResponse> GetTariffUpdatesAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetTariffUpdatesRequest request) {
            return base.Channel.GetTariffUpdatesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationResponse OCHP_14.GetSingleRoamingAuthorisation(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationRequest request) {
            return base.Channel.GetSingleRoamingAuthorisation(request);
        }
        
        public Result GetSingleRoamingAuthorisation(EmtId emtId, out RoamingAuthorisationInfo roamingAuthorisationInfo) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationRequest();
            inValue.emtId = emtId;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationResponse retVal = ((OCHP_14)(this)).GetSingleRoamingAuthorisation(inValue);
            roamingAuthorisationInfo = retVal.roamingAuthorisationInfo;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationResponse> GetSingleRoamingAuthorisationAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetSingleRoamingAuthorisationRequest request) {
            return base.Channel.GetSingleRoamingAuthorisationAsync(request);
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InformProviderMessage", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public class InformProviderEMPRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectMessage message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public string evseId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=3)]
        public string contractId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=4)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=5)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType ttl;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=6)]
        public float maxPower;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=7)]
        public float maxCurrent;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=8)]
        public bool onePhase;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=9)]
        public float maxEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=10)]
        public float minEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=11)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType departure;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=12)]
        public float currentPower;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=13)]
        public float chargedEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=14)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.MeterReading meterReading;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=15)]
        [System.Xml.Serialization.XmlElementAttribute("chargingPeriods")]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CdrPeriodType[] chargingPeriods;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=16)]
        public float currentCost;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=17)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string currency;
        
        public InformProviderEMPRequest() {
        }
        
        public InformProviderEMPRequest(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectMessage message, string evseId, string contractId, string directId, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType ttl, float maxPower, float maxCurrent, bool onePhase, float maxEnergy, float minEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType departure, float currentPower, float chargedEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.MeterReading meterReading, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CdrPeriodType[] chargingPeriods, float currentCost, string currency) {
            this.result = result;
            this.message = message;
            this.evseId = evseId;
            this.contractId = contractId;
            this.directId = directId;
            this.ttl = ttl;
            this.maxPower = maxPower;
            this.maxCurrent = maxCurrent;
            this.onePhase = onePhase;
            this.maxEnergy = maxEnergy;
            this.minEnergy = minEnergy;
            this.departure = departure;
            this.currentPower = currentPower;
            this.chargedEnergy = chargedEnergy;
            this.meterReading = meterReading;
            this.chargingPeriods = chargingPeriods;
            this.currentCost = currentCost;
            this.currency = currency;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InformProviderResponse", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public class InformProviderEMPResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result;
        
        public InformProviderEMPResponse() {
        }
        
        public InformProviderEMPResponse(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result) {
            this.result = result;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Provider_OCHPdirect_02Client : System.ServiceModel.ClientBase<Provider_OCHPdirect_02>, Provider_OCHPdirect_02 {
        
        public Provider_OCHPdirect_02Client() {
        }
        
        public Provider_OCHPdirect_02Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Provider_OCHPdirect_02Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Provider_OCHPdirect_02Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Provider_OCHPdirect_02Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPResponse Provider_OCHPdirect_02.InformProviderEMP(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPRequest request) {
            return base.Channel.InformProviderEMP(request);
        }
        
        public void InformProviderEMP(ref com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectMessage message, string evseId, string contractId, string directId, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType ttl, float maxPower, float maxCurrent, bool onePhase, float maxEnergy, float minEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType departure, float currentPower, float chargedEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.MeterReading meterReading, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CdrPeriodType[] chargingPeriods, float currentCost, string currency) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPRequest();
            inValue.result = result;
            inValue.message = message;
            inValue.evseId = evseId;
            inValue.contractId = contractId;
            inValue.directId = directId;
            inValue.ttl = ttl;
            inValue.maxPower = maxPower;
            inValue.maxCurrent = maxCurrent;
            inValue.onePhase = onePhase;
            inValue.maxEnergy = maxEnergy;
            inValue.minEnergy = minEnergy;
            inValue.departure = departure;
            inValue.currentPower = currentPower;
            inValue.chargedEnergy = chargedEnergy;
            inValue.meterReading = meterReading;
            inValue.chargingPeriods = chargingPeriods;
            inValue.currentCost = currentCost;
            inValue.currency = currency;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPResponse retVal = ((Provider_OCHPdirect_02)(this)).InformProviderEMP(inValue);
            result = retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPResponse> InformProviderEMPAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.InformProviderEMPRequest request) {
            return base.Channel.InformProviderEMPAsync(request);
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OCHP_14directClient : System.ServiceModel.ClientBase<OCHP_14direct>, OCHP_14direct {
        
        public OCHP_14directClient() {
        }
        
        public OCHP_14directClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OCHP_14directClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OCHP_14directClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OCHP_14directClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsResponse OCHP_14direct.AddServiceEndpoints(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest request) {
            return base.Channel.AddServiceEndpoints(request);
        }
        
        public Result AddServiceEndpoints(ProviderEndpoint[] providerEndpointArray, OperatorEndpoint[] operatorEndpointArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest();
            inValue.providerEndpointArray = providerEndpointArray;
            inValue.operatorEndpointArray = operatorEndpointArray;
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsResponse retVal = ((OCHP_14direct)(this)).AddServiceEndpoints(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsResponse> OCHP_14direct.AddServiceEndpointsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest request) {
            return base.Channel.AddServiceEndpointsAsync(request);
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsResponse> AddServiceEndpointsAsync(ProviderEndpoint[] providerEndpointArray, OperatorEndpoint[] operatorEndpointArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.AddServiceEndpointsRequest();
            inValue.providerEndpointArray = providerEndpointArray;
            inValue.operatorEndpointArray = operatorEndpointArray;
            return ((OCHP_14direct)(this)).AddServiceEndpointsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsResponse OCHP_14direct.GetServiceEndpoints(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsRequest request) {
            return base.Channel.GetServiceEndpoints(request);
        }
        
        public Result GetServiceEndpoints(out ProviderEndpoint[] providerEndpointArray, out OperatorEndpoint[] operatorEndpointArray) {
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsRequest inValue = new com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsRequest();
            com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsResponse retVal = ((OCHP_14direct)(this)).GetServiceEndpoints(inValue);
            providerEndpointArray = retVal.providerEndpointArray;
            operatorEndpointArray = retVal.operatorEndpointArray;
            return retVal.result;
        }
        
        public System.Threading.Tasks.Task<com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsResponse> GetServiceEndpointsAsync(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.GetServiceEndpointsRequest request) {
            return base.Channel.GetServiceEndpointsAsync(request);
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InformProviderRequest", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public class InformProviderCPORequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public string directId;
        
        public InformProviderCPORequest() {
        }
        
        public InformProviderCPORequest(string directId) {
            this.directId = directId;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InformProviderMessage", WrapperNamespace="http://ochp.eu/1.4", IsWrapped=true)]
    public class InformProviderCPOResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=0)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=1)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectMessage message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=2)]
        public string evseId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=3)]
        public string contractId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=4)]
        public string directId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=5)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType ttl;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=6)]
        public float maxPower;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=7)]
        public float maxCurrent;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=8)]
        public bool onePhase;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=9)]
        public float maxEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=10)]
        public float minEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=11)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType departure;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=12)]
        public float currentPower;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=13)]
        public float chargedEnergy;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=14)]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.MeterReading meterReading;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=15)]
        [System.Xml.Serialization.XmlElementAttribute("chargingPeriods")]
        public com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CdrPeriodType[] chargingPeriods;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=16)]
        public float currentCost;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ochp.eu/1.4", Order=17)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string currency;
        
        public InformProviderCPOResponse() {
        }
        
        public InformProviderCPOResponse(com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectResult result, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DirectMessage message, string evseId, string contractId, string directId, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType ttl, float maxPower, float maxCurrent, bool onePhase, float maxEnergy, float minEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.DateTimeType departure, float currentPower, float chargedEnergy, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.MeterReading meterReading, com.selvenex.services.mppa.businessLayer.Models.OCHPDirect.CdrPeriodType[] chargingPeriods, float currentCost, string currency) {
            this.result = result;
            this.message = message;
            this.evseId = evseId;
            this.contractId = contractId;
            this.directId = directId;
            this.ttl = ttl;
            this.maxPower = maxPower;
            this.maxCurrent = maxCurrent;
            this.onePhase = onePhase;
            this.maxEnergy = maxEnergy;
            this.minEnergy = minEnergy;
            this.departure = departure;
            this.currentPower = currentPower;
            this.chargedEnergy = chargedEnergy;
            this.meterReading = meterReading;
            this.chargingPeriods = chargingPeriods;
            this.currentCost = currentCost;
            this.currency = currency;
        }
    }
}
