/*
 * Carries a card's Guid together with its PAN string; plain data with no logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardListModel
    {
        public Guid CardGuid { get; set; }
        public string PAN { get; set; }
    }
}
