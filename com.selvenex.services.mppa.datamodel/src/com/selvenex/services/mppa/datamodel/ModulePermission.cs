/*
 * Pairs one Module with one Permission. The tests find a row by Module.Name and Permission.Name,
 * such as Cards and View, and grant it to a role.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ModulePermission
    {
        public Guid Guid { get; set; }
        public Guid ModuleGuid { get; set; }
        public Guid PermissionGuid { get; set; }

        public virtual Module Module { get; set; }
        public virtual Permission Permission { get; set; }
    }
}
