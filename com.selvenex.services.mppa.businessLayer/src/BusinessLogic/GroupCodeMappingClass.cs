/*
 * Stores group code mappings, each pairing a payment method and a group code with a third party,
 * description and status, through a unit of work built on the constructor's context. The add, edit
 * and delete methods report their outcome as a JSON object with the string properties success,
 * message and exception. The message is a key such as groupCodeMapping.SuccessAddGroupCode rather
 * than display text. Add and edit both reject a payment method and group code pair that already
 * exists, comparing without regard to case. The lookup by payment method and third party returns
 * the entity itself or null.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class GroupCodeMappingClass
    {

        /// <summary>
        /// Created once from the constructor's context, so every method of an instance reads and
        /// saves through this same unit of work.
        /// </summary>
        UnitOfWork _unitOfWork;

        public GroupCodeMappingClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Get the list of group codes in the database
        /// </summary>
        /// <returns></returns>
        public IQueryable<GroupCodeMapping> GetGroupCodeMapping()
        {
            // Returned straight from the repository, so a caller can add further filters to the
            // query before it runs.
            IQueryable<GroupCodeMapping> _listGroupCodes = _unitOfWork.GroupCodeMapping.GetAll();
            return _listGroupCodes;
        }

        /// <summary>
        /// Add a new Group Code in the database
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public JObject AddNewGroupCode(GroupCodeMappingModel groupCode)
        {
            JObject result = new JObject();

            // Both sides are lowered before comparing, so an incoming pair of VISA and G1 matches
            // a stored pair of Visa and g1 and is rejected as a duplicate.
            GroupCodeMapping groupCodeMapping = _unitOfWork.GroupCodeMapping.GetAll().Where(g => g.GroupCode.ToLower() == groupCode.GroupCode.ToLower()
                && g.PaymentMethod.ToLower() == groupCode.PaymentMethod.ToLower()).FirstOrDefault();

            if (groupCodeMapping != null)
            {
                // Nothing is added when a duplicate is found, and success is the string false, not
                // a boolean.
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.GroupCodeAlreadyExist"));
                result.Add(new JProperty("exception", ""));

                return result;
            }

            GroupCodeMapping _groupCodeMapping = new GroupCodeMapping();

            // The key is generated here and not taken from the model, so any Guid the caller sends
            // is ignored on add.
            _groupCodeMapping.Guid = Guid.NewGuid();
            _groupCodeMapping.PaymentMethod = groupCode.PaymentMethod;
            _groupCodeMapping.GroupCode = groupCode.GroupCode;
            _groupCodeMapping.ThirdParty = groupCode.ThirdParty;
            _groupCodeMapping.Description = groupCode.Description;
            _groupCodeMapping.Status = groupCode.Status;

            try
            {
                // Add and Save are inside the try, so a failure while storing becomes an error
                // result instead of an exception for the caller.
                _unitOfWork.GroupCodeMapping.Add(_groupCodeMapping);
                _unitOfWork.Save();

                result.Add(new JProperty("success", "true"));
                result.Add(new JProperty("message", "groupCodeMapping.SuccessAddGroupCode"));
                result.Add(new JProperty("exception", ""));

                return result;
            }
            catch (Exception ex)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.ErrorAddGroupCode"));
                // Only the inner exception's text is returned, and when there is no inner
                // exception the property value is null rather than an empty string.
                result.Add(new JProperty("exception", ex.InnerException?.ToString()));

                return result;
            }
        }

        /// <summary>
        /// Delete a Group Code in the database
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public JObject DeleteGroupCode(Guid guid)
        {
            GroupCodeMapping groupCode = _unitOfWork.GroupCodeMapping.GetAll().Where(g => g.Guid == guid).FirstOrDefault();
            JObject result = new JObject();

            // An unknown Guid gives the GroupCodeDoesntExist result without changing the store.
            if (groupCode == null)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.GroupCodeDoesntExist"));
                result.Add(new JProperty("exception", ""));

                return result;
            }

            try
            {
                _unitOfWork.GroupCodeMapping.Delete(groupCode);
                _unitOfWork.Save();

                result.Add(new JProperty("success", "true"));
                result.Add(new JProperty("message", "groupCodeMapping.SuccessDeleteGroupCode"));
                result.Add(new JProperty("exception", ""));

                return result;
            }
            catch (Exception ex)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.ErrorDeleteGroupCode"));
                result.Add(new JProperty("exception", ex.InnerException?.ToString()));

                return result;
            }
        }

        /// <summary>
        /// Edit a Group Code in the database
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public JObject EditGroupCode(GroupCodeMappingModel groupCode)
        {
            JObject result = new JObject();
            // Both lookups run before either check. The first finds the row to change, and the
            // second looks for another row with the same lowered pair. Leaving out this row's own
            // Guid means that saving the row with its pair unchanged is not counted as a
            // duplicate.
            GroupCodeMapping oldGroupCode = _unitOfWork.GroupCodeMapping.GetAll().Where(g => g.Guid == groupCode.Guid).FirstOrDefault();
            GroupCodeMapping _groupCodeMapping = _unitOfWork.GroupCodeMapping.GetAll().Where(g => g.GroupCode.ToLower() == groupCode.GroupCode.ToLower()
                && g.PaymentMethod.ToLower() == groupCode.PaymentMethod.ToLower() && g.Guid != groupCode.Guid).FirstOrDefault();

            if (oldGroupCode == null)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.GroupCodeDoesntExist"));
                result.Add(new JProperty("exception", ""));

                return result;
            }

            if (_groupCodeMapping != null)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.GroupCodeAlreadyExist"));
                result.Add(new JProperty("exception", ""));

                return result;
            }

            // The Guid stays as loaded, and only these five fields are overwritten from the model.
            oldGroupCode.PaymentMethod = groupCode.PaymentMethod;
            oldGroupCode.GroupCode = groupCode.GroupCode;
            oldGroupCode.Description = groupCode.Description;
            oldGroupCode.ThirdParty = groupCode.ThirdParty;
            oldGroupCode.Status = groupCode.Status;

            try
            {
                // No repository call is made before Save, so the edit is carried only by the
                // fields changed on the entity loaded above.
                _unitOfWork.Save();

                result.Add(new JProperty("success", "true"));
                result.Add(new JProperty("message", "groupCodeMapping.SuccessEditGroupCode"));
                result.Add(new JProperty("exception", ""));

                return result;
            }
            catch (Exception ex)
            {
                result.Add(new JProperty("success", "false"));
                result.Add(new JProperty("message", "groupCodeMapping.ErrorEditGroupCode"));
                result.Add(new JProperty("exception", ex.InnerException?.ToString()));

                return result;
            }
        }

        public GroupCodeMapping GetGroupCodeForThirdParty(string PaymentMethodId, string ThirdParty)
        {
            // Unlike the duplicate checks, this comparison does not lower either side. When
            // several rows match only the first is returned, and no match gives null.
            GroupCodeMapping groupCode = _unitOfWork.GroupCodeMapping.GetAll().Where(g => g.PaymentMethod == PaymentMethodId && g.ThirdParty == ThirdParty).FirstOrDefault();

            if (groupCode != null)
            {
                return groupCode;
            }
            else
            {
                return null;
            }
        }
    }
}
