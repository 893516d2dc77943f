/*
 * Holds a terminal's login state, optional log-in and log-off times, and its pumps.
 */
using System;
using System.Collections.Generic;

public class TerminalModelForCarEWallet
{
    public DateTime? LogInTimeStamp { get; set; }
    public DateTime? LogOffTimeStamp { get; set; }

    public bool IsLoggedIn { get; set; }

    public List<PumpModelForCarEWallet> Pumps { get; set; }
}
