/*
 * Maps the SOAP Body element. XmlSerializer fills SelectEvseResponse only when that child is in
 * the OCHP 1.3 namespace; otherwise the property stays null.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class BodySelectEvseXML
    {
        [XmlElement(ElementName = "SelectEvseResponse", Namespace = "http://ochp.eu/1.3")]
        public SelectEvseResponseSelectEvseXML SelectEvseResponse { get; set; }
    }
}
