/*
 * Reads and maintains hosts with their products and the links between each product and a mandator,
 * through a unit of work built on the constructor's context. A host owns its products through
 * HostGuid, and each product owns its links through ProductHostGuid. Reads walk from host to
 * products to links, and adds create rows with their parent Guids already set. Deletes remove
 * links, then products, then the host. An edit replaces a host's whole product tree with new rows.
 * Write methods return a ResponseObject whose Message is a key such as
 * hosts.EditedHostSuccessfully, and they log failures through logger.Log.WebAPI.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class HostClass
    {

        /// <summary>
        /// Shared by every method of the instance, and each write method calls Save on it once,
        /// after all of its Add and Delete calls.
        /// </summary>
        UnitOfWork _unitOfWork;

        public HostClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Get a host
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public HostModel GetHost(Guid key)
        {
            // An unknown key gives null. Otherwise the host's fields are copied into a HostModel
            // and the product tree is filled in below.
            Host host = _unitOfWork.HostRepository.GetAll().Where(h => h.Guid == key).FirstOrDefault();
            if (host == null)
                return null;

            HostModel _host = new HostModel();

            _host.Guid = host.Guid;
            _host.Name = host.Name;
            _host.IP = host.IP;
            _host.Port = host.Port;
            _host.TerminalID = host.TerminalID;
            _host.MerchantID = host.MerchantID;
            _host.ConnectionTimeOut = host.ConnectionTimeOut;
            _host.ConnectionAttempts = host.ConnectionAttempts;
            _host.RequestResponseTimeOut = host.RequestResponseTimeOut;
            _host.RequestAttempts = host.RequestAttempts;
            _host.CertificateThumbprint = host.CertificateThumbprint;

            List<ProductHostModel> productsHost = new List<ProductHostModel>();
            // Products are found by HostGuid, and for each product its links are loaded in turn. A
            // host with 2 products of 3 links each therefore leads to 2 link lookups and 6
            // mandator lookups.
            IQueryable<ProductsHost> DBproducts = _unitOfWork.ProductsHostRepository.GetAll().Where(p => p.HostGuid == host.Guid);

            foreach (ProductsHost product in DBproducts)
            {
                ProductHostModel _product = new ProductHostModel();

                _product.Guid = product.Guid;
                _product.Description = product.Description;
                _product.HostCode = product.HostCode;

                List<MandatorPtoductModel> mandatorsProduct = new List<MandatorPtoductModel>();
                IQueryable<MandatorProductLink> DBmandatorProduct = _unitOfWork.MandatorProductRepository.GetAll().Where(mp => mp.ProductHostGuid == product.Guid);

                foreach (MandatorProductLink mandProd in DBmandatorProduct)
                {
                    MandatorPtoductModel _mandProd = new MandatorPtoductModel();

                    _mandProd.Guid = mandProd.Guid;
                    _mandProd.ProductHostGuid = mandProd.ProductHostGuid;
                    _mandProd.MandatorGuid = mandProd.MandatorGuid;
                    // The mandator is looked up for each link only to copy its Name into the
                    // model, and the other fields come from the link row.
                    Mandator DBmandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandProd.MandatorGuid).FirstOrDefault();
                    _mandProd.MandatorName = DBmandator.Name;
                    _mandProd.MandatorCode = mandProd.MandatorCode;

                    mandatorsProduct.Add(_mandProd);
                }

                _product.MandatorsProduct = mandatorsProduct;

                productsHost.Add(_product);
            }

            _host.HostProducts = productsHost;

            return _host;
        }

        /// <summary>
        /// Gets all Hosts
        /// </summary>
        /// <returns></returns>
        public List<HostModel> GetAllHosts(IQueryable<Host> filteredHosts)
        {
            List<HostModel> dbHosts = new List<HostModel>();

            // The caller chooses the hosts through the query it passes in, and that query is
            // enumerated here.
            foreach (Host host in filteredHosts)
            {
                // Only identity, address and timeout fields are copied. Attempt counts, the
                // certificate thumbprint and the products stay unset, so GetHost is the call that
                // returns those.
                HostModel hostItem = new HostModel();
                hostItem.Guid = host.Guid;
                hostItem.Name = host.Name;
                hostItem.IP = host.IP;
                hostItem.Port = host.Port;
                hostItem.TerminalID = host.TerminalID;
                hostItem.MerchantID = host.MerchantID;
                hostItem.ConnectionTimeOut = host.ConnectionTimeOut;
                hostItem.RequestResponseTimeOut = host.RequestResponseTimeOut;

                dbHosts.Add(hostItem);
            }

            return dbHosts;
        }

        /// <summary>
        /// Adds a new host
        /// </summary>
        /// <param name="newHost"></param>
        /// <returns></returns>
        public ResponseObject AddHost(HostModel newHost)
        {
            Host host = new Host();

            // The new key is generated here, and its string form becomes the success Message so
            // the caller can find the host it created.
            host.Guid = Guid.NewGuid();
            host.Name = newHost.Name;
            host.IP = newHost.IP;
            host.Port = newHost.Port;
            host.TerminalID = newHost.TerminalID;
            host.MerchantID = newHost.MerchantID;
            host.ConnectionTimeOut = newHost.ConnectionTimeOut;
            host.ConnectionAttempts = newHost.ConnectionAttempts;
            host.RequestResponseTimeOut = newHost.RequestResponseTimeOut;
            host.RequestAttempts = newHost.RequestAttempts;
            host.CertificateThumbprint = newHost.CertificateThumbprint;
            //The default batch number is 1 for all hosts being created
            host.BatchNumber = 1;            

            // Every product and link gets its Guid before Save, so each product's HostGuid and
            // each link's ProductHostGuid already point at their parents when the rows are stored.
            if (newHost.HostProducts != null && newHost.HostProducts.Count() > 0)
            {
                foreach (ProductHostModel product in newHost.HostProducts)
                {
                    ProductsHost productsHost = new ProductsHost();
                    productsHost.Guid = Guid.NewGuid();
                    productsHost.Description = product.Description;
                    productsHost.HostCode = product.HostCode;
                    productsHost.HostGuid = host.Guid;

                    if (product.MandatorsProduct != null && product.MandatorsProduct.Count() > 0)
                    {
                        foreach (MandatorPtoductModel mandatorProduct in product.MandatorsProduct)
                        {
                            MandatorProductLink MPL = new MandatorProductLink();
                            MPL.Guid = Guid.NewGuid();
                            MPL.ProductHostGuid = productsHost.Guid;
                            MPL.MandatorGuid = mandatorProduct.MandatorGuid;
                            MPL.MandatorCode = mandatorProduct.MandatorCode;

                            // Links are handed to the repository before their product and the
                            // host, and all of them are stored by the single Save below.
                            _unitOfWork.MandatorProductRepository.Add(MPL);
                        }
                    }

                    _unitOfWork.ProductsHostRepository.Add(productsHost);
                }
            }

            _unitOfWork.HostRepository.Add(host);

            try
            {
                // Only a DbUpdateException is caught, so any other exception from Save reaches the
                // caller.
                _unitOfWork.Save();

                ResponseObject _response = new ResponseObject()
                {
                    Success = true,
                    Message = host.Guid.ToString(),
                    Exception = string.Empty
                };

                return _response;
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // The error result carries the inner exception's text, and the same details are
                // written to the log under the Host/AddHost heading.
                ResponseObject _response = new ResponseObject()
                {
                    Success = false,
                    Message = "hosts.ErrorAddHost",
                    Exception = ex.InnerException.ToString()
                };

                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Host/AddHost");
                logger.Log.WebAPI.Error(_response.Message);
                logger.Log.WebAPI.Error("Message:" + ex.Message);
                logger.Log.WebAPI.Error("Inner Exception:" + ex.InnerException.ToString());

                return _response;
            }
        }

        /// <summary>
        /// Delete a host in the database
        /// </summary>
        /// <param name="hostGuid"></param>
        /// <returns></returns>
        public ResponseObject DeleteHost(Guid hostGuid)
        {
            ResponseObject _response = new ResponseObject();
            // A missing host returns ErrorDeleteHost at once, without logging.
            Host host = _unitOfWork.HostRepository.Find(hostGuid);
            if (host == null)
            {
                _response.Success = false;
                _response.Message = "hosts.ErrorDeleteHost";
                return _response;
            }
            // A host that any card layout references is not deleted, and the else branch answers
            // with the CardLayoutAssigned key instead.
            IQueryable<CardLayout> DBcardLayout = _unitOfWork.CardLayoutRepository.GetAll().Where(cL => cL.HostGuid == hostGuid);

            if (DBcardLayout == null || DBcardLayout.Count() == 0)
            {
                IQueryable<ProductsHost> products = _unitOfWork.ProductsHostRepository.GetAll().Where(p => p.HostGuid == host.Guid);

                try
                {
                    if (products != null && products.Count() > 0)
                    {
                        // Links are deleted before the product they belong to and products before
                        // the host, following the ownership chain, and one Save at the end stores
                        // every delete.
                        foreach (ProductsHost product in products)
                        {
                            IQueryable<MandatorProductLink> mandatorsProducts = _unitOfWork.MandatorProductRepository.GetAll().Where(mp => mp.ProductHostGuid == product.Guid);

                            if (mandatorsProducts != null && products.Count() > 0)
                            {
                                foreach (MandatorProductLink mandProduct in mandatorsProducts)
                                {
                                    _unitOfWork.MandatorProductRepository.Delete(mandProduct);
                                }
                            }

                            _unitOfWork.ProductsHostRepository.Delete(product);
                        }
                    }

                    _unitOfWork.HostRepository.Delete(host);
                    _unitOfWork.Save();
                    _response.Success = true;
                    _response.Message = "hosts.DeletedHostSuccessfully";
                }
                catch (Exception ex)
                {
                    // Any exception while deleting or saving gives ErrorDeleteHost and is logged,
                    // so the caller receives a result rather than the exception.
                    _response.Success = false;
                    _response.Message = "hosts.ErrorDeleteHost";

                    logger.Log.WebAPI.Error("-----------------------------------------------");
                    logger.Log.WebAPI.Error("Host/DeleteHost");
                    logger.Log.WebAPI.Error("There is an error at deleting this host.");
                    logger.Log.WebAPI.Error("Message:" + ex.Message);
                    logger.Log.WebAPI.Error("Inner Exception:" + ex.InnerException);
                }
            }
            else
            {
                _response.Success = false;
                _response.Message = "hosts.CardLayoutAssigned";

                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Host/DeleteHost");
                logger.Log.WebAPI.Error("The host can't be added because it is assigned to a card layout.");
            }

            return _response;
        }

        /// <summary>
        /// Edit a Host
        /// </summary>
        /// <param name="key"></param>
        /// <param name="host"></param>
        /// <returns></returns>
        public ResponseObject EditHost(Guid key, HostModel host)
        {
            ResponseObject _response = new ResponseObject();
            Host DBhost = _unitOfWork.HostRepository.GetAll().Where(h => h.Guid == key).FirstOrDefault();
            // An unknown key returns ErrorEditHost without changing anything.
            if (DBhost == null)
            {
                _response.Success = false;
                _response.Message = "hosts.ErrorEditHost";
                return _response;
            }

            // The Guid and BatchNumber are left as stored, and only the connection settings below
            // come from the model.
            DBhost.Name = host.Name;
            DBhost.IP = host.IP;
            DBhost.Port = host.Port;
            DBhost.TerminalID = host.TerminalID;
            DBhost.MerchantID = host.MerchantID;
            DBhost.ConnectionTimeOut = host.ConnectionTimeOut;
            DBhost.ConnectionAttempts = host.ConnectionAttempts;
            DBhost.RequestResponseTimeOut = host.RequestResponseTimeOut;
            DBhost.RequestAttempts = host.RequestAttempts;
            DBhost.CertificateThumbprint = host.CertificateThumbprint;

            // Existing products are deleted, not merged with the incoming ones. A host with
            // products A and B that is edited with one product C ends up with only C, under a new
            // Guid, so product Guids read earlier no longer exist after an edit.
            IQueryable<ProductsHost> products = _unitOfWork.ProductsHostRepository.GetAll().Where(p => p.HostGuid == DBhost.Guid);

            if (products != null)
            {
                foreach (ProductsHost product in products)
                {
                    //Deleting all mandators products to insert the new ones
                    IQueryable<MandatorProductLink> mandatorsProducts = _unitOfWork.MandatorProductRepository.GetAll().Where(mp => mp.ProductHostGuid == product.Guid);

                    if (mandatorsProducts != null)
                    {
                        foreach (MandatorProductLink mandProduct in mandatorsProducts)
                        {
                            _unitOfWork.MandatorProductRepository.Delete(mandProduct);
                        }
                    }

                    _unitOfWork.ProductsHostRepository.Delete(product);
                }
            }

            // Each product sent is added as a new row with a fresh Guid and links pointing at it,
            // as in AddHost. A null or empty list leaves the host with no products.
            if (host.HostProducts != null && host.HostProducts.Count() > 0)
            {
                foreach (ProductHostModel product in host.HostProducts)
                {
                    //Inserting again
                    ProductsHost productsHost = new ProductsHost();
                    productsHost.Guid = Guid.NewGuid();
                    productsHost.Description = product.Description;
                    productsHost.HostCode = product.HostCode;
                    productsHost.HostGuid = DBhost.Guid;

                    if (product.MandatorsProduct != null && product.MandatorsProduct.Count() > 0)
                    {
                        foreach (MandatorPtoductModel mandatorProduct in product.MandatorsProduct)
                        {
                            MandatorProductLink MPL = new MandatorProductLink();
                            MPL.Guid = Guid.NewGuid();
                            MPL.ProductHostGuid = productsHost.Guid;
                            MPL.MandatorGuid = mandatorProduct.MandatorGuid;
                            MPL.MandatorCode = mandatorProduct.MandatorCode;

                            _unitOfWork.MandatorProductRepository.Add(MPL);
                        }
                    }

                    _unitOfWork.ProductsHostRepository.Add(productsHost);
                }
            }

            try
            {
                // The deletes and inserts staged above are stored by this one Save. A failure is
                // logged and returns ErrorEditHost.
                _unitOfWork.Save();
                _response.Success = true;
                _response.Message = "hosts.EditedHostSuccessfully";
            }
            catch (Exception ex)
            {
                _response.Success = false;
                _response.Message = "hosts.ErrorEditHost";

                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Host/EditHost");
                logger.Log.WebAPI.Error("There is an error at editing this host.");
                logger.Log.WebAPI.Error("Message:" + ex.Message);
                logger.Log.WebAPI.Error("Inner Exception:" + ex.InnerException);
            }

            return _response;
        }

        /// <summary>
        /// Gets the host for the specified user
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public Host GetHostForUser(string userId)
        {
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == userId).FirstOrDefault();
            // The default card is the first of the user's cards marked IsDefault, and a user with
            // none gives null.
            AspNetUsers_Cards userCard = user.AspNetUsers_Cards.Where(c => c.IsDefault == true).FirstOrDefault();
            if (userCard == null)
                return null;
            // The card is found by the Guid of the user's card link, then its layout by
            // CardLayoutGuid, and finally the host by the layout's HostGuid.
            Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == userCard.Guid).FirstOrDefault();
            CardLayout cardLayout = _unitOfWork.CardLayoutRepository.GetAll().Where(l => l.Guid == card.CardLayoutGuid).FirstOrDefault();

            // A layout without a HostGuid gives null, the same result as a user with no default
            // card.
            if (cardLayout.HostGuid != null)
            {
                Host host = _unitOfWork.HostRepository.GetAll().Where(h => h.Guid == cardLayout.HostGuid).FirstOrDefault();

                return host;
            }
            else
            {
                return null;
            }
        }
    }
}
