/*
 * A named module under its own Guid key, which ModulePermission pairs with a Permission.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Module
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }
}
