/*
 * Wraps one Guid as ModelGuid. Lists of it carry the card and user keys in LinkUsersToCardsModel.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class GuidModel
    {
        public Guid ModelGuid { get; set; }
    }
}
