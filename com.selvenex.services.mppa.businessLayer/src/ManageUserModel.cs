/*
 * Holds a ModelId string and a HasMobileAccess flag, with no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ManageUserModel
    {
        public string ModelId { get; set; }
        public bool HasMobileAccess { get; set; }
    }
}
