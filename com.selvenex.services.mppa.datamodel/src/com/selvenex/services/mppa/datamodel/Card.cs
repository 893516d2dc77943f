/*
 * Holds one card row keyed by Guid, with optional links to a layout and a system type and a
 * required mandator. User links and transactions refer back to the card through their own
 * CardGuid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Card
    {
        /// <summary>
        /// Both inverse collections start empty, so a new card can take user links and transactions
        /// before it is saved or loaded.
        /// </summary>
        public Card()
        {
            this.AspNetUsers_Cards = new HashSet<AspNetUsers_Cards>();
            this.Transactions = new HashSet<Transaction>();
        }

        public string CardCustomerNumber { get; set; }
        public Guid? CardLayoutGuid { get; set; }
        /// <summary>
        /// Holds a CardSystemType's Guid despite the ID suffix; null leaves the card without a
        /// system type.
        /// </summary>
        public Guid? CardSystemTypesID { get; set; }
        public string ContractId { get; set; }
        public string EvcoId { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public Guid Guid { get; set; }
        public Guid? IMEIGuid { get; set; }
        public bool IsActive { get; set; }
        public Guid MandatorGuid { get; set; }
        public int Mileage { get; set; }
        public string Number { get; set; }
        public string PAN { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public bool RequestMileage { get; set; }
        public bool RequestPIN { get; set; }
        public string Track { get; set; }
        public Guid? VINGuid { get; set; }
        public string VehicleLicensePlate { get; set; }

        public virtual ICollection<AspNetUsers_Cards> AspNetUsers_Cards { get; set; }
        public virtual CardLayout CardLayout { get; set; }
        public virtual CardSystemType CardSystemType { get; set; }
        public virtual Mandator Mandator { get; set; }
        public virtual ICollection<Transaction> Transactions { get; set; }
    }
}
