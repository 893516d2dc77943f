/*
 * Carries a role's permission selection as a list of module-permission and permission id pairs,
 * with the same three flags found on PermissionsWithGlobalAdmin. RolePermissionModel pairs one
 * role id with one module-permission id, and both role ids are strings.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RolePermissionFrontModel
    {
        public string RoleGuid { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public List<RolePermissionFrontModelItem> RolePermissions { get; set; }
        public bool IsSendEmail { get; set; }
        public bool IsAssigned { get; set; }
    }

    public class RolePermissionFrontModelItem
    {
        public Guid ModulePermissionGuid { get; set; }
        public Guid PermissionGuid { get; set; }
    }

    public class RolePermissionModel
    {
        public string RoleGuid { get; set; }
        public Guid ModulePermissionGuid { get; set; }
    }
}
