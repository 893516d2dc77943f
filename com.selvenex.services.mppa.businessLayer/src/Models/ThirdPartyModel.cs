/*
 * Describes an API client: its key, credentials, endpoint and the mobile application id it is tied
 * to.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ThirdPartyModel
    {
        /// <summary>
        /// Key marks Guid as the entity key; the property has no validation of its own.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public System.Guid Guid { get; set; }

        /// <summary>
        /// Username and Password must be present and at most 50 characters long, so a 51-character
        /// password fails with 'API Password is too long.'
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "API Username is required")]
        [System.ComponentModel.DataAnnotations.MaxLength(50, ErrorMessage = "API Username is too long.")]
        public string Username { get; set; }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "API Password is required")]
        [System.ComponentModel.DataAnnotations.MaxLength(50, ErrorMessage = "API Password is too long.")]
        public string Password { get; set; }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "API URL is required")]
        public string APIUrl { get; set; }

        /// <summary>
        /// Capped at 30 characters, a tighter limit than the credentials have.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Mobile Application Id is required")]
        [System.ComponentModel.DataAnnotations.MaxLength(30, ErrorMessage = "Mobile Application Id is too long.")]
        public string MobileApplicationId { get; set; }
    }
}
