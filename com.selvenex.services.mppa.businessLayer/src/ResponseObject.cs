/*
 * Generic result envelope: a success flag plus message and exception text, both checked to reject
 * angle-bracket pairs, keyed by an int Id marked [Key].
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ResponseObject
    {
        [Key]
        public int Id { get; set; }
        public bool Success { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Message { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Exception { get; set; }
    }
}
