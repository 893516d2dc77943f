/*
 * Maps the SelectEvseResponse element: a result with a code and a description, a direct id as
 * text, and a ttl wrapper, all in the OCHP 1.3 namespace. Two further strings take the element's
 * namespace attributes.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "SelectEvseResponse", Namespace = "http://ochp.eu/1.3")]
    public class SelectEvseResponseSelectEvseXML
    {
        [XmlElement(ElementName = "result", Namespace = "http://ochp.eu/1.3")]
        public ResultSelectEvseXML Result { get; set; }
        [XmlElement(ElementName = "directId", Namespace = "http://ochp.eu/1.3")]
        public string DirectId { get; set; }
        [XmlElement(ElementName = "ttl", Namespace = "http://ochp.eu/1.3")]
        public TtlSelectEvseXML Ttl { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
        [XmlAttribute(AttributeName = "ns2", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Ns2 { get; set; }
    }
}
