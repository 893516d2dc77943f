/*
 * Models for function selection. FunctionModel describes one function with its category data and a
 * selection flag. FunctionMandatorListModel bundles FunctionMandatorModel entries, each tied to a
 * MandatorGuid, with ReserveStationDistance and AssignUsersTimer, which also appear on
 * FunctionModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class FunctionMandatorModel
    {
        public string Name { get; set; }
        public Guid MandatorGuid { get; set; }
        public bool IsSelected { get; set; }
    }

    public class FunctionMandatorListModel
    {
        public List<FunctionMandatorModel> Functions { get; set; }
        /// <summary>
        /// Being nullable, the distance can be left unset. The timer is held as a string rather
        /// than a number or TimeSpan.
        /// </summary>
        public int? ReserveStationDistance { get; set; }
        public string AssignUsersTimer { get; set; }
    }

    public class FunctionModel
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Name is capped at 6 characters and rejects '&lt;...&gt;' text. The other members here
        /// carry no validation.
        /// </summary>
        [MaxLength(6, ErrorMessage = "Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool IsMobile { get; set; }
        public string Category { get; set; }
        public bool IsSubCategory { get; set; }
        public string SubCategory { get; set; }

        public int? ReserveStationDistance { get; set; }
        public string AssignUsersTimer { get; set; }
    }
}
