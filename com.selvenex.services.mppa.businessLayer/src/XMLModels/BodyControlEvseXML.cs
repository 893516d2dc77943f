/*
 * Maps the SOAP envelope Body for XmlSerializer, exposing the ControlEvseResponse element in the
 * OCHP 1.3 namespace as a typed object.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class BodyControlEvseXML
    {
        [XmlElement(ElementName = "ControlEvseResponse", Namespace = "http://ochp.eu/1.3")]
        public ControlEvseResponseControlEvseXML ControlEvseResponse { get; set; }
    }
}
