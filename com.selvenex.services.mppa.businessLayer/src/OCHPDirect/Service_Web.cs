namespace com.selvenex.services.mppa.businessLayer.Models.OCHPDirect {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.4")]
    public enum GetStatusRequestStatusType {
        
        evse,
        
        parking,
        
        combined,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.4")]
    public enum RestrictionTypeRestrictionType {
        
        evonly,
        
        plugged,
        
        disabled,
        
        customers,
        
        motorcycles,
        
        carsharing,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.4")]
    public enum ChargePointInfoChargePointType {
        
        AC,
        
        DC,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ochp.eu/1.4")]
    public enum ParkingStatusTypeStatus {
        
        available,
        
        [System.Xml.Serialization.XmlEnumAttribute("not-available")]
        notavailable,
        
        unknown,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ochp.eu/1.4", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        combined,
        
        evse,
        
        parking,
    }
}
