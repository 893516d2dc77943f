/*
 * Holds a third party's API URL, Guid, mobile application ID, username and password as plain
 * settable properties with no checks.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ThirdParty
    {
        public string APIUrl { get; set; }
        public Guid Guid { get; set; }
        public string MobileApplicationId { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
    }
}
