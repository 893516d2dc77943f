/*
 * Shapes for a point-of-purchase payload. PointOfPurchaseModel holds a list of DataModel entries
 * and PointOfPurchaseOneModel holds a single one; each entry has a type, an id and attributes
 * whose options carry prices and item details. POPModel is a separate nested shape with a
 * Correlation_ID, an array of attribute names and a PayLoad holding a purchase limit.
 */
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class PointOfPurchaseModel
    {
        public List<DataModel> data { get; set; }
    }

    public class PointOfPurchaseOneModel
    {
        public DataModel data { get; set; }
    }

    public class DataModel
    {
        public string type { get; set; }
        public string id { get; set; }
        public AttributesModel attributes { get; set; }
    }


    public class AttributesModel
    {
        public string title { get; set; }
        public string status { get; set; }
        public List<OptionsModel> options { get; set; }
    }

    public class OptionsModel
    {
        /// <summary>
        /// Prices, tax and currency are all strings, so any arithmetic on them needs parsing first.
        /// </summary>
        public string _id { get; set; }
        public string totalPrice { get; set; }
        public string netPrice { get; set; }
        public string tax { get; set; }
        public string taxClass { get; set; }
        public string currency { get; set; }
        public DetailsModel details { get; set; }
    }

    public class DetailsModel
    {
        /// <summary>
        /// Quantity, unitPrice and pumpNumber are strings too, so a value such as "12.5" must be
        /// parsed before use.
        /// </summary>
        public string quantity { get; set; }
        public string name { get; set; }
        public string unitPrice { get; set; }
        public string pumpNumber { get; set; }
        public string unit { get; set; }
        public string productCode { get; set; }
    }

    public class POPModel
    {
        public Data data { get; set; }

        /// <summary>
        /// Data and its inner AttributesField and PayloadField are nested types, referenced from
        /// outside as POPModel.Data, POPModel.Data.AttributesField and POPModel.Data.PayloadField.
        /// </summary>
        public class Data
        {
            public string Type { get; set; }
            public string Id { get; set; }
            public string Correlation_ID { get; set; }
            public AttributesField Attributes { get; set; }

            public class AttributesField
            {
                /// <summary>
                /// This string array shares its name with the enclosing Attributes property of type
                /// AttributesField, so the full path reads data.Attributes.Attributes.
                /// </summary>
                public string[] Attributes { get; set; }
                public PayloadField PayLoad { get; set; }

            }

            public class PayloadField
            {
                /// <summary>
                /// PurchaseLimitEuro is a non-nullable decimal, so it reads as 0 when never set.
                /// </summary>
                public decimal PurchaseLimitEuro { get; set; }
            }
        }
    }

}
