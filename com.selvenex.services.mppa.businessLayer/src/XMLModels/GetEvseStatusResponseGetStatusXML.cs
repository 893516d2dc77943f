/*
 * Gathers every repeated evse element under GetEvseStatusResponse into a list; XmlElement on a
 * List reads the items directly, without a wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.XMLModels
{
    [XmlRoot(ElementName = "GetEvseStatusResponse", Namespace = "http://ochp.eu/1.3")]
    public class GetEvseStatusResponseGetStatusXML
    {
        [XmlElement(ElementName = "evse", Namespace = "http://ochp.eu/1.3")]
        public List<EvseGetStatusXML> Evse { get; set; }
    }
}
