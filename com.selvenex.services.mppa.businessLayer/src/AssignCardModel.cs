/*
 * Pairs a user, given as a string, with the Guids of the cards selected for that user, without any
 * validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class AssignCardModel
    {
        public string UserGuid { get; set; }
        public List<Guid> SelectedCards { get; set; }
    }
}
