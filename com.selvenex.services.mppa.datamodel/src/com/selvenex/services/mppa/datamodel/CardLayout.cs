/*
 * Describes a card layout keyed by Guid. It must point to a card type, while cards and layout
 * settings refer back to it through their own optional layout keys.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardLayout
    {
        /// <summary>
        /// Collections start empty so settings and cards can be added to a new layout without a
        /// null check.
        /// </summary>
        public CardLayout()
        {
            this.CardLayoutSettings = new HashSet<CardLayoutSetting>();
            this.Cards = new HashSet<Card>();
        }

        public string CardCustomer { get; set; }
        public string CardIssuer { get; set; }
        public string CardNumber { get; set; }
        public Guid CardTypesGuid { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencyValue { get; set; }
        public string Description { get; set; }
        public string GroupCode { get; set; }
        public Guid Guid { get; set; }
        public Guid? HostGuid { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Nullable, so a layout may carry no preauthorization amount at all rather than zero.
        /// </summary>
        public decimal? PreAuthAmount { get; set; }

        public virtual ICollection<CardLayoutSetting> CardLayoutSettings { get; set; }
        public virtual CardType CardType { get; set; }
        public virtual ICollection<Card> Cards { get; set; }
    }
}
