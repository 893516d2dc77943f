/*
 * Models for a card record and for tying users to cards. CardModel holds the card's identifiers,
 * owner, mandator, nested CardLayoutModel and vehicle data, plus a UsersList of UsersFromCardModel
 * entries. LinkUsersToCardsModel carries lists of card and user keys, and UnassignCardModel names
 * a single card and user pair. String fields share the no-HTML pattern and per-field length caps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardModel
    {
        /// <summary>
        /// [Key] marks Guid as the identifying property for tools that read data annotations.
        /// </summary>
        [Key]
        public Guid Guid { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Track allows up to 107 characters. As with every length and pattern check here, a null
        /// value passes.
        /// </summary>
        [MaxLength(107, ErrorMessage = "Card Track is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Track { get; set; }

        [MaxLength(20, ErrorMessage = "Card PAN is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PAN { get; set; }

        [MaxLength(30, ErrorMessage = "Card Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Number { get; set; }
        public Guid? CardSystemTypesID { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public DateTime? ExpiryDate { get; set; }

        [Required(ErrorMessage = "Is Active Card is required")]
        public bool IsActive { get; set; }
        public Guid MandatorGuid { get; set; }

        [MaxLength(50, ErrorMessage = "Mandator Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string MandatorName { get; set; }
        public CardLayoutModel CardLayout { get; set; }

        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        [MaxLength(20, ErrorMessage = "User First Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string FirstName { get; set; }

        [MaxLength(20, ErrorMessage = "User Last Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Request Mileage is required")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public bool RequestMileage { get; set; }

        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public bool? RequestPIN { get; set; }

        [MaxLength(15, ErrorMessage = "IMEI is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string IMEI { get; set; }

        /// <summary>
        /// MinLength and MaxLength of 17 together demand exactly 17 characters when VIN is set, so
        /// a 16-character value fails with "VIN is too short.". A null VIN passes both checks, so
        /// the field stays optional.
        /// </summary>
        [MaxLength(17, ErrorMessage = "VIN is too long.")]
        [MinLength(17, ErrorMessage = "VIN is too short.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string VIN { get; set; }

        /// <summary>
        /// Only the pattern applies to this field and the next one, so neither has a length cap at
        /// this layer.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardCustomerNumber { get; set; }

        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string VehicleLicensePlate { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Entries are plain UsersFromCardModel objects with no validation attributes of their own.
        /// </summary>
        public List<UsersFromCardModel> UsersList { get; set; }
        public string EvcoId { get; set; }
        public Guid? VINGuid { get; set; }

        public string ContractId { get; set; }
    }

    public class UsersFromCardModel
    {
        public string UserId { get; set; }

        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }

    public class LinkUsersToCardsModel
    {
        /// <summary>
        /// Each key is wrapped in a GuidModel and read from its ModelGuid property.
        /// </summary>
        public List<GuidModel> CardGuids { get; set; }
        public List<GuidModel> UserGuids { get; set; }
    }

    public class UnassignCardModel
    {
        public Guid CardGuid { get; set; }
        public Guid UserGuid { get; set; }
    }

}
