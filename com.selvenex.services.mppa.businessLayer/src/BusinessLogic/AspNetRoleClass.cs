/*
 * Manages roles and their module permissions through a unit of work built on an Entity Framework
 * context. Roles are ranked by an integer AccessLevel, and AddNewRole, UpdateRole and DeleteRole
 * shift other roles' levels so the ranking keeps its order. Most write methods stage changes
 * through repositories, call Save, and answer with a JObject holding success, message and
 * exception strings, logging any failure. Most catch exceptions only around Save, so errors in the
 * lookups before it reach the caller. Permissions are edited by deleting all of a role's entries
 * and re-adding the submitted ones, and GetPermissionsForRoleId merges granted and ungranted
 * module permissions into per-module groups.
 */
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.logger;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using Newtonsoft.Json.Linq;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{

    public class AspNetRoleClass
    {
        /// <summary>
        /// All repositories and Save calls go through this one unit of work, so every method of an
        /// instance reads and writes through the same context.
        /// </summary>
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// Wraps the given context in a new unit of work. The caller keeps the context, and nothing
        /// in this class disposes it.
        /// </summary>
        public AspNetRoleClass(MPPAEntities _context)
        {
            this._unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Returns the roles as an in-memory list wrapped with AsQueryable, so further LINQ applied
        /// to the result runs in memory rather than against the database.
        /// </summary>
        public IQueryable<AspNetRoleModel> GetRoles(UserModel user, TypeMethod TypeMethod)
        {
            var aux = new List<AspNetRole>();
            // When the caller is adding or registering a user, the role named M-Commerce is left
            // out of the choices; otherwise every stored role is loaded.
            if(TypeMethod.AddOrRegisterUser == true)
            {
                aux = _unitOfWork.AspNetRoleRepository.GetAll().Where(r => r.Name != "M-Commerce").ToList();
            }
            else
            {
                aux = _unitOfWork.AspNetRoleRepository.GetAll().ToList();
            }
            var roles = new List<AspNetRoleModel>();
            // Only Id, Name, IsGlobalAdmin and AccessLevel are copied, so IsSendEmail and
            // IsAssigned keep their defaults here, unlike in GetRoleByGuid.
            foreach (var item in aux)
            {
                var role = new AspNetRoleModel();
                role.Id = item.Id;
                role.Name = item.Name;
                role.IsGlobalAdmin = item.IsGlobalAdmin;
                role.AccessLevel = item.AccessLevel;
                roles.Add(role);
            }

            IQueryable<AspNetRoleModel> sortedRoles;

            // A global admin sees every role. Any other user sees only roles whose AccessLevel is
            // equal to or greater than their own: a user at level 2, with roles at 1, 2 and 3,
            // gets the roles at 2 and 3. Both results are sorted by ascending AccessLevel.
            if (user.IsGlobalAdmin)
            {
                sortedRoles = roles.OrderBy(r => r.AccessLevel).AsQueryable();
            }
            else
            {
                sortedRoles = roles.Where(a => a.AccessLevel >= user.AccessLevel).OrderBy(r => r.AccessLevel).AsQueryable();
            }

            return sortedRoles;
        }

        /// <summary>
        /// Inserts a role at the position of the role named by HigherThanRoleId. The new role takes
        /// that role's AccessLevel, and that role and every role at or above its level move up by
        /// one. Example: A=1, B=2, C=3 with HigherThanRoleId = B gives New=2, B=3, C=4.
        /// </summary>
        public JObject AddNewRole(AspNetRoleModel role)
        {
            var newRole = new AspNetRole();
            // New roles always start as non-global-admin, and their Id is a fresh GUID in string
            // form.
            newRole.Id = Guid.NewGuid().ToString();
            newRole.Name = role.Name;
            newRole.IsGlobalAdmin = false;
            var rolesOrdered = _unitOfWork.AspNetRoleRepository.GetAll().OrderBy(r => r.AccessLevel);
            var higherThanRole = rolesOrdered.Where(r => r.Id == role.HigherThanRoleId).SingleOrDefault();
            // The level is copied before the loop below raises the reference role, so the new role
            // takes the reference role's old slot. Moving this line after the loop would give the
            // new role the raised value.
            newRole.AccessLevel = higherThanRole.AccessLevel;
            // Uses >= so the reference role itself is shifted as well. The new role is staged only
            // after the loop and is not among the shifted roles.
            var rolesWithHigherAccessLevel = rolesOrdered.Where(r => r.AccessLevel >= higherThanRole.AccessLevel);
            foreach(var roleWithHigherAccesslevel in rolesWithHigherAccessLevel)
            {
                roleWithHigherAccesslevel.AccessLevel = roleWithHigherAccesslevel.AccessLevel + 1;
            }
            _unitOfWork.AspNetRoleRepository.Add(newRole);

            JObject response = new JObject();
            try
            {
                // Save commits the shifted levels and the new role together. Each catch below
                // answers with success "false", a message key for the client and exception text,
                // and logs the details.
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role was successfully added"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (DbUpdateException exception)
            {

                // Any DbUpdateException is reported with the ExistingRole key, whatever the
                // database rejected.
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ExistingRole"));
                response.Add(new JProperty("exception", exception.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRole");
                Log.WebAPI.Error("A role with given details already exists.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException.ToString());
                return response;

            }
            catch (DbEntityValidationException ex)
            {
                // Entity Framework validation failures map to the EmptyFields key, and the
                // exception's own message, not the inner exception, goes into the response.
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.EmptyFields"));
                response.Add(new JProperty("exception", ex.Message.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRole");
                Log.WebAPI.Error("Please complete all the empty fields.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                return response;
            }
            catch (Exception e)
            {

                // Any other failure maps to ErrorAdding. The exception field holds the inner
                // exception text, or null when there is none.
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ErrorAdding"));
                response.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRole");
                Log.WebAPI.Error("An error occured at adding a new class.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;

            }

        }

        /// <summary>
        /// Adds a role at the reference role's AccessLevel plus one without moving any other role,
        /// so the new role can share a level with an existing one. With B=2 and C=3,
        /// HigherThanRoleId = B gives New=3, the same level as C.
        /// </summary>
        public JObject AddNewRoleIfNotGlobalAdmin(AspNetRoleModel role)
        {
            var newRole = new AspNetRole();
            newRole.Id = Guid.NewGuid().ToString();
            newRole.Name = role.Name;
            newRole.IsGlobalAdmin = false;
            var rolesOrdered = _unitOfWork.AspNetRoleRepository.GetAll().OrderBy(r => r.AccessLevel);
            var higherThanRole = rolesOrdered.Where(r => r.Id == role.HigherThanRoleId).SingleOrDefault();
            newRole.AccessLevel = higherThanRole.AccessLevel + 1;
            _unitOfWork.AspNetRoleRepository.Add(newRole);

            JObject response = new JObject();
            try
            {
                // Only the new role is staged, so this Save inserts one row. The catches mirror
                // AddNewRole's, with their own log tag.
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role was successfully added"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (DbUpdateException exception)
            {

                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ExistingRole"));
                response.Add(new JProperty("exception", exception.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRoleIfNotGlobalAdmin");
                Log.WebAPI.Error("A role with given details already exists.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException.ToString());
                return response;

            }
            catch (DbEntityValidationException ex)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.EmptyFields"));
                response.Add(new JProperty("exception", ex.Message.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRoleIfNotGlobalAdmin");
                Log.WebAPI.Error("Please complete all the empty fields.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                return response;
            }
            catch (Exception e)
            {

                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ErrorAdding"));
                response.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddNewRoleIfNotGlobalAdmin");
                Log.WebAPI.Error("An error occured at adding a new role.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;

            }

        }

        /// <summary>
        /// Changes only the name; the role's AccessLevel and flags stay as stored.
        /// </summary>
        public JObject UpdateRoleIfNotGlobalAdmin(AspNetRoleModel updateRole)
        {
            var role = _unitOfWork.AspNetRoleRepository.GetAll().Where(r => r.Id == updateRole.Id).SingleOrDefault();
            role.Name = updateRole.Name;

            JObject response = new JObject();
            try
            {
                // Every save failure maps to the single ErrorUpdating key, carrying the top-level
                // exception message.
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role was successfully edited"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {

                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ErrorUpdating"));
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/UpdateRoleIfNotGlobalAdmin");
                Log.WebAPI.Error("An error occured at updating a role.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;

            }

        }

        /// <summary>
        /// Renames a role and moves it to the reference role's AccessLevel, raising every other
        /// role at or above that level by one. Example: A=1, B=2, C=3, D=4, moving D to B's
        /// position gives D=2, B=3, C=4, and A is unchanged.
        /// </summary>
        public JObject UpdateRole(AspNetRoleModel updateRole)
        {
            var rolesOrdered = _unitOfWork.AspNetRoleRepository.GetAll().OrderBy(r => r.AccessLevel);
            var role = rolesOrdered.Where(r => r.Id == updateRole.Id).SingleOrDefault();
            var higherThanRole = rolesOrdered.Where(x => x.Id == updateRole.HigherThanRoleId).SingleOrDefault();
            // The query is deferred and is enumerated in the loop after the moved role's level has
            // been set. The Id check inside the loop keeps the moved role out of the shift in case
            // the query returns it.
            var rolesWithHigherAccessLevel = rolesOrdered.Where(r => r.AccessLevel >= higherThanRole.AccessLevel);
            role.Name = updateRole.Name;
            // Read before the loop raises the reference role, so the moved role takes the
            // reference role's old level.
            role.AccessLevel = higherThanRole.AccessLevel;
            foreach (var roleWithHigherAccesslevel in rolesWithHigherAccessLevel)
            {

                // The moved role keeps the level just assigned; every other role in the range is
                // raised by one.
                if (roleWithHigherAccesslevel.Id == role.Id)
                {

                }
                else roleWithHigherAccesslevel.AccessLevel = roleWithHigherAccesslevel.AccessLevel + 1;

            }



            JObject response = new JObject();
            try
            {
                // The new name and all level changes are committed in this one Save.
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role was successfully edited."));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {

                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "profile.ErrorUpdating"));
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/UpdateRole");
                Log.WebAPI.Error("An error occured at updating a role.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;

            }

        }

        /// <summary>
        /// Returns the stored entity. A failed save is logged and thrown on to the caller.
        /// </summary>
        public RolePermission AddRolePermission(string roleId, Guid modulePermissionGuid)
        {
            // Builds a link from the role id to the module permission, under a fresh Guid.
            var roleModulePermission = new RolePermission();
            roleModulePermission.Guid = Guid.NewGuid();
            roleModulePermission.ModulePermissionGuid = modulePermissionGuid;
            roleModulePermission.RoleGuid = roleId;
            try
            {
                // Save runs on every call, so when this is called in a loop, earlier entries are
                // already stored before a later one fails.
                _unitOfWork.RolePermissionRepository.Add(roleModulePermission);
                _unitOfWork.Save();
            }
            catch (Exception exception)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddRolePermission");
                Log.WebAPI.Error("An error occured at adding a role permission.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException?.ToString());
                throw;
            }
            return roleModulePermission;
        }

        /// <summary>
        /// Deletes every permission entry of the role by passing each Guid to
        /// DeleteRolePermissionByGuid, then saves once more. A role with no permissions is answered
        /// with success "true" and no save.
        /// </summary>
        public JObject DeleteRolePermissionByRoleId(string roleId)
        {
            JObject response = new JObject();
            // Filters through the AspNetRole navigation property, so entries match on the linked
            // role's Id. Count() and the foreach each enumerate the query.
            var rolePermissions = _unitOfWork.RolePermissionRepository.GetAll().Where(x => x.AspNetRole.Id == roleId);

            if (rolePermissions.Count() != 0)
            {
                foreach (RolePermission rp in rolePermissions)
                {
                    // Each call saves its own deletion and returns a JObject that is ignored here,
                    // so a failed single delete does not change this method's answer.
                    DeleteRolePermissionByGuid(rp.Guid);
                }
                try
                {
                    // Catches anything still pending; the individual deletions were already saved
                    // by the calls above.
                    _unitOfWork.Save();
                    response.Add(new JProperty("success", "true"));
                    response.Add(new JProperty("message", "The role permission was successfully deleted"));
                    response.Add(new JProperty("exception", ""));
                    return response;
                }
                catch (Exception exception)
                {
                    response.Add(new JProperty("success", "false"));
                    response.Add(new JProperty("message", "An error occured at deleting a role permission."));
                    response.Add(new JProperty("exception", exception.Message));
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AspNetRole/DeleteRolePermissionByRoleId");
                    Log.WebAPI.Error("An error occured at deleting a role permission.");
                    Log.WebAPI.Error("Message:" + exception.Message);
                    Log.WebAPI.Error("Inner Exception:" + exception.InnerException?.ToString());
                    return response;
                }
            }
            else
            {
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role doesn't have any permissions"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
        }

        /// <summary>
        /// Removes one permission entry by its Guid and saves at once.
        /// </summary>
        public JObject DeleteRolePermissionByGuid(Guid rolePermissionGuid)
        {
            var rolePermission = _unitOfWork.RolePermissionRepository.Find(rolePermissionGuid);
            JObject response = new JObject();

            // A Guid that matches nothing is answered with success "true" and a not-found message,
            // so callers that check only success treat it as done.
            if (rolePermission != null)
            {
                _unitOfWork.RolePermissionRepository.Delete(rolePermission);
                try
                {
                    _unitOfWork.Save();
                    response.Add(new JProperty("success", "true"));
                    response.Add(new JProperty("message", "The role permission was successfully deleted"));
                    response.Add(new JProperty("exception", ""));
                    return response;
                }
                catch (Exception exception)
                {
                    response.Add(new JProperty("success", "false"));
                    response.Add(new JProperty("message", "An error occured at deleting a role permission."));
                    response.Add(new JProperty("exception", exception.Message));
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AspNetRole/DeleteRolePermissionByGuid");
                    Log.WebAPI.Error("An error occured at deleting a role permission.");
                    Log.WebAPI.Error("Message:" + exception.Message);
                    Log.WebAPI.Error("Inner Exception:" + exception.InnerException?.ToString());
                    return response;
                }
            }
            else
            {
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The RolePermission with the specified Guid was not found"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
        }

        /// <summary>
        /// Replaces a role's permissions. All existing entries are deleted first. Then the role's
        /// IsGlobalAdmin, IsSendEmail and isAssigned flags are saved. Then each submitted
        /// ModulePermissionGuid is added as a new entry.
        /// </summary>
        public JObject EditRolePermission(RolePermissionFrontModel rolePermissionsModel)
        {
            // Runs before the try, and its JObject is ignored. Any deletions it saved stay saved
            // even if the rest of the edit fails.
            DeleteRolePermissionByRoleId(rolePermissionsModel.RoleGuid);
            JObject response = new JObject();
            try
            {
                // A missing role makes the next line throw a NullReferenceException, which the
                // catch turns into the errorEdit response.
                var aspNetRole = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id == rolePermissionsModel.RoleGuid).SingleOrDefault();
                aspNetRole.IsGlobalAdmin = rolePermissionsModel.IsGlobalAdmin;
                aspNetRole.IsSendEmail = rolePermissionsModel.IsSendEmail;
                aspNetRole.isAssigned = rolePermissionsModel.IsAssigned;
                // The flags are committed here on their own, before any permission is added.
                _unitOfWork.Save();

                // A failed entry makes AddRolePermission(string, Guid) throw, and the edit is
                // answered as failed.
                foreach (RolePermissionFrontModelItem rolePermission in rolePermissionsModel.RolePermissions)
                {
                    // Each call saves its own entry, so entries added before a failing one remain
                    // stored.
                    AddRolePermission(rolePermissionsModel.RoleGuid, rolePermission.ModulePermissionGuid);
                }

                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role permission was successfully edited"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception exception)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "application-roles.errorEdit"));
                response.Add(new JProperty("exception", exception.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/EditRolePermission");
                Log.WebAPI.Error("An error occured at editing a role permission.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException?.ToString());
                return response;
            }
        }

        /// <summary>
        /// Adds a single permission from a model. Unlike the string overload, it reports a failed
        /// save in the returned JObject instead of rethrowing it.
        /// </summary>
        public JObject AddRolePermission(RolePermissionModel rolePermissionModel)
        {
            var rolePermission = new RolePermission();
            rolePermission.Guid = Guid.NewGuid();
            rolePermission.ModulePermissionGuid = rolePermissionModel.ModulePermissionGuid;
            rolePermission.RoleGuid = rolePermissionModel.RoleGuid;
            _unitOfWork.RolePermissionRepository.Add(rolePermission);
            JObject response = new JObject();
            try
            {
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role permission was successfully added"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {

                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "An error occured at adding a role permission."));
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/AddRolePermission");
                Log.WebAPI.Error("An error occured at adding a role permission.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }

        }

        /// <summary>
        /// Deletes a role and closes the gap in the ranking: every role with a strictly greater
        /// AccessLevel moves down by one. Example: A=1, B=2, C=3, deleting B gives A=1, C=2.
        /// </summary>
        public JObject DeleteRole(string roleId)
        {
            // The role's permission entries are deleted through their own saves first, so they
            // stay deleted even when the role save below fails. The returned JObject is ignored.
            DeleteRolePermissionByRoleId(roleId);
            var rolesOrdered = _unitOfWork.AspNetRoleRepository.GetAll().OrderBy(r => r.AccessLevel);
            var roleToDelete = rolesOrdered.Where(r => r.Id == roleId).SingleOrDefault();
            var rolesWithHigherAccessLevel = rolesOrdered.Where(r => r.AccessLevel > roleToDelete.AccessLevel);
            foreach(var roleWithHigherAccessLevel in rolesWithHigherAccessLevel)
            {
                roleWithHigherAccessLevel.AccessLevel = roleWithHigherAccessLevel.AccessLevel - 1;
            }
            _unitOfWork.AspNetRoleRepository.Delete(roleToDelete);
            JObject response = new JObject();
            try
            {
                // One Save commits the level shifts and the role deletion together.
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The role and role permissions were successfully deleted"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception exception)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "An error occured at deleting a role."));
                response.Add(new JProperty("exception", exception.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AspNetRole/DeleteRole");
                Log.WebAPI.Error("An error occured at deleting a role.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException?.ToString());
                return response;
            }
        }

        /// <summary>
        /// Builds the permission matrix for one role, with entries flagged HasPermission true when
        /// the role holds them, grouped by module and sorted by module and permission name. The
        /// role's three flags are copied alongside.
        /// </summary>
        public PermissionsWithGlobalAdmin GetPermissionsForRoleId(string roleId)
        {
            PermissionsWithGlobalAdmin response = new PermissionsWithGlobalAdmin();
            var permissionsModelList = new List<PermissionsModelFrontEnd>();
            var rolePermissions = _unitOfWork.RolePermissionRepository.GetAll().Where(x => x.AspNetRole.Id == roleId);

            // First pass: the role's granted entries, marked HasPermission true, with names read
            // through the ModulePermission navigation properties.
            foreach (RolePermission rp in rolePermissions)
            {
                var rolePermission = new PermissionsModelFrontEnd();
                rolePermission.ModuleGuid = rp.ModulePermission.ModuleGuid;
                rolePermission.ModuleName = rp.ModulePermission.Module.Name;
                rolePermission.PermissionGuid = rp.ModulePermission.PermissionGuid;
                rolePermission.PermissionName = rp.ModulePermission.Permission.Name;
                rolePermission.HasPermission = true;
                rolePermission.ModulePermissionGuid = rp.ModulePermissionGuid;
                permissionsModelList.Add(rolePermission);
            }

            var modulePermissions = _unitOfWork.ModulePermissionRepository.GetAll();

            // Second pass: each module permission whose module and permission pair is not already
            // in the list is added as HasPermission false, so a granted entry wins over the
            // ungranted copy of the same pair.
            foreach (var item in modulePermissions)
            {
                var modulePermission = new PermissionsModelFrontEnd();
                modulePermission.ModuleGuid = item.ModuleGuid;
                modulePermission.ModuleName = item.Module.Name;
                modulePermission.PermissionGuid = item.PermissionGuid;
                modulePermission.PermissionName = item.Permission.Name;
                modulePermission.HasPermission = false;
                modulePermission.ModulePermissionGuid = item.Guid;
                if (!(permissionsModelList.Any(x => (x.ModuleGuid == item.ModuleGuid) && (x.PermissionGuid == item.PermissionGuid))))
                {
                    permissionsModelList.Add(modulePermission);
                }

            }

            // Sorting by module name puts a module's entries next to each other, which the loop
            // below needs. It starts a new group whenever an entry's name differs from the
            // previous entry's, so unsorted input would split a module into several groups.
            permissionsModelList.Sort(delegate (PermissionsModelFrontEnd f1, PermissionsModelFrontEnd f2)
            { return f1.ModuleName.CompareTo(f2.ModuleName); });

            string previousModuleName = "";

            var permissionsModel = new PermissionsModelGroupped();
            var permissionsModelList1 = new List<PermissionsModelGroupped>();


            // Example: granted Users/Read and stored pairs Users/Read, Users/Write and
            // Reports/View sort as Reports, Users, Users. They give two groups: Reports [View
            // false] and Users [Read true, Write false].
            foreach (PermissionsModelFrontEnd pm in permissionsModelList)
            {
                if (pm.ModuleName != previousModuleName)
                {
                    permissionsModel = new PermissionsModelGroupped();
                    permissionsModel.PermissionGrouped = new List<PermissionsGroupped>();
                    permissionsModel.ModuleName = pm.ModuleName;
                    permissionsModel.ModuleGuid = pm.ModuleGuid;


                    previousModuleName = pm.ModuleName;
                    permissionsModelList1.Add(permissionsModel);
                }

                // Always true here, because the block above sets previousModuleName to this
                // entry's name. Every entry is therefore added to the current group, which is
                // re-sorted by permission name after each add.
                if (pm.ModuleName == previousModuleName)
                {
                    var permissionsToAdd = new PermissionsGroupped();
                    permissionsToAdd.PermissionGuid = pm.PermissionGuid;
                    permissionsToAdd.PermissionName = pm.PermissionName;
                    permissionsToAdd.HasPermission = pm.HasPermission;
                    permissionsToAdd.ModulePermissionGuid = pm.ModulePermissionGuid;
                    permissionsModel.PermissionGrouped.Add(permissionsToAdd);
                    permissionsModel.PermissionGrouped.Sort(delegate (PermissionsGroupped f1, PermissionsGroupped f2)
                    { return f1.PermissionName.CompareTo(f2.PermissionName); });
                }
            }
            // The three flags come from three separate lookups of the same role by Id.
            response.IsGlobalAdmin = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id == roleId).SingleOrDefault().IsGlobalAdmin;
            response.IsSendEmail = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id == roleId).SingleOrDefault().IsSendEmail;
            response.IsAssigned  = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id == roleId).SingleOrDefault().isAssigned;
            response.PermissionsModelList = permissionsModelList1;
            return response;
        }


        /// <summary>
        /// Returns the role with the given Id as a model that includes IsSendEmail and IsAssigned,
        /// or null when no role matches.
        /// </summary>
        public AspNetRoleModel GetRoleByGuid(string roleGuid)
        {
            var res = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id.Equals(roleGuid));
            var role = res.Any() ? res.FirstOrDefault() : null;

            if (role != null) return new AspNetRoleModel { Id = role.Id, Name = role.Name, IsGlobalAdmin = role.IsGlobalAdmin, IsSendEmail = role.IsSendEmail, IsAssigned = role.isAssigned };
            return null;
        }
    }
}
