/*
 * Holds one record keyed by Guid, with token, status, time span, location and connector details in
 * flat fields and no validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class OCHPCdrInfoModel
    {
        [Key]
        public Guid Guid { get; set; }
        public string CdrId { get; set; }
        public string EvseId { get; set; }
        public string Instance { get; set; }
        public string TokenType { get; set; }
        /// <summary>
        /// TokenSubType is a bool, unlike the string TokenType beside it.
        /// </summary>
        public bool TokenSubType { get; set; }
        public string Representation { get; set; }
        public string ContractId { get; set; }
        public string LiveAuthId { get; set; }
        public string CdrStatusType { get; set; }
        /// <summary>
        /// Start and end are plain DateTime values, while Duration is a separate string that
        /// nothing here derives from them.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Duration { get; set; }
        public string HouseNumber { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string ChargePointType { get; set; }
        public string ConnectorStandard { get; set; }
        public string ConnectorFormat { get; set; }
        /// <summary>
        /// MaxSocketPower is the only numeric field in the record.
        /// </summary>
        public double MaxSocketPower { get; set; }
        public string ProductType { get; set; }
        public string MeterId { get; set; }
    }
}
