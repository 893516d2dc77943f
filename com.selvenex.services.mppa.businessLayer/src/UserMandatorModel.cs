/*
 * Wraps a single mandator Guid as a request body, with no validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserMandatorModel
    {
        public Guid MandatorGuid { get; set; }
    }
}
