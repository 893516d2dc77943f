using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    /// <summary>
    /// UserModel
    /// </summary>
    public class UserModelForTransaction
    {
        //Username 
        public string userName { get; set; }
    }
}
