/*
 * Identifies a logout by device IMEI and a website flag, which stays false unless set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserLogoutModel
    {
        public string DeviceIMEI { get; set; }
        public bool ComesFromWebsite { get; set; }
    }
}
