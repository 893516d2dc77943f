/*
 * A price Value for one article, identified by code and number, with a type, description, Number,
 * user and activation time. ValidityDatePrice rows point to it through UniquePriceGuid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class UniquePrice
    {
        public DateTime ActivationDateTime { get; set; }
        public string ArticleCode { get; set; }
        public string ArticleNumber { get; set; }
        public string Description { get; set; }
        public Guid Guid { get; set; }
        public int Number { get; set; }
        public string Type { get; set; }
        public string UserId { get; set; }
        public decimal Value { get; set; }
    }
}
