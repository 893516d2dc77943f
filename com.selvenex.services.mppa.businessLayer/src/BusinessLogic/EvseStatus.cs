/*
 * Holds an EvseId with its MajorStatus, MinorStatus and Ttl as four settable strings, with no
 * checks on their values.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class EvseStatus
    {
        public string EvseId { get; set; }
        public string MajorStatus { get; set; }
        public string MinorStatus { get; set; }
        public string Ttl { get; set; }
    }
}
