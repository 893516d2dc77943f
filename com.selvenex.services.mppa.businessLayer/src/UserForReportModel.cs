/*
 * One report row: a user type with its integer count and a decimal percentage, with lower-case
 * property names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserForReportModel
    {
        public string UserType { get; set; }
        public int count { get; set; }
        public decimal percentage { get; set; }
    }
}
