using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    /// <summary>
    /// The document root of a ControlEvse reply.
    /// </summary>
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class EnvelopeControlEvseXML
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public BodyControlEvseXML Body { get; set; }
    }
}
