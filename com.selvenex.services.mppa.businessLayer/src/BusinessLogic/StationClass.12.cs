namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{

    public partial class StationClass
    {
    }
}
