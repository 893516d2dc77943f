/*
 * Shapes chart data. CountTransactionsModel holds series and DateObject categories, and
 * CountTransactionModelForChart tags it with a chart type string. Each series names a station,
 * customer and product with a list of counts.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CountTransactionsModel
    {
        public List<SerieObject> Series { get; set; }
        public List<DateObject> Categories { get; set; }
    }

    public class CountTransactionModelForChart
    {
        public String TypeChart { get; set; }
        public CountTransactionsModel CountTransactionModel { get; set; }
    }

    public class SerieObject
    {
        public String StationName { get; set; }
        public String CustomerName { get; set; }
        public String ProductName { get; set; }
        public List<int> CountTransaction { get; set; }
    }
}
