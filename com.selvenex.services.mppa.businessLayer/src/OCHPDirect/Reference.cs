namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum DirectEndpointNamespaceUrl {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://ochp.eu/1.3")]
        httpochpeu13,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum DirectResultCodeTypeResultCode {
        
        ok,
        
        partly,
        
        [System.Xml.Serialization.XmlEnumAttribute("not-found")]
        notfound,
        
        [System.Xml.Serialization.XmlEnumAttribute("not-supported")]
        notsupported,
        
        [System.Xml.Serialization.XmlEnumAttribute("invalid-id")]
        invalidid,
        
        server,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum DirectOperationOperation {
        
        start,
        
        change,
        
        end,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum DirectMessageMessage {
        
        start,
        
        change,
        
        info,
        
        end,
        
        finish,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum ConnectorStandardConnectorStandard {
        
        Chademo,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T1")]
        IEC62196T1,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T1-COMBO")]
        IEC62196T1COMBO,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T2")]
        IEC62196T2,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T2-COMBO")]
        IEC62196T2COMBO,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T3A")]
        IEC62196T3A,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-62196-T3C")]
        IEC62196T3C,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-A")]
        DOMESTICA,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-B")]
        DOMESTICB,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-C")]
        DOMESTICC,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-D")]
        DOMESTICD,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-E")]
        DOMESTICE,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-F")]
        DOMESTICF,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-G")]
        DOMESTICG,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-H")]
        DOMESTICH,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-I")]
        DOMESTICI,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-J")]
        DOMESTICJ,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-K")]
        DOMESTICK,
        
        [System.Xml.Serialization.XmlEnumAttribute("DOMESTIC-L")]
        DOMESTICL,
        
        [System.Xml.Serialization.XmlEnumAttribute("TESLA-R")]
        TESLAR,
        
        [System.Xml.Serialization.XmlEnumAttribute("TESLA-S")]
        TESLAS,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-60309-2-single-16")]
        IEC603092single16,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-60309-2-three-16")]
        IEC603092three16,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-60309-2-three-32")]
        IEC603092three32,
        
        [System.Xml.Serialization.XmlEnumAttribute("IEC-60309-2-three-64")]
        IEC603092three64,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum ConnectorFormatConnectorFormat {
        
        Socket,
        
        Cable,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum ChargePointStatusTypeChargePointStatusType {
        
        Unknown,
        
        Operative,
        
        Inoperative,
        
        Planned,
        
        Closed,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum CdrStatusTypeCdrStatusType {
        
        @new,
        
        accepted,
        
        rejected,
        
        [System.Xml.Serialization.XmlEnumAttribute("owner declined")]
        ownerdeclined,
        
        approved,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum CDRInfoChargePointType {
        
        AC,
        
        DC,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum BillingItemTypeBillingItemType {
        
        parkingtime,
        
        usagetime,
        
        energy,
        
        power,
        
        serviceFee,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum AuthMethodTypeAuthMethodType {
        
        Public,
        
        LocalKey,
        
        DirectCash,
        
        DirectCreditcard,
        
        DirectDebitcard,
        
        RfidMifareCls,
        
        RfidMifareDes,
        
        RfidCalypso,
        
        Iec15118,
        
        OchpDirectAuth,
        
        OperatorAuth,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.3")]
    public enum AdditionalGeoPointTypeType {
        
        entrance,
        
        exit,
        
        access,
        
        ui,
        
        other,
    }
}
