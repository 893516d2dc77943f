/*
 * Holds an alias id with an expiry month and year as plain ints, with no range check.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UpdateAliasModel
    {
        public string AliasId { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
    }
}
