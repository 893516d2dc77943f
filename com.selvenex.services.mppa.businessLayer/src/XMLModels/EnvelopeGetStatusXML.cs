using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    /// <summary>
    /// The document root of a GetEvseStatus reply.
    /// </summary>
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class EnvelopeGetStatusXML
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public BodyGetStatusXML Body { get; set; }
    }
}
