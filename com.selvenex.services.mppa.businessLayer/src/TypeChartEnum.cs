/*
 * Chart choices for stations (0), customers (1) and products (2).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum TypeChartEnum
    {
        StationsChart,
        CustomersChart,
        ProductsChart
    }
}
