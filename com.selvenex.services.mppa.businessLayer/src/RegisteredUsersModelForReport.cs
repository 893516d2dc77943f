/*
 * Pairs a DateObject with an integer count, one row of a registered-users report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RegisteredUsersModelForReport
    {
        public DateObject Date { get; set; }
        public int Count { get; set; }
    }
}
