/*
 * Unit-price adjustments: discounts by absolute, percentage or relative value, and surcharges by
 * relative value or percentage.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum SpecialPriceTypeEnum
    {
        AbsoluteUnitPriceDiscount, PercentageUnitPriceDiscount, RelativeValueUnitPriceDiscount, RelativeValueUnitPriceSurcharge, PercentageUnitPriceSurcharge
    }
}
