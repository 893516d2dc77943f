/*
 * Binds one evse element of an OCHP 1.3 status response: its id, its major and minor status as raw
 * strings, and a ttl child object. Elements missing from the XML leave the matching property null.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "evse", Namespace = "http://ochp.eu/1.3")]
    public class EvseGetStatusXML
    {
        [XmlElement(ElementName = "evseId", Namespace = "http://ochp.eu/1.3")]
        public string EvseId { get; set; }
        [XmlElement(ElementName = "majorStatus", Namespace = "http://ochp.eu/1.3")]
        public string MajorStatus { get; set; }
        [XmlElement(ElementName = "minorStatus", Namespace = "http://ochp.eu/1.3")]
        public string MinorStatus { get; set; }
        [XmlElement(ElementName = "ttl", Namespace = "http://ochp.eu/1.3")]
        public TtlSelectEvseXML Ttl { get; set; }
    }
}
