using System.Web.OData;
using System.Web.OData.Routing;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("Terminals")]
    public class OdataTerminalController : ODataController
    {
    }
}
