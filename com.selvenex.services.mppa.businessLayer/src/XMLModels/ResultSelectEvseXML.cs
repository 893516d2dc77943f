/*
 * The result element holds a nested resultCode object and a plain description string, both read
 * from the OCHP 1.3 namespace.
 */
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "result", Namespace = "http://ochp.eu/1.3")]
    public class ResultSelectEvseXML
    {
        [XmlElement(ElementName = "resultCode", Namespace = "http://ochp.eu/1.3")]
        public ResultCodeSelectEvseXML ResultCode { get; set; }
        [XmlElement(ElementName = "resultDescription", Namespace = "http://ochp.eu/1.3")]
        public string ResultDescription { get; set; }
    }
}
