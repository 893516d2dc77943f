namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="Provider_OCHP-direct_0.2", Namespace="http://ochp.eu/1.4", ConfigurationName="OCHPDirect.Provider_OCHPdirect_02")]
    public interface Provider_OCHPdirect_02 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/InformProviderEMP", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DirectEndpoint))]
        InformProviderEMPResponse InformProviderEMP(InformProviderEMPRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ochp.eu/direct/0.2/InformProviderEMP", ReplyAction="*")]
        System.Threading.Tasks.Task<InformProviderEMPResponse> InformProviderEMPAsync(InformProviderEMPRequest request);
    }
}
