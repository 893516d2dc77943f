/*
 * Registers a new customer with a password through a POST to RegisterCustomersWithPassword. The
 * body goes straight to UserClass.RegisterCustomerWithPassword, and its ResponseObject is
 * returned. The action carries no CookieAuthorize attribute and makes no session or permission
 * check.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;

namespace com.selvenex.services.mppa.api.Controllers
{
    [ODataRoutePrefix("RegisterCustomersWithPassword")]
    public class OdataRegisterCustomerWithPasswordController: ODataController
    {
        private UserClass _user;

        [HttpPost]
        [ODataRoute]
        public ResponseObject PostRegisterCustomerWithPassword([FromBody]RegisterCustomerPasswordModel customer)
        {
            _user = new UserClass(new MPPAEntities());
            return _user.RegisterCustomerWithPassword(customer);
        }
    }
}
