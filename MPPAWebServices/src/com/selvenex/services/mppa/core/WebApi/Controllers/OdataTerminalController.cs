/*
 * Gives the Terminals OData route prefix to a controller that declares no actions.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("Terminals")]
    public class OdataTerminalController : ODataController
    {
    }
}
