/*
 * Receipt data for one transaction, keyed by Guid through the Key attribute. The start and end
 * times are nullable, so a transaction that has no end time can still be represented.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Configuration;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ReceiptFromTransactionModel
    {
        [Key]
        public Guid Guid { get; set; }
        public string UserId { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string Status { get; set; }
        public string Receipt { get; set; }
    }
}
