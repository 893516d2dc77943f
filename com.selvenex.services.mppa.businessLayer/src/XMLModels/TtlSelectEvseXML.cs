/*
 * Keeps the ttl element's DateTime child as raw text; nothing here parses it.
 */
using System;
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "ttl", Namespace = "http://ochp.eu/1.3")]
    public class TtlSelectEvseXML
    {
        [XmlElement(ElementName = "DateTime", Namespace = "http://ochp.eu/1.3")]
        public string DateTime { get; set; }
    }
}
