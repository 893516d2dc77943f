/*
 * Permission set for a user name and role with a list of module and permission name pairs. Each
 * string is capped in length and screened for markup.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserPermissionModel
    {
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        [MaxLength(100, ErrorMessage = "User Role is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserRole { get; set; }

        /// <summary>
        /// A null or empty list passes, because no attribute constrains it.
        /// </summary>
        public List<PermissionModel> PermissionModelList { get; set; }
    }

    public class PermissionModel
    {
        /// <summary>
        /// Module and permission names are capped at 50 characters, half the 100 allowed for the
        /// user name and role.
        /// </summary>
        [MaxLength(50, ErrorMessage = "Module Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ModuleName { get; set; }

        [MaxLength(50, ErrorMessage = "Permission Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PermissionName { get; set; }
    }
}
