namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="OCHP_1.4-direct", Namespace="http://ochp.eu/1.4", ConfigurationName="OCHPDirect.OCHP_14direct")]
    public interface OCHP_14direct {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/AddServiceEndpoints", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        AddServiceEndpointsResponse AddServiceEndpoints(AddServiceEndpointsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/AddServiceEndpoints", ReplyAction="*")]
        System.Threading.Tasks.Task<AddServiceEndpointsResponse> AddServiceEndpointsAsync(AddServiceEndpointsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/GetServiceEndpoints", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        GetServiceEndpointsResponse GetServiceEndpoints(GetServiceEndpointsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/GetServiceEndpoints", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServiceEndpointsResponse> GetServiceEndpointsAsync(GetServiceEndpointsRequest request);
    }
}
