/*
 * Pairs a station GUID, held as a string, with a card acceptor ID.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class IndoorStationModel
    {
        public string StationGuid { get; set; }
        public string CardAcceptorID { get; set; }
    }
}
