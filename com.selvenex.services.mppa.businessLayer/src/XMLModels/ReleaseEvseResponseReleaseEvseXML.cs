using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    /// <summary>
    /// Same children as SelectEvseResponse, so the SelectEvse result and ttl types are reused.
    /// </summary>
    [XmlRoot(ElementName = "ReleaseEvseResponse", Namespace = "http://ochp.eu/1.3")]
    public class ReleaseEvseResponseReleaseEvseXML
    {
        [XmlElement(ElementName = "result", Namespace = "http://ochp.eu/1.3")]
        public ResultSelectEvseXML Result { get; set; }
        [XmlElement(ElementName = "directId", Namespace = "http://ochp.eu/1.3")]
        public string DirectId { get; set; }
        [XmlElement(ElementName = "ttl", Namespace = "http://ochp.eu/1.3")]
        public TtlSelectEvseXML Ttl { get; set; }
    }
}
