using System.Collections.Generic;

/// <summary>
/// A station as the Car eWallet service lists it: SiteID is the card acceptor ID and MandatorID
/// the mandator's name.
/// </summary>
public class StationModelForCarEWallet
{
    public string SiteID { get; set; }
    public string MandatorID { get; set; }
    public string StationName { get; set; }
    public string Street1 { get; set; }
    public string Street2 { get; set; }
    public string Town { get; set; }
    public string Country { get; set; }
    public string PostCode { get; set; }
    public string Phone { get; set; }
    public string Fax { get; set; }
    public string Email { get; set; }
    public decimal? GPSLat { get; set; }
    public decimal? GPSLong { get; set; }

    public List<TerminalModelForCarEWallet> Terminals { get; set; }
}
