[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
public enum TransferType
{
    ATG,
    IDMasterdata,
    Transactions,
    WISHPIN,
    PricesTaxes,
    IDConfig,
    TotalizerCounters,
    PricesActivations,
    Cards,
    Stations,
    Products,
    TankDeliveries,
    OrderNumber
}
