/*
 * Pairs a user name with an IsMobile flag, which stays false unless set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserNameModel
    {
        public string UserName { get; set; }
        public bool IsMobile { get; set; }
    }
}
