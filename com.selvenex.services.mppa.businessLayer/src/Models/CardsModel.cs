/*
 * Groups cards into two lists, fleet cards and online card aliases; each list is null until it is
 * set.
 */
using System.Collections.Generic;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CardsModel
    {
        public List<CardModel> fleetCards { get; set; }

        public List<CardAliasModel> onlineCards { get; set; }
    }
}
