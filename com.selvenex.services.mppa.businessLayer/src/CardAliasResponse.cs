/*
 * Holds an alias operation result; Success is a string, not a bool.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardAliasResponse
    {
        public string Success { get; set; }
        public string Message { get; set; }
    }
}
