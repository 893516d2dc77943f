/*
 * Represents a role with an access level, global-admin, email and assignment flags, a name and its
 * set of RolePermissions.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class AspNetRole
    {
        public AspNetRole()
        {
            // Starting with an empty set keeps RolePermissions non-null on a new role, so
            // permissions can be added without a null check.
            this.RolePermissions = new HashSet<RolePermission>();
        }

        public int AccessLevel { get; set; }
        public string Id { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public bool IsSendEmail { get; set; }
        public string Name { get; set; }
        public bool isAssigned { get; set; }

        public virtual ICollection<RolePermission> RolePermissions { get; set; }
    }
}
