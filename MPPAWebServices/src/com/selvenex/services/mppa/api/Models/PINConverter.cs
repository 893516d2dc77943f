namespace com.selvenex.services.mppa.api.Models
{
    /// <summary>
    /// Held by FillingController; it has no members because no caller uses any.
    /// </summary>
    public class PINConverter
    {
    }
}
