/*
 * Describes a role for forms. Name is the only validated field: it is required, at most 100
 * characters, and free of any '<' followed later by '>'. AccessLevel and the flags pass through
 * unchecked.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class AspNetRoleModel
    {
        public string Id { get; set; }

        [Required(ErrorMessage = "Role name is required")]
        [StringLength(100, ErrorMessage = "Role name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public bool IsSendEmail { get; set; }
        public bool IsAssigned { get; set; }
        public int AccessLevel { get; set; }
        public string HigherThanRoleId { get; set; }

        public bool isApplicationRolePage { get; set; }
    }
}
