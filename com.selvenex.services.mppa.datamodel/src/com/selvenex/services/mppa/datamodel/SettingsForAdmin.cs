/*
 * A row of settings holding usernames and passwords for Car eWallet, SmartLab and TWINT, logos for
 * Hubject and SmartLab, and a token. The tests set the Car eWallet pair through
 * api/SettingsForAdmin/UpdateCarEWallet and then use it as Basic credentials.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class SettingsForAdmin
    {
        public Guid Guid { get; set; }
        public string CarEWalletPassword { get; set; }
        public string CarEWalletUsername { get; set; }
        public string HubjectLogo { get; set; }
        public string SmartLabPassword { get; set; }
        public string SmartLabUserName { get; set; }
        public string SmartlabLogo { get; set; }
        public string TWINTPassword { get; set; }
        public string TWINTUsername { get; set; }
        public string Token { get; set; }
    }
}
