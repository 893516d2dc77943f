/*
 * Gives callers every row of the mixed transactions view as a query that has not yet run, read
 * through a unit of work built on the context the caller passes in.
 */
using System.Linq;
using System.Linq.Expressions;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class MixedTransactionsClass
    {
        UnitOfWork _unitOfWork;

        public MixedTransactionsClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// The return type is the untyped IQueryable, so callers must cast it to reach the rows.
        /// </summary>
        public IQueryable GetAllMixedTransactions()
        {
            IQueryable<MixedTransactionsView> MixedTransactionsQuery = _unitOfWork.MixedTransactionsViewRepository.GetAll();
            return MixedTransactionsQuery;
        }
    }
}
