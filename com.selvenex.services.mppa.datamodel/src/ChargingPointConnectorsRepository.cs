/*
 * Stages ChargePointConnector rows on a context that the caller owns and saves. Add and Delete
 * only mark entity state, and GetAll hands back the set for further filtering.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;
namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ChargingPointConnectorsRepository : IRepository<ChargePointConnector>
    {
        private MPPAEntities _db;
        public ChargingPointConnectorsRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only. The query is deferred, so callers can filter before it runs.
        /// </summary>
        public IQueryable<ChargePointConnector> GetAll()
        {
            return _db.ChargePointConnectors;
        }

        public ChargePointConnector Add(ChargePointConnector entity)
        {
            return _db.ChargePointConnectors.Add(entity);
        }

        public ChargePointConnector Delete(ChargePointConnector entity)
        {
            return _db.ChargePointConnectors.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws for every Guid, so connectors are located by filtering GetAll. DeleteAll above
        /// also throws, which leaves Delete as the only way to remove a connector.
        /// </summary>
        public ChargePointConnector Find(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}
