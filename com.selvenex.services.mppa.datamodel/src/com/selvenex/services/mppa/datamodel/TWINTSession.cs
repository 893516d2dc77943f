/*
 * Joins a token and pairing id with two TWINT sessions, a web shop one and a receipt one. Each
 * session has its own id and its own required creation and expiry time.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class TWINTSession
    {
        public DateTime CreationReceiptTime { get; set; }
        public DateTime CreationWebShopTime { get; set; }
        public DateTime ExpirationReceiptTime { get; set; }
        public DateTime ExpirationWebShopTime { get; set; }
        public Guid Guid { get; set; }
        public string PairingID { get; set; }
        public string ReceiptSessionID { get; set; }
        public string Token { get; set; }
        public string WebShopSessionID { get; set; }
    }
}
