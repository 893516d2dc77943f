/*
 * Grants one ModulePermission to one AspNetRole. The tests create such grants through
 * api/User/AddRolePermission, sending these two keys.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class RolePermission
    {
        public Guid Guid { get; set; }
        public Guid ModulePermissionGuid { get; set; }
        public string RoleGuid { get; set; }

        public virtual AspNetRole AspNetRole { get; set; }
        public virtual ModulePermission ModulePermission { get; set; }
    }
}
