/*
 * Transaction key wrapper whose Guid is marked [Key]. IncompleteReceiptsStartDateModel carries a
 * sequence of these.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionGuidModel
    {
        [Key]
        public Guid Guid { get; set; }
    }
}
