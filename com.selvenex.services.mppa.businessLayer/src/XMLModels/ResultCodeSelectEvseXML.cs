/*
 * The resultCode element wraps a child that is also named resultCode, and that child's text is the
 * code itself.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "resultCode", Namespace = "http://ochp.eu/1.3")]
    public class ResultCodeSelectEvseXML
    {
        [XmlElement(ElementName = "resultCode", Namespace = "http://ochp.eu/1.3")]
        public string ResultCodeField { get; set; }
    }
}
