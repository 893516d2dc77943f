using System.Collections.Generic;

/// <summary>
/// A pump of a Car eWallet terminal with its products.
/// </summary>
public class PumpModelForCarEWallet
{
    public string PumpIdentifier { get; set; }
    public int PumpNumber { get; set; }

    public List<ProductModelForCarEWallet> Products { get; set; }
}
