/*
 * Holds view models for login providers, account management and user info, where every string
 * field shares the no-markup pattern. UserName in ManageInfoViewModel and UserInfoViewModel is
 * also required and capped at 100 characters. ManageInfoViewModel nests the provider and login
 * shapes as IQueryable sequences, so its two collections stay deferred until something enumerates
 * them.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ExternalLoginViewModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Url { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string State { get; set; }
    }

    public class ManageInfoViewModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LocalLoginProvider { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only names. MaxLength counts characters, so
        /// a 100-character name passes and a 101-character name fails.
        /// </summary>
        [Required(ErrorMessage = "User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        /// <summary>
        /// This is typed as IQueryable rather than a list, so reading it evaluates its source
        /// lazily instead of returning fixed items.
        /// </summary>
        public IQueryable<UserLoginInfoViewModel> Logins { get; set; }

        public IQueryable<ExternalLoginViewModel> ExternalLoginProviders { get; set; }
    }

    public class UserInfoViewModel
    {
        [Required(ErrorMessage = "User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }
        /// <summary>
        /// A plain bool, so it reads false when it is never set.
        /// </summary>
        public bool HasRegistered { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LoginProvider { get; set; }
    }

    public class UserLoginInfoViewModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LoginProvider { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ProviderKey { get; set; }
    }
}
