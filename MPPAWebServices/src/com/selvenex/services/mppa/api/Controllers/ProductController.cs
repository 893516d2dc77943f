/*
 * Exposes three POST endpoints under api/controllers/product. Each one builds fresh ProductClass
 * and UserClass objects over new MPPAEntities contexts, resolves the logged-in user, passes it to
 * Utils.CheckSessionValidity, and then applies an authorization gate before delegating to
 * ProductClass. The two report-style actions require the "Reports/View" permission, while the
 * codes action requires the user to be a global admin. A failed gate writes a separator and two
 * context lines to Log.WebAPI and throws a 403 HttpResponseException, so ProductClass is never
 * reached.
 */
using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.api.Controllers
{
    [RoutePrefix("api/controllers/product")]
    public class ProductController : ApiController
    {
        /// <summary>
        /// Reassigned at the start of every action; Web API creates one controller per request, so
        /// these fields never carry data from one request to another.
        /// </summary>
        private ProductClass _product;
        private UserClass _users;


        [CookieAuthorize]
        [HttpPost]
        [Route("GetProductDetails")]
        public List<ProductForReportModel> GetProductDetails(GuidModel guidModel)
        {
            //Initialize delele class
            _product = new ProductClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            // The session check runs before the permission lookup, so user.Id is read only after
            // CheckSessionValidity has returned without throwing.
            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            // Only a missing "Reports/View" entry blocks the call, and the posted guid is not
            // looked at until this gate has passed.
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Product/GetProductDetails");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _product.GetProductDetails(guidModel.ModelGuid);
            return result;
        }


        /// <summary>
        /// Uses the same gate as GetProductDetails and makes the same
        /// ProductClass.GetProductDetails call on ModelGuid, so both routes return the same data
        /// for a given guid.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        [Route("GetPricesProducts")]
        public List<ProductForReportModel> GetPricesProducts(GuidModel guidModel)
        {
            //Initialize delele class
            _product = new ProductClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Product/GetPricesProducts");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _product.GetProductDetails(guidModel.ModelGuid);
            return result;
        }


        /// <summary>
        /// Returns IHttpActionResult, so the list is wrapped by Ok as a 200 response. The gate here
        /// is IsGlobalAdmin alone, so a user who holds "Reports/View" but is not a global admin
        /// still gets a 403.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        [Route("ProductCodes")]
        public IHttpActionResult GetProductCodes([FromBody] GuidModel guidModel)
        {
            //Initialize delele class
            _product = new ProductClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            if (!user.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Product/GetProductDetails");
                Log.WebAPI.Error("The user with username: " + user.UserName + " is not a global admin!");
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _product.GetProductCodes(guidModel.ModelGuid);
            return Ok(result);
        }
    }
}
