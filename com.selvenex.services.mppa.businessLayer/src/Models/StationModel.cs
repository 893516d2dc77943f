/*
 * Holds a host connection test request, a currency value-and-code pair, and the results of a
 * transaction filter: the permission flags, a list of third-party names and the cross-acceptance
 * mandators.
 */
using System;
using System.Collections.Generic;
using System.Web;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ConnectionTestModel
    {
        public Guid HostGuid { get; set; }
        public string Track { get; set; }
        /// <summary>
        /// Amount is kept as text and is not parsed here.
        /// </summary>
        public string Amount { get; set; }
    }

    public class CurrencyModel
    {
        public string Value { get; set; }
        public string Code { get; set; }
    }

    public class FilterTransactionModel
    {
        /// <summary>
        /// Each flag defaults to false when it is not set.
        /// </summary>
        public bool Success { get; set; }
        public bool PSPPermission { get; set; }
        public bool CarEWalletPermission { get; set; }
        public bool RydPermission { get; set; }
        public bool WEATPermission { get; set; }
        public bool CrossAcceptancePermission { get; set; }
        public List<string> ThirdPartyList { get; set; }
        public List<CAMandatorList> CAMandators { get; set; }

    }

    public class CAMandatorList
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }

}
