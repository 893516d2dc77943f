/*
 * Groups a status, a token, credential pairs for three services and two logo values. None carry
 * validation attributes, so any value, including null, is accepted.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class SettingsForAdminModel
    {
        public string Status { get; set; }

        public string Token { get; set; }

        public string CarEWalletUsername { get; set; }
        public string CarEWalletPassword { get; set; }
        public string SmartLabUserName { get; set; }
        public string SmartLabPassword { get; set; }

        public string TWINTUsername { get; set; }
        public string TWINTPassword { get; set; }

        public string SmartlabLogo { get; set; }
        public string HubjectLogo { get; set; }
    }


}
