/*
 * Turns a query of pump records into a list of short models carrying each pump's guid, number,
 * state and mode, logging start and query timestamps along the way. The caller supplies the
 * already filtered query, and the method only enumerates it and copies fields.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class VeltatroPumpClass
    {
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="_context"></param>
        public VeltatroPumpClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// This method gets the Veltatro Pumps
        /// </summary>
        public System.Collections.Generic.List<VeltatroPumpShortModel> GetVeltatroPumps(System.Linq.IQueryable<VeltatroPump> filteredVeltatroPumps)
        {
            Log.WebAPI.Info("-----------------------------------------------");
            Log.WebAPI.Info("VeltatroPump/GetVeltatroPumps");
            Log.WebAPI.Info("TimeAtBeginning:" + System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff"));
            // The logged-in user is read through a fresh MPPAEntities context, separate from the
            // one given to the constructor.
            var user = new UserClass(new MPPAEntities());
            var currentUser = user.GetUserLoggedIn();
            Log.WebAPI.Info("VeltatroPump/GetVeltatroPumps");
            Log.WebAPI.Info("TimeAfterQuery:" + System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff"));
            var veltatroPumps = new System.Collections.Generic.List<VeltatroPumpShortModel>();

            // A null query gives an empty list rather than an exception.
            if (filteredVeltatroPumps != null)
            {
                // Enumerating the IQueryable here runs the query against the database.
                foreach (var pump in filteredVeltatroPumps)
                {
                    VeltatroPumpShortModel pi = new VeltatroPumpShortModel();
                    pi.Guid = pump.Guid;
                    // PumpNo is nullable, so a row without a number makes Value throw and aborts
                    // the whole list.
                    pi.PumpNo = pump.PumpNo.Value;
                    pi.State = pump.State;
                    pi.Mode = pump.Mode;
                    veltatroPumps.Add(pi);
                }

                return veltatroPumps;
            }
            else
                return new System.Collections.Generic.List<VeltatroPumpShortModel>();
        }
    }
}
