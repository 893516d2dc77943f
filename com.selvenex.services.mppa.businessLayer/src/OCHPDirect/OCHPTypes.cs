// No [Serializable] on these types: Web API's JSON formatter would write a [Serializable] type's backing fields (<x>k__BackingField) instead of its properties.
namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class Result {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ResultCodeType resultCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string resultDescription { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class ResultCodeType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ResultCodeTypeResultCode resultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DirectResult {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DirectResultCodeType resultCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string resultDescription { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DirectResultCodeType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DirectResultCodeTypeResultCode resultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DateTimeType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string DateTime { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class CdrStatusType {
        
        [System.Xml.Serialization.XmlElementAttribute("CdrStatusType", Order=0)]
        public CdrStatusTypeCdrStatusType CdrStatusType1 { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class EmtId {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string instance { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string tokenType { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string representation { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class CDRInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CdrId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string evseId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string contractId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public CdrStatusType status { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public DateTimeType endDateTime { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string duration { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string houseNumber { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string address { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string zipCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string city { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class ConfirmCDRsRequestApproved {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cdrId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string evseId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class ConfirmCDRsRequestDeclined {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cdrId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string evseId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class RoamingAuthorisationInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public EmtId EmtId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string contractId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string printedNumber { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public DateTimeType expiryDate { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OperatorEndpoint))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProviderEndpoint))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DirectEndpoint {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string url { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DirectEndpointNamespaceUrl namespaceUrl { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string accessToken { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class ProviderEndpoint : DirectEndpoint {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class OperatorEndpoint : DirectEndpoint {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DirectOperation {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DirectOperationOperation operation { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class EvseStatusType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string evseId { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string majorStatus { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string minorStatus { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public DateTimeType ttl { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class ChargePointInfo {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class TariffInfo {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class CdrPeriodType {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class MeterReading {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4")]
    public partial class DirectMessage {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.4")]
    public enum ResultCodeTypeResultCode {
        
        ok,
        
        partly,
        
        [System.Xml.Serialization.XmlEnumAttribute("not-found")]
        notfound,
        
        [System.Xml.Serialization.XmlEnumAttribute("not-supported")]
        notsupported,
        
        [System.Xml.Serialization.XmlEnumAttribute("invalid-id")]
        invalidid,
        
        server,
        
        format,
    }
}
