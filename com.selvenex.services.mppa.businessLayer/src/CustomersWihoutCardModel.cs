/*
 * Describes a user as a flat row: the login and names, the owning mandator by guid and by name,
 * and an active flag. It holds no card fields itself.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CustomersWihoutCardModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid MandatorGuid { get; set; }
        public string MandatorName { get; set; }
        public bool IsActive { get; set; }
    }
}
