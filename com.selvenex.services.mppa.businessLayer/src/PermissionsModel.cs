/*
 * Models module permissions in two shapes: a flat row per module-permission pair, and a module
 * holding its list of permissions. PermissionsWithGlobalAdmin bundles the grouped list with three
 * role-level flags. Module and permission names are required, at most 50 characters and free of
 * angle-bracket pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// Flat row that repeats the module on every entry, with HasPermission flagging the pair.
    /// </summary>
    public class PermissionsModelFrontEnd
    {
        public Guid ModuleGuid { get; set; }

        [Required(ErrorMessage = "Module Name is required")]
        [MaxLength(50, ErrorMessage = "Module Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ModuleName { get; set; }

        public Guid PermissionGuid { get; set; }

        [Required(ErrorMessage = "Permission Name is required")]
        [MaxLength(50, ErrorMessage = "Permission Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PermissionName { get; set; }
        public bool HasPermission { get; set; }
        public Guid ModulePermissionGuid { get; set; }
    }

    /// <summary>
    /// Grouped form with one entry per module and its permissions in PermissionGrouped, which stays
    /// null unless assigned.
    /// </summary>
    public class PermissionsModelGroupped
    {
        public Guid ModuleGuid { get; set; }

        [Required(ErrorMessage = "Module Name is required")]
        [MaxLength(50, ErrorMessage = "Module Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ModuleName { get; set; }

        public List<PermissionsGroupped> PermissionGrouped { get; set; }
    }

    public class PermissionsGroupped
    {
        public Guid PermissionGuid { get; set; }

        [Required(ErrorMessage = "Permission Name is required")]
        [MaxLength(50, ErrorMessage = "Permission Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PermissionName { get; set; }
        public bool HasPermission { get; set; }
        public Guid ModulePermissionGuid { get; set; }
    }

    public class PermissionsWithGlobalAdmin
    {
        public bool IsGlobalAdmin { get; set; }
        public bool IsSendEmail { get; set; }
        public bool IsAssigned { get; set; }
        /// <summary>
        /// Null unless assigned, as no initializer is set.
        /// </summary>
        public List<PermissionsModelGroupped> PermissionsModelList { get; set; }
    }
}
