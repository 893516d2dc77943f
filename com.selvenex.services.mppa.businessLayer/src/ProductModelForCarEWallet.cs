/// <summary>
/// A product sold at a Car eWallet pump, with its unit price.
/// </summary>
public class ProductModelForCarEWallet
{
    public string ProductCode { get; set; }
    public decimal? UnitPrice { get; set; }
    public string UnitMeasure { get; set; }
    public int? AdditionalProductCode { get; set; }
    public string AdditionalProductInfo { get; set; }
}
