/*
 * Each casing is its own value, so Success (0) and success (3) differ.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum StatusEnum
    {
        Success, Failure, Inactive, success, failure
    }
}
