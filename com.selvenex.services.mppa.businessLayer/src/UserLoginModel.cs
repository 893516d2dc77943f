/*
 * Carries login credentials plus a device IMEI and flags for website origin, PSP and a retry
 * attempt; any flag left out of the request stays false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserLoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string DeviceIMEI { get; set; }
        public bool ComesFromWebsite { get; set; }
        public bool IsPSP { get; set; }
        public bool TryAgainLogin { get; set; }
    }
}
