/*
 * Export request that holds an export type string, a mandator guid, a target email and a city,
 * with no validation attributes.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ExportTransactionModel
    {
        public string ExportType { get; set; }
        public Guid MandatorGuid { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
    }
}
