/*
 * Holds a TSNumber together with an AuthToken string, without validation.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class VeltatroSessionModel
    {
        public string TSNumber { get; set; }
        public string AuthToken { get; set; }
    }
}
