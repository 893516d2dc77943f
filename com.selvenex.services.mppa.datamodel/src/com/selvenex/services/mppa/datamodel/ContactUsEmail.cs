/*
 * Records one submitted contact message, keyed by Guid, with the sender's name and email, the
 * SentTo value and the date.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ContactUsEmail
    {
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Message { get; set; }
        public string MobileApplicationId { get; set; }
        public string SentTo { get; set; }
        public DateTime Date { get; set; }
    }
}
